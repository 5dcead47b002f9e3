/*
 * Update callback registration contracts. IUpdateableObject adds a listener object to
 * registration. It forwards the plain two-argument registration to the three-argument one with a
 * null listener, so implementers write only the listener version.
 */
using System;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
    public interface IUpdateableObject<TDelegate> : IUpdateable<TDelegate> where TDelegate : Delegate
    {
        void RegisterUpdateCallback(UnityEngine.Object listener, TDelegate callback, bool toggle);

        void IUpdateable<TDelegate>.RegisterUpdateCallback(TDelegate callback, bool toggle) => RegisterUpdateCallback(null, callback, toggle);
    }
    public interface IUpdateableObject : IUpdateableObject<Action>, IUpdateable
    {
    }
    public interface IUpdateable : IUpdateable<Action>
    {
    }
    public interface IUpdateable<TDelegate> where TDelegate : Delegate
    {
        void RegisterUpdateCallback(TDelegate callback, bool toggle);
    }
}
