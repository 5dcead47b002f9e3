/*
 * Success-seeking check: CanContinue stays true until Succeed sets Result, so chained Bind calls
 * stop after the first success. Resetting sets Result back to false.
 */
namespace Rentetor.Tools.Monads
{
    public class ValidationMonad : BaseMonad
    {
        public bool Result { get; protected set; }
        public override bool CanContinue => !Result;

        public void Succeed() => Result = true;

        public override void ResetMonad() => Result = false;
    }
}
