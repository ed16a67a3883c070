// Stand-in for Unity's Profiler: keeps its setting; profiles nothing.
namespace UnityEngine
{
    public static class Profiler
    {
        public static int maxNumberOfSamplesPerFrame;
    }
}
