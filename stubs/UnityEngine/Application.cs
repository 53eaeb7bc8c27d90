// Stand-in for Unity's UnityEngine.Application, Screen, Time and Debug.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor,
        OSXPlayer,
        WindowsPlayer,
        WindowsEditor,
        LinuxPlayer,
        LinuxEditor
    }

    public static class Application
    {
        public static bool isEditor { get; set; }
        /// <summary>
        /// Always true in this stub, while Unity returns false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;
        /// <summary>
        /// A fixed value here, while Unity reads it from the project's player settings.
        /// </summary>
        public static string productName => "Program";
        public static int targetFrameRate { get; set; } = -1;

        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Program_Data", "StreamingAssets");

        public static RuntimePlatform platform =>
            OperatingSystem.IsMacOS() ? (isEditor ? RuntimePlatform.OSXEditor : RuntimePlatform.OSXPlayer)
            : OperatingSystem.IsWindows() ? (isEditor ? RuntimePlatform.WindowsEditor : RuntimePlatform.WindowsPlayer)
            : isEditor ? RuntimePlatform.LinuxEditor : RuntimePlatform.LinuxPlayer;

        // Carried out at the end of the frame: OnApplicationQuit, then everything is destroyed.
        public static void Quit() => Engine.RequestQuit();

        /// <summary>
        /// Only logs the URL, while Unity opens it with the system's default handler, such as a
        /// browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public enum FullScreenMode
    {
        FullScreenWindow,
        Windowed
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static bool fullScreen { get; set; }
        public static FullScreenMode fullScreenMode { get; set; }
        public static int width { get; private set; }
        public static int height { get; private set; }

        // The display: a fixed 1920x1080.
        public static Resolution currentResolution => new Resolution { width = 1920, height = 1080 };

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
            fullScreen = fullscreenMode != FullScreenMode.Windowed;
        }

        internal static void Reset() => SetResolution(1920, 1080, FullScreenMode.FullScreenWindow);

        static Screen()
        {
            Reset();
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0;
            timeScale = 1;
            frameCount = 0;
        }
    }

    // Log to stdout; errors and exceptions to stderr.
    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message);
        /// <summary>
        /// The context object is ignored, while Unity uses it to link the message to that object in
        /// the editor.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => Console.Error.WriteLine($"{exception.GetType().Name}: {exception.Message}\n{exception.StackTrace}");
    }
}
