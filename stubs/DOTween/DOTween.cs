// A small working replacement for DOTween (DG.Tweening), written from its callers in src/: tweens on a
// Transform that a behaviour of its own moves each frame, kept across scene loads.
using UnityEngine;

namespace DG.Tweening;

public delegate void TweenCallback();

public enum Ease { Linear, Flash }

public class Tween
{
    public bool active = true, playedOnce;
    public float position;  // seconds into the current loop; a tween here plays one loop
    internal Transform target;
    internal float duration;
    internal Action<float> apply;  // sets the target at an eased share of the run, from 0 to 1
    internal bool paused;
    Ease ease = Ease.Flash;
    TweenCallback onComplete;

    public Tween OnComplete(TweenCallback action) { onComplete = action; return this; }
    public Tween SetEase(Ease ease) { this.ease = ease; return this; }
    public int CompletedLoops() => position >= duration ? 1 : 0;
    public bool IsComplete() => CompletedLoops() == 1;

    internal void Step()
    {
        if (!target) active = false;
        if (!active || paused) return;
        playedOnce = true;
        position = MathF.Min(position + Time.deltaTime, duration);
        var t = duration > 0 ? position / duration : 1;
        apply(ease == Ease.Linear ? t : t * (2 - t));
        if (!IsComplete()) return;
        onComplete?.Invoke();
        active = false;
    }
}

public static class ShortcutExtensions
{
    static readonly List<Tween> tweens = new();
    static GameObject runner;

    class Runner : MonoBehaviour
    {
        void Update()
        {
            foreach (var t in tweens.ToArray()) t.Step();
            tweens.RemoveAll(t => !t.active);
        }
    }

    static Tween Add(Transform target, float duration, Action<float> apply)
    {
        if (!runner) UnityEngine.Object.DontDestroyOnLoad(runner = new GameObject("DOTween", typeof(Runner)));
        var tween = new Tween { target = target, duration = duration, apply = apply };
        tweens.Add(tween);
        return tween;
    }

    public static Tween DOMove(this Transform target, Vector3 endValue, float duration)
    {
        var from = target.position;
        return Add(target, duration, t => target.position = from + (endValue - from) * t);
    }

    public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
    {
        var from = target.localScale;
        return Add(target, duration, t => target.localScale = from + (endValue - from) * t);
    }

    // Arcs of jumpPower high from the start to endValue; snapping to whole numbers is not offered.
    public static Tween DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping)
    {
        var from = target.position;
        return Add(target, duration, t =>
        {
            var arc = t * numJumps % 1;
            target.position = from + (endValue - from) * t + new Vector3(0, 4 * jumpPower * arc * (1 - arc), 0);
        });
    }

    // Shakes the scale by up to strength, settling back to where it was.
    public static Tween DOShakeScale(this Transform target, float duration, Vector3 strength)
    {
        var from = target.localScale;
        return Add(target, duration, t => target.localScale = from + strength * (MathF.Sin(t * 60) * (1 - t)));
    }

    public static int DOPause(this Transform target)
    {
        var paused = 0;
        foreach (var t in tweens)
            if (t.target == target && t.active && !t.paused) (t.paused, paused) = (true, paused + 1);
        return paused;
    }
}
