using UnityEngine.SceneManagement;

/// <summary>
/// The name of the scene that is open: the global map's, or an island's SceneName.
/// </summary>
public static class SceneNames
{
    public static string CurrentScene => SceneManager.GetActiveScene().name;
}
