// Stand-in for TMPro.TMP_Style and TMPro.TMP_StyleSheet (TextMeshPro): named pairs of opening and
// closing rich-text definitions, looked up by name or hash; the sheet keeps its list in a
// non-public `styles` property, which the project reads by reflection.
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
    [System.Serializable]
    public class TMP_Style
    {
        private static TMP_Style _normalStyle;

        [SerializeField] private string m_Name;
        [SerializeField] private int m_HashCode;
        [SerializeField] private string m_OpeningDefinition;
        [SerializeField] private string m_ClosingDefinition;
        [SerializeField] private int[] m_OpeningTagArray;
        [SerializeField] private int[] m_ClosingTagArray;

        /// <summary>
        /// Unity makes this constructor internal; the stand-in opens it so styles can be built
        /// without an asset.
        /// </summary>
        public TMP_Style(string styleName, string styleOpeningDefinition, string styleClosingDefinition)
        {
            m_Name = styleName;
            m_OpeningDefinition = styleOpeningDefinition;
            m_ClosingDefinition = styleClosingDefinition;
            RefreshStyle();
        }

        /// <summary>
        /// The style with no definitions that a text without a style uses.
        /// </summary>
        public static TMP_Style NormalStyle => _normalStyle ??= new TMP_Style("Normal", string.Empty, string.Empty);

        public string name
        {
            get => m_Name;
            set
            {
                if (value == m_Name)
                {
                    return;
                }
                m_Name = value;
                m_HashCode = TMP_TextUtilities.GetHashCodeCaseInSensitive(value);
            }
        }

        public int hashCode
        {
            get => m_HashCode;
            set => m_HashCode = value;
        }

        public string styleOpeningDefinition => m_OpeningDefinition ?? string.Empty;

        public string styleClosingDefinition => m_ClosingDefinition ?? string.Empty;

        public int[] styleOpeningTagArray => m_OpeningTagArray;

        public int[] styleClosingTagArray => m_ClosingTagArray;

        /// <summary>
        /// Recomputes the hash from the name and the tag arrays from the definitions.
        /// </summary>
        public void RefreshStyle()
        {
            m_HashCode = TMP_TextUtilities.GetHashCodeCaseInSensitive(m_Name);
            m_OpeningTagArray = ToCodes(styleOpeningDefinition);
            m_ClosingTagArray = ToCodes(styleClosingDefinition);
        }

        private static int[] ToCodes(string definition)
        {
            int[] codes = new int[definition.Length];
            for (int i = 0; i < definition.Length; i++)
            {
                codes[i] = definition[i];
            }
            return codes;
        }
    }

    [System.Serializable]
    public class TMP_StyleSheet : ScriptableObject
    {
        [SerializeField] private List<TMP_Style> m_StyleList = new List<TMP_Style>(1);

        internal List<TMP_Style> styles => m_StyleList;

        /// <summary>
        /// The style whose hash matches, or null.
        /// </summary>
        public TMP_Style GetStyle(int hashCode)
        {
            if (m_StyleList == null)
            {
                return null;
            }
            foreach (TMP_Style style in m_StyleList)
            {
                if (style != null && style.hashCode == hashCode)
                {
                    return style;
                }
            }
            return null;
        }

        /// <summary>
        /// The style with that name, ignoring case, or null.
        /// </summary>
        public TMP_Style GetStyle(string name)
        {
            if (name == null)
            {
                return null;
            }
            return GetStyle(TMP_TextUtilities.GetHashCodeCaseInSensitive(name));
        }

        /// <summary>
        /// Recomputes every style's hash and tag arrays after their definitions were edited.
        /// </summary>
        public void RefreshStyles()
        {
            if (m_StyleList == null)
            {
                return;
            }
            foreach (TMP_Style style in m_StyleList)
            {
                style?.RefreshStyle();
            }
        }
    }
}
