// Stand-in of Unity's Application, Time and Screen (UnityEngine): paths from the program's folder and environment, quit, frame time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17,
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static readonly Queue<(string, string, LogType)> s_ThreadLogs = new Queue<(string, string, LogType)>();

        public static event Func<bool> wantsToQuit;
        public static event Action quitting;
        /// <summary>Raised on the main thread; messages from other threads are passed on at the next frame.</summary>
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");

        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", companyName, productName);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string companyName => "CYTATOR";
        public static string productName => "SyverioLive";
        public static bool isEditor => Environment.GetEnvironmentVariable("UNITY_EDITOR") == "1";
        /// <summary>
        /// Always true here, unlike Unity, where it is false in the Editor outside Play mode.
        /// </summary>
        public static bool isPlaying => true;
        public static RuntimePlatform platform => isEditor ? RuntimePlatform.LinuxEditor : RuntimePlatform.LinuxPlayer;
        public static bool runInBackground { get; set; }
        /// <summary>
        /// Only stored in this stub: frames still advance a fixed 1/30 s, whereas Unity paces its
        /// frames to this value.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Asks every wantsToQuit handler (any false cancels); else the engine loop ends after this frame.</summary>
        public static void Quit() => Quit(0);

        public static void Quit(int exitCode)
        {
            if (wantsToQuit != null)
                foreach (Func<bool> handler in wantsToQuit.GetInvocationList())
                {
                    try { if (!handler()) return; }
                    catch (Exception e) { Debug.LogException(e); }
                }
            foreach (var mb in World.Behaviours.ToArray()) if (mb.m_Awoken) World.Send(mb, "OnApplicationQuit");
            try { quitting?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            Engine.QuitRequested = true;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
            if (Thread.CurrentThread.ManagedThreadId == Engine.MainThreadId) logMessageReceived?.Invoke(condition, stackTrace, type);
            else lock (s_ThreadLogs) s_ThreadLogs.Enqueue((condition, stackTrace, type));
        }

        internal static void FlushThreadLogs()
        {
            while (true)
            {
                (string c, string s, LogType t) log;
                lock (s_ThreadLogs)
                {
                    if (s_ThreadLogs.Count == 0) return;
                    log = s_ThreadLogs.Dequeue();
                }
                logMessageReceived?.Invoke(log.c, log.s, log.t);
            }
        }

        internal static void ClearHandlers()
        {
            wantsToQuit = null;
            quitting = null;
            logMessageReceived = null;
            logMessageReceivedThreaded = null;
            lock (s_ThreadLogs) s_ThreadLogs.Clear();
        }
    }

    /// <summary>Frame time: every frame lasts a fixed 1/30 s (scaled by timeScale for time and deltaTime).</summary>
    public static class Time
    {
        public const float FrameDuration = 1f / 30f;

        public static float timeScale { get; set; } = 1f;
        public static float deltaTime => FrameDuration * timeScale;
        public static float unscaledDeltaTime => FrameDuration;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Counts fixed frame steps, not wall-clock time as in Unity: 90 frames give 3 s however
        /// long they really took.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeSinceLevelLoad => time;
        public static int frameCount { get; private set; }

        internal static void NextFrame()
        {
            frameCount++;
            time += deltaTime;
            unscaledTime += FrameDuration;
        }

        internal static void Reset()
        {
            frameCount = 0;
            time = unscaledTime = 0f;
            timeScale = 1f;
        }
    }

    /// <summary>The screen the UI is laid out on.</summary>
    public static class Screen
    {
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
        /// <summary>
        /// Fixed at 96, unlike Unity, which reports the display's DPI, or 0 when unknown.
        /// </summary>
        public static float dpi => 96f;
        public static bool fullScreen { get; set; }
    }
}
