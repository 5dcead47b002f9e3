/*
 * Asset whose Object depends on context. A StringValueReference names the active context, and each
 * read scans the subclass's Configurations for an entry whose Context matches it. The result is
 * kept only in a non-serialized field and is worked out again on every read.
 */
using System;
using Rentetor.Tools.Extensions;
using UnityEngine;
using Values;
using Object = UnityEngine.Object;

namespace Rentetor.Tools.References
{
    public abstract class ContextualReference<T> : ScriptableObject
    {
        [SerializeField] private T _defaultObject;
        [SerializeField] StringValueReference _activeContextReference;

        [NonSerialized] protected T _contextObject;

        /// <summary>
        /// Resolves again before returning, so a change of active context shows on the next read
        /// without any notification.
        /// </summary>
        public T Object
        {
            get
            {
                FindContextObject();
                return _contextObject;
            }
        }

        protected abstract ContextObjectKeyValue<T>[] Configurations { get; }

        protected virtual void FindContextObject()
        {
            if( _activeContextReference == null )
            {
                _contextObject = _defaultObject;
                return;
            }

            // Scans in array order, and the first match wins: with entries for A, B, A, context A
            // gets the first A entry. With no match, the default is used.
            for ( int i = 0, iLength = Configurations.Length; i < iLength; i++ )
            {
                var keyValue = Configurations[ i ];
                if( keyValue.Context != _activeContextReference.Object ) continue;

                _contextObject = keyValue.Object;
                return;
            }

            _contextObject = _defaultObject;
        }

        [Serializable]
        public class ContextObjectKeyValue<T1>
        {
            public StringValue Context;
            public T1 Object;
        }
    }
}
