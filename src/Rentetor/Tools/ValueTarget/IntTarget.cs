/*
 * Specializes ValueTarget for int, with IntValue and IntValueRef, and provides a serializable
 * pooler for IntTarget behaviours.
 */
using System;
using Values;

namespace Rentetor.Tools.ValueTarget {
public abstract class IntTarget : ValueTarget<int, IntValue, IntValueRef> {
    
}

[Serializable]
public class IntTargetPooler : BehaviourPooler<IntTarget> {
    #region Constructor
    /// <summary>
    /// Passes the initial count straight to the base pooler.
    /// </summary>
    public IntTargetPooler(int initialCount) : base(initialCount) { }
    #endregion
}
}
