/*
 * Abstract metadata holding a serialized string id; Create makes a subclass instance and sets the
 * private field, which subclasses cannot assign themselves.
 */
using System;
using UnityEngine;
using UnityEngine.Localization.Metadata;

namespace Rentetor.Tools.Localization
{
    [Serializable]
    public abstract class IdTag : LSharedTableEntryMetadata
    {
        [SerializeField] private string _id;
        
        public string Id => _id;

        internal static TIdTag Create<TIdTag>(string id) where TIdTag : IdTag, new()
        {
            var tag = new TIdTag
            {
                _id = id
            };
            
            return tag;
        }
    }
}
