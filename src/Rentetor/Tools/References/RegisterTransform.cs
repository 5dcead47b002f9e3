/*
 * Publishes the configured Transform into the TransformReference on Awake, if that field is set.
 */
using UnityEngine;

namespace Rentetor.Tools.References
{
    public class RegisterTransform : MonoBehaviour
    {
        [SerializeField] Transform _transform;
        [SerializeField] TransformReference _transformReference;

        void Awake()
        {
            _transformReference?.SetObject(_transform);
        }
    }
}
