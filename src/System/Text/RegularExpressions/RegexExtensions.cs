/*
 * Copies each group of a match into a pooled dictionary keyed by group name, returning the pool
 * handle alongside the filled dictionary.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Rentetor.Tools;

namespace System.Text.RegularExpressions
{
  public static class RegexExtensions
  {
    public static PoolableDictionary<string, string> PoolGroups(this GroupCollection groups, out Dictionary<string, string> value)
    {
      var pool = PoolableDictionary<string, string>.Pool(out value);
      for (int i = 0; i < groups.Count; i++)
      {
        var group = groups[i];
        // Group 0, the whole match, is stored under the key "0".
        value.Add(group.Name, group.Value);
      }

      return pool;
    }
  }
}
