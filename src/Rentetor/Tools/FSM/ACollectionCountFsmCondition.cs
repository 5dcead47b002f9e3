/*
 * Condition that passes when the number of elements in a referenced collection, compared with a
 * configured integer by the chosen comparer, gives true.
 */
namespace Rentetor.Tools.FSM;

using System.Collections;
using UnityEngine;
using Rentetor.Tools.References;
using Values;
using Rentetor.Tools.ValueTarget;

public abstract class ACollectionCountFsmCondition<TList, TListValue> : FsmCondition 
    where TList : ICollection
    where TListValue : Object, IReference<TList>
{
    [SerializeField]
    private TListValue _list;
    [SerializeField]
    private IntTargetCompare.EIntComparer _compare;
    [SerializeField]
    private IntValueRef _count;

    public override bool IsValid()
    {
        var targetList = this._list.SafeGetValue<TList, TListValue>();
        // A missing list counts as zero, so an unset reference and an empty list both compare as 0
        // against the target.
        var count = targetList != null ? targetList.Count : 0;
        var toTarget = this._count.SafeGetOrDefault();
        return this._compare.Compare(count, toTarget);
    }
}
