/*
 * Condition asset that passes when its Reference field is assigned and that reference currently
 * holds a value; an unassigned field fails.
 */
namespace Rentetor.Tools.FSM;
using UnityEngine;
using Rentetor.Tools.References;

[CreateAssetMenu(fileName = nameof(FsmConditionHasReference), menuName = "Rentetor/FSM/" + nameof(FsmConditionHasReference))]
public class FsmConditionHasReference : FsmCondition
{
    [SerializeField]
    private Reference _reference;

    public override bool IsValid()
    {
        return this._reference.IsNotNull() && this._reference.HasValue;
    }
}
