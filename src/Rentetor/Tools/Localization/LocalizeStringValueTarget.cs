/*
 * Base for components that listen to a localized string and forward each new value. While enabled,
 * the component subscribes to its LocalizedStringHandler and syncs its LocalizeStringVariable
 * arguments into it. Each string first updates two bool targets that report emptiness, then
 * reaches the subclass through ApplyString unless empty strings are set to be ignored. Argument
 * variables are wrapped in pooled ArgumentVariable entries, which lets the sync tell its own
 * entries apart from others in the handler.
 */
using System;
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using Rentetor.Tools.ValueTarget;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.SmartFormat.PersistentVariables;

namespace Rentetor.Tools.Localization
{
    [ExecuteAlways]
    public abstract class LocalizeStringValueTarget : ValueTarget<LocalizedStringHandler>, IPropertyDriverObject
    {
        [SerializeField]
        private LocalizedStringHandler _stringHandler;

        [SerializeField]
        private BoolTarget _isNullOrEmpty;

        [SerializeField]
        private BoolTarget _isNotNullOrEmpty;

        [SerializeField]
        private Values.BoolValueRef _ignoreNullOrEmpty;

        [SerializeField]
        private List<LocalizeStringVariable> _arguments;

        private Action<string> _onStringChangeCallback;
        /// <summary>
        /// Cached so that subscribing and unsubscribing reuse one delegate instance without
        /// allocating each time.
        /// </summary>
        private Action<string> OnStringChangeCallback => _onStringChangeCallback ??= OnStringChange;

        //Pre-defined empty handler to avoid allocation.
        private static readonly LocalizedStringHandler EmptyHandler = new LocalizedStringHandler();

        public LocalizedStringHandler StringHandler
        {
            // Never returns null; a missing handler reads as the shared EmptyHandler.
            get => _stringHandler ?? EmptyHandler;
            set
            {
                // Setting the same handler again is a no-op. Otherwise the old handler is always
                // unsubscribed, but the new one is subscribed only while active and enabled,
                // because OnEnable subscribes later.
                if (ReferenceEquals(value, _stringHandler))
                    return;

                RegisterChangeHandler(false);
                _stringHandler = value;
                if (isActiveAndEnabled == false)
                    return;

                RegisterChangeHandler(true);
            }
        }

        public void RefreshString() => StringHandler.RefreshString();

        //Backward compatibility, do not expose
        internal LocalizedString StringReference
        {
            get => GetValue().LocalizedString;
            set
            {
                // Unsubscribes around the swap of the LocalizedString inside the current handler,
                // so the callback and arguments are registered against the new string.
                RegisterChangeHandler(false);
                GetValue().LocalizedString = value;
                if (isActiveAndEnabled)
                    RegisterChangeHandler(true);
            }
        }

        private const string VarComponentNameFormat = "{0} Var";

        protected override void OnEnable()
        {
            if (SafeEditorExtensions.SafeCanExecute(this) == false)
                return;

            base.OnEnable();

            // Subscribes after the base enable, then runs the subclass hook.
            RegisterChangeHandler(true);
            OnAfterOnEnable();
        }

        protected virtual void OnAfterOnEnable()
        {
        }

        protected virtual void OnBeforeOnDisable()
        {
        }

        protected override void OnDisable()
        {
            if (this.SafeCanExecute() == false)
                return;

            base.OnDisable();

            // The subclass hook runs before unsubscribing, while the handler is still registered.
            OnBeforeOnDisable();
            RegisterChangeHandler(false);
        }

        /// <summary>
        /// Goes through SetValue so subclass overrides run; in this base class the same handler
        /// reference makes it a no-op.
        /// </summary>
        protected void OnValueChanged() => SetValue(StringHandler);

        public override void SetValue(LocalizedStringHandler value)
        {
            StringHandler = value;
        }

        public override LocalizedStringHandler GetValue() => StringHandler;

        private void OnStringChange(string value)
        {
            if (this.SafeCanExecute() == false || IsActive() == false)
                return;

            // Example: an empty string with _ignoreNullOrEmpty set makes _isNullOrEmpty true and
            // _isNotNullOrEmpty false, then returns before ApplyString, so the previous text stays
            // on screen.
            bool isNullOrEmpty = value.IsNullOrEmpty();

            _isNullOrEmpty.SafeSetValueIfChange(isNullOrEmpty);
            _isNotNullOrEmpty.SafeSetValueIfChange(isNullOrEmpty == false);

            if (isNullOrEmpty && _ignoreNullOrEmpty)
                return;

            ApplyString(value);
        }

        protected abstract void ApplyString(string value);

        #region Registering

        protected virtual void RegisterChangeHandler(bool toggle)
        {
            if (this.SafeCanExecute() == false)
                return;

            // Arguments are synced before subscribing, so the first string the callback receives
            // already has its variables.
            RegisterArguments(toggle);

            StringHandler.RegisterOnChange(OnStringChangeCallback, toggle);
        }

        [Serializable]
        private class ArgumentVariable : NestedVariable<LocalizeStringVariable>, IVariableDescription, IPoolable
        {
            public SVariableMetadata GetVariableDescription(LocalizedHandler handler,
                                                            SVariableMetadata baseDescription)
            {
                // Uses the wrapped variable's description, or the base description when no
                // variable is set.
                return Variable?.GetVariableDescription(handler, baseDescription) ?? baseDescription;
            }

            public void Prepare() { }

            public void ResetElement() => Variable = null;

            public void Free() => StaticPooler<ArgumentVariable>.Free(this);

            public static ArgumentVariable Pool(LocalizeStringVariable variable, out ArgumentVariable argVar)
            {
                argVar          = StaticPooler<ArgumentVariable>.Get();
                argVar.Variable = variable;

                return argVar;
            }

            public static ArgumentVariable Pool(LocalizeStringVariable variable) => Pool(variable, out _);
        }

        private void RegisterArguments(bool toggle)
        {
            var strHandler = StringHandler;
            // Unregistering leaves the argument entries in the handler; syncing happens only on
            // register.
            if (toggle == false)
                return;

            // Both collections are pooled copies, so entries can be removed from the handler
            // inside the loop. Example: with _arguments {A, B} and the handler holding A under
            // A.Key plus a stale wrapper C, A is kept, C is removed and freed, and B is added.
            using (PoolableHashSet<LocalizeStringVariable>.Pool(_arguments, out var args))
            using (PoolableDictionary<string, IVariable>.Pool(strHandler.LocalizedString, out var argsVar))
            {
                foreach (var item in argsVar)
                {
                    // Entries that were not added by this component are left alone.
                    if (item.Value is not ArgumentVariable argVar)
                        continue;

                    LocalizeStringVariable variable = argVar.Variable;
                    // An entry is kept only while its variable is still listed and its key still
                    // matches; a renamed key leads to remove and re-add.
                    if (args.Contains(variable) && item.Key == variable.Key)
                    {
                        args.Remove(variable);
                        continue;
                    }

                    strHandler.Remove(item);
                    argVar.Free();
                }

                foreach (var item in args)
                {
                    // Whatever is left in the set is missing from the handler, so it is added
                    // under its own Key.
                    strHandler.Add(item.Key, ArgumentVariable.Pool(item));
                }
            }

            RefreshString();
        }

        private void FillArguments()
        {
            // Replaces the list with every LocalizeStringVariable in this object and its children,
            // inactive ones included, then resyncs.
            GetComponentsInChildren(true, _arguments);

            OnArgumentChange();
        }

        private void OnArgumentChange()
        {
            // Inactive components are synced when they are next enabled.
            if (isActiveAndEnabled == false)
                return;

            RegisterArguments(true);
            RefreshString();
        }

        #endregion
    }
}
