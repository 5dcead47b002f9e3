// Stand-in for UnityEngine.ScriptableObject (Unity's core module): CreateInstance calls Awake and
// OnEnable; destroying it calls OnDisable and OnDestroy.
using System;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        private bool _enabledState;

        public static ScriptableObject CreateInstance(string className)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(SafeTypes)
                .FirstOrDefault(t => (t.Name == className || t.FullName == className) && typeof(ScriptableObject).IsAssignableFrom(t));
            if (type == null)
            {
                Debug.LogError("Instance of " + className + " couldn't be created because there is no script with that name.");
                return null;
            }
            return CreateInstance(type);
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("Instance of " + type + " couldn't be created because it is not a ScriptableObject script.");
                return null;
            }
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            SerializedFields.FillDefaults(instance);
            instance.Awaken();
            return instance;
        }

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        // Awake then OnEnable, as on creation or loading.
        internal void Awaken()
        {
            Messages.Call(this, "Awake");
            if (IsAlive && !_enabledState)
            {
                _enabledState = true;
                Messages.Call(this, "OnEnable");
            }
        }

        internal override void DestroyNow()
        {
            if (!IsAlive)
            {
                return;
            }
            if (_enabledState)
            {
                _enabledState = false;
                Messages.Call(this, "OnDisable");
            }
            Messages.Call(this, "OnDestroy");
            MarkDead();
        }

        /// <summary>
        /// Does nothing here; in the Unity editor it marks the asset as changed so that it gets
        /// saved.
        /// </summary>
        [Obsolete("Use EditorUtility.SetDirty instead")]
        public void SetDirty()
        {
        }

        private static Type[] SafeTypes(System.Reflection.Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }
    }
}
