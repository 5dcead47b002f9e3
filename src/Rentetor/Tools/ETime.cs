/*
 * Selects a time source such as scaled, unscaled, fixed, realtime or level-load time.
 */
using System;

namespace Rentetor.Tools
{
    [Flags]
    public enum ETime : ushort
    {
        Time = 0,
        Unscaled,
        FixedTime,
        FixedUnscaledTime,
        RealTimeSinceStartup,
        TimeSinceLevelLoad = 8,
    }
}
