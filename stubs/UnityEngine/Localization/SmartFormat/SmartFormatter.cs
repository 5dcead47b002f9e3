// Stand-in for UnityEngine.Localization.SmartFormat.SmartFormatter and Smart (Unity's Localization
// package, its SmartFormat fork): parses a format, evaluates each placeholder's selectors through the
// source extensions in order (falling back to the values of enclosing formats for the first selector),
// then hands the value to the formatter named in the placeholder, or to the first formatter with the ""
// name that accepts it, and writes into an output.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Localization.SmartFormat.Core.Extensions;
using UnityEngine.Localization.SmartFormat.Core.Formatting;
using UnityEngine.Localization.SmartFormat.Core.Output;
using UnityEngine.Localization.SmartFormat.Core.Parsing;
using UnityEngine.Localization.SmartFormat.Core.Settings;
using UnityEngine.Localization.SmartFormat.Extensions;

namespace UnityEngine.Localization.SmartFormat
{
    [Serializable]
    public class SmartFormatter
    {
        [SerializeReference] private List<ISource> _sources = new List<ISource>();
        [SerializeReference] private List<IFormatter> _formatters = new List<IFormatter>();
        [SerializeField] private SmartSettings _settings = new SmartSettings();
        private Parser _parser;

        public SmartSettings Settings
        {
            get => _settings;
            set
            {
                _settings = value ?? new SmartSettings();
                _parser = null;
            }
        }

        public Parser Parser
        {
            get => _parser ??= new Parser(Settings);
            set => _parser = value;
        }

        public List<ISource> SourceExtensions => _sources;

        public List<IFormatter> FormatterExtensions => _formatters;

        /// <summary>Adds the sources at the end of the list, in order.</summary>
        public void AddExtensions(params ISource[] sourceExtensions)
        {
            _sources.AddRange(sourceExtensions.Where(s => s != null));
        }

        /// <summary>Adds the formatters at the end of the list, in order.</summary>
        public void AddExtensions(params IFormatter[] formatterExtensions)
        {
            _formatters.AddRange(formatterExtensions.Where(f => f != null));
        }

        public T GetSourceExtension<T>() where T : class, ISource => _sources.OfType<T>().FirstOrDefault();

        public T GetFormatterExtension<T>() where T : class, IFormatter => _formatters.OfType<T>().FirstOrDefault();

        /// <summary>Every formatter name but "", once each: the names the parser recognises after a colon.</summary>
        public string[] GetNotEmptyFormatterExtensionNames()
        {
            var names = new List<string>();
            foreach (var formatter in _formatters)
            {
                var formatterNames = formatter?.Names;
                if (formatterNames == null)
                {
                    continue;
                }

                foreach (var name in formatterNames)
                {
                    if (!string.IsNullOrEmpty(name) && !names.Contains(name))
                    {
                        names.Add(name);
                    }
                }
            }

            return names.ToArray();
        }

        public string Format(string format, params object[] args) => Format(null, format, args);

        public string Format(IFormatProvider provider, string format, params object[] args)
        {
            FormatCache cache = null;
            return FormatWithCache(ref cache, format, provider, args);
        }

        public string Format(IList<object> args, string format) => Format(null, args, format);

        public string Format(IFormatProvider provider, IList<object> args, string format)
        {
            FormatCache cache = null;
            return FormatWithCache(ref cache, format, provider, args);
        }

        public string FormatWithCache(ref FormatCache cache, string format, IList<object> args) => FormatWithCache(ref cache, format, null, args);

        /// <summary>
        /// Formats with a cache: the parsed format is kept in it for the same format string, and the
        /// variables met while formatting are added to its VariableTriggers.
        /// </summary>
        public string FormatWithCache(ref FormatCache cache, string format, IFormatProvider formatProvider, IList<object> args)
        {
            format ??= string.Empty;
            Format parsed;
            if (cache != null && cache.Format != null && cache.Format.baseString == format)
            {
                parsed = cache.Format;
            }
            else
            {
                parsed = Parser.ParseFormat(format, GetNotEmptyFormatterExtensionNames());
                if (cache != null)
                {
                    cache.Format = parsed;
                }
            }

            var output = new StringOutput(format.Length);
            FormatInto(output, parsed, formatProvider, args, cache);
            return output.ToString();
        }

        public void FormatInto(IOutput output, string format, params object[] args)
        {
            var parsed = Parser.ParseFormat(format ?? string.Empty, GetNotEmptyFormatterExtensionNames());
            FormatInto(output, parsed, null, args, null);
        }

        private void FormatInto(IOutput output, Format format, IFormatProvider provider, IList<object> args, FormatCache cache)
        {
            args ??= Array.Empty<object>();
            object current = args.Count > 0 ? args[0] : null;
            var details = new FormatDetails(this, format, args, cache, provider, output);
            Format(new FormattingInfo(details, format, current));
        }

        /// <summary>Writes the literal texts and evaluates the placeholders of the info's format.</summary>
        public void Format(FormattingInfo formattingInfo)
        {
            var format = formattingInfo.Format;
            if (format == null)
            {
                return;
            }

            foreach (var item in format.Items.ToArray())
            {
                if (item is LiteralText literal)
                {
                    formattingInfo.Write(literal.ToString());
                    continue;
                }

                if (!(item is Placeholder placeholder))
                {
                    continue;
                }

                var child = formattingInfo.CreateChild(placeholder);
                try
                {
                    EvaluateSelectors(child);
                    EvaluateFormatters(child);
                }
                catch (Exception exception)
                {
                    HandleFormatError(child, placeholder, exception);
                }
            }
        }

        private void EvaluateSelectors(FormattingInfo formattingInfo)
        {
            var selectors = formattingInfo.Placeholder.Selectors;
            for (int i = 0; i < selectors.Count; i++)
            {
                var selector = selectors[i];
                formattingInfo.Selector = selector;
                formattingInfo.Result = null;

                bool handled = InvokeSourceExtensions(formattingInfo);

                // The first selector may name something of an enclosing format's value ("nested scopes").
                var parent = formattingInfo.Parent;
                while (!handled && i == 0 && parent != null)
                {
                    formattingInfo.CurrentValue = parent.CurrentValue;
                    formattingInfo.Result = null;
                    handled = InvokeSourceExtensions(formattingInfo);
                    parent = parent.Parent;
                }

                if (!handled)
                {
                    throw formattingInfo.FormattingException($"No source extension could handle the selector named \"{selector.RawText}\"", selector);
                }

                formattingInfo.CurrentValue = formattingInfo.Result;
            }
        }

        private bool InvokeSourceExtensions(FormattingInfo formattingInfo)
        {
            foreach (var source in _sources.ToArray())
            {
                if (source != null && source.TryEvaluateSelector(formattingInfo))
                {
                    return true;
                }
            }

            return false;
        }

        private void EvaluateFormatters(FormattingInfo formattingInfo)
        {
            var placeholder = formattingInfo.Placeholder;
            var name = placeholder.FormatterName ?? string.Empty;
            var comparer = Settings.GetCaseSensitivityComparer();

            IOutput aligned = null;
            if (formattingInfo.Alignment != 0)
            {
                aligned = new StringOutput();
                formattingInfo.Output = aligned;
            }

            bool handled = false;
            foreach (var formatter in _formatters.ToArray())
            {
                var names = formatter?.Names;
                if (names == null || !names.Any(n => comparer.Equals(n ?? string.Empty, name)))
                {
                    continue;
                }

                if (formatter.TryEvaluateFormat(formattingInfo))
                {
                    handled = true;
                    break;
                }
            }

            if (aligned != null)
            {
                formattingInfo.Output = null;
                var text = aligned.ToString();
                int width = Math.Abs(formattingInfo.Alignment);
                text = formattingInfo.Alignment > 0 ? text.PadLeft(width) : text.PadRight(width);
                formattingInfo.Write(text);
            }

            if (!handled)
            {
                var issue = name.Length == 0
                    ? "No suitable Formatter could be found"
                    : $"No formatter named \"{name}\" could format the value";
                throw formattingInfo.FormattingException(issue, (FormatItem)placeholder.Format ?? placeholder);
            }
        }

        private void HandleFormatError(FormattingInfo formattingInfo, Placeholder placeholder, Exception exception)
        {
            var formattingException = exception as FormattingException
                ?? new FormattingException(placeholder, exception, placeholder.startIndex);
            formattingInfo.FormatDetails.FormattingException = formattingException;
            formattingInfo.Output = null;

            switch (Settings.FormatErrorAction)
            {
                case ErrorAction.ThrowError:
                    if (exception is FormattingException)
                    {
                        throw exception;
                    }

                    throw formattingException;
                case ErrorAction.OutputErrorInResult:
                    formattingInfo.Write(formattingException.Issue ?? formattingException.Message);
                    break;
                case ErrorAction.MaintainTokens:
                    formattingInfo.Write(placeholder.RawText);
                    break;
            }
        }
    }

    /// <summary>Holds the default SmartFormatter, with every default extension registered.</summary>
    public static class Smart
    {
        private static SmartFormatter _default;

        public static SmartFormatter Default
        {
            get => _default ??= CreateDefaultSmartFormat();
            set => _default = value;
        }

        /// <summary>
        /// A formatter with the default sources (persistent variables, dictionary, reflection, argument
        /// index) and formatters (conditional, default).
        /// </summary>
        public static SmartFormatter CreateDefaultSmartFormat()
        {
            var formatter = new SmartFormatter();
            // Only these four sources and two formatters are registered here, so placeholders that
            // name other formatters, such as the plural or list formatters, find no match and
            // fail; the default formatter of the SmartFormat library registers more formatters
            // than this.
            formatter.AddExtensions(new PersistentVariablesSource(), new DictionarySource(), new ReflectionSource(), new DefaultSource());
            formatter.AddExtensions(new ConditionalFormatter(), new DefaultFormatter());
            return formatter;
        }

        public static string Format(string format, params object[] args) => Default.Format(format, args);

        public static string Format(IFormatProvider provider, string format, params object[] args) => Default.Format(provider, format, args);

        public static string Format(string format, object arg0) => Default.Format(format, arg0);

        public static string Format(string format, object arg0, object arg1) => Default.Format(format, arg0, arg1);

        public static string Format(string format, object arg0, object arg1, object arg2) => Default.Format(format, arg0, arg1, arg2);
    }
}
