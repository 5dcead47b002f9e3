/*
 * Asset table mapping each key to a list of assets, held in a serialized dictionary that it
 * exposes to the base class as Dictionary.
 */
using System.Collections.Generic;
using Rentetor.Tools.Generic;
using Rentetor.Tools.GUI;
using Rentetor.Tools.Tables.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using Values;

namespace Rentetor.Tools.Tables.Generic
{
    public class AssetListTable<TKey, TAsset> : AssetCollectionTable<TKey, List<TAsset>, TAsset> where TAsset : Object
    {
        [SerializeField] private SerializedDictionary<TKey, List<TAsset>> _entries;
        protected override IDictionary<TKey, List<TAsset>> Dictionary => _entries;
    }
}
