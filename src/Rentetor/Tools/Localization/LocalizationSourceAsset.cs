/*
 * A ScriptableObject asset that holds a polymorphic list of sources and tries them in list order,
 * stopping at the first that accepts the selector. The order of _sources therefore sets the
 * priority when several sources could match.
 */
using System.Collections.Generic;
using UnityEngine.Localization.SmartFormat.Core.Extensions;
using HSerializationHelper = Rentetor.Tools.Generic.SHSerializationHelper;

namespace Rentetor.Tools.Localization
{
    [System.Serializable] 
    [UnityEngine.CreateAssetMenu(menuName = "Rentetor/Localization/LocalizationSource")]
    public class LocalizationSourceAsset : RentetorScriptableObject, ISource
    {
        /// <summary>
        /// SerializeReference lets this single list hold any ISource implementation as its own
        /// serialized object.
        /// </summary>
        [UnityEngine.SerializeReference] private List<ISource> _sources;
        public bool TryEvaluateSelector(ISelectorInfo selectorInfo)
        {
            foreach (ISource source in _sources)
            {
                if (source.TryEvaluateSelector(selectorInfo))
                {
                    return true;
                }
            }

            return false;
        }

        private void BeginDrawListElement(int index)
        {
        }
        private void EndDrawListElement(int index)
        {
        }
    }
    
}
