/*
 * Condition asset whose validity is simply the current value of a serialized BoolValue, which the
 * inspector edits as a subasset.
 */
namespace Rentetor.Tools.FSM;

using UnityEngine;
using Values;

[CreateAssetMenu(fileName = nameof(BoolValueCondition), menuName = "Rentetor/FSM/" + nameof(BoolValueCondition))]
public class BoolValueCondition : FsmCondition
{
    [SerializeField]
    [Rentetor.Attributes.Drawers.SubassetDrawer]
    private BoolValue _condition;

    public override bool IsValid()
    {
        return this._condition.GetValue;
    }
}
