// Stand-in for UnityEngine.Debug, ILogger, ILogHandler, Logger, LogType and LogOption (Unity's core
// module). Debug goes through Debug.unityLogger; its default handler prints to the console and raises
// Application.logMessageReceived.
using System;
using System.Globalization;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public enum LogOption
    {
        None = 0,
        NoStacktrace = 1
    }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);

        void LogException(Exception exception, Object context);
    }

    public interface ILogger : ILogHandler
    {
        ILogHandler logHandler { get; set; }

        bool logEnabled { get; set; }

        LogType filterLogType { get; set; }

        bool IsLogTypeAllowed(LogType logType);

        void Log(LogType logType, object message);

        void Log(LogType logType, object message, Object context);

        void Log(LogType logType, string tag, object message);

        void Log(LogType logType, string tag, object message, Object context);

        void Log(object message);

        void Log(string tag, object message);

        void Log(string tag, object message, Object context);

        void LogWarning(string tag, object message);

        void LogWarning(string tag, object message, Object context);

        void LogError(string tag, object message);

        void LogError(string tag, object message, Object context);

        void LogFormat(LogType logType, string format, params object[] args);

        void LogException(Exception exception);
    }

    public class Logger : ILogger
    {
        public Logger(ILogHandler logHandler)
        {
            this.logHandler = logHandler;
            logEnabled = true;
            filterLogType = LogType.Log;
        }

        public ILogHandler logHandler { get; set; }

        public bool logEnabled { get; set; }

        public LogType filterLogType { get; set; }

        // Exceptions always pass; other types pass up to filterLogType (Error < Assert < Warning < Log).
        public bool IsLogTypeAllowed(LogType logType)
        {
            if (!logEnabled)
            {
                return false;
            }
            if (logType == LogType.Exception)
            {
                return true;
            }
            return filterLogType == LogType.Exception || logType <= filterLogType;
        }

        private static string GetString(object message)
        {
            if (message == null)
            {
                return "Null";
            }
            return message is IFormattable formattable ? formattable.ToString(null, CultureInfo.InvariantCulture) : message.ToString();
        }

        public void Log(LogType logType, object message)
        {
            if (IsLogTypeAllowed(logType))
            {
                logHandler.LogFormat(logType, null, "{0}", GetString(message));
            }
        }

        public void Log(LogType logType, object message, Object context)
        {
            if (IsLogTypeAllowed(logType))
            {
                logHandler.LogFormat(logType, context, "{0}", GetString(message));
            }
        }

        public void Log(LogType logType, string tag, object message)
        {
            if (IsLogTypeAllowed(logType))
            {
                logHandler.LogFormat(logType, null, "{0}: {1}", tag, GetString(message));
            }
        }

        public void Log(LogType logType, string tag, object message, Object context)
        {
            if (IsLogTypeAllowed(logType))
            {
                logHandler.LogFormat(logType, context, "{0}: {1}", tag, GetString(message));
            }
        }

        public void Log(object message) => Log(LogType.Log, message);

        public void Log(string tag, object message) => Log(LogType.Log, tag, message);

        public void Log(string tag, object message, Object context) => Log(LogType.Log, tag, message, context);

        public void LogWarning(string tag, object message) => Log(LogType.Warning, tag, message);

        public void LogWarning(string tag, object message, Object context) => Log(LogType.Warning, tag, message, context);

        public void LogError(string tag, object message) => Log(LogType.Error, tag, message);

        public void LogError(string tag, object message, Object context) => Log(LogType.Error, tag, message, context);

        public void LogFormat(LogType logType, string format, params object[] args)
        {
            if (IsLogTypeAllowed(logType))
            {
                logHandler.LogFormat(logType, null, format, args);
            }
        }

        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            if (IsLogTypeAllowed(logType))
            {
                logHandler.LogFormat(logType, context, format, args);
            }
        }

        public void LogException(Exception exception) => LogException(exception, null);

        public void LogException(Exception exception, Object context)
        {
            if (logEnabled)
            {
                logHandler.LogException(exception, context);
            }
        }
    }

    public class Debug
    {
        private static readonly ILogHandler s_defaultHandler = new StandIn.ConsoleLogHandler();
        private static readonly ILogger s_logger = new Logger(s_defaultHandler);

        // Back to the console handler, enabled, all types (Host.Reset).
        internal static void ResetLogger()
        {
            s_logger.logHandler = s_defaultHandler;
            s_logger.logEnabled = true;
            s_logger.filterLogType = LogType.Log;
        }

        public static ILogger unityLogger => s_logger;

        /// <summary>
        /// Always true in this stub. In Unity it is true in the editor and in development builds,
        /// and false in release players.
        /// </summary>
        public static bool isDebugBuild => true;

        public static bool developerConsoleVisible { get; set; }

        public static void Log(object message) => s_logger.Log(LogType.Log, message);

        public static void Log(object message, Object context) => s_logger.Log(LogType.Log, message, context);

        public static void LogFormat(string format, params object[] args) => s_logger.LogFormat(LogType.Log, format, args);

        public static void LogFormat(Object context, string format, params object[] args) => LogFormat(LogType.Log, LogOption.None, context, format, args);

        /// <summary>
        /// The logOptions argument is ignored here, so LogOption.NoStacktrace still sends
        /// Environment.StackTrace to Application.logMessageReceived. In Unity, NoStacktrace logs
        /// the message without a stack trace.
        /// </summary>
        public static void LogFormat(LogType logType, LogOption logOptions, Object context, string format, params object[] args)
        {
            if (s_logger.IsLogTypeAllowed(logType))
            {
                s_logger.logHandler.LogFormat(logType, context, format, args);
            }
        }

        public static void LogWarning(object message) => s_logger.Log(LogType.Warning, message);

        public static void LogWarning(object message, Object context) => s_logger.Log(LogType.Warning, message, context);

        public static void LogWarningFormat(string format, params object[] args) => s_logger.LogFormat(LogType.Warning, format, args);

        public static void LogWarningFormat(Object context, string format, params object[] args) => LogFormat(LogType.Warning, LogOption.None, context, format, args);

        public static void LogError(object message) => s_logger.Log(LogType.Error, message);

        public static void LogError(object message, Object context) => s_logger.Log(LogType.Error, message, context);

        public static void LogErrorFormat(string format, params object[] args) => s_logger.LogFormat(LogType.Error, format, args);

        public static void LogErrorFormat(Object context, string format, params object[] args) => LogFormat(LogType.Error, LogOption.None, context, format, args);

        public static void LogException(Exception exception) => s_logger.LogException(exception, null);

        public static void LogException(Exception exception, Object context) => s_logger.LogException(exception, context);

        public static void LogAssertion(object message) => s_logger.Log(LogType.Assert, message);

        public static void LogAssertion(object message, Object context) => s_logger.Log(LogType.Assert, message, context);

        public static void Assert(bool condition)
        {
            if (!condition)
            {
                s_logger.Log(LogType.Assert, "Assertion failed");
            }
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
            {
                s_logger.Log(LogType.Assert, message);
            }
        }

        public static void Assert(bool condition, object message, Object context)
        {
            if (!condition)
            {
                s_logger.Log(LogType.Assert, message, context);
            }
        }

        // Pauses the editor; there is no editor here, so it only says so.
        public static void Break() => s_logger.Log(LogType.Log, "Debug.Break()");

        // Breaks into an attached native debugger.
        public static void DebugBreak()
        {
            // This stub breaks only when System.Diagnostics reports an attached debugger, and it
            // breaks into that managed debugger. Unity's DebugBreak targets a native debugger.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                System.Diagnostics.Debugger.Break();
            }
        }

        /// <summary>
        /// Empty in this stub. In Unity it clears the developer console that development builds
        /// show.
        /// </summary>
        public static void ClearDeveloperConsole()
        {
        }
    }
}

namespace StandIn
{
    // The default log handler: prints to the console and raises Application.logMessageReceived.
    internal sealed class ConsoleLogHandler : UnityEngine.ILogHandler
    {
        public void LogFormat(UnityEngine.LogType logType, UnityEngine.Object context, string format, params object[] args)
        {
            string message = args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
            Write(logType, message, Environment.StackTrace);
        }

        public void LogException(Exception exception, UnityEngine.Object context)
        {
            Write(UnityEngine.LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.StackTrace ?? string.Empty);
        }

        private static void Write(UnityEngine.LogType logType, string message, string stackTrace)
        {
            string prefix = logType == UnityEngine.LogType.Log ? string.Empty : "[" + logType + "] ";
            Console.Out.WriteLine(prefix + message);
            UnityEngine.Application.RaiseLogMessage(message, stackTrace, logType);
        }
    }
}
