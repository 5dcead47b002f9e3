using Rentetor.Tools;
using UnityEngine;

namespace Rentetor.Helpers.Coroutines
{
    /// <summary>
    /// Permet de récuperer une RentetorCoroutine et d'attendre qu'elle faire avant de, exemple : condition pour avancer dans le jeu.<br/>
    /// 
    /// Example d'utilisation : <br/> 
    /// <code>
    /// void foo(){
    ///   var waitRoutine =  coroutineRunner.Run(CustomRoutine());
    ///   waitRoutine.Routine.OnEndedCallback += count;
    ///   coroutineRunner.Run(CustomRoutineBeforeRoutine());
    /// }
    /// 
    /// IEnumerator CustomRoutine(){
    ///   print('i');
    ///   yield return null;
    ///   print('am');
    /// }
    /// 
    /// IEnumerator CustomRoutineBeforeRoutine(){
    ///   print('iam');
    ///   yield return null;
    ///   print('iam');
    /// }
    /// 
    /// 
    /// </code>
    /// 
    /// </summary>
    public sealed class WaitForRentetorCoroutine : CustomYieldInstruction, IPoolable, System.IDisposable
    {
        private System.Action _onEndedCallback;
        /// <summary>
        /// Cached so the same delegate instance can later be removed from the routine's event.
        /// </summary>
        private System.Action OnEndedCallback => _onEndedCallback ?? (_onEndedCallback = OnEnded);
        public RentetorCoroutine Routine { get; private set; }

        public WaitForRentetorCoroutine()
        {
            Routine = null;
        }

        /// <summary>
        /// Null Routine gives null, not false, so a freed or ended wait stops waiting.
        /// </summary>
        public override bool keepWaiting => Routine?.HasEnded == false;

        public override string ToString()
        {
            return Routine?.ToString() ?? "Ended";
        }

        public static WaitForRentetorCoroutine Pool(RentetorCoroutine routine) => Pool(routine, out _);
        public static WaitForRentetorCoroutine Pool(RentetorCoroutine routine, out WaitForRentetorCoroutine wait)
        {
            wait = StaticPooler<WaitForRentetorCoroutine>.Get();
            wait.Routine = routine;
            // Subscribing to an already-ended routine runs OnEnded at once, leaving Routine null.
            routine.OnEndedCallback += wait.OnEndedCallback;
            return wait;
        }

        /// <summary>
        /// Shared instance that is never returned to the pool; Free ignores it.
        /// </summary>
        public static readonly WaitForRentetorCoroutine Empty = new WaitForRentetorCoroutine();

        public void Prepare()
        {
        }

        /// <summary>
        /// Unsubscribes from the routine before reuse so its end no longer touches this instance.
        /// </summary>
        public void ResetElement()
        {
            if (Routine == null) return;
            Routine.OnEndedCallback -= OnEndedCallback;
            Routine = null;
        }

        public void Free()
        {
            if (this == Empty)
                return;
            StaticPooler<WaitForRentetorCoroutine>.Free(this);
        }

        public void Dispose() => Free();

        private void OnEnded()
        {
            Routine = null;
        }
    }
}
