/*
 * A project asset that holds a list of TextMesh Pro fallback fonts; Fill appends them, in their
 * stored order, to the end of the caller's list without clearing it first.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Rentetor.Tools.Localization
{
    [CreateAssetMenu(fileName = "FallbackFonts.asset", menuName = "Rentetor/Localization/FallbackFonts")]
    internal class FallbackFonts : RentetorScriptableObject
    {
        [SerializeField] private List<TMP_FontAsset> _fallbacks;

        public void Fill(List<TMP_FontAsset> list)
        {
            list.AddRange(_fallbacks);
        }
    }
}
