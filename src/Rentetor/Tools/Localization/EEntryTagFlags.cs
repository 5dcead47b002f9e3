/*
 * Tag flags for localization entries. IgnoreInGameplay combines Trash, Deleted and Ignore and
 * leaves Exclude out.
 */
using System;

namespace Rentetor.Tools.Localization
{
    [Flags]
    public enum EEntryTagFlags
    {
        None = 0,
        Trash = 1 << 0,
        Deleted = 1 << 1,
        Exclude = 1 << 2,
        Ignore = 1 << 3,
        IgnoreInGameplay = Trash | Deleted | Ignore,
        IsSmart = 1 << 4,
        EmptyIsValid = 1 << 5,
    }
}
