/*
 * One page of a TabGroup: a draw callback plus an optional message and details shown above a
 * scroll view of the callback's output. The title is fixed at construction from the callback's
 * method name, and "None" is used when there is no callback or the name is blank.
 */
using System;
using UnityEngine;

namespace Rentetor.Tools
{
    internal class Tab
    {
        private Action _draw;
        private string _message;
        private string _details;
        private string _title;
        private Vector2 _scroll;

        public Tab(Action draw, string message, string details)
        {
            _draw = draw;
            _message = message;
            _details = details;
            // The title is computed once. Replacing _draw later would not change the title.
            _title = GetTitle();
        }

        public void Draw()
        {
            DrawMessage();
            // Each tab keeps its own scroll position across GUI passes.
            _scroll = GUILayout.BeginScrollView(_scroll);
            _draw?.Invoke();
            GUILayout.EndScrollView();
        }

        public override string ToString()
        {
            return !_title.IsNullOrWhitespace() ? _title : "None";
        }

        private string GetTitle()
        {
            if (_draw == null) return "None";
            return _draw.Method.Name;
        }

        private void DrawMessage()
        {
            // Details appear only when there is a non-blank message; details on their own are
            // never drawn.
            if (_message.IsNullOrWhitespace()) return;

            GUILayout.Label(_message);
            GUILayout.Label(_details);
        }
    }
}
