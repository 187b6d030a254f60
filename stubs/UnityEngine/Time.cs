// Stand-in for UnityEngine.Time (not Unity's code): the frame clock that PlayerLoop.Step advances.
namespace UnityEngine;

public static class Time
{
    private static float s_timeScale = 1f;

    public static float time { get; private set; }
    public static float deltaTime { get; private set; }
    public static float unscaledTime { get; private set; }
    public static float unscaledDeltaTime { get; private set; }
    public static float realtimeSinceStartup { get; private set; }
    public static int frameCount { get; internal set; }

    public static float timeScale { get => s_timeScale; set => s_timeScale = value < 0f ? 0f : value; }

    internal static void Advance(float dt)
    {
        unscaledDeltaTime = dt;
        deltaTime = dt * s_timeScale;
        time += deltaTime;
        unscaledTime += dt;
        // Advances by the frame step given to Advance rather than by the wall clock, as Unity
        // does.
        realtimeSinceStartup += dt;
    }
}
