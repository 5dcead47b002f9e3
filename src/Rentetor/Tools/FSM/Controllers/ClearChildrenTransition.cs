/*
 * Clears the children of each referenced root transform that resolves, skipping roots that resolve
 * to null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Values;

namespace Rentetor.Tools.FSM.Controllers
{
    internal class ClearChildrenTransition : TransitionView
    {
        [SerializeField] private List<TransformValueRef> _roots;

        protected override IEnumerator GetRun()
        {
            foreach (TransformValueRef root in _roots)
            {
                Transform t = root.SafeGetOrDefault();
                if (t.IsNotNull())
                    t.ClearChildren();
            }

            // Because this method is an iterator, nothing is cleared until the returned enumerator
            // is first advanced.
            yield break;
        }
    }
}
