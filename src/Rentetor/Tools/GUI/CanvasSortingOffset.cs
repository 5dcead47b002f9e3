/*
 * Places one or more canvases a fixed number of sorting orders above the nearest sorting-relevant
 * canvas around them. On enable, on parent change and on canvas hierarchy change, it finds that
 * base canvas and writes overrideSorting and sortingOrder on _target and each of _targets. It also
 * runs in edit mode, and it reports those two properties on each canvas as driven.
 */
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rentetor.Tools.GUI
{
    [ExecuteAlways]
    internal class CanvasSortingOffset : UIBehaviour, IPropertyDriverObject
    {
        [SerializeField]
        private Canvas _target = null;

        [SerializeField]
        private List<Canvas> _targets = null;
        
        [SerializeField]
        private int _sortingOffset = 0;
        
        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateOffset();
        }

        protected override void OnTransformParentChanged()
        {
            base.OnTransformParentChanged();
            UpdateOffset();
        }
        
        protected override void OnCanvasHierarchyChanged()
        {
            base.OnCanvasHierarchyChanged();
            UpdateOffset();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }
        
        private void UpdateOffset()
        {
            if (IsActive() == false) return;

            var baseCanvas = GetBasedCanvas(_target);
            if (baseCanvas.IsNull()) return;

            SetOffset(baseCanvas, _target);
            // _targets are only handled when _target is set.
            if (_target.IsNull() || _targets.IsNullOrEmpty()) return;

            foreach (var target in _targets)
            {
                SetOffset(baseCanvas, target);
            }
        }

        
        /// <summary>
        /// Walks the active canvases from this object upward, skipping target, and returns the
        /// first that is a root canvas or overrides sorting. If none is found it returns target,
        /// which SetOffset then ignores.
        /// </summary>
        private Canvas GetBasedCanvas(Canvas target)
        {
            using (var poolable = PoolableList<Canvas>.Pool())
            {
                GetComponentsInParent(false, poolable.List);
                foreach (var canvas in poolable.List)
                {
                    if (canvas == target) continue;
                    
                    if (canvas.isRootCanvas) return canvas;
                    if (canvas.overrideSorting) return canvas;
                }

                return target;
            }
        }

        private void SetOffset(Canvas basedCanvas, Canvas targetCanvas)
        {
            // Skipped when the base is the target itself, which would otherwise offset its own
            // order.
            if (targetCanvas.IsNull() || basedCanvas == targetCanvas) return;

            targetCanvas.overrideSorting = true;
            // Example: a base order of 10 and an offset of 2 give order 12.
            targetCanvas.sortingOrder = basedCanvas.sortingOrder + _sortingOffset;
        }

        public void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            FillDrivenProperty(tracked, _target);
            if (_target == null || _targets.IsNullOrEmpty()) return;

            foreach (var target in _targets)
            {
                FillDrivenProperty(tracked, target);
            }
        }
        
        public void FillDrivenProperty(HashSet<SDrivenProperty> tracked, Canvas canvas)
        {
            tracked.Add((canvas, UnityPropertyPaths.GetSetterPropertyPath(nameof(canvas.overrideSorting))));
            tracked.Add((canvas, UnityPropertyPaths.GetSetterPropertyPath(nameof(canvas.sortingOrder))));
        }

        private Canvas BaseCanvas => GetBasedCanvas(_target);
    }
}
