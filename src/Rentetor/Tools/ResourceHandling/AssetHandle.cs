/*
 * Handle for ScriptableObject assets that takes an item's id from its UniqueId.
 */
using UnityEngine;

namespace Rentetor.Tools.ResourceHandling
{
    public class AssetHandle<T> : Handle<T> where T : ScriptableObject, IContextualizable
    {
        protected override string GetId(T item) => item?.UniqueId;
    }
}
