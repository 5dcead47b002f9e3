/*
 * Predicates over one or two arguments; Evaluate tells whether they hold.
 */
namespace Rentetor.Tools.Condition
{
    public interface ICondition<in T>
    {
        bool Evaluate(T arg);
    }

    public interface ICondition<in T1, in T2>
    {
        bool Evaluate(T1 arg1, T2 arg2);
    }
}
