/*
 * Base for chainable check objects: CanContinue says whether later steps should run, and
 * ResetMonad restores the starting state.
 */
namespace Rentetor.Tools.Monads
{
    public abstract class BaseMonad
    {
        public abstract bool CanContinue { get; }
        public abstract void ResetMonad();
    }
}
