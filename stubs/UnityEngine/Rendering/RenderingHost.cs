// Stand-in-only hook: clears the rendering stand-ins' static state when the host resets.
namespace UnityEngine
{
    internal static class RenderingHost
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            StandIn.Host.Resetting += () =>
            {
                Camera.current = null;
                RenderTexture.ResetState();
                Shader.ResetState();
                RenderSettings.ResetState();
            };
        }
    }
}
