// Stand-in for UnityEngine.Localization.SmartFormat.Core.Settings (Unity's Localization package, its
// SmartFormat fork): the settings that steer parsing and formatting.
using System;
using System.Collections.Generic;

namespace UnityEngine.Localization.SmartFormat.Core.Settings
{
    /// <summary>What to do when a format string can't be parsed or a placeholder can't be formatted.</summary>
    public enum ErrorAction
    {
        /// <summary>Throw an exception.</summary>
        ThrowError,

        /// <summary>Write the error message in place of the placeholder.</summary>
        OutputErrorInResult,

        /// <summary>Write nothing for the placeholder.</summary>
        Ignore,

        /// <summary>Write the placeholder's own text.</summary>
        MaintainTokens
    }

    public enum CaseSensitivityType
    {
        CaseSensitive,
        CaseInsensitive
    }

    [Serializable]
    public class SmartSettings
    {
        [SerializeField] private ErrorAction _formatErrorAction = ErrorAction.ThrowError;
        [SerializeField] private ErrorAction _parseErrorAction = ErrorAction.ThrowError;
        [SerializeField] private CaseSensitivityType _caseSensitivity = CaseSensitivityType.CaseSensitive;
        [SerializeField] private bool _convertCharacterStringLiterals = true;

        public ErrorAction FormatErrorAction
        {
            get => _formatErrorAction;
            set => _formatErrorAction = value;
        }

        public ErrorAction ParseErrorAction
        {
            get => _parseErrorAction;
            set => _parseErrorAction = value;
        }

        /// <summary>Whether selectors and formatter names are matched case-sensitively.</summary>
        public CaseSensitivityType CaseSensitivity
        {
            get => _caseSensitivity;
            set => _caseSensitivity = value;
        }

        /// <summary>Whether backslash escapes (\n, \t, \{, ...) in literal text are converted.</summary>
        public bool ConvertCharacterStringLiterals
        {
            get => _convertCharacterStringLiterals;
            set => _convertCharacterStringLiterals = value;
        }

        public IEqualityComparer<string> GetCaseSensitivityComparer()
        {
            return CaseSensitivity == CaseSensitivityType.CaseSensitive ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase;
        }

        public StringComparison GetCaseSensitivityComparison()
        {
            return CaseSensitivity == CaseSensitivityType.CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
        }
    }
}
