/*
 * Bind runs a check only while the monad can continue and returns the same monad, so checks chain.
 * Reset restores the starting state and returns the monad for further chaining.
 */
using System;

namespace Rentetor.Tools.Monads
{
    public static class MonadExtensions
    {
        public static T Bind<T>(this T monad, Action<T> performCheck)
            where T : BaseMonad
        {
            if (monad.CanContinue)
                performCheck(monad);
            return monad;
        }

        public static T Reset<T>(this T monad)
            where T : BaseMonad
        {
            monad.ResetMonad();
            return monad;
        }
    }
}
