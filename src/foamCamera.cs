using UnityEngine;

/// <summary>
/// Stand-in for the water-foam camera, a renderer not rebuilt here: it keeps only the flag that
/// asks it to redraw the foam around island objects.
/// </summary>
public class foamCamera : MonoBehaviour
{
	public static bool NeedUpdate;
}
