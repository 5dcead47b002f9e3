/*
 * Applies a camera value to a canvas's worldCamera, doing nothing when no canvas is set, and
 * reports that property as driven along with whatever the base target reports.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
    using Rentetor.Tools.PropertyDriver;
    using Rentetor.Tools.ValueTarget;

    internal class CameraTargetCanvas : CameraTarget
    {
        [SerializeField]
        private Canvas _canvas = null;

        protected override void UpdateTarget(Camera value)
        {
            if (_canvas.IsNull()) return;

            _canvas.worldCamera = value;
        }

        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            base.FillDrivenProperty(tracked);

            tracked.Add((_canvas, UnityPropertyPaths.GetSetterPropertyPath(nameof(Canvas.worldCamera))));
        }
    }
}
