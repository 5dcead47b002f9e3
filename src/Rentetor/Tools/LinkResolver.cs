/*
 * Resolves a link id to a description. The resolver asks its modules in list order and stops at
 * the first that succeeds. The descriptor-based module finds its entry whose UniqueId equals the
 * link and asks its descriptor for that entry's description.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools
{
    [CreateAssetMenu(fileName = "LinkResolver", menuName = "Rentetor/GUI/LinkResolver")]
    public class LinkResolver : RentetorScriptableObject
    {
        [SerializeField] List<LinkResolverModule> _modules;

        public bool TryGetLinkedText(string link, out Description result)
        {
            foreach (var module in _modules)
            {
                if (module.TryGetValue(link, out result)) return true;
            }

            result = null;
            return false;
        }
    }

    public abstract class LinkResolverModule : ScriptableObject
    {
        public abstract bool TryGetValue(string link, out Description result);
    }

    public abstract class LinkResolverModuleByDescriptor<T, TDescriptor> : LinkResolverModule
        where T : ScriptableObject, IContextualizable
        where TDescriptor : ContextualizableDescriptor<T>
    {
        [SerializeField] List<T>  _entries;
        [SerializeField] TDescriptor _descriptor;

        public override bool TryGetValue(string link, out Description result)
        {
            foreach (var entry in _entries)
            {
                // The comparison is exact and case-sensitive, and the first matching entry
                // decides. If the descriptor fails, the module reports failure without trying
                // later entries, and the resolver moves on to its next module.
                if (entry.UniqueId == link)
                {
                    bool success = _descriptor.TryGetDescription(entry, out Description<T> description);
                    result = description;
                    return success;
                }
            }

            result = null;
            return false;
        }
    }
}
