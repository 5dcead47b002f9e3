/*
 * Runs a wrapped transition only when an optional bool value and an optional FSM condition both
 * pass. Otherwise it runs an optional fallback view, or nothing. The same validity check gates the
 * after-run hook and reset forwarding, so the fallback view never gets either call.
 */
using System.Collections;
using UnityEngine;
using Values;

namespace Rentetor.Tools.FSM
{
    internal class ConditionalTransition : ResetableTransitionView
    {
        [SerializeField] private BoolValue _condition;
        [SerializeField] private FsmCondition _fsmCondition;
        [SerializeField] private TransitionView _transitionView;
        [SerializeField] private TransitionView _invalidTransitionView;
        protected override IEnumerator GetRun()
        {
            if (IsValid())
            {
                return _transitionView.IsNotNull() ? _transitionView.Run() : null;
            }
            else if (_invalidTransitionView.IsNotNull())
            {
                return _invalidTransitionView.Run();
            }
            return null;
        }

        protected override void AfterTransition()
        {
            // Validity is evaluated again here rather than remembered from GetRun, so if the
            // condition changed during the run, the after-run hook follows the new result.
            if (IsValid())
            {
                _transitionView.AfterRun();
            }
        }

        protected override void OnReset()
        {
            if (IsValid())
            {
                if (_transitionView is ResetableTransitionView resetable)
                {
                    resetable.ResetTransition();
                }
            }
        }

        private bool IsValid()
        {
            if (_transitionView.IsNull()) return false;

            return CheckBoolValue() && CheckCondition();
        }

        private bool CheckBoolValue()
        {
            // A missing bool value counts as passing, so with neither condition assigned, only the
            // presence of the main view decides.
            return _condition.IsNull() || _condition.GetValue;
        }

        private bool CheckCondition()
        {
            return _fsmCondition.IsNull() || _fsmCondition.IsValid();
        }
    }
}
