// Stand-in for UnityEngine.Application: the log callback and the facts about the running player
// (the Host may set platform, language and reachability; OpenURL and Quit are recorded).
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            var handler = logMessageReceived;
            if (handler != null) handler(condition, stackTrace, type);
        }

        static string data;

        /// <summary>The app's data folder (002_TaldeVik), found above the running program, or TALDEVIK_DATA.</summary>
        public static string dataPath
        {
            get
            {
                if (data != null) return data;
                data = System.Environment.GetEnvironmentVariable("TALDEVIK_DATA");
                for (var dir = new System.IO.DirectoryInfo(System.AppDomain.CurrentDomain.BaseDirectory); data == null && dir != null; dir = dir.Parent)
                {
                    var candidate = System.IO.Path.Combine(dir.FullName, "002_TaldeVik");
                    if (System.IO.Directory.Exists(candidate)) data = candidate;
                }
                return data ?? System.AppDomain.CurrentDomain.BaseDirectory;
            }
        }

        public static string streamingAssetsPath
        {
            get { return System.IO.Path.Combine(dataPath, "StreamingAssets"); }
        }

        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }

        /// <summary>TALDEVIK_PERSISTENT if set, else a folder under the system temp dir; made if missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = System.Environment.GetEnvironmentVariable("TALDEVIK_PERSISTENT");
                if (string.IsNullOrEmpty(path)) path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "TaldeVik");
                System.IO.Directory.CreateDirectory(path);
                return path;
            }
        }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

        /// <summary>Kept as set; the Host's frame loop keeps its own rate.</summary>
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        static SystemLanguage? language;

        /// <summary>The language of the current UI culture, or what the Host set.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                if (language.HasValue) return language.Value;
                var culture = System.Globalization.CultureInfo.CurrentUICulture;
                if (!culture.IsNeutralCulture && culture.Parent != null) culture = culture.Parent;
                SystemLanguage parsed;
                return System.Enum.TryParse(culture.EnglishName, out parsed) ? parsed : SystemLanguage.Unknown;
            }
            set { language = value; }
        }

        /// <summary>The URLs OpenURL was given, oldest first.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        public static bool QuitRequested { get; private set; }

        /// <summary>The older form of SceneManager.LoadScene.</summary>
        public static void LoadLevel(string name)
        {
            SceneManagement.SceneManager.LoadScene(name);
        }

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
        }

        public static void Quit()
        {
            QuitRequested = true;
        }

        static Application()
        {
            EngineLoop.ResetHooks += () =>
            {
                OpenedUrls.Clear();
                QuitRequested = false;
                platform = RuntimePlatform.Android;
                internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
                language = null;
            };
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    /// <summary>Member names are the languages' English names, as CultureInfo.EnglishName gives them.</summary>
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch,
        English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic,
        Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese,
        Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }
}
