/*
 * Applies a fixed target frame rate whenever the component is enabled.
 */
using UnityEngine;

namespace Rentetor.Tools.Framerate
{
    [AddComponentMenu("Rentetor/Tools/Framerate/SetTargetFPS")]
    public class SetTargetFPS : MonoBehaviour
    {
        [SerializeField]
        private int _target = 30;
        private void OnEnable()
        {
            SetFPS();
        }

        private void SetFPS()
        {
            // While vSyncCount is non-zero, Unity ignores targetFrameRate on most platforms, so
            // this must come first.
            QualitySettings.vSyncCount = 0;  // VSync must be disabled
            Application.targetFrameRate = _target;
        }
    }

}
