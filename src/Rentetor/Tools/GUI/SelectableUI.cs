/*
 * Base for a component that shows one selected instance of T and tells its own listeners when it
 * changes. Awake subscribes to the selection source through the abstract Register and, unless an
 * instance was already set, pulls the current selection through OnSelection. SetInstance lets
 * subclasses replace the value, moves the update subscription from the old instance to the new
 * one, hands the value to SetupInstance and then raises the callbacks added through
 * RegisterUpdateCallback. When the selected instance reports an update, the same instance is set
 * again so the views refresh.
 */
using UnityEngine;
using Rentetor.Tools.References;
using Rentetor.Attributes.Drawers;

namespace Rentetor.Tools.GUI
{
    public abstract class SelectableUI<T> : MonoBehaviour, IPoolable, IUpdateable, IUpdateable<System.Action> where T : IUpdateable
    {
        #region Private Variables
        private System.Action _onSelectionChanged               = null;
        private T             _latestSelectedInstance           = default;
        private System.Action _onSelectedInstanceUpdateCallback;
        private System.Action _onInstanceChange;
        #endregion

        #region Callbacks
        /// <summary>
        /// Delegates are cached so register and unregister pass the same delegate object and no new
        /// delegate is made per call.
        /// </summary>
        protected System.Action OnSelectionChanged             => _onSelectionChanged          ??= OnSelection;
        private System.Action OnSelectedInstanceUpdateCallback => _onSelectedInstanceUpdateCallback ??= OnSelectedInstanceUpdate;
        #endregion

        #region Life Cycles
        private void Awake         ()
        {
            Register(true);

            // An instance set before Awake keeps its value instead of being replaced by the
            // selection source.
            if (_latestSelectedInstance != null)
                return;

            OnSelection();
        }

        private void OnDestroy()
        {
            Register(false);
            RegisterInstanceUpdateCallback(false);
        }
        #endregion

        #region Public Function
        public void SetInstance(T instance)
        {
            instance = OverrideInstance(instance);
            // Unregistering before the field changes makes it act on the previous instance.
            RegisterInstanceUpdateCallback(false);
            _latestSelectedInstance = instance;

            SetupInstance(instance);

            // Subscribes only while this component is still alive, so a destroyed component does
            // not resubscribe.
            RegisterInstanceUpdateCallback(this.IsNotNull());

            CallOnvalueChange();
        }
        public T  GetInstance () { return _latestSelectedInstance; }
        #endregion Public Function

        #region Virtual Function
        protected virtual T    OverrideInstance(T instance) { return instance; }
        #endregion Virtual Function

        #region Callback
        private void OnSelectedInstanceUpdate()
        {
            SetInstance(_latestSelectedInstance);

            if (this.IsNull())
                RegisterInstanceUpdateCallback(false);
        }

        private void RegisterInstanceUpdateCallback(bool toggle)
        {
            _latestSelectedInstance?.RegisterUpdateCallback(OnSelectedInstanceUpdateCallback, toggle);
        }
        #endregion

        #region Abstract Function
        protected abstract void SetupInstance(T instance);
        protected abstract void OnSelection();
        protected abstract void Register(bool toggle);
        #endregion Abstract Function

        #region Defaults
        public void Prepare      () { }
        /// <summary>
        /// Going back to the pool sets the default instance, which drops the old subscription and
        /// raises the change callbacks.
        /// </summary>
        public void ResetElement () { SetInstance(default); }

        public void CallOnvalueChange() { _onInstanceChange?.Invoke(); }
        public void RegisterUpdateCallback(System.Action callback, bool toggle)
        {
            if (toggle)
                _onInstanceChange += callback;
            else
                _onInstanceChange -= callback;
        }
        #endregion
    }
}
