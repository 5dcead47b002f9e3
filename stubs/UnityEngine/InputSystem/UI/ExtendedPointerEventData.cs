// Stand-in for UnityEngine.InputSystem.UI.ExtendedPointerEventData and UIPointerType (Unity's Input System
// package): pointer event data that also names the device and kind of pointer.
using UnityEngine.EventSystems;

namespace UnityEngine.InputSystem.UI
{
    public enum UIPointerType
    {
        None,
        MouseOrPen,
        Touch,
        Tracked,
    }

    public class ExtendedPointerEventData : PointerEventData
    {
        public ExtendedPointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public InputControl control { get; set; }

        public InputDevice device { get; set; }

        public int touchId { get; set; }

        public UIPointerType pointerType { get; set; }

        public Vector3 trackedDevicePosition { get; set; }

        public Quaternion trackedDeviceOrientation { get; set; }

        public override string ToString() => base.ToString() + $"\ndevice: {device}\npointerType: {pointerType}\ntouchId: {touchId}";
    }
}
