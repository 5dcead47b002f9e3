// Stand-in for UnityEngine.Localization.SmartFormat.Core.Output (Unity's Localization package, its
// SmartFormat fork): where the formatter writes its result.
using System.Text;
using UnityEngine.Localization.SmartFormat.Core.Extensions;

namespace UnityEngine.Localization.SmartFormat.Core.Output
{
    /// <summary>
    /// An IOutput receives formatted text; StringOutput appends each piece, or a range of it, to
    /// one StringBuilder, read back through ToString.
    /// </summary>
    public interface IOutput
    {
        void Write(string text, IFormattingInfo formattingInfo);

        void Write(string text, int startIndex, int length, IFormattingInfo formattingInfo);
    }

    /// <summary>Collects the output in a StringBuilder.</summary>
    public class StringOutput : IOutput
    {
        private readonly StringBuilder _output;

        public StringOutput()
        {
            _output = new StringBuilder();
        }

        public StringOutput(int capacity)
        {
            _output = new StringBuilder(capacity);
        }

        public StringOutput(StringBuilder stringBuilder)
        {
            _output = stringBuilder;
        }

        public void Write(string text, IFormattingInfo formattingInfo)
        {
            _output.Append(text);
        }

        public void Write(string text, int startIndex, int length, IFormattingInfo formattingInfo)
        {
            _output.Append(text, startIndex, length);
        }

        public void Clear() => _output.Clear();

        public override string ToString() => _output.ToString();
    }
}
