// Stand-in-only host loop (not a Unity type): plays the part of Unity's player loop for the scripts.
// Start() runs the [RuntimeInitializeOnLoadMethod] methods of the loaded assemblies; Frame(dt) runs one
// frame: clocks -> BeforeUpdate -> Start -> FixedUpdate steps -> Update -> coroutines -> LateUpdate ->
// AfterLateUpdate -> WaitForEndOfFrame -> pending Destroy -> FrameEnded. Reset() clears everything.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StandIn
{
    public static class Host
    {
        private static readonly List<Component> s_components = new List<Component>();
        private static readonly HashSet<Assembly> s_initializedAssemblies = new HashSet<Assembly>();

        public static event Action BeforeUpdate;

        public static event Action AfterLateUpdate;

        public static event Action FrameEnded;

        public static event Action Resetting;

        // Runs the [RuntimeInitializeOnLoadMethod] static methods of every loaded assembly not run yet,
        // grouped by load type in Unity's order, each group in assembly then type declaration order.
        public static void Start()
        {
            LoadReferencedAssemblies();
            var methods = new List<(MethodInfo method, RuntimeInitializeLoadType loadType)>();
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic || !s_initializedAssemblies.Add(assembly) || !ReferencesThisAssembly(assembly))
                {
                    continue;
                }
                foreach (var type in LoadableTypes(assembly))
                {
                    foreach (var method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var attribute = method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>(false);
                        if (attribute != null && method.GetParameters().Length == 0 && !method.ContainsGenericParameters)
                        {
                            methods.Add((method, attribute.loadType));
                        }
                    }
                }
            }
            var order = new[]
            {
                RuntimeInitializeLoadType.SubsystemRegistration,
                RuntimeInitializeLoadType.AfterAssembliesLoaded,
                RuntimeInitializeLoadType.BeforeSplashScreen,
                RuntimeInitializeLoadType.BeforeSceneLoad,
                RuntimeInitializeLoadType.AfterSceneLoad
            };
            foreach (var loadType in order)
            {
                if (loadType == RuntimeInitializeLoadType.AfterSceneLoad)
                {
                    SceneManager.RaiseSceneLoaded(SceneManager.GetActiveScene(), LoadSceneMode.Single);
                }
                foreach (var entry in methods.Where(m => m.loadType == loadType))
                {
                    try
                    {
                        entry.method.Invoke(null, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogException(e.InnerException ?? e);
                    }
                }
            }
        }

        // Runs one frame of deltaTime seconds (unscaled).
        public static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            CoroutineScheduler.CompletePendingOperations();
            BeforeUpdate?.Invoke();

            foreach (var component in Snapshot())
            {
                if (component.IsAlive && component._enabledState && !component._started)
                {
                    component._started = true;
                    // An IEnumerator Start runs on as a coroutine of its behaviour, as in Unity.
                    var start = Messages.Find(component.GetType(), "Start");
                    if (start != null && Messages.Invoke(component, start, Array.Empty<object>()) is System.Collections.IEnumerator routine && component is MonoBehaviour behaviour)
                    {
                        behaviour.StartCoroutine(routine);
                    }
                }
            }

            while (Time.NextFixedStep())
            {
                CallOnRunning("FixedUpdate");
                CoroutineScheduler.RunFixedUpdate();
            }
            Time.EndFixedSteps();

            CallOnRunning("Update");
            CoroutineScheduler.RunFrame();
            CallOnRunning("LateUpdate");
            AfterLateUpdate?.Invoke();
            CoroutineScheduler.RunEndOfFrame();
            UnityEngine.Object.ProcessPendingDestroys();
            FrameEnded?.Invoke();
        }

        // Destroys every object, forgets coroutines, scenes and clocks, then raises Resetting so each
        // subsystem can clear its own static state.
        public static void Reset()
        {
            CoroutineScheduler.Reset();
            UnityEngine.Object.DestroyAllForReset();
            s_components.Clear();
            SceneManager.ResetScenes();
            Time.ResetClocks();
            Resources.ResetRegistry();
            Screen.ResetScreen();
            Debug.ResetLogger();
            Application.SetFocus(true);
            Application.SetPlatform(null);
            Application.OpenedURLs.Clear();
            s_initializedAssemblies.Clear();
            Resetting?.Invoke();
        }

        // Calls the named message on every live active-and-enabled MonoBehaviour that has it.
        public static void SendToAll(string message)
        {
            foreach (var component in Snapshot())
            {
                if (component is MonoBehaviour && component.IsAlive && component._enabledState)
                {
                    Messages.Call(component, message);
                }
            }
        }

        // Calls a message by name (private too) on the target if its type has it.
        public static bool Send(UnityEngine.Object target, string message, params object[] args)
        {
            if ((object)target == null)
            {
                return false;
            }
            return Messages.Call(target, message, args ?? Array.Empty<object>());
        }

        // ---- stand-in internals ----

        internal static void Register(Component component) => s_components.Add(component);

        internal static void Unregister(Component component) => s_components.Remove(component);

        private static Component[] Snapshot() => s_components.ToArray();

        // Frame messages go to started, active and enabled components that have the method.
        private static void CallOnRunning(string message)
        {
            foreach (var component in Snapshot())
            {
                if (component.IsAlive && component._enabledState && component._started)
                {
                    Messages.Call(component, message);
                }
            }
        }

        private static bool ReferencesThisAssembly(Assembly assembly)
        {
            var self = typeof(Host).Assembly;
            if (assembly == self)
            {
                return true;
            }
            string name = self.GetName().Name;
            return assembly.GetReferencedAssemblies().Any(r => r.Name == name);
        }

        // .NET loads assemblies lazily: load the ones the loaded assemblies reference, so that scripts
        // not touched yet are found too.
        private static void LoadReferencedAssemblies()
        {
            var seen = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && !IsFramework(a.GetName().Name)));
            while (queue.Count > 0)
            {
                foreach (var reference in queue.Dequeue().GetReferencedAssemblies())
                {
                    if (IsFramework(reference.Name) || !seen.Add(reference.Name))
                    {
                        continue;
                    }
                    try
                    {
                        queue.Enqueue(Assembly.Load(reference));
                    }
                    catch (Exception)
                    {
                        // A reference that can't be loaded has no scripts for us.
                    }
                }
            }
        }

        private static bool IsFramework(string name)
        {
            return name.StartsWith("System", StringComparison.Ordinal) || name.StartsWith("Microsoft", StringComparison.Ordinal)
                || name == "netstandard" || name == "mscorlib" || name.StartsWith("xunit", StringComparison.Ordinal)
                || name == "Newtonsoft.Json";
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
