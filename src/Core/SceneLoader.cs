/*
 * Loads a scene by name in single mode, which replaces every scene already open.
 */
using UnityEngine.SceneManagement;

namespace Core
{
    public static class SceneLoader
    {
        public static void Load(string sceneName)
        {
            SceneManager.LoadScene(sceneName);
        }
    }
}
