/*
 * Base for boolean conditions evaluated by FSM activators.
 */
using UnityEngine;
namespace Rentetor.Tools.FSM
{
    public abstract class FsmCondition : RentetorScriptableObject
    {
        public abstract bool IsValid();
    }
}
