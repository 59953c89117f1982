// The host's part, which Unity plays in the real game: builds the example scene in code (shapes are
// blank placeholders), runs frames at the fixed step, feeds taps and keys, presses the button of a
// shown panel and prints the screen. No rule of the game lives here.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Type = System.Type;

public static class Host
{
    /// <summary>
    /// Looked up anew on every use among active objects, so after a scene reload it reaches the
    /// rebuilt GameManager; it is null while none is active.
    /// </summary>
    static GameManager gm => Object.FindObjectOfType<GameManager>();

    public static string Start()
    {
        // Destroys every object, kept ones included, and clears the clock and pending invokes and
        // coroutines, so a second Start in one process begins from nothing.
        Engine.Reset();
        // SceneManager.LoadScene calls Engine.scene after removing the objects not kept, so a
        // reload rebuilds this same scene.
        Engine.scene = Build;
        Build();
        // Build only creates objects; Awake, OnEnable and Start run in the frames that this wait
        // plays.
        return Run("wait");
    }

    // One command, then one second of frames and the screen.
    public static string Run(string command)
    {
        var said = "";
        switch (command)
        {
            // A press counts as down during the next frame only, so of the 60 frames below just
            // the first sees the tap.
            case "": case "tap": Input.Press(KeyCode.Mouse0); break;
            case "del": Input.Press(KeyCode.Delete); break;
            case "revive": said = Press(gm.GamOver); break;
            case "next": said = Press(gm.LevComp); break;
            case "wait": break;
            // An unknown command plays no frames, so game time does not move.
            default: return "unknown command: " + command + "\n";
        }
        // Sixty steps of 1/60 s make one second of game time per command.
        for (int i = 0; i < 60; i++) Engine.Frame();
        return said + Screen();
    }

    static string Press(GameObject panel)
    {
        // The check uses activeInHierarchy, so a panel under an inactive parent also counts as
        // hidden.
        if (!panel.activeInHierarchy) return panel.name + " is not shown, so its button is not pressed\n";
        // onClick is the plain Action that Panel stored, so this calls the GameManager method
        // directly.
        panel.GetComponent<Button>().onClick();
        return "";
    }

    static IEnumerable<Transform> Children(Transform t) => Enumerable.Range(0, t.childCount).Select(t.GetChild);

    public static string Screen()
    {
        var g = gm;
        var all = Engine.objects;
        // For each child of the container, takes the last character of the name of its first
        // active "variant" child, which is the variant number: a ring showing "variant 3" gives
        // '3'. Children with no active variant, such as the first disc or a ring with every
        // variant off, are left out, so the count can be lower than the container's child count.
        var rings = Children(Object.FindObjectOfType<PlatformContainer>().transform)
            .Select(r => Children(r).FirstOrDefault(v => v.name.StartsWith("variant") && v.gameObject.activeSelf))
            .Where(v => v != null).Select(v => v.name[^1]).ToList();
        // The menu is checked first, then level complete, then game over, so if several are active
        // only the first in that order is shown.
        var panel = g.MainMenu.activeSelf ? "main menu" : g.LevComp.activeSelf ? "level complete"
            : g.GamOver.activeSelf ? "game over, " + g.compPercent.text : "none";
        var bg = Camera.main.backgroundColor;
        // Prefabs are out of Engine.objects, so only instances count, active or not; each gives
        // the Text that Popup put as its child 0.
        var popups = all.Where(o => o.name is "ScorePart" or "ComboPart").Select(o => o.transform.GetChild(0).GetComponent<Text>().text);
        var sounds = Children(AudioManager._AudioInstance.transform).Select(t => t.GetComponent<AudioSource>()).Where(s => s.played > 0).ToList();
        // Color is a record struct, so IndexOf finds an entry only on exact equality and gives -1
        // for a background between palette colours.
        var screen = $"level {g.currentLevel.text} next {g.nextLevel.text} | score {g.scoreTxt.text} | {g.highScoreTxt.text} | progress {g.progressSlider.value:0.##} of {g.noOfPlat}\n" +
            $"panel: {panel}\nrings {rings.Count}: {string.Join(" ", rings)}\n" +
            $"palette {System.Array.IndexOf(g.BGColor, bg)}, background {bg.r:0.00} {bg.g:0.00} {bg.b:0.00}\n" +
            $"ball {(GameObject.FindGameObjectWithTag("Player") ? "shown" : "hidden")} | splashes {all.Count(o => o.name == "Splash")}" +
            $" | bursts {all.Count(o => o.name == "Burst" && o.activeInHierarchy)}\npopups: {string.Join(", ", popups)}\n" +
            $"sounds: {string.Join(", ", sounds.Select(s => s.name + " x" + s.played))}\n";
        // Play counts are cleared after each screen, so a sound played three times shows as "x3"
        // once and is then left off until it plays again.
        sounds.ForEach(s => s.played = 0);
        return screen;
    }

    static GameObject Make(string name, Transform parent, params Type[] types)
    {
        // The constructor adds the object to Engine.objects and creates its components at once;
        // the parent is set afterwards, with the object still at the origin.
        var g = new GameObject(name, types);
        g.transform.parent = parent;
        return g;
    }

    static T Add<T>(string name, Transform parent) where T : Component => Make(name, parent, typeof(T)).GetComponent<T>();

    static GameObject Tag(GameObject g, string tag, float y = 0, float z = 0)
    {
        g.tag = tag;
        g.transform.position = new Vector3(0, y, z);
        return g;
    }

    static void Burst(Transform parent) => Make("Burst", parent, typeof(ParticleSystem), typeof(CFX_AutoDestructShuriken)).SetActive(false);

    static GameObject Disc(string tag, float y)
    {
        // The object is named after its tag; its box is 4.4 wide and deep and 0.4 high, centred at
        // height y.
        var disc = Tag(Make(tag, null, typeof(RandomRotation), typeof(BoxCollider), typeof(MeshRenderer)), tag, y);
        disc.GetComponent<BoxCollider>().size = new Vector3(4.4f, 0.4f, 4.4f);
        return disc;
    }

    // Child 0 a placeholder, then variants 1-8 of twelve 30° pieces round the pole, the first k of variant k danger pieces.
    static GameObject Ring()
    {
        var ring = Make("Platform", null, typeof(RandomRotation));
        Make("placeholder", ring.transform);
        for (int k = 1; k <= 8; k++)
        {
            var variant = Make("variant " + k, ring.transform, typeof(MeshRenderer));
            Burst(variant.transform);
            for (int i = 0; i < 12; i++)
            {
                // Example: in variant 3 pieces 0, 1 and 2 are PlatformIn and pieces 3 to 11
                // PlatformOut.
                var tag = i < k ? "PlatformIn" : "PlatformOut";
                var piece = Tag(Make(tag, variant.transform, typeof(BoxCollider), typeof(MeshRenderer)), tag);
                // Each piece sits 1.7 from the pole, turned 30° per index about y; piece 3, at
                // 90°, lands at (-1.7, 0, 0).
                piece.transform.position = Quaternion.Euler(0, 30 * i, 0) * new Vector3(0, 0, -1.7f);
                piece.transform.eulerAngles = new Vector3(0, 30 * i, 0);
                // The width 3.4 · sin 15°, about 0.88, is the chord 2 · 1.7 · sin(30°/2) of a 30°
                // slice at radius 1.7.
                piece.GetComponent<BoxCollider>().size = new Vector3(3.4f * System.MathF.Sin(System.MathF.PI / 12), 0.4f, 1);
                // Only PlatformOut pieces get a Burst child; the variant holds one of its own as
                // well.
                if (i >= k) Burst(piece.transform);
            }
            // All eight variants start inactive, so Screen lists a copy of this ring only once one
            // variant is switched on.
            variant.SetActive(false);
        }
        // Taken out of Engine.objects with its whole tree, so the prefab gets no frames and no
        // Find sees it; copies made from it rejoin the scene.
        return Engine.Prefab(ring);
    }

    static GameObject Popup(string name, bool text)
    {
        var popup = Make(name, null, typeof(SplashDestroy), typeof(Animation));
        // The Animation sends Des to the instance eventTime seconds after it becomes active: 1.5 s
        // for text popups, 0.3 s for the splash.
        var animation = popup.GetComponent<Animation>();
        (animation.eventTime, animation.function) = (text ? 1.5f : 0.3f, "Des");
        // The Text is child 0, the one Screen reads from each popup.
        if (text) Make("Text", popup.transform, typeof(Text));
        return Engine.Prefab(popup);
    }

    static GameObject Panel(string name, System.Action onClick)
    {
        var panel = Make(name, null, typeof(Button));
        // Bound to the GameManager made in the same Build, so a rebuilt scene gets buttons for its
        // own manager.
        panel.GetComponent<Button>().onClick = onClick;
        panel.SetActive(false);
        return panel;
    }

    /// <summary>
    /// Twenty colours, red rising from 0 to 0.95 in steps of 0.05 and blue falling from 1 to 0.05:
    /// index 10 gives (0.5, green, 0.5). Each role below gets its own green, so the same index
    /// differs per role.
    /// </summary>
    static Color[] Palette(float green) => Enumerable.Range(0, 20).Select(i => new Color(i / 20f, green, 1 - i / 20f)).ToArray();

    // The scene, every object made before any Awake; the platform container comes before the GameManager and the ball.
    static void Build()
    {
        // Tagged so that Camera.main, which searches by the MainCamera tag, finds it.
        Tag(Make("Main Camera", null, typeof(Camera)), "MainCamera");
        Make("MidPole", null, typeof(MeshRenderer));
        var container = Add<PlatformContainer>("PlatformContainer", null);
        var first = Disc("FirstPlatform", -5.6f);
        // As a child of the container it is a slot with no variant, which Screen skips.
        first.transform.parent = container.transform;
        Burst(first.transform);
        container.Platform = Ring();
        container.LastPlatform = Engine.Prefab(Disc("LastPlatform", 0));
        var ball = Add<BallScript>("Ball", null);
        // The ball starts at height -5, above the first disc's top at -5.4, and at z -1.7, the
        // distance from the pole where ring pieces sit. With radius 0 the trigger test fires only
        // when the ball's centre lies inside a box.
        Tag(ball.gameObject, "Player", -5, -1.7f).AddComponent<SphereCollider>().radius = 0;
        (ball.PlatContainer, ball.Splash) = (container.gameObject, Popup("Splash", false));
        var audio = Add<AudioManager>("AudioManager", null);
        // Each sound is a child of the AudioManager object, where Screen counts its plays.
        AudioSource Sound(string name) => Add<AudioSource>(name, audio.transform);
        (audio.BG, audio.PlatformIn, audio.PlatformOut, audio.LevComp, audio.BalBounce) =
            (Sound("BG"), Sound("PlatformIn"), Sound("PlatformOut"), Sound("LevComp"), Sound("BalBounce"));
        Make("ScoreManager", null, typeof(ScoreManager));
        var gm = Add<GameManager>("GameManager", null);
        gm.BallBreaking = Engine.Prefab(Tag(Make("BallBreaking", null), "Respawn"));
        (gm.ScorePart, gm.ComboPart) = (Popup("ScorePart", true), Popup("ComboPart", true));
        var bar = Make("LevelBar", null, typeof(Shadow)).transform;
        gm.currentLevel = Add<Text>("CurrentLevel", bar);
        gm.nextLevel = Add<Text>("NextLevel", Make("NextCircle", bar, typeof(Image)).transform);
        (gm.scoreTxt, gm.highScoreTxt) = (Add<Text>("Score", null), Add<Text>("Best", null));
        gm.scoreTxt.fontSize = 90;
        gm.progressSlider = Add<Slider>("Progress", null);
        var fill = Make("FillArea", gm.progressSlider.transform).transform;
        Add<Image>("Background", fill);
        Add<Image>("Fill", fill);
        Add<Image>("Handle", Make("HandleArea", gm.progressSlider.transform).transform);
        gm.MainMenu = Make("MainMenu", null);
        gm.bgColorTxt = new[] { Add<Text>("TapToPlay", gm.MainMenu.transform) };
        gm.LevComp = Panel("LevelComplete", gm.NextLevel);
        gm.GamOver = Panel("GameOver", gm.Revive);
        gm.compPercent = Add<Text>("Percent", gm.GamOver.transform);
        gm.bgColorImg = new[] { Add<Image>("ReviveButton", gm.GamOver.transform) };
        (gm.InnerPlatformColor, gm.OuterPlatformColor, gm.MidPoleColor, gm.BGColor) = (Palette(0.6f), Palette(0.4f), Palette(0.2f), Palette(0));
    }
}
