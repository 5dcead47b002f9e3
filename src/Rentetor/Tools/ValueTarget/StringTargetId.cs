/*
 * Optionally renames its GameObject to each incoming string, and offers the stored string, or the
 * GameObject's name, as its unique id.
 */
using Values;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
    using static ExecuteAlways;

    public class StringTargetId : StringTarget, IUniqueId
    {
        [SerializeField] private bool _setName = true;
        protected override void UpdateTarget(string value)
        {
            if (_setName == false) return;
            gameObject.name = value;
        }

        /// <summary>
        /// Falls back to the GameObject's name only when the stored value comes back null.
        /// </summary>
        public string UniqueId => _valueRef.SafeGetOrDefault() ?? gameObject.name;
    }
}
