/*
 * Reset and prepare hooks for pooled items, plus a typed element getter.
 */
namespace Rentetor.Tools
{
    public interface IPoolable
    {
        void ResetElement();
        void Prepare();
    }
    public interface IPoolable<T>
    {
        T GetElement();
    }
}
