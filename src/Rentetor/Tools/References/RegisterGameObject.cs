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
            // The toggle is passed as true in both directions, so disabling does not unregister.
            _reference.RegisterObject(_gameObject, true);
        }
    }
}
