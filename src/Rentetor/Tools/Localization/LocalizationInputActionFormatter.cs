/*
 * Renders an InputAction inside Smart Format text. With a format, it chooses between two format
 * branches by whether the action has a usable control. Without one, it asks the helper table for a
 * helper and prefers a TextMesh Pro sprite tag for the icon, then the helper's string, then the
 * binding display string. The last two are wrapped in the name format. For literal extraction, it
 * writes both branches, so their text is reported whether or not it would be shown.
 */
using System;
using Rentetor.Tools.Inputs;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Localization.SmartFormat.Core.Extensions;
using UnityEngine.Localization.SmartFormat.Core.Parsing;
using UnityEngine.Localization.SmartFormat.Extensions;
using UnityEngine.InputSystem;

namespace Rentetor.Tools.Localization
{
    [Serializable]
    public class LocalizationInputActionFormatter : FormatterBase, IFormatterLiteralExtractor
    {
        public override string[] DefaultNames { get; } = { String.Empty };

        [SerializeField] private char m_SplitChar = '|';
        [SerializeField] private bool _includeMissingDevices = true;
        [SerializeField] private InputControlHelperTable _helperTable;
        /// <summary>
        /// Wraps the control name, which replaces {0}. For example, Space becomes
        /// &lt;style="input"&gt;Space&lt;/style&gt;.
        /// </summary>
        [SerializeField] private string _nameFormat = "<style=\"input\">{0}</style>";
        /// <summary>
        /// {0} receives the sprite asset's name and {1} the icon's sub-object name.
        /// </summary>
        [SerializeField] private string _spriteFormat = "<sprite=\"{0}\" name=\"{1}\">";
        [SerializeField] private TMP_SpriteAsset _spriteAsset;
        [SerializeField] private InputBinding.DisplayStringOptions _options;

        /// <summary>
        /// The character that splits the format into its shown and fallback parts.
        /// </summary>
        public char SplitChar
        {
            get => m_SplitChar;
            set => m_SplitChar = value;
        }

        public override bool TryEvaluateFormat(IFormattingInfo formattingInfo)
        {
            if (formattingInfo.CurrentValue is not InputAction action) return false;

            // With a format such as {0:shown|fallback} (split on SplitChar), the first part is used
            // when the action has a usable control and the second part otherwise. More than two
            // parts are declined.
            var format = formattingInfo.Format;

            if (format != null)
            {
                var formats = format.Split(SplitChar);

                // Three or more branches are declined, which leaves the value to other formatters.
                if (formats.Count > 2) return false;

                // The first branch is used when SafeHasAnyValidControl is true, and otherwise the
                // second, if it exists. With one branch and no usable control, nothing is written
                // but true is still returned.
                if (action.SafeHasAnyValidControl(_includeMissingDevices))
                {
                    formattingInfo.Write(formats[0], action);
                }
                else if (formats.Count > 1)
                {
                    formattingInfo.Write(formats[1], action);
                }

                return true;
            }

            if (_helperTable.IsNotNull())
            {
                if (_helperTable.TryGetHelper(action, out var control, out var helper, default))
                {
                    // An icon is used only when a sprite asset is assigned. Otherwise the helper's
                    // string is tried next.
                    if (helper.TryGetIcon(action, control, out var assetRef) && _spriteAsset.IsNotNull())
                    {
                        var path = string.Format(_spriteFormat, _spriteAsset.name, assetRef.SubObjectName);
                        formattingInfo.Write(path);
                        return true;
                    }

                    if (helper.TryGetString(action, control, out var name))
                    {
                        WriteName(formattingInfo, _nameFormat, name);
                        return true;
                    }
                }
            }
            
            // This is reached when there is no table, helper, icon or string: the binding display
            // string with the configured options. An empty result declines the placeholder.
            var str = action.SafeGetBindingDisplayString(_options);

            if (str.IsNullOrEmpty()) return false;

            WriteName(formattingInfo, _nameFormat, str);
            return true;
        }
        
        /// <summary>
        /// Writes nothing when the format is empty or the formatted result is empty.
        /// </summary>
        private void WriteName(IFormattingInfo formattingInfo, string format, string item)
        {
            if (string.IsNullOrEmpty(format)) return;
            
            var name = string.Format(format, item);
            
            if (string.IsNullOrEmpty(name)) return;
            
            formattingInfo.Write(name);
        }

        #region ILiteralWriter
        /// <summary>
        /// Calls `formattingInfo.Write` for all active and inactive Literals when extracting all Literals via SmartFormatter.GetAllLiteralTexts.
        /// </summary>
        public void WriteAllLiterals(IFormattingInfo formattingInfo)
        {
            // Nothing is extracted when the formatter options are the empty string.
            if (string.Equals(formattingInfo.FormatterOptions, "")) return;

            var formats = formattingInfo.Format.Split(m_SplitChar);
            if (formats.Count > 2) return;

            for (int i = 0; i < formats.Count; i++)
            {
                // Each branch is written with null as its value, whichever branch would be chosen
                // at runtime.
                formattingInfo.Write(formats[i], null);
            }
        }
        #endregion
    }
}
