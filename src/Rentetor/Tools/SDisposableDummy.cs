/*
 * No-op disposables for using blocks with nothing to release: an allocation-free struct, and one
 * shared IDisposable instance created on first access.
 */
namespace Rentetor.Tools
{
    public struct SDisposableDummy : System.IDisposable
    {
        public void Dispose()
        {
        }
    }

    public static class DisposableDummy
    {
        private static Dummy _instance;
        public static System.IDisposable Instance => _instance ?? (_instance = new Dummy());

        private class Dummy : System.IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
