// Stands in for Unity's scene loading (UnityEngine.SceneManagement) in the host's frame loop.

namespace UnityEngine.SceneManagement;

public static class SceneManager
{
    // The host has one scene: the objects not kept by DontDestroyOnLoad go, and it is built again.
    public static void LoadScene(int sceneBuildIndex)
    {
        Engine.Kill(Engine.objects.Where(g => !g.transform.up && !g.kept));
        Engine.scene();
    }
}
