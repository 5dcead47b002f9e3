/*
 * Describes and applies screen resolutions. SScreenResolution holds width, height, full-screen
 * mode and refresh rate; a zero numerator in the rate matches any rate in Equals.
 * ScreenResolutionUtility applies a target through Screen.SetResolution inside a coroutine. The
 * coroutine skips all work if the screen already matches; otherwise it waits WaitFrames frames,
 * reads the screen again and logs whether it matches. One apply routine is tracked in a shared
 * field: starting a new one stops the previous one, and a routine that finishes after applying
 * clears the field.
 */
using System;
using System.Collections;
using System.Text;
using Rentetor.Tools;
using Rentetor.Helpers.Coroutines;
using UnityEngine;

namespace Rentetor.Tools {
	public struct SScreenResolution : IEquatable<SScreenResolution> {
		public RefreshRate    RefreshRate;
		public FullScreenMode FullScreenMode;
		public int            Width;
		public int            Height;

		public SScreenResolution( int width, int height, FullScreenMode fullScreenMode, RefreshRate refreshRate ) {
			Width          = width;
			Height         = height;
			FullScreenMode = fullScreenMode;
			RefreshRate    = refreshRate;
		}

		/// <summary>
		/// Fields that are not passed take the Screen's values at construction time, not at the
		/// time the resolution is applied.
		/// </summary>
		public SScreenResolution( int width, int height ) : this( width, height, Screen.fullScreenMode, DontChangeRefreshRate ) {
		}

		public SScreenResolution( FullScreenMode fullScreenMode ) : this( Screen.width, Screen.height, fullScreenMode, DontChangeRefreshRate ) {
		}

		public SScreenResolution( RefreshRate refreshMode ) : this( Screen.width, Screen.height, Screen.fullScreenMode, refreshMode ) {
		}

		/// <summary>
		/// A zero numerator on either side accepts any rate. For example, 1920x1080
		/// FullScreenWindow with rate 0/1 equals 1920x1080 FullScreenWindow at 60/1; if both
		/// numerators are nonzero, the rates must match by RefreshRate.Equals.
		/// </summary>
		public bool Equals( SScreenResolution other ) =>
			Width.Equals( other.Width )
			&& Height.Equals( other.Height )
			&& FullScreenMode.Equals( other.FullScreenMode )
			&& (
				RefreshRate.numerator == 0
				|| other.RefreshRate.numerator == 0
				|| RefreshRate.Equals( other.RefreshRate )
			);

		public override string ToString() {
			using ( PoolableStringBuilder.Pool( out StringBuilder sb ) ) {
				sb.Append( '[' ).Append( Width ).Append( 'x' ).Append( Height ).Append( ']' );
				// The rate is printed only when it is set; for example, a zero rate gives
				// "[1920x1080]FullScreenWindow".
				if ( RefreshRate.numerator > 0 ) {
					sb.Append( '@' ).Append( RefreshRate ).Append( '|' );
				}

				sb.Append( FullScreenMode );

				return sb.ToString();
			}
		}

		/// <summary>
		/// A numerator of 0 is the marker that Equals and ToString treat as "no specific rate".
		/// </summary>
		public static readonly RefreshRate DontChangeRefreshRate = new RefreshRate() {numerator = 0, denominator = 1};
	}

	public static class ScreenResolutionUtility {
		public const  uint   WaitFrames             = 4;
		public const  string GameViewLabelResolutionLabel = "RuntimeResolution";
		
		/// <summary>
		/// Shared by every apply call; it holds the latest routine started.
		/// </summary>
		private static Rentetor.Helpers.Coroutines.WaitForRentetorCoroutine _applyRoutine;

		/// <returns>True if not null and isn't stopped.</returns>
		public static bool TryGetApplyRoutine( out IEnumerator routine ) {
			// The routine is handed out even when it has stopped; only the return value tells
			// whether it is still running.
			routine = _applyRoutine;
			return !_applyRoutine.IsNullOrStopped();
		}

		/// <summary>
		/// Width and height come from the window, while the rate comes from the display's current
		/// mode.
		/// </summary>
		public static SScreenResolution GetCurrent() {
			return new SScreenResolution {
				Width          = Screen.width,
				Height         = Screen.height,
				FullScreenMode = Screen.fullScreenMode,
				RefreshRate    = Screen.currentResolution.refreshRateRatio
			};
		}
		
		public static Rentetor.Helpers.Coroutines.WaitForRentetorCoroutine SetFullScreenModeAsync( FullScreenMode fullScreenMode ) =>
			SetResolutionAsync( new SScreenResolution( fullScreenMode ) );
		public static Rentetor.Helpers.Coroutines.WaitForRentetorCoroutine SetRefreshRateAsync( RefreshRate preferredRefreshRate ) =>
			SetResolutionAsync( new SScreenResolution( preferredRefreshRate ) );

		public static Rentetor.Helpers.Coroutines.WaitForRentetorCoroutine SetResolutionAsync( int width, int height ) =>
			SetResolutionAsync( new SScreenResolution( width, height ) );

		public static Rentetor.Helpers.Coroutines.WaitForRentetorCoroutine SetResolutionAsync( int width, int height, FullScreenMode fullScreenMode, RefreshRate preferredRefreshRate ) =>
			SetResolutionAsync( new SScreenResolution( width, height, fullScreenMode, preferredRefreshRate ) );

		public static Rentetor.Helpers.Coroutines.WaitForRentetorCoroutine SetResolutionAsync( SScreenResolution screenResolution ) {
			// Any earlier apply routine is stopped first, so two routines never call SetResolution
			// on each other's targets.
			_applyRoutine.SafeStopIfRunning( true );
			return _applyRoutine = Rentetor.Helpers.Coroutines.CoroutineHelper.StartAndWait( ApplyResolutionRoutine( screenResolution ) );
		}

		public static void SetResolution( SScreenResolution target ) => Screen.SetResolution( target.Width, target.Height, target.FullScreenMode, target.RefreshRate );

		/// <summary>
		/// 	<para>Important: sometimes it takes a couple of frames (up to 4) before the size or fullScreenMode APPEAR to change, hence the yield wait.<br/></para>
		/// </summary>
		private static IEnumerator ApplyResolutionRoutine( SScreenResolution target ) {
			// If the screen already matches, the routine ends without calling SetResolution or
			// waiting.
			if ( CheckScreen( target, out SScreenResolution current ) ) yield break;

			Debug.Log( $"[{Time.frameCount}] Apply Resolution : {current} => {target}" );
			SetResolution( target );

			// Size and mode can take several frames to show the change, so the check after this
			// loop runs WaitFrames (4) frames later.
			for ( uint i = 0; i < WaitFrames; i++ ) {
				yield return null;
			}

			if ( CheckScreen( target, out current ) ) {
				Debug.Log( $"[{Time.frameCount}] Check Resolution => true ({current})" );
			}
			else {
				Debug.LogWarning( $"[{Time.frameCount}] Check Resolution => false ({current} != {target})" );
			}

			_applyRoutine.SafeStopIfRunning( true );
			// Clearing the field makes TryGetApplyRoutine report that no routine is active.
			_applyRoutine = null;
		}

		/// <summary>
		/// Reads the live screen each time, so current also serves the log messages.
		/// </summary>
		private static bool CheckScreen( SScreenResolution target, out SScreenResolution current ) {
			current = GetCurrent();
			return target.Equals( current );
		}
	}
}
