/*
 * Component base that applies a value from a serialized value reference to some target through
 * UpdateTarget, and listens to the shared value behind it so the target stays current. OnEnable
 * applies the value, subscribes, and then runs the AdditionalRegister and OnAfterOnEnable hooks.
 * OnDisable runs the hooks first and unsubscribes last. UpdateableValueTarget also listens to the
 * value object itself.
 */
using System;
using System.Diagnostics.Contracts;
using Rentetor.Tools.Extensions;
using Rentetor.Tools.GUI;
using Rentetor.Tools.PropertyDriver;
using Rentetor.Tools.References;
using UnityEngine;
using UnityEngine.EventSystems;
using Values;

namespace Rentetor.Tools.ValueTarget
{
    [ExecuteAlways]
    public abstract class ValueTarget<T, TValue, TValueRef> : ValueTarget<T>,
                                                              IPoolable, IDrivenPropertyRelease, IExecuteInEditor where TValueRef : SerializedValueReference<T, TValue> where TValue : Reference, IReference<T>
    {
        [SerializeField] protected TValueRef _valueRef;

        private Action _onValueChangedCallback;
        /// <summary>
        /// Cached so that subscribing and unsubscribing pass the same delegate.
        /// </summary>
        protected Action OnValueChangedCallback => _onValueChangedCallback ?? (_onValueChangedCallback = OnValueChanged);

        private Action<T> _onTValueChangedCallback;
        /// <summary>
        /// Adapts Action&lt;T&gt; sources by ignoring the argument and reading the value again.
        /// </summary>
        protected Action<T> OnTValueChangedCallback => _onTValueChangedCallback ?? (_onTValueChangedCallback = _ => OnValueChanged());

        private TValue _registeredSharedValue;

        protected override void OnEnable()
        {
            if (this.SafeCanExecute() == false) { return; }
            base.OnEnable();
            UpdateTarget(_valueRef.SafeGetOrDefault());
            RegisterSharedValue(true);
            AdditionalRegister(true);
            OnAfterOnEnable();
        }

        protected virtual void AdditionalRegister(bool toggle) { }

        protected virtual void OnAfterOnEnable() { }

        protected abstract void UpdateTarget(T value);

        /// <summary>
        /// Ignored while inactive. Otherwise it applies the value again and restores the shared
        /// subscription that SetValue may have dropped.
        /// </summary>
        protected void OnValueChanged()
        {
            if (this.SafeCanExecute() == false || IsActive() == false) { return; }
            UpdateTarget(_valueRef.SafeGetOrDefault());
            RegisterSharedValue(true);
        }

        protected virtual void OnBeforeOnDisable() { }

        protected override void OnDisable()
        {
            if (this.SafeCanExecute() == false) { return; }
            base.OnDisable();
            OnBeforeOnDisable();
            AdditionalRegister(false);
            RegisterSharedValue(false);
        }

        /// <summary>
        /// The fixed value is stored even while inactive, and OnEnable applies it later. When
        /// active it is applied at once, after unsubscribing from the shared value so that its
        /// changes stop reaching this target.
        /// </summary>
        public override void SetValue(T value)
        {
            if (this.SafeCanExecute() == false) { return; }
            if (_valueRef == null) { return; }
            _valueRef.SetFixed(value);
            if (IsActive() == false) { return; }
            RegisterSharedValue(false);
            UpdateTarget(value);
        }

        public override T GetValue() => _valueRef.SafeGetOrDefault();

        public override string ToString() => $"{name} | Value = {GetValue()}";

        protected virtual bool ExecuteInEditor => true;

        /// <summary>
        /// The subscription follows the active state, and the value is applied only when active.
        /// </summary>
        protected void OnValueRefChanged()
        {
            RegisterSharedValue(IsActive());
            if (IsActive() == false) { return; }
            OnValueChanged();
        }

        /// <summary>
        /// _registeredSharedValue is passed by ref so ListenValueRef can track the subscribed
        /// shared value between calls.
        /// </summary>
        protected void RegisterSharedValue(bool toggle) =>
            _valueRef.ListenValueRef(this, OnValueChangedCallback, ref _registeredSharedValue, toggle);

        public void ResetElement() => SetValue(default);

        public void Prepare()
        {
        }

        bool IExecuteInEditor.CanExecuteInEditor() => ExecuteInEditor;

        /// <summary>
        /// Applies the current value again when a driven property is released.
        /// </summary>
        public void ReleaseDrivenProperty(SDrivenProperty property)
        {
            OnValueChanged();
        }
    }

    public abstract class UpdateableValueTarget<T, TValue, TValueRef> : ValueTarget<T, TValue, TValueRef>
        where T : IUpdateableObject
        where TValue : Reference, IReference<T>
        where TValueRef : SerializedValueReference<T, TValue>
    {
        private T _registered;

        /// <summary>
        /// Listen takes the registered object by ref. A false result ends here; otherwise the
        /// object held before the call goes to RegisterTarget(false) and the one held now, if any,
        /// goes to RegisterTarget(true).
        /// </summary>
        protected override void UpdateTarget(T value)
        {
            var oldObject = _registered;
            if (value.Listen(ref _registered, this, OnValueChangedCallback, IsActive()) == false) { return; }
            if (oldObject != null) { RegisterTarget(oldObject, false); }
            if (_registered == null) { return; }
            RegisterTarget(_registered, true);
        }

        protected virtual void RegisterTarget(T value, bool toggle)
        {
        }
    }
}
