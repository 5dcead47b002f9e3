/*
 * Pooled yield instructions that hand out a delegate, Callback, and resume a RentetorCoroutine
 * once that delegate is invoked. The runner assigns Coroutine and subscribes to CoroutineCallback.
 * When the delegate fires, OnCallback marks the wait done, detaches from the coroutine and raises
 * CoroutineCallback, and the runner's handler steps the coroutine and disposes the wait. If the
 * coroutine ends first, OnCoroutineEnd marks the wait done and returns it to its pool. The generic
 * subclasses store the delegate's arguments in Result, and each concrete type takes instances from
 * StaticPooler through its static Pool methods.
 */
using System;
using System.Runtime.CompilerServices;
using Rentetor.Tools;
using UnityEngine;

namespace Rentetor.Helpers.Coroutines
{
    /// <summary>
    /// Pooled wait that resumes a RentetorCoroutine when a callback fires or when the coroutine
    /// ends.
    /// </summary>
    public abstract class AWaitForCallbackCoroutine : CustomYieldInstruction, IPoolable, IDisposable
    {
        private RentetorCoroutine _coroutine;
        /// <summary>
        /// Starts true, so a fresh or reset instance is not waiting; Prepare switches it to false.
        /// </summary>
        private bool _done = true;

        private System.Action<AWaitForCallbackCoroutine, RentetorCoroutine> _coroutineCallback;

        internal event System.Action<AWaitForCallbackCoroutine, RentetorCoroutine> CoroutineCallback
        {
            // When the wait is already over, the handler is called at once with the current
            // coroutine instead of being stored. A callback that fired before the runner
            // subscribed therefore still resumes the routine.
            add
            {
                if (keepWaiting == false)
                    value?.Invoke(this, _coroutine);
                else
                    _coroutineCallback += value;
            }
            remove => _coroutineCallback -= value;
        }

        internal AWaitForCallbackCoroutine()
        {
            _coroutine = null;
            _done = true;
        }

        internal RentetorCoroutine Coroutine {
            get => _coroutine;
            set {
                // Assigning the same coroutine again is ignored, which prevents a duplicate end
                // subscription.
                if (_coroutine == value)  return;
                if (_coroutine != null)
                {
                    _coroutine.OnEndedCallback -= OnCoroutineEnd;
                }
                _coroutine = value;
                if (_coroutine != null)
                {
                    // If the new coroutine has already ended, its add accessor calls
                    // OnCoroutineEnd right away, which disposes this wait.
                    _coroutine.OnEndedCallback += OnCoroutineEnd;
                }
            }
        }

        /// <summary>
        /// True only while the callback has not fired and the coroutine is either unset or still
        /// running.
        /// </summary>
        public override bool keepWaiting => !_done && (_coroutine == null || !_coroutine.HasEnded);

        protected void OnCallback()
        {
            _done = true;
            var coroutine = _coroutine;
            // Clearing Coroutine first removes the OnCoroutineEnd subscription, so the wait is not
            // also disposed by the coroutine ending later.
            Coroutine = null;
            // If no coroutine is attached or it has already ended, nothing is raised. The done
            // flag stays set, so a later subscriber is invoked immediately.
            if (coroutine == null || coroutine.HasEnded)
                return;
            _coroutineCallback?.Invoke(this, coroutine);
        }

        protected virtual void AdditionalReset() { }

        /// <summary>
        /// Clears the end subscription, the subscribers and subclass state through AdditionalReset,
        /// so a pooled instance carries nothing over.
        /// </summary>
        public void ResetElement()
        {
            _done = true;
            Coroutine = null;
            _coroutineCallback = null;
            AdditionalReset();
        }

        public void Prepare()
        {
            _done = false;
        }

        /// <summary>
        /// Reached when the coroutine ends before the callback fires; the wait returns itself to
        /// its pool.
        /// </summary>
        private void OnCoroutineEnd()
        {
            _done = true;
            Dispose();
        }

        public abstract void Dispose();
    }

    public abstract class AWaitForCallbackCoroutine<TDelegate> : AWaitForCallbackCoroutine
        where TDelegate : Delegate
    {
        protected TDelegate _callback;

        /// <summary>
        /// Subclass constructors set this delegate once, so the same delegate instance is handed
        /// out each time the pooled object is reused.
        /// </summary>
        public TDelegate Callback => _callback;
    }

    /// <summary>
    /// Permet d'attendre un callback d'une méthode, créer une action qui ne prends pas de paramètres.<br/>
    /// 
    /// Example d'utilisation : <br/> 
    /// <code>
    /// Action callback;<br/>
    /// yield return WaitForCallbackCoroutine.Pool(out _, out callback);<br/>
    /// EventSystem.AddCallback(callback);<br/>
    /// </code>
    /// 
    /// </summary>
    public class WaitForCallbackCoroutine : AWaitForCallbackCoroutine<System.Action>
    {
        public WaitForCallbackCoroutine()
        {
            _callback = OnCallback;
        }

        public static WaitForCallbackCoroutine Pool() => Pool(out _);
        public static WaitForCallbackCoroutine Pool(out WaitForCallbackCoroutine wait) => Pool(out wait, out _);
        /// <summary>
        /// Returns the pooled wait together with the delegate that completes it.
        /// </summary>
        public static WaitForCallbackCoroutine Pool(out WaitForCallbackCoroutine wait, out System.Action callBack)
        {
            wait = StaticPooler<WaitForCallbackCoroutine>.Get();
            callBack = wait.Callback;
            return wait;
        }

        public override void Dispose() => StaticPooler<WaitForCallbackCoroutine>.Free(this);
    }

    /// <summary>
    /// Permet d'attendre un callback d'une méthode, créer une action qui prends un paramètre.<br/>
    /// 
    /// Example d'utilisation : <br/> 
    /// <code>
    /// Action&lt;string&gt; callback;<br/>
    /// yield return WaitForCallbackCoroutine.Pool(out callback);<br/>
    /// EventSystem.AddCallback(callback);<br/>
    /// if(_waitForCallbackCoroutine.Result != "pancake")<br/>
    ///    throw new System.Exception("Unexpected magic!!");
    /// </code>
    /// 
    /// </summary>
    public class WaitForCallbackCoroutine<T> : AWaitForCallbackCoroutine<System.Action<T>>
    {
        public T Result { get; private set; }
        public WaitForCallbackCoroutine()
        {
            _callback = OnCallback;
        }

        private void OnCallback(T param)
        {
            // Result is stored before OnCallback resumes the coroutine, so the routine can read it
            // on its next step.
            Result = param;
            OnCallback();
        }

        public static WaitForCallbackCoroutine<T> Pool() => StaticPooler<WaitForCallbackCoroutine<T>>.Get();
        public static WaitForCallbackCoroutine<T> Pool(out System.Action<T> callBack)
        {
            var wait = Pool();
            callBack = wait.Callback;
            return wait;
        }

        public override void Dispose() => StaticPooler<WaitForCallbackCoroutine<T>>.Free(this);

        protected override void AdditionalReset()
        {
            base.AdditionalReset();
            // Cleared on reset so a reused wait does not expose the previous result.
            Result = default;
        }
    }

    /// <summary>
    /// Permet d'attendre un callback d'une méthode, créer une action qui prends deux paramètres.<br/>
    /// 
    /// Example d'utilisation : <br/> 
    /// <code>
    /// Action&lt;string,int&gt; callback;<br/>
    /// yield return WaitForCallbackCoroutine.Pool(out callback);<br/>
    /// EventSystem.AddCallback(callback);<br/>
    /// var params = _waitForCallbackCoroutine.Result;
    /// if(params.Item1 != "pancake" || params.Item2 != 3)<br/>
    ///    throw new System.Exception("Unexpected magic!!");
    /// </code>
    /// 
    /// </summary>
    public class WaitForCallbackCoroutine<T1, T2> : AWaitForCallbackCoroutine<System.Action<T1, T2>>
    {
        public (T1, T2) Result { get; private set; }

        public WaitForCallbackCoroutine()
        {
            _callback = OnCallback;
        }

        private void OnCallback(T1 param, T2 param2)
        {
            // Both arguments are stored as one tuple before the coroutine resumes.
            Result = (param, param2);
            OnCallback();
        }

        public static WaitForCallbackCoroutine<T1, T2> Pool() => StaticPooler<WaitForCallbackCoroutine<T1, T2>>.Get();
        public static WaitForCallbackCoroutine<T1, T2> Pool(out System.Action<T1, T2> callBack)
        {
            var wait = Pool();
            callBack = wait.Callback;
            return wait;
        }

        public override void Dispose() => StaticPooler<WaitForCallbackCoroutine<T1, T2>>.Free(this);

        protected override void AdditionalReset()
        {
            base.AdditionalReset();
            Result = default;
        }
    }
}
