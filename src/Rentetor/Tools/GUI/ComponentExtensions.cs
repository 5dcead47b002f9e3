using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
    public static class ComponentExtensions
    {
        /// <summary>
        /// First component of type T on the component's GameObject. With includeSelf false the
        /// component itself is skipped, so a component can look for another T beside it. With
        /// includeInactive false only active and enabled components count.
        /// </summary>
        public static bool TryGetComponent<T>(this Component component, bool includeInactive, bool includeSelf, out T result)
        {
            result = default;
            var gameObject = component.SafeGO();
            if (gameObject == null)
                return false;

            using (gameObject.PoolComponents(out List<T> components))
            {
                foreach (var candidate in components)
                {
                    if (!includeSelf && ReferenceEquals(candidate, component))
                        continue;
                    if (!includeInactive && candidate is Object unityObject && !unityObject.IsActiveAndEnabled())
                        continue;

                    result = candidate;
                    return true;
                }
            }

            return false;
        }
    }
}
