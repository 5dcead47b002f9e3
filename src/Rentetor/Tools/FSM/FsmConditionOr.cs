using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    /// <summary>
    /// A condition that check multiple condition and will return true if at least one is true
    /// </summary>
    [CreateAssetMenu(
        fileName = nameof(FsmConditionOr),
        menuName = "Rentetor/FSM/"+nameof(FsmConditionOr))]
    public class FsmConditionOr : FsmCondition
    {
        #region Fields

        [SerializeField] private List<FsmCondition> _conditions;

        #endregion
        
        /// <summary>
        /// An empty list returns false.
        /// </summary>
        public override bool IsValid()
        {
            foreach (var condition in _conditions)
            {
                if (condition.IsValid())
                    return true;
            }
            return false;
        }
    }
}
