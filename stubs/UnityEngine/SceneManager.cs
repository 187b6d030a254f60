// Stand-in for UnityEngine.SceneManagement (not Unity's code): scene loading destroys the old scene's objects and raises sceneLoaded for the host to rebuild.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement;

public enum LoadSceneMode
{
    Single,
    Additive,
}

public struct Scene
{
    public string name { get; internal set; }
    public int buildIndex { get; internal set; }
    public int handle { get; internal set; }
}

public static class SceneManager
{
    private static readonly List<string> s_names = new List<string>();
    private static Scene s_active = new Scene { name = "", buildIndex = 0, handle = 1 };
    private static Scene? s_pending;

    public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

    public static Scene GetActiveScene() => s_active;

    public static void LoadScene(int sceneBuildIndex)
    {
        string name = sceneBuildIndex >= 0 && sceneBuildIndex < s_names.Count ? s_names[sceneBuildIndex] : s_active.buildIndex == sceneBuildIndex ? s_active.name : "";
        s_pending = new Scene { name = name, buildIndex = sceneBuildIndex };
    }

    public static void LoadScene(string sceneName)
    {
        int index = s_names.IndexOf(sceneName);
        // An unknown name is appended to s_names and still loads as an empty scene, whereas Unity
        // logs an error and loads nothing for a scene that is not in the build settings.
        if (index < 0)
        {
            s_names.Add(sceneName);
            index = s_names.Count - 1;
        }
        s_pending = new Scene { name = sceneName, buildIndex = index };
    }

    internal static void LoadPending()
    {
        if (s_pending == null)
        {
            return;
        }
        Scene scene = s_pending.Value;
        s_pending = null;
        foreach (GameObject go in Lifecycle.gameObjects.ToArray())
        {
            if (go && go.transform.parent == null && !go._dontDestroy)
            {
                Lifecycle.DestroyNow(go);
            }
        }
        scene.handle = s_active.handle + 1;
        s_active = scene;
        int depth = Lifecycle.gameDepth;
        Lifecycle.gameDepth = 0;
        try
        {
            sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
        }
        finally
        {
            Lifecycle.gameDepth = depth;
        }
    }
}
