/*
 * Drives the game through a headless Host and Engine and checks what it does. Each test starts
 * from wiped PlayerPrefs, sends commands such as tap, wait, revive and next, then checks the
 * returned screen text, scene objects, saved keys and console output captured in printed.
 * Engine.Frame steps frames by hand, and Turn sets named rings so that a tap lands on a known
 * piece. Play runs the test assembly as a separate dotnet process to see what outlives a restart.
 * Waiter and TweenWaitTests check on which frame DOTween coroutine waits resume.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Collects everything written to Console during one test, so log lines such as GameOver or
    /// Level Completed can be asserted.
    /// </summary>
    readonly System.IO.StringWriter printed = new();

    public GameTests()
    {
        // Without this, Level, GamePlayed and HighScore would carry over from the previous test.
        PlayerPrefs.DeleteAll();
        System.Console.SetOut(printed);
    }

    /// <summary>
    /// Both are looked up on every access rather than cached, so they find whichever instance is in
    /// the scene at that moment, including after a level reload.
    /// </summary>
    static GameManager Gm => Object.FindObjectOfType<GameManager>();
    static Transform Stack => Object.FindObjectOfType<PlatformContainer>().transform;

    /// <summary>
    /// Each part only has to appear somewhere in screen, in any order.
    /// </summary>
    static void Shows(string screen, params string[] parts)
    {
        foreach (var part in parts) Assert.Contains(part, screen);
    }

    // Turns ring r so that its piece p is under the ball: piece 0 is a danger piece in every variant, piece 6 a safe one.
    static void Turn(int r, int p) => GameObject.Find(r.ToString()).transform.eulerAngles = new Vector3(0, -30 * p, 0);

    // The first tap breaks ring 0 and stops on ring 1's danger piece.
    static string BreakOneRing()
    {
        Host.Start();
        Turn(0, 6);
        Turn(1, 0);
        return Host.Run("tap");
    }

    [Fact]
    public void StartSavesLevelOneAndBuildsTheRingsOfTheSavedLevel()
    {
        // A fresh start saves level 1 and shows 4 rings, each reported as 1, plus palette 0.
        Assert.StartsWith("level 1 next 2 | score 0 | BEST : 0 | progress 0 of 4\npanel: main menu\nrings 4: 1 1 1 1\npalette 0,", Host.Start());
        Assert.Equal((1, 1), (PlayerPrefs.GetInt("Level"), PlayerPrefs.GetInt("GamePlayed")));
        Assert.Equal("LastPlatform", Stack.GetChild(5).tag);
        Assert.Equal((Gm.OuterPlatformColor[0], Gm.MidPoleColor[0]), (GameObject.FindGameObjectWithTag("PlatformIn").GetComponent<MeshRenderer>().material.color,
            GameObject.Find("MidPole").GetComponent<MeshRenderer>().material.color));
        PlayerPrefs.SetInt("Level", 23);
        // At level 23 the stack has 48 rings, each reported as 7 or 8, and palette 2 is used.
        Assert.Matches(@"rings 48: ([78] ){47}[78]\npalette 2,", Host.Start());
        Assert.DoesNotContain("main menu", Host.Run("tap"));
    }

    [Fact]
    public void BallBouncesWithSoundAndSplashWhileTheRingsTurn()
    {
        Shows(Host.Start(), "splashes 1", "sounds: BalBounce x1\n");
        var splash = GameObject.Find("Splash");
        Assert.Same(Stack.GetChild(0), splash.transform.parent);
        var (ball, piece) = (GameObject.FindGameObjectWithTag("Player").transform, GameObject.FindGameObjectWithTag("PlatformIn").transform);
        var (from, top) = (piece.position, -5f);
        // top starts at -5 as a floor and records the ball's highest point over 24 frames.
        for (int i = 0; i < 24; i++, Engine.Frame()) top = System.Math.Max(top, ball.position.y);
        // Unity's bool conversion is false for a destroyed object, so the splash has to be gone
        // within those frames.
        Assert.False(splash);
        Assert.InRange(top, -4f, -3.79f);
        Assert.NotEqual(from, piece.position);
    }

    static string Play(string input)
    {
        // Passing the assembly path to dotnet runs the Host as a program of its own, reading
        // commands from stdin.
        var start = new ProcessStartInfo("dotnet", typeof(Host).Assembly.Location) { RedirectStandardInput = true, RedirectStandardOutput = true };
        using var program = Process.Start(start);
        program.StandardInput.Write(input);
        // Closing stdin gives the child end of input. An empty string therefore only starts the
        // game.
        program.StandardInput.Close();
        // Blocks until the child closes stdout, which normally means it has exited.
        return program.StandardOutput.ReadToEnd();
    }

    [Fact]
    public void DeleteKeyWipesTheKeysThatOtherwiseSurviveARestart()
    {
        PlayerPrefs.SetInt("GamePlayed", 1);
        PlayerPrefs.SetInt("Level", 2);
        // The level set in this process is read by the child, so the keys live in storage outside
        // the process.
        Assert.StartsWith("level 2 next 3", Play("wait\n"));
        Assert.Contains("PlayerPrefs Del", Play("del\n"));
        Assert.StartsWith("level 1 next 2", Play(""));
    }

    [Fact]
    public void TapDropsThroughSafeRingsAndScoresAtTheDangerPiece()
    {
        Host.Start();
        Turn(0, 6);
        Turn(1, 6);
        Turn(2, 0);
        Shows(Host.Run("tap"), "score 2 |", "rings 2: 1 1\n", "popups: 2, + 2\n", "PlatformOut x3");
        // The stack stands at y 2.25 after two rings are broken.
        Assert.Equal(2.25f, Stack.position.y, 4);
        // A value just under 2 is accepted while the slider is still moving toward two broken
        // rings.
        Assert.InRange(Gm.progressSlider.value, 1.8f, 2f);
        // Only bursts without a parent are counted. Their colours alternate between the inner
        // piece colour and white.
        var bursts = Engine.objects.Where(o => o.name == "Burst" && !o.transform.parent).Select(o => o.GetComponent<ParticleSystem>().startColor);
        var piece = Gm.InnerPlatformColor[0];
        Assert.Equal(new[] { piece, Color.white, piece, Color.white, piece }, bursts);
        Assert.True(GameObject.Find("2").GetComponent<RandomRotation>().enabled);
    }

    [Fact]
    public void BurstsGoOnceTheirParticlesDieOrOnlyDeactivate()
    {
        BreakOneRing();
        var bursts = Engine.objects.Where(o => o.name == "Burst" && o.activeInHierarchy).ToList();
        Assert.Equal(3, bursts.Count);
        // With OnlyDeactivate set, this burst should survive its particles' end and merely be
        // switched off.
        bursts[0].GetComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = true;
        Host.Run("wait");
        Assert.True(bursts[0] && !bursts[0].activeSelf);
        Assert.All(bursts.Skip(1), b => Assert.False(b));
    }

    [Fact]
    public void TapOverADangerPieceEndsTheGameAndSavesABeatenHighScore()
    {
        BreakOneRing();
        // Ring 1 is aimed at its danger piece again because it may have turned during the first
        // tap.
        Turn(1, 0);
        // 25 % is one broken ring out of the four rings of level 1.
        Shows(Host.Run("tap"), "panel: game over, 25 % Complete\n", "ball hidden", "PlatformIn x1");
        Assert.Contains("GameOver", printed.ToString());
        Assert.True(GameObject.FindGameObjectWithTag("Respawn"));
        var background = Camera.main.backgroundColor;
        Assert.Equal((background, 170), (Gm.scoreTxt.color, Gm.scoreTxt.fontSize));
        // with copies the Color struct, changing only its alpha to .8.
        Assert.Equal(background with { a = .8f }, Gm.progressSlider.transform.GetChild(1).GetChild(0).GetComponent<Image>().color);
        Assert.Equal(1, PlayerPrefs.GetInt("HighScore"));
        Assert.Contains("ball hidden", Host.Run("tap"));
    }

    [Fact]
    public void ScoreIsRingsTimesLevelAndAnUnbeatenHighScoreStays()
    {
        PlayerPrefs.SetInt("GamePlayed", 1);
        PlayerPrefs.SetInt("Level", 3);
        PlayerPrefs.SetInt("HighScore", 100);
        // Level 3 times one broken ring gives a score of 3.
        Shows(BreakOneRing(), "score 3 |", "popups: + 3\n");
        Turn(1, 0);
        Host.Run("tap");
        Assert.Equal(100, PlayerPrefs.GetInt("HighScore"));
    }

    [Fact]
    public void ReviveBringsTheBallBackOnlyFromTheGameOverPanel()
    {
        Host.Start();
        // Revive before any game over only reports that its button cannot be pressed.
        Assert.StartsWith("GameOver is not shown, so its button is not pressed\n", Host.Run("revive"));
        Turn(0, 0);
        Host.Run("tap");
        Turn(0, 0);
        Host.Run("tap");
        Shows(Host.Run("revive"), "panel: none\n", "ball shown", "BalBounce");
        Assert.False(GameObject.FindGameObjectWithTag("Respawn"));
        Assert.Equal((Color.white, 90), (Gm.scoreTxt.color, Gm.scoreTxt.fontSize));
        Assert.True(GameObject.Find("0").GetComponent<RandomRotation>().enabled);
    }

    [Fact]
    public void LastPlatformCompletesTheLevel()
    {
        Host.Start();
        for (int r = 0; r < 4; r++) Turn(r, 6);
        // The mouse is pressed and frames are stepped directly, instead of going through Host.Run.
        Input.Press(KeyCode.Mouse0);
        for (int i = 0; i < 20; i++) Engine.Frame();
        Assert.Contains("Level Completed", printed.ToString());
        Assert.True(GameObject.Find("Splash"));
        Shows(Host.Run("wait"), "panel: level complete\nrings 0:", "LevComp x1");
        var ball = Object.FindObjectOfType<BallScript>();
        Assert.True(ball.Completed);
        // After completion the ball rests at y -5. A further tap neither bounces it nor moves the
        // stack.
        Assert.Equal(-5, ball.transform.position.y, 4);
        var stack = Stack.position;
        Assert.DoesNotContain("BalBounce", Host.Run("tap"));
        Assert.Equal(stack, Stack.position);
    }

    [Fact]
    public void NextLevelLoadsLevelTwoAndKeepsTheScore()
    {
        BreakOneRing();
        Assert.StartsWith("LevelComplete is not shown, so its button is not pressed\n", Host.Run("next"));
        // Ring 0 is already broken, so the other three are turned to piece 6 and one tap clears
        // the level.
        for (int r = 1; r < 4; r++) Turn(r, 6);
        Host.Run("tap");
        // Level 2 brings 6 rings and palette 1, and the score of 1 carries over.
        Shows(Host.Run("next"), "level 2 next 3 | score 1 |", "panel: main menu\nrings 6: 1 1 1 1 1 1\npalette 1,");
        Assert.Equal(2, PlayerPrefs.GetInt("Level"));
        // Exactly one ScoreManager and one AudioManager must remain after the reload.
        Assert.Single(Engine.objects, o => o.GetComponent<ScoreManager>());
        Assert.Single(Engine.objects, o => o.GetComponent<AudioManager>());
    }
}

/// <summary>
/// Records Time.time each time a DOTween wait yields control back, so the frame each wait ends on
/// can be checked.
/// </summary>
public class Waiter : MonoBehaviour
{
    public readonly List<float> ends = new();
    public Transform other;

    void Start() => StartCoroutine("Waits");

    IEnumerator Waits()
    {
        var tween = transform.DOMove(Vector3.one, 0.5f);
        // Resumes once the tween has started, which the test expects on frame 2.
        yield return new DOTweenCYInstruction.WaitForStart(tween);
        ends.Add(Time.time);
        // Resumes once the tween reaches 0.25 s of its 0.5 s run.
        yield return new DOTweenCYInstruction.WaitForPosition(tween, 0.25f);
        ends.Add(Time.time);
        yield return new DOTweenCYInstruction.WaitForElapsedLoops(tween, 1);
        ends.Add(Time.time);
        yield return new DOTweenCYInstruction.WaitForCompletion(transform.DOScale(Vector3.one, 0.5f));
        ends.Add(Time.time);
        // This tween is never rewound; the test expects the wait to end when it finishes, 30
        // frames after the previous wait.
        yield return new DOTweenCYInstruction.WaitForRewind(transform.DOMove(Vector3.one, 0.5f));
        ends.Add(Time.time);
        tween = other.DOMove(Vector3.one, 0.5f);
        // Destroying the target should kill its tween, and WaitForKill is expected to end one
        // frame later.
        Destroy(other.gameObject);
        yield return new DOTweenCYInstruction.WaitForKill(tween);
        ends.Add(Time.time);
    }
}

public class TweenWaitTests
{
    [Fact]
    public void CoroutineWaitsOnATweenEndAtTheRightFrame()
    {
        Engine.Reset();
        var waiter = new GameObject("waiter", typeof(Waiter)).GetComponent<Waiter>();
        waiter.other = new GameObject("other").transform;
        for (int i = 0; i < 120; i++) Engine.Frame();
        // Rounding t * 60 turns each time into a frame number at 60 frames per second. The 0.5 s
        // tweens last 30 frames, giving 31, 61 and 91. The 0.25 s position is reached 15 frames
        // after the tween starts, giving 16. The kill is noticed on frame 92.
        Assert.Equal(new[] { 2, 16, 31, 61, 91, 92 }, waiter.ends.Select(t => (int)System.MathF.Round(t * 60)));
    }
}
