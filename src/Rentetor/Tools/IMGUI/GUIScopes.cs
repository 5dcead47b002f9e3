using UnityEngine;

namespace Rentetor.Tools.IMGUI
{
    /// <summary>
    /// A utility class for managing GUI.enabled state within a scope.
    /// </summary>
    public class GUIEnableScope : System.IDisposable
    {
        /// <summary>
        /// Constructor for the GUIEnableScope class.
        /// </summary>
        /// <param name="enabled">Boolean representing the desired GUI.enabled state.</param>
        public GUIEnableScope(bool enabled)
        {
            // The value is captured at construction and restored on Dispose. Nested scopes must be
            // disposed in reverse order, or an outer value gets overwritten by a stale one.
            _backup = UnityEngine.GUI.enabled;
            UnityEngine.GUI.enabled = enabled;
        }

        /// <summary>
        /// Restores the GUI.enabled state to its backup.
        /// </summary>
        public void Dispose()
        {
            UnityEngine.GUI.enabled = _backup;
        }

        bool _backup = false;
    }

    /// <summary>
    /// A utility class for managing GUI color within a scope.
    /// </summary>
    public class GUIColorScope : System.IDisposable
    {
        /// <summary>
        /// Constructor for the GUIColorScope class.
        /// </summary>
        /// <param name="color">Color to set GUI color to.</param>
        public GUIColorScope(Color color)
        {
            // GUI.color tints both background and content of everything drawn until Dispose.
            _backup = UnityEngine.GUI.color;
            UnityEngine.GUI.color = color;
        }

        /// <summary>
        /// Restores the GUI color to its backup.
        /// </summary>
        public void Dispose()
        {
            UnityEngine.GUI.color = _backup;
        }

        Color _backup;
    }

    /// <summary>
    /// A utility class for managing GUI background color within a scope.
    /// </summary>
    public class GUIBackgroundColorScope : System.IDisposable
    {
        /// <summary>
        /// Constructor for the GUIBackgroundColorScope class.
        /// </summary>
        /// <param name="color">Color to set GUI background color to.</param>
        public GUIBackgroundColorScope(Color color)
        {
            // Tints only backgrounds. It combines with any GUI.color in effect.
            _backup = UnityEngine.GUI.backgroundColor;
            UnityEngine.GUI.backgroundColor = color;
        }

        /// <summary>
        /// Restores the GUI background color to its backup.
        /// </summary>
        public void Dispose()
        {
            UnityEngine.GUI.backgroundColor = _backup;
        }

        Color _backup;
    }
}
