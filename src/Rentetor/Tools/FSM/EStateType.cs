/*
 * Bit flags that mark a state machine state as entry, exit or sub-state machine.
 */
using System;

namespace Rentetor.Tools.FSM
{
    [Flags]
    public enum EStateType
    {
        Default = 0,
        Entry = 1,
        Exit = 2,
        SubStateMachine = 4,
    }
}
