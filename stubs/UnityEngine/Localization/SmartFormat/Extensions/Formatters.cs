// Stand-in for the default formatters of UnityEngine.Localization.SmartFormat.Extensions (Unity's
// Localization package, its SmartFormat fork): DefaultFormatter (ToString with the .NET format string, or
// the nested format) and ConditionalFormatter ("choice|choice" picked by the value, or by "<op><number>?"
// conditions).
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Localization.SmartFormat.Core.Extensions;
using UnityEngine.Localization.SmartFormat.Core.Parsing;

namespace UnityEngine.Localization.SmartFormat.Extensions
{
    /// <summary>
    /// Writes the value: a nested format with placeholders is evaluated with it; otherwise the value is
    /// written through the provider's ICustomFormatter, IFormattable.ToString(format, provider) or ToString.
    /// </summary>
    [Serializable]
    public class DefaultFormatter : FormatterBase
    {
        public override string[] DefaultNames => new[] { "default", "d", string.Empty };

        public override bool TryEvaluateFormat(IFormattingInfo formattingInfo)
        {
            var format = formattingInfo.Format;
            var current = formattingInfo.CurrentValue;

            if (format != null && format.HasNested)
            {
                formattingInfo.Write(format, current);
                return true;
            }

            var formatText = format?.GetLiteralText();
            if (string.IsNullOrEmpty(formatText))
            {
                formatText = null;
            }

            var provider = formattingInfo.FormatDetails.Provider;
            string text;
            if (provider?.GetFormat(typeof(ICustomFormatter)) is ICustomFormatter custom)
            {
                text = custom.Format(formatText, current, provider);
            }
            else if (current is IFormattable formattable)
            {
                text = formattable.ToString(formatText, provider);
            }
            else
            {
                text = current?.ToString();
            }

            formattingInfo.Write(text ?? string.Empty);
            return true;
        }
    }

    /// <summary>
    /// Picks one of the '|'-separated choices of the format and writes it with the value. Without a
    /// formatter name it applies only when the format has a '|'.
    /// </summary>
    [Serializable]
    public class ConditionalFormatter : FormatterBase
    {
        private static readonly string[] _operators = { ">=", "<=", "!=", ">", "<", "=" };

        public override string[] DefaultNames => new[] { "conditional", "cond", string.Empty };

        public override bool TryEvaluateFormat(IFormattingInfo formattingInfo)
        {
            var format = formattingInfo.Format;
            if (format == null)
            {
                return false;
            }

            // In this stub the conditions are tried before the '|' count is checked, so a lone
            // "&gt;10?big" still writes "big". The Unity formatter first drops one leading ':' and
            // returns false for a format with no '|' outside nested braces.
            var choices = format.Split('|');
            var current = formattingInfo.CurrentValue;

            if (TryPickByConditions(choices, current, out var chosen))
            {
                if (chosen != null)
                {
                    formattingInfo.Write(chosen, current);
                }

                return true;
            }

            if (choices.Count < 2)
            {
                return false;
            }

            int index = PickByValue(current, choices.Count);
            formattingInfo.Write(choices[index], current);
            return true;
        }

        private static int PickByValue(object current, int count)
        {
            int last = count - 1;
            switch (current)
            {
                case null:
                    return last;
                case bool flag:
                    return flag ? 0 : 1;
                case string text:
                    return string.IsNullOrEmpty(text) ? 1 : 0;
                case DateTime date:
                    return PickBySign(date.ToUniversalTime().CompareTo(DateTime.UtcNow), count);
                case DateTimeOffset date:
                    return PickBySign(date.UtcDateTime.CompareTo(DateTime.UtcNow), count);
                case TimeSpan span:
                    return PickBySign(span.CompareTo(TimeSpan.Zero), count);
            }

            if (TryGetNumber(current, out var number))
            {
                switch (count)
                {
                    case 2:
                        return number == 1 ? 0 : 1;
                    case 3:
                        return number == 0 ? 0 : number == 1 ? 1 : 2;
                    case 4:
                        return number < 0 ? 0 : number == 0 ? 1 : number == 1 ? 2 : 3;
                    default:
                        var floor = Math.Floor(number);
                        return floor < 0 || floor >= last ? last : (int)floor;
                }
            }

            return 0;
        }

        // Two choices: before/negative | after/positive; three: before | equal | after.
        private static int PickBySign(int sign, int count)
        {
            if (count == 2)
            {
                return sign < 0 ? 0 : 1;
            }

            return sign < 0 ? 0 : sign == 0 ? 1 : 2;
        }

        private static bool TryGetNumber(object value, out decimal number)
        {
            switch (value)
            {
                case byte _:
                case sbyte _:
                case short _:
                case ushort _:
                case int _:
                case uint _:
                case long _:
                case ulong _:
                case float _:
                case double _:
                case decimal _:
                    try
                    {
                        number = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
                        return true;
                    }
                    catch (OverflowException)
                    {
                        break;
                    }
            }

            number = 0;
            return false;
        }

        /// <summary>
        /// "&gt;10?text|=10?text|default": the first choice whose conditions hold, else the last choice
        /// when it has no condition (null when there is none). False when the first choice has no condition.
        /// </summary>
        private static bool TryPickByConditions(IList<Format> choices, object current, out Format chosen)
        {
            chosen = null;
            if (!TryParseConditions(choices[0].RawText, out _, out _))
            {
                return false;
            }

            TryGetNumber(current, out var number);
            for (int i = 0; i < choices.Count; i++)
            {
                var choice = choices[i];
                if (!TryParseConditions(choice.RawText, out var holds, out var textStart, number))
                {
                    if (i == choices.Count - 1)
                    {
                        chosen = choice;
                    }

                    continue;
                }

                if (holds)
                {
                    chosen = choice.Substring(choice.startIndex + textStart);
                    return true;
                }
            }

            return true;
        }

        // Reads "(&|/)?(op)(number)" groups up to '?'; conditions combine left to right.
        private static bool TryParseConditions(string text, out bool holds, out int textStart, decimal value = 0)
        {
            holds = false;
            textStart = 0;
            int i = 0;
            bool first = true;

            while (i < text.Length)
            {
                if (!first && text[i] == '?')
                {
                    textStart = i + 1;
                    return true;
                }

                char combiner = '&';
                if (!first)
                {
                    if (text[i] != '&' && text[i] != '/')
                    {
                        return false;
                    }

                    combiner = text[i++];
                }

                string op = null;
                foreach (var candidate in _operators)
                {
                    if (string.CompareOrdinal(text, i, candidate, 0, candidate.Length) == 0)
                    {
                        op = candidate;
                        break;
                    }
                }

                if (op == null)
                {
                    return false;
                }

                i += op.Length;
                int numberStart = i;
                while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.' || text[i] == '-'))
                {
                    i++;
                }

                if (!decimal.TryParse(text.Substring(numberStart, i - numberStart), NumberStyles.Number, CultureInfo.InvariantCulture, out var operand))
                {
                    return false;
                }

                bool result = Compare(value, op, operand);
                holds = first ? result : combiner == '&' ? holds && result : holds || result;
                first = false;
            }

            return false;
        }

        private static bool Compare(decimal value, string op, decimal operand)
        {
            switch (op)
            {
                case ">=": return value >= operand;
                case "<=": return value <= operand;
                case "!=": return value != operand;
                case ">": return value > operand;
                case "<": return value < operand;
                default: return value == operand;
            }
        }
    }
}
