/*
 * Immediate-mode helpers that lay out labels, toggles or buttons in rows that wrap. Each entry's
 * text is measured with the current GUI skin. When the next entry would push the row past the
 * given width, the open horizontal group is closed and a new one is begun. They must be called
 * during an OnGUI layout pass. SelectGrid builds on ToggleGrid, using a pooled state dictionary so
 * that only one entry appears on.
 */
using System;
using System.Collections.Generic;
using Rentetor.Tools.Extensions;
using Rentetor.Tools.IMGUI;
using UnityEngine;

namespace Rentetor.Tools
{
    /// <summary>
    ///     Immediate mode layouts that wrap their entries on several lines
    /// </summary>
    public static class ImguiGridLayout
    {
        public static Vector2 ScrollableLabelGrid<T>(Vector2 scroll, float width, List<T> entries)
        {
            return scroll;
        }

        public static void LabelGrid<T>(float width, List<T> entries)
        {
            LabelGrid(width, entries, null);
        }

        public static void LabelGrid<T>(float width, List<T> entries, Func<T, string> display)
        {
            // Null or empty entries, or a non-positive width, draw nothing. No horizontal group is
            // opened, so none needs closing.
            if (entries.IsNullOrEmpty() || width <= 0f) return;

            var lineWidth = 0f;
            foreach (var entry in entries)
            {
                var label = display == null ? entry.ToString() : display(entry);
                var size = UnityEngine.GUI.skin.label.CalcSize(new GUIContent(label));
                // Wraps only when the row already holds something, so an entry wider than the
                // whole width still gets its own row. For example, with width 100 and sizes 60
                // then 50: 60 + 50 = 110 > 100, so the second entry starts a new row.
                if (lineWidth > 0f && lineWidth + size.x > width)
                {
                    GUILayout.FlexibleSpace();
                    GUILayout.EndHorizontal();
                    lineWidth = 0f;
                }

                // A zero running width marks the start of a row, which is where the horizontal
                // group opens.
                if (lineWidth == 0f)
                {
                    GUILayout.BeginHorizontal();
                }

                GUILayout.Label(label);
                lineWidth += size.x;
            }

            // Closes the last row, with trailing flexible space pushing its labels to the left.
            if (entries.Count > 0)
            {
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
            }
        }

        public static void ToggleGrid<T>(float width, List<T> entries, Func<T, string> display, Dictionary<T, bool> states)
        {
            ToggleGrid(width, entries, display, states, out _);
        }

        public static bool ToggleGrid<T>(float width, List<T> entries, Func<T, string> display, Dictionary<T, bool> states, out T clicked)
        {
            clicked = default;
            var changed = false;
            if (entries.IsNullOrEmpty() || width <= 0f) return false;

            var lineWidth = 0f;
            foreach (var entry in entries)
            {
                var label = display != null ? display(entry) : entry.ToString();
                // Adds 5 to the measured button size as spacing, so rows wrap slightly earlier
                // than the raw text width would.
                var size = UnityEngine.GUI.skin.button.CalcSize(new GUIContent(label)).AddX(5f);
                if (lineWidth > 0f && lineWidth + size.x > width)
                {
                    GUILayout.FlexibleSpace();
                    GUILayout.EndHorizontal();
                    lineWidth = 0f;
                }

                if (lineWidth == 0f)
                {
                    GUILayout.BeginHorizontal();
                    // Leading flexible space here, together with trailing space at the end of the
                    // row, centres toggle rows; label and button rows have only trailing space.
                    GUILayout.FlexibleSpace();
                }

                // An entry missing from states reads as off, since TryGetValue yields false.
                states.TryGetValue(entry, out var wasOn);
                var isOn = GUILayout.Toggle(wasOn, label, RentetorGUIStyles.GridButton);
                // Only toggles that changed this pass are written back. If several change at once,
                // clicked holds the last one drawn.
                if (wasOn != isOn)
                {
                    states[entry] = isOn;
                    clicked = entry;
                    changed = true;
                }

                lineWidth += size.x;
            }

            if (entries.Count > 0)
            {
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
            }

            return changed;
        }

        public static bool SelectGrid<T>(float width, List<T> entries, T selected, Func<T, string> display, out T clicked)
        {
            // The dictionary is taken from a pool for this call only and handed back when the
            // using block ends.
            using (PoolableDictionary<T, bool>.Pool(out var states))
            {
                // Marks the current selection as on so its toggle draws pressed, and every other
                // entry defaults to off.
                if (selected != null)
                {
                    states[selected] = true;
                }

                var changed = ToggleGrid(width, entries, display, states, out clicked);
                // Clicking the entry that is already selected switches it off. clicked is reset to
                // default so that no new selection is reported, although the return value is still
                // true.
                if (clicked != null && clicked.Equals(selected))
                {
                    clicked = default;
                }

                return changed;
            }
        }

        public static bool ButtonGrid<T>(float width, IEnumerable<T> entries, out T clicked)
        {
            // The default display writes "null" for null entries instead of calling ToString on
            // them.
            return ButtonGrid(width, entries, t => t == null ? "null" : t.ToString(), out clicked);
        }

        public static bool ButtonGrid<T>(float width, IEnumerable<T> entries, Func<T, string> display, out T clicked)
        {
            if (entries.IsNullOrEmpty() || width <= 0f)
            {
                clicked = default;
                return false;
            }

            var lineWidth = 0f;
            var pressed = false;
            clicked = default;
            foreach (var entry in entries)
            {
                var label = display == null ? entry.ToString() : display(entry);
                var size = UnityEngine.GUI.skin.button.CalcSize(new GUIContent(label)).AddX(5f);
                if (lineWidth > 0f && lineWidth + size.x > width)
                {
                    GUILayout.FlexibleSpace();
                    GUILayout.EndHorizontal();
                    lineWidth = 0f;
                }

                if (lineWidth == 0f)
                {
                    GUILayout.BeginHorizontal();
                }

                // The button reports true only in the event where the click lands. If more than
                // one did, the last one drawn wins.
                if (GUILayout.Button(label))
                {
                    clicked = entry;
                    pressed = true;
                }

                lineWidth += size.x;
            }

            // Counts by enumerating entries a second time, so the sequence must give the same
            // items on every enumeration for the row groups to stay balanced.
            if (ExtensionsEnumerable.Count(entries) > 0)
            {
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
            }

            return pressed;
        }
    }
}
