/*
 * A yield instruction that keeps waiting until the clock selected by an ETime mode reaches a goal,
 * fixed at construction as that clock's time plus the duration. Skip ends the wait early.
 */
using Rentetor.Tools;
using Rentetor.Tools.Extensions;
using UnityEngine;

namespace Rentetor.Helpers.Coroutines
{
    /// <summary>
    /// version custome de Unity.WaitForSeconds<br/>
    /// 
    /// Example d'utilisation : <br/>
    /// 
    /// <code>
    /// yield return new RentetorWaitForSeconds(x) <br/>
    /// </code>
    /// 
    /// </summary>
    public class RentetorWaitForSeconds : CustomYieldInstruction, ISkipableYieldInstruction
    {
        ETime _timeMode;
        double _goal;

        public RentetorWaitForSeconds(ETime timeMode, float duration)
        {
            _timeMode = timeMode;
            _goal = timeMode.GetTimeAsDouble() + duration;
        }

        public RentetorWaitForSeconds(float duration) : this(default, duration)
        {

        }

        public override bool keepWaiting => _timeMode.GetTimeAsDouble() < _goal;

        public void Skip()
        {
            // int.MinValue lies below any clock reading, so keepWaiting turns false at the next
            // check.
            _goal = int.MinValue;
        }
    }
}
