using UnityEngine;
using System;
using Rentetor.Helpers.Coroutines;
using Rentetor.Tools.IMGUI;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Rentetor.Tools
{
    public static class MatrixUtility
    {
        public static T DrawCell<T>(Rect rect, T entry, Func<T, T> onClickLeft, Func<T, T> onClickRight, Func<T, Color> getColor, Func<T, string> getLabel)
        {
            return entry;
        }
        public static T DrawCell<T>(Rect rect, T entry, Func<T, T> onClick, Func<T, Color> getColor, Func<T, string> getLabel)
        {
            return entry;
        }
    }
}
