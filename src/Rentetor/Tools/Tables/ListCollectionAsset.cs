using System.Collections.Generic;
using UnityEngine;
using Values;

namespace Rentetor.Tools.Tables
{
    /// <summary>
    /// Table that stores collections of items as simple lists with no extra mapping needed. This allows for easy serialization directly in the inspector.
    /// </summary>
    public class ListCollectionAsset<TAsset> : CollectionAsset<TAsset> where TAsset : Object
    {
        /// <summary>
        /// The serialized list is exposed directly as Collection, so changes through Collection
        /// change the asset's data.
        /// </summary>
        [SerializeField] private List<TAsset> _entries;
        protected override ICollection<TAsset> Collection => _entries;
    }
}
