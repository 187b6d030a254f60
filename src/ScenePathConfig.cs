/// <summary>
/// Constants that define scenes path
/// </summary>
public class ScenePathConfig
{
    /// <summary>
    /// Scene names, which must match the scene names in the build.
    /// </summary>
    public const string TestScene = "TestScene";
    public const string WorldMapScene = "WorldMapScene";
    public const string SceneLoader = "SceneLoader";
}
