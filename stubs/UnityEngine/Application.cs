// Stand-in for UnityEngine.Application: the log callback and the facts about the running player.
namespace UnityEngine
{
    public static class Application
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

        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
    }
}
