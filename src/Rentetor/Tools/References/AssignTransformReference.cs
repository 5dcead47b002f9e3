/*
 * Publishes its own Transform into the assigned TransformReference on Awake, skipped when the
 * field is null.
 */
using UnityEngine;

namespace Rentetor.Tools.References
{
    public class AssignTransformReference : MonoBehaviour
    {
        [SerializeField] private TransformReference _ref;

        private void Awake() { _ref?.SetObject(transform); }
    }

}
