// Stand-in for UnityEngine.AddressableAssets.AssetReference and its typed forms (Unity's Addressables package):
// a serialized asset GUID (plus an optional sub-object name) used as the key into the catalog.
using System;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public interface IKeyEvaluator
    {
        object RuntimeKey { get; }

        bool RuntimeKeyIsValid();
    }

    [Serializable]
    public class AssetReference : IKeyEvaluator
    {
        [SerializeField]
        private string m_AssetGUID = string.Empty;
        [SerializeField]
        private string m_SubObjectName;
        [SerializeField]
        private string m_SubObjectType;

        [NonSerialized]
        private AsyncOperationHandle _operation;

        public AssetReference()
        {
        }

        public AssetReference(string guid)
        {
            m_AssetGUID = guid ?? string.Empty;
        }

        public virtual string AssetGUID => m_AssetGUID;

        public virtual string SubObjectName
        {
            get => m_SubObjectName;
            set => m_SubObjectName = value;
        }

        // "guid", or "guid[subObjectName]" for a sub-object (the catalog's sub-object key form).
        public virtual object RuntimeKey
        {
            get
            {
                string guid = m_AssetGUID ?? string.Empty;
                return string.IsNullOrEmpty(m_SubObjectName) ? guid : guid + "[" + m_SubObjectName + "]";
            }
        }

        public virtual bool RuntimeKeyIsValid()
        {
            return !string.IsNullOrEmpty(m_AssetGUID) && Guid.TryParse(m_AssetGUID, out _);
        }

        public AsyncOperationHandle OperationHandle => _operation;

        public bool IsValid() => _operation.IsValid();

        public bool IsDone => _operation.IsDone;

        public virtual Object Asset => _operation.IsValid() ? _operation.Result as Object : null;

        public virtual AsyncOperationHandle<TObject> LoadAssetAsync<TObject>()
        {
            if (_operation.IsValid())
            {
                Debug.LogError("Attempting to load AssetReference that has already been loaded. Handle is exposed through getter OperationHandle");
                return _operation.Convert<TObject>();
            }
            AsyncOperationHandle<TObject> handle = Addressables.LoadAssetAsync<TObject>(RuntimeKey);
            _operation = handle;
            return handle;
        }

        public virtual AsyncOperationHandle<GameObject> InstantiateAsync(Transform parent = null, bool instantiateInWorldSpace = false)
        {
            return Addressables.InstantiateAsync(RuntimeKey, parent, instantiateInWorldSpace);
        }

        public virtual AsyncOperationHandle<GameObject> InstantiateAsync(Vector3 position, Quaternion rotation, Transform parent = null)
        {
            return Addressables.InstantiateAsync(RuntimeKey, position, rotation, parent);
        }

        public virtual void ReleaseAsset()
        {
            if (!_operation.IsValid())
            {
                Debug.LogWarning("Cannot release a null or unloaded asset.");
                return;
            }
            Addressables.Release(_operation);
            _operation = default;
        }

        public virtual void ReleaseInstance(GameObject obj)
        {
            Addressables.ReleaseInstance(obj);
        }

        public virtual bool ValidateAsset(Object obj) => true;

        public virtual bool ValidateAsset(string path) => true;

        public override string ToString() => "[" + m_AssetGUID + "]";
    }

    [Serializable]
    public class AssetReferenceT<TObject> : AssetReference where TObject : Object
    {
        public AssetReferenceT(string guid) : base(guid)
        {
        }

        public new TObject Asset => base.Asset as TObject;

        public virtual AsyncOperationHandle<TObject> LoadAssetAsync() => LoadAssetAsync<TObject>();

        public override bool ValidateAsset(Object obj) => obj is TObject;
    }

    [Serializable]
    public class AssetReferenceGameObject : AssetReferenceT<GameObject>
    {
        public AssetReferenceGameObject(string guid) : base(guid)
        {
        }
    }

    [Serializable]
    public class AssetReferenceSprite : AssetReferenceT<Sprite>
    {
        public AssetReferenceSprite(string guid) : base(guid)
        {
        }
    }

    // A sprite packed in a SpriteAtlas: the GUID is the atlas's, SubObjectName the sprite's name.
    [Serializable]
    public class AssetReferenceAtlasedSprite : AssetReferenceT<Sprite>
    {
        public AssetReferenceAtlasedSprite(string guid) : base(guid)
        {
        }

        public override bool ValidateAsset(Object obj) => obj is U2D.SpriteAtlas;
    }
}
