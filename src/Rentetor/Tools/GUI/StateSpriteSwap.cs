/*
 * While its state is on, copies a sprite from a getter to a target. On entry it subscribes to the
 * getter and applies the current sprite, and each later change is applied until the state goes off
 * and unsubscribes. Nothing is restored on off, so the target keeps the last sprite.
 */
using System;
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using Values;
namespace Rentetor.Tools.GUI
{
    [AddComponentMenu("Rentetor/GUI/" + "StateComponent/" + "StateSpriteSwap")]

    internal class StateSpriteSwap : StateComponent
    {
        [SerializeField] private SpriteTargetGetter _getter = null;
        [SerializeField] private SpriteTarget _target = null;

        private Action<Sprite> _onGetterChangeCallback;
        /// <summary>
        /// Cached so registering and unregistering hand the getter the same delegate.
        /// </summary>
        private Action<Sprite> OnGetterChangeCallback => _onGetterChangeCallback ?? (_onGetterChangeCallback = OnGetterChange);
        protected override void StateInit() {}

        protected override void StateOn()
        {
            RegisterGetter(true);
            // Applies the current sprite right away instead of waiting for the next change.
            ApplyValue(_getter.GetValue());
        }

        protected override void StateOff()
        {
            RegisterGetter(false);
        }

        private void ApplyValue(Sprite value)
        {
            _target.SafeSetValue(value);
        }
        
        private void RegisterGetter(bool toggle)
        {
            _getter.Register(this, OnGetterChangeCallback, toggle);
        }

        private void OnGetterChange(Sprite value)
        {
            ApplyValue(value);
        }

        private void CreateGetter()
        {
            _getter = gameObject.AddComponentEx<SpriteTargetGetter>();
        }
    }
}
