// Stand-in for UnityEngine.SceneManagement (Unity's core module): Scene, SceneManager and LoadSceneMode.
// There are no scene files here: the host starts with one empty loaded scene ("SampleScene"), objects
// are created in the active scene, CreateScene adds more, and DontDestroyOnLoad moves roots to the
// "DontDestroyOnLoad" scene. Loading a scene by name makes a new empty scene of that name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene : IEquatable<Scene>
    {
        private readonly int _handle;

        internal Scene(int handle)
        {
            _handle = handle;
        }

        public int handle => _handle;

        private SceneManager.SceneData Data => SceneManager.GetData(_handle);

        public bool IsValid() => Data != null;

        public string name => Data?.Name;

        public string path => Data?.Path;

        /// <summary>
        /// Scenes loaded by name get -1 here; Unity gives them their index in the build settings
        /// and keeps -1 for scenes outside them, such as created ones.
        /// </summary>
        public int buildIndex => Data?.BuildIndex ?? -1;

        public bool isLoaded => Data != null && Data.IsLoaded;

        /// <summary>
        /// Always false here; in the Unity editor it is true while the scene has unsaved changes.
        /// </summary>
        public bool isDirty => false;

        public int rootCount => Data?.Roots.Count ?? 0;

        public GameObject[] GetRootGameObjects() => Data?.Roots.Where(go => go.IsAlive).ToArray() ?? new GameObject[0];

        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            rootGameObjects.AddRange(GetRootGameObjects());
        }

        public bool Equals(Scene other) => _handle == other._handle;

        public override bool Equals(object other) => other is Scene scene && Equals(scene);

        public override int GetHashCode() => _handle;

        public static bool operator ==(Scene lhs, Scene rhs) => lhs._handle == rhs._handle;

        public static bool operator !=(Scene lhs, Scene rhs) => lhs._handle != rhs._handle;
    }

    public class SceneManager
    {
        internal sealed class SceneData
        {
            public string Name;
            public string Path;
            public int BuildIndex;
            public bool IsLoaded;
            public readonly List<GameObject> Roots = new List<GameObject>();
        }

        private static readonly Dictionary<int, SceneData> s_scenes = new Dictionary<int, SceneData>();
        private static readonly List<int> s_loadOrder = new List<int>();
        private static int s_nextHandle;
        private static int s_activeHandle;
        private static int s_dontDestroyHandle;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static event Action<Scene> sceneUnloaded;

        public static event Action<Scene, Scene> activeSceneChanged;

        static SceneManager()
        {
            ResetScenes();
        }

        /// <summary>
        /// Once the DontDestroyOnLoad scene exists it is in the load order, so it counts here and
        /// can be reached through GetSceneAt; Unity leaves it out of both.
        /// </summary>
        public static int sceneCount => s_loadOrder.Count;

        public static int loadedSceneCount => s_loadOrder.Count(h => s_scenes[h].IsLoaded);

        public static Scene GetActiveScene() => new Scene(s_activeHandle);

        public static bool SetActiveScene(Scene scene)
        {
            var data = GetData(scene.handle);
            if (data == null || !data.IsLoaded || scene.handle == s_dontDestroyHandle)
            {
                return false;
            }
            var previous = GetActiveScene();
            s_activeHandle = scene.handle;
            if (previous != scene)
            {
                activeSceneChanged?.Invoke(previous, scene);
            }
            return true;
        }

        public static Scene GetSceneAt(int index) => new Scene(s_loadOrder[index]);

        public static Scene GetSceneByName(string name)
        {
            return new Scene(s_loadOrder.FirstOrDefault(h => s_scenes[h].Name == name || s_scenes[h].Path == name));
        }

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            return new Scene(s_loadOrder.FirstOrDefault(h => s_scenes[h].BuildIndex == buildIndex));
        }

        public static Scene CreateScene(string sceneName)
        {
            if (s_loadOrder.Any(h => s_scenes[h].Name == sceneName))
            {
                throw new ArgumentException("A scene named '" + sceneName + "' is already loaded.");
            }
            return new Scene(AddScene(sceneName, "", -1));
        }

        // Single unloads every other scene (destroying its objects, except DontDestroyOnLoad ones) and
        // makes the new one active; Additive adds it.
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        /// <summary>
        /// Here any name loads at once as a new empty scene. Unity finishes the load in the next
        /// frame and logs an error for a name that is not in the build settings.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (int handle in s_loadOrder.ToList())
                {
                    if (handle != s_dontDestroyHandle)
                    {
                        Unload(handle);
                    }
                }
            }
            int loaded = AddScene(sceneName, "Assets/Scenes/" + sceneName + ".unity", -1);
            if (mode == LoadSceneMode.Single)
            {
                SetActiveScene(new Scene(loaded));
                Time.MarkLevelLoad();
            }
            sceneLoaded?.Invoke(new Scene(loaded), mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var operation = new AsyncOperation();
            operation.completed += _ => LoadScene(sceneName, mode);
            StandIn.CoroutineScheduler.Enqueue(operation);
            return operation;
        }

        /// <summary>
        /// Here even the last remaining scene is unloaded, which leaves no valid active scene;
        /// Unity does not unload the last loaded scene.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var operation = new AsyncOperation();
            operation.completed += _ => Unload(scene.handle);
            StandIn.CoroutineScheduler.Enqueue(operation);
            return operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go == null || GetData(scene.handle) == null || go.transform.parent != null)
            {
                throw new ArgumentException("Gameobject is not a root in a scene, or the scene is invalid.");
            }
            RemoveRoot(go);
            AddRoot(go, scene.handle);
        }

        // ---- stand-in internals ----

        internal static SceneData GetData(int handle) => s_scenes.TryGetValue(handle, out var data) ? data : null;

        private static int AddScene(string name, string path, int buildIndex)
        {
            int handle = ++s_nextHandle;
            s_scenes[handle] = new SceneData { Name = name, Path = path, BuildIndex = buildIndex, IsLoaded = true };
            s_loadOrder.Add(handle);
            return handle;
        }

        private static void Unload(int handle)
        {
            var data = GetData(handle);
            if (data == null)
            {
                return;
            }
            data.IsLoaded = false;
            foreach (var root in data.Roots.ToList())
            {
                if (root.IsAlive)
                {
                    root.DestroyNow();
                }
            }
            s_scenes.Remove(handle);
            s_loadOrder.Remove(handle);
            if (s_activeHandle == handle)
            {
                s_activeHandle = s_loadOrder.FirstOrDefault(h => h != s_dontDestroyHandle);
            }
            sceneUnloaded?.Invoke(new Scene(handle));
        }

        internal static void AddRoot(GameObject go, int handle)
        {
            var data = GetData(handle);
            if (data == null)
            {
                handle = s_activeHandle;
                data = GetData(handle);
            }
            go._sceneHandle = handle;
            data?.Roots.Add(go);
        }

        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode) => sceneLoaded?.Invoke(scene, mode);

        internal static void RemoveRoot(GameObject go)
        {
            GetData(go._sceneHandle)?.Roots.Remove(go);
        }

        internal static int GetRootIndex(GameObject go) => GetData(go._sceneHandle)?.Roots.IndexOf(go) ?? 0;

        internal static void SetRootIndex(GameObject go, int index)
        {
            var roots = GetData(go._sceneHandle)?.Roots;
            if (roots == null || !roots.Remove(go))
            {
                return;
            }
            roots.Insert(Math.Max(0, Math.Min(index, roots.Count)), go);
        }

        internal static IEnumerable<GameObject> AllRootObjects()
        {
            return s_loadOrder.SelectMany(h => s_scenes[h].Roots).Where(go => go.IsAlive).ToList();
        }

        internal static void MoveToDontDestroyOnLoad(GameObject go)
        {
            if (s_dontDestroyHandle == 0)
            {
                s_dontDestroyHandle = AddScene("DontDestroyOnLoad", "", -1);
            }
            if (go._sceneHandle == s_dontDestroyHandle)
            {
                return;
            }
            RemoveRoot(go);
            AddRoot(go, s_dontDestroyHandle);
        }

        // Back to one empty, loaded, active scene (Host.Reset).
        internal static void ResetScenes()
        {
            s_scenes.Clear();
            s_loadOrder.Clear();
            s_dontDestroyHandle = 0;
            s_activeHandle = AddScene("SampleScene", "Assets/Scenes/SampleScene.unity", 0);
        }
    }
}
