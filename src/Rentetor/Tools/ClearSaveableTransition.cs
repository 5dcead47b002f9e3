/*
 * A state-machine transition that clears its assigned object when run, but only if that object
 * implements ISaveable.
 */
using System.Collections;
using Rentetor.Tools.FSM;
using UnityEngine;

namespace Rentetor.Tools
{
    /// <summary>
    ///     Transition clearing a saveable object
    /// </summary>
    internal class ClearSaveableTransition : TransitionView
    {
        /// <summary>
        /// Typed as a plain Unity Object so any asset or component can be assigned. Anything that
        /// is not ISaveable is ignored.
        /// </summary>
        [SerializeField] private Object _saveable;

        protected override IEnumerator GetRun()
        {
            if (_saveable is ISaveable saveable)
            {
                saveable.Clear();
            }

            // The clear has already happened by the time GetRun returns, so no enumerator is
            // handed back.
            return null;
        }
    }
}
