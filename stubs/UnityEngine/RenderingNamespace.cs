// Stand-in for the UnityEngine.Rendering namespace (not Unity's code): a game file imports it; only this enum is provided.
namespace UnityEngine.Rendering;

public enum ShadowCastingMode
{
    Off,
    On,
    TwoSided,
    ShadowsOnly,
}
