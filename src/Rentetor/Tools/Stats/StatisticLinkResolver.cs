/*
 * A link resolver module that resolves statistics through StatisticDescriptor assets and can be
 * created from the Stats menu.
 */
using UnityEngine;

namespace Rentetor.Tools.Stats
{
  [CreateAssetMenu(fileName = "StatisticLinkResolver", menuName = Statistic.MenuPath + nameof(StatisticLinkResolver))]
  public class StatisticLinkResolver : LinkResolverModuleByDescriptor<Statistic, StatisticDescriptor>
  {
  }
}
