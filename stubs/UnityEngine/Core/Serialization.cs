// Stand-in for UnityEngine.ISerializationCallbackReceiver and UnityEngine.LazyLoadReference<T> (Unity's
// core module). Instantiate and JsonUtility call the callbacks around copying, as Unity's serializer does.
using System;

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }

    // A reference to an asset that Unity loads on first access; here the asset is simply held.
    [Serializable]
    public struct LazyLoadReference<T> where T : Object
    {
        [SerializeField]
        private T m_Asset;

        public LazyLoadReference(T asset)
        {
            m_Asset = asset;
        }

        public LazyLoadReference(int instanceID)
        {
            m_Asset = Object.FindByInstanceId(instanceID) as T;
        }

        public bool isSet => (object)m_Asset != null;

        // Set, but the object it pointed to is gone.
        public bool isBroken => (object)m_Asset != null && !m_Asset;

        public T asset
        {
            get => m_Asset ? m_Asset : null;
            set => m_Asset = value;
        }

        public int instanceID
        {
            get => (object)m_Asset != null ? m_Asset.GetInstanceID() : 0;
            set => m_Asset = Object.FindByInstanceId(value) as T;
        }

        public static implicit operator LazyLoadReference<T>(T asset) => new LazyLoadReference<T>(asset);

        public static implicit operator LazyLoadReference<T>(int instanceID) => new LazyLoadReference<T>(instanceID);
    }
}
