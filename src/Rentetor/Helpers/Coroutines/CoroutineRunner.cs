/*
 * Runs named, pooled RentetorCoroutine instances on a MonoBehaviour, plus a second set of routines
 * started through CielaSpike's StartCoroutineAsync. Run wraps an IEnumerator, stores it in
 * _routines under a randomized name and steps it once right away. MainRoutine then steps every
 * stored routine once per frame and drains the routines that yielded EndOfRoutine. A yielded
 * AWaitForCallbackCoroutine is given a handler that steps the routine when the callback fires.
 * Both natural ends and Stop finish in OnRoutineEnd, which removes the routine, pools it and
 * reports it to CoroutineHelper; Awake registers the runner and OnDestroy unregisters it and stops
 * everything.
 */
using System;
using System.Collections.Generic;
using CielaSpike;
using Rentetor.Tools;
using Rentetor.Tools.Extensions;
using UnityEngine;

namespace Rentetor.Helpers.Coroutines
{
    public class CoroutineRunner : MonoBehaviour
    {
        [SerializeField]
        private bool _isMaster = false;
        /// <summary>
        /// Keyed by the generated name "{routine}_{hash}", so the same IEnumerator text can run
        /// several times at once.
        /// </summary>
        private Dictionary<string, RentetorCoroutine> _routines;
        /// <summary>
        /// Keyed by routine.ToString() alone, so there is at most one async entry per routine text.
        /// </summary>
        private Dictionary<string, Task> _asyncRoutines;

        public bool IsMaster => _isMaster;
        /// <summary>
        /// Sum of both dictionaries, returned as text.
        /// </summary>
        public string runningCount => $"{_routines.SafeCount() + _asyncRoutines.SafeCount()}";

        void OnDestroy()
        {
            // The runner is unregistered before its routines are stopped.
            CoroutineHelper.RegisterRunner(this, false);
            // Stop and StopAsync remove entries from the dictionaries, so the keys are first
            // copied into a pooled list and that copy is iterated.
            using ((_routines?.Keys).Pool(out var list))
                foreach (var routine in list)
                    Stop(routine);
            using ((_asyncRoutines?.Keys).Pool(out var listAsync))
                foreach (var routine in listAsync)
                    StopAsync(routine);
        }

        void Awake()
        {
            CoroutineHelper.RegisterRunner(this, true);
            // The dictionaries must exist before StartCoroutine, because Unity runs MainRoutine up
            // to its first yield immediately and that code reads _routines.
            _routines = new Dictionary<string, RentetorCoroutine>();
            _asyncRoutines = new Dictionary<string, Task>();
            StartCoroutine(MainRoutine());
        }

        //va manager la liste des coroutines en cours
        private System.Collections.IEnumerator MainRoutine()
        {
            EndOfRoutine endOfRoutine = CoroutineHelper.EndOfRoutine;
            List<RentetorCoroutine> routines = new List<RentetorCoroutine>(1024);
            List<Pooler<RentetorCoroutine>.SProtect> protects = new List<Pooler<RentetorCoroutine>.SProtect>(1024);
            // The snapshot is taken before the yield. Routines added by Run during the frame are
            // stepped from the next round on; they already got their first step inside Run.
            while (true)
            {
                routines.AddRange(_routines.Values);
                foreach (var routine in routines)
                    protects.Add(routine.Protect());
                yield return null;
                CallMoveNext(routines);
                // After the regular pass, routines that yielded EndOfRoutine are stepped again in
                // the same frame.
                CallEndOfMoveNext(endOfRoutine);
                foreach (var protect in protects)
                {
                    protect.Dispose();
                }

                protects.Clear();
                routines.Clear();
            }
        }

        /// <summary>
        /// Returns false when nothing was queued. Routines stepped here can push themselves back
        /// onto the queue, so it is drained repeatedly.
        /// </summary>
        private bool CallEndOfMoveNext(EndOfRoutine endOfRoutine)
        {
            if (endOfRoutine.IsEmpty())
                return false;
            int loopCount = 0;
            do
            {
                using (endOfRoutine.Pop(out var routines))
                {
                    CallMoveNext(routines);
                }

                if (endOfRoutine.IsEmpty())
                    break;
            } while (loopCount++ < 100);

            if (loopCount > 100)
                Debug.LogError($"EndOfMoveNext as to many iteration {100}.");
            return true;
        }

        private void CallMoveNext(List<RentetorCoroutine> routines)
        {
            foreach (var routine in routines)
            {
                // A routine is skipped while any of its flag bits matches PausedFlags; it stays
                // registered.
                if ((routine.Flags & CoroutineHelper.PausedFlags) != 0)
                    continue;
                MoveNext(routine);
            }
        }

        private bool MoveNext(RentetorCoroutine coroutine)
        {
            // False means the routine finished or was stopped, so its entry is removed and pooled
            // here.
            if (!coroutine.MoveNext())
            {
                OnRoutineEnd(coroutine.Name);
                return false;
            }

            switch (coroutine.LastCurrent)
            {
                // The routine is queued so CallEndOfMoveNext steps it again later in the same
                // frame.
                case EndOfRoutine endOfRoutine:
                    endOfRoutine.Push(coroutine);
                    return true;
                case AWaitForCallbackCoroutine callbackCoroutine:
                    // Removing the handler before adding it keeps a single subscription when the
                    // same wait is yielded again. Coroutine is set first because the add accessor
                    // calls the handler at once, with that coroutine, when the wait is already
                    // done.
                    callbackCoroutine.CoroutineCallback -= Callback_CoroutineCallback;
                    callbackCoroutine.Coroutine = coroutine;
                    callbackCoroutine.CoroutineCallback += Callback_CoroutineCallback;
                    return true;
            }

            return true;
        }

        /// <summary>
        /// Steps the coroutine as soon as the callback fires, outside the per-frame loop, and then
        /// returns the wait object to its pool.
        /// </summary>
        private void Callback_CoroutineCallback(AWaitForCallbackCoroutine callback, RentetorCoroutine coroutine)
        {
            callback.CoroutineCallback -= Callback_CoroutineCallback;
            MoveNext(coroutine);
            callback.Dispose();
        }

        /// <summary>
        /// Example: Random.value 0.5 gives 500000000, which is "1DCD6500".
        /// </summary>
        public static string RandHash() =>
            ((int)(UnityEngine.Random.value * 1e9f)).ToString("X");

        public WaitForRentetorCoroutine Run(System.Collections.IEnumerator routine, int flags = 0, bool unique = false, int yieldSpeed = 1)
        {
            if (routine == null)
                return CoroutineHelper.NoWaitForCoroutine;
            var name = $"{routine}_{RandHash()}";
            // With unique set, any registered name starting with "{routine}_" blocks the new run;
            // the name built above is then discarded.
            if (unique && IsRunning(routine))
                return CoroutineHelper.NoWaitForCoroutine;
            var coroutine = RentetorCoroutine.Pool(routine, name, flags, yieldSpeed);
            _routines[name] = coroutine;
            // The first step runs synchronously. If the routine ends in that step, it has already
            // been removed and pooled, so the caller gets NoWaitForCoroutine.
            if (!MoveNext(coroutine))
                return CoroutineHelper.NoWaitForCoroutine;
            return WaitForRentetorCoroutine.Pool(coroutine);
        }

        private bool IsRunning(System.Collections.IEnumerator routine)
        {
            // Prefix match on the ToString text plus "_", the same form that Run uses to build
            // names.
            var name = routine.ToString() + "_";
            foreach (var pair in _routines)
            {
                if (pair.Value.Name.StartsWith(name))
                    return true;
            }

            return false;
        }

        public void Stop(string routineName)
        {
            if (!_routines.TryGetValue(routineName, out var coroutine) || coroutine == null) return;
            coroutine.Stop();
            OnRoutineEnd(routineName);
        }

        /// <summary>
        /// Iterates a copy because Stop removes entries. A routine matches when it shares at least
        /// one bit with flagGroup; for example, group 6 stops routines with flags 2, 4 or 7.
        /// </summary>
        public void Stop(int flagGroup)
        {
            foreach (var routine in new List<RentetorCoroutine>(_routines.Values))
            {
                if ((routine.Flags & flagGroup) == 0) continue;
                Stop(routine.Name);
            }
        }

        public bool HasRoutine(string routineName)
        {
            return _routines.ContainsKey(routineName);
        }

        public RentetorCoroutine GetRentetorCoroutine(string name)
        {
            if (_routines.TryGetValue(name, out var routine))
                return routine;
            return null;
        }

        public void RunAsync(System.Collections.IEnumerator routine)
        {
            if (routine == null)
                return;
            var routineName = routine.ToString();
            // A new async run with the same ToString text cancels and replaces the previous one.
            if (_asyncRoutines.ContainsKey(routineName))
                StopAsync(routineName);

            this.StartCoroutineAsync(routine, out var task);
            _asyncRoutines.Add(routineName, task);
            // Outside play mode no watcher is started, so the entry stays until StopAsync or
            // OnAsyncRoutineEnd removes it.
            if (Application.isPlaying)
                StartCoroutine(CheckAsyncTask(task, routineName));
        }

        public void StopAsync(string routineName)
        {
            if (!_asyncRoutines.TryGetValue(routineName, out var task)) return;
            task?.Cancel();
            OnAsyncRoutineEnd(routineName);
        }

        public bool HasRoutineAsync(string routineName)
        {
            return _asyncRoutines.ContainsKey(routineName);
        }

        /// <summary>
        /// Polls once per frame until the task reports Done, then removes the entry.
        /// </summary>
        private System.Collections.IEnumerator CheckAsyncTask(Task task, string routineName)
        {
            while (task.State != TaskState.Done)
            {
                yield return null;
            }
            OnAsyncRoutineEnd(routineName);
        }

        public void OnRoutineEnd(string routineName)
        {
            // CoroutineHelper is notified even when the name was not registered.
            if (_routines.TryGetAndRemove(routineName, out var coroutine))
                StaticPooler.Free(coroutine);
            CoroutineHelper.OnRunnerFinished(routineName);
        }

        public void OnAsyncRoutineEnd(string routineName)
        {
            _asyncRoutines.Remove(routineName);
            CoroutineHelper.OnRunnerFinished(routineName);
        }

        public bool HasAnyRoutine()
        {
            return _routines.Count > 0 || _asyncRoutines.Count > 0;
        }

        public List<string> GetRoutinesList()
        {
            // Returns copies, so callers can stop routines while iterating the result.
            return new List<string>(_routines.Keys);
        }

        public List<string> GetAsyncRoutinesList()
        {
            return new List<string>(_asyncRoutines.Keys);
        }
    }
}
