/*
 * Uses an incoming string as an id to pick a component from a list, falls back to a default, and
 * hands the pick to the subclass. The three-parameter form treats the picked component as a
 * getter. It moves its change subscription from the previous getter to the new one, copies the
 * getter's current value to a target, and then keeps forwarding every later change.
 */
using Rentetor.Tools.PropertyDriver;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.TextCore;

namespace Rentetor.Tools.ValueTarget
{
    using static ExecuteAlways;

    /// <summary>
    /// Base class to get a target, using string as search parameter
    /// </summary>
    public abstract class StringTargetComponentFromList<TComponent> : StringTarget where TComponent : Component
    {
        [SerializeField] private TComponent _default = null;
        [SerializeField] private List<TComponent> _list = null;

        protected abstract void UpdateTarget(TComponent component);

        protected override void UpdateTarget(string value)
        {
            // The id comparison uses the invariant culture. When no match is reported, _default is
            // used, and it may itself be null.
            if (_list.TryGetComponentById(value, out TComponent component, StringComparison.InvariantCulture) == false) component = _default;
            UpdateTarget(component);
        }
    }

    public abstract class StringTargetComponentFromList<TGetter, TTarget, T> : StringTargetComponentFromList<TGetter>
        where TGetter : ValueTarget<T>, ITargetGetter<T>
        where TTarget : ValueTarget<T>
    {
        [SerializeField] private TTarget _target = null;

        /// <summary>
        /// The delegate is cached, so registering and unregistering reuse one instance instead of
        /// allocating a new one each time.
        /// </summary>
        private Action<T> _onGetterChangeCallback = null;
        private TGetter _registered = null;
        private Action<T> OnGetterChangeCallback => _onGetterChangeCallback ?? (_onGetterChangeCallback = OnGetterChange);

        protected override void UpdateTarget(TGetter component)
        {
            if (_registered != component)
            {
                // Unsubscribing from the previous getter before replacing the reference keeps the
                // old getter from calling back after the switch.
                _registered.SafeRegister(this, OnGetterChangeCallback, false);
                _registered = component;
                _registered.SafeRegister(this, OnGetterChangeCallback, true);
            }

            // Pushes the getter's current value right away, even when the getter didn't change.
            OnGetterChange(component.SafeGetValue());
        }

        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            base.FillDrivenProperty(tracked);
            // The forwarded-to target's setter is declared driven.
            tracked.Add(_target.GetDrivenPropertySetValue());
        }

        private void OnGetterChange(T value)
        {
            _target.SafeSetValue(value);
        }
    }
}
