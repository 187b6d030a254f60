// Stand-in for UnityEngine.Profiling (not Unity's code): the namespace a game file imports; nothing in it is called.
namespace UnityEngine.Profiling;

public static class Profiler
{
}
