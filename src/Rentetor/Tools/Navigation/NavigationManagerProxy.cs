using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace Rentetor.Tools.Navigation
{
    /// <summary>
    /// Scene component that forwards EventSystem events to the NavigationManager asset, since an
    /// asset cannot be selected by the EventSystem.
    /// </summary>
    [AddComponentMenu(NavigationManager.MenuItem + nameof(NavigationManagerProxy))]
    // Proxy Object in Unity send Event to NavigationManager
    // Because NavigationManager being Scriptable Object we need to bypass this limitation
    // We use Reference on NavigationManager to make this proxy work with different NavigationManager based on context
    internal class NavigationManagerProxy : MonoBehaviour, ISelectHandler, IDeselectHandler, IMoveHandler, ISubmitHandler, ICancelHandler, IUpdateSelectedHandler
    {
        /// <summary>
        /// Required. Every callback calls into it without a null check.
        /// </summary>
        [SerializeField] private NavigationManager _manager;
        [SerializeField] private PlayerInput _player;

        /// <summary>
        /// Enable and disable register and unregister this proxy and its player. Disabling the
        /// proxy that owns the player runs the manager's Cleanup.
        /// </summary>
        private void OnEnable()
        {
            Register(true);
        }
        private void OnDisable()
        {
            Register(false);
        }

        void Register(bool toggle)
        {
            _manager.RegisterProxy(this, _player, toggle);
        }

        public NavigationManager Manager => _manager;

        public void OnSelect(BaseEventData eventData)
        {
            _manager.OnSelect(eventData);
        }

        public void OnDeselect(BaseEventData eventData)
        {
            _manager.OnDeselect(eventData);
        }
        public void OnMove(AxisEventData eventData)
        {
            _manager.OnMove(eventData);
        }

        public void OnSubmit(BaseEventData eventData)
        {
            _manager.OnSubmit(eventData);
        }

        public void OnCancel(BaseEventData eventData)
        {
            _manager.OnCancel(eventData);
        }

        public void OnUpdateSelected(BaseEventData eventData)
        {
            _manager.OnUpdateSelected(eventData);
        }



    }
}
