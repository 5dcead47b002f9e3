/*
 * Concrete selectable UI types that take their selection from a Reference<T> and push each
 * instance to an array of element views. SelectableUI<T, TRef, TElt> listens to the reference and
 * forwards its object to every view. SelectableAssetUI substitutes a serialized default when
 * Safe() yields null. SelectableUIBride copies whatever a source selectable holds into a target
 * selectable each time the source raises its change callback.
 */
using System.Collections.Generic;
using Rentetor.Tools.References;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
    public class SelectableUI<T, TRef, TElt> : SelectableUI<T> where T : class, IUpdateable where TRef : Reference<T> where TElt : SelectableUiElement<T>
    {
        [SerializeField] protected TRef         _selectedInstance;
        [SerializeField] private   TElt[]       _views;

        protected override void   SetupInstance(T instance) 
        {
            foreach (TElt view in _views)
            {
                // A null slot is logged and skipped so the remaining views still update.
                if (view.IsNull())
                {
                    Debug.LogWarning($"The view \"{view}\" is null in the selectable {this}", this);
                    continue;
                }

                view.SetInstance(instance);
            }
        }

        protected override void Register      (bool toggle)   
        {
            _selectedInstance.Listen(this, OnSelectionChanged, toggle); 
        }

        protected override void     OnSelection() => SetUpFromReference();
        private void           SetUpFromReference() => SetInstance(_selectedInstance.SafeGetObject());

        /// <summary>
        /// Collects the TElt views found in children, minus those already listed by other
        /// selectables of this type found there, so no view is driven by two selectables. Both
        /// lists are pooled and released once the array is built.
        /// </summary>
        private void GetAllViewsInChildren()
        {
            using (this.PoolComponentsInChildren(true, out List<SelectableUI<T, TRef, TElt>> selectables))
            using (this.PoolComponentsInChildren(true, out List<TElt> views))
            {
                selectables.Remove(this);

                foreach (SelectableUI<T, TRef, TElt> selectable in selectables)
                    views.RemoveRange(selectable._views);

                _views = views.ToArray();
            }
        }
    }

    public class SelectableAssetUI<T, TRef, TElt> : SelectableUI<T, TRef, TElt> where T : Object, IUpdateable      where TRef : Reference<T>               where TElt : SelectableUiElement<T> 
    {
        [SerializeField] private T             _default;

        protected override T OverrideInstance(T instance)
        {
            // When Safe() yields null for the incoming instance, the serialized _default is
            // returned instead.
            instance = base.OverrideInstance(instance).Safe();
            return instance == null ? _default : instance;
        }
    }

    public class SelectableUIBride<T, TRef, TElt, TUI> : MonoBehaviour where T : class, IUpdateable where TRef : Reference<T> where TElt : SelectableUiElement<T> where TUI : SelectableUI<T, TRef, TElt>
    {
        [SerializeField] private TUI _source;
        [SerializeField] private TUI _target;

        private System.Action _onSourceChangeCallback;
        private System.Action OnSourceChangeCallback => _onSourceChangeCallback ??= OnSourceChange;

        #region Life Cycles
        private void Awake()
        {
            Register(true);
            // The first call copies the source's current instance to the target without waiting
            // for a change.
            OnSourceChange();
        }

        private void OnDestroy()
        {
            Register(false);
        }
        #endregion

        #region Callback
        private void Register(bool toggle)
        {
            _source.RegisterUpdateCallback(OnSourceChangeCallback, toggle);
        }

        protected virtual void OnSourceChange(T newinstance) { }
        private void OnSourceChange()
        {
            T instance = _source.GetInstance();
            _target.SetInstance(instance);

            // Subclasses override OnSourceChange(T) to react after the target has been updated.
            OnSourceChange(instance);
        }
        #endregion Callback
    }
}
