/*
 * A ScriptableObject formatter that bundles a serialized list of formatters and passes each
 * evaluation to them in list order. The first formatter that matches the placeholder's formatter
 * name and returns true ends the search. If none does, the asset declines.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization.SmartFormat.Core.Extensions;
using UnityEngine.Localization.SmartFormat.Extensions;

namespace Rentetor.Tools.Localization
{
    [System.Serializable, CreateAssetMenu(menuName = "Rentetor/Localization/LocalizationFormatter")]
    public class LocalizationFormatterAsset : RentetorScriptableObject, IFormatter
    {
        [SerializeReference] private List<IFormatter> _formatters;
        [SerializeField] private string[] _names;

        public string[] Names
        {
            get => _names;
            set => _names = value;
        }


        public bool TryEvaluateFormat(IFormattingInfo formattingInfo)
        {
            var placeholder = formattingInfo.Placeholder.FormatterName;

            foreach (var formatter in _formatters)
            {
                var names = formatter.Names;
                // A formatter with null or empty names acts as a catch-all and is tried for any
                // formatter name.
                if (System.ArrayExtensions.IsNullOrEmpty(names) || names.Contains(placeholder))
                {
                    if (formatter.TryEvaluateFormat(formattingInfo))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Gathers every formatter's names into Names, skipping nulls and duplicates. It uses a
        /// pooled list that is released when the using block ends.
        /// </summary>
        void FillNames()
        {
            using (PoolableList<string>.Pool(out var list))
            {
                foreach (var formatter in _formatters)
                {
                    list.AddRangeNotNullNoDuplicate(formatter.Names);
                }

                Names = list.ToArray();
            }
        }

        private void BeginDrawListElement(int index)
        {
        }

        private void EndDrawListElement(int index)
        {
        }
    }
}
