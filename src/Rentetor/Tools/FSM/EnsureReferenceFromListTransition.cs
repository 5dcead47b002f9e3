/*
 * Transition that keeps each reference pointing at a member of a list: a reference whose value is
 * not in the list is set to a fallback, and when the list is missing or empty every reference is
 * reset instead.
 */
namespace Rentetor.Tools.FSM
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using Values;
    using Rentetor.Tools.References;
    using Rentetor.Helpers.Coroutines;   

    public class EnsureReferenceFromListTransition<T, TReference, TList, TListValueRef> : TransitionView 
        where T : UnityEngine.Object
        where TReference : Reference, IReference<T> 
        where TList : IList<T>
        where TListValueRef : ValueReference<TList>
    {
        [SerializeField]
        private List<TReference> _references;
        [SerializeField]
        private TListValueRef _list;
        [SerializeField]
        private BoolValueRef _setToFirst;

        protected override IEnumerator GetRun()
        {
            this.Perform();
            // All the work happens synchronously in Perform, so there is nothing to wait on.
            return CoroutineHelper.Null;
        }

        private void Perform()
        {
            var list = this._list.SafeGetOrDefault();
            if (list.IsNullOrEmpty())
            {
                foreach (var reference in this._references)
                    reference.Safe()?.Reset();
                return;
            }

            // The fallback is the first element when _setToFirst is on, otherwise default(T).
            var defaultValue = this._setToFirst ? list[0] : default(T);

            foreach(var reference in this._references)
            {
                if (reference.IsNull())
                    continue;

                if (reference.TryGetValue<T, TReference>(out var value) && list.Contains(value)) 
                    continue;

                // Example: with list [A, B] and _setToFirst on, a reference holding B is kept, and
                // one holding C is set to A.
                if(value != defaultValue)
                    reference.SafeSetValue(defaultValue);
            }
        }
    }
}
