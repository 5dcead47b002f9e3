/*
 * Helpers that subscribe or unsubscribe UnityEvent and button listeners through one bool, and that
 * set button interactability. They return without action on a null target.
 */
using Rentetor.Tools.GUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace System
{
    public static class EventExtensions
    {
        public static void Listen(this UnityEvent unityEvent, UnityAction listener, bool listen)
        {
            if (listen)
            {
                // Removing first means that listening twice still registers the listener only
                // once.
                unityEvent?.RemoveListener(listener);
                unityEvent?.AddListener(listener);
            }
            else
                unityEvent?.RemoveListener(listener);
        }

        public static void Listen<T>(this UnityEvent<T> unityEvent, UnityAction<T> listener, bool listen)
        {
            if (listen)
            {
                unityEvent?.RemoveListener(listener);
                unityEvent?.AddListener(listener);
            }
            else
                unityEvent?.RemoveListener(listener);
        }

        public static void Listen(this Button button, UnityAction listener, bool listen)
        {
            if (button == null)
                return;

            if (listen)
                button.onClick.AddListener(listener);
            else
                button.onClick.RemoveListener(listener);
        }

        public static void Listen(this LButton button, Action listener, bool listen)
        {
            if (button == null)
                return;

            // LButton takes an Action instead of a UnityAction and handles subscription through
            // ListenClick.
            button.ListenClick(listener, listen);
        }

        public static void ClearListeners(this Button button)
        {
            if (button == null)
                return;

            button.onClick.RemoveAllListeners();
        }

        public static void SafeSetInteractable(this Button button, bool interactable)
        {
            if (button == null)
                return;

            button.interactable = interactable;

            // An LButton on the same GameObject is given the same state, so both components agree.
            if (button.TryGetComponent<LButton>(out var lbutton))
                lbutton.SafeSetInteractable(interactable);
        }

        public static void SafeSetInteractable(this LButton button, bool interactable)
        {
            if (button == null)
                return;

            button.IsInteractable = interactable;
        }
    }
}
