/*
 * An asset link setter specialized for Statistic assets.
 */
using Rentetor.Tools.ContextualizedText;

namespace Rentetor.Tools.Stats
{
  internal class StatisticLinkSetter : AssetLinkSetter<Statistic>
  {
  }
}
