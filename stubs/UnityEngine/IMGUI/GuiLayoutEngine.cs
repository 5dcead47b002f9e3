// Stand-in-only: the automatic layout behind GUILayout (Unity's IMGUI module does this inside the engine).
// The Layout pass records every GUILayout entry in a tree of groups; at the end of a window, an area or the
// pass, the tree is measured (min, preferred and max sizes, bottom-up) and placed (top-down); later passes
// hand the placed rects out in the same order.
using System.Collections.Generic;
using UnityEngine;

namespace StandIn
{
    /// <summary>One GUILayout entry: a control, a space or (as GuiLayoutGroup) a group.</summary>
    internal class GuiLayoutEntry
    {
        public float MinWidth;
        public float PrefWidth;
        public float MaxWidth;
        public float MinHeight;
        public float PrefHeight;
        public float MaxHeight;
        public bool StretchWidth;
        public bool StretchHeight;
        public float MarginLeft;
        public float MarginRight;
        public float MarginTop;
        public float MarginBottom;
        public Rect Rect = new Rect(0f, 0f, 1f, 1f);

        private readonly Vector2 _size;
        private readonly bool _naturalStretchWidth;
        private readonly bool _naturalStretchHeight;
        private readonly GUIStyle _style;
        private readonly GUIContent _content;
        private readonly GUILayoutOption[] _options;

        public GuiLayoutEntry(Vector2 size, bool stretchWidth, bool stretchHeight, GUIStyle style, GUIContent content,
            GUILayoutOption[] options)
        {
            _size = size;
            _naturalStretchWidth = stretchWidth;
            _naturalStretchHeight = stretchHeight;
            _style = style;
            _content = content;
            _options = options;
            if (style != null && style.margin != null)
            {
                MarginLeft = style.margin.left;
                MarginRight = style.margin.right;
                MarginTop = style.margin.top;
                MarginBottom = style.margin.bottom;
            }
        }

        /// <summary>A control showing content in style: its size is what the style needs for the content.</summary>
        public static GuiLayoutEntry ForContent(GUIContent content, GUIStyle style, GUILayoutOption[] options)
        {
            style ??= GUIStyle.none;
            return new GuiLayoutEntry(style.CalcSize(content ?? GUIContent.none), StretchesWidth(style),
                StretchesHeight(style), style, content, options);
        }

        /// <summary>A rect of a given size, stretching as the style says.</summary>
        public static GuiLayoutEntry ForSize(float width, float height, GUIStyle style, GUILayoutOption[] options)
        {
            style ??= GUIStyle.none;
            return new GuiLayoutEntry(new Vector2(width, height), StretchesWidth(style), StretchesHeight(style), style,
                null, options);
        }

        protected static bool StretchesWidth(GUIStyle style) => style != null && style.stretchWidth && style.fixedWidth == 0f;

        protected static bool StretchesHeight(GUIStyle style) => style != null && style.stretchHeight && style.fixedHeight == 0f;

        public virtual void CalcWidth()
        {
            float min = _size.x;
            if (_style != null && _content != null && _style.isHeightDependantOnWidth)
            {
                // Wrapped text can be narrowed down to one character per line.
                min = Mathf.Min(_size.x, _style.padding.horizontal + _style.CharacterWidth);
            }
            ApplyWidth(min, _size.x, _naturalStretchWidth);
        }

        public virtual void SetHorizontal(float x, float width)
        {
            Rect.x = x;
            Rect.width = width;
        }

        public virtual void CalcHeight()
        {
            float height = _size.y;
            if (_style != null && _content != null && _style.isHeightDependantOnWidth)
            {
                height = _style.CalcHeight(_content, Rect.width);
            }
            ApplyHeight(height, height, _naturalStretchHeight);
        }

        public virtual void SetVertical(float y, float height)
        {
            Rect.y = y;
            Rect.height = height;
        }

        protected void ApplyWidth(float min, float pref, bool stretch)
        {
            Resolve(min, pref, stretch, GUILayoutOption.Type.FixedWidth, GUILayoutOption.Type.MinWidth,
                GUILayoutOption.Type.MaxWidth, GUILayoutOption.Type.StretchWidth,
                out MinWidth, out PrefWidth, out MaxWidth, out StretchWidth);
        }

        protected void ApplyHeight(float min, float pref, bool stretch)
        {
            Resolve(min, pref, stretch, GUILayoutOption.Type.FixedHeight, GUILayoutOption.Type.MinHeight,
                GUILayoutOption.Type.MaxHeight, GUILayoutOption.Type.StretchHeight,
                out MinHeight, out PrefHeight, out MaxHeight, out StretchHeight);
        }

        /// <summary>
        /// Natural sizes overridden by the options: Width/Height fix the size, Min/Max bound it,
        /// Expand says whether the entry takes a share of spare room (then it has no maximum unless given).
        /// </summary>
        private void Resolve(float min, float pref, bool stretch, GUILayoutOption.Type fixedType,
            GUILayoutOption.Type minType, GUILayoutOption.Type maxType, GUILayoutOption.Type stretchType,
            out float rMin, out float rPref, out float rMax, out bool rStretch)
        {
            if (_options != null)
            {
                foreach (GUILayoutOption option in _options)
                {
                    if (option != null && option.type == stretchType)
                    {
                        stretch = option.value != 0f;
                    }
                }
            }
            pref = Mathf.Max(pref, min);
            float max = stretch ? float.PositiveInfinity : pref;
            if (_options != null)
            {
                foreach (GUILayoutOption option in _options)
                {
                    if (option == null)
                    {
                        continue;
                    }
                    if (option.type == fixedType)
                    {
                        min = pref = max = option.value;
                        stretch = false;
                    }
                    else if (option.type == minType)
                    {
                        min = option.value;
                        pref = Mathf.Max(pref, min);
                        max = Mathf.Max(max, min);
                    }
                    else if (option.type == maxType)
                    {
                        max = option.value;
                        pref = Mathf.Min(pref, max);
                        min = Mathf.Min(min, max);
                    }
                }
            }
            rMin = min;
            rPref = pref;
            rMax = max;
            rStretch = stretch;
        }
    }

    /// <summary>A horizontal or vertical group of entries (BeginHorizontal, BeginVertical, a window, an area).</summary>
    internal class GuiLayoutGroup : GuiLayoutEntry
    {
        public readonly bool IsVertical;
        public readonly List<GuiLayoutEntry> Entries = new List<GuiLayoutEntry>();
        public readonly RectOffset Padding;
        /// <summary>The next entry a non-Layout pass hands out.</summary>
        public int Cursor;
        /// <summary>Made in a later pass than the Layout pass (the calls differed): entries are placed one after another.</summary>
        public bool IsFallback;
        private Rect _handed;
        private bool _hasHanded;

        public GuiLayoutGroup(bool vertical, GUIStyle style, GUILayoutOption[] options)
            : base(Vector2.zero, false, false, style, null, options)
        {
            IsVertical = vertical;
            RectOffset padding = style?.padding;
            Padding = padding == null ? new RectOffset() : new RectOffset(padding.left, padding.right, padding.top, padding.bottom);
        }

        /// <summary>Measures and places the whole tree inside a fixed rect (a window's, an area's or the screen's).</summary>
        public void LayoutInside(Rect rect)
        {
            CalcWidth();
            SetHorizontal(rect.x, rect.width);
            CalcHeight();
            SetVertical(rect.y, rect.height);
        }

        public override void CalcWidth()
        {
            foreach (GuiLayoutEntry entry in Entries)
            {
                entry.CalcWidth();
            }
            Measure(true, out float min, out float pref, out bool stretch);
            ApplyWidth(min + Padding.horizontal, pref + Padding.horizontal, stretch);
        }

        public override void SetHorizontal(float x, float width)
        {
            base.SetHorizontal(x, width);
            PlaceChildren(true, x + Padding.left, width - Padding.horizontal);
        }

        public override void CalcHeight()
        {
            foreach (GuiLayoutEntry entry in Entries)
            {
                entry.CalcHeight();
            }
            Measure(false, out float min, out float pref, out bool stretch);
            ApplyHeight(min + Padding.vertical, pref + Padding.vertical, stretch);
        }

        public override void SetVertical(float y, float height)
        {
            base.SetVertical(y, height);
            PlaceChildren(false, y + Padding.top, height - Padding.vertical);
        }

        /// <summary>Where entries of this group are placed from: inside the padding (a scroll view: its content origin).</summary>
        public virtual Vector2 ContentOrigin => new Vector2(Rect.x + Padding.left, Rect.y + Padding.top);

        /// <summary>Places an entry that the Layout pass didn't record, after the last entry handed out.</summary>
        public void PlaceFallback(GuiLayoutEntry entry)
        {
            Vector2 origin = ContentOrigin;
            if (_hasHanded)
            {
                origin = IsVertical ? new Vector2(origin.x, _handed.yMax + 4f) : new Vector2(_handed.xMax + 4f, _handed.y);
            }
            entry.CalcWidth();
            entry.SetHorizontal(origin.x, entry.PrefWidth);
            entry.CalcHeight();
            entry.SetVertical(origin.y, entry.PrefHeight);
        }

        public void Handed(Rect rect)
        {
            _handed = rect;
            if (IsFallback)
            {
                // A fallback group grows around what it hands out.
                Rect = Union(Rect, rect);
            }
            _hasHanded = true;
        }

        public void BeginPass()
        {
            Cursor = 0;
            _hasHanded = false;
        }

        /// <summary>Min and preferred size along one axis from the children, and whether any child stretches.</summary>
        protected void Measure(bool horizontal, out float min, out float pref, out bool stretch)
        {
            min = 0f;
            pref = 0f;
            stretch = false;
            bool along = horizontal != IsVertical;
            for (int i = 0; i < Entries.Count; i++)
            {
                GuiLayoutEntry entry = Entries[i];
                float entryMin = horizontal ? entry.MinWidth : entry.MinHeight;
                float entryPref = horizontal ? entry.PrefWidth : entry.PrefHeight;
                stretch |= horizontal ? entry.StretchWidth : entry.StretchHeight;
                if (along)
                {
                    float spacing = i > 0 ? Spacing(i) : 0f;
                    min += entryMin + spacing;
                    pref += entryPref + spacing;
                }
                else
                {
                    min = Mathf.Max(min, entryMin);
                    pref = Mathf.Max(pref, entryPref);
                }
            }
        }

        protected void PlaceChildren(bool horizontal, float start, float available)
        {
            bool along = horizontal != IsVertical;
            if (!along)
            {
                // Across the group: each entry takes the whole room, within its own bounds.
                foreach (GuiLayoutEntry entry in Entries)
                {
                    float size = horizontal
                        ? Mathf.Clamp(available, entry.MinWidth, entry.StretchWidth ? entry.MaxWidth : entry.PrefWidth)
                        : Mathf.Clamp(available, entry.MinHeight, entry.StretchHeight ? entry.MaxHeight : entry.PrefHeight);
                    Place(entry, horizontal, start, size);
                }
                return;
            }

            float spacingTotal = 0f;
            for (int i = 1; i < Entries.Count; i++)
            {
                spacingTotal += Spacing(i);
            }
            float[] sizes = Distribute(horizontal, available - spacingTotal);
            float position = start;
            for (int i = 0; i < Entries.Count; i++)
            {
                if (i > 0)
                {
                    position += Spacing(i);
                }
                Place(Entries[i], horizontal, position, sizes[i]);
                position += sizes[i];
            }
        }

        /// <summary>
        /// Sizes along the group: every entry gets its minimum, spare room first brings entries toward
        /// their preferred size, what is left is shared evenly among stretching entries up to their maximum.
        /// </summary>
        private float[] Distribute(bool horizontal, float available)
        {
            int count = Entries.Count;
            var sizes = new float[count];
            float extra = available;
            float wanted = 0f;
            for (int i = 0; i < count; i++)
            {
                sizes[i] = horizontal ? Entries[i].MinWidth : Entries[i].MinHeight;
                extra -= sizes[i];
                wanted += (horizontal ? Entries[i].PrefWidth : Entries[i].PrefHeight) - sizes[i];
            }
            if (extra <= 0f)
            {
                return sizes;
            }
            if (wanted > 0f)
            {
                float share = Mathf.Min(1f, extra / wanted);
                for (int i = 0; i < count; i++)
                {
                    float pref = horizontal ? Entries[i].PrefWidth : Entries[i].PrefHeight;
                    float add = (pref - sizes[i]) * share;
                    sizes[i] += add;
                    extra -= add;
                }
            }
            for (int round = 0; round < count && extra > 0.001f; round++)
            {
                int open = 0;
                for (int i = 0; i < count; i++)
                {
                    if (IsOpen(Entries[i], horizontal, sizes[i]))
                    {
                        open++;
                    }
                }
                if (open == 0)
                {
                    break;
                }
                float share = extra / open;
                for (int i = 0; i < count; i++)
                {
                    if (IsOpen(Entries[i], horizontal, sizes[i]))
                    {
                        float max = horizontal ? Entries[i].MaxWidth : Entries[i].MaxHeight;
                        float add = Mathf.Min(share, max - sizes[i]);
                        sizes[i] += add;
                        extra -= add;
                    }
                }
            }
            return sizes;
        }

        private static bool IsOpen(GuiLayoutEntry entry, bool horizontal, float size)
        {
            return horizontal
                ? entry.StretchWidth && size < entry.MaxWidth
                : entry.StretchHeight && size < entry.MaxHeight;
        }

        private static void Place(GuiLayoutEntry entry, bool horizontal, float position, float size)
        {
            if (horizontal)
            {
                entry.SetHorizontal(position, size);
            }
            else
            {
                entry.SetVertical(position, size);
            }
        }

        /// <summary>The room between entry i-1 and entry i: the larger of their facing margins.</summary>
        private float Spacing(int i)
        {
            GuiLayoutEntry previous = Entries[i - 1];
            GuiLayoutEntry next = Entries[i];
            return IsVertical
                ? Mathf.Max(previous.MarginBottom, next.MarginTop)
                : Mathf.Max(previous.MarginRight, next.MarginLeft);
        }

        private static Rect Union(Rect a, Rect b)
        {
            return Rect.MinMaxRect(Mathf.Min(a.xMin, b.xMin), Mathf.Min(a.yMin, b.yMin),
                Mathf.Max(a.xMax, b.xMax), Mathf.Max(a.yMax, b.yMax));
        }
    }

    /// <summary>
    /// A scroll view: a vertical group whose entries are placed in a content area that may be larger than
    /// the view. It wants its content's size but can be squeezed to nothing, and stretches both ways.
    /// Entries' rects are in content coordinates.
    /// </summary>
    internal sealed class GuiScrollGroup : GuiLayoutGroup
    {
        public Vector2 ContentSize;
        private float _contentMinWidth;
        private float _contentMinHeight;

        public GuiScrollGroup(GUIStyle style, GUILayoutOption[] options) : base(true, style, options)
        {
        }

        public override Vector2 ContentOrigin => Vector2.zero;

        /// <summary>How far the content can scroll: its size beyond the view's inner size.</summary>
        public Vector2 MaxScroll => new Vector2(
            Mathf.Max(0f, ContentSize.x - (Rect.width - Padding.horizontal)),
            Mathf.Max(0f, ContentSize.y - (Rect.height - Padding.vertical)));

        public override void CalcWidth()
        {
            foreach (GuiLayoutEntry entry in Entries)
            {
                entry.CalcWidth();
            }
            Measure(true, out _contentMinWidth, out float pref, out _);
            ApplyWidth(0f, pref + Padding.horizontal, true);
        }

        public override void SetHorizontal(float x, float width)
        {
            Rect.x = x;
            Rect.width = width;
            ContentSize.x = Mathf.Max(width - Padding.horizontal, _contentMinWidth);
            PlaceChildren(true, 0f, ContentSize.x);
        }

        public override void CalcHeight()
        {
            foreach (GuiLayoutEntry entry in Entries)
            {
                entry.CalcHeight();
            }
            Measure(false, out _contentMinHeight, out float pref, out _);
            ApplyHeight(0f, pref + Padding.vertical, true);
        }

        public override void SetVertical(float y, float height)
        {
            Rect.y = y;
            Rect.height = height;
            ContentSize.y = Mathf.Max(height - Padding.vertical, _contentMinHeight);
            PlaceChildren(false, 0f, ContentSize.y);
        }
    }
}
