/*
 * Sends each localized string to a TextMeshPro text and reports that text's setter as a driven
 * property.
 */
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using TMPro;
using UnityEngine;

namespace Rentetor.Tools.Localization
{
    internal class LocalizeTMP : LocalizeStringValueTarget
    {
        [SerializeField]
        private TMP_Text _tmp;

        public TMP_Text Tmp
        {
            get => _tmp;
            set
            {
                _tmp = value;
                // Refreshing right away gives a newly assigned text component the current string.
                RefreshString();
            }
        }

        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            // Reports the TMP text setter path as the driven property.
            tracked.Add((Tmp, TMPPropertyPaths.GetSetterPropertyPath(nameof(Tmp.text))));
        }

        protected override void ApplyString(string value)
        {
            Tmp.SafeSetText(value);
        }
    }
}
