/*
 * Reports a task's progress and summary, logging summaries to the Unity console and recycling
 * reporters through StaticPooler. Pool takes a reporter from the pool, starts it with the title
 * and description, and returns it, so a caller can wrap the work in a using block. Dispose then
 * marks it completed and frees it back to the pool.
 */
using System;
using UnityEngine;

namespace Rentetor.Tools.Reporting
{
    public class CancelableProgressBarReporter : TaskTimerProgressReporter, IPoolable, IDisposable
    {

        /// <summary>
        /// When false, both PrintSummary overloads return without logging anything.
        /// </summary>
        public bool ReportTaskSummaryInConsole { get; set; } = true;

        protected override void PrintStatus(string title, string description, float progress)
        {
        }

        protected override void PrintSummary(string summary, bool fail)
        {
            if (!ReportTaskSummaryInConsole)
            {
                return;
            }
            if (fail)
            {
                Debug.LogError(summary);
            }
            else
            {
                Debug.Log(summary);
            }
        }

        protected override void PrintSummary(string summary)
        {
            if (!ReportTaskSummaryInConsole)
            {
                return;
            }
            Debug.Log(summary);
        }

        public static IDisposable Pool(string title, string description, out CancelableProgressBarReporter reporter)
        {
            reporter = StaticPooler<CancelableProgressBarReporter>.Get();
            reporter.Start(title, description);
            return reporter;
        }

        public static CancelableProgressBarReporter Pool(string title, string description)
        {
            Pool(title, description, out CancelableProgressBarReporter reporter);
            return reporter;
        }

        /// <summary>
        /// Because the class lists IDisposable itself, a using block on Pool's result calls this
        /// method rather than the base one; Completed runs before Free so the reporter is finished
        /// before it can be handed out again.
        /// </summary>
        public new void Dispose()
        {
            Completed("Dispose call Completed");
            StaticPooler<CancelableProgressBarReporter>.Free(this);
        }

        public void Prepare()
        {
        }

        public void ResetElement()
        {
        }
    }
}
