using Rentetor.Tools.Condition;

namespace Rentetor.Tools.FSM
{
    /// <summary>
    /// Registered on a FiniteStateMachine to allow or refuse each transition from one state to another.
    /// </summary>
    internal interface ITransitionCondition : ICondition<State, State>
    {
    }
}
