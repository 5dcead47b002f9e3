/*
 * Splits a parent progress reporter into weighted child reporters that come from a static pool.
 * When a child starts, it records the parent's progress. Every later report is forwarded to the
 * parent as that start value plus the child's own progress times its weight, with a description
 * built from the child's format string. The extension overloads all lead to the weight-based one:
 * a count becomes a weight of 1/count, and a format is stored on the pooled instance. Disposing
 * the returned object completes a child that is still started and returns it to the pool, so it
 * must not be used afterwards.
 */
using System;

namespace Rentetor.Tools.Reporting
{
    public static class SubTaskReporterExtensions
    {
        /// <summary>
        /// Exposes the child only through the interface type; the returned IDisposable and the out
        /// value are the same pooled object.
        /// </summary>
        public static IDisposable PoolSubTask(this ITaskProgressReporter main, int totalCount, string format, out ITaskProgressReporter reporter)
        {
            var res = main.PoolSubTask(totalCount, format, out SubTaskProgressReporter rep);
            reporter = rep;
            return res;
        }
        public static IDisposable PoolSubTask(this ITaskProgressReporter main, int totalCount, string format, out SubTaskProgressReporter reporter)
        {
            main.PoolSubTask(totalCount, out reporter);
            reporter.format = format;

            return reporter;
        }
        /// <summary>
        /// A count becomes an equal share, so 4 sub-tasks get a weight of 0.25 each; zero or a
        /// negative count falls back to the full weight of 1.
        /// </summary>
        public static IDisposable PoolSubTask(this ITaskProgressReporter main, int totalCount,
            out SubTaskProgressReporter reporter)
            => main.PoolSubTask(totalCount > 0 ? 1f / totalCount : 1f,
                out reporter);

        public static IDisposable PoolSubTask(this ITaskProgressReporter main, float weight,
            out SubTaskProgressReporter reporter)
            => reporter = SubTaskProgressReporter.Pool(main, weight);
    }

    public class SubTaskProgressReporter : ITaskProgressReporter, IPoolable, IDisposable
    {
        /// <summary>
        /// Placeholders are {0} name, {1} description and {2} the child's own progress as a whole
        /// percent, so 0.5 shows as 50 percent.
        /// </summary>
        private const string Default_Format = "{0} - {2:P0} \n{1}";

        public string format { get; set; } = Default_Format;
        public float weight { get; private set; }
        public ITaskProgressReporter mainReporter { get; private set; }

        /// <summary>
        /// Offset on the parent's scale, captured in Start and added to every scaled report.
        /// </summary>
        private float startProgress;
        /// <summary>
        /// Mutable struct kept in a field, so its setters change this stored copy and the state
        /// persists between calls.
        /// </summary>
        private SReporter item;

        public float CurrentProgress => item.CurrentProgress;
        public bool Started => item.Started;

        public void Start(string name, string description)
        {
            // Only the first child to start an unstarted parent starts it, using the child's name
            // and description.
            if (!mainReporter.Started)
                mainReporter.Start(name, description);
            
            // Read after the parent may have been started, so it reflects the parent's current
            // progress. For example, with the parent at 0.4 and a weight of 0.25, a child at 0.5
            // reports 0.4 + 0.5 × 0.25 = 0.525.
            startProgress = mainReporter.CurrentProgress;
            item.Start(name, description);
            mainReporter.ReportProgress(GetMainDescription(), GetMainProgress());
        }

        public void ReportProgress(string description, float progress)
        {
            // Completed and Fail clear Started, so a report that arrives before Start or after
            // either of them is logged and dropped.
            if (!Started)
            {
                UnityEngine.Debug.LogError($"ReportProgress({description}, {progress})\nYou try to report but it is not started");
                return;
            }
            
            item.ReportProgress(description, progress);
            mainReporter.ReportProgress(GetMainDescription(), GetMainProgress());
        }

        public void Completed(string message)
        {
            if (!Started)
            {
                UnityEngine.Debug.LogError($"Completed({message})\nYou try to Complete but it is not started");
                return;
            }
            
            // The child jumps to 1, so the parent reaches startProgress + weight.
            item.Completed(message);
            mainReporter.ReportProgress(GetMainDescription(), GetMainProgress());
        }
        public void Fail(string message)
        {
            if (!Started)
            {
                UnityEngine.Debug.LogError($"Fail({message})\nYou try to Fail but it is not started");
                return;
            }
            
            item.Fail(message);
            // The parent gets Fail with the formatted description rather than a progress report;
            // the child's negated progress appears there as a negative percent.
            mainReporter.Fail(GetMainDescription());
        }

        /// <summary>
        /// Clears per-use state for the next pooled use; startProgress is left alone because Start
        /// overwrites it.
        /// </summary>
        public void ResetElement()
        {
            item = default;
            mainReporter = null;
            weight = 1f;
            format = Default_Format;
        }

        public void Prepare() { }

        public void Free() => StaticPooler<SubTaskProgressReporter>.Free(this);

        /// <summary>
        /// Completing with the current description moves the parent to its full share before the
        /// instance goes back to the pool.
        /// </summary>
        public void Dispose()
        {
            if (Started)
                Completed(item.Description);
            
            Free();
        }

        /// <summary>
        /// Only weight and parent are set here; the format keeps the default from ResetElement
        /// unless the caller sets it afterwards.
        /// </summary>
        public static SubTaskProgressReporter Pool(ITaskProgressReporter main, float weight)
        {
            var taskReporter = StaticPooler<SubTaskProgressReporter>.Get();
            taskReporter.weight = weight;
            taskReporter.mainReporter = main;
            return taskReporter;
        }

        private string GetMainDescription() => string.Format(format, item.Name, item.Description, item.CurrentProgress);
        /// <summary>
        /// The parent's progress after this child: the start offset plus this child's progress
        /// scaled by its weight.
        /// </summary>
        private float GetMainProgress() => startProgress + (CurrentProgress * weight);

        /// <summary>
        /// Holds the child's own name, description, progress and started flag, and forwards
        /// nothing.
        /// </summary>
        private struct SReporter : ITaskProgressReporter
        {
            public string Name { get; private set; }
            public string Description { get; private set; }
            public float CurrentProgress { get; private set; }
            public bool Started { get; private set; }

            public void Start(string name, string description)
            {
                Started = true;
                CurrentProgress = 0;
                Name = name;
                Description = description;
            }
            public void ReportProgress(string description, float progress)
            {
                Description = description;
                CurrentProgress = progress;
            }

            public void Completed(string message)
            {
                Description = message;
                Started = false;

                CurrentProgress = 1;
            }
            public void Fail(string message)
            {
                Description = message;
                Started = false;
                // Negating marks the failure while keeping how far the child got, so 0.3 becomes
                // -0.3.
                CurrentProgress = -CurrentProgress;
            }
        }
    }
}
