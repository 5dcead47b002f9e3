/*
 * Typed reference holding one T that notifies listeners when it changes, and that also acts as a
 * Smart Format persistent variable through IVariable.
 */
using System;
using Rentetor.Tools.Extensions;
using UnityEngine;
using UnityEngine.Localization.SmartFormat.Core.Extensions;
using UnityEngine.Localization.SmartFormat.PersistentVariables;

namespace Rentetor.Tools.References
{
    public class Reference<T> : Reference, IReference<T>, IVariable
    {
        [NonSerialized] protected T _object;

        public T Object
        {
            get
            {
                // Hook for subclasses to check _object before it is read; HasValue skips the hook.
                CheckObjectValidity();
                return _object;
            }
        }

        public override bool HasValue => _object != null;

        public virtual void SetObject(T obj)
        {
            // Equal values are skipped, so setting the same Camera twice notifies only once. The
            // is-null tests are plain reference checks.
            if(obj is not null && obj.Equals(_object) || obj is null && _object is null) return;
            Debug.Log($"<color=red>{name}</color> SetObject <color=yellow>{obj}</color>",this);
            _object = obj;
            InvokeOnChanged();
        }

        /// <summary>
        /// Sets default, which notifies only if a value was held.
        /// </summary>
        public override void Reset() => SetObject(default);

        protected virtual string ObjectLabel => "T";

        protected virtual void CheckObjectValidity()
        {
        }

        T IReference<T>.Value
        {
            get => Object;
            set => SetObject(value);
        }
        object IVariable.GetSourceValue(ISelectorInfo selector)
        {
            // An empty reference yields the boolean false, not null.
            if (HasValue == false) return false;
            return Object;
        }
    }
}
