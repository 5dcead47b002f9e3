/*
 * Wraps an IEnumerator with a name, flag bits, a step count per call and an ended state, and is
 * recycled through StaticPooler via Pool and Dispose. MoveNext advances the wrapped routine by up
 * to the speed count of steps per call and calls Stop once the routine runs out. Stop marks the
 * wrapper as ended and fires the end handlers only once. LastCurrent exposes the innermost yielded
 * value, so a runner can react to special yields.
 */
using System;
using System.Collections;
using Rentetor.Tools;
using Rentetor.Tools.Extensions;

namespace Rentetor.Helpers.Coroutines
{
    /// <summary>
    /// Comme une Coroutine de Unity mais personnalisé pour des besoins supplémentaires (allocation bien moins gourmande, peux sauter des yield instructions (yieldSpeed), possibilité de créer des flags sur les coroutines pour par exemple les faire pause etc...)<br/>
    /// </summary>
    public class RentetorCoroutine : IPoolable, IDisposable
    {
        string _name;
        int _speed;
        IEnumerator _routine;
        bool _ended;
        Action _onEnded;

        /// <summary>
        /// Follows nested enumerators down through Current. If the outer routine yields an inner
        /// IEnumerator whose Current is an EndOfRoutine, that EndOfRoutine is returned. When the
        /// innermost Current is null, the innermost enumerator itself is returned.
        /// </summary>
        public object LastCurrent
        {
            get
            {
                if (_routine == null)
                    return null;
                var enumerator = _routine;
                while (enumerator.Current is IEnumerator enumeratorInside)
                    enumerator = enumeratorInside;
                return enumerator.Current ?? enumerator;
            }
        }

        public RentetorCoroutine() : this(null, null, 0, 1) { }

        private int _flags = 1;
        internal RentetorCoroutine(IEnumerator routine, string name, int flags, int speed)
        {
            _onEnded = null;
            _name = name;
            _routine = routine;
            _speed = speed;
            _ended = false;
            _flags = flags;
        }

        public string Name => _name;
        public bool HasEnded => _ended;
        public int Flags => _flags;

        /// <summary>
        /// A handler added after the end is called immediately and not stored, so late subscribers
        /// still get notified.
        /// </summary>
        public event Action OnEndedCallback
        {
            add
            {
                if (_ended)
                    value?.Invoke();
                else
                    _onEnded += value;
            }
            remove => _onEnded -= value;
        }

        public void Stop()
        {
            // Repeated calls are ignored, so the handlers run at most once.
            if (_ended)
                return;

            _ended = true;
            // Handlers are copied and cleared before being invoked, so a handler that calls Stop
            // again or subscribes again does not run a second time.
            var onEnded = _onEnded;
            _onEnded = null;
            onEnded?.Invoke();
        }

        public override string ToString()
        {
            // Example: ended, flags 2, speed 3, name Foo gives (ended)[2]x3"Foo". Flag 0 and speed
            // 1 are left out.
            using (PoolableStringBuilder.Pool(out var sb))
            {
                if (_ended)
                    sb.Append("(ended)");
                if (_flags != 0)
                    sb.Append('[').Append(_flags).Append("]");
                if (_speed != 1)
                    sb.Append('x').Append(_speed);
                sb.Append('"').Append(Name).Append('"');
                return sb.ToString();
            }
        }

        private bool MoveNext(IEnumerator routine)
        {
            if (routine == null)
                return false;
            using (this.Protect())
                return routine.SafeExceptionMoveNext();
        }

        /// <summary>
        /// Each call advances the routine until it has made _speed successful steps. With speed 3,
        /// one call performs three inner steps and returns true. With speed 0 or less, the loop
        /// runs until the routine finishes or is stopped.
        /// </summary>
        public bool MoveNext()
        {
            if (_ended)
                return false;
            var routine = _routine;
            int ii = 0;
            while (MoveNext(routine))
            {
                ii++;
                if (_speed > 0 && ii % _speed == 0)
                    return true;
                // Stop called from inside the routine ends the loop early. The Stop below is then
                // a no-op and false is returned.
                if (_ended)
                    break;
            }

            Stop();
            return false;
        }

        public static RentetorCoroutine Pool(IEnumerator routine, string name, int flags, int speed) => Pool(routine, name, flags, speed, out var _);
        /// <summary>
        /// Reused instances get all their fields reassigned here, and _ended is cleared so the
        /// wrapper can run again.
        /// </summary>
        public static RentetorCoroutine Pool(IEnumerator routine, string name, int flags, int speed, out RentetorCoroutine coroutine)
        {
            coroutine = StaticPooler<RentetorCoroutine>.Get();
            coroutine._routine = routine;
            coroutine._name = name;
            coroutine._flags = flags;
            coroutine._speed = speed;
            coroutine._ended = false;
            return coroutine;
        }

        public void Dispose() => StaticPooler<RentetorCoroutine>.Free(this);

        public void ResetElement()
        {

        }

        public void Prepare()
        {

        }
    }
}
