/*
 * Drives a helper-icon display for an input action. It looks up the action's current control in a
 * helper table, filtered by a mask, then pushes an enabled flag, an icon sprite and a label string
 * into serialized value targets, and forwards the action reference to another target. UpdateTarget
 * is the entry point, called directly or through the overload that filters change notifications.
 * Before each lookup that finds a helper loads a new icon through Addressables, it releases the
 * sprite from the previous lookup, and OnDisable releases the last one. The private View, Control
 * and Controls members expose the same lookup for inspector display.
 */
using Rentetor.Attributes.Drawers;
using Rentetor.Tools.Extensions;
using Rentetor.Tools.PropertyDriver;
using Rentetor.Tools.ValueTarget;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.InputSystem;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Rentetor.Tools.Inputs
{
    internal class InputActionHelperIconView : InputActionTarget
    {
        /// <summary>
        /// Assigning either target replaces the whole target object and calls OnValueChanged so the
        /// view refreshes against it.
        /// </summary>
        public SpriteTarget Sprite { get => _sprite; set { _sprite = value; OnValueChanged(); } }
        public StringTarget String { get => _string; set { _string = value; OnValueChanged(); } }

        /// <summary>
        /// True only while _spriteLoadOperation holds a valid handle that UnloadSprite still has to
        /// release.
        /// </summary>
        [NonSerialized] private bool _hasSpriteLoadOperation;
        private AsyncOperationHandle<Sprite> _spriteLoadOperation;

        [SerializeField] private SInputMask _mask;
        [SerializeField] private InputControlHelperTable _helperTable;

        [SerializeField] private BoolTarget _isEnable;
        [SerializeField] private SpriteTarget _sprite;
        [SerializeField] private StringTarget _string;
        [SerializeField] private InputActionTarget _target;

        protected override void OnDisable()
        {
            UnloadSprite();

            base.OnDisable();
        }
        protected override void UpdateTarget(InputAction action)
        {
            // With no helper for the current control, the view stays enabled outside play mode and
            // the target is cleared; in play mode the view is disabled but the target still
            // receives the action reference.
            if (!TryGetHelper(action, out InputControl control, out InputControlHelperTable.SInputControlIcon helper))
            {
                _isEnable.SafeSetValueIfChange(this.SafeIsPlaying()== false);
                _target.SafeSetValueRef(this.SafeIsPlaying() == true ? _valueRef : null);
                return;
            }
            // Releases the previous icon before loading a new one, so each lookup holds at most
            // one Addressables handle.
            UnloadSprite();
            // Outside play mode the view is always shown; in play mode it mirrors whether the
            // action is enabled.
            _isEnable.SafeSetValue(this.SafeIsPlaying()== false || action.SafeIsEnabled());
            _target.SafeSetValueRef(_valueRef);

            if (helper.TryGetIcon(action, control, out AssetReferenceAtlasedSprite sprite))
            {
                // WaitForCompletion loads the sprite synchronously, so it is available before the
                // method returns; the flag is set only when the handle is valid, which tells
                // UnloadSprite whether there is anything to release.
                _spriteLoadOperation = Addressables.LoadAssetAsync<Sprite>(sprite.RuntimeKey);
                _spriteLoadOperation.WaitForCompletion();
                _hasSpriteLoadOperation = _spriteLoadOperation.IsValid();
                _sprite.SafeSetValueIfChange(_spriteLoadOperation.Result);
            }
            else
            {
                _sprite.SafeSetValueIfChange(null);
            }

            // A missing string falls back to empty rather than null.
            if (helper.TryGetString(action, control, out string str))
            {
                _string.SafeSetValueIfChange(str);
            }
            else
            {
                _string.SafeSetValueIfChange(string.Empty);
            }
        }
        protected override void UpdateTarget(InputAction action, InputActionChange change)
        {
            // Only enable and disable notifications for the action or its map, which the enum
            // declares up to ActionMapDisabled, and BoundControlsChanged trigger a refresh;
            // started, performed, canceled and BoundControlsAboutToChange notifications are
            // ignored.
            if (change > InputActionChange.ActionMapDisabled && change != InputActionChange.BoundControlsChanged)
                return;
            UpdateTarget(action);
        }
        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            // Reports the four serialized targets as driven by this component, in addition to
            // whatever the base class registers.
            base.FillDrivenProperty(tracked);
            tracked.Add(ValueTargetPropertyPaths.GetDrivenPropertySetValue(_isEnable));
            tracked.Add(ValueTargetPropertyPaths.GetDrivenPropertySetValue(_sprite));
            tracked.Add(ValueTargetPropertyPaths.GetDrivenPropertySetValue(_string));
            tracked.Add(ValueTargetPropertyPaths.GetDrivenPropertySetValueRef(_target));
        }
        private void UnloadSprite()
        {
            // The flag is cleared before releasing, so a repeated call does nothing, and the
            // sprite target is nulled before the handle is released.
            if (!_hasSpriteLoadOperation)
                return;
            _hasSpriteLoadOperation = false;
            _sprite.SafeSetValueIfChange(null);
            if (_spriteLoadOperation.IsValid())
                Addressables.Release(_spriteLoadOperation);
        }
        private bool TryGetHelper(InputAction action, out InputControl control, out InputControlHelperTable.SInputControlIcon helper)
        {
            // The mask narrows which bindings the table may match.
            return _helperTable.TryGetHelper(action, out control, out helper, _mask);
        }

        /// <summary>
        /// Inspector views of the lookup for the current action; Control yields null when no
        /// control is found.
        /// </summary>
        [DrawChildProperty("_sprite", true)] private InputControlHelperTable.SInputControlIcon View { get { TryGetHelper(GetValue(), out _, out InputControlHelperTable.SInputControlIcon icon); return icon; } }
        private string Control { get { TryGetHelper(GetValue(), out InputControl control, out _); return control?.path; } }

        private List<string> _controls;
        /// <summary>
        /// Returns null when there is no action; otherwise it reuses one list and refills it on
        /// every read.
        /// </summary>
        private List<string> Controls
        {
            get
            {
                if (GetValue() == null)
                    return null;
                else if (_controls == null)
                    return _controls = new List<string>(GetControls());
                _controls.Clear();
                _controls.AddRange(GetControls());
                return _controls;
            }
        }

        /// <summary>
        /// For each control whose binding passes the mask, yields two entries: the binding path,
        /// then the resolved control path.
        /// </summary>
        private IEnumerable<string> GetControls()
        {
            var action = GetValue();
            if (action == null)
                yield break;
            foreach (var item in action.controls)
            {
                if (action.TryGetBindingForControl(item, out var binding, out _) && _mask.Matches(binding))
                {
                    yield return binding.path;
                    yield return item.path;
                }
            }
        }
    }
}
