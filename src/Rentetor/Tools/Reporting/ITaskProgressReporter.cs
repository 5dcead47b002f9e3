/*
 * Reports a named task's lifecycle: start, progress with a description and a value, then
 * completion or failure.
 */
namespace Rentetor.Tools.Reporting
{
    public interface ITaskProgressReporter
    {
        float CurrentProgress { get; }
        bool Started { get; }
        void Start(string name, string description);
        void ReportProgress(string description, float progress);
        void Completed(string message);
        void Fail(string message);
    }
}
