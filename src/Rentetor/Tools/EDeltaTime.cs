/*
 * Bit flags that combine unscaled, scaled, fixed and smooth time choices.
 */
using System;

namespace Rentetor.Tools
{
    [Flags]
    public enum EDeltaTime : ushort
    {
        None = 0,
        Unscaled = 1,
        Time = 1 << 1,
        FixedTime = 1 << 2,
        SmoothTime = 1 << 3,
    }
}
