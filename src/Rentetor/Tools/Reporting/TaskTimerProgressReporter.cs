using System;
using System.Diagnostics;

namespace Rentetor.Tools.Reporting
{
    /// <summary>
    /// Keeps the state of one task and times it from Start to Completed or Fail; subclasses decide
    /// where the status and the summaries are printed.
    /// </summary>
    public abstract class TaskTimerProgressReporter : ITaskProgressReporter, IDisposable
    {
        private readonly Stopwatch _stopwatch = new Stopwatch();
        private string _name;
        private string _description;

        public float CurrentProgress { get; private set; }
        public bool Started { get; private set; }

        protected abstract void PrintStatus(string title, string description, float progress);

        protected abstract void PrintSummary(string summary, bool fail);

        protected abstract void PrintSummary(string summary);

        /// <summary>
        /// Restarts the task at progress 0, also when it was already running.
        /// </summary>
        public void Start(string name, string description)
        {
            _name = name;
            _description = description;
            CurrentProgress = 0f;
            Started = true;
            _stopwatch.Restart();
            PrintStatus(_name, _description, CurrentProgress);
        }

        public void ReportProgress(string description, float progress)
        {
            if (!Started)
            {
                return;
            }

            _description = description;
            CurrentProgress = progress;
            PrintStatus(_name, _description, CurrentProgress);
        }

        /// <summary>
        /// Ends a started task at progress 1: the result, then the time it took.
        /// </summary>
        public void Completed(string message)
        {
            if (!Started)
            {
                return;
            }

            CurrentProgress = 1f;
            End(message, false);
        }

        /// <summary>
        /// Ends a started task, keeping the progress it reached.
        /// </summary>
        public void Fail(string message)
        {
            if (!Started)
            {
                return;
            }

            End(message, true);
        }

        public void Dispose()
        {
            Completed(_description);
        }

        private void End(string message, bool fail)
        {
            Started = false;
            _stopwatch.Stop();
            PrintSummary($"{_name} {(fail ? "failed" : "completed")}: {message}", fail);
            PrintSummary($"{_name} took {_stopwatch.Elapsed.TotalSeconds:0.###} s");
        }
    }
}
