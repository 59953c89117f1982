// Stands in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform): plain objects that the frame loop in Engine.cs drives.

namespace UnityEngine;

public class Object
{
    public string name;

    public static implicit operator bool(Object o) =>
        o switch { null => false, GameObject g => !g.destroyed, Component c => c.gameObject, _ => true };

    /// <summary>
    /// Only a GameObject original works here; Unity also accepts a component and clones its object.
    /// </summary>
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
    {
        var g = Copy((GameObject)(Object)original, null);
        g.transform.position = position;
        g.transform.rotation = rotation;
        g.Enable(false);
        return (T)(Object)g;
    }

    static GameObject Copy(GameObject o, Transform parent)
    {
        var g = new GameObject(o.name) { tag = o.tag, active = o.active };
        var t = g.transform;
        (t.up, t.local, t.localRot, t.localScale) = (parent, o.transform.local, o.transform.localRot, o.transform.localScale);
        parent?.children.Add(t);
        foreach (var c in o.components)
        {
            // A shallow copy: fields pointing into the original's tree still point there, unlike
            // Unity, which redirects them to the new copies.
            var k = (Component)c.MemberwiseClone();
            (k.gameObject, k.awake, k.started) = (g, false, false);
            g.components.Add(k);
        }
        foreach (var child in o.transform.children) Copy(child.gameObject, t);
        return g;
    }

    public static void Destroy(GameObject obj)
    {
        if (obj) Engine.doomed.Add(obj);
    }

    public static void DestroyImmediate(GameObject obj) => Engine.Kill(new[] { obj });

    public static void DontDestroyOnLoad(GameObject target) => target.kept = true;

    public static T FindObjectOfType<T>() where T : Component => Engine.Live<T>().FirstOrDefault();
}

public class GameObject : Object
{
    public string tag = "Untagged";
    internal bool active = true, destroyed, kept;
    internal readonly List<Component> components = new();
    public Transform transform { get; }

    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        transform = new Transform { gameObject = this };
        Engine.objects.Add(this);
        foreach (var type in components) AddComponent(type);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    /// <summary>
    /// Awake waits for the next frame here, unlike Unity, which runs it at once when adding to an
    /// active object.
    /// </summary>
    Component AddComponent(Type type)
    {
        var c = (Component)Activator.CreateInstance(type);
        c.gameObject = this;
        components.Add(c);
        return c;
    }

    /// <summary>
    /// Transform is not in the component list, so GetComponent&lt;Transform&gt;() gives null here,
    /// unlike Unity.
    /// </summary>
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public bool activeSelf => active;
    public bool activeInHierarchy => active && (!transform.up || transform.up.gameObject.activeInHierarchy);

    /// <summary>
    /// Deactivating sends no OnDisable here, unlike Unity.
    /// </summary>
    public void SetActive(bool value)
    {
        var was = activeInHierarchy;
        active = value;
        if (!was) Enable(true);
    }

    // Awake for components that had none, and OnEnable for them (for all, on a new activation).
    internal void Enable(bool activation)
    {
        if (!activeInHierarchy) return;
        foreach (var c in components.ToArray())
        {
            if (destroyed) return;
            if (c.awake && !activation) continue;
            if (!c.awake) { c.awake = true; Engine.Call(c, "Awake"); }
            if (c is not Behaviour { enabled: false }) Engine.Call(c, "OnEnable");
        }
        foreach (var t in transform.children.ToArray()) t.gameObject.Enable(activation);
    }

    internal IEnumerable<GameObject> Tree() => transform.children.SelectMany(t => t.gameObject.Tree()).Prepend(this);

    static IEnumerable<GameObject> Active => Engine.objects.Where(g => g.activeInHierarchy);
    public static GameObject Find(string name) => Active.FirstOrDefault(g => g.name == name);
    public static GameObject FindGameObjectWithTag(string tag) => Active.FirstOrDefault(g => g.tag == tag);
    public static GameObject[] FindGameObjectsWithTag(string tag) => Active.Where(g => g.tag == tag).ToArray();
}

public class Component : Object
{
    internal bool awake, started;
    public GameObject gameObject { get; internal set; }
    public new string name => gameObject.name;
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));

    public void StartCoroutine(string methodName)
    {
        var routine = (System.Collections.IEnumerator)Engine.Call(this, methodName);
        if (routine.MoveNext()) Engine.routines.Add((this, routine));
    }

    public static void print(object message) => Console.WriteLine(message);
}

// Position and rotation follow the parent; scale stays the object's own.
public class Transform : Component
{
    internal Transform up;
    internal readonly List<Transform> children = new();
    internal Vector3 local;
    internal Quaternion localRot = Quaternion.identity;
    public Vector3 localScale = Vector3.one;

    public Transform parent
    {
        get => up;
        set
        {
            var (p, r) = (position, rotation);
            up?.children.Remove(this);
            up = value;
            value?.children.Add(this);
            (position, rotation) = (p, r);
        }
    }

    public Vector3 position
    {
        get => up ? up.position + up.rotation * local : local;
        set => local = up ? Quaternion.Inverse(up.rotation) * (value - up.position) : value;
    }

    public Quaternion rotation
    {
        get => up ? up.rotation * localRot : localRot;
        set => localRot = up ? Quaternion.Inverse(up.rotation) * value : value;
    }

    public Vector3 eulerAngles { set => rotation = Quaternion.Euler(value.x, value.y, value.z); }
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    public void Rotate(float xAngle, float yAngle, float zAngle) => localRot *= Quaternion.Euler(xAngle, yAngle, zAngle);
    public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
}
