// Stand-in for UnityEngine.Object (Unity's core module): identity, name, lifetime with Unity's null
// semantics (a destroyed object compares equal to null), Destroy at the end of the frame,
// DestroyImmediate, DontDestroyOnLoad and FindObjectsOfType. Instantiate is in Instantiate.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum FindObjectsSortMode
    {
        None = 0,
        InstanceID = 1
    }

    public enum FindObjectsInactive
    {
        Exclude = 0,
        Include = 1
    }

    public partial class Object
    {
        // Non-zero while the object is alive, zero once destroyed (read by the project through reflection).
        private IntPtr m_CachedPtr;

        private static int s_nextInstanceId;
        private static readonly Dictionary<int, Object> s_live = new Dictionary<int, Object>();
        private static readonly List<KeyValuePair<Object, float>> s_pendingDestroys = new List<KeyValuePair<Object, float>>();

        private int _instanceId;
        private string _name = string.Empty;
        private bool _destroyRequested;

        public Object()
        {
            // Each object gets the next positive number, counting from 1, whereas Unity gives
            // objects created at run time negative instance IDs; in both, only uniqueness can be
            // relied on.
            _instanceId = ++s_nextInstanceId;
            if (IsBornAlive)
            {
                MarkAlive();
            }
        }

        // Gives an object made without its constructor (a clone) its own identity and life.
        internal void AssignNewIdentity()
        {
            _instanceId = ++s_nextInstanceId;
            _destroyRequested = false;
            MarkAlive();
        }

        // Components are alive only when created by AddComponent, as in Unity.
        internal virtual bool IsBornAlive => true;

        internal bool IsAlive => m_CachedPtr != IntPtr.Zero;

        internal bool IsDestroyRequested => _destroyRequested;

        internal void MarkAlive()
        {
            m_CachedPtr = new IntPtr(_instanceId);
            s_live[_instanceId] = this;
        }

        internal void MarkDead()
        {
            m_CachedPtr = IntPtr.Zero;
            s_live.Remove(_instanceId);
        }

        public string name
        {
            get => GetObjectName();
            set => SetObjectName(value);
        }

        internal virtual string GetObjectName() => _name;

        internal virtual void SetObjectName(string value) => _name = value ?? string.Empty;

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() => _instanceId;

        public override int GetHashCode() => _instanceId;

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return CompareObjects(this, other as Object);
        }

        public override string ToString()
        {
            return IsAlive ? name + " (" + GetType().FullName + ")" : "null";
        }

        private static bool CompareObjects(Object a, Object b)
        {
            bool aNull = (object)a == null || !a.IsAlive;
            bool bNull = (object)b == null || !b.IsAlive;
            if (aNull || bNull)
            {
                return aNull && bNull && ((object)a == null || (object)b == null || ReferenceEquals(a, b));
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object x, Object y) => CompareObjects(x, y);

        public static bool operator !=(Object x, Object y) => !CompareObjects(x, y);

        public static implicit operator bool(Object exists) => (object)exists != null && exists.IsAlive;

        // ---- destruction ----

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!obj)
            {
                return;
            }
            if (obj is Transform transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + transform.gameObject.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                return;
            }
            if (obj._destroyRequested)
            {
                return;
            }
            obj._destroyRequested = true;
            s_pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, t)));
        }

        public static void DestroyImmediate(Object obj)
        {
            DestroyImmediate(obj, false);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored and every object is destroyed, whereas Unity refuses to
        /// destroy an asset unless this flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!obj)
            {
                return;
            }
            if (obj is Transform transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + transform.gameObject.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                return;
            }
            obj._destroyRequested = true;
            obj.DestroyNow();
        }

        // Tears the object down now: subclasses send OnDisable/OnDestroy and destroy what they own.
        internal virtual void DestroyNow()
        {
            MarkDead();
        }

        // Runs the delayed destroys that are due (the host calls it at the end of each frame).
        internal static void ProcessPendingDestroys()
        {
            if (s_pendingDestroys.Count == 0)
            {
                return;
            }
            float now = Time.time;
            var due = new List<Object>();
            for (int i = 0; i < s_pendingDestroys.Count; i++)
            {
                if (s_pendingDestroys[i].Value <= now)
                {
                    due.Add(s_pendingDestroys[i].Key);
                    s_pendingDestroys.RemoveAt(i);
                    i--;
                }
            }
            foreach (var obj in due)
            {
                if (obj.IsAlive)
                {
                    obj.DestroyNow();
                }
            }
        }

        internal static Object FindByInstanceId(int id) => s_live.TryGetValue(id, out var found) ? found : null;

        internal static List<Object> LiveObjects()
        {
            return s_live.OrderBy(pair => pair.Key).Select(pair => pair.Value).ToList();
        }

        // Destroys every live object and forgets pending destroys (Host.Reset).
        internal static void DestroyAllForReset()
        {
            s_pendingDestroys.Clear();
            foreach (var obj in LiveObjects())
            {
                if (obj is GameObject go && go.IsAlive && go.transform != null && go.transform.parent == null)
                {
                    go.DestroyNow();
                }
            }
            foreach (var obj in LiveObjects())
            {
                if (obj.IsAlive)
                {
                    obj.DestroyNow();
                }
            }
            s_live.Clear();
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (!target)
            {
                return;
            }
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null)
            {
                return;
            }
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            SceneManager.MoveToDontDestroyOnLoad(go);
        }

        // ---- finding ----

        private static bool IsFindable(Object obj, bool includeInactive)
        {
            if (!obj.IsAlive)
            {
                return false;
            }
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go == null)
            {
                return true;
            }
            return includeInactive || go.activeInHierarchy;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return FindObjectsOfType(type, false);
        }

        public static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            return LiveObjects().Where(o => type.IsInstanceOfType(o) && IsFindable(o, includeInactive)).ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>(false);
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            return FindObjectsOfType(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectOfType(type, false);
        }

        public static Object FindObjectOfType(Type type, bool includeInactive)
        {
            return FindObjectsOfType(type, includeInactive).FirstOrDefault();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T), false);
        }

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object
        {
            return (T)FindObjectOfType(typeof(T), includeInactive);
        }

        /// <summary>
        /// The sort mode is ignored and results always come in ascending instance-ID order, which
        /// Unity guarantees only for InstanceID; with None, Unity gives no set order.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
        {
            return FindObjectsOfType<T>(false);
        }

        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object
        {
            return FindObjectsOfType<T>(findObjectsInactive == FindObjectsInactive.Include);
        }

        /// <summary>
        /// As in the generic overloads, the sort mode is ignored and the order is always by
        /// ascending instance ID.
        /// </summary>
        public static Object[] FindObjectsByType(Type type, FindObjectsSortMode sortMode)
        {
            return FindObjectsOfType(type, false);
        }

        public static Object[] FindObjectsByType(Type type, FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode)
        {
            return FindObjectsOfType(type, findObjectsInactive == FindObjectsInactive.Include);
        }

        public static T FindFirstObjectByType<T>() where T : Object => FindObjectOfType<T>(false);

        public static T FindFirstObjectByType<T>(FindObjectsInactive findObjectsInactive) where T : Object
            => FindObjectOfType<T>(findObjectsInactive == FindObjectsInactive.Include);

        public static T FindAnyObjectByType<T>() where T : Object => FindObjectOfType<T>(false);

        public static T FindAnyObjectByType<T>(FindObjectsInactive findObjectsInactive) where T : Object
            => FindObjectOfType<T>(findObjectsInactive == FindObjectsInactive.Include);
    }

    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }
}
