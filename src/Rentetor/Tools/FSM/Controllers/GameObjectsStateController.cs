/*
 * Ties a list of game objects to a state's lifecycle: they are switched on when the state
 * controller activates and off when it deactivates, while clean-up does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.FSM.Controllers
{
    internal class GameObjectsStateController : StateController
    {
        [SerializeField] private List<GameObject> _gameObjects;

        protected override void Activate()
        {
            foreach (GameObject component in _gameObjects)
                component.SafeSetActive(true);
        }

        protected override void Deactivate()
        {
            foreach (GameObject component in _gameObjects)
                component.SafeSetActive(false);
        }

        protected override void CleanUp()
        {
        }
    }
}
