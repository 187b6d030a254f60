// Stand-in for UnityEngine's cameras, renderers, line renderers, materials, LOD groups, quality settings, canvases and screen capture (not Unity's code): they hold their values.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine;

public class Camera : Behaviour
{
    public float orthographicSize { get; set; } = 5f;
    public float fieldOfView { get; set; } = 60f;
    public float farClipPlane { get; set; } = 1000f;

    private static List<Camera> Live()
    {
        var list = new List<Camera>();
        foreach (GameObject go in Lifecycle.gameObjects)
        {
            if (go.activeInHierarchy)
            {
                foreach (Component c in go._components)
                {
                    if (c is Camera cam && cam.enabled)
                    {
                        list.Add(cam);
                    }
                }
            }
        }
        return list;
    }

    public static Camera main
    {
        get
        {
            List<Camera> all = Live();
            // If no live camera is tagged MainCamera, this falls back to the first enabled camera
            // found, whereas Unity returns null in that case.
            return all.Find(c => c.CompareTag("MainCamera")) ?? (all.Count > 0 ? all[0] : null);
        }
    }

    public static Camera[] allCameras => Live().ToArray();

    /// <summary>
    /// Every camera is projected orthographically here, with a zero or negative orthographicSize
    /// replaced by 5 and fieldOfView never read, whereas Unity uses a perspective projection for
    /// perspective cameras.
    /// </summary>
    private float PixelsPerUnit => Screen.height / (2f * (orthographicSize > 0f ? orthographicSize : 5f));

    public Vector3 WorldToScreenPoint(Vector3 position)
    {
        Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
        return new Vector3(Screen.width / 2f + local.x * PixelsPerUnit, Screen.height / 2f + local.y * PixelsPerUnit, local.z);
    }

    public Vector3 ScreenToWorldPoint(Vector3 position)
    {
        var local = new Vector3((position.x - Screen.width / 2f) / PixelsPerUnit, (position.y - Screen.height / 2f) / PixelsPerUnit, position.z);
        return transform.position + transform.rotation * local;
    }
}

public class Shader : Object
{
    public static int globalMaximumLOD { get; set; } = int.MaxValue;
}

public static class RenderSettings
{
    public static bool fog { get; set; }
}

public class Material : Object
{
    private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
    private readonly Dictionary<string, Vector2> _vectors = new Dictionary<string, Vector2>();

    /// <summary>
    /// Only the name, color and float properties are copied, so vectors set through SetVector and
    /// mainTextureOffset start empty, whereas Unity's copy constructor copies every property of the
    /// source.
    /// </summary>
    public Material(Material source)
    {
        name = source.name;
        color = source.color;
        _floats = new Dictionary<string, float>(source._floats);
    }

    internal Material()
    {
    }

    public Color color { get; set; } = Color.white;

    public Vector2 mainTextureOffset { get; set; }

    public void SetFloat(string propertyName, float value) => _floats[propertyName] = value;

    public float GetFloat(string propertyName) => _floats.TryGetValue(propertyName, out float v) ? v : 0f;

    // Unity takes a Vector4, which a Vector2 converts to; only Vector2s are passed here.
    public void SetVector(string propertyName, Vector2 value) => _vectors[propertyName] = value;
}

public class Renderer : Component
{
    public bool enabled { get; set; } = true;
    public Material sharedMaterial { get; set; }

    public Material material
    {
        // This returns the shared material itself, creating one only when none is set, whereas
        // Unity's renderer.material gives the renderer its own copy of the shared material.
        get => sharedMaterial ??= new Material { name = "Default-Material" };
        set => sharedMaterial = value;
    }

    /// <summary>
    /// The getter always returns one material and the setter keeps only the first element, whereas
    /// Unity returns and assigns every material slot.
    /// </summary>
    public Material[] materials
    {
        get => new[] { material };
        set => material = value[0];
    }
}

public class MeshRenderer : Renderer
{
}

public class LineRenderer : Renderer
{
    private readonly List<Vector3> _positions = new List<Vector3>();

    public int positionCount
    {
        get => _positions.Count;
        set
        {
            while (_positions.Count > value)
            {
                _positions.RemoveAt(_positions.Count - 1);
            }
            while (_positions.Count < value)
            {
                _positions.Add(Vector3.zero);
            }
        }
    }

    public Vector3 GetPosition(int index) => _positions[index];

    public void SetPosition(int index, Vector3 position) => _positions[index] = position;

    public void SetPositions(Vector3[] positions)
    {
        for (int i = 0; i < positions.Length && i < _positions.Count; i++)
        {
            _positions[i] = positions[i];
        }
    }
}

public struct LOD
{
    public float screenRelativeTransitionHeight;
    public Renderer[] renderers;

    public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
    {
        this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
        this.renderers = renderers;
    }
}

public class LODGroup : Component
{
    private LOD[] _lods = { new LOD(0.01f, new Renderer[0]) };

    public int lodCount => _lods.Length;

    public LOD[] GetLODs() => (LOD[])_lods.Clone();

    public void SetLODs(LOD[] lods) => _lods = (LOD[])lods.Clone();

    public void RecalculateBounds()
    {
    }
}

public static class QualitySettings
{
    private static int s_level = 5;

    public static string[] names { get; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };

    public static int GetQualityLevel() => s_level;

    public static void SetQualityLevel(int index) => SetQualityLevel(index, true);

    public static void SetQualityLevel(int index, bool applyExpensiveChanges) => s_level = Mathf.Clamp(index, 0, names.Length - 1);
}

[RequireComponent(typeof(RectTransform))]
public class Canvas : Behaviour
{
    public float scaleFactor { get; set; } = 1f;
    public int sortingOrder { get; set; }
}

public class CanvasGroup : Behaviour
{
    public float alpha { get; set; } = 1f;
    public bool interactable { get; set; } = true;
    public bool blocksRaycasts { get; set; } = true;
    public bool ignoreParentGroups { get; set; }
}

public static class ScreenCapture
{
    private const string BlankPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGNgAAAAAgABSK+kcQAAAABJRU5ErkJggg==";

    public static void CaptureScreenshot(string filename) => CaptureScreenshot(filename, 1);

    /// <summary>
    /// superSize and the screen contents are ignored, and the same fixed BlankPng bytes are written
    /// at once, whereas Unity saves the rendered frame at the end of the frame.
    /// </summary>
    public static void CaptureScreenshot(string filename, int superSize) => File.WriteAllBytes(filename, Convert.FromBase64String(BlankPng));
}
