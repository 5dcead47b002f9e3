/*
 * Error-collecting check that starts able to continue. Fail clears Result and stores a message,
 * after which CanContinue is false and Bind skips later checks.
 */
namespace Rentetor.Tools.Monads
{
    public class CheckErrorMonad : BaseMonad
    {
        public bool Result = true;
        public string ErrorMessage = string.Empty;
        /// <summary>
        /// Setting ErrorMessage to a non-empty value directly also stops continuation, even while
        /// Result stays true.
        /// </summary>
        public override bool CanContinue => ErrorMessage.IsNullOrEmpty() && Result;

        public virtual void Fail(string errorMessage)
        {
            Result = false;
            ErrorMessage = errorMessage;
        }

        public override void ResetMonad()
        {
            Result = true;
            ErrorMessage = string.Empty;
        }
    }
}
