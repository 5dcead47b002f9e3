/*
 * Enumerates two coroutine speed settings, DIRECT and NORMAL.
 */
namespace Rentetor.Helpers.Coroutines
{
    public enum CoroutineSpeed
    {
        DIRECT,
        NORMAL,
    }
}
