using UnityEngine;
namespace Rentetor.Tools.FSM
{
    /// <summary>
    /// A condition that returns the opposite of another condition
    /// </summary>
    [CreateAssetMenu(
        fileName = nameof(FsmConditionNot),
        menuName = "Rentetor/FSM/"+nameof(FsmConditionNot))]
    public class FsmConditionNot : FsmCondition
    {
        #region Fields

        [SerializeField] private FsmCondition _condition;

        #endregion
        
        /// <summary>
        /// A missing inner condition throws instead of counting as false.
        /// </summary>
        public override bool IsValid()
        {
            return !_condition.IsValid();
        }
    }
}
