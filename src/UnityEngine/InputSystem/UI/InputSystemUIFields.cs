/*
 * Field accessors for the submit, cancel and move action references of an
 * InputSystemUIInputModule. Field implements the generic Get and Set: it skips a null module and
 * otherwise delegates to GetInput or SetInput. Each sealed subclass maps to one module property
 * and is reached through a lazily created shared Singleton.
 */
using Rentetor.Tools.Extensions;
using UnityEngine.InputSystem;

namespace UnityEngine.InputSystem.UI
{
    public static class InputSystemUIFields
    {
        public abstract class Field : AbstractField<InputSystemUIInputModule, InputActionReference>
        {
            protected abstract InputActionReference GetInput(InputSystemUIInputModule module);
            protected abstract void SetInput(InputSystemUIInputModule module, InputActionReference reference);

            /// <summary>
            /// Sealed so subclasses only choose the property. On a null module, value is left
            /// unchanged; otherwise it is overwritten with the module's current reference.
            /// </summary>
            public sealed override void Get(ref InputSystemUIInputModule obj, ref InputActionReference value)
            {
                if (obj.IsNull())
                    return;

                value = GetInput(obj);
            }

            /// <summary>
            /// A null module is skipped; otherwise the given reference is written to the module.
            /// </summary>
            public sealed override void Set(ref InputSystemUIInputModule obj, ref InputActionReference value)
            {
                if (obj.IsNull())
                    return;

                SetInput(obj, value);
            }
        }

        /// <summary>
        /// Each closed generic type has its own static _singleton, so Submit, Cancel and Move each
        /// get one instance, created on first access to Singleton.
        /// </summary>
        public abstract class StaticField<T> : Field where T : Field, new()
        {
            static T _singleton;

            public static T Singleton => _singleton ??= new();
        }
        /// <summary>
        /// Reads and writes the module's submit action reference.
        /// </summary>
        public sealed class Submit : StaticField<Submit>
        {
            protected override InputActionReference GetInput(InputSystemUIInputModule module)
            {
                return module.submit;
            }

            protected override void SetInput(InputSystemUIInputModule module, InputActionReference reference)
            {
                module.submit = reference;
            }

        }

        /// <summary>
        /// Reads and writes the module's cancel action reference.
        /// </summary>
        public sealed class Cancel : StaticField<Cancel>
        {
           protected override InputActionReference GetInput(InputSystemUIInputModule module)
            {
                return module.cancel;
            }

            protected override void SetInput(InputSystemUIInputModule module, InputActionReference reference)
            {
                module.cancel = reference;
            }

        }
        /// <summary>
        /// Reads and writes the module's move action reference.
        /// </summary>
        public sealed class Move : StaticField<Move>
        {
            protected override InputActionReference GetInput(InputSystemUIInputModule module)
            {
                return module.move;
            }

            protected override void SetInput(InputSystemUIInputModule module, InputActionReference reference)
            {
                module.move = reference;
            }

        }
    }
}
