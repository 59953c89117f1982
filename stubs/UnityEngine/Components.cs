// Stands in for Unity's built-in components (UnityEngine): camera, renderer, audio and
// particles keep only the state that scripts set and read; physics does boxes, spheres and rays for real.

namespace UnityEngine;

public class Camera : Behaviour
{
    public Color backgroundColor;
    public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
}

// A value, so that every copy of a MeshRenderer has its own.
public struct Material
{
    public Color color;
}

public class MeshRenderer : Component
{
    public Material material = new() { color = Color.white };
}

// A device: it counts its plays and makes no sound.
public class AudioSource : Behaviour
{
    public int played;
    public void Play() => played++;
}

// Alive for its duration after it was activated; it draws nothing.
public class ParticleSystem : Component
{
    public Color startColor;
    public float duration = 1;
    float activated;

    void OnEnable() => activated = Time.time;

    public bool IsAlive(bool withChildren) => Time.time < activated + duration ||
        withChildren && transform.children.Any(t => t.gameObject.GetComponent<ParticleSystem>()?.IsAlive(true) == true);
}

// An animation with one event: eventTime seconds after its object became active, it sends function to the object.
public class Animation : Behaviour
{
    public float eventTime;
    public string function;
    float due = float.MaxValue;

    void OnEnable() => due = Time.time + eventTime;

    void Update()
    {
        if (Time.time < due) return;
        due = float.MaxValue;
        Engine.Send(gameObject, function);
    }
}

public abstract class Collider : Behaviour
{
    internal abstract float Distance(Vector3 point);  // 0 inside
    internal abstract float Cast(Vector3 origin, Vector3 direction);  // along the ray to the surface; Infinity on a miss
}

// A box of size, centred on its object, turning with it.
public class BoxCollider : Collider
{
    public Vector3 size = Vector3.one;

    Vector3 Local(Vector3 p) => Quaternion.Inverse(transform.rotation) * (p - transform.position);

    internal override float Distance(Vector3 point)
    {
        var p = Local(point);
        float d = 0;
        for (int i = 0; i < 3; i++) d += MathF.Pow(MathF.Max(MathF.Abs(p[i]) - size[i] / 2, 0), 2);
        return MathF.Sqrt(d);
    }

    internal override float Cast(Vector3 origin, Vector3 direction)
    {
        Vector3 o = Local(origin), d = Quaternion.Inverse(transform.rotation) * direction;
        float near = 0, far = float.PositiveInfinity;
        for (int i = 0; i < 3; i++)
        {
            if (d[i] == 0 && MathF.Abs(o[i]) > size[i] / 2) return float.PositiveInfinity;  // parallel, outside
            if (d[i] == 0) continue;
            float a = (-size[i] / 2 - o[i]) / d[i], b = (size[i] / 2 - o[i]) / d[i];
            near = MathF.Max(near, MathF.Min(a, b));
            far = MathF.Min(far, MathF.Max(a, b));
        }
        return near <= far ? near : float.PositiveInfinity;
    }
}

public class SphereCollider : Collider
{
    public float radius = 0.5f;

    internal override float Distance(Vector3 point) => MathF.Max((point - transform.position).magnitude - radius, 0);

    internal override float Cast(Vector3 origin, Vector3 direction)
    {
        var m = origin - transform.position;
        float b = Vector3.Dot(m, direction), disc = b * b - Vector3.Dot(m, m) + radius * radius, t = -b - MathF.Sqrt(disc);
        return disc >= 0 && t >= 0 ? t : float.PositiveInfinity;
    }
}

public struct RaycastHit
{
    public Collider collider;
    public float distance;
}

public static class Physics
{
    // The nearest collider that the ray meets, leaving out those that hold its origin.
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
    {
        hitInfo = new RaycastHit { distance = maxDistance };
        foreach (var c in Engine.Live<Collider>().Where(c => c.Distance(origin) > 0))
        {
            var t = c.Cast(origin, direction.normalized);
            if (t < hitInfo.distance) hitInfo = new RaycastHit { collider = c, distance = t };
        }
        return hitInfo.collider != null;
    }
}
