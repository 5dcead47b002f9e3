using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Rentetor.Tools
{
    public static class StackTraceUtility
    {
        /// <summary>
        /// Keeps only frames whose text ends in a backslash- or slash-separated path to a .cs file
        /// with a line number; frames without file information do not match.
        /// </summary>
        private static string _regexPattern = @"[\w+\.]*\.(?<class>\w+)\.(?<method>\w+).*[\\/](?<file>\w*.cs:\d*)";
        private static Regex _regex = null;
        private static Regex Regex => _regex ?? (_regex = new Regex(_regexPattern));

        public static List<string> GetStackTraceStringList()
        {
            // Splitting on both CR and LF leaves empty strings between them, and the regex check
            // skips those.
            string[] linesRaw = Environment.StackTrace.Split('\r', '\n');
            List<string> stackTraceLines = new List<string>(linesRaw.Length);

            foreach (string stackTraceLine in linesRaw)
            {
                Match currentMatch = Regex.Match(stackTraceLine);

                if (!currentMatch.Success)
                    continue;

                string line = $"{currentMatch.Groups["class"]}.{currentMatch.Groups["method"]} at {currentMatch.Groups["file"]}";

                if (!line.IsNullOrWhitespace())
                    stackTraceLines.Add(line);
            }

            // Removing the first two matched frames drops this method's frames from the returned
            // list; if only one matched, only that one is removed.
            if (stackTraceLines.Count > 0)
                stackTraceLines.RemoveAt(0);
            if (stackTraceLines.Count > 0)
                stackTraceLines.RemoveAt(0);

            return stackTraceLines;
        }
    }
}
