// Stand-in for Unity's Application: play-mode facts, data paths, quit requests and the log event.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, PS4 = 25, XboxOne = 27, Switch = 32, LinuxServer = 43, WindowsServer = 44, OSXServer = 45
    }

    [Flags]
    public enum UserAuthorization { WebCam = 1, Microphone = 2 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        public static event Func<bool> wantsToQuit;
        public static event Action<bool> focusChanged;

        internal static bool quitRequested;
        internal static int quitExitCode;
        private static bool focused = true;

        /// <summary>
        /// These are fixed values here: playing is always true, and editor and batch mode are
        /// always false. Unity reports the real state, so batch mode is true when the player is
        /// launched with -batchmode.
        /// </summary>
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isBatchMode => false;
        public static bool isFocused => focused;
        public static string version { get; internal set; } = "1.0.0";
        public static string productName { get; internal set; } = "CallaDex";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        /// <summary>
        /// Only the three desktop player values can come out here, chosen from the host OS. Unity
        /// reports the platform the build actually runs as, such as an editor or server build.
        /// </summary>
        public static RuntimePlatform platform
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return RuntimePlatform.OSXPlayer;
                return RuntimePlatform.LinuxPlayer;
            }
        }

        public static string dataPath => AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, '/');
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");

        // The CALLADEX_DATA folder, or a "data" folder beside the program.
        public static string persistentDataPath
        {
            get
            {
                var env = Environment.GetEnvironmentVariable("CALLADEX_DATA");
                var p = string.IsNullOrEmpty(env) ? Path.Combine(dataPath, "data") : Path.GetFullPath(env);
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static bool CanStreamedLevelBeLoaded(string levelName) => SceneManagement.SceneManager.CanLoad(levelName);

        public static void Quit() => Quit(0);

        public static void Quit(int exitCode)
        {
            if (quitRequested) return;
            var ask = wantsToQuit;
            if (ask != null)
                foreach (Func<bool> f in ask.GetInvocationList())
                    if (!f()) return;
            quitRequested = true;
            quitExitCode = exitCode;
            Engine.Broadcast(m => m.OnApplicationQuit);
            quitting?.Invoke();
        }

        /// <summary>
        /// Authorization is always granted here, and the request below completes at once. Unity
        /// asks the user or the platform where one applies.
        /// </summary>
        public static bool HasUserAuthorization(UserAuthorization mode) => true;

        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        internal static void SetFocus(bool value)
        {
            if (focused == value) return;
            focused = value;
            focusChanged?.Invoke(value);
            Engine.Broadcast(m => m.OnApplicationFocus, value);
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            var threaded = logMessageReceivedThreaded;
            if (threaded != null) foreach (LogCallback h in threaded.GetInvocationList()) Safe(h, condition, stackTrace, type);
            var main = logMessageReceived;
            if (main != null) foreach (LogCallback h in main.GetInvocationList()) Safe(h, condition, stackTrace, type);
        }

        [ThreadStatic] private static bool inHandler;

        private static void Safe(LogCallback h, string condition, string stackTrace, LogType type)
        {
            if (inHandler) return;
            inHandler = true;
            try { h(condition, stackTrace, type); }
            catch (Exception e) { Console.Error.WriteLine("Exception in log handler: " + e); }
            finally { inHandler = false; }
        }

        internal static void ResetAll()
        {
            quitRequested = false;
            quitExitCode = 0;
            focused = true;
            targetFrameRate = -1;
            runInBackground = false;
        }
    }
}
