/*
 * Publishes the configured Camera into the CameraReference on Awake, if the reference field is
 * set.
 */
using UnityEngine;

namespace Rentetor.Tools.References
{
    public class RegisterCamera : MonoBehaviour
    {
        [SerializeField] Camera _camera;
        [SerializeField] CameraReference _cameraReference;

        void Awake()
        {
            _cameraReference?.SetObject(_camera);
        }
    }
}
