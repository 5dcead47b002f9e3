/*
 * Collects log calls in memory instead of printing them. As an ILogHandler it appends each
 * exception or formatted message to Logs with its type and context, and ToString renders the list
 * as text. Pool takes an instance from StaticPooler, ResetElement empties it for reuse, and
 * Dispose calls Free.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Rentetor.Tools;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Rentetor.Tools {
	[Serializable]
	public class LogString : ILogHandler, IPoolable, IDisposable {
		[Serializable]
		public struct SLogEntry {
			public LogType LogType;
			public Object  Context;
			public string  Message;
		}

		public List<SLogEntry> Logs;

		public LogString( int capacity ) {
			this.Logs = new List<SLogEntry>( capacity );
		}

		/// <summary>
		/// Starts with room for 512 entries.
		/// </summary>
		public LogString() : this( 512 ) {
		}

		public void Clear() {
			this.Logs.Clear();
		}

		/// <summary>
		/// Plain Log entries become bare lines. Other types get a header and a blank line after the
		/// message; for example, an Error with no context renders as "Error", then the message,
		/// then an empty line.
		/// </summary>
		public override string ToString() {
			using ( PoolableStringBuilder.Pool( out StringBuilder sb ) ) {
				foreach ( SLogEntry log in Logs ) {
					if ( log.LogType == LogType.Log ) {
						sb.AppendLine( log.Message );
					}
					else {
						sb.Append( log.LogType.ToString() );
						if ( log.Context.IsNotNull() ) {
							sb.Append( " on [" ).Append( log.Context?.ToString() ?? "\"null\"" ).Append( "]" );
						}
						sb.AppendLine();

						sb.AppendLine( log.Message ).AppendLine();
					}
				}

				return sb.ToString();
			}
		}

		#region Interfaces

		public void LogException( Exception exception, Object context ) {
			// Only exception.Message is kept; the stack trace and inner exceptions are dropped.
			this.Logs.Add( new SLogEntry() { LogType = LogType.Exception, Context = context, Message = exception.Message } );
		}

		public void LogFormat( LogType logType, Object context, string format, params object[] args ) {
			this.Logs.Add( new SLogEntry() { LogType = logType, Context = context, Message = string.Format( format, args ) } );
		}

		public void Prepare() {
		}

		public void ResetElement() => this.Clear();

		#endregion


		#region static pool
		public void Dispose() => this.Free();

		public static LogString Pool() => StaticPooler<LogString>.Get();
		#endregion
	}
}
