// Stand-in for UnityEngine.Localization.SmartFormat.Core.Extensions (Unity's Localization package, its
// SmartFormat fork): the source and formatter extension interfaces, what they are handed, and the
// FormatterBase class with serialized names.
using System;
using UnityEngine.Localization.SmartFormat.Core.Formatting;
using UnityEngine.Localization.SmartFormat.Core.Parsing;

namespace UnityEngine.Localization.SmartFormat.Core.Extensions
{
    /// <summary>Evaluates a selector against the current value.</summary>
    public interface ISource
    {
        /// <summary>Sets selectorInfo.Result and returns true when this source handles the selector.</summary>
        bool TryEvaluateSelector(ISelectorInfo selectorInfo);
    }

    /// <summary>Writes a value; picked by one of its Names, "" meaning it may be tried when no name is given.</summary>
    public interface IFormatter
    {
        string[] Names { get; set; }

        /// <summary>Writes the current value and returns true when this formatter handles it.</summary>
        bool TryEvaluateFormat(IFormattingInfo formattingInfo);
    }

    /// <summary>A formatter that can write every literal its format may produce (for character set extraction).</summary>
    public interface IFormatterLiteralExtractor
    {
        void WriteAllLiterals(IFormattingInfo formattingInfo);
    }

    public interface ISelectorInfo
    {
        /// <summary>The text of the selector being evaluated.</summary>
        string SelectorText { get; }

        /// <summary>The index of the selector within its placeholder.</summary>
        int SelectorIndex { get; }

        /// <summary>The operator text before the selector ("." or "," or "[").</summary>
        string SelectorOperator { get; }

        /// <summary>The value the selector is evaluated against.</summary>
        object CurrentValue { get; }

        /// <summary>What the selector evaluates to, set by the source that handles it.</summary>
        object Result { get; set; }

        Placeholder Placeholder { get; }

        FormatDetails FormatDetails { get; }
    }

    public interface IFormattingInfo
    {
        object CurrentValue { get; }

        /// <summary>The nested format of the placeholder, or null when it has none.</summary>
        Format Format { get; }

        Placeholder Placeholder { get; }

        int Alignment { get; }

        /// <summary>The text between the parentheses after the formatter name, "" when none.</summary>
        string FormatterOptions { get; }

        FormatDetails FormatDetails { get; }

        void Write(string text);

        void Write(string text, int startIndex, int length);

        /// <summary>Formats the format with the value as its current value and writes the result.</summary>
        void Write(Format format, object value);

        FormattingException FormattingException(string issue, FormatItem problemItem = null, int startIndex = -1);
    }

    /// <summary>Base of formatters whose names can be set; Names defaults to DefaultNames.</summary>
    [Serializable]
    public abstract class FormatterBase : IFormatter
    {
        [SerializeField] private string[] _names;

        public string[] Names
        {
            get => _names ??= DefaultNames;
            set => _names = value;
        }

        public abstract string[] DefaultNames { get; }

        public abstract bool TryEvaluateFormat(IFormattingInfo formattingInfo);
    }
}
