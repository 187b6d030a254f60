// Stand-in for UnityEngine's Screen and Input (not Unity's code): screen size and input state that the host sets (axes through PlayerLoop.SetAxis).
using System;
using System.Collections.Generic;

namespace UnityEngine;

public static class Screen
{
    public static int width { get; set; } = 1080;
    public static int height { get; set; } = 1920;
    public static float dpi { get; set; } = 320f;
}

public enum TouchPhase
{
    Began,
    Moved,
    Stationary,
    Ended,
    Canceled,
}

public struct Touch
{
    public int fingerId { get; set; }
    public Vector2 position { get; set; }
    public Vector2 deltaPosition { get; set; }
    public TouchPhase phase { get; set; }
}

public static class Input
{
    public static Vector3 mousePosition { get; set; }
    public static bool anyKey { get; set; }
    public static bool multiTouchEnabled { get; set; } = true;
    public static Touch[] touches { get; set; } = Array.Empty<Touch>();

    public static int touchCount => touches.Length;

    public static Touch GetTouch(int index) => touches[index];

    internal static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();

    /// <summary>
    /// An axis that was never set gives 0 here, while Unity throws an ArgumentException for an axis
    /// not set up.
    /// </summary>
    public static float GetAxis(string axisName) => s_axes.TryGetValue(axisName, out float value) ? value : 0f;
}
