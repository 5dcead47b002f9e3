/*
 * Requests a fullscreen resolution of the serialized size, 1920x1080 by default, each time the
 * component is enabled.
 */
namespace Rentetor.Tools.GUI
{
    using UnityEngine;

    public class SetResolution : MonoBehaviour
    {
        [SerializeField] private Vector2Int _target = new Vector2Int(1920, 1080);

        private void OnEnable()
        {
            Setup();
        }

        private void Setup()
        {
            Screen.SetResolution(_target.x, _target.y, true);
        }
    }
}
