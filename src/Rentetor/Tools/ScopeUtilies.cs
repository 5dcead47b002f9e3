/*
 * Scoped overrides of a Unity ILogger. Each constructor saves the logger's logEnabled and
 * filterLogType, plus its logHandler in the generic form, then applies new values; Dispose
 * restores the saved values, so the change lasts for one using block. SLogScope<TLog> also sends
 * logs to a given handler. With propagateLogs it installs itself and forwards each call to both
 * the new handler and the previous one; without it, the new handler replaces the old one.
 * Overloads fill in unspecified settings from the logger's current values and default to
 * Debug.unityLogger.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rentetor.Tools {
	public struct SLogScope : IDisposable {
		private ILogger _logger;
		private bool    _enabledBackup;
		private LogType _filterLogTypeBackup;

		/// <summary>
		/// The backups are taken before the new values are written; swapping these steps would make
		/// Dispose restore the overridden values.
		/// </summary>
		public SLogScope( ILogger logger, bool logEnabled, LogType filterLogType ) {
			this._logger = logger;

			this._enabledBackup       = logger.logEnabled;
			this._filterLogTypeBackup = logger.filterLogType;

			logger.logEnabled     = logEnabled;
			logger.filterLogType = filterLogType;
		}

		/// <summary>
		/// Passing the logger's own filterLogType keeps the filter unchanged while only logEnabled
		/// is overridden.
		/// </summary>
		public SLogScope( ILogger logger, bool logEnabled ) : this( logger, logEnabled, logger.filterLogType ) { }

		public SLogScope( ILogger logger, LogType filterLogType ) : this( logger, logger.logEnabled, filterLogType ) { }

		public SLogScope( bool logEnabled, LogType filterLogType ) : this( Debug.unityLogger, logEnabled, filterLogType ) { }

		public SLogScope( bool logEnabled ) : this( Debug.unityLogger, logEnabled ) { }

		public SLogScope( LogType filterLogType ) : this( Debug.unityLogger, filterLogType ) { }

		public void Dispose() {
			// _logger is null in a default struct or after Dispose, so either case is a no-op and
			// the logger is restored only once.
			if ( _logger == null ) return;
			_logger.logEnabled     = _enabledBackup;
			_logger.filterLogType = _filterLogTypeBackup;
			this._logger             = null;
		}
	}

	public struct SLogScope<TLog> : IDisposable, ILogHandler where TLog : ILogHandler {
		private ILogger _logger;
		private TLog    _logHandler;
		private bool    _enabledBackup;
		private LogType _filterLogTypeBackup;

		private ILogHandler _handlerBackup;

		public TLog LogHandler => _logHandler;

		/// <summary>
		/// With Unity's Logger, filterLogType Warning lets Error, Assert and Warning through and
		/// drops Log; exceptions always pass.
		/// </summary>
		public SLogScope( ILogger logger, TLog log, bool logEnabled, LogType filterLogType, bool propagateLogs = true ) {
			this._logHandler = log;
			this._logger     = logger;

			this._enabledBackup       = logger.logEnabled;
			this._filterLogTypeBackup = logger.filterLogType;
			this._handlerBackup       = logger.logHandler;

			logger.logEnabled     = logEnabled;
			logger.filterLogType = filterLogType;
			// Assigning this to an interface boxes a copy of the struct. The copy holds
			// _logHandler and _handlerBackup, so forwarding keeps working, and Dispose on the
			// original later removes it.
			if ( propagateLogs )
				logger.logHandler = this;
			else
				logger.logHandler = log;
		}

		public SLogScope( ILogger logger, TLog log, bool logEnabled, bool propagateLogs = true ) : this(
			logger, log, logEnabled, logger.filterLogType, propagateLogs ) { }

		public SLogScope( ILogger logger, TLog log, LogType filterLogType, bool propagateLogs = true ) : this( logger, log, logger.logEnabled, filterLogType, propagateLogs ) { }

		public SLogScope( ILogger logger, TLog log, bool propagateLogs = true ) : this( logger, log, logger.logEnabled, logger.filterLogType, propagateLogs ) { }

		public SLogScope( TLog log, bool logEnabled, LogType filterLogType, bool propagateLogs = true ) : this(
			Debug.unityLogger, log, logEnabled, filterLogType, propagateLogs ) { }

		public SLogScope( TLog log, bool logEnabled, bool propagateLogs = true ) : this( Debug.unityLogger, log, logEnabled, propagateLogs ) { }

		public SLogScope( TLog log, LogType filterLogType, bool propagateLogs = true ) : this( Debug.unityLogger, log, filterLogType, propagateLogs ) { }

		public SLogScope( TLog log, bool propagateLogs = true ) : this( Debug.unityLogger, log, propagateLogs ) { }


		/// <summary>
		/// The scope's handler gets each call first, then the handler that was active before the
		/// scope.
		/// </summary>
		public void LogException( Exception exception, UnityEngine.Object context ) {
			_logHandler?.LogException( exception, context );
			_handlerBackup?.LogException( exception, context );
		}

		public void LogFormat( LogType logType, UnityEngine.Object context, string format, params object[] args ) {
			_logHandler?.LogFormat( logType, context, format, args );
			_handlerBackup?.LogFormat( logType, context, format, args );
		}

		public void Dispose() {
			if ( _logger == null ) return;
			_logger.logEnabled     = _enabledBackup;
			_logger.filterLogType = _filterLogTypeBackup;
			// Restoring the previous handler also unhooks the boxed copy that was installed when
			// propagating.
			_logger.logHandler    = _handlerBackup;
			this._logger             = null;
		}
	}

	public static class LogScopeExtension {
		/// <summary>
		/// Builds a scope from the handler side so that the handler can be named first.
		/// </summary>
		public static SLogScope<TLog> GetScope<TLog>( this TLog log, ILogger logger, bool logEnabled, LogType filterLogType, bool propagateLogs = true ) where TLog : ILogHandler =>
			new SLogScope<TLog>( logger, log, logEnabled, filterLogType, propagateLogs );

		public static SLogScope<TLog> GetScope<TLog>( this TLog log, bool propagateLogs = true ) where TLog : ILogHandler =>
			new SLogScope<TLog>( log, propagateLogs );

		public static SLogScope<TLog> GetScope<TLog>( this TLog log, ILogger logger, bool propagateLogs = true ) where TLog : ILogHandler =>
			new SLogScope<TLog>( logger, log, propagateLogs );
	}
}
