/*
 * Writes Unity colors as hex digits into a StringBuilder and wraps content in rich-text tags. A
 * Color is rounded to bytes and passed to the Color32 overload. SRichTextTagScope writes its
 * opening tag when it is built and the closing tag on Dispose, so a using block wraps whatever is
 * appended inside it.
 */
using System.Text;
using UnityEngine;
using Rentetor.Tools;

namespace Rentetor.Extensions.StringExt
{
    public static class StringBuilderExtensions
    {
        public static StringBuilder AppendColorTag(this StringBuilder builder, Color color)
        {
            return AppendColor(builder.Append('#'), color);
        }
        
        public static StringBuilder AppendColor(this StringBuilder builder, Color color)
        {
            // Each channel is scaled to 0–255, rounded and clamped before the byte cast, so
            // out-of-range floats cannot wrap; r = 1.2 gives 255 and r = 0.5 gives 128.
            var toColor32 = new Color32(
                (byte)Mathf.Clamp(Mathf.RoundToInt(color.r * 255f), 0, 255),
                (byte)Mathf.Clamp(Mathf.RoundToInt(color.g * 255f), 0, 255),
                (byte)Mathf.Clamp(Mathf.RoundToInt(color.b * 255f), 0, 255),
                (byte)Mathf.Clamp(Mathf.RoundToInt(color.a * 255f), 0, 255)
            );
            return AppendColor(builder, toColor32);
        }

        public static StringBuilder AppendColor(this StringBuilder builder, Color32 color)
        {
            // Opaque red prints FF0000, and the same red with alpha 128 prints FF000080.
            const string stringFormatHex = "X2";
            
            // Always write full RGB.
            builder.Append(color.r.ToString(stringFormatHex))
                .Append(color.g.ToString(stringFormatHex))
                .Append(color.b.ToString(stringFormatHex));

            // Then write alpha only if needed.
            if (color.a < 255)
                builder.Append(color.a.ToString(stringFormatHex));
            
            return builder;
        }
        
        public static SRichTextTagScope AppendColorScope(this StringBuilder builder, Color color)
        {
            // The hex value becomes a string before this pooled builder is released at method
            // exit, so the scope keeps no reference to it.
            using var _ = PoolableStringBuilder.Pool(out var colorValue);
            return AppendRichTextScope(builder, "color", colorValue.AppendColorTag(color).ToString());
        }

        public static SRichTextTagScope AppendRichTextScope(this StringBuilder builder, string tag, string value = null)
        {
            return new SRichTextTagScope(builder, tag, value);
        }
        
        public readonly struct SRichTextTagScope : System.IDisposable
        {
            private readonly StringBuilder _sb;
            private readonly string _tag;

            public SRichTextTagScope(StringBuilder stringBuilder, string tag, string value = null)
            {
                _sb = stringBuilder;
                _tag = tag;
                // A null builder or an empty tag makes the scope write nothing, here or in
                // Dispose; a null value gives <tag>, and any other value gives <tag=value>.
                if (_sb == null || _tag.IsNullOrEmpty())
                    return;
                
                _sb.Append('<').Append(_tag);
                if (value != null)
                    _sb.Append('=').Append(value);
                _sb.Append('>');
            }

            public void Dispose()
            {
                if (_sb == null || _tag.IsNullOrEmpty())
                    return;
                
                _sb.Append("</").Append(_tag).Append('>');
            }
        }
    }
}
