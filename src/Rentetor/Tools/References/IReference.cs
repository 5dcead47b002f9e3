/*
 * Typed reference contract made of HasValue, a read/write Value and Register for change callbacks.
 * Default interface implementations send both RegisterUpdateCallback forms to Register; the form
 * without a listener passes null.
 */
using System;
using Rentetor.Tools.GUI;
using UnityEngine;
using UnityEngine.Localization.SmartFormat.Core.Extensions;

namespace Rentetor.Tools.References
{
    public interface IReference<T> : IUpdateableObject, IUpdateableObject<Action>
    {
        bool HasValue { get; }
        T    Value    { get; set; }
        void Register(UnityEngine.Object listener, Action callback, bool      listen);

        void IUpdateableObject<Action>.RegisterUpdateCallback(UnityEngine.Object listener, Action callback, bool toggle) => Register(listener, callback, toggle);
        void IUpdateable<Action>.RegisterUpdateCallback(Action callback, bool toggle)                         => Register(null,     callback, toggle);
    }
}
