/*
 * Draws a row of buttons, one per added tab, in insertion order. The last clicked tab stays
 * current and is drawn below a small gap. Current starts null, so no tab content appears until a
 * button has been pressed once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools
{
    /// <summary>
    ///     Immediate mode group of tabs, drawing the selected one
    /// </summary>
    public class TabGroup
    {
        private Tab Current { get; set; }

        private List<Tab> Tabs { get; set; } = new List<Tab>(10);

        public void AddTab(Action draw, string message = null, string details = null)
        {
            var tab = new Tab(draw, message, details);
            Tabs.Add(tab);
        }

        public void Draw()
        {
            using (IMGUIUtility.BoxScope.NoLabel)
            {
                // Select returns the clicked tab, or the previous Current when nothing was clicked
                // in this pass.
                Current = Select();
                if (Current != null)
                {
                    HorizontalSeparator();
                    Current.Draw();
                }
            }
        }

        private Tab Select()
        {
            using (new GUILayout.HorizontalScope())
            {
                foreach (var tab in Tabs)
                {
                    if (GUILayout.Button(tab.ToString()))
                    {
                        // Returning here still disposes the horizontal scope through the using
                        // block, which ends the button row.
                        return tab;
                    }
                }
            }

            return Current;
        }

        private void HorizontalSeparator()
        {
            // The separator is just a 2-pixel vertical gap.
            GUILayout.Space(2f);
        }
    }
}
