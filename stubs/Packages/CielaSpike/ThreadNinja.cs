// Stand-in for CielaSpike Thread Ninja (a coroutine-on-a-thread package): Task, TaskState, Ninja and the
// StartCoroutineAsync extension on MonoBehaviour. The routine starts on a background thread; yielding
// Ninja.JumpToUnity moves its next steps onto the main thread (as a coroutine of the behaviour, where its other
// yields mean what they mean in a coroutine), Ninja.JumpBack moves it back. Other yields on the background thread
// just continue. The Task is itself the coroutine the behaviour runs, so yield it (or task.Wait()) to wait.
using System;
using System.Collections;
using System.Threading;
using UnityEngine;

namespace CielaSpike
{
    public enum TaskState
    {
        Init,
        Running,
        Done,
        Cancelled,
        Error,
    }

    public static class Ninja
    {
        private sealed class Marker
        {
            private readonly string _name;

            public Marker(string name)
            {
                _name = name;
            }

            public override string ToString() => _name;
        }

        public static readonly object JumpToUnity = new Marker("JumpToUnity");

        public static readonly object JumpBack = new Marker("JumpBack");
    }

    public class Task : IEnumerator
    {
        private enum RunningOn
        {
            None,
            Background,
            Main,
        }

        private readonly IEnumerator _routine;
        private readonly object _lock = new object();
        private volatile TaskState _state = TaskState.Init;
        private RunningOn _runningOn = RunningOn.None;
        private bool _backgroundBusy;
        private object _current;

        public Task(IEnumerator routine)
        {
            _routine = routine ?? throw new ArgumentNullException(nameof(routine));
        }

        public TaskState State => _state;

        public Exception Exception { get; private set; }

        public object Current => _current;

        // Asks the routine to stop: it runs no further step (a step in progress finishes).
        public void Cancel()
        {
            lock (_lock)
            {
                if (_state == TaskState.Init || _state == TaskState.Running)
                {
                    _state = TaskState.Cancelled;
                }
            }
        }

        // A coroutine that ends when the task ends.
        public IEnumerator Wait()
        {
            while (_state == TaskState.Init || _state == TaskState.Running)
            {
                yield return null;
            }
        }

        // Stepped by the behaviour's coroutine on the main thread, once per frame.
        public bool MoveNext()
        {
            lock (_lock)
            {
                if (_state == TaskState.Init)
                {
                    _state = TaskState.Running;
                    StartBackground();
                    _current = null;
                    return true;
                }
                if (_state != TaskState.Running)
                {
                    _current = null;
                    return false;
                }
                if (_runningOn == RunningOn.Background || _backgroundBusy)
                {
                    _current = null;
                    return true;
                }
            }
            // On the main thread: run the routine's next step here.
            return StepOnMain();
        }

        public void Reset()
        {
            throw new NotSupportedException();
        }

        private bool StepOnMain()
        {
            while (true)
            {
                if (!TryStep(out object yielded))
                {
                    _current = null;
                    return false;
                }
                if (yielded == Ninja.JumpToUnity)
                {
                    continue;
                }
                if (yielded == Ninja.JumpBack)
                {
                    lock (_lock)
                    {
                        if (_state != TaskState.Running)
                        {
                            _current = null;
                            return false;
                        }
                        StartBackground();
                    }
                    _current = null;
                    return true;
                }
                _current = yielded;
                return true;
            }
        }

        // Must be called under _lock.
        private void StartBackground()
        {
            _runningOn = RunningOn.Background;
            _backgroundBusy = true;
            ThreadPool.QueueUserWorkItem(_ => RunBackground());
        }

        private void RunBackground()
        {
            try
            {
                while (true)
                {
                    if (!TryStep(out object yielded))
                    {
                        return;
                    }
                    if (yielded == Ninja.JumpToUnity)
                    {
                        lock (_lock)
                        {
                            _runningOn = RunningOn.Main;
                        }
                        return;
                    }
                }
            }
            finally
            {
                lock (_lock)
                {
                    _backgroundBusy = false;
                }
            }
        }

        // One step of the routine; false when it ended, failed or was cancelled.
        private bool TryStep(out object yielded)
        {
            yielded = null;
            if (_state != TaskState.Running)
            {
                return false;
            }
            try
            {
                if (!_routine.MoveNext())
                {
                    lock (_lock)
                    {
                        if (_state == TaskState.Running)
                        {
                            _state = TaskState.Done;
                        }
                        _runningOn = RunningOn.None;
                    }
                    return false;
                }
            }
            catch (Exception e)
            {
                lock (_lock)
                {
                    Exception = e;
                    _state = TaskState.Error;
                    _runningOn = RunningOn.None;
                }
                Debug.LogException(e);
                return false;
            }
            yielded = _routine.Current;
            return _state == TaskState.Running;
        }
    }

    public static class ThreadNinjaMonoBehaviourExtensions
    {
        public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine, out Task task)
        {
            task = new Task(routine);
            return behaviour.StartCoroutine(task);
        }

        public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine)
        {
            return behaviour.StartCoroutineAsync(routine, out _);
        }
    }
}
