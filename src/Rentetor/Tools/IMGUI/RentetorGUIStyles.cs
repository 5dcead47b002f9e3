/*
 * Provides named IMGUI styles derived from the current GUI.skin and builds each one only once. A
 * getter first looks the name up through TryGetStyle, which checks a per-skin dictionary and then
 * the skin itself. On a miss it builds the style from a parent style and stores it through
 * AddStyle. The cache and LastUsedSkin are shared by every getter, and they are reset whenever a
 * different skin is passed in. Styles whose name equals their key are also appended to the skin's
 * customStyles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.IMGUI
{
    /// <summary>
    /// The RentetorGUIStyles class provides a collection of predefined GUIStyles for use in Rentetor's IMGUI.
    /// </summary>
    public static class RentetorGUIStyles
    {
        static GUIStyleState CreateCopy(GUIStyleState reference)
        {
            return new GUIStyleState()
            {
                background = reference.background,
                textColor = reference.textColor,
            };
        }

        /// <summary>
        /// One instance is assigned to every state of the Invisible style. It has no background and
        /// white text passed through SetAlpha(0).
        /// </summary>
        static GUIStyleState NullStyleState = new GUIStyleState()
        {
            background = null,
            textColor = Color.white.SetAlpha(0),
        };

        /// <summary>
        /// Unity only allows reading GUI.skin from inside OnGUI, so every getter here must be
        /// called during OnGUI.
        /// </summary>
        static GUISkin UsedSkin => UnityEngine.GUI.skin;

        /// <summary>
        /// The cache belongs to exactly one skin. LastUsedSkin records which skin that is, so
        /// entries from another skin are never returned.
        /// </summary>
        static GUISkin LastUsedSkin = null;
        static Dictionary<string, GUIStyle> _styleMap = null;
        static Dictionary<string, GUIStyle> StyleMap => _styleMap ??= new();
        /// <summary>
        /// Returns false for a null skin, and false when neither the cache nor the skin has the
        /// name. Callers build the style in that case.
        /// </summary>
        static bool TryGetStyle(GUISkin skin, string styleName, out GUIStyle style)
        {
            if (skin == null)
            {
                style = null;
                return false;
            }

            var styleMap = StyleMap;
            // A different skin empties the whole cache, so switching skins back and forth rebuilds
            // the styles that are not stored in the skin.
            if (LastUsedSkin != skin)
            {
                styleMap.Clear();
                LastUsedSkin = skin;
            }
            else if (styleMap.TryGetValue(styleName, out style))
            {
                // A cached entry only counts if it is not Unity's missing-style placeholder.
                // Otherwise the lookup falls through to the skin.
                if (style.name != "StyleNotFoundError") { return true; }
            }

            // GetStyle returns a style named "StyleNotFoundError" instead of null when the name is
            // missing, which is why the name is compared below.
            style = skin.GetStyle(styleName);
            if (style.name != "StyleNotFoundError")
            {
                styleMap.Add(styleName, style);
                return true;
            }
            return false;
        }

        static Comparer<GUIStyle> _styleComparer = null;
        /// <summary>
        /// Sorts by name and treats a null style or a null name as an empty string.
        /// </summary>
        static Comparer<GUIStyle> StyleComparer => _styleComparer ??= Comparer<GUIStyle>.Create((a, b) => (a?.name ?? string.Empty).CompareTo(b?.name ?? string.Empty));
        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so this must only follow a failed TryGetStyle
        /// for the same skin and name.
        /// </summary>
        static void AddStyle(GUISkin skin, string styleName, GUIStyle style)
        {
            var styleMap = StyleMap;
            if (LastUsedSkin != skin)
            {
                styleMap.Clear();
                LastUsedSkin = skin;
            }
            styleMap.Add(styleName, style);

            // Only styles named after their key go into customStyles, where a later GetStyle can
            // find them. ButtonToggleLeftRich, Foldout and GridButton copy a button style without
            // renaming it, so they live only in the dictionary and are rebuilt after any cache
            // reset.
            if (style.name == styleName)
            {
                // The array is replaced by the result of Add and then sorted by name in place.
                skin.customStyles = skin.customStyles.Add(style);
                Array.Sort(skin.customStyles, StyleComparer);
            }
        }

        /// <summary>
        /// a reference to a gui skin
        /// </summary>
        public static GUISkin SafeGetRentetorEditorGUISkin => UsedSkin;

        /// <summary>
        /// Invisible style
        /// </summary>
        public static GUIStyle Invisible
        {
            get
            {
                string styleName = "Invisible";
                if (!TryGetStyle(UsedSkin, styleName, out var invisibleStyle))
                {
                    // Every state shares NullStyleState, and fontSize 0 leaves the size to the
                    // font default.
                    invisibleStyle = new GUIStyle()
                    {
                        name = styleName,

                        active = NullStyleState,
                        focused = NullStyleState,
                        fontSize = 0,
                        normal = NullStyleState,
                        onActive = NullStyleState,
                        onFocused = NullStyleState,
                        onHover = NullStyleState,
                        onNormal = NullStyleState,
                        wordWrap = false,
                    };
                    AddStyle(UsedSkin, styleName, invisibleStyle);
                }
                return invisibleStyle;
            }
        }

        /// <summary>
        /// Label style <inheritdoc cref="LabelWordWrap"/>
        /// </summary>
        public static GUIStyle Label
        {
            // This returns the skin's own label style rather than a copy, so changing it changes
            // every label drawn with that skin.
            get { return UsedSkin.label; }
        }

        /// <remarks>
        /// <inheritdoc cref="Rentetor.Tools.IMGUI.RentetorGUIStyles.Label"/>
        /// </remarks>
        /// <returns>
        /// Label style with word wrap enabled
        /// </returns>
        public static GUIStyle LabelWordWrap
        {
            get
            {
                string styleName = "LabelWordWrap";
                if (!TryGetStyle(UsedSkin, styleName, out var wordWrapStyle))
                {
                    // Copies the skin label, so the derived style follows whatever skin was active
                    // when it was built.
                    wordWrapStyle = new GUIStyle(Label)
                    {
                        name = styleName,
                        wordWrap = true,
                    };
                    AddStyle(UsedSkin, styleName, wordWrapStyle);
                }
                return wordWrapStyle;
            }
        }

        /// <remarks>
        /// <inheritdoc cref="Rentetor.Tools.IMGUI.RentetorGUIStyles.Label"/>
        /// </remarks>
        /// <returns>
        /// a Label style with align centered
        /// </returns>
        public static GUIStyle LabelCentered
        {
            get
            {
                string styleName = "LabelCentered";
                if (!TryGetStyle(UsedSkin, styleName, out var centeredStyle))
                {
                    centeredStyle = new GUIStyle(Label)
                    {
                        name = styleName,
                        alignment = TextAnchor.MiddleCenter,
                    };
                    AddStyle(UsedSkin, styleName, centeredStyle);
                }
                return centeredStyle;
            }
        }

        /// <remarks>
        /// <inheritdoc cref="Rentetor.Tools.IMGUI.RentetorGUIStyles.Label"/>
        /// </remarks>
        /// <returns>
        /// a Label style with align right
        /// </returns>
        public static GUIStyle LabelRight
        {
            get
            {
                var styleName = "LabelRight";
                if (!TryGetStyle(UsedSkin, styleName, out var rightStyle))
                {
                    rightStyle = new GUIStyle(Label)
                    {
                        name = styleName,
                        alignment = TextAnchor.MiddleRight,
                    };
                    AddStyle(UsedSkin, styleName, rightStyle);
                }
                return rightStyle;
            }
        }


        /// <remarks>
        /// <inheritdoc cref="Rentetor.Tools.IMGUI.RentetorGUIStyles.Label"/>
        /// </remarks>
        /// <returns>
        /// There's no Default bold label style
        /// </returns>
        public static GUIStyle BoldLabel
        {
            get
            {
                string styleName = "BoldLabel";
                if (!TryGetStyle(UsedSkin, styleName, out var boldStyle))
                {
                    // Padding is set to zero, unlike the other label variants, which keep the
                    // label's padding.
                    boldStyle = new GUIStyle(Label)
                    {
                        name = styleName,
                        fontStyle = FontStyle.Bold,
                        padding = new RectOffset(0, 0, 0, 0),
                    };
                    AddStyle(UsedSkin, styleName, boldStyle);
                }
                return boldStyle;
            }
        }


        /// <summary>
        /// Display Normal sized text
        /// </summary>
        public static GUIStyle Title
        {
            get
            {
                string styleName = "Title";
                if (!TryGetStyle(UsedSkin, styleName, out var titleStyle))
                {
                    titleStyle = new GUIStyle(Label)
                    {
                        name = styleName
                    };
                    AddStyle(UsedSkin, styleName, titleStyle);
                }
                return titleStyle;
            }
        }

        /// <remarks>
        /// <inheritdoc cref="Rentetor.Tools.IMGUI.RentetorGUIStyles.Title"/>
        /// </remarks>
        /// <returns>
        /// Title with a bold style 
        /// </returns>
        public static GUIStyle BoldTitle
        {
            get
            {
                string styleName = "BoldTitle";
                if (!TryGetStyle(UsedSkin, styleName, out var boldTitleStyle))
                {
                    // Reading Title here may itself build and register Title first.
                    // BoldTitleCentered goes through BoldTitle, then Title, then Label in the same
                    // way.
                    boldTitleStyle = new GUIStyle(Title)
                    {
                        name = styleName,
                        fontStyle = FontStyle.Bold,
                        padding = new RectOffset(0, 0, 0, 0),
                    };
                    AddStyle(UsedSkin, styleName, boldTitleStyle);
                }
                return boldTitleStyle;
            }
        }

        /// <summary>
        /// Bold title centered
        /// </summary>
        public static GUIStyle BoldTitleCentered
        {
            get
            {
                string styleName = "BoldTitleCentered";
                if (!TryGetStyle(UsedSkin, styleName, out var centeredTitleStyle))
                {
                    centeredTitleStyle = new GUIStyle(BoldTitle)
                    {
                        name = styleName,
                        alignment = TextAnchor.MiddleCenter,
                    };
                    AddStyle(UsedSkin, styleName, centeredTitleStyle);
                }
                return centeredTitleStyle;
            }
        }

        /// <summary>
        /// ButtonToggleStyle
        /// </summary>
        public static GUIStyle ButtonToggle
        {
            // Like Label, this is the skin's button instance itself, not a copy.
            get { return UsedSkin.button; ; }
        }

        /// <summary>
        /// Button toggle style left and rich
        /// </summary>
        public static GUIStyle ButtonToggleLeftRich
        {
            get
            {
                string styleName = "ButtonToggleLeftRich";
                if (!TryGetStyle(UsedSkin, styleName, out var buttonLeftRich))
                {
                    // The name is not set, so it keeps the copied button's name and AddStyle
                    // stores it only in the dictionary.
                    buttonLeftRich = new GUIStyle(ButtonToggle)
                    {
                        alignment = TextAnchor.MiddleLeft,
                        richText = true
                    };
                    AddStyle(UsedSkin, styleName, buttonLeftRich);
                }
                return buttonLeftRich;
            }
        }

        /// <summary>
        /// Foldout style for foldout buttons
        /// </summary>
        public static GUIStyle Foldout
        {
            get
            {
                var styleName = "Foldout";
                if (!TryGetStyle(UsedSkin, styleName, out var foldoutStyle))
                {
                    // Copies ButtonToggleLeftRich, which may be built first. Its alignment and
                    // richText already match the values set again here.
                    foldoutStyle = new GUIStyle(ButtonToggleLeftRich)
                    {
                        alignment = TextAnchor.MiddleLeft,
                        richText = true
                    };
                    AddStyle(UsedSkin, styleName, foldoutStyle);
                }
                return foldoutStyle;
            }
        }

        /// <summary>
        /// Foldout title centered
        /// </summary>
        public static GUIStyle FoldoutBoldTitleCentered
        {
            get
            {
                string styleName = "FoldoutBoldTitleCentered";
                if (!TryGetStyle(UsedSkin, styleName, out var FoldoutBoldTitleCenteredStyle))
                {
                    // Named after its key, so AddStyle also registers it in the skin even though
                    // its Foldout parent is not registered.
                    FoldoutBoldTitleCenteredStyle = new GUIStyle(Foldout)
                    {
                        name = styleName,
                        alignment = TextAnchor.MiddleCenter,
                        fontStyle = FontStyle.Bold
                    };
                    AddStyle(UsedSkin, styleName, FoldoutBoldTitleCenteredStyle);
                }
                return FoldoutBoldTitleCenteredStyle;
            }
        }

        /// <summary>
        /// Button used for grids
        /// </summary>
        public static GUIStyle GridButton
        {
            get
            {
                string styleName = "GridButton";
                if (!TryGetStyle(UsedSkin, styleName, out var gridStyle))
                {
                    // Reads GUI.skin directly, which is the same skin as UsedSkin.
                    var defaultStyle = UnityEngine.GUI.skin.button;
                    gridStyle = new GUIStyle(defaultStyle);
                    AddStyle(UsedSkin, styleName, gridStyle);
                }
                return gridStyle;
            }
        }
    }
}
