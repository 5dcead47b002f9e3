// Stand-in for UnityEngine.Resources and ResourceRequest (Unity's core module). There are no Resources
// folders here: assets are registered by path with the stand-in-only Resources.Register, and Load /
// LoadAll / LoadAsync look them up (paths relative to a Resources folder, without extension).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        internal Object _asset;

        public Object asset => _asset;
    }

    public class Resources
    {
        private static readonly Dictionary<string, List<Object>> s_assets = new Dictionary<string, List<Object>>(StringComparer.OrdinalIgnoreCase);

        // Stand-in only: makes an asset loadable at `path` (as if it were Resources/<path>.<ext>).
        public static void Register(string path, Object asset)
        {
            path = Normalize(path);
            if (!s_assets.TryGetValue(path, out var list))
            {
                s_assets[path] = list = new List<Object>();
            }
            if (!list.Contains(asset))
            {
                list.Add(asset);
            }
        }

        // Stand-in only: forgets the assets registered at `path`.
        public static void Unregister(string path) => s_assets.Remove(Normalize(path));

        private static string Normalize(string path) => (path ?? string.Empty).Replace('\\', '/').Trim('/');

        private static IEnumerable<Object> At(string path)
        {
            return s_assets.TryGetValue(Normalize(path), out var list) ? list.Where(o => o) : Enumerable.Empty<Object>();
        }

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            return At(path).FirstOrDefault(systemTypeInstance.IsInstanceOfType);
        }

        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();

        // Every asset in the folder `path` and its subfolders ("" for all).
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string folder = Normalize(path);
            return s_assets
                .Where(pair => folder.Length == 0 || pair.Key.Equals(folder, StringComparison.OrdinalIgnoreCase) || pair.Key.StartsWith(folder + "/", StringComparison.OrdinalIgnoreCase))
                .SelectMany(pair => pair.Value)
                .Where(o => o && systemTypeInstance.IsInstanceOfType(o))
                .ToArray();
        }

        // Completes at the start of the next host frame.
        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest();
            request._asset = Load(path, type);
            StandIn.CoroutineScheduler.Enqueue(request);
            return request;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var operation = new AsyncOperation();
            StandIn.CoroutineScheduler.Enqueue(operation);
            return operation;
        }

        internal static void ResetRegistry() => s_assets.Clear();
    }
}
