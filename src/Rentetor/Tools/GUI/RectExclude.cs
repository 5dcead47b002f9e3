/*
 * Produces the world rect of a source RectTransform with the incoming rects cut out of it, each
 * rect grown by _padding first. The source is the RectMaster held by _sourceRect, or the parent
 * RectTransform when there is none. A change to the reference or to that master's rect fires
 * OnRectChangeCallback.
 */
using System.Collections.Generic;
using UnityEngine;
using Values;

namespace Rentetor.Tools.GUI
{
    [ExecuteAlways]
    [RequireComponent(typeof(RectTransform))]
    internal class RectExclude : RectOperator
    {
        [SerializeField] private RectMasterValueReference _sourceRect;
        [SerializeField] private RectOffset               _padding;
        private                  RectMasterReference      _registeredSourceRef;
        private                  RectMaster               _registeredSource;
        /// <summary>
        /// The subscription moves to a new master only when the resolved master differs from the
        /// current one, so the callback is never added twice to the same master.
        /// </summary>
        protected override void AdditionnalRegister(bool toggle)
        {
            base.AdditionnalRegister(toggle);
            var callback = OnRectChangeCallback;
            _sourceRect.ListenValueRef(this, callback, ref _registeredSourceRef, toggle);
            if (!toggle)
            {
                _registeredSource.Safe()?.RegisterUpdateCallback(this, callback, false);
                _registeredSource = null;
                return;
            }
            var sourceRef = _sourceRect.SafeGetOrDefault();
            if (_registeredSource == sourceRef)
            {
                return;
            }
            _registeredSource.Safe()?.RegisterUpdateCallback(this, callback, false);
            _registeredSource = sourceRef;
            _registeredSource.Safe()?.RegisterUpdateCallback(this, callback, true);
        }
        protected override bool TryPerformRect(List<Rect> rects, out Rect worldRect)
        {
            var source = _registeredSource.Safe()?.Master;
            worldRect = Rect.zero;
            if (source.IsNull())
            {
                source = transform.parent as RectTransform;
                if (source.IsNull())
                {
                    return false;
                }
            }
            // Rects are removed one at a time, so each cut applies to the result of the previous
            // one; with no rects, the whole source rect is returned.
            worldRect = source.GetWorldRect();
            if (rects.IsNullOrEmpty())
            {
                return true;
            }

            foreach (var forbiden in rects)
            {
                var real = forbiden.Add(_padding);
                worldRect = worldRect.Remove(real);
            }
            return true;
        }
    }
}
