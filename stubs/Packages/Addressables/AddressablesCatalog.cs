// Stand-in only: the keyed registry that stands for the Addressables catalog (Unity builds it from the project's
// Addressables groups). A run fills it with Add(key, asset); loads look keys up here. A key "main[sub]" not found
// as such resolves to the sub-object named sub of the asset registered as main (a sprite of a SpriteAtlas, or a
// named entry of a registered collection). Host.Reset empties it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace StandIn
{
    public static class AddressablesCatalog
    {
        private static readonly Dictionary<object, object> _entries = new Dictionary<object, object>();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Host.AfterLateUpdate += DeferredCallbacks.Flush;
            Host.Resetting += () =>
            {
                Clear();
                DeferredCallbacks.Clear();
                UnityEngine.AddressableAssets.Addressables.ResetTracking();
            };
        }

        public static void Add(object key, object asset)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            lock (_entries)
            {
                _entries[key] = asset;
            }
        }

        public static bool Remove(object key)
        {
            lock (_entries)
            {
                return key != null && _entries.Remove(key);
            }
        }

        public static void Clear()
        {
            lock (_entries)
            {
                _entries.Clear();
            }
        }

        public static bool Contains(object key)
        {
            lock (_entries)
            {
                return key != null && _entries.ContainsKey(key);
            }
        }

        // A fresh key in the form AssetReference.RuntimeKeyIsValid accepts.
        public static string NewGuid() => Guid.NewGuid().ToString("N");

        public static bool TryGet(object key, Type type, out object asset)
        {
            asset = null;
            if (key == null)
            {
                return false;
            }
            object found;
            bool hasEntry;
            lock (_entries)
            {
                hasEntry = _entries.TryGetValue(key, out found);
            }
            if (hasEntry)
            {
                return Accept(found, type, out asset);
            }
            if (key is string text && text.EndsWith("]", StringComparison.Ordinal))
            {
                int open = text.IndexOf('[');
                if (open > 0)
                {
                    string main = text.Substring(0, open);
                    string sub = text.Substring(open + 1, text.Length - open - 2);
                    lock (_entries)
                    {
                        hasEntry = _entries.TryGetValue(main, out found);
                    }
                    if (hasEntry)
                    {
                        return Accept(FindSubObject(found, sub), type, out asset);
                    }
                }
            }
            return false;
        }

        private static bool Accept(object found, Type type, out object asset)
        {
            asset = null;
            if (found == null || (found is UnityEngine.Object unityObject && unityObject == null))
            {
                return false;
            }
            if (!type.IsInstanceOfType(found))
            {
                return false;
            }
            asset = found;
            return true;
        }

        private static object FindSubObject(object main, string name)
        {
            if (main is UnityEngine.U2D.SpriteAtlas atlas)
            {
                return atlas.GetSprite(name);
            }
            if (main is IEnumerable items && !(main is string))
            {
                foreach (object item in items)
                {
                    if (item is UnityEngine.Object unityObject && unityObject != null && unityObject.name == name)
                    {
                        return item;
                    }
                }
            }
            return null;
        }
    }
}
