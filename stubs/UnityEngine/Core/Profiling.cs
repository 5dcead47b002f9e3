// Stand-in for UnityEngine.Profiling.Profiler (Unity's core module): the project only imports the
// namespace. Samples are kept as a stack of names; EndSample without a BeginSample logs an error.
using System.Collections.Generic;

namespace UnityEngine.Profiling
{
    public sealed class Profiler
    {
        private static readonly Stack<string> s_samples = new Stack<string>();

        public static bool enabled { get; set; }

        public static void BeginSample(string name) => s_samples.Push(name);

        public static void BeginSample(string name, Object targetObject) => s_samples.Push(name);

        public static void EndSample()
        {
            if (s_samples.Count == 0)
            {
                Debug.LogError("Non matching Profiler.EndSample (BeginSample and EndSample count must match)");
                return;
            }
            s_samples.Pop();
        }
    }
}
