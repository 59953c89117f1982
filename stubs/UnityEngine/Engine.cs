// Stands in for the Unity engine's player loop and services (UnityEngine): a plain frame loop that the
// host drives, not Unity. ../../../shared/design.md says what each part does.
using System.Collections;
using System.Reflection;

namespace UnityEngine;

// For the host: the scene's objects, its builder, and one frame at a time.
public static class Engine
{
    public static readonly List<GameObject> objects = new();  // in the order they were created
    public static Action scene;  // builds the scene; SceneManager.LoadScene calls it
    internal static readonly List<GameObject> doomed = new();
    internal static readonly List<(MonoBehaviour by, string method, float at)> invokes = new();
    internal static readonly List<(MonoBehaviour by, IEnumerator routine)> routines = new();
    static HashSet<(Collider, Collider)> touching = new();
    static readonly Dictionary<(Type, string), MethodInfo> methods = new();

    // A message found by name, as Unity sends it; a component without that method ignores it.
    internal static object Call(Component c, string name, params object[] args)
    {
        var key = (c.GetType(), name);
        if (!methods.TryGetValue(key, out var m))
            methods[key] = m = key.Item1.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        return m?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
    }

    internal static void Send(GameObject g, string name, params object[] args)
    {
        foreach (var c in g.components.ToArray()) Call(c, name, args);
    }

    internal static IEnumerable<T> Live<T>() where T : Component =>
        objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).Where(c => c is not Behaviour { enabled: false });

    // Keeps g as a prefab: out of the scene, so that no message and no Find reaches it.
    public static GameObject Prefab(GameObject g)
    {
        objects.RemoveAll(new HashSet<GameObject>(g.Tree()).Contains);
        return g;
    }

    internal static void Kill(IEnumerable<GameObject> roots)
    {
        foreach (var g in roots.ToArray())
        {
            g.transform.up?.children.Remove(g.transform);
            foreach (var o in g.Tree()) o.destroyed = true;
        }
        objects.RemoveAll(o => o.destroyed);
    }

    // Destroys every object, kept ones too, for a new start in the same process.
    public static void Reset()
    {
        Kill(objects.Where(g => !g.transform.up));
        invokes.Clear();
        routines.Clear();
        touching.Clear();
        Time.time = 0;
    }

    public static void Frame()
    {
        Time.time += Time.deltaTime;
        Input.Step();
        foreach (var g in objects.Where(g => !g.transform.up).ToArray()) g.Enable(false);
        foreach (var g in objects.ToArray())
            foreach (var b in g.components.OfType<Behaviour>().ToArray())
                if (g && g.activeInHierarchy && b.enabled)
                {
                    if (!b.started) { b.started = true; Call(b, "Start"); }
                    Call(b, "Update");
                }
        foreach (var i in invokes.Where(i => i.at <= Time.time).ToArray())
        {
            invokes.Remove(i);
            if (i.by) Call(i.by, i.method);
        }
        foreach (var r in routines.ToArray())
            if (!r.by || !r.by.gameObject.activeInHierarchy ||
                r.routine.Current is not CustomYieldInstruction { keepWaiting: true } && !r.routine.MoveNext())
                routines.Remove(r);
        var now = new HashSet<(Collider, Collider)>();
        var boxes = Live<BoxCollider>().ToList();
        foreach (var s in Live<SphereCollider>().ToList())
            foreach (var b in boxes)
                if (b.Distance(s.transform.position) <= s.radius && now.Add((s, b)) && !touching.Contains((s, b)))
                {
                    Send(s.gameObject, "OnTriggerEnter", b);
                    Send(b.gameObject, "OnTriggerEnter", s);
                }
        touching = now;
        Kill(doomed);
        doomed.Clear();
    }
}

public static class Time
{
    public static float time;
    public static float deltaTime => 1 / 60f;
}

public enum KeyCode { Delete = 127, Mouse0 = 323 }

public static class Input
{
    static HashSet<KeyCode> pressed = new(), down = new();
    public static void Press(KeyCode key) => pressed.Add(key);  // for the host: down during the next frame
    internal static void Step() => (down, pressed) = (pressed, new());
    public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);
}

// Saved keys, in a plain file in the working folder.
public static class PlayerPrefs
{
    const string file = "PlayerPrefs.txt";
    static readonly Dictionary<string, int> keys = File.Exists(file)
        ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new();
    public static int GetInt(string key) => keys.GetValueOrDefault(key);
    public static void SetInt(string key, int value) { keys[key] = value; Save(); }
    public static void DeleteAll() { keys.Clear(); Save(); }
    static void Save() => File.WriteAllLines(file, keys.Select(k => k.Key + "=" + k.Value));
}

public abstract class CustomYieldInstruction
{
    public abstract bool keepWaiting { get; }
}

public class WaitForSeconds : CustomYieldInstruction
{
    readonly float until;
    public WaitForSeconds(float seconds) => until = Time.time + seconds;
    public override bool keepWaiting => Time.time < until;
}

public class HideInInspector : Attribute { }

public class RequireComponent : Attribute
{
    public RequireComponent(Type requiredComponent) { }
}

public static class Debug
{
    public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }  // a renderer's work: nothing drawn
}
