// Stand-in for UnityEngine.Localization.SmartFormat.Core.Formatting (Unity's Localization package, its
// SmartFormat fork): FormatDetails (one Format call), FormattingInfo (one placeholder or nested format
// being evaluated), FormatCache (the variables a formatted string listens to) and FormattingException.
using System;
using System.Collections.Generic;
using UnityEngine.Localization.SmartFormat.Core.Extensions;
using UnityEngine.Localization.SmartFormat.Core.Output;
using UnityEngine.Localization.SmartFormat.Core.Parsing;
using UnityEngine.Localization.SmartFormat.PersistentVariables;

namespace UnityEngine.Localization.SmartFormat.Core.Formatting
{
    /// <summary>
    /// What a formatted string depends on: the parsed format, the variables whose ValueChanged should
    /// refresh it, and the local variables of the LocalizedString being formatted.
    /// </summary>
    public class FormatCache
    {
        [ThreadStatic] private static FormatCache _current;

        public Format Format;

        public List<IVariableValueChanged> VariableTriggers = new List<IVariableValueChanged>();

        public IVariableGroup LocalVariables;

        public object Table;

        /// <summary>The cache of the localized string being generated on this thread, if any.</summary>
        internal static FormatCache Current
        {
            get => _current;
            set => _current = value;
        }
    }

    public class FormatDetails
    {
        public FormatDetails(SmartFormatter formatter, Format originalFormat, IList<object> originalArgs, FormatCache formatCache, IFormatProvider provider, IOutput output)
        {
            Formatter = formatter;
            OriginalFormat = originalFormat;
            OriginalArgs = originalArgs ?? Array.Empty<object>();
            FormatCache = formatCache;
            Provider = provider;
            Output = output;
        }

        public SmartFormatter Formatter { get; }

        public Format OriginalFormat { get; }

        public IList<object> OriginalArgs { get; }

        public FormatCache FormatCache { get; }

        public IFormatProvider Provider { get; }

        public IOutput Output { get; internal set; }

        /// <summary>The last error met while formatting, when the settings did not throw it.</summary>
        public FormattingException FormattingException { get; internal set; }
    }

    public class FormattingInfo : IFormattingInfo, ISelectorInfo
    {
        /// <summary>Evaluates a format with a value, at the top of a Format call.</summary>
        public FormattingInfo(FormatDetails formatDetails, Format format, object currentValue)
            : this(null, formatDetails, format, currentValue)
        {
        }

        /// <summary>Evaluates a nested format with a value, under a parent.</summary>
        public FormattingInfo(FormattingInfo parent, FormatDetails formatDetails, Format format, object currentValue)
        {
            Parent = parent;
            FormatDetails = formatDetails;
            Format = format;
            CurrentValue = currentValue;
        }

        /// <summary>Evaluates a placeholder with the current value of its parent.</summary>
        public FormattingInfo(FormattingInfo parent, FormatDetails formatDetails, Placeholder placeholder, object currentValue)
        {
            Parent = parent;
            FormatDetails = formatDetails;
            Placeholder = placeholder;
            Format = placeholder.Format;
            Alignment = placeholder.Alignment;
            CurrentValue = currentValue;
        }

        public FormattingInfo Parent { get; }

        public FormatDetails FormatDetails { get; }

        public object CurrentValue { get; set; }

        public Format Format { get; }

        public Placeholder Placeholder { get; }

        public int Alignment { get; }

        public string FormatterOptions => Placeholder?.FormatterOptions ?? string.Empty;

        public Selector Selector { get; internal set; }

        public object Result { get; set; }

        public string SelectorText => Selector?.RawText ?? string.Empty;

        public int SelectorIndex => Selector?.SelectorIndex ?? -1;

        public string SelectorOperator => Selector?.Operator ?? string.Empty;

        /// <summary>Where the text goes; a placeholder with an alignment writes to a buffer padded afterwards.</summary>
        internal IOutput Output { get; set; }

        private IOutput CurrentOutput => Output ?? Parent?.CurrentOutput ?? FormatDetails.Output;

        public void Write(string text)
        {
            if (text != null)
            {
                CurrentOutput.Write(text, this);
            }
        }

        public void Write(string text, int startIndex, int length)
        {
            if (text != null)
            {
                CurrentOutput.Write(text, startIndex, length, this);
            }
        }

        public void Write(Format format, object value)
        {
            if (format == null)
            {
                return;
            }

            FormatDetails.Formatter.Format(CreateChild(format, value));
        }

        public FormattingInfo CreateChild(Format format, object currentValue) => new FormattingInfo(this, FormatDetails, format, currentValue);

        public FormattingInfo CreateChild(Placeholder placeholder) => new FormattingInfo(this, FormatDetails, placeholder, CurrentValue);

        public FormattingException FormattingException(string issue, FormatItem problemItem = null, int startIndex = -1)
        {
            problemItem ??= (FormatItem)Selector ?? (FormatItem)Placeholder ?? Format;
            if (startIndex == -1)
            {
                startIndex = problemItem?.startIndex ?? 0;
            }

            return new FormattingException(problemItem, issue, startIndex);
        }
    }

    public class FormattingException : Exception
    {
        public FormattingException(FormatItem errorItem, Exception formatException, int index)
            : base(BuildMessage(errorItem?.baseString, formatException?.Message, index), formatException)
        {
            Format = errorItem?.baseString;
            ErrorItem = errorItem;
            Issue = formatException?.Message;
            Index = index;
        }

        public FormattingException(FormatItem errorItem, string issue, int index)
            : base(BuildMessage(errorItem?.baseString, issue, index))
        {
            Format = errorItem?.baseString;
            ErrorItem = errorItem;
            Issue = issue;
            Index = index;
        }

        public string Format { get; }

        public FormatItem ErrorItem { get; }

        public string Issue { get; }

        public int Index { get; }

        private static string BuildMessage(string format, string issue, int index)
        {
            return $"Error parsing format string: {issue} at {index}\n{format}\n{new string('-', Math.Max(0, index))}^";
        }
    }
}
