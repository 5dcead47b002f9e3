/*
 * Pooled list items for picking an integer. Each item shows a value and a selected flag through
 * optional targets, and reports clicks on its button to its listeners. OnEnable hooks the button
 * to a cached callback and OnDisable unhooks it, so a disabled item raises nothing. A click
 * invokes every registered selection callback with the item itself, so one listener can serve a
 * whole pool.
 */
using Rentetor.Tools.ValueTarget;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Rentetor.Tools.GUI
{
    [System.Serializable]
    public class IntSelectorPooler : BehaviourPooler<IntSelectorItem>
    {
        public IntSelectorPooler(int initialCount) : base(initialCount) { }
    }
    
    public class IntSelectorItem : MonoBehaviour, IPoolable
    {
        [SerializeField] private IntTarget _target;
        [SerializeField] private BoolTarget _isSelected;
        [SerializeField] private LButton _button;

        private int _value;
        private bool _isSelectedValue;

        private System.Action _onSelectCallback;
        /// <summary>
        /// Created once and reused, so the same delegate instance is given to the button both when
        /// listening and when unlistening.
        /// </summary>
        private System.Action OnSelectCallback => _onSelectCallback ?? (_onSelectCallback = OnSelect);
        private System.Action<IntSelectorItem> _selectionCallback;

        /// <summary>
        /// Listener objects are kept next to the callbacks; this class only adds them and removes
        /// them.
        /// </summary>
        private System.Collections.Generic.List<UnityEngine.Object> _listeners; 
        System.Collections.Generic.List<UnityEngine.Object> Listeners => _listeners ?? (_listeners = new System.Collections.Generic.List<UnityEngine.Object>());
        
        /// <summary>
        /// The local field is passed as the fallback to the target read, and each write updates
        /// both the field and the target.
        /// </summary>
        public int Value { get => _target.SafeGetValue(_value); set  {_value = value; _target.SafeSetValue(value);}}
        public bool IsSelected { get => _isSelected.SafeGetValue(_isSelectedValue); set {_isSelectedValue = value; _isSelected.SafeSetValue(value);}}

        /// <summary>
        /// Adding the same callback twice makes it fire twice per click, and it then takes two
        /// removals to stop it.
        /// </summary>
        public void ListenSelection(Object listener, System.Action<IntSelectorItem> callback, bool toggle)
        {
            if (toggle)
            {
                _selectionCallback += callback;
                Listeners.Add(listener);
                return;
            }

            Listeners.Remove(listener);
            _selectionCallback -= callback;
        }

        private void OnEnable()
        {
            Register(true);
        }

        private void OnDisable()
        {
            Register(false);
        }

        private void Register(bool toggle)
        {
            System.EventExtensions.Listen(_button, OnSelectCallback, toggle);
        }

        private void OnSelect()
        {
_selectionCallback?.Invoke(this);
        }
        public void ResetElement()
        {
        }

        public void Prepare()
        {
        }
    }
}
