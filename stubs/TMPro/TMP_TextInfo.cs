// Stand-in for TMPro.TMP_TextInfo, TMP_CharacterInfo, TMP_LineInfo and TMP_LinkInfo (TextMeshPro):
// what a text's last mesh update found (characters with their boxes, lines, links, counts).
using UnityEngine;

namespace TMPro
{
    public class TMP_TextInfo
    {
        public TMP_Text textComponent;

        public int characterCount;
        public int spriteCount;
        public int spaceCount;
        public int wordCount;
        public int linkCount;
        public int lineCount;
        public int pageCount;
        public int materialCount;

        public TMP_CharacterInfo[] characterInfo;
        public TMP_LinkInfo[] linkInfo;
        public TMP_LineInfo[] lineInfo;

        public TMP_TextInfo()
        {
            characterInfo = new TMP_CharacterInfo[8];
            linkInfo = new TMP_LinkInfo[0];
            lineInfo = new TMP_LineInfo[2];
        }

        public TMP_TextInfo(TMP_Text textComponent) : this()
        {
            this.textComponent = textComponent;
        }

        /// <summary>
        /// Zeroes the counts; the arrays keep their size.
        /// </summary>
        public void Clear()
        {
            characterCount = 0;
            spriteCount = 0;
            spaceCount = 0;
            wordCount = 0;
            linkCount = 0;
            lineCount = 0;
            pageCount = 0;
            materialCount = 0;
        }

        /// <summary>
        /// Grows an info array to hold at least <paramref name="size"/> entries (the next power of
        /// two, as TextMeshPro does, so arrays are usually longer than their count).
        /// </summary>
        public static void Resize<T>(ref T[] array, int size)
        {
            int capacity = size > 1024 ? size + 256 : Mathf.NextPowerOfTwo(size);
            System.Array.Resize(ref array, capacity);
        }
    }

    public struct TMP_CharacterInfo
    {
        public char character;
        /// <summary>Index of the character in the source text.</summary>
        public int index;
        public int stringLength;
        public TMP_TextElementType elementType;
        public TMP_FontAsset fontAsset;
        public TMP_SpriteAsset spriteAsset;
        public int spriteIndex;
        public Material material;
        public int materialReferenceIndex;
        public float pointSize;
        public int lineNumber;
        public int pageNumber;
        public float origin;
        public float xAdvance;
        public float ascender;
        public float baseLine;
        public float descender;
        public float scale;
        public Vector3 topLeft;
        public Vector3 bottomLeft;
        public Vector3 topRight;
        public Vector3 bottomRight;
        public Color32 color;
        public FontStyles style;
        public bool isVisible;
    }

    public struct TMP_LineInfo
    {
        public int characterCount;
        public int visibleCharacterCount;
        public int spaceCount;
        public int firstCharacterIndex;
        public int firstVisibleCharacterIndex;
        public int lastCharacterIndex;
        public int lastVisibleCharacterIndex;
        /// <summary>Extent of the line's characters, first origin to last advance.</summary>
        public float length;
        public float lineHeight;
        public float ascender;
        public float baseline;
        public float descender;
        public float maxAdvance;
        /// <summary>Width the line could use (the rect's width less the margins).</summary>
        public float width;
        public float marginLeft;
        public float marginRight;
        public TextAlignmentOptions alignment;
    }

    public struct TMP_LinkInfo
    {
        public TMP_Text textComponent;
        public int hashCode;
        /// <summary>Index in the source text of the link id's first character.</summary>
        public int linkIdFirstCharacterIndex;
        public int linkIdLength;
        /// <summary>Index in characterInfo of the link text's first character.</summary>
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;

        internal string linkID;

        public string GetLinkID()
        {
            return linkID ?? string.Empty;
        }

        /// <summary>
        /// The link's characters as parsed (tags removed), read from the text's character infos.
        /// </summary>
        public string GetLinkText()
        {
            if (textComponent == null || textComponent.textInfo == null)
            {
                return string.Empty;
            }
            TMP_TextInfo info = textComponent.textInfo;
            System.Text.StringBuilder builder = new System.Text.StringBuilder(linkTextLength);
            for (int i = linkTextfirstCharacterIndex; i < linkTextfirstCharacterIndex + linkTextLength && i < info.characterCount; i++)
            {
                builder.Append(info.characterInfo[i].character);
            }
            return builder.ToString();
        }
    }
}
