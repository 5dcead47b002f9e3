/*
 * Boolean value targets, plus list operations that combine several getters into one target. While
 * enabled, a ListOperation subscribes to its getters and recomputes its result whenever one of
 * them reports a change. On enable it writes the result unconditionally; after that it writes only
 * changed results. And, Or and equality subclasses supply the computation. Each BoolTarget
 * subclass pushes a bool onto one kind of object (active state, enabled flag, interactable, fade,
 * material, font style, keyword, another target) and adds the properties it drives to a tracked
 * set. BoolTargetGetter turns a target into a change source through Register callbacks.
 * StateConditionBoolTarget mirrors a state condition onto a target in the same way.
 */
using System;
using System.Collections.Generic;
using Rentetor.Tools.GUI;
using Rentetor.Tools.PropertyDriver;
using Values;
using UnityEngine;
using UnityEngine.Serialization;

namespace Rentetor.Tools.ValueTarget
{
    internal class AndOperation : BoolListOperation
    {
        /// <summary>
        /// Reads each entry with false as the fallback and stops at the first false; an empty list
        /// gives true.
        /// </summary>
        protected override bool ComputeOperation()
        {
            foreach (var entry in Entries)
                if (entry.SafeGetValue(false) == false)
                    return false;
            return true;
        }
    }

    internal class BoolEqualsListOperation : EqualsListOperation<bool, BoolTargetGetter>
    {
        protected override bool CheckEquals(bool a, bool b) => a == b;
    }
    
    [ExecuteAlways]
    public abstract class BoolListOperation : ListOperation<bool, BoolTargetGetter, BoolTarget, bool>
    {
        
    }

    internal abstract class EqualsListOperation<T, TGetter> : ListOperation<T, TGetter, BoolTarget, bool>
        where TGetter : ValueTarget<T>, ITargetGetter<T>
    {
        protected abstract bool CheckEquals(T a, T b);

        /// <summary>
        /// True when every entry equals the first one read; an empty or single-entry list gives
        /// true, and an entry that cannot be read compares as default(T).
        /// </summary>
        protected override bool ComputeOperation()
        {
            var hasFirst = false;
            T first = default;

            foreach (var entry in Entries)
            {
                var value = entry.SafeGetValue(default(T));
                if (!hasFirst)
                {
                    first = value;
                    hasFirst = true;
                }
                else if (!CheckEquals(first, value))
                    return false;
            }
            return true;
        }
    }

    [ExecuteAlways]
    public abstract class ListOperation<TIn, TGetter, TTarget, TOut> : MonoBehaviour, IPropertyDriverObject
        where TGetter : ValueTarget<TIn>, ITargetGetter<TIn>
        where TTarget : ValueTarget<TOut>
    {
        /// <summary>
        /// Lets data saved under the field's earlier name still load into this list.
        /// </summary>
        [FormerlySerializedAs("_bools")]
        [SerializeField] private List<TGetter> _entries;
        [SerializeField] private TTarget _target;

        /// <summary>
        /// A cached delegate, so the same instance is used to subscribe and to unsubscribe; a fresh
        /// lambda each time would never match on removal.
        /// </summary>
        private Action<TIn> _onChangeCallback;
        /// <summary>
        /// Records the getters that were actually subscribed, so unsubscribing reaches them even if
        /// _entries has been edited since.
        /// </summary>
        private List<TGetter> _registereds;

        protected abstract TOut ComputeOperation();

        protected Action<TIn> OnChangeCallback => _onChangeCallback ?? (_onChangeCallback = _ => UpdateTarget());
        private List<TGetter> Registereds => _registereds ?? (_registereds = new List<TGetter>());

        private void OnEnable()
        {
            // Subscriptions come first; the target is then set without a change check, so it
            // matches the entries as soon as the component is enabled.
            Register(true);
            AdditionalRegister(true);
            _target.SafeSetValue(ComputeOperation());
        }

        private void OnDisable()
        {
            // Undoes the OnEnable steps in reverse order.
            AdditionalRegister(false);
            Register(false);
        }

        protected List<TGetter> Entries => _entries;

        protected virtual void AdditionalRegister(bool toggle) { }

        private void Register(bool toggle)
        {
            // Every earlier subscription is dropped first, so calling Register(true) twice does
            // not subscribe any getter twice.
            var registereds = Registereds;
            foreach (var getter in registereds)
                getter.Register(this, OnChangeCallback, false);
            registereds.Clear();

            if (!toggle)
                return;

            registereds.AddRangeNotNullNoDuplicate(_entries);
            foreach (var getter in registereds)
                getter.Register(this, OnChangeCallback, true);
        }

        /// <summary>
        /// Runs on each getter change; the IfChange call keeps an unchanged result from being
        /// rewritten.
        /// </summary>
        protected void UpdateTarget() => _target.SafeSetValueIfChange(ComputeOperation());

        public void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
            => tracked.Add(ValueTargetPropertyPaths.GetDrivenPropertySetValue(_target));
    }

    internal class OrOperation : BoolListOperation
    {
        /// <summary>
        /// Stops at the first entry that reads true; an empty list or all-false entries give false.
        /// </summary>
        protected override bool ComputeOperation()
        {
            foreach (var entry in Entries)
                if (entry.SafeGetValue(false))
                    return true;
            return false;
        }
    }

    /// <summary>
    /// Moves the base enable and disable work into Awake and OnDestroy. A target therefore stays
    /// active between those two calls even while its component or GameObject is disabled.
    /// </summary>
    public abstract class BoolTarget : ValueTarget<bool, Values.BoolValue, Values.BoolValueRef>
    {
        private bool _awake;

        public override bool IsActive() => _awake;

        protected override void OnEnable() { }
        protected override void OnDisable() { }
        protected override void Awake()
        {
            _awake = true;
            base.Awake();
            base.OnEnable();
        }

        protected override void OnDestroy()
        {
            base.OnDisable();
            base.OnDestroy();
            _awake = false;
        }
        /// <summary>
        /// While active, the value is left to the base SetValue. Before Awake or after OnDestroy,
        /// the value is pushed to the target directly, and RegisterSharedValue is then called with
        /// false.
        /// </summary>
        public override void SetValue(bool value)
        {
            if (!this.SafeCanExecute())
                return;
            base.SetValue(value);
            if (IsActive())
                return;

            UpdateTarget(value);
            RegisterSharedValue(false);
        }
    }
    
    public class BoolTargetAdminInterface : BoolTarget
    {
        [SerializeField] private Tools.IMGUI.BaseAdminInterface _target;

        protected override void UpdateTarget(bool value)
        {
            if (_target.IsNull())
                return;
            _target.Active = value;
        }
    }
    
    public class BoolTargetBehaviour : BoolTarget
    {
        [SerializeField] private Behaviour _target;
        protected override void UpdateTarget(bool value) => _target.SafeSetEnabled(value);

        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            base.FillDrivenProperty(tracked);
            tracked.Add((_target, UnityPropertyPaths.GetSetterPropertyPath(nameof(Behaviour.enabled))));
        }
    }

    internal class BoolTargetCanvasFade : BoolTarget
    {
        [SerializeField] private Tools.GUI.CanvasFade _target;
        [SerializeField] private Values.BoolValueRef _instantShow;
        [SerializeField] private Values.BoolValueRef _instantHide;

        protected override void UpdateTarget(bool value)
        {
            // The direction picks the flag: showing with _instantShow set, or hiding with
            // _instantHide set, skips the fade.
            if ((value && _instantShow) || (!value && _instantHide))
                _target.SafeFadeImmediate(value);
            else
                _target.SafeFade(value);
        }
    }

    internal class BoolTargetCanvasFadeIntaractable : BoolTarget
    {
        [SerializeField] private Tools.GUI.CanvasFade _target;
        protected override void UpdateTarget(bool value) => _target.SafeSetInteractale(value);
    }
    
    public class BoolTargetGameObject : BoolTarget
    {
        [SerializeField] private GameObject _target;
        protected override void UpdateTarget(bool value) => _target.SafeSetActive(value);

        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            base.FillDrivenProperty(tracked);
            // The serialized name of a GameObject's active state, recorded as driven along with
            // the base target property.
            tracked.Add((_target, "m_IsActive"));
        }
    }

    /// <summary>
    /// Forwards each value to registered callbacks. Each listener is added to Listeners once per
    /// registration, so registering twice puts it there twice.
    /// </summary>
    public class BoolTargetGetter : BoolTarget, ITargetGetter<bool>
    {
        private Action<bool> _onValueChange;
        private List<UnityEngine.Object> _listeners;
        private List<UnityEngine.Object> Listeners => _listeners ?? (_listeners = new List<UnityEngine.Object>());

        public void Register(UnityEngine.Object listener, Action<bool> callback, bool toggle)
        {
            if (toggle)
            {
                _onValueChange += callback;
                Listeners.Add(listener);
            }
            else
            {
                // Delegate removal takes out the last matching callback, so a callback added twice
                // needs two removals.
                Listeners.Remove(listener);
                _onValueChange -= callback;
            }
        }
        
        /// <summary>
        /// Only fires the subscribed callbacks; nothing is written to any object here.
        /// </summary>
        protected override void UpdateTarget(bool value) => _onValueChange?.Invoke(value);
    }
    
    public class BoolTargetLButton : BoolTarget
    {
        [SerializeField] private Tools.GUI.LButton _target;
        protected override void UpdateTarget(bool value) => _target.SafeSetInteractable(value);
        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            base.FillDrivenProperty(tracked);
            tracked.Add((_target, RentetorPropertyPaths.GetSetterPropertyPath(nameof(Tools.GUI.LButton.IsInteractable))));
        }
    }

    public class BoolTargetList : BoolTarget
    {
        [SerializeField] private List<BoolTarget> _targets;

        /// <summary>
        /// Sends the same value to every listed target; a null or empty list does nothing.
        /// </summary>
        protected override void UpdateTarget(bool value)
        {
            if (_targets.IsNullOrEmpty())
                return;
            
            foreach (var target in _targets)
                target.SafeSetValue(value);
        }

        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            base.FillDrivenProperty(tracked);
            if (_targets.IsNullOrEmpty())
                return;
            
            // Each listed target's _valueRef field is reported as driven by this list.
            foreach (var target in _targets)
                tracked.Add((target, nameof(_valueRef)));
        }
        
        /// <summary>
        /// Rebuilds the list from child components and then removes this component, so the list
        /// cannot forward values back to itself.
        /// </summary>
        private void FillTargetsInChildren(int depth = 1)
        {
            _targets.Clear();
            gameObject.FillComponentsInChildren(true, depth, _targets);
            _targets.Remove(this);
        }
    }

    public class BoolTargetMaterialSetKeyword : BoolTarget
    {
        [SerializeField] private Graphics.MaterialSetKeyword _target;
        protected override void UpdateTarget(bool value)
        {
            if (_target)
                _target.Value = value;
        }

        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            base.FillDrivenProperty(tracked);
            tracked.Add((_target, RentetorPropertyPaths.GetSetterPropertyPath(nameof(Graphics.MaterialSetKeyword.Value))));
        }
    }
    
    public class BoolTargetNotTarget : BoolTarget
    {
        [SerializeField] private BoolTarget _target;
        /// <summary>
        /// Forwards the inverted value, so true here sets the wrapped target to false.
        /// </summary>
        protected override void UpdateTarget(bool value) => _target.SafeSetValue(!value);
        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            base.FillDrivenProperty(tracked);
            tracked.Add((_target, nameof(_valueRef)));
        }
    }
    
    public class BoolTargetToggleMaterial : BoolTarget
    {
        [SerializeField] private Material _onMaterial;
        [SerializeField] private Material _offMaterial;
        [SerializeField] private GameObject _root;

        [SerializeField] private List<UnityEngine.UI.Graphic> _graphics;

        protected override void UpdateTarget(bool value)
        {
            // A null material is still assigned; only null Graphic entries are skipped.
            var mat = value ? _onMaterial : _offMaterial;

            foreach (var graph in _graphics)
                if (graph.IsNotNull())
                    graph.material = mat;

        }

        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            base.FillDrivenProperty(tracked);
            
            foreach (var _graphic in _graphics)
                tracked.Add((_graphic, RentetorPropertyPaths.GetSetterPropertyPath(nameof(UnityEngine.UI.Graphic.material))));
        }
        
        /// <summary>
        /// Searches under _root when it is set, and otherwise under this component's own
        /// GameObject.
        /// </summary>
        private void FillTransitionInChild(int depth = 1)
        {
            _graphics.Clear();
            var root = _root.IsNotNull() ? _root : gameObject;
            root.FillComponentsInChildren(true, depth, _graphics);
        }
    }
    
    public class BoolTargetToggleTmpStyle : BoolTarget
    {
        [SerializeField] private bool _offValue = true;
        [SerializeField] private TMPro.TextMeshProUGUI _text;
        [SerializeField] private TMPro.FontStyles _onStyles;
        [SerializeField] private TMPro.FontStyles _offStyles;

        protected override void UpdateTarget(bool value)
        {
            if (_text.IsNull())
                return;
            // With _offValue false, false values are ignored, so setting true and then false
            // leaves _onStyles in place.
            if (!value && !_offValue)
                return;
            var style = value ? _onStyles : _offStyles;
            _text.fontStyle = style;
        }

        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            base.FillDrivenProperty(tracked);

            if (_text.IsNotNull())
                tracked.Add((_text, RentetorPropertyPaths.GetSetterPropertyPath(nameof(TMPro.TextMeshProUGUI.fontStyle))));
        }
    }

    /// <summary>
    /// Mirrors a state condition onto a BoolTarget while enabled, and pushes the current result on
    /// enable.
    /// </summary>
    [ExecuteAlways]
    internal class StateConditionBoolTarget : MonoBehaviour
    {
        [SerializeField] private Tools.GUI.StateCondition _condition;
        [SerializeField] private BoolTarget _target;

        private Action<bool> _onChangeCallback;
        private Tools.GUI.StateCondition _registered;
        
        private Action<bool> OnChangeCallback => _onChangeCallback ?? (_onChangeCallback = OnConditionChange);

        private void OnEnable()
        {
            Register(true);
            OnConditionChange();
        }

        private void OnDisable() => Register(false);
        
        private void Register(bool toggle)
        {
            // Unsubscribes from the condition stored at registration time, which may no longer be
            // the one in _condition.
            if (_registered.IsNotNull())
            {
                _registered.Register(OnChangeCallback, false, this);
                _registered = null;
            }

            if (!toggle)
                return;

            // Remembers the condition subscribed now, so a later unsubscribe reaches it even if
            // _condition changes.
            _registered = _condition;
            
            if (_registered.IsNotNull())
                _registered.Register(OnChangeCallback, true, this);
        }

        private void OnConditionChange()
        {
            if (_condition.IsNotNull())
                OnConditionChange(_condition.TryCheckCondition());
        }

        /// <summary>
        /// Writes only when the value differs from the target's current one.
        /// </summary>
        private void OnConditionChange(bool value) => _target.SafeSetValueIfChange(value);
    }
    
    public class BoolTargetValue : BoolTarget
    {
        [SerializeField] private Values.BoolValue _target;

        protected override void UpdateTarget(bool value) => _target.SafeSet(value);
    }
}
