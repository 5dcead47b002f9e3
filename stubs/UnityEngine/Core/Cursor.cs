// Stand-in for UnityEngine.Cursor, CursorMode and CursorLockMode (Unity's core module): there is no real
// pointer here, so the cursor's texture, hotspot, mode, visibility and lock state are kept to be read back.
namespace UnityEngine
{
    public enum CursorMode
    {
        Auto = 0,
        ForceSoftware = 1
    }

    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2
    }

    public class Cursor
    {
        public static bool visible { get; set; } = true;

        public static CursorLockMode lockState { get; set; }

        // The last texture set (null for the system cursor), with its hotspot and mode.
        internal static Texture2D texture { get; private set; }

        internal static Vector2 hotspot { get; private set; }

        internal static CursorMode mode { get; private set; }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            StandIn.Host.Resetting += ResetCursor;
        }

        internal static void ResetCursor()
        {
            visible = true;
            lockState = CursorLockMode.None;
            SetCursor(null, Vector2.zero, CursorMode.Auto);
        }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Cursor.texture = texture;
            Cursor.hotspot = hotspot;
            mode = cursorMode;
        }
    }
}
