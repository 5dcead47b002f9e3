/*
 * A poolable page entry that exposes its page index through an IntTarget. It forwards change
 * notifications from an optional item-root component to its own subscribers.
 */
using Rentetor.Tools.ValueTarget;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using Values;

namespace Rentetor.Tools.GUI
{
    [ExecuteAlways]
    public class PageItem : AOnTransformChildrenChangedComponent, IPoolable
    {
        [SerializeField] private IntTarget _pageIndex;
        [SerializeField, SerializeSelector] private OnTransformChildrenChangedComponent _itemRoot;

        public int PageIndex
        {
            get => _pageIndex.SafeGetValue();
            set => _pageIndex.SafeSetValue(value);
        }

        /// <summary>
        /// Falls back to this transform when no item root is set.
        /// </summary>
        public Transform ItemRoot => _itemRoot.Safe()?.transform ?? transform;

        protected override void Register(bool toggle)
        {
            // Without an item root nothing is registered, so only this component's own child
            // changes and enable/disable notify subscribers.
            _itemRoot.Safe()?.RegisterUpdateCallback(this, OnComponentsChangeCallback, toggle);
        }

        public void Prepare()
        { }

        public void ResetElement()
        { }
    }
}
