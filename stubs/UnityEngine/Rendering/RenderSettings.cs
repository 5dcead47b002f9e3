// Stand-in for UnityEngine.RenderSettings and UnityEngine.Rendering.AmbientMode (Unity's core module): the
// scene's ambient light and fog settings, back to a new scene's values on Host.Reset.
namespace UnityEngine.Rendering
{
    public enum AmbientMode
    {
        Skybox = 0,
        Trilight = 1,
        Flat = 3,
        Custom = 4
    }
}

namespace UnityEngine
{
    public enum FogMode
    {
        Linear = 1,
        Exponential = 2,
        ExponentialSquared = 3
    }

    public sealed class RenderSettings : Object
    {
        private static readonly Color s_defaultSky = new Color(0.212f, 0.227f, 0.259f, 1f);
        private static readonly Color s_defaultEquator = new Color(0.114f, 0.125f, 0.133f, 1f);
        private static readonly Color s_defaultGround = new Color(0.047f, 0.043f, 0.035f, 1f);

        private RenderSettings()
        {
        }

        public static Rendering.AmbientMode ambientMode { get; set; } = Rendering.AmbientMode.Skybox;

        // The flat ambient colour; the same setting as ambientSkyColor.
        public static Color ambientLight
        {
            get => ambientSkyColor;
            set => ambientSkyColor = value;
        }

        public static Color ambientSkyColor { get; set; } = s_defaultSky;

        public static Color ambientEquatorColor { get; set; } = s_defaultEquator;

        public static Color ambientGroundColor { get; set; } = s_defaultGround;

        public static float ambientIntensity { get; set; } = 1f;

        public static bool fog { get; set; }

        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);

        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;

        public static float fogDensity { get; set; } = 0.01f;

        public static float fogStartDistance { get; set; }

        public static float fogEndDistance { get; set; } = 300f;

        internal static void ResetState()
        {
            ambientMode = Rendering.AmbientMode.Skybox;
            ambientSkyColor = s_defaultSky;
            ambientEquatorColor = s_defaultEquator;
            ambientGroundColor = s_defaultGround;
            ambientIntensity = 1f;
            fog = false;
            fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            fogMode = FogMode.ExponentialSquared;
            fogDensity = 0.01f;
            fogStartDistance = 0f;
            fogEndDistance = 300f;
        }
    }
}
