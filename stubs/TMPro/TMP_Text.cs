// Stand-in for TMPro.TMP_Text (TextMeshPro): the base of the text components, a MaskableGraphic
// that parses its rich text and lays it out with a plain fixed-advance font (see TMP_TextParser)
// to fill textInfo (characters with their boxes, lines, links). Only the members the project
// calls, plus the ones that layout and links need. Serialized fields keep TextMeshPro's names
// (m_text, m_fontColor, ...) because the project reports them as driven property paths.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected Material m_sharedMaterial;
        [SerializeField] protected Color m_fontColor = Color.white;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected float m_fontSizeMin = 18f;
        [SerializeField] protected float m_fontSizeMax = 72f;
        [SerializeField] protected bool m_enableAutoSizing;
        [SerializeField] protected FontStyles m_fontStyle = FontStyles.Normal;
        [SerializeField] protected FontWeight m_fontWeight = FontWeight.Regular;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] protected bool m_enableWordWrapping = true;
        [SerializeField] protected TextOverflowModes m_overflowMode = TextOverflowModes.Overflow;
        [SerializeField] protected Vector4 m_margin = Vector4.zero;
        [SerializeField] protected bool m_isRichText = true;
        [SerializeField] protected int m_maxVisibleCharacters = 99999;
        [SerializeField] protected bool m_enableVertexGradient;
        [SerializeField] protected VertexGradient m_fontColorGradient = new VertexGradient(Color.white);
        [SerializeField] protected TMP_ColorGradient m_fontColorGradientPreset;
        [SerializeField] protected TMP_StyleSheet m_StyleSheet;
        [SerializeField] protected int m_TextStyleHashCode;
        [SerializeField] protected TMP_SpriteAsset m_spriteAsset;
        [SerializeField] protected bool m_havePropertiesChanged = true;

        [NonSerialized] protected TMP_TextInfo m_textInfo;
        [NonSerialized] protected TMP_Style m_TextStyle;
        [NonSerialized] protected Material m_fontMaterial;
        [NonSerialized] protected bool m_isTextOverflowing;
        [NonSerialized] protected Bounds m_textBounds;
        [NonSerialized] protected readonly List<Material> m_materials = new List<Material>();

        /// <summary>
        /// Raised after each text generation (ForceMeshUpdate or the update after a change), with
        /// the new text info.
        /// </summary>
        public event Action<TMP_TextInfo> OnPreRenderText;

        #region Text
        public virtual string text
        {
            get => m_text;
            set
            {
                value ??= string.Empty;
                if (m_text == value)
                {
                    return;
                }
                m_text = value;
                m_havePropertiesChanged = true;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        public void SetText(string sourceText, bool syncTextInputBox)
        {
            text = sourceText;
        }

        public bool richText
        {
            get => m_isRichText;
            set => SetProperty(ref m_isRichText, value, true);
        }

        public TMP_TextInfo textInfo => m_textInfo ??= new TMP_TextInfo(this);

        public bool havePropertiesChanged
        {
            get => m_havePropertiesChanged;
            set
            {
                if (m_havePropertiesChanged == value)
                {
                    return;
                }
                m_havePropertiesChanged = value;
                if (value)
                {
                    SetAllDirty();
                }
            }
        }
        #endregion

        #region Font and colour
        public TMP_FontAsset font
        {
            get => m_fontAsset;
            set
            {
                if (m_fontAsset == value)
                {
                    return;
                }
                m_fontAsset = value;
                m_sharedMaterial = value != null ? value.material : null;
                m_fontMaterial = null;
                m_havePropertiesChanged = true;
                SetAllDirty();
            }
        }

        /// <summary>
        /// The material the main mesh renders with: the one set, else the font's.
        /// </summary>
        public virtual Material fontSharedMaterial
        {
            get
            {
                if (m_sharedMaterial == null && m_fontAsset != null)
                {
                    return m_fontAsset.material;
                }
                return m_sharedMaterial;
            }
            set
            {
                if (m_sharedMaterial == value)
                {
                    return;
                }
                m_sharedMaterial = value;
                m_havePropertiesChanged = true;
                SetMaterialDirty();
            }
        }

        /// <summary>
        /// One material per mesh of the last generation: the main one, then the sub-meshes'.
        /// </summary>
        public virtual Material[] fontSharedMaterials
        {
            get
            {
                if (m_materials.Count <= 1)
                {
                    return new[] { fontSharedMaterial };
                }
                Material[] materials = m_materials.ToArray();
                materials[0] = fontSharedMaterial;
                return materials;
            }
        }

        /// <summary>
        /// An instance of the shared material owned by this text, made on first use and then used
        /// as the shared material.
        /// </summary>
        public virtual Material fontMaterial
        {
            get
            {
                if (m_fontMaterial == null)
                {
                    Material shared = fontSharedMaterial;
                    if (shared == null)
                    {
                        return null;
                    }
                    m_fontMaterial = new Material(shared);
                    m_fontMaterial.name = shared.name + " (Instance)";
                    m_sharedMaterial = m_fontMaterial;
                    SetMaterialDirty();
                }
                return m_fontMaterial;
            }
            set
            {
                m_fontMaterial = value;
                fontSharedMaterial = value;
            }
        }

        public override Material material
        {
            get => fontSharedMaterial;
            set => fontSharedMaterial = value;
        }

        public override Color color
        {
            get => m_fontColor;
            set
            {
                if (m_fontColor == value)
                {
                    return;
                }
                m_fontColor = value;
                m_havePropertiesChanged = true;
                SetVerticesDirty();
            }
        }

        public float alpha
        {
            get => m_fontColor.a;
            set
            {
                Color faded = m_fontColor;
                faded.a = value;
                color = faded;
            }
        }

        public bool enableVertexGradient
        {
            get => m_enableVertexGradient;
            set => SetProperty(ref m_enableVertexGradient, value, false);
        }

        public VertexGradient colorGradient
        {
            get => m_fontColorGradient;
            set
            {
                m_fontColorGradient = value;
                m_havePropertiesChanged = true;
                SetVerticesDirty();
            }
        }

        public TMP_ColorGradient colorGradientPreset
        {
            get => m_fontColorGradientPreset;
            set
            {
                m_fontColorGradientPreset = value;
                m_havePropertiesChanged = true;
                SetVerticesDirty();
            }
        }

        public TMP_SpriteAsset spriteAsset
        {
            get => m_spriteAsset;
            set
            {
                if (m_spriteAsset == value)
                {
                    return;
                }
                m_spriteAsset = value;
                m_havePropertiesChanged = true;
                SetAllDirty();
            }
        }
        #endregion

        #region Size, style and layout
        /// <summary>
        /// With auto sizing on, this becomes the size the last generation picked.
        /// </summary>
        public float fontSize
        {
            get => m_fontSize;
            set => SetProperty(ref m_fontSize, value, true);
        }

        public float fontSizeMin
        {
            get => m_fontSizeMin;
            set => SetProperty(ref m_fontSizeMin, value, true);
        }

        public float fontSizeMax
        {
            get => m_fontSizeMax;
            set => SetProperty(ref m_fontSizeMax, value, true);
        }

        public bool enableAutoSizing
        {
            get => m_enableAutoSizing;
            set => SetProperty(ref m_enableAutoSizing, value, true);
        }

        public FontStyles fontStyle
        {
            get => m_fontStyle;
            set => SetProperty(ref m_fontStyle, value, true);
        }

        public FontWeight fontWeight
        {
            get => m_fontWeight;
            set => SetProperty(ref m_fontWeight, value, true);
        }

        /// <summary>
        /// Left, top, right, bottom insets from the rect, as x, y, z, w.
        /// </summary>
        public virtual Vector4 margin
        {
            get => m_margin;
            set => SetProperty(ref m_margin, value, true);
        }

        public TextAlignmentOptions alignment
        {
            get => m_textAlignment;
            set => SetProperty(ref m_textAlignment, value, false);
        }

        public bool enableWordWrapping
        {
            get => m_enableWordWrapping;
            set => SetProperty(ref m_enableWordWrapping, value, true);
        }

        public TextOverflowModes overflowMode
        {
            get => m_overflowMode;
            set => SetProperty(ref m_overflowMode, value, false);
        }

        public int maxVisibleCharacters
        {
            get => m_maxVisibleCharacters;
            set => SetProperty(ref m_maxVisibleCharacters, value, false);
        }

        /// <summary>
        /// Whether the last generation's lines went past the rect (less the margins).
        /// </summary>
        public bool isTextOverflowing => m_isTextOverflowing;

        public TMP_StyleSheet styleSheet
        {
            get => m_StyleSheet;
            set
            {
                m_StyleSheet = value;
                m_TextStyle = null;
                m_havePropertiesChanged = true;
                SetAllDirty();
            }
        }

        /// <summary>
        /// The style wrapped around the whole text: looked up by hash in the text's style sheet,
        /// then the default one; the Normal style when neither has it.
        /// </summary>
        public TMP_Style textStyle
        {
            get
            {
                if (m_TextStyle == null || m_TextStyle.hashCode != m_TextStyleHashCode)
                {
                    m_TextStyle = FindStyle(m_TextStyleHashCode);
                    m_TextStyleHashCode = m_TextStyle.hashCode;
                }
                return m_TextStyle;
            }
            set
            {
                m_TextStyle = value ?? TMP_Style.NormalStyle;
                m_TextStyleHashCode = m_TextStyle.hashCode;
                m_havePropertiesChanged = true;
                SetAllDirty();
            }
        }

        /// <summary>
        /// Bounds of the visible characters of the last generation, in local space.
        /// </summary>
        public Bounds textBounds => m_textBounds;

        public virtual float preferredWidth => GetPreferredValues(m_text, float.PositiveInfinity, float.PositiveInfinity).x;

        public virtual float preferredHeight => GetPreferredValues(m_text, rectTransform.rect.width, float.PositiveInfinity).y;

        public virtual float minWidth => 0f;

        public virtual float minHeight => 0f;

        public virtual float flexibleWidth => -1f;

        public virtual float flexibleHeight => -1f;

        public virtual int layoutPriority => 0;
        #endregion

        #region Generation
        /// <summary>
        /// Parses and lays out the text now, fills textInfo and raises OnPreRenderText. Does
        /// nothing on an inactive text unless <paramref name="ignoreActiveState"/>.
        /// </summary>
        public virtual void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            // forceTextReparsing is ignored, but every call parses the text afresh anyway.
            if (!ignoreActiveState && !IsActive())
            {
                return;
            }
            GenerateTextInfo();
        }

        /// <summary>
        /// The characters of the last generation, tags removed.
        /// </summary>
        public string GetParsedText()
        {
            TMP_TextInfo info = textInfo;
            StringBuilder builder = new StringBuilder(info.characterCount);
            for (int i = 0; i < info.characterCount; i++)
            {
                builder.Append(info.characterInfo[i].character);
            }
            return builder.ToString();
        }

        public Vector2 GetPreferredValues()
        {
            return new Vector2(preferredWidth, preferredHeight);
        }

        public Vector2 GetPreferredValues(float width, float height)
        {
            return GetPreferredValues(m_text, width, height);
        }

        public Vector2 GetPreferredValues(string text)
        {
            Vector2 unbounded = GetPreferredValues(text, float.PositiveInfinity, float.PositiveInfinity);
            Vector2 bounded = GetPreferredValues(text, rectTransform.rect.width, float.PositiveInfinity);
            return new Vector2(unbounded.x, bounded.y);
        }

        /// <summary>
        /// Size the text needs when its lines wrap at <paramref name="width"/> (margins included);
        /// at the maximum size when auto sizing.
        /// </summary>
        public Vector2 GetPreferredValues(string text, float width, float height)
        {
            TMP_ParsedText parsed = TMP_TextParser.Parse(this, text);
            float size = m_enableAutoSizing ? m_fontSizeMax : m_fontSize;
            float available = width - m_margin.x - m_margin.z;
            TMP_Layout layout = TMP_TextParser.Layout(parsed, size, available, m_enableWordWrapping && !float.IsInfinity(available));
            return new Vector2(layout.MaxLineWidth + m_margin.x + m_margin.z, layout.Height + m_margin.y + m_margin.w);
        }

        internal void GenerateTextInfo()
        {
            TMP_TextInfo info = textInfo;
            TMP_ParsedText parsed = TMP_TextParser.Parse(this, m_text);

            Rect rect = rectTransform.rect;
            float left = rect.xMin + m_margin.x;
            float right = rect.xMax - m_margin.z;
            float top = rect.yMax - m_margin.y;
            float bottom = rect.yMin + m_margin.w;
            float width = right - left;
            float height = top - bottom;

            if (m_enableAutoSizing)
            {
                m_fontSize = AutoSize(parsed, width, height);
            }
            TMP_Layout layout = TMP_TextParser.Layout(parsed, m_fontSize, width, m_enableWordWrapping);
            int count = parsed.characters.Count;

            m_isTextOverflowing = layout.Height > height + 0.001f || (!m_enableWordWrapping && layout.MaxLineWidth > width + 0.001f);

            info.Clear();
            info.textComponent = this;
            if (info.characterInfo == null || info.characterInfo.Length < count + 1)
            {
                TMP_TextInfo.Resize(ref info.characterInfo, count + 1);
            }
            else
            {
                Array.Clear(info.characterInfo, 0, info.characterInfo.Length);
            }
            if (info.lineInfo == null || info.lineInfo.Length < layout.lines.Count + 1)
            {
                TMP_TextInfo.Resize(ref info.lineInfo, layout.lines.Count + 1);
            }
            else
            {
                Array.Clear(info.lineInfo, 0, info.lineInfo.Length);
            }
            if (info.linkInfo == null || info.linkInfo.Length < parsed.links.Count)
            {
                TMP_TextInfo.Resize(ref info.linkInfo, parsed.links.Count);
            }
            else
            {
                Array.Clear(info.linkInfo, 0, info.linkInfo.Length);
            }

            CollectMaterials(parsed);
            float blockTop = VerticalStart(top, bottom, layout.Height);
            float ascender = layout.Ascender;
            float descender = layout.Descender;
            // Of the overflow modes, only Truncate and Ellipsis act here, by hiding lines that end
            // below the rect. No ellipsis character is added, and Page, Masking, ScrollRect or
            // Linked change nothing, unlike in TextMeshPro.
            bool truncates = m_overflowMode == TextOverflowModes.Truncate || m_overflowMode == TextOverflowModes.Ellipsis;
            bool hasBounds = false;
            Vector3 min = Vector3.zero;
            Vector3 max = Vector3.zero;

            for (int l = 0; l < layout.lines.Count; l++)
            {
                TMP_LineRange range = layout.lines[l];
                float lineTop = blockTop - l * layout.LineHeight;
                float baseline = lineTop - ascender;
                float xStart = HorizontalStart(left, width, range.width);
                bool lineOutside = truncates && lineTop - layout.LineHeight < bottom - 0.001f;

                TMP_LineInfo line = new TMP_LineInfo
                {
                    firstCharacterIndex = range.first,
                    lastCharacterIndex = range.last,
                    firstVisibleCharacterIndex = -1,
                    lastVisibleCharacterIndex = -1,
                    characterCount = range.last - range.first + 1,
                    lineHeight = layout.LineHeight,
                    ascender = baseline + ascender,
                    baseline = baseline,
                    descender = baseline + descender,
                    width = width,
                    marginLeft = m_margin.x,
                    marginRight = m_margin.z,
                    alignment = m_textAlignment,
                };

                for (int i = range.first; i <= range.last; i++)
                {
                    TMP_ParsedCharacter parsedCharacter = parsed.characters[i];
                    float x = xStart + layout.origins[i];
                    float advance = layout.advances[i];
                    bool blank = parsedCharacter.elementType != TMP_TextElementType.Sprite && TMP_TextParser.IsBlank(parsedCharacter.character);
                    bool visible = !blank && i < m_maxVisibleCharacters && !lineOutside;

                    // Every character gets the text's own font asset, its point size and a scale
                    // of 1. Its corners span the line's full ascender-to-descender height over its
                    // advance. In TextMeshPro, fallback fonts and size tags change these per
                    // character, and the corners follow the glyph.
                    info.characterInfo[i] = new TMP_CharacterInfo
                    {
                        character = parsedCharacter.character,
                        index = parsedCharacter.index,
                        stringLength = parsedCharacter.stringLength,
                        elementType = parsedCharacter.elementType,
                        fontAsset = m_fontAsset,
                        spriteAsset = parsedCharacter.spriteAsset,
                        spriteIndex = parsedCharacter.spriteIndex,
                        materialReferenceIndex = MaterialIndex(parsedCharacter),
                        material = m_materials[MaterialIndex(parsedCharacter)],
                        pointSize = m_fontSize,
                        lineNumber = l,
                        pageNumber = 0,
                        origin = x,
                        xAdvance = x + advance,
                        ascender = baseline + ascender,
                        baseLine = baseline,
                        descender = baseline + descender,
                        scale = 1f,
                        topLeft = new Vector3(x, baseline + ascender, 0f),
                        bottomLeft = new Vector3(x, baseline + descender, 0f),
                        topRight = new Vector3(x + advance, baseline + ascender, 0f),
                        bottomRight = new Vector3(x + advance, baseline + descender, 0f),
                        color = parsedCharacter.color,
                        style = parsedCharacter.style,
                        isVisible = visible,
                    };

                    if (parsedCharacter.character == ' ')
                    {
                        line.spaceCount++;
                        info.spaceCount++;
                    }
                    if (parsedCharacter.elementType == TMP_TextElementType.Sprite)
                    {
                        info.spriteCount++;
                    }
                    if (visible)
                    {
                        line.visibleCharacterCount++;
                        if (line.firstVisibleCharacterIndex < 0)
                        {
                            line.firstVisibleCharacterIndex = i;
                        }
                        line.lastVisibleCharacterIndex = i;
                        Vector3 low = new Vector3(x, baseline + descender, 0f);
                        Vector3 high = new Vector3(x + advance, baseline + ascender, 0f);
                        min = hasBounds ? Vector3.Min(min, low) : low;
                        max = hasBounds ? Vector3.Max(max, high) : high;
                        hasBounds = true;
                    }
                }

                line.maxAdvance = info.characterInfo[range.last].xAdvance;
                line.length = range.width;
                info.lineInfo[l] = line;
            }

            for (int k = 0; k < parsed.links.Count; k++)
            {
                TMP_ParsedLink link = parsed.links[k];
                info.linkInfo[k] = new TMP_LinkInfo
                {
                    textComponent = this,
                    hashCode = TMP_TextUtilities.GetSimpleHashCode(link.id),
                    linkID = link.id,
                    linkIdFirstCharacterIndex = link.idIndex,
                    linkIdLength = link.idLength,
                    linkTextfirstCharacterIndex = link.firstCharacter,
                    linkTextLength = link.length,
                };
            }

            info.characterCount = count;
            info.lineCount = layout.lines.Count;
            info.linkCount = parsed.links.Count;
            // There is a single page at most and pageNumber is 0 on every character. TextMeshPro's
            // Page overflow mode splits the text over several pages.
            info.pageCount = count > 0 ? 1 : 0;
            info.materialCount = m_materials.Count;
            info.wordCount = CountWords(parsed);

            m_textBounds = hasBounds ? new Bounds((min + max) * 0.5f, max - min) : new Bounds();
            m_havePropertiesChanged = false;

            UpdateSubMeshes(m_materials);
            OnPreRenderText?.Invoke(info);
        }

        /// <summary>
        /// Called after each generation with one material per mesh (index 0 is the main one), so
        /// a text component can keep one sub-mesh per extra material.
        /// </summary>
        protected virtual void UpdateSubMeshes(List<Material> materials)
        {
        }

        private float AutoSize(TMP_ParsedText parsed, float width, float height)
        {
            // Only the font size is searched. TextMeshPro's auto sizing can also shrink character
            // width and line spacing within their set limits.
            float low = Mathf.Min(m_fontSizeMin, m_fontSizeMax);
            float high = Mathf.Max(m_fontSizeMin, m_fontSizeMax);
            if (Fits(parsed, high, width, height))
            {
                return high;
            }
            if (!Fits(parsed, low, width, height))
            {
                return low;
            }
            for (int step = 0; step < 16; step++)
            {
                float middle = (low + high) * 0.5f;
                if (Fits(parsed, middle, width, height))
                {
                    low = middle;
                }
                else
                {
                    high = middle;
                }
            }
            return Mathf.Floor(low * 100f) / 100f;
        }

        private bool Fits(TMP_ParsedText parsed, float size, float width, float height)
        {
            TMP_Layout layout = TMP_TextParser.Layout(parsed, size, width, m_enableWordWrapping);
            return layout.Height <= height + 0.001f && layout.MaxLineWidth <= width + 0.001f;
        }

        private float VerticalStart(float top, float bottom, float blockHeight)
        {
            // Any vertical option other than Top and Bottom centres the block by its height,
            // including Baseline and Capline, and Converted counts as top. TextMeshPro places
            // Baseline and Capline differently from Middle.
            int vertical = (int)m_textAlignment & 0xFF00;
            if (vertical == (int)VerticalAlignmentOptions.Top || m_textAlignment == TextAlignmentOptions.Converted)
            {
                return top;
            }
            if (vertical == (int)VerticalAlignmentOptions.Bottom)
            {
                return bottom + blockHeight;
            }
            return (top + bottom) * 0.5f + blockHeight * 0.5f;
        }

        private float HorizontalStart(float left, float width, float lineWidth)
        {
            // Justified and Flush lines start at the left edge with normal spacing here, where
            // TextMeshPro stretches the spacing to fill the width.
            int horizontal = (int)m_textAlignment & 0xFF;
            if (float.IsInfinity(width) || m_textAlignment == TextAlignmentOptions.Converted)
            {
                return left;
            }
            if (horizontal == (int)HorizontalAlignmentOptions.Center || horizontal == (int)HorizontalAlignmentOptions.Geometry)
            {
                return left + (width - lineWidth) * 0.5f;
            }
            if (horizontal == (int)HorizontalAlignmentOptions.Right)
            {
                return left + width - lineWidth;
            }
            return left;
        }

        private void CollectMaterials(TMP_ParsedText parsed)
        {
            m_materials.Clear();
            // Only sprite assets add materials after the main one. In TextMeshPro, fallback font
            // assets also add their own materials and sub-meshes.
            m_materials.Add(fontSharedMaterial);
            foreach (TMP_ParsedCharacter character in parsed.characters)
            {
                if (character.spriteAsset != null && !m_materials.Contains(character.spriteAsset.material))
                {
                    m_materials.Add(character.spriteAsset.material);
                }
            }
        }

        private int MaterialIndex(TMP_ParsedCharacter character)
        {
            if (character.spriteAsset == null)
            {
                return 0;
            }
            int index = m_materials.IndexOf(character.spriteAsset.material);
            return index < 0 ? 0 : index;
        }

        private static int CountWords(TMP_ParsedText parsed)
        {
            int words = 0;
            bool inWord = false;
            foreach (TMP_ParsedCharacter character in parsed.characters)
            {
                bool letter = char.IsLetterOrDigit(character.character);
                if (letter && !inWord)
                {
                    words++;
                }
                inWord = letter;
            }
            return words;
        }

        private TMP_Style FindStyle(int hashCode)
        {
            TMP_Style style = null;
            if (m_StyleSheet != null)
            {
                style = m_StyleSheet.GetStyle(hashCode);
            }
            if (style == null && TMP_Settings.defaultStyleSheet != null)
            {
                style = TMP_Settings.defaultStyleSheet.GetStyle(hashCode);
            }
            return style ?? TMP_Style.NormalStyle;
        }
        #endregion

        #region Dirtying and messages
        /// <summary>
        /// Marks the text for generation before the frame renders (the TMP update manager, not
        /// the canvas graphic queue, as TextMeshPro does).
        /// </summary>
        public override void SetVerticesDirty()
        {
            // Graphic's base method is not called, so callbacks added with
            // RegisterDirtyVerticesCallback never run, and the text is queued even while inactive.
            // TextMeshPro's UI text skips an inactive text and invokes those callbacks.
            m_havePropertiesChanged = true;
            TMP_UpdateManager.RegisterTextForRebuild(this);
        }

        /// <summary>
        /// The text's geometry comes from its own generation, not Graphic's quad.
        /// </summary>
        protected override void UpdateGeometry()
        {
        }

        protected override void Awake()
        {
            base.Awake();
            m_textInfo ??= new TMP_TextInfo(this);
            m_havePropertiesChanged = true;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_havePropertiesChanged = true;
            TMP_UpdateManager.RegisterTextForRebuild(this);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            TMP_UpdateManager.UnregisterText(this);
        }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            m_havePropertiesChanged = true;
            TMP_UpdateManager.RegisterTextForRebuild(this);
        }

        private void SetProperty<T>(ref T field, T value, bool layout)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }
            field = value;
            m_havePropertiesChanged = true;
            SetVerticesDirty();
            if (layout)
            {
                SetLayoutDirty();
            }
        }
        #endregion
    }
}
