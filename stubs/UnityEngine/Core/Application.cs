// Stand-in for UnityEngine.Application, RuntimePlatform and SystemLanguage (Unity's core module): the
// stand-in is always a playing standalone player on the machine's OS; paths point under the program's
// folder; logMessageReceived is raised by the default log handler.
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
        WSAPlayerX86 = 18,
        WSAPlayerX64 = 19,
        WSAPlayerARM = 20,
        PS4 = 25,
        XboxOne = 27,
        tvOS = 31,
        Switch = 32,
        Stadia = 34,
        GameCoreXboxSeries = 36,
        GameCoreXboxOne = 37,
        PS5 = 38
    }

    public enum SystemLanguage
    {
        Afrikaans = 0,
        Arabic = 1,
        Basque = 2,
        Belarusian = 3,
        Bulgarian = 4,
        Catalan = 5,
        Chinese = 6,
        Czech = 7,
        Danish = 8,
        Dutch = 9,
        English = 10,
        Estonian = 11,
        Faroese = 12,
        Finnish = 13,
        French = 14,
        German = 15,
        Greek = 16,
        Hebrew = 17,
        Icelandic = 19,
        Indonesian = 20,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Latvian = 24,
        Lithuanian = 25,
        Norwegian = 26,
        Polish = 27,
        Portuguese = 28,
        Romanian = 29,
        Russian = 30,
        SerboCroatian = 31,
        Slovak = 32,
        Slovenian = 33,
        Spanish = 34,
        Swedish = 35,
        Thai = 36,
        Turkish = 37,
        Ukrainian = 38,
        Vietnamese = 39,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Hindi = 42,
        Unknown = 43,
        Hungarian = 18
    }

    public class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static event LogCallback logMessageReceivedThreaded;

        public static event Action<bool> focusChanged;

        public static event Action quitting;

        public static bool isPlaying => true;

        public static bool IsPlaying(Object obj) => true;

        public static bool isEditor => false;

        /// <summary>
        /// Always true here; Unity reports true only when the player was started in batch mode.
        /// </summary>
        public static bool isBatchMode => true;

        public static bool isMobilePlatform => false;

        public static bool isConsolePlatform => false;

        private static bool s_isFocused = true;

        public static bool isFocused => s_isFocused;

        public static bool runInBackground { get; set; }

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// productName, companyName, version and identifier are fixed strings here, while Unity
        /// takes them from the build's player settings.
        /// </summary>
        public static string productName => "Rentetor";

        public static string companyName => "DefaultCompany";

        public static string version => "1.0";

        public static string unityVersion => "2022.3.0f1";

        public static string identifier => "com.DefaultCompany.Rentetor";

        public static RuntimePlatform platform
        {
            get
            {
                if (s_platform.HasValue)
                {
                    return s_platform.Value;
                }
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    return RuntimePlatform.WindowsPlayer;
                }
                return RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
            }
        }

        /// <summary>
        /// Read from .NET's CurrentUICulture, so changing that culture inside the process changes
        /// the result; Unity reads the operating system's language instead.
        /// </summary>
        public static SystemLanguage systemLanguage => LanguageOf(CultureInfo.CurrentUICulture);

        /// <summary>
        /// A Data folder beside the program here, whereas a Unity Windows player uses the folder
        /// named after its executable with _Data appended.
        /// </summary>
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data").Replace('\\', '/');

        public static string streamingAssetsPath => dataPath + "/StreamingAssets";

        /// <summary>
        /// Under the system temp folder here, whereas Unity uses a per-user data folder meant to
        /// persist between runs.
        /// </summary>
        public static string persistentDataPath => Path.Combine(Path.GetTempPath(), companyName, productName).Replace('\\', '/');

        public static string temporaryCachePath => Path.Combine(Path.GetTempPath(), companyName, productName, "Cache").Replace('\\', '/');

        // There is no browser here: the stand-in records the URL (OpenedURLs), as the place the player
        // would hand it to the operating system.
        public static void OpenURL(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                OpenedURLs.Add(url);
            }
        }

        // Stand-in only: the URLs given to OpenURL; Host.Reset clears them.
        internal static readonly System.Collections.Generic.List<string> OpenedURLs = new System.Collections.Generic.List<string>();

        // Raises quitting; the stand-in does not end the process.
        public static void Quit() => Quit(0);

        /// <summary>
        /// exitCode is ignored and the process keeps running, whereas Unity's Quit ends the player
        /// with that code.
        /// </summary>
        public static void Quit(int exitCode)
        {
            quitting?.Invoke();
        }

        /// <summary>
        /// Both events are raised on the caller's thread, whereas Unity raises logMessageReceived
        /// only for messages logged on the main thread.
        /// </summary>
        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }

        // Stand-in only: plays another platform (null: the machine's OS again); Host.Reset clears it.
        private static RuntimePlatform? s_platform;

        internal static void SetPlatform(RuntimePlatform? platform) => s_platform = platform;

        internal static void SetFocus(bool focused)
        {
            if (s_isFocused != focused)
            {
                s_isFocused = focused;
                focusChanged?.Invoke(focused);
            }
        }

        private static SystemLanguage LanguageOf(CultureInfo culture)
        {
            switch (culture.TwoLetterISOLanguageName)
            {
                case "af": return SystemLanguage.Afrikaans;
                case "ar": return SystemLanguage.Arabic;
                case "eu": return SystemLanguage.Basque;
                case "be": return SystemLanguage.Belarusian;
                case "bg": return SystemLanguage.Bulgarian;
                case "ca": return SystemLanguage.Catalan;
                case "zh": return culture.Name.Contains("Hant") || culture.Name.EndsWith("TW") || culture.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                case "cs": return SystemLanguage.Czech;
                case "da": return SystemLanguage.Danish;
                case "nl": return SystemLanguage.Dutch;
                case "en": return SystemLanguage.English;
                case "et": return SystemLanguage.Estonian;
                case "fo": return SystemLanguage.Faroese;
                case "fi": return SystemLanguage.Finnish;
                case "fr": return SystemLanguage.French;
                case "de": return SystemLanguage.German;
                case "el": return SystemLanguage.Greek;
                case "he": return SystemLanguage.Hebrew;
                case "hu": return SystemLanguage.Hungarian;
                case "is": return SystemLanguage.Icelandic;
                case "id": return SystemLanguage.Indonesian;
                case "it": return SystemLanguage.Italian;
                case "ja": return SystemLanguage.Japanese;
                case "ko": return SystemLanguage.Korean;
                case "lv": return SystemLanguage.Latvian;
                case "lt": return SystemLanguage.Lithuanian;
                case "nb":
                case "nn":
                case "no": return SystemLanguage.Norwegian;
                case "pl": return SystemLanguage.Polish;
                case "pt": return SystemLanguage.Portuguese;
                case "ro": return SystemLanguage.Romanian;
                case "ru": return SystemLanguage.Russian;
                case "sr":
                case "hr": return SystemLanguage.SerboCroatian;
                case "sk": return SystemLanguage.Slovak;
                case "sl": return SystemLanguage.Slovenian;
                case "es": return SystemLanguage.Spanish;
                case "sv": return SystemLanguage.Swedish;
                case "th": return SystemLanguage.Thai;
                case "tr": return SystemLanguage.Turkish;
                case "uk": return SystemLanguage.Ukrainian;
                case "vi": return SystemLanguage.Vietnamese;
                case "hi": return SystemLanguage.Hindi;
                case "iv": return SystemLanguage.English;
                default: return SystemLanguage.Unknown;
            }
        }
    }
}
