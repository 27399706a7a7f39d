// Stand-in for UnityEngine.Profiling.Profiler (Unity engine): memory figures from the .NET garbage collector.
using System;

namespace UnityEngine.Profiling
{
    /// <summary>
    /// Unity's totals also count native engine memory; these count only the .NET managed heap.
    /// </summary>
    public static class Profiler
    {
        public static long GetMonoUsedSize()
        {
            return GC.GetTotalMemory(false);
        }

        public static long GetMonoHeapSize()
        {
            return Math.Max(GC.GetGCMemoryInfo().HeapSizeBytes, GetMonoUsedSize());
        }

        public static long GetTotalAllocatedMemory()
        {
            return GetMonoUsedSize();
        }

        public static long GetTotalReservedMemory()
        {
            return Math.Max(GC.GetGCMemoryInfo().TotalCommittedBytes, GetMonoHeapSize());
        }

        public static long GetTotalUnusedReservedMemory()
        {
            return GetTotalReservedMemory() - GetTotalAllocatedMemory();
        }
    }
}
