/*
 * Addressables reference restricted to SpriteListValue assets and identified by the asset's GUID.
 */
using System;
using UnityEngine.AddressableAssets;

namespace Values
{
    [Serializable]
    public class SpriteListAAReference : AssetReferenceT<SpriteListValue>
    {
        public SpriteListAAReference() : base(string.Empty)
        {
        }

        public SpriteListAAReference(string guid) : base(guid)
        {
        }
    }
}
