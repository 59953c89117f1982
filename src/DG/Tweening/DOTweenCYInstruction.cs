using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
	/// Contains the <see cref="CustomYieldInstruction"/> that can be used in a coroutine
	/// to wait for tweens to finish
	/// </summary>
	public static class DOTweenCYInstruction {

		#region Classes

		/// <summary>Waits until the Tween is killed or complete</summary>
		public class WaitForCompletion : CustomYieldInstruction
		{
			readonly Tween t;
			public WaitForCompletion(Tween tween)
			{
				t = tween;
			}

			public override bool keepWaiting {
				// Killing the tween also ends the wait, so a killed tween never blocks the
				// coroutine.
				get { return t.active && !t.IsComplete(); }
			}
		}

		/// <summary>Waits until the Tween is killed or rewinded</summary>
		public class WaitForRewind : CustomYieldInstruction
		{
			readonly Tween t;
			public WaitForRewind(Tween tween)
			{
				t = tween;
			}

			public override bool keepWaiting {
				// Waiting ends after the first play once the scaled position is back to 0; a tween
				// that has never played keeps it waiting.
				get { return t.active && (!t.playedOnce || t.position * (t.CompletedLoops() + 1) > 0); }
			}
		}

		/// <summary>Waits until the Tween is killed</summary>
		public class WaitForKill : CustomYieldInstruction
		{
			readonly Tween t;
			public WaitForKill(Tween tween)
			{
				t = tween;
			}

			public override bool keepWaiting {
				get { return t.active; }
			}
		}

		/// <summary>Waits until the Tween has completed a certain amount of loops, or is killed</summary>
		public class WaitForElapsedLoops : CustomYieldInstruction
		{
			readonly Tween t;
			readonly int elapsedLoops;
			public WaitForElapsedLoops(Tween tween, int elapsedLoops)
			{
				t = tween;
				this.elapsedLoops = elapsedLoops;
			}

			public override bool keepWaiting {
				// With elapsedLoops of 0 or less the wait ends on the first check.
				get { return t.active && t.CompletedLoops() < elapsedLoops; }
			}
		}

		/// <summary>Waits until the Tween has reached the given position (loops included. Ex.: 1.4 will be this tween half through its second loop), or is killed</summary>
		public class WaitForPosition : CustomYieldInstruction
		{
			readonly Tween t;
			readonly float position;
			public WaitForPosition(Tween tween, float position)
			{
				t = tween;
				this.position = position;
			}

			public override bool keepWaiting {
				// The target is compared with position times completed loops plus one; the wait
				// also ends as soon as the tween is killed.
				get { return t.active && t.position * (t.CompletedLoops() + 1) < position; }
			}
		}

		/// <summary>Waits until the Tween has started, or is killed</summary>
		public class WaitForStart : CustomYieldInstruction
		{
			readonly Tween t;
			public WaitForStart(Tween tween)
			{
				t = tween;
			}

			public override bool keepWaiting {
				get { return t.active && !t.playedOnce; }
			}
		}

		#endregion
	}
}
