using UnityEngine;

using System;
using System.Diagnostics;

using Sirenix.OdinInspector;
using Rentetor.Tools.IMGUI;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Rentetor.Tools
{
    /// <summary>
    /// Facilitates Unity's IMGUI + some IMGUI utility.
    /// The IMGUI system exists for legacy & performance reasons and will be removed at some point.
    /// Meant for tools & test environments only
    /// </summary>
    public static class IMGUIUtility
    {
        /// <summary>
        /// Draws a text box of the GUIContent at the rect transform position within the canvas.
        /// Meant to facilitate testing.
        /// </summary>
        public static Rect GUIBox(RectTransform rectTransform, GUIContent content)
        {
            return GUIBox(rectTransform, content, CenterPivot);
        }
        private static readonly Vector2 CenterPivot = Vector2.one * 0.5f;
        private static Color _previousBackgroundColor;

        /// <inheritdoc cref="GUIBox(RectTransform,GUIContent)"/>
        public static Rect GUIBox(RectTransform rectTransform, GUIContent content, Vector2 pivot)
        {
            if (!rectTransform.TryGetComponentInParent(false, out Canvas canvas))
                return GUIBox(rectTransform.position, content, CameraUtility.main);
            if (canvas.renderMode == RenderMode.WorldSpace)
                return GUIBox(rectTransform.position, content, canvas.worldCamera);

            Rect screenRect = rectTransform.GetWorldRect();
            canvas = canvas.rootCanvas;
            Rect pixelRect = canvas.pixelRect;

            Rect imGuiRect = screenRect.ConvertToIMGUI(pixelRect);
            Vector2 boxSize = UnityEngine.GUI.skin.box.CalcSize(content);
            Vector2 pos = imGuiRect.GetPositionByPivot(pivot);

            Rect boxRect = new Rect(Vector2.zero, boxSize).SetPositionByPivot(pivot, pos);
            UnityEngine.GUI.Box(boxRect, content);
            return boxRect;
        }

        /// <summary>
        /// Draws a text box of the GUIContent at the world position provided in world space with a valid camera.
        /// Meant to facilitate testing.
        /// </summary>
        public static Rect GUIBox(Vector3 worldPosition, GUIContent content, Camera camera)
        {
            Vector2 pos = camera.WorldToScreenPoint(worldPosition);
            pos = new Vector2(pos.x, Screen.height - pos.y);

            Vector2 boxSize = UnityEngine.GUI.skin.box.CalcSize(content);
            pos -= boxSize / 2;

            Rect boxRect = new Rect(pos, boxSize);
            UnityEngine.GUI.Box(boxRect, content);
            return boxRect;
        }

        public static bool GUIButton(Vector3 worldPosition, string content, Camera camera)
        {
            return GUIButton(worldPosition, new GUIContent(content), camera);
        }
        public static bool GUIButton(Vector3 worldPosition, GUIContent content, Camera camera)
        {
            Vector2 pos = camera.WorldToScreenPoint(worldPosition);
            pos = new Vector2(pos.x, Screen.height - pos.y);

            Vector2 boxSize = UnityEngine.GUI.skin.button.CalcSize(content);
            pos -= boxSize / 2;

            return UnityEngine.GUI.Button(new Rect(pos, boxSize), content);
        }

        #region IntField
        public static int LayoutIntField(
            string label, int value, int minValue = int.MinValue, int maxValue = int.MaxValue,
            params GUILayoutOption[] options)
        {
            return LayoutIntField(new GUIContent(label), value, minValue, maxValue, options);
        }
        public static int LayoutIntField(
            GUIContent label, int value, int minValue = int.MinValue, int maxValue = int.MaxValue,
            params GUILayoutOption[] options)
        {
            using (new GUILayout.HorizontalScope())
            {
                Color red = Color.green;

                if (label != null)
                    GUILayout.Label(label);

                int order = Mathf.Clamp(Mathf.FloorToInt(Mathf.Log10(Mathf.Abs(value))), 1, 4);

                // MINUS
                for (int i = order + 1; i >= order - 1; i--)
                {
                    int changeAmount = -Mathf.FloorToInt(Mathf.Pow(10, i));
                    int minSate = -Mathf.FloorToInt(Mathf.Pow(10, i - 1));

                    if (value + minSate < minValue)
                    {
                        GUILayout.Button("-", RentetorGUIStyles.Invisible, GUILayout.Width(0));
                        continue;
                    }

                    if (value + changeAmount < minValue)
                    {
                        Color backupColor = UnityEngine.GUI.color;
                        UnityEngine.GUI.color = red;

                        if (GUILayout.Button(new GUIContent(minValue.ToString(), "Min"),
                            GUILayout.ExpandWidth(false), GUILayout.MinWidth(30)))
                            value = minValue;

                        UnityEngine.GUI.color = backupColor;
                        continue;
                    }

                    if (GUILayout.Button(changeAmount.ToString(),
                        GUILayout.ExpandWidth(false), GUILayout.MinWidth(30)))
                        value += changeAmount;
                }

                // VALUE
                if (int.TryParse(GUILayout.TextField(value.ToString(), options), out int gotValue))
                    value = gotValue;

                // PLUS
                for (int i = order - 1; i <= order + 1; i++)
                {
                    int changeAmount = Mathf.FloorToInt(Mathf.Pow(10, i));
                    int minSate = Mathf.FloorToInt(Mathf.Pow(10, i - 1));

                    if (value + minSate > maxValue)
                    {
                        GUILayout.Button("+" + changeAmount, RentetorGUIStyles.Invisible, GUILayout.Width(0));
                        continue;
                    }

                    if (value + changeAmount > maxValue)
                    {
                        Color backupColor = UnityEngine.GUI.color;
                        UnityEngine.GUI.color = red;

                        if (GUILayout.Button(new GUIContent(maxValue.ToString(), "Max"),
                            GUILayout.ExpandWidth(false), GUILayout.MinWidth(30)))
                            value = maxValue;

                        UnityEngine.GUI.color = backupColor;
                        continue;
                    }

                    if (GUILayout.Button("+" + changeAmount, GUILayout.ExpandWidth(false)))
                        value += changeAmount;
                }

                return value = Mathf.Clamp(value, minValue, maxValue);
            }
        }
        #endregion

        #region Texture
        public static void EditorLayoutDrawTexture(Texture texture)
        {
            if (texture.IsNull())
                return;

#if UNITY_EDITOR
            EditorGUILayout.Space();
            Rect rect = GUILayoutUtility.GetRect(texture.width, texture.height);
            EditorGUI.DrawPreviewTexture(rect, texture);

            rect.center = new Vector2(EditorGUIUtility.currentViewWidth / 2, rect.center.y);
            EditorGUIUtility.SetIconSize(rect.size * texture.GetTexelSize());
#endif
        }
        public static void EditorLayoutDrawTexture(Texture texture, float height)
        {
            if (texture.IsNull())
                return;

            if (texture.height == 0)
                return;

            float ratio = height / texture.height;

#if UNITY_EDITOR
            EditorGUILayout.Space();
            Rect rect = GUILayoutUtility.GetRect(texture.width * ratio, height);
            EditorGUI.DrawPreviewTexture(rect, texture);

            rect.center = new Vector2(EditorGUIUtility.currentViewWidth / 2, rect.center.y);
            EditorGUIUtility.SetIconSize(rect.size);
#endif
        }

        [Conditional("UNITY_EDITOR")]
        public static void EditorLayoutDrawTexture(Texture texture, float height, float width)
        {
#if UNITY_EDITOR
            EditorGUILayout.Space();
            Rect rect = GUILayoutUtility.GetRect(width, height);
            EditorGUI.DrawPreviewTexture(rect, texture);

            rect.center = new Vector2(EditorGUIUtility.currentViewWidth / 2, rect.center.y);
            EditorGUIUtility.SetIconSize(rect.size);
#endif
        }
        #endregion

        #region Color
        public static void PushBackgroundColor(Color color)
        {
            _previousBackgroundColor = UnityEngine.GUI.backgroundColor;
            UnityEngine.GUI.backgroundColor = color;
        }
        public static void PopBackgroundColor()
        {
            UnityEngine.GUI.backgroundColor = _previousBackgroundColor;
        }
        #endregion

        public static void ClearEditorSelection()
        {
#if UNITY_EDITOR
            Selection.activeObject = null;
#endif
        }

        public static bool SelectButton(string content, bool isSelected, params GUILayoutOption[] options)
        {
            return SelectButton(new GUIContent(content), isSelected, options);
        }
        public static bool SelectButton(GUIContent content, bool isSelected, params GUILayoutOption[] options)
        {
            return (GUILayout.Toggle(isSelected, content, RentetorGUIStyles.ButtonToggle, options) && !isSelected);
        }
        public static bool Toggle(string label, bool initialValue, PoolableWrapper<bool> value, params GUILayoutOption[] options)
        {
            bool res = GUILayout.Toggle(initialValue, label, UnityEngine.GUI.skin.button, options);
            if (value != null)
                value.value = res;
            return res != initialValue;
        }
        public static bool Toggle(string label, bool initialValue, out bool value, params GUILayoutOption[] options)
        {
            using (PoolableWrapper<bool> v = PoolableWrapper<bool>.Pool())
            {
                bool changed = Toggle(label, initialValue, v, options);
                value = v.value;
                return changed;
            }
        }
        public static bool Toggle(string label, bool initialValue, params GUILayoutOption[] options)
        {
            return Toggle(label, initialValue, null, options);
        }
        public static void GameObjectActiveToggleButton(this Component component, string label)
        {
            if (component.IsNull())
            {
                GUILayout.Label("Requested component is null");
                return;
            }

            if (IMGUIUtility.Toggle(label, component.SafeGetGameobjectActiveSelf()))
                component.ToggleActive();
        }

        #region Foldout
        public static bool Foldout(bool isVisible, string label)
        {
            return GUILayout.Toggle(isVisible, label, RentetorGUIStyles.ButtonToggle);
        }
        public static bool Foldout(bool isVisible, string label, Action draw)
        {
            using (IMGUIUtility.BoxScope _ = new IMGUIUtility.BoxScope(label, true))
            {
                bool result = Foldout(isVisible, label);
                if (result)
                    draw?.Invoke();
                return result;
            }
        }
        public static bool Foldout(bool isVisible, string label, Color backgroundColor, Action draw)
        {
            using (IMGUIUtility.BackgroundColorScope _ = new IMGUIUtility.BackgroundColorScope(backgroundColor))
            {
                return Foldout(isVisible, label, draw);
            }
        }
        public static void Foldout(PoolableWrapper<bool> isVisible, string label, Color backgroundColor, Action draw)
        {
            isVisible.value = Foldout(isVisible.value, label, backgroundColor, draw);
        }
        #endregion

        #region StructUtility
        public struct BackgroundColorScope : IDisposable
        {
            static Color _previousBackgroundColor;
            public BackgroundColorScope(Color color)
            {
                _previousBackgroundColor = UnityEngine.GUI.backgroundColor;
                UnityEngine.GUI.backgroundColor = color;
            }
            public void Dispose()
            {
                UnityEngine.GUI.backgroundColor = _previousBackgroundColor;
            }
        }
        public struct ColorScope : IDisposable
        {
            static Color _previousColor;
            public ColorScope(Color color)
            {
                _previousColor = UnityEngine.GUI.color;
                UnityEngine.GUI.color = color;
            }
            public void Dispose()
            {
                UnityEngine.GUI.color = _previousColor;
            }
        }
        public struct BoxScope : IDisposable
        {
            public static BoxScope NoLabel => new BoxScope();

            public BoxScope(string label = null, bool centerLabel = false, params GUILayoutOption[] options) { }
            public BoxScope(params GUILayoutOption[] options) : this(null, false, options) { }
            public void Dispose() { }
        }
        public class HandlesScope : IDisposable
        {
            public HandlesScope() { }
            public void Dispose() { }
        }
        public class CenteredHorizontalGroup : IPoolable, IDisposable
        {
            public static CenteredHorizontalGroup Pool()
            {
                return StaticPooler<CenteredHorizontalGroup>.Get();
            }
            public void Prepare()
            {
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
            }
            public void ResetElement()
            {
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
            }
            public void Dispose()
            {
                StaticPooler.Free(this);
            }
        }
        #endregion
    }
}
