/*
 * Contextual reference that picks a BoolValueRef by the active context, taking its entries from
 * the serialized _configurations array.
 */
using UnityEngine;
using Values;

namespace Rentetor.Tools.References
{
    [CreateAssetMenu(menuName = "Rentetor/References/ContextalBoolValueRefReference")]
    public class ContextualBoolValueRefReference : ContextualReference<BoolValueRef>
    {
        [SerializeField] private Config[] _configurations;

        protected override ContextObjectKeyValue<BoolValueRef>[] Configurations
        {
            get
            {
                return _configurations;
            }
        }

        /// <summary>
        /// A concrete subclass gives that serialized array a non-generic element type.
        /// </summary>
        [System.Serializable]
        public class Config : ContextObjectKeyValue<BoolValueRef>
        {
        }
    }
}
