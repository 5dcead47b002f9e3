/*
 * Layout strategy getter that delegates to other components: it collects every component of the
 * requested interface on the referenced RectTransform's object and reports success as soon as one
 * of them finds a valid strategy.
 */
namespace Rentetor.Tools.GUI.Popups.Layout;

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using Values;

[AddComponentMenu("Rentetor/GUI/Popups/" + nameof(ProxyLayoutStrategy))]
internal class ProxyLayoutStrategy : MonoBehaviour, ILayoutStrategyGetter, INextLayoutStrategyGetter
{
    [SerializeField]
    [FormerlySerializedAs("_extraRect")]
    private RectTransformValueRef _targetStrategy;

    public bool TryGetValidStrategy(ILayoutContext context)
    {
        // Disposing the pooled list at the end of the using block returns it to the pool, even on
        // the early return.
        using(this.PoolTargets<ILayoutStrategyGetter>(out var targets))
        {
            foreach (var target in targets)
            {
                if(target.TryGetValidStrategy(context)) 
                    return true;
            }
        }
        // Reached when no collected candidate succeeded or none was found.
        return false;
    }

    public bool TryGetValidNextStrategy(ILayoutContext context)
    {
        using (this.PoolTargets<INextLayoutStrategyGetter>(out var targets))
        {
            foreach (var target in targets)
            {
                if (target.TryGetValidNextStrategy(context))
                    return true;
            }
        }
        return false;
    }

    private PoolableList<T> PoolTargets<T>(out List<T> list) 
    {
        return this._targetStrategy.SafeGetOrDefault().PoolComponents(false, out list);
    }
}
