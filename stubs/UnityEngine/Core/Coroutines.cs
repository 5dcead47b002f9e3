// Stand-in for Unity's coroutine types (Unity's core module): YieldInstruction, Coroutine,
// WaitForSeconds, WaitForSecondsRealtime, WaitForEndOfFrame, WaitForFixedUpdate, WaitUntil, WaitWhile,
// CustomYieldInstruction and AsyncOperation. The scheduler that steps coroutines is stand-in-only
// (StandIn.CoroutineScheduler, driven by StandIn.Host).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum WaitKind
        {
            None,
            NextFrame,
            Seconds,
            EndOfFrame,
            FixedUpdate,
            Routine,
            Poll
        }

        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _routine;
        internal readonly string _methodName;
        internal readonly Coroutine _parent;
        internal readonly List<Coroutine> _waiters = new List<Coroutine>();
        internal bool _done;
        internal WaitKind _wait;
        internal int _yieldFrame;
        internal long _yieldTick;
        internal float _resumeTime;
        internal Func<bool> _poll;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName, Coroutine parent)
        {
            _owner = owner;
            _routine = routine;
            _methodName = methodName;
            _parent = parent;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float _waitUntilTime = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (_waitUntilTime < 0f)
                {
                    _waitUntilTime = Time.realtimeSinceStartup + waitTime;
                }
                bool wait = Time.realtimeSinceStartup < _waitUntilTime;
                if (!wait)
                {
                    Reset();
                }
                return wait;
            }
        }

        public override void Reset()
        {
            _waitUntilTime = -1f;
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting => !_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitWhile(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting => _predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> _completed;

        public bool isDone { get; private set; }

        /// <summary>
        /// progress stays 0 until Complete sets it to 1, whereas Unity reports values in between
        /// while an operation runs.
        /// </summary>
        public float progress { get; private set; }

        public int priority { get; set; }

        /// <summary>
        /// Nothing in this class reads allowSceneActivation, whereas in Unity false holds a scene
        /// load at 0.9 progress until it is set back to true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;

        // Handlers added after completion are called at once, as Unity documents.
        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone)
                {
                    value?.Invoke(this);
                }
                else
                {
                    _completed += value;
                }
            }
            remove => _completed -= value;
        }

        internal void Complete()
        {
            if (isDone)
            {
                return;
            }
            isDone = true;
            progress = 1f;
            var handlers = _completed;
            _completed = null;
            handlers?.Invoke(this);
        }
    }
}

namespace StandIn
{
    // Steps coroutines as Unity does: the first step runs inside StartCoroutine, then each yield decides
    // when the routine resumes (null: next frame after Update; WaitForSeconds: scaled time; end of
    // frame; fixed update; a nested IEnumerator/CustomYieldInstruction or Coroutine: when it ends).
    internal static class CoroutineScheduler
    {
        private static readonly List<Coroutine> s_running = new List<Coroutine>();
        private static readonly List<AsyncOperation> s_pendingOperations = new List<AsyncOperation>();
        private static long s_tick;

        internal static IReadOnlyList<Coroutine> Running => s_running;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var coroutine = new Coroutine(owner, routine, methodName, null);
            s_running.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void Stop(Coroutine coroutine)
        {
            if (coroutine._done)
            {
                return;
            }
            coroutine._done = true;
            s_running.Remove(coroutine);
            foreach (var nested in s_running.Where(c => c._parent == coroutine).ToList())
            {
                Stop(nested);
            }
            ResumeWaiters(coroutine);
        }

        // Stops every routine of an owner; all are marked first so that none resumes another of them.
        internal static void StopAll(MonoBehaviour owner)
        {
            var owned = s_running.Where(c => c._owner == owner).ToList();
            foreach (var coroutine in owned)
            {
                coroutine._done = true;
            }
            foreach (var coroutine in owned)
            {
                s_running.Remove(coroutine);
                ResumeWaiters(coroutine);
            }
        }

        private static void Finish(Coroutine coroutine)
        {
            coroutine._done = true;
            s_running.Remove(coroutine);
            ResumeWaiters(coroutine);
        }

        // Routines waiting on one that ended (or was stopped) go on at once.
        private static void ResumeWaiters(Coroutine coroutine)
        {
            var waiters = coroutine._waiters.ToList();
            coroutine._waiters.Clear();
            foreach (var waiter in waiters)
            {
                if (!waiter._done && waiter._wait == Coroutine.WaitKind.Routine)
                {
                    waiter._wait = Coroutine.WaitKind.None;
                    Step(waiter);
                }
            }
        }

        private static bool OwnerCanRun(Coroutine coroutine)
        {
            var owner = coroutine._owner;
            return owner != null && owner.IsAlive && owner.gameObject != null && owner.gameObject.activeInHierarchy;
        }

        private static void Step(Coroutine coroutine)
        {
            while (true)
            {
                if (coroutine._done)
                {
                    return;
                }
                if (!OwnerCanRun(coroutine))
                {
                    Stop(coroutine);
                    return;
                }
                bool moved;
                try
                {
                    moved = coroutine._routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, coroutine._owner);
                    Finish(coroutine);
                    return;
                }
                if (coroutine._done)
                {
                    return;
                }
                if (!moved)
                {
                    Finish(coroutine);
                    return;
                }
                coroutine._yieldFrame = Time.frameCount;
                coroutine._yieldTick = ++s_tick;
                object yielded = coroutine._routine.Current;
                switch (yielded)
                {
                    case WaitForSeconds seconds:
                        coroutine._wait = Coroutine.WaitKind.Seconds;
                        coroutine._resumeTime = Time.time + seconds.m_Seconds;
                        return;
                    case WaitForEndOfFrame _:
                        coroutine._wait = Coroutine.WaitKind.EndOfFrame;
                        return;
                    case WaitForFixedUpdate _:
                        coroutine._wait = Coroutine.WaitKind.FixedUpdate;
                        return;
                    case Coroutine inner:
                        if (inner._done)
                        {
                            continue;
                        }
                        coroutine._wait = Coroutine.WaitKind.Routine;
                        inner._waiters.Add(coroutine);
                        return;
                    case IEnumerator enumerator:
                        var nested = new Coroutine(coroutine._owner, enumerator, null, coroutine);
                        s_running.Add(nested);
                        coroutine._wait = Coroutine.WaitKind.Routine;
                        nested._waiters.Add(coroutine);
                        Step(nested);
                        return;
                    case AsyncOperation operation:
                        if (operation.isDone)
                        {
                            continue;
                        }
                        coroutine._wait = Coroutine.WaitKind.Poll;
                        coroutine._poll = () => operation.isDone;
                        return;
                    default:
                        coroutine._wait = Coroutine.WaitKind.NextFrame;
                        return;
                }
            }
        }

        private static bool IsDue(Coroutine coroutine)
        {
            if (coroutine._done || coroutine._yieldFrame >= Time.frameCount)
            {
                return false;
            }
            switch (coroutine._wait)
            {
                case Coroutine.WaitKind.NextFrame:
                    return true;
                case Coroutine.WaitKind.Seconds:
                    return Time.time >= coroutine._resumeTime;
                case Coroutine.WaitKind.Poll:
                    return coroutine._poll();
                default:
                    return false;
            }
        }

        // The coroutine pass after Update.
        internal static void RunFrame()
        {
            foreach (var coroutine in s_running.ToList())
            {
                if (IsDue(coroutine))
                {
                    coroutine._wait = Coroutine.WaitKind.None;
                    Step(coroutine);
                }
            }
        }

        // Resumes the routines that were waiting for `kind` when the pass began.
        internal static void RunKind(Coroutine.WaitKind kind)
        {
            long limit = s_tick;
            foreach (var coroutine in s_running.ToList())
            {
                if (!coroutine._done && coroutine._wait == kind && coroutine._yieldTick <= limit)
                {
                    coroutine._wait = Coroutine.WaitKind.None;
                    Step(coroutine);
                }
            }
        }

        internal static void RunEndOfFrame() => RunKind(Coroutine.WaitKind.EndOfFrame);

        internal static void RunFixedUpdate() => RunKind(Coroutine.WaitKind.FixedUpdate);

        // An asynchronous operation the host completes at the start of the next frame.
        internal static void Enqueue(AsyncOperation operation)
        {
            s_pendingOperations.Add(operation);
        }

        internal static void CompletePendingOperations()
        {
            var due = s_pendingOperations.ToList();
            s_pendingOperations.Clear();
            foreach (var operation in due)
            {
                operation.Complete();
            }
        }

        internal static void Reset()
        {
            foreach (var coroutine in s_running)
            {
                coroutine._done = true;
            }
            s_running.Clear();
            s_pendingOperations.Clear();
        }
    }
}
