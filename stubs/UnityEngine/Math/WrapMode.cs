// Stand-in for UnityEngine.WrapMode (Unity core module): how a curve or animation continues past its ends.
namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1,
    }
}
