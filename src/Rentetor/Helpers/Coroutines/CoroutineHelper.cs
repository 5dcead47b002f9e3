/*
 * Runs coroutines through a static facade that forwards each start, stop and query to a
 * CoroutineRunner chosen by GetRunner. Runners enter and leave a shared list through
 * RegisterRunner. When no registered runner exists, a temporary runner GameObject stands in until
 * a registered runner is present and it has no routines left. Start calls return
 * WaitForRentetorCoroutine handles, which the extension methods wait on, stop, prune or run in
 * parallel. PausedFlags is a shared bitmask that Pause and Unpause edit, and EndOfRoutine is a set
 * of RentetorCoroutine that Pop drains.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Rentetor.Tools;
using Rentetor.Tools.Extensions;

namespace Rentetor.Helpers.Coroutines
{
    //A extension of Unity Coroutine but with several premade function to make them more easily 
    public class EndOfRoutine
    {
        /// <summary>
        /// This is a set, so pushing the same coroutine twice keeps one entry, and the second Push
        /// returns false.
        /// </summary>
        private HashSet<RentetorCoroutine> _coroutines = new HashSet<RentetorCoroutine>();
        
        internal EndOfRoutine() { }
        
        internal bool IsEmpty()
        {
            return _coroutines.IsNullOrEmpty();
        }
        
        internal bool Push(RentetorCoroutine rentetorCoroutine)
        {
            return _coroutines.Add(rentetorCoroutine);
        }

        /// <summary>
        /// Copies the set into a pooled list and then empties the set. The caller must dispose the
        /// returned handle, and coroutines pushed after this call wait for the next Pop.
        /// </summary>
        internal PoolableList<RentetorCoroutine> Pop(out List<RentetorCoroutine> coroutines)
        {
            var poolable = _coroutines.Pool(out coroutines);
            _coroutines.Clear();
            return poolable;
        }
    }
    
    
    public static class CoroutineHelper
    {
        /// <summary>
        /// Pause ORs bits in and Unpause clears them; starting from 0b0101, Pause(0b0010) gives
        /// 0b0111, and a following Unpause(0b0100) gives 0b0011.
        /// </summary>
        public static int PausedFlags { get; private set; } = 0;
        public static readonly EndOfRoutine EndOfRoutine = new EndOfRoutine(); 
        
        private static List<CoroutineRunner> Runners => _runners ??= new List<CoroutineRunner>();
        private static List<CoroutineRunner> _runners = null;

        private static CoroutineRunner _temporaryRunner = null;

        internal static WaitForRentetorCoroutine NoWaitForCoroutine => WaitForRentetorCoroutine.Empty;
        
        public static IEnumerator NoWait => NoWaitForCoroutine;

        [LObsolete("Use NoWait instead the Null is misunderstanding")]
        public static IEnumerator Null => NoWaitForCoroutine;

        internal static void RegisterRunner(CoroutineRunner runner, bool toogle) 
            => Runners.RegisterElement(runner, toogle);

        /// <summary>
        /// Keeps using the temporary runner while it still has routines, so they are not split
        /// across runners. Otherwise the first registered runner wins and any temporary runner is
        /// passed to DestroyGO and forgotten. With no registered runner, one temporary runner is
        /// created and reused.
        /// </summary>
        private static CoroutineRunner GetRunner()
        {
            if (_temporaryRunner.IsNotNull() && _temporaryRunner.HasAnyRoutine())
                return _temporaryRunner;

            Runners.RemoveNull();
            var first = Runners.First();

            if (first.IsNull())
            {
                if (_temporaryRunner.IsNull())
                {
                    _temporaryRunner = new GameObject("(TEMPORARY) CoroutineRunner").AddComponent<CoroutineRunner>();
                    // Taken out of Runners so later calls never return it as the first registered
                    // runner.
                    Runners.Remove(_temporaryRunner);
                }

                return _temporaryRunner;
            }
            
            _temporaryRunner.DestroyGO();
            _temporaryRunner = null;
            return first;
        }

        /// <summary>
        /// Runs after the first scene load, removing the runner at index 0 of Runners and passing
        /// it to DestroyGO.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        public static void Initialize()
        {
            Runners.RemoveAtAndGet(0).DestroyGO();
        }

        /// <summary>
        /// Use unique to start check is a coroutine with the same ID is already running
        /// If already running this the one we try to launch will not run.
        /// </summary>
        public static WaitForRentetorCoroutine StartCoroutine(IEnumerator routine,
            int flags = 0,
            bool unique = false,
            CoroutineSpeed yieldSpeed = CoroutineSpeed.NORMAL)
        {
            var runner = GetRunner();
            // Without a runner, the routine is driven immediately through Foreach and the shared
            // empty handle is returned; the error is logged only in play mode.
            if (runner.IsNull())
            {
                if (Application.isPlaying)
                    Debug.LogError($"{nameof(StartCoroutine)} could not find a runner! to run the routine {routine}.\n"
                                   + "Will be run directly using Foreach.");
                
                routine.Foreach();
                return NoWaitForCoroutine;
            }
            
            // The speed is passed to the runner as its int value.
            return runner.Run(routine, flags, unique, (int)yieldSpeed);
        }

        public static void StopCoroutine(string routineName) => GetRunner().Stop(routineName);

        public static void StartCoroutineAsync(IEnumerator routine, bool unique = false)
        {
            // Async routines are keyed by their ToString; a unique one does not replace a running one.
            if (!unique || !HasRoutineAsync($"{routine}"))
                GetRunner().RunAsync(routine);
        }

        public static void StopCoroutineAsync(string routineName) => GetRunner().StopAsync(routineName);

        public static bool HasRoutine(string routineName) => GetRunner().HasRoutine(routineName);
        
        public static bool HasRoutineAsync(string routineName) => GetRunner().HasRoutineAsync(routineName);
        
        public static void OnRunnerFinished(string routineName)
        {
        }
        
        public static RentetorCoroutine GetRentetorCoroutine(string name)
        {
            return GetRunner().GetRentetorCoroutine(name);
        }
        
        public static void Pause(int flagGroup) => PausedFlags |= flagGroup;
        public static void Unpause(int flagGroup) => PausedFlags &= ~flagGroup;

        public static void Stop(int flagGroup) => GetRunner().Stop(flagGroup);

        #region Extension Coroutine
        
        /// <summary>
        /// A handle counts as stopped once its keepWaiting is false.
        /// </summary>
        public static bool IsNullOrStopped(this WaitForRentetorCoroutine coroutine) => coroutine == null || !coroutine.keepWaiting;

        /// <summary>
        /// An empty collection counts as all stopped.
        /// </summary>
        public static bool AreAllNullOrStopped(this IEnumerable<WaitForRentetorCoroutine> coroutines)
        {
            foreach (var coroutine in coroutines)
            {
                if (!coroutine.IsNullOrStopped())
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Stops by routine name through the current runner; a null or already stopped handle is
        /// ignored.
        /// </summary>
        public static void SafeStopIfRunning(this WaitForRentetorCoroutine coroutine)
        {
            if (coroutine.IsNullOrStopped())
                return;
            
            StopCoroutine(coroutine.Routine.Name);
        }

        public static void SafeStopIfRunning(this WaitForRentetorCoroutine coroutine, bool dispose)
        {
            SafeStopIfRunning(coroutine);
            
            if(!dispose)
                return;

            // TryDispose is called even when the handle had already stopped.
            coroutine.TryDispose();
        }
        
        public static void SafeStopIfRunning(this ICollection<WaitForRentetorCoroutine> routines)
        {
            if (routines.IsNullOrEmpty())
                return;

            foreach (var routine in routines)
                routine.SafeStopIfRunning();
        }
        
        public static void SafeStopIfRunning(this ICollection<WaitForRentetorCoroutine> routines, bool dispose)
        {
            SafeStopIfRunning(routines);
            
            if(!dispose)
                return;

            // After every handle is stopped, the whole collection is passed to Free.
            routines.Free();
        }
        #endregion

        [LObsolete("Use the new StartAndWait or Start has clearer naming")]
        public static WaitForRentetorCoroutine StartCoroutine(this IEnumerator routine)
        {
            return routine.StartAndWait();
        }
        
        public static WaitForRentetorCoroutine StartAndWait(this IEnumerator routine)
        {
            return StartCoroutine(routine, 0, false, CoroutineSpeed.NORMAL);
        }
        
        public static void Start(this IEnumerator routine)
        {
            // Starts the routine and disposes the returned handle at once, for callers that keep
            // no handle.
            StartCoroutine(routine, 0, false, CoroutineSpeed.NORMAL).Dispose();
        }
        
        public static IEnumerator WaitForRoutines(this IEnumerable<WaitForRentetorCoroutine> routines)
        {
            // Each pass waits on the first handle still running and then scans again, so the loop
            // ends only when every handle is null or stopped; an empty collection ends at once.
            while (true)
            {
                if(!routines.IsAnyRunningRoutines(out var waitFor))
                    break;
                
                yield return waitFor;
            }
        }

        public static bool IsAnyRunningRoutines(this IEnumerable<WaitForRentetorCoroutine> routines,
            out WaitForRentetorCoroutine running)
        {
            foreach (var routine in routines)
            {
                if (routine.IsNullOrStopped())
                    continue;

                running = routine;
                return true;
            }

            running = null;
            return false;
        }

        public static void ClearStoppedRoutines(this ICollection<WaitForRentetorCoroutine> routines)
        {
            //use rented list as foreach don't allow remove
            using (routines.Pool(out var toClear))
            {
                foreach (var routine in toClear)
                {
                    if (!routine.IsNullOrStopped())
                        continue;

                    routines.Remove(routine);
                    // Null entries count as stopped, so they are removed as well, hence the
                    // null-conditional Dispose.
                    routine?.Dispose();
                }
            }
            
        }
        
        public static void ClearStoppedRoutines(this IList<WaitForRentetorCoroutine> routines)
        {
            // Walks backwards, so RemoveAt never shifts an entry that has not been visited yet.
            for (int i = routines.Count - 1; i >= 0; i--)
            {
                var routine = routines[i];
                if (!routine.IsNullOrStopped())
                    continue;
                
                routines.RemoveAt(i);
                routine?.Dispose();
            }
        }

        public static void StartAndAddRoutine(this ICollection<WaitForRentetorCoroutine> routines, IEnumerator toStart)
        {
            // Starts through the obsolete StartCoroutine extension, which forwards to
            // StartAndWait.
            var waitForRentetorCoroutine = toStart.StartCoroutine();
            routines.Add(waitForRentetorCoroutine);
        }
        
        public static void StartAndAddRoutine(this IEnumerator toStart, ICollection<WaitForRentetorCoroutine> routines)
        {
            routines.StartAndAddRoutine(toStart);
        }
        
        public static IEnumerator WaitForResource(this ResourceRequest request)
        {
            // A null or finished request needs no wait, so the shared NoWait enumerator is
            // returned; otherwise a pooled callback coroutine is hooked to completed.
            if(request == null || request.isDone)
                return NoWait;
            
            var waitCallback = WaitForCallbackCoroutine<AsyncOperation>.Pool();
            request.completed += waitCallback.Callback;

            return waitCallback;
        }
        
        public static IEnumerator RunParallel(this IEnumerator routine1, IEnumerator routine2)
        {
            // Both routines are started before either is awaited, so both are running while this
            // waits for the first and then the second.
            var waitFor = StartCoroutine(routine1);
            var two = StartCoroutine(routine2);
            
            yield return waitFor;
            yield return two;
        }

        /// <summary>
        /// Run all the routines in parallel and wait for all of them to end before continuing
        /// </summary>
        public static IEnumerator RunParallel(this List<IEnumerator> routines)
        {
            // The pooled handle list stays rented across the yields until every started routine
            // has finished. It is released when this enumerator completes or is disposed.
            using (PoolableList<WaitForRentetorCoroutine>.Pool(out var runningCoroutines))
            {
                foreach (var routine in routines)
                    routine.StartAndAddRoutine(runningCoroutines);
                
                yield return runningCoroutines.WaitForRoutines();
            }
        }

        public static List<string> GetRoutinesList() => GetRunner().GetRoutinesList();
        public static List<string> GetAsyncRoutinesList() => GetRunner().GetAsyncRoutinesList();
    }
}
