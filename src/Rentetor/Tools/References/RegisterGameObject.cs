/*
 * Registers or unregisters a GameObject with a GameObjectReference when ARegisterBehaviour calls
 * Register. ExecuteAlways lets it run in edit mode too.
 */
using Rentetor.Tools.GUI;
using UnityEngine;

namespace Rentetor.Tools.References
{
    [ExecuteAlways]
    public class RegisterGameObject : ARegisterBehaviour
    {
        [SerializeField] GameObject _gameObject;
        [SerializeField] GameObjectReference _reference;
        protected override void Register(bool register)
        {
            _reference.RegisterObject(_gameObject, register);
        }
    }
}
