using System;
using System.Collections;
using System.Diagnostics;
using Rentetor.Helpers.Coroutines;
using Debug = UnityEngine.Debug;

namespace Rentetor.Tools
{
    /// <summary>
    /// Steps routines by hand, outside a coroutine runner.
    /// </summary>
    public static class EnumeratorExtensions
    {
        // Set while a routine is stepped by hand (Foreach, MoveNextTime), so its skippable waits end.
        [ThreadStatic] private static bool _handStepping;

        /// <summary>
        /// Steps a nested routine held in Current first, then the routine itself. A newly yielded
        /// nested routine takes its first step at once, and one that ends there lets the routine go
        /// on in the same call. An exception is logged and ends the routine.
        /// </summary>
        public static bool SafeExceptionMoveNext(this IEnumerator routine)
        {
            try
            {
                if (_handStepping && routine is ISkipableYieldInstruction skipable)
                    skipable.Skip();
                if (routine.Current is IEnumerator nested && nested.SafeExceptionMoveNext())
                    return true;
                while (routine.MoveNext())
                {
                    if (!(routine.Current is IEnumerator inner) || inner.SafeExceptionMoveNext())
                        return true;
                }
                return false;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// Calls step until it returns false, for at most maxSeconds of real time; true when the
        /// time ran out first. Skippable waits met on the way are skipped.
        /// </summary>
        private static bool HandStep(Func<bool> step, float maxSeconds)
        {
            bool previous = _handStepping;
            _handStepping = true;
            try
            {
                var watch = Stopwatch.StartNew();
                while (step())
                    if (watch.Elapsed.TotalSeconds > maxSeconds)
                        return true;
                return false;
            }
            finally
            {
                _handStepping = previous;
            }
        }

        /// <summary>
        /// Runs the routine to its end in this call.
        /// </summary>
        public static void Foreach(this IEnumerator routine)
        {
            routine.MoveNextTime(float.PositiveInfinity);
        }

        /// <summary>
        /// Runs the routine in this call for at most maxSeconds of real time; true when the time
        /// ran out before the routine ended.
        /// </summary>
        public static bool MoveNextTime(this IEnumerator routine, float maxSeconds)
        {
            return HandStep(routine.SafeExceptionMoveNext, maxSeconds);
        }

        /// <summary>
        /// Steps the waited coroutine by hand for at most maxSeconds of real time; true when the
        /// time ran out before it ended.
        /// </summary>
        public static bool MoveNextTime(this WaitForRentetorCoroutine wait, float maxSeconds)
        {
            return HandStep(() => wait.Routine?.MoveNext() == true, maxSeconds);
        }

        /// <summary>
        /// A routine that steps the given one for up to maxSecondsPerFrame of real time each
        /// frame; without yieldBetween it runs it to its end at once.
        /// </summary>
        public static IEnumerator ForeachTime(this IEnumerator routine, float maxSecondsPerFrame, bool yieldBetween)
        {
            while (true)
            {
                if (!yieldBetween)
                {
                    routine.Foreach();
                    yield break;
                }
                if (!routine.MoveNextTime(maxSecondsPerFrame))
                    yield break;
                yield return null;
            }
        }

        /// <summary>
        /// Disposes and returns default, so a field can be cleared in the same line.
        /// </summary>
        public static T TryDispose<T>(this T disposable) where T : IDisposable
        {
            if (disposable != null)
                disposable.Dispose();
            return default;
        }
    }
}
