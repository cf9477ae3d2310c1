// Stand-in of Unity's player (UnityEngine): runs frames of the scene built in code, and the console the person uses it through.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine.StandIn
{
    /// <summary>
    /// The engine loop. Step runs whole frames (tests); Run calls the [RuntimeInitializeOnLoadMethod]s, then runs
    /// about 30 frames a second until Application.Quit() goes through, executing a console command between frames.
    /// </summary>
    public static class Engine
    {
        static bool s_Initialized, s_Running, s_InputEnded;
        static int s_WaitFrames;
        static BlockingCollection<string> s_Lines;
        static TextWriter s_Out;

        internal static bool QuitRequested;
        internal static int MainThreadId = Environment.CurrentManagedThreadId;

        /// <summary>Where console commands write (Console.Out unless set).</summary>
        public static TextWriter Out { get => s_Out ?? Console.Out; set => s_Out = value; }

        /// <summary>Where ReadLine reads when Run is not reading (Console.In unless set).</summary>
        public static TextReader In { get; set; }

        /// <summary>Whether Application.Quit() went through.</summary>
        public static bool HasQuit => QuitRequested;

        /// <summary>Runs whole frames: Start, Update, coroutines, LateUpdate, end-of-frame coroutines, destroys.</summary>
        public static void Step(int frames = 1)
        {
            Initialize();
            for (int i = 0; i < frames; i++)
            {
                Time.NextFrame();
                Application.FlushThreadLogs();
                World.Frame();
            }
        }

        public static void Run(TextReader input)
        {
            Initialize();
            s_Running = true;
            s_InputEnded = false;
            s_Lines = new BlockingCollection<string>();
            var lines = s_Lines;
            var reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true, Name = "Console input" };
            reader.Start();
            var clock = Stopwatch.StartNew();
            var next = TimeSpan.Zero;
            try
            {
                while (!QuitRequested)
                {
                    Step();
                    next += TimeSpan.FromSeconds(Time.FrameDuration);
                    var wait = next - clock.Elapsed;
                    if (wait > TimeSpan.Zero) Thread.Sleep(wait);
                    else next = clock.Elapsed;
                    if (QuitRequested) break;
                    if (s_WaitFrames > 0) { s_WaitFrames--; continue; }
                    if (s_InputEnded) continue;
                    if (lines.TryTake(out var command)) Execute(command);
                    else if (lines.IsCompleted) EndOfInput();
                }
            }
            finally
            {
                s_Running = false;
                World.Clear();
            }
        }

        static void EndOfInput()
        {
            s_InputEnded = true;
            Application.Quit();
            if (QuitRequested) return;
            Debug.LogWarning("The input has ended while quitting was cancelled: quitting anyway.");
            QuitRequested = true;
        }

        /// <summary>The next line the person types (for stand-ins that must ask, e.g. a file browser); null at the end.</summary>
        public static string ReadLine()
        {
            if (!s_Running) return (In ?? Console.In).ReadLine();
            try { return s_Lines.Take(); }
            catch (InvalidOperationException) { return null; }
        }

        /// <summary>Destroys every object and clears time, quit state and Application's listeners (between tests).</summary>
        public static void Reset()
        {
            World.Clear();
            Time.Reset();
            Application.ClearHandlers();
            ConsoleCommands.Reset();
            QuitRequested = false;
            s_Initialized = false;
            s_WaitFrames = 0;
        }

        /// <summary>Calls every [RuntimeInitializeOnLoadMethod] once, before the first frame.</summary>
        static void Initialize()
        {
            MainThreadId = Environment.CurrentManagedThreadId;
            if (s_Initialized) return;
            s_Initialized = true;
            var order = new[] { RuntimeInitializeLoadType.SubsystemRegistration, RuntimeInitializeLoadType.AfterAssembliesLoaded,
                RuntimeInitializeLoadType.BeforeSplashScreen, RuntimeInitializeLoadType.BeforeSceneLoad, RuntimeInitializeLoadType.AfterSceneLoad };
            var methods = new List<(MethodInfo method, RuntimeInitializeLoadType type)>();
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic || assembly.FullName.StartsWith("System") || assembly.FullName.StartsWith("Microsoft")) continue;
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var type in types)
                    foreach (var m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() is { } a) methods.Add((m, a.loadType));
            }
            foreach (var (method, _) in methods.OrderBy(m => Array.IndexOf(order, m.type)))
            {
                try { method.Invoke(null, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }

        /// <summary>
        /// Executes one console command: show, click PATH [fraction], select PATH N, type PATH TEXT, frames N, quit.
        /// A PATH is GameObject names joined by '/' from a root.
        /// </summary>
        public static void Execute(string command)
        {
            command = command.Trim();
            if (command.Length == 0) return;
            var space = command.IndexOf(' ');
            var verb = space < 0 ? command : command.Substring(0, space);
            var rest = space < 0 ? "" : command.Substring(space + 1).Trim();
            try
            {
                switch (verb)
                {
                    case "show": ConsoleCommands.Show(Out); break;
                    case "click": ConsoleCommands.Click(rest, Out); break;
                    case "select": ConsoleCommands.Select(rest, Out); break;
                    case "type": ConsoleCommands.Type(rest, Out); break;
                    case "frames":
                        if (!int.TryParse(rest, out var n) || n < 0) Out.WriteLine("usage: frames N");
                        else if (s_Running) s_WaitFrames = n;
                        else Step(n);
                        break;
                    case "quit": Application.Quit(); break;
                    default: Out.WriteLine($"unknown command '{verb}': show, click PATH [fraction], select PATH N, type PATH TEXT, frames N, quit"); break;
                }
            }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
