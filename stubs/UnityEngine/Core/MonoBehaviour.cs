// Stand-in for UnityEngine.MonoBehaviour (Unity's core module): coroutines (StartCoroutine by
// enumerator or by method name, StopCoroutine, StopAllCoroutines) and print.
using System.Collections;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; } = true;

        public bool runInEditMode { get; set; }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new System.NullReferenceException("routine is null");
            }
            return StartRoutine(routine, null);
        }

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var method = Messages.Find(GetType(), methodName, value == null ? 0 : 1);
            if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!", this);
                return null;
            }
            var routine = (IEnumerator)Messages.Invoke(this, method, value == null ? new object[0] : new[] { value });
            return routine == null ? null : StartRoutine(routine, methodName);
        }

        private Coroutine StartRoutine(IEnumerator routine, string methodName)
        {
            if (!IsAlive)
            {
                return null;
            }
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!", this);
                return null;
            }
            return CoroutineScheduler.Start(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in CoroutineScheduler.Running.Where(c => c._owner == this && c._routine == routine).ToList())
            {
                CoroutineScheduler.Stop(c);
            }
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine._owner == this)
            {
                CoroutineScheduler.Stop(routine);
            }
        }

        public void StopCoroutine(string methodName)
        {
            foreach (var c in CoroutineScheduler.Running.Where(c => c._owner == this && c._methodName == methodName).ToList())
            {
                CoroutineScheduler.Stop(c);
            }
        }

        public void StopAllCoroutines() => CoroutineScheduler.StopAll(this);

        public static void print(object message) => Debug.Log(message);
    }
}
