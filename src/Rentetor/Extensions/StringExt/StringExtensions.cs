/*
 * Provides null-tolerant string helpers and rich-text formatting built on pooled StringBuilders,
 * lists and hash sets. Each rented builder is held by a using declaration and released at method
 * exit, after ToString has produced the result. The other helpers cover trimming, padding,
 * splitting, identifier casing and Roman numerals, plus a single-pass fuzzy matcher that scores
 * how well a pattern's letters appear in order in a string. The methods stand alone apart from
 * short chains, such as the Clamp and ToIdCase overloads and DebugColor calling Expand.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Rentetor.Tools;

namespace Rentetor.Extensions.StringExt
{
    public static class StringExtensions
    {
        /// <summary>
        /// Matches "color=#" and exactly the six characters after it, whatever they are; only
        /// Colorize uses it.
        /// </summary>
        private const string ColorRegex = "(color=#.{6})";

        /// <summary>
        /// Maps null to the empty string, so the SafeEquals overloads can call Equals without a
        /// null check.
        /// </summary>
        public static string Safe(this string original) => original ?? string.Empty;

        //Returns if a is equals to b 
        public static bool SafeEquals(this string a, string b) => StringExtensions.Safe(a).Equals(StringExtensions.Safe(b));

        //Returns if a is equals to b using the comparison selected
        public static bool SafeEquals(this string a, string b, StringComparison stringComparison) 
            => StringExtensions.Safe(a).Equals(StringExtensions.Safe(b), stringComparison);

        //Add newString to original
        public static string Append(this string original, string newString)
        {
            original += newString;
            return original;
        }
        //Add newString to original in a new Line
        public static string AppendLine(this string original, string newString = "")
        {
            // Only the exact empty string skips the separator. A null original is not equal to
            // string.Empty, so it takes the concatenation path, where null is treated as empty.
            if (original == string.Empty)
            {
                original = newString;
                return original;
            }

            original = original + Environment.NewLine + newString;
            return original;
        }

        /// <summary>
        /// Appends word count times. A count of 1 uses plain concatenation and rents no builder,
        /// and a count of zero or less leaves original unchanged; "x".AppendCount(3, "ab") gives
        /// "xababab".
        /// </summary>
        public static string AppendCount(this string original, int count, string word)
        {
            if(count == 1)
                return original + word;
            
            using var _ = PoolableStringBuilder.Pool(out var builder);
            builder.Append(original);
            for (int i = 0; i < count; i++)
                builder.Append(word);
            return builder.ToString();
        }
        
        //add a new line
        public static string NewLine(this string original)
        {
            original += System.Environment.NewLine;
            return original;
        }

        /// <summary>
        /// Drops every letter that is not uppercase and keeps everything else, including digits,
        /// spaces and punctuation; "Hello World 2" becomes "H W 2".
        /// </summary>
        public static string KeepUpperOnly(this string original)
        {
            using var _ = PoolableStringBuilder.Pool(out var builder);
            
            for (int i = 0; i < original.Length; i++) 
            {
                var characterBefore = original[i];
                if(char.IsLetter(characterBefore) && !char.IsUpper(characterBefore))
                    continue;
                
                builder.Append(characterBefore);
            } 
            return builder.ToString();
        }

        /// <summary>
        /// Turns the empty string into null and passes any other value through.
        /// </summary>
        public static string ToNullOrNotEmpty(this string original) => !string.IsNullOrEmpty(original) ? original : default;

        //Split a string in multiple string when it find any of the separator char present in parameter 
        public static PoolableList<string> PoolSplit(this string original, out List<string> split, params char[] separators)
        {
            // The caller owns the returned pool handle and must dispose it, and split is only
            // valid until then. The list is rented before the guard, so null or empty input or
            // separators still give a usable empty list.
            var pool = PoolableList<string>.Pool(out split);
            
            if (ArrayExtensions.IsNullOrEmpty(separators) || original.IsNullOrEmpty())
                return pool;
                
            int sectionStart = 0;
            int originalLength = original.Length;

            // Each separator closes the current section. Zero-length sections, at the start or
            // between adjacent separators, are skipped, so ",a,,b" split on ',' gives ["a", "b"].
            for (int i = 0; i < originalLength; i++)
            {
                if (!separators.Contains(original[i]))
                    continue;
                
                int length = i - sectionStart;
                if (length > 0)
                    split.Add(original.Substring(sectionStart, length));
                
                sectionStart = i + 1;
            }

            // Add remaining part after last separator, if any
            int remainingLength = originalLength - sectionStart;
            if (remainingLength > 0)
                split.Add(original.Substring(sectionStart, remainingLength));

            return pool;
        }

        public static bool IsNullOrEmpty(this string original) => string.IsNullOrEmpty(original);

        public static string SafeGetNotNull(this string original) => original.IsNullOrEmpty() ? "" : original;

        public static string Colorize(this string message, Color color)
        {
            // ToHtmlStringRGB yields six hex digits with no '#' and no alpha. Each match is
            // therefore replaced at the same width, and any characters after the sixth stay in
            // place: "color=#FF0000AA" recoloured green becomes "color=#00FF00AA".
            string color32 = ColorUtility.ToHtmlStringRGB(color);
            return Regex.Replace(message, ColorRegex, $"color=#{color32}");
        }
        
        /// <summary>
        /// A StringBuilder value is appended as its contents. Any other value, strings included, is
        /// written through GetName.
        /// </summary>
        public static StringBuilder AppendValue<T>(this StringBuilder sb, T value)
        {
            if (value is StringBuilder stringBuilder)
                return sb.Append(stringBuilder);
            return sb.Append(value.GetName());
        }
        
        /// <summary>
        /// Wraps obj in an opening tag and a closing tag named var, with obj written between them
        /// through AppendValue, as in "&lt;b&gt;…&lt;/b&gt;".
        /// </summary>
        public static object Expand<T>(this T obj, string var)
        {
            using var _ = PoolableStringBuilder.Pool(out var builder);
            builder.Append('<').Append(var).Append('>');
            builder.AppendValue(obj).Append("</").Append(var).Append('>');
            return builder.ToString();
        }
        
        /// <summary>
        /// Works like the single-argument form, but the opening tag carries "=value", so
        /// Expand(obj, "size", 20) opens with "&lt;size=20&gt;".
        /// </summary>
        public static string Expand<T, U>(this T obj, string var, U value)
        {
            using var _ = PoolableStringBuilder.Pool(out var builder);
            builder.Append('<').Append(var).Append('=').Append(value).Append('>');
            builder.AppendValue(obj).Append("</").Append(var).Append('>');
            return builder.ToString();
        }
        
        public static string DebugColor<T>(this T obj, Color color)
        {
            return Expand(obj, "color", color.ToHexWithHashTag());
        }
        
        public static string RemoveWhiteSpace(this string message)
        {
            // Removes only the ASCII space. Tabs and newlines are kept, whereas ReplaceWhiteSpaces
            // removes them.
            return message.Replace(" ", string.Empty);
        }
        
        public static string Ellipsis(this string message, int maxChar)
        {
            // A string no longer than maxChar comes back unchanged. A longer one is cut to maxChar
            // - 1 characters plus '…', so the result is exactly maxChar long; "abcdef" with 4
            // gives "abc…".
            if(string.IsNullOrEmpty(message) || message.Length <= maxChar)
                return message;
            
            message = message.Remove(maxChar - 1);
            message += '…';

            return message;
        }
        
        public static string Clamp(this string message, int newLength, char trim = '…', char complete = ' ')
            => message.Clamp(newLength, newLength, trim, complete);
        
        /// <summary>
        /// min is both the length after cutting and the padding target, and max is the length above
        /// which cutting starts. With min 3 and max 5, "abcdef" becomes "ab…", "a" becomes "a  ",
        /// and "abcd" stays unchanged because Repeat returns nothing for a negative pad. The
        /// single-length overload passes the same value twice, so Clamp("ab", 4) gives "ab  ".
        /// </summary>
        public static string Clamp(this string message, int min, int max, char trim = '…', char complete = ' ')
        {
            var messageLength = message?.Length ?? 0;
            if (messageLength > max)
                return message.Remove(min - 1) + trim;
            
            var completeLength = min - messageLength;
            return message + complete.Repeat(completeLength);
        }
        
        /// <summary>
        /// Lengths of zero or less return the empty string, which lets Clamp pad by a negative
        /// amount to no effect.
        /// </summary>
        public static string Repeat(this char value, int length)
        {
            if (length <= 0)
                return string.Empty;
            
            using var _ = PoolableStringBuilder.Pool(out var builder);
            for (int i = 0; i < length; i++)
                builder.Append(value);
            
            return builder.ToString();
        }
        
        public static bool CompareIgnoreCase(this string value, string toCompare)
        {
            // Ordinal and case-insensitive. Two nulls compare equal, but null and the empty string
            // do not.
            return string.Compare(value, toCompare, StringComparison.OrdinalIgnoreCase) == 0;
        }
        
        public static bool ContainsIgnoreCase(this string value, string subText)
        {
            return value.Contains(subText, StringComparison.OrdinalIgnoreCase);
        }
        
        /// <summary>
        /// Removes subText once, and only when value starts with it under the chosen comparison,
        /// which is culture-sensitive by default; otherwise value comes back unchanged.
        /// "prefix_name".TrimStart("prefix_") gives "name".
        /// </summary>
        public static string TrimStart(this string value, string subText, StringComparison comparison = StringComparison.CurrentCulture)
        {
            if(value.IsNullOrEmpty() 
               || subText.IsNullOrEmpty()
               || !value.StartsWith(subText, comparison))
                return value;
            
            return value.RemoveStart(subText.Length);
        }
        
        /// <summary>
        /// Mirrors TrimStart at the end of the string, so "name.txt".TrimEnd(".txt") gives "name".
        /// </summary>
        public static string TrimEnd(this string value, string subText, StringComparison comparison = StringComparison.CurrentCulture)
        {
            if(value.IsNullOrEmpty() 
               || subText.IsNullOrEmpty()
               || !value.EndsWith(subText, comparison))
                return value;
            
            return value.RemoveEnd(subText.Length);
        }
        
        /// <summary>
        /// Null or empty input is returned as is, and removing as many characters as the string
        /// holds, or more, gives the empty string. "hello".RemoveEnd(2) gives "hel", and
        /// RemoveEnd(9) gives "".
        /// </summary>
        public static string RemoveEnd(this string value, int length)
        {
            int valueLength = value?.Length ?? 0;
            if(valueLength == 0)
                return value;
            
            int checkedLength = valueLength - length;
            if (checkedLength <= 0)
                return string.Empty;
            
            return value.Remove(checkedLength);
        }
        
        /// <summary>
        /// Uses the same guards as RemoveEnd but cuts from the front, so "hello".RemoveStart(2)
        /// gives "llo".
        /// </summary>
        public static string RemoveStart(this string value, int length)
        {
            int valueLength = value?.Length ?? 0;
            if(valueLength == 0)
                return value;
            
            if (valueLength - length <= 0)
                return string.Empty;
            
            return value.Remove(0, length);
        }
        
        public static string Replace(this Match match, string input, string replace) {
            // Build the result
            int index = match.Index,
                indexEnd = index + match.Length;
            // Result expands substitutions such as $1 in replace against this match's groups.
            string matchResult = match.Result(replace);

            // Early exit if the string is too short
            if (input == null || input.Length < indexEnd)
            {
                // If input cannot hold the match span, only the expanded replacement comes back,
                // without the surrounding text.
                return matchResult;
            }

            // For example, a match of "world" at index 6 in "hello world!" with replace "there"
            // gives "hello " + "there" + "!".
            string beforeMatch = input.Substring(0, index),
                afterMatch = input.Substring(indexEnd, input.Length - indexEnd);

            return beforeMatch + matchResult + afterMatch;
        }

        // Remove any item in the string
        public static string RemoveRange(this string input, IEnumerable<char> remove)
        {
            if (input.IsNullOrEmpty())
                return input;
            
            if(remove.IsNullOrEmpty())
                return input;

            // The characters to remove go into a pooled hash set, so each input character is
            // looked up in constant time.
            using var _ = remove.PoolHash(out var hashSet);

            using var __ = PoolableStringBuilder.Pool(out var builder);

            for (int i = 0; i < input.Length; i++)
            {
                char c = input[i];
                if (!hashSet.Contains(c))
                {
                    builder.Append(c);
                }
            }

            return builder.ToString();
        }
        
        /// <summary>
        /// By default, space and underscore separate words, and the empty break set means the whole
        /// input is processed.
        /// </summary>
        private static readonly char[] DefaultIdSpaceChar = { ' ', '_' };
        private static readonly char[] DefaultIdBreakChar = { };
        public static string ToIdCase(this string input, bool keepUpper = true)
        {
 			return input.ToIdCase(keepUpper, DefaultIdSpaceChar);
        }
        
        public static string ToIdCase(this string input, bool keepUpper, char[] spaceChar)
        {
 			return input.ToIdCase(keepUpper, spaceChar, DefaultIdBreakChar);
        }
        
        /// <summary>
        /// Builds a PascalCase identifier. Separator characters are dropped and start a new word,
        /// the first letter of each word is uppercased, and the first break character ends the
        /// output. With keepUpper false, an uppercase letter that follows another uppercase letter
        /// in the same word is lowercased, so "HTTP_server" gives "HttpServer"; with keepUpper true
        /// it gives "HTTPServer".
        /// </summary>
        public static string ToIdCase(this string input, bool keepUpper, char[] spaceChar, char[] breakChar)
        {
            if (input.IsNullOrEmpty())
                return string.Empty;

            spaceChar ??= Array.Empty<char>();
            breakChar ??= Array.Empty<char>();
            
            using var _ = PoolableStringBuilder.Pool(out var builder);

            bool nextIsCapital = true;
            bool lastWasCapital = false;

            for (int i = 0; i < input.Length; i++)
            {
                char c = input[i];

                // Stop at break character
                if (breakChar.Contains(c))
                    break;

                // Treat spaceChar as break but don't append
                if (spaceChar.Contains(c))
                {
                    nextIsCapital = true;
                    lastWasCapital = false;
                    continue;
                }

                bool isUpper = char.IsUpper(c);

                if (isUpper)
                {
                    // isUpper comes from the original character, so a lowered letter still counts
                    // as a capital for the next one; this lowers a whole run such as "TTP" rather
                    // than every other letter.
                    if (!keepUpper && lastWasCapital && !nextIsCapital)
                        c = char.ToLower(c);
                }
                else
                {
                    // Caseless characters pass through unchanged but still end the word start, so
                    // "_2d" gives "2d".
                    if (nextIsCapital)
                        c = char.ToUpper(c);
                }

                builder.Append(c);

                nextIsCapital = false;
                lastWasCapital = isUpper;
            }

            return builder.ToString();
        }
        
        public static string ReplaceWhiteSpaces(this string str, string replacement = "")
        {
            // Replaces every run of whitespace, including tabs and newlines, with one replacement,
            // which by default deletes it; "a \t b" with "_" gives "a_b".
            return s_WhitespaceRegex.Replace(str, replacement);
        }
        
        private static readonly Regex s_WhitespaceRegex = new Regex(@"\s+");
        
        /// <summary>
        /// Listed from largest to smallest, subtractive pairs included, because TryConvertToRoman
        /// walks the entries in insertion order; the dictionary is created lazily on first use.
        /// </summary>
        private static Dictionary<int, string> ToRomanMap 
            => _toRomanMap ??= new Dictionary<int, string>
            {
                { 1000, "m" },
                { 900, "cm" },
                { 500, "d" },
                { 400, "cd" },
                { 100, "c" },
                { 90, "xc" },
                { 50, "l" },
                { 40, "xl" },
                { 10, "x" },
                { 9, "ix" },
                { 5, "v" },
                { 4, "iv" },
                { 1, "i" },
            };
        
        private static Dictionary<int, string> _toRomanMap = null;
        
        public static bool TryConvertToRoman(this int self, out string output)
        {
            // Zero and negative numbers have no Roman form, so they report false with an empty
            // output.
            if (self < 1)
            {
                output = string.Empty;
                return false;
            }
            
            using var _ = PoolableStringBuilder.Pool(out var builder);
            
            // Greedy: each value is subtracted as often as it fits before moving to the next
            // smaller one. 1994 yields "m" (994 left), "cm" (94), "xc" (4) and "iv", giving
            // lowercase "mcmxciv". No upper bound applies, so 4000 gives "mmmm".
            foreach (var (value, symbol) in ToRomanMap)
            {
                while (self >= value)
                {
                    self -= value;
                    builder.Append(symbol);
                }
            }

            output = builder.ToString();
            return true;
        }
        
        //the whole string should be successfully matched for match to return true. Order is taken into account
        public static bool FuzzyMatch(this string stringToSearch, string pattern, out int outScore) 
        {
            // Score consts
            const int adjacencyBonus = 5; // Bonus for adjacent matches
            const int separatorBonus = 10; // Bonus if match occurs after a separator
            const int camelBonus = 10; // Bonus if match is uppercase and prev is lower
            const int leadingLetterPenalty = -3; // Penalty applied for every letter in stringToSearch before the first match
            const int maxLeadingLetterPenalty = -9; // Maximum penalty for leading letters
            const int unmatchedLetterPenalty = -1; // Penalty for every letter that doesn't matter

            // Loop variables
            int score = 0;
            // Walks stringToSearch once, with patternIndex marking the next pattern letter to
            // find, compared case-insensitively. A matched letter is not scored at once: it
            // becomes the pending best letter, and a later occurrence of the same letter with a
            // bonus at least as large replaces it, the displaced one being charged as unmatched.
            int patternIndex = 0;
            int patternLength = pattern.Length;
            int stringIndex = 0;
            int stringLength = stringToSearch.Length;
            bool prevMatched = false;
            bool prevLower = false;
            bool prevSeparator = true; // true so if first letter match gets separator bonus

            // Use "best" matched letter if multiple string letters match the pattern
            char bestLetter = '\0';
            char bestLower = '\0';
            int bestLetterScore = 0;

            // Loop over strings
            for (; stringIndex != stringLength; stringIndex++)
            {
                char? patternChar = patternIndex < patternLength ? pattern[patternIndex] : (char?)null;
                char patternLower = patternChar != null ? char.ToLower((char)patternChar) : '\0';
                char strChar = stringToSearch[stringIndex];

                char strLower = char.ToLower(strChar);
                char strUpper = char.ToUpper(strChar);

                // nextMatch means this character is the next pattern letter. rematch means it
                // repeats the pending best letter and may take its place without moving the
                // pattern forward.
                bool nextMatch = patternChar != null && patternLower == strLower;
                bool rematch = bestLetter > 0 && strLower == bestLower;
                bool advanced = nextMatch && bestLetter > 0;
                bool patternRepeat = bestLetter > 0 && patternChar != null && bestLower == patternLower;
                // The pending score is committed when the pattern moves to a new letter, or when
                // the next pattern letter equals the pending one; this keeps a doubled letter such
                // as "ll" from merging into one match.
                if (advanced || patternRepeat)
                {
                    score += bestLetterScore;
                    bestLetter = '\0';
                    bestLower = '\0';
                    bestLetterScore = 0;
                }

                if (nextMatch || rematch)
                {
                    int newScore = 0;

                    // Apply penalty for each letter before the first pattern match
                    // Note: std::max because penalties are negative values. So max is smallest penalty.
                    if (patternIndex == 0)
                    {
                        // Characters before the first match cost 3 each, capped at -9, so a first
                        // match at index 2 costs -6 and one at index 5 costs -9.
                        int penalty = Math.Max(stringIndex * leadingLetterPenalty, maxLeadingLetterPenalty);
                        score += penalty;
                    }

                    // Apply bonus for consecutive bonuses
                    if (prevMatched)
                        newScore += adjacencyBonus;

                    // Apply bonus for matches after a separator
                    if (prevSeparator)
                        newScore += separatorBonus;

                    // Apply bonus across camel case boundaries. Includes "clever" isLetter check.
                    if (prevLower && strChar == strUpper && strLower != strUpper)
                        newScore += camelBonus;

                    // Update patter index IFF the next pattern letter was matched
                    if (nextMatch)
                        ++patternIndex;

                    // Update best letter in stringToSearch which may be for a "next" letter or a "rematch"
                    if (newScore >= bestLetterScore)
                    {
                        // Apply penalty for now skipped letter
                        if (bestLetter > 0)
                            score += unmatchedLetterPenalty;

                        // A later candidate with an equal bonus also replaces the pending one, so
                        // ties favour the later occurrence.
                        bestLetter = strChar;
                        bestLower = char.ToLower(bestLetter);
                        bestLetterScore = newScore;
                    }

                    prevMatched = true;
                }
                else
                {
                    // Apply penalty for unmatched characters
                    score += unmatchedLetterPenalty;
                    prevMatched = false;
                }

                // Include "clever" isLetter check.
                prevLower = strChar == strLower && strLower != strUpper;
                // Only underscore and space count as separators for the next character's bonus.
                prevSeparator = strChar == '_' || strChar == ' ';
            }

            // Apply score for last match
            if (bestLetter > 0)
                score += bestLetterScore;
            outScore = score;

            // Returns true only when every pattern letter was consumed in order. An empty pattern
            // returns true with a score of minus the string length. "ab" against "ab" scores 15:
            // 'a' earns the separator bonus of 10, 'b' earns the adjacency bonus of 5, and no
            // letter goes unmatched.
            return patternIndex == patternLength;
        }
        
    }
}
