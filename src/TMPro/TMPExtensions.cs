/*
 * Helpers for TextMeshPro text, input fields and style sheets that tolerate a null target. The
 * static constructor looks up the style sheet's non-public "styles" property once through
 * reflection and compiles a getter for it, which Internal_GetStyles uses. The other helpers return
 * early when their target is null and otherwise pass the work to shared extension methods.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Rentetor.Tools;
using Rentetor.Tools.Extensions;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Values;

namespace TMPro
{
    public static class TMPExtensions
    {
        /// <summary>
        /// Stays null when the property lookup finds nothing, which makes Internal_GetStyles throw.
        /// </summary>
        private static readonly ValueGetter<TMP_StyleSheet, List<TMP_Style>>? TMP_Sheet_Styles;

        static TMPExtensions()
        {
            if (typeof(TMP_StyleSheet).GetProperty("styles", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) is PropertyInfo styles)
            {
                TMP_Sheet_Styles = EmitUtilities.CreateInstancePropertyGetter<TMP_StyleSheet, List<TMP_Style>>(styles);
            }
        }

        public static void SafeSetText(this TMP_Text text, string toDisplay)
        {
            if (text == null)
            {
                return;
            }

            text.text = toDisplay;
            // Requests a layout rebuild on the text's RectTransform after the content changes.
            text.rectTransform.SafeRequestRebuildLayout();
        }
        public static void SetColor(this TMP_Text text, ColorValue color)
        {
            // Only the color asset is checked here; the text is passed on to SafeSetColor without
            // a null check.
            if (color == null)
            {
                return;
            }
            text.SafeSetColor(color.GetValue);
        }
        public static void SetColor(this TMP_Text text, Color color)
        {
            if (text == null)
            {
                return;
            }
            text.SafeSetColor(color);
        }

        public static void ListenSubmit(this TMP_InputField inputField, UnityAction<string> listener, bool listen)
        {
            if (inputField == null)
            {
                return;
            }
            // The listen flag goes unchanged to the event's Listen helper.
            inputField.onSubmit.Listen(listener, listen);
        }

        public static void ListenEndEdit(this TMP_InputField inputField, UnityAction<string> listener, bool listen)
        {
            if (inputField == null)
            {
                return;
            }
            inputField.onEndEdit.Listen(listener, listen);
        }

        public static List<TMP_Style>? Internal_GetStyles(this TMP_StyleSheet? sheet)
        {
            if (sheet.IsNull())
            {
                return null;
            }
            if (TMP_Sheet_Styles == null)
            {
                throw new NotSupportedException("Could not find the field 'styles' in the class TMP_StyleSheet; cannot get internal Styles list.");
            }
            // Returns the list that the compiled getter reads from the sheet's styles property.
            return TMP_Sheet_Styles(ref sheet);
        }
    }
}
