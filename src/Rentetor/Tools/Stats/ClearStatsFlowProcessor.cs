/*
 * A flow post-processing step that can first fold every listed stat table into a target table and
 * then empties each listed table.
 */
using System.Collections;
using System.Collections.Generic;
using Rentetor.Tools.FSM;
using UnityEngine;

namespace Rentetor.Tools.Stats
{
  [CreateAssetMenu(fileName = "ClearStatsFlowProcessor", menuName = "Rentetor/Stats/ClearStatsFlowProcessor")]
  public class ClearStatsFlowProcessor : FlowPostProcessor
  {
    [SerializeField] private List<AIntStatTableAsset> _stats;
    [SerializeField] private AIntStatTableAsset _moveTo;
    
    protected override bool PostProcess(out IEnumerator postProcess)
    {
      postProcess = null;
      // Accumulating happens before clearing so the target receives the values. With no target
      // set, the listed stats are simply discarded.
      if (_moveTo.IsNotNull())
      {
        foreach (AIntStatTableAsset stats in _stats)
        {
          _moveTo.AccumulateStats(stats);
        }
      }
      foreach (AIntStatTableAsset stats in _stats)
      {
        stats.Clear();
      }
      return false;
    }
  }
}
