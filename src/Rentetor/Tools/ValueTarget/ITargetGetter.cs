/*
 * Registers or unregisters a value callback tied to a listener object.
 */
using System;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
    public interface ITargetGetter<T>
    {
        void Register(UnityEngine.Object listener, Action<T> callback, bool toggle);
    }
}
