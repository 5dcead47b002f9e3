/*
 * Condition asset that passes only when every listed condition passes; it stops at the first
 * failing one, and an empty list passes.
 */
namespace Rentetor.Tools.FSM;

using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = nameof(FsmConditionAnd), menuName = "Rentetor/FSM/" + nameof(FsmConditionAnd))]
public class FsmConditionAnd : FsmCondition
{
    [SerializeField]
    private List<FsmCondition> _conditions;

    public override bool IsValid()
    {
        foreach (var target in this._conditions)
            if (!target.IsValid())
                return false;

        return true;
    }
}
