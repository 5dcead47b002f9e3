using Rentetor.Tools;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;

namespace Rentetor.Helpers.Coroutines
{
    /// <summary>
    /// Permet 'd'attendre la fin d'une asyncOperation<br/>
    /// 
    /// Example d'utilisation : <br/> 
    /// <code>
    /// yield return new WaitForAsyncOperation(new AsyncOperationHandle());
    /// </code>
    /// 
    /// </summary>
    public class WaitForAsyncOperation : CustomYieldInstruction
    {
        AsyncOperationHandle _asyncOp;

        /// <summary>
        /// Waits until the Addressables handle reports IsDone.
        /// </summary>
        public WaitForAsyncOperation(AsyncOperationHandle asyncOp)
        {
            _asyncOp = asyncOp;
        }

        /// <summary>
        /// Checked by Unity each frame while the coroutine is suspended on this instruction.
        /// </summary>
        public override bool keepWaiting => !_asyncOp.IsDone;
    }
}
