using System;
using UnityEngine;
using UnityEngine.Localization.SmartFormat.Core.Extensions;

namespace Rentetor.Tools.Localization
{
    [Serializable]
    public class RemoveStringFormatter : FormatterBase
    {
        [SerializeField] private char m_SplitChar = '|';
        
        public char SplitChar
        {
            get => m_SplitChar;
            set => m_SplitChar = value;
        }

        public RemoveStringFormatter()
        {
            Names = DefaultNames;
        }

        public override string[] DefaultNames => new [] { "remove", "rmstr", "rm" };

        public override bool TryEvaluateFormat(IFormattingInfo formattingInfo)
        {
            var foundToken = formattingInfo.FormatterOptions;
            if (foundToken.IsNullOrEmpty()) return false;
            
            var str = formattingInfo.CurrentValue?.ToString();
            if (str.IsNullOrEmpty()) return false;
            
            // Each token is removed in order, so a later token can match text left joined by an
            // earlier removal. An empty token between two split chars, as in "a||b", is skipped.
            var tokensToRemove = foundToken.Split(SplitChar);
            foreach (var token in tokensToRemove)
            {
                if (token.Length == 0) continue;
                // Every occurrence of the token is removed, not only the first.
                str = str.Replace(token, string.Empty);
            }
            
            formattingInfo.Write(str);
            return true;
        }
    }
}
