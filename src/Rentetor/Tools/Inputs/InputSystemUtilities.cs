using System;
using System.Collections.Generic;
using Rentetor.Tools.Extensions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.UI;
using UnityEngine.InputSystem.Users;
using UnityEngine.InputSystem.Utilities;
using UnityEngine.UI;

namespace Rentetor.Tools.Inputs
{
    public static class InputSystemUtilities
    {
        public static readonly int UILayer = LayerMask.NameToLayer("UI");
        
        // Dummy base event data for dispatching events like select/deselect
        private static BaseEventData m_DummyData;
        
        public static bool IsPointerOnUI()
        {
            //fetch last valid raycast
            if (!TryGetLastPointerRaycastResult(out RaycastResult latestRaycast))
                return false;
            
            //no valid raycast or gameobject
            if (!latestRaycast.isValid || latestRaycast.gameObject == null)
                return false;
            
            GameObject obtainedGameObject = latestRaycast.gameObject;
            
            //hard check UI layer
            if (obtainedGameObject.layer == UILayer)
                return true;

            //player is raycasting onto a UI element with graphic and graphic raycaster
            if (obtainedGameObject.TryGetComponent(out Graphic graphicTarget) && graphicTarget.canvas != null)
                return true;
            
            return false;
        }

        public static bool IsApplicationFocused()
        {
            return Application.isFocused;
        }

        public static bool TryGetLastPointerRaycastResult(out RaycastResult raycast)
        {
            raycast = default;
            EventSystem evs = EventSystem.current;
            if (evs.IsNull())
                return false;
            
            //FETCH LAST RAYCAST OBJECT PER INPUT SYSTEM:
            BaseInputModule inputModule = evs.currentInputModule;
            
            if (inputModule is InputSystemUIInputModule inputSystemUIInputModule)
            {
                var pointer = Pointer.current;
                if (pointer == null)
                    return false;
                
                raycast = inputSystemUIInputModule.GetLastRaycastResult(pointer.deviceId);
                return raycast.isValid;
            }
            
            //if type is old input system
            if (inputModule is CustomStandaloneInputModule)
            {
                var ped = CustomStandaloneInputModule.CurrentEventData;
                if (ped == null)
                    return false;
                
#pragma warning disable CS0618 //obsolete for input system
                raycast = ped.pointerCurrentRaycast;
#pragma warning restore CS0618 //obsolete for input system

                return raycast.isValid;
            }
            
            return false;
        }

        public static bool IsRaycastChildOf(List<Transform> parents, out Transform parent)
        {
            parent = null;
            
            if (!TryGetLastPointerRaycastResult(out RaycastResult raycast))
                return false;
            
            if(raycast.gameObject == null)
                return false;

            var parentCurrent = raycast.gameObject.transform;
            parent = parentCurrent.parent;
            while (parent != null)
            {
                if (parents.Contains(parent))
                    return true;

                parent = parent.parent;
            }
            
            return false;
        }
        
        
        public static bool TryGetMainInputUser(out InputUser mainUser)
        {
            //Test for valid paired user
            foreach (var user in InputUser.all)
                if (user.valid)
                {
                    mainUser = user;
                    return true;
                }
            
            //default
            mainUser = default;
            return false;
        }

        public static PoolableList<InputDevice> PoolMissingDevices(out List<InputDevice> missingDevices)
        {
            var pool = PoolableList<InputDevice>.Pool(out missingDevices);
            FillMissingDevices(missingDevices);
            return pool;
        }

        private static void FillMissingDevices(List<InputDevice> missingDevices)
        {
            if (!TryGetMainInputUser(out var mainUser))
                return;
            
            FillMissingDevices(mainUser.pairedDevices, missingDevices);
            FillMissingDevices(mainUser.lostDevices, missingDevices);
        }

        /// <summary>
        /// Not the best circumstance to favor Events.
        ///
        /// When you want to see if you should display an icon that loses or show visual queues for a said device / display a info banner.
        /// 
        /// Fills missingDevices with the non-added devices.
        /// </summary>
        public static void FillMissingDevices(ReadOnlyArray<InputDevice> devices, List<InputDevice> missingDevices)
        {
            foreach (var device in devices)
                if (!device.added)
                    missingDevices.AddNotNullNoDuplicate(device);
        }

        public static bool TryGetDevice<TDevice>(out TDevice device) where TDevice : InputDevice
        {
            //nothing found
            if (!TryGetMainInputUser(out var mainUser))
            {
                device = InputSystem.GetDevice<TDevice>();
                return device != null;
            }

            return mainUser.pairedDevices.TryGet(out device);
        }
        
        private static BaseEventData BaseEventDataCache
        {
            get
            {
                if (m_DummyData == null && EventSystem.current != null)
                    m_DummyData = new BaseEventData(EventSystem.current);
                return m_DummyData;
            }
        }

        public static void SetNavigate(Component navigated)
        {
            SetNavigate(navigated.IsNull() ? null : navigated.gameObject);
        }
        public static void SetNavigate(GameObject navigated)
        {
            if (navigated.IsNull())
            {
                ClearNavigate();
                return;
            }
            
            //requires an active EventSystem in the scene
            var evs = EventSystem.current;
            
            if (evs.IsNull())
                return;
            
            // Set the object as selected (useful for ISelectHandler and scene focus tracking)
            evs.SetSelectedGameObject(navigated);
        }

        public static void SetNavigateIsolate(Component navigated, bool toggle)
        {
            if (navigated.IsNull())
                return;
            
            SetNavigateIsolate(navigated.gameObject, toggle);
        }
        public static void SetNavigateIsolate(GameObject navigated, bool toggle)
        {
            if (navigated.IsNull())
                return;
            
            // Execute events on the specific target (ignores focus/active scene logic)
            if (toggle)
            {
                ExecuteEvents.Execute(navigated, BaseEventDataCache, ExecuteEvents.selectHandler);
                return;
            }
            
            ExecuteEvents.Execute(navigated, BaseEventDataCache, ExecuteEvents.deselectHandler);
        }

        public static void ClearNavigate()
        {
            var evs = EventSystem.current;
            if (evs.IsNull())
                return;
            
            evs.SetSelectedGameObject(null);
        }
        
        public static bool TryGetCurrentNavigated(out GameObject navigated)
        {
            var evs = EventSystem.current;
            if (evs == null)
            {
                navigated = null;
                return false;
            }

            navigated = evs.currentSelectedGameObject;
            return navigated != null;
        }

        private static Action _onAfterUpdateCallback = null;

        public static void DispatchAfterInputSystemUpdate(Action callback)
        {
            if(callback == null)
                return;

            if (_onAfterUpdateCallback == null)
                InputSystem.onAfterUpdate += InputSystem_OnAfterUpdate;
            
            _onAfterUpdateCallback += callback;
        }

        private static void InputSystem_OnAfterUpdate()
        {
            var call = _onAfterUpdateCallback;
                
            //unsub
            InputSystem.onAfterUpdate -= InputSystem_OnAfterUpdate;
            _onAfterUpdateCallback = null;
            
            //call
            call();
        }

#if ENABLE_INPUT_SYSTEM
        public static bool UseNewInputSystem => true;
        public static bool UseOldInputSystem => false;
#else
        public static bool UseNewInputSystem => false;
        public static bool UseOldInputSystem => true;
#endif

        private static bool _onValidChangeCalled = false;
        private static Action _onValidChange = null;
        private static Action _onValidChangeDispatchCallback = null;
        private static Action OnValidChangeDispatchCallback
        {
            get
            {
                if (_onValidChangeDispatchCallback == null)
                    _onValidChangeDispatchCallback = OnValidChangeDispatch;

                return _onValidChangeDispatchCallback;
            }
        }

        public static void ListenValid(Action callback,
            bool toggle)
        {
            if (toggle)
            {
                _onValidChange += callback;
                return;
            }

            _onValidChange -= callback;
        }
        
        public static void CallOnValidChange()
        {
            if (_onValidChangeCalled)
                return;
                
            _onValidChangeCalled = true;
            
            DispatchAfterInputSystemUpdate(OnValidChangeDispatchCallback);
        }
        private static void OnValidChangeDispatch()
        {
            _onValidChangeCalled = false;
            _onValidChange?.Invoke();
        }
    }
}
