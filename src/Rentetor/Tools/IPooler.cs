/*
 * A named pool that reports available, used and total counts and can be cleared or cleaned; a
 * separate interface reports a protected count.
 */
namespace Rentetor.Tools
{
    public interface IPooler
    {
        string Name { get; }
        int AvailableCount { get; }
        int UsedCount { get; }
        int TotalCount { get; }

        void Clear();
        void Clean();
    }

    public interface IPoolerProtect
    {
        int ProtectCount { get; }
    }
}
