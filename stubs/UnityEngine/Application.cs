// Stand-in for UnityEngine.Application (not Unity's code): paths, quitting and the old level-loading calls.
using System;

namespace UnityEngine;

public static class Application
{
    public static bool isPlaying => true;

    public static string persistentDataPath => Environment.CurrentDirectory;

    public static string identifier { get; set; } = "com.example.game";
    public static string version { get; set; } = "1.0";
    public static int targetFrameRate { get; set; } = -1;

    public static int loadedLevel => SceneManagement.SceneManager.GetActiveScene().buildIndex;

    public static string loadedLevelName => SceneManagement.SceneManager.GetActiveScene().name;

    public static void LoadLevel(int index) => SceneManagement.SceneManager.LoadScene(index);

    public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);

    public static void CaptureScreenshot(string filename) => ScreenCapture.CaptureScreenshot(filename, 1);

    public static void CaptureScreenshot(string filename, int superSize) => ScreenCapture.CaptureScreenshot(filename, superSize);

    /// <summary>
    /// Quit only sends OnApplicationQuit and saves PlayerPrefs here, and the program keeps running.
    /// A Unity player closes instead.
    /// </summary>
    public static void Quit()
    {
        Lifecycle.Broadcast("OnApplicationQuit", mb => mb._awoken);
        PlayerPrefs.Save();
    }
}
