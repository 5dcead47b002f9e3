/*
 * Activates one list of game objects and then deactivates another, with no waiting. An object in
 * both lists ends up inactive because deactivation runs second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.FSM.Controllers
{
    internal class ActivateGameObjectsTransition : TransitionView
    {
        [SerializeField] private List<GameObject> _toActivate;
        [SerializeField] private List<GameObject> _toDeactivate;
        protected override IEnumerator GetRun()
        {
            foreach (GameObject go in _toActivate)
                go.SafeSetActive(true);

            foreach (GameObject go in _toDeactivate)
                go.SafeSetActive(false);

            return null;
        }
    }
}
