// Stand-in for UnityEngine.DrivenRectTransformTracker and DrivenTransformProperties (Unity's UI
// geometry): records which object drives which properties of a RectTransform (an editor lock in Unity).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum DrivenTransformProperties
    {
        None = 0,
        All = ~0,
        AnchoredPositionX = 1 << 1,
        AnchoredPositionY = 1 << 2,
        AnchoredPositionZ = 1 << 3,
        Rotation = 1 << 4,
        ScaleX = 1 << 5,
        ScaleY = 1 << 6,
        ScaleZ = 1 << 7,
        AnchorMinX = 1 << 8,
        AnchorMinY = 1 << 9,
        AnchorMaxX = 1 << 10,
        AnchorMaxY = 1 << 11,
        SizeDeltaX = 1 << 12,
        SizeDeltaY = 1 << 13,
        PivotX = 1 << 14,
        PivotY = 1 << 15,
        AnchoredPosition = AnchoredPositionX | AnchoredPositionY,
        AnchoredPosition3D = AnchoredPositionX | AnchoredPositionY | AnchoredPositionZ,
        Scale = ScaleX | ScaleY | ScaleZ,
        AnchorMin = AnchorMinX | AnchorMinY,
        AnchorMax = AnchorMaxX | AnchorMaxY,
        Anchors = AnchorMin | AnchorMax,
        SizeDelta = SizeDeltaX | SizeDeltaY,
        Pivot = PivotX | PivotY
    }

    public struct DrivenRectTransformTracker
    {
        private List<RectTransform> _tracked;

        /// <summary>
        /// Empty here; the Unity editor records driven changes for undo.
        /// </summary>
        public static void StartRecordingUndo()
        {
        }

        public static void StopRecordingUndo()
        {
        }

        // Marks rectTransform as driven by driver for the given properties (added to what it had).
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties)
        {
            if (rectTransform == null)
            {
                return;
            }

            _tracked ??= new List<RectTransform>();
            if (!_tracked.Contains(rectTransform))
            {
                _tracked.Add(rectTransform);
            }

            DrivenTransformProperties properties = rectTransform.drivenByObject == driver
                ? rectTransform.drivenProperties | drivenProperties
                : drivenProperties;
            rectTransform.SetDriven(driver, properties);
        }

        // Releases every RectTransform this tracker drives.
        public void Clear()
        {
            if (_tracked == null)
            {
                return;
            }

            foreach (var rectTransform in _tracked)
            {
                if (rectTransform != null)
                {
                    rectTransform.SetDriven(null, DrivenTransformProperties.None);
                }
            }

            _tracked.Clear();
        }

        /// <summary>
        /// revertValues is ignored here; Unity's editor can restore earlier values.
        /// </summary>
        public void Clear(bool revertValues)
        {
            Clear();
        }
    }
}
