// Stand-in for UnityEngine.Profiling.Profiler: no native memory exists here, so sizes read zero.
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static long GetRuntimeMemorySizeLong(Object o)
        {
            return 0;
        }
    }
}
