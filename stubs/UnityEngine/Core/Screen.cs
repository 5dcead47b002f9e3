// Stand-in for UnityEngine.Screen, Resolution, RefreshRate, FullScreenMode and QualitySettings.vSyncCount
// (Unity's core module). The screen is a 1920x1080 60 Hz full-screen window; SetResolution changes it at
// once.
using System;

namespace UnityEngine
{
    public enum FullScreenMode
    {
        ExclusiveFullScreen = 0,
        FullScreenWindow = 1,
        MaximizedWindow = 2,
        Windowed = 3
    }

    [Serializable]
    public struct RefreshRate : IEquatable<RefreshRate>, IComparable<RefreshRate>
    {
        public uint numerator;
        public uint denominator;

        public double value => denominator == 0 ? 0d : (double)numerator / denominator;

        public bool Equals(RefreshRate other)
        {
            if (denominator == 0 || other.denominator == 0)
            {
                return denominator == other.denominator && numerator == other.numerator;
            }
            return (ulong)numerator * other.denominator == (ulong)other.numerator * denominator;
        }

        public int CompareTo(RefreshRate other) => value.CompareTo(other.value);

        public override bool Equals(object obj) => obj is RefreshRate other && Equals(other);

        public override int GetHashCode() => value.GetHashCode();

        public override string ToString() => value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }

        public RefreshRate refreshRateRatio { get; set; }

        [Obsolete("Resolution.refreshRate is obsolete. Use refreshRateRatio instead.")]
        public int refreshRate => (int)Math.Round(refreshRateRatio.value);

        public override string ToString() => width + " x " + height + " @ " + refreshRateRatio + "Hz";
    }

    public sealed class Screen
    {
        private static int s_width = 1920;
        private static int s_height = 1080;
        private static FullScreenMode s_mode = FullScreenMode.FullScreenWindow;
        private static RefreshRate s_refreshRate = new RefreshRate { numerator = 60, denominator = 1 };

        public static int width => s_width;

        public static int height => s_height;

        /// <summary>
        /// Fixed at 96 here; Unity reports the display's dpi, or 0 when it is unknown.
        /// </summary>
        public static float dpi => 96f;

        /// <summary>
        /// The whole screen here; Unity shrinks it on devices with notches or rounded corners.
        /// </summary>
        public static Rect safeArea => new Rect(0f, 0f, s_width, s_height);

        public static FullScreenMode fullScreenMode
        {
            get => s_mode;
            set => s_mode = value;
        }

        public static bool fullScreen
        {
            get => s_mode != FullScreenMode.Windowed;
            set => s_mode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
        }

        public static Resolution currentResolution => new Resolution { width = s_width, height = s_height, refreshRateRatio = s_refreshRate };

        /// <summary>
        /// Only the current resolution here; Unity lists every mode the monitor supports.
        /// </summary>
        public static Resolution[] resolutions => new[] { currentResolution };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed, s_refreshRate);
        }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            SetResolution(width, height, fullscreenMode, s_refreshRate);
        }

        // A zero refresh rate keeps the current one.
        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, RefreshRate preferredRefreshRate)
        {
            // The size changes at once here; Unity applies a resolution change when the current
            // frame ends.
            s_width = Math.Max(1, width);
            s_height = Math.Max(1, height);
            s_mode = fullscreenMode;
            if (preferredRefreshRate.numerator > 0 && preferredRefreshRate.denominator > 0)
            {
                s_refreshRate = preferredRefreshRate;
            }
        }

        internal static void ResetScreen()
        {
            s_width = 1920;
            s_height = 1080;
            s_mode = FullScreenMode.FullScreenWindow;
            s_refreshRate = new RefreshRate { numerator = 60, denominator = 1 };
        }
    }

    public sealed class QualitySettings
    {
        private static int s_vSyncCount = 1;

        // 0 to 4; targetFrameRate is ignored while it is above 0.
        public static int vSyncCount
        {
            get => s_vSyncCount;
            set => s_vSyncCount = Math.Max(0, Math.Min(4, value));
        }
    }
}
