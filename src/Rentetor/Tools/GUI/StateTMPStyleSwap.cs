/*
 * When its state turns on, looks up a named style and applies it to a text component; turning the
 * state off leaves the style in place. The lookup tries the text's own style sheet first and falls
 * back to the default sheet from the text settings. A name found in neither sheet applies nothing.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
namespace Rentetor.Tools.GUI
{
    [AddComponentMenu("Rentetor/GUI/" + "StateComponent/" + "StateTMPStyleSwap")]
    internal class StateTMPStyleSwap : StateComponent
    {
        [SerializeField] private string _style; 
        [SerializeField] private TMP_Text _target;

        protected override void StateInit()
        {
            
        }

        protected override void StateOn()
        {
            if (TryGetStyle(_style, out TMP_Style style))
            {
                ApplyValue(style);
            }
        }

        protected override void StateOff()
        {
            
        }

        private void ApplyValue(TMP_Style style)
        {
            if (_target)
            {
                _target.textStyle = style;
            }
        }

        /// <summary>
        /// A null or empty name counts as valid; any other name must resolve through the same
        /// lookup used at runtime.
        /// </summary>
        private bool ValidateStyle(string style)
        {
            if (string.IsNullOrEmpty(style))
            {
                return true;
            }
            return TryGetStyle(style, out _);
        }

        private bool TryGetStyle(string styleName, out TMP_Style style)
        {
            // With no target or no style sheet on it, only the default sheet is searched.
            if (!_target || !_target.styleSheet)
            {
                style = TMP_Settings.defaultStyleSheet?.GetStyle(styleName);
                return style != null;
            }

            style = _target.styleSheet.GetStyle(styleName);

            // A name missing from the text's own sheet falls back to the default sheet.
            if (style == null)
            {
                style = TMP_Settings.defaultStyleSheet?.GetStyle(styleName);
                return style != null;
            }
            
            return true;
        }

        private IEnumerable GetStyles()
        {
            yield break;
        }
    }
}
