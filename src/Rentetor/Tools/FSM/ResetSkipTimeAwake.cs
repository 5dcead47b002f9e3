/*
 * On Awake, restores normal speed through the referenced SkipTime if set, else by resetting
 * Time.timeScale to 1.
 */
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    public class ResetSkipTimeAwake : MonoBehaviour
    {
        [SerializeField] private SkipTime _skipTime = default;

        private void Awake()
        {
            if(_skipTime.IsNotNull())
            {
                _skipTime.NormalMode();
                return;
            }
            Time.timeScale = 1f;
        }
    }
}
