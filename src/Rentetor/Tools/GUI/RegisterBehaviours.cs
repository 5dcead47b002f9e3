/*
 * Gives UI behaviours a Register(bool) hook that runs with true on enable and with false on
 * disable and destroy, skipped when SafeCanExecute fails. The generic layer registers a Listener
 * with a Registrer. AutoRegisterBehaviour takes the Registrer from a serialized field and uses
 * itself as the listener.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rentetor.Tools.GUI
{
    public abstract class ARegisterBehaviour : UIBehaviour
    {
        protected abstract void Register(bool register);

        protected override void OnEnable()
        {
            base.OnEnable();
            // Registration follows base setup on enable and comes before base teardown on disable.
            DoRegister(true);
        }

        protected override void OnDisable()
        {
            DoRegister(false);
            base.OnDisable();
        }

        protected override void OnDestroy()
        {
            DoRegister(false);
            base.OnDestroy();
        }

        private void DoRegister(bool register)
        {
            if (this.SafeCanExecute() == false) return;

            Register(register);
        }
    }

    public abstract class ARegisterBehaviour<T, Q> : ARegisterBehaviour
        where T : Object, IRegistrer<Q>
    {
        /// <summary>
        /// Passed by reference to SafeRegister on every call.
        /// </summary>
        protected T _registered = null;
        public abstract T Registrer { get; }
        protected abstract Q Listener { get; }

        /// <summary>
        /// Call this after the registrer changes, to register again for the current enabled state.
        /// </summary>
        protected void OnRegisterChange()
        {
            if (this.SafeCanExecute() == false) return;
            Register(isActiveAndEnabled);
        }

        protected override void Register(bool register)
        {
            Registrer.SafeRegister(Listener, register, ref _registered);
        }
    }

    public class AutoRegisterBehaviour<TThis, T, Q> : ARegisterBehaviour<T, Q> 
        where T : Object, IRegistrer<Q>
        where TThis : AutoRegisterBehaviour<TThis, T, Q>, Q
    {
        [SerializeField]
        private T _registrer = null;

        public override T Registrer => _registrer;
        /// <summary>
        /// The listener is this object itself, typed through TThis, which the constraints require
        /// to be a Q.
        /// </summary>
        protected override Q Listener => this as TThis;
    }
}
