/*
 * Lets plain Unity transforms and RectTransforms be pooled with no per-use setup or reset, and
 * supplies a serializable pooler type and a component type for pooling RectTransform objects.
 */
using UnityEngine;

namespace Rentetor.Tools
{
    public class PoolableTransform : MonoBehaviour, IPoolable
    {
        public void Prepare()
        {
        }

        public void ResetElement()
        {
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class PoolableRectTransform : PoolableTransform
    {
        private RectTransform _rect;
        /// <summary>
        /// Looked up on first access and then cached.
        /// </summary>
        public RectTransform Rect => _rect ?? (_rect = GetComponent<RectTransform>());
    }

    [System.Serializable]
    public class RectTransformPooler : BehaviourPooler<PoolableRectTransform>
    {
        public RectTransformPooler(int initialCount) : base(initialCount)
        {
        }
    }

    public class RectTransformPoolerComponent : BehaviourPoolerComponent<PoolableRectTransform, RectTransformPooler>
    {
    }
}
