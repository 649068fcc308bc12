// A plain stand-in for Unity's scene manager, not Unity's code: LoadScene destroys the scene's objects
// at the end of the frame and runs the builder that the host put in the build list.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement;

public class Scene
{
    public int buildIndex;
    internal readonly List<Transform> roots = new();
    public GameObject[] GetRootGameObjects() => roots.Select(t => t.gameObject).ToArray();
}

public static class SceneManager
{
    // Unity's Build Settings: the host fills it with a builder for each scene
    public static Action[] scenesInBuild;
    static Scene active = new Scene();
    static int pending = -1;

    public static Scene GetActiveScene() => active;

    public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;

    internal static void LoadPending()
    {
        if (pending < 0)
            return;
        foreach (var root in active.roots.ToList())
            Engine.Remove(root.gameObject);
        active = new Scene { buildIndex = pending };
        pending = -1;
        Engine.loading++;
        scenesInBuild[active.buildIndex]();
        Engine.loading--;
        foreach (var root in active.roots.ToList())
            Engine.Activate(root.gameObject);
    }
}
