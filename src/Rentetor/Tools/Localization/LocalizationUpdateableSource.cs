/*
 * Base for sources whose output can change. Listeners are kept in a single delegate, and
 * subclasses hook their underlying data only while that delegate has subscribers. Subclasses
 * implement Register to attach or detach and call CallUpdateCallback when their data changes.
 */
using System;
using HSerializationHelper = Rentetor.Tools.Generic.SHSerializationHelper;
using UnityEngine.Localization.SmartFormat.Core.Extensions;
using Rentetor.Tools.GUI;

namespace Rentetor.Tools.Localization
{
    public abstract class LocalizationUpdateableSource : ISource, IUpdateable, IUpdateable<Action>
    {
        private Action _onChange;
        

        protected abstract void Register(bool toggle);


        protected void CallUpdateCallback() => _onChange?.Invoke();

        public void RegisterUpdateCallback(Action callback, bool toggle)
        {
            if (callback is null) return;

            if (toggle)
            {
                // Register(true) runs when the first listener arrives. Register(false) runs
                // whenever the delegate is empty after a removal.
                if (_onChange is null)
                {
                    Register(true);
                }

                _onChange += callback;
            }
            else
            {
                _onChange -= callback;
                if (_onChange is null)
                {
                    Register(false);
                }
            }
        }
        
        public abstract bool TryEvaluateSelector(ISelectorInfo selectorInfo);
    }
}
