using UnityEngine;

/// <summary>
/// The UI's signal colours: a rise, a warning, a fall.
/// </summary>
public static class RaftColors
{
    public static readonly Color Green = new Color(0.35f, 0.8f, 0.3f);
    public static readonly Color Yellow = new Color(0.95f, 0.8f, 0.2f);
    public static readonly Color Red = new Color(0.9f, 0.25f, 0.2f);
}
