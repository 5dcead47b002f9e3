namespace Rentetor.Tools.FSM;
using System.Collections;
using Rentetor.Attributes.Drawers;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif
public class ClearTransitionOnlyRunOnce : TransitionView
{
    [SerializeField]
    private RunTransitionOnlyOnceCondition _condition;

    protected override IEnumerator GetRun()
    {
        if(this._condition.IsNull())
        {
            Debug.LogError("The Condition was missing.", this);
            return null;
        }

        this._condition.ResetTransition();

        return null;

    }
}
