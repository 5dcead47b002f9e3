/*
 * Base for a view that shows one instance passed in by a selectable UI, with three inspector flags
 * deciding when SetUp runs. The latest instance is stored even when drawing is skipped, so with
 * _ignoreIfDisabled set OnEnable can draw it later. In that mode OnDisable also clears the display
 * with SetUp(null), unless null instances are ignored.
 */
using UnityEngine;

namespace Rentetor.Tools.GUI
{
    public abstract class SelectableUiElement<T> : MonoBehaviour where T : class
    {
        [SerializeField] private bool           _ignoreInstanceUpdate = false;
        [SerializeField] private bool           _ignoreInstanceNull   = false;
        [SerializeField] private bool           _ignoreIfDisabled     = false;
        private T                               _current              = null;

        protected T Current => _current;

        #region Public Function
        public void SetInstance(T instance)
        {
            // Re-setting the same instance redraws only when _ignoreInstanceUpdate is off; with
            // _ignoreInstanceNull on, a null is dropped entirely and _current is kept.
            if (instance == _current && _ignoreInstanceUpdate) return;
            if (instance == null    && _ignoreInstanceNull) return;

            _current = instance;

            if (_ignoreIfDisabled && !isActiveAndEnabled) return;
            if (!this.SafeCanExecute()) return;

            SetUp(instance);
        }

        /// <summary>
        /// Redraws the stored instance directly, bypassing the flags and the SafeCanExecute check.
        /// </summary>
        public void ResetCurrent() { SetUp(_current); }
        #endregion

        #region Life Cycles
        protected void OnEnable ()
        {
            if (!this.SafeCanExecute()) return;

            if (_ignoreIfDisabled && _current != null)
                SetUp(_current);

            AdditionnalRegister(true);
        }

        protected void OnDisable()
        {
            if (!this.SafeCanExecute()) return;

            AdditionnalRegister(false);

            if (_ignoreInstanceNull || !_ignoreIfDisabled) return;

            SetUp(null);
        }
        #endregion

        #region Abstract/Virtual function
        protected virtual void AdditionnalRegister(bool register) { }
        protected abstract void SetUp(T instance);
        #endregion Abstract/Virtual function
    }
}
