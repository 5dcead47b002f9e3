using Rentetor.Tools.References;
using UnityEngine;
namespace Rentetor.Tools.FSM
{
    /// <summary>
    /// This condition checks whether a <see cref="Reference"/> has a value.
    /// </summary>
    [CreateAssetMenu(
        fileName = "BoolValueCondition",
        menuName = "Rentetor/FSM/"+nameof(HasValueCondition))]
    public class HasValueCondition : FsmCondition
    {
        #region Fields

        [SerializeField] private Reference _reference;

        #endregion

        /// <summary>
        /// True when the reference has a value.
        /// </summary>
        public override bool IsValid()
        {
            return _reference.HasValue;
        }
    }
}
