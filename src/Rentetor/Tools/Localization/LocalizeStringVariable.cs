/*
 * MonoBehaviour that exposes a keyed smart-format variable to localized strings and re-raises
 * ValueChanged when its inner variable, style or description changes. The inner variable is either
 * the serialized reference or a pooled wrapper, and Variable reads whichever is present.
 * GetSourceValue resolves the inner value and can wrap it for links and styles. Subscription to
 * the inner variable is moved on every swap, so change events always come from the current one.
 */
using Sirenix.OdinInspector;
using System;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.SmartFormat.Core.Extensions;
using UnityEngine.Localization.SmartFormat.Core.Parsing;
using UnityEngine.Localization.SmartFormat.PersistentVariables;

namespace Rentetor.Tools.Localization
{
    [ExecuteAlways]
    public class LocalizeStringVariable : MonoBehaviour, IVariableValueChanged, IVariable, IVariableDescription, INestedVariable
    {
        [SerializeField]
        private LocalizeVariableDescription _description;

        [SerializeField]
        private string _key;
        
        [SerializeField]
        private SFormat _format;

        [SerializeReference]
        private IVariable _variable;

        private Action<IVariable> _valueChanged;
        private Action<IVariable> _onVariableChangeCallback;

        private Action<IVariable> OnVariableChangeCallback => _onVariableChangeCallback ??= OnVariableChange;

        /// <summary>
        /// A description, when set, provides the key; otherwise the serialized _key is used.
        /// </summary>
        public string Key => _description.IsNotNull() ? _description.SmartKey : _key;

        public void SetPersistentVariable<T>(T variable) where T : IVariable
        {
            // Assigning the current variable again does nothing, which avoids a redundant
            // unsubscribe, subscribe and change event.
            if(ReferenceEquals(Variable, variable))
                return;

            // Must run before the swap: Register reads Variable, so this unsubscribes from the old
            // variable.
            Register(false);

            if (_poolableVariable != null)
            {
                // A pooled wrapper owned by this component is disposed when it is replaced.
                _poolableVariable.Dispose();
                _poolableVariable = null;
            }

            _variable = variable;

            Register(true);

            CallValueChangeCallback();
        }

        /// <summary>
        /// Unsafe because it could break the serialized reference if 
        /// T is of the same type of the underlying variable.
        /// </summary>
        public void SetValue<T>(T value)
        {
            if (value is IVariable var)
            {
                SetPersistentVariable(var);
                return;
            }

            // When the current variable already holds type T, its value is set in place and no
            // swap or subscription change is needed.
            var = Variable;
            if (var is Variable<T> persistentValue)
            {
                persistentValue.Value = value;
                return;
            }
            
            // We force a swap out because the underlying variable has a different type than
            // the one used for the value.
            var poolable = PoolableLocalizationVariable<T, Variable<T>>.Pool(out persistentValue);
            persistentValue.Value = value;
            SetPersistentVariable(persistentValue);
            // Set after SetPersistentVariable, which clears _poolableVariable. Clearing _variable
            // then keeps the pooled instance out of the serialized field, and Variable reads
            // through the wrapper.
            _poolableVariable     = poolable;
            _variable             = null;
        }

        private PoolableLocalizationVariable _poolableVariable;

        public IVariable Variable => _poolableVariable == null ? _variable : _poolableVariable.Variable;
        
        public void SetStyle(string style)
        {
            _format.style = style;
            CallValueChangeCallback();
        }

        internal void Setup(LocalizeVariableDescription description)
        {
            _description = description;
            CallValueChangeCallback();
        }

        public event Action<IVariable> ValueChanged
        {
            add => _valueChanged += value;
            remove => _valueChanged -= value;
        }

        public SVariableMetadata GetVariableDescription(LocalizedHandler handler, SVariableMetadata baseDescription)
        {
            baseDescription.Description = _description;
            return baseDescription;
        }

        private void Awake()
        {
            // Subscribes to the inner variable and announces the initial value once the object
            // loads.
            Register(true);
            CallValueChangeCallback();
        }

        private void OnDestroy()
        {
            Register(false);
        }

        private void CallValueChangeCallback() => _valueChanged?.Invoke(this);

        private void OnVariableChange(IVariable variable) => CallValueChangeCallback();

        private void Register(bool toggle)
        {
            if (Variable is not IVariableValueChanged valueChanged)
                return;

            if (toggle)
                valueChanged.ValueChanged += OnVariableChangeCallback;
            else
                valueChanged.ValueChanged -= OnVariableChangeCallback;
        }

        private bool IsPersistent() => _poolableVariable == null;
        
        public object GetSourceValue(ISelectorInfo selector)
        {
            selector.TryGetSourceValueRecursively(Variable, out object value);
            Placeholder placeholder = selector.Placeholder;

            // When the placeholder names a formatter and has format items, the value is returned
            // unwrapped.
            if (placeholder.FormatterName.IsNullOrEmpty() == false && placeholder.Format.Items.IsNullOrEmpty() == false)
            {
                //SmartFormater already call formating
                return value;
            }

            // When match, the value could be wrapped and we must not 
            // apply wrapper twice.
            if (selector.CurrentValue == value)
                return value;

            // A link wrapper is added only when linking is enabled and the value has a non-empty
            // UniqueId.
            if (_format.link && value is IContextualizable { UniqueId: { } } contextual && 
                contextual.UniqueId.IsNullOrEmpty() == false)
            {
                value = new Linkable()
                {
                    Item     = value,
                    Link = contextual.UniqueId
                };
            }

            string styleName = _format.style;
            // Styling wraps after linking, so a value with both ends up as Stylisable around
            // Linkable around the item.
            if (styleName.IsNullOrEmpty() == false)
            {
                value = new Stylisable()
                {
                    Item      = value,
                    StyleName = styleName
                };
            }
            return value;
        }
    }
}
