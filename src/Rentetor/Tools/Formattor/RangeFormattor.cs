/*
 * Formats an integer range into a localized-style string with SmartFormat, feeding the range
 * bounds in as named values.
 */
using UnityEngine;
using UnityEngine.Localization.SmartFormat;
using UnityEngine.Localization.SmartFormat.PersistentVariables;

namespace Rentetor.Tools.Formattor
{
    [CreateAssetMenu(fileName = "RangeFormattor", menuName = "MetalSlug/UI/RangeFormattor")]
    public class RangeFormattor : RentetorScriptableObject
    {
        [SerializeField]
        private string _format = "{RangeMin:cond:>1?[{RangeMin}, {RangeMax}]|{RangeMax}}";

        public string Format(Vector2Int range)
        {
            // The pooled dictionary is only held for the Format call; the string is built before
            // the using block releases it.
            using (var pooledDict = PoolableDictionary<string, int>.Pool())
            {
                pooledDict.Dictionary.Add("RangeMin", range.x);
                pooledDict.Dictionary.Add("RangeMax", range.y);

                return Smart.Format(_format, pooledDict.Dictionary);
            }
        }
    }

}
