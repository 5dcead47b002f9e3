/*
 * Component that returns a configured set of value and reference assets to their defaults when it
 * is enabled, disabled, or both. Two inspector flags choose which of these events trigger the
 * reset. Array slots that are null are skipped.
 */
using Rentetor.Tools.References;
using UnityEngine;

namespace Values
{
    public class ResetValues : MonoBehaviour
    {
        [SerializeField] private Value[] _values;
        [SerializeField] private Reference[] _references;

        [SerializeField] private bool _resetOnEnable;
        [SerializeField] private bool _resetOnDisable;

        // Lifecycle -----------------------------------------------------

        private void OnEnable()
        {
            if (_resetOnEnable)
                Reset();
        }

        private void OnDisable()
        {
            if (_resetOnDisable)
                Reset();
        }

        /// <summary>
        /// Unity also calls a method named Reset in the editor when this component is added or
        /// reset from its context menu, so this code runs then too.
        /// </summary>
        private void Reset()
        {
            // Values are reset before references. Resetting a Value<T> goes through Set, so its
            // listeners are notified.
            for (int i = 0, iMax = _values.Length; i < iMax; i++)
            {
                Value value = _values[i];
                value?.Reset();
            }

            for (int i = 0, iMax = _references.Length; i < iMax; i++)
            {
                Reference reference = _references[i];
                reference?.Reset();
            }
        }
    }
}
