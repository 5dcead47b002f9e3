/*
 * Maps flag-enum values onto Unity's Time properties, so callers choose a clock or frame step as
 * data rather than in code. Each method tests flags in a fixed priority, so when several are set
 * the first match wins. Unscaled only changes the fixed and default branches. A
 * float-seconds-to-TimeSpan helper sits alongside.
 */
using Rentetor.Tools;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Rentetor.Tools
{
	public static class TimeUtilities
	{
		public static float DeltaTime(this EDeltaTime time)
		{
			// SmoothTime is tested first and ignores Unscaled, so SmoothTime|Unscaled still
			// returns Time.smoothDeltaTime.
			if (time.HasFlag(EDeltaTime.SmoothTime))
			{
				return Time.smoothDeltaTime;
			}
			else if (time.HasFlag(EDeltaTime.FixedTime))
			{
				return time.HasFlag(EDeltaTime.Unscaled) ? Time.fixedUnscaledDeltaTime : Time.fixedDeltaTime;
			}

			return time.HasFlag(EDeltaTime.Unscaled) ? Time.unscaledDeltaTime : Time.deltaTime;
		}

		public static float DeltaTime(this EDeltaTime time, float deltaTime)
		{
			if (time.HasFlag(EDeltaTime.SmoothTime))
			{
				return Time.smoothDeltaTime;
			}
			else if (time.HasFlag(EDeltaTime.FixedTime))
			{
				return time.HasFlag(EDeltaTime.Unscaled) ? Time.fixedUnscaledDeltaTime : Time.fixedDeltaTime;
			}
			else if (time.HasFlag(EDeltaTime.Time))
			{
				return time.HasFlag(EDeltaTime.Unscaled) ? Time.unscaledDeltaTime : Time.deltaTime;
			}

			// The caller's value comes back only when none of SmoothTime, FixedTime or Time is
			// set; for example, passing 0.5 with no flags returns 0.5.
			return deltaTime;
		}

		[LObsolete("Try to use GetTimeAsDouble because it's more consistent during long play")]
		public static float GetTime(this ETime time)
		{
			// Real time since startup outranks every other flag, Unscaled included.
			if (time.HasFlag(ETime.RealTimeSinceStartup))
			{
				return Time.realtimeSinceStartup;
			}
			else if (time.HasFlag(ETime.TimeSinceLevelLoad))
			{
				return Time.timeSinceLevelLoad;
			}
			else if (time.HasFlag(ETime.FixedTime))
			{
				return time.HasFlag(ETime.Unscaled) ? Time.fixedUnscaledTime : Time.fixedTime;
			}

			return time.HasFlag(ETime.Unscaled) ? Time.unscaledTime : Time.time;
		}

		public static double GetTimeAsDouble(this ETime time)
		{
			if (time.HasFlag(ETime.RealTimeSinceStartup))
			{
				return Time.realtimeSinceStartupAsDouble;
			}
			else if (time.HasFlag(ETime.TimeSinceLevelLoad))
			{
				return Time.timeSinceLevelLoadAsDouble;
			}
			else if (time.HasFlag(ETime.FixedTime))
			{
				return time.HasFlag(ETime.Unscaled) ? Time.fixedUnscaledTimeAsDouble : Time.fixedTimeAsDouble;
			}

			return time.HasFlag(ETime.Unscaled) ? Time.unscaledTimeAsDouble : Time.timeAsDouble;
		}

		/// <summary>
		/// 0 seconds gives no time limit (Regex.InfiniteMatchTimeout).
		/// </summary>
		public static System.TimeSpan SecondsToTimeSpan(this float seconds)
		{
			// Only exactly zero maps to the infinite timeout; every other value, negatives
			// included, goes through TimeSpan.FromSeconds.
			return seconds == 0 ? System.Text.RegularExpressions.Regex.InfiniteMatchTimeout : System.TimeSpan.FromSeconds(seconds);
		}
	}
}
