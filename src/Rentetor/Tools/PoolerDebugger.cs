/*
 * Holds a debug switch per pooler and the list of registered poolers. It also provides LogPooler,
 * a pooled scope that notes a pooler's used count when obtained and, on Dispose, logs the change
 * if that count moved. Wrapping a block in using with LogPooler.Get shows how many extra elements
 * the block left in use.
 */
using System.Collections.Generic;
using Rentetor.Tools.Extensions;
using UnityEngine;

namespace Rentetor.Tools
{
    public static class PoolerDebugger
    {
        private static HashSet<IPooler> DisablePooling = new HashSet<IPooler>(16);
        internal static List<IPooler> AllPoolers = new List<IPooler>(100000);

        #region Extensions
        /// <summary>
        /// Turning pooling off also clears the pooler, so elements obtained while it was on are no
        /// longer tracked.
        /// </summary>
        public static void DebugSetDisabled<T>(this T pooler, bool toggle) where T : IPooler
        {
            DisablePooling.RegisterElement(pooler, toggle);
            if (toggle == false)
            {
                return;
            }
            pooler.Clear();
        }

        public static bool DebugIsDisabled<T>(this T pooler) where T : IPooler
        {
            return DisablePooling.Contains(pooler);
        }
        #endregion
    }

    public static class PoolerCleaner
    {
        /// <summary>
        /// Drops every unprotected used element from each registered pooler's tracking.
        /// </summary>
        public static void CleanAllPooler()
        {
            foreach (var pooler in PoolerDebugger.AllPoolers)
            {
                pooler.Clean();
            }
        }
    }

    public class LogPooler : IPoolable, System.IDisposable
    {
        private IPooler Pooler { get; set; }
        private int UsedCount { get; set; }
        private string Message { get; set; }
        private LogType Type { get; set; }

        public static LogPooler Get(IPooler pooler, string message, LogType logType)
        {
            var log = StaticPooler<LogPooler>.Get();
            log.Pooler = pooler;
            // Snapshot of the used count, compared again on Dispose.
            log.UsedCount = pooler.UsedCount;
            log.Message = message;
            log.Type = logType;
            return log;
        }

        public void ResetElement()
        {
            Pooler = null;
            UsedCount = 0;
            Message = null;
            Type = LogType.Log;
        }

        public void Prepare()
        {
            
        }

        public void Dispose()
        {
            // Nothing is logged when the counts are equal. The log object then goes back to its
            // pool.
            if (Pooler.UsedCount != UsedCount)
            {
                // E.g. a used count of 3 at Get and 5 now logs "created 2 instances! 3 -> 5!"; a
                // drop gives a negative count.
                var count = Pooler.UsedCount - UsedCount;
                string message = $"{Message} | {Pooler.Name} created {count} instances! {UsedCount} -> {Pooler.UsedCount}!";
                switch (Type)
                {
                    case LogType.Error:
                        Debug.LogError(message); break;
                    case LogType.Warning:
                        Debug.LogWarning(message); break;
                    default:
                        Debug.Log(message); break;
                }
            }
            StaticPooler<LogPooler>.Free(this);
        }
    }
}
