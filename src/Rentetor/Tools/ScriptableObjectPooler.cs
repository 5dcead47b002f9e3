/*
 * Pools ScriptableObject instances created at runtime. Each instance is named by pool size, and
 * destroyed objects are treated as null so Get skips them.
 */
using Sirenix.Utilities;
using UnityEngine;

namespace Rentetor.Tools
{
	public class ScriptableObjectPooler<T> : Pooler<T> where T : ScriptableObject, IPoolable
    {
        public ScriptableObjectPooler() : base(0)
        {
        }

        public ScriptableObjectPooler(int initialCount) : base(initialCount)
        {
        }

        public override void Clear()
        {
            base.Clear();
        }

        protected override T InstantiateElement()
        {
            T instance = ScriptableObject.CreateInstance<T>();
            // Appends the pool's total count at creation time; e.g. with three elements already
            // tracked, the suffix is 3.
            instance.name = $"{instance.name} {TotalCount}";
            return instance;
        }

        protected override bool IsNull(T element)
        {
            return element.SafeIsUnityNull();
        }
    }
}
