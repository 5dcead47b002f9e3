/*
 * Publishes a scene EventSystem to a shared reference asset on Awake and, when forcing is on,
 * makes it the current one whenever enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rentetor.Tools.Navigation
{
    public class EventSystemRegister : MonoBehaviour
    {
        [SerializeField] EventSystem _eventSystem;
        [SerializeField] EventSystemReference _eventSystemRef;
        [SerializeField] bool _forceCurrent = true;

        void Awake()
        {
            _eventSystemRef.SetObject(_eventSystem);
        }

        private void OnEnable()
        {
            // Runs on every enable, so re-enabling makes this system current again.
            if(_forceCurrent && _eventSystem)
                EventSystem.current = _eventSystem;
        }
    }
}
