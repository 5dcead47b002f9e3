// Stand-in for UnityEngine.InputSystem.LowLevel.InputState (Unity's Input System package): writes a value
// straight into a control; enabled actions bound to it react at once.
namespace UnityEngine.InputSystem.LowLevel
{
    public static class InputState
    {
        public static uint updateCount => InputSystem.s_UpdateCount;

        public static double currentTime => InputSystem.CurrentTime;

        public static void Change<TValue>(InputControl<TValue> control, TValue value) where TValue : struct
        {
            if (control == null)
            {
                throw new System.ArgumentNullException(nameof(control));
            }
            InputSystem.ChangeNow(control, value);
        }
    }
}
