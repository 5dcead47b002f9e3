/*
 * A list UI controller that shows the statistics of a StatisticList asset. It draws items from a
 * behaviour pooler and, when configured, separators from a transform pooler.
 */
using Rentetor.Tools.GUI;
using UnityEngine;

namespace Rentetor.Tools.Stats
{
  [AddComponentMenu(Statistic.MenuPath + nameof(StatisticListController))]
  public class StatisticListController : ListUIController<Statistic, StatisticControllerItem>
  {
    [SerializeField] StatisticList _entries;
    [SerializeField] ControllerItemPooler _pooler;
    [SerializeField] TransformPooler _separatorPooler;
    /// <summary>
    /// A non-generic subclass marked serializable so the item pooler field can hold it.
    /// </summary>
    [System.Serializable]
    private class ControllerItemPooler : BehaviourPooler<StatisticControllerItem>
    {
      private ControllerItemPooler(int count) : base(count)
      {
      }
    }
    
    protected override Values.ListValue<Statistic> DataSource => _entries;
    protected override Pooler<StatisticControllerItem> Pooler => _pooler;
    protected override Pooler<PoolableTransform> PoolerSeparator => _separatorPooler;
    /// <summary>
    /// Separators are used only when a separator pooler exists and has a prefab assigned.
    /// </summary>
    protected override bool UseSeparator => _separatorPooler?.Prefab != null;
  }
}
