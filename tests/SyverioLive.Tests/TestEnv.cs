using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using CYTATOR.SyverioLive;
using CYTATOR.SyverioLive.Mediapipe;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The engine stand-in is global (one world, one clock): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SyverioLive.Tests
{
    /// <summary>
    /// A fresh engine and a fresh temp folder (Folder) holding the persistent data path; disposing resets the
    /// engine and deletes the folder. Use: <c>using var env = new TestEnv();</c>
    /// </summary>
    public sealed class TestEnv : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "syverio-tests", Guid.NewGuid().ToString("N"));

        public string PersistentDataPath => Path.Combine(Folder, "persistent");

        static TestEnv()
        {
            // Socket callbacks (the Empatica client's 100 ms connect timeout) need free pool threads, which the
            // test runner's blocked threads can hold on a small machine.
            ThreadPool.GetMinThreads(out int workers, out int ports);
            ThreadPool.SetMinThreads(Math.Max(workers, 8), ports);
        }

        public TestEnv()
        {
            Directory.CreateDirectory(PersistentDataPath);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", PersistentDataPath);
            Environment.SetEnvironmentVariable("UNITY_WEBCAM", null);
            Engine.Reset();
            Application.logMessageReceivedThreaded += (text, stack, type) => { lock (Log) Log.Add(type + ": " + text); };
        }

        /// <summary>Every message logged since the engine was reset, as "Type: text".</summary>
        public readonly List<string> Log = new List<string>();

        /// <summary>The program's start (webcam: a video file standing in for the webcam), then a few frames.</summary>
        public void Start(string webcam = null)
        {
            Environment.SetEnvironmentVariable("UNITY_WEBCAM", webcam);
            PrepareModels();
            MainScene.Load();
            Engine.Step(5);
        }

        /// <summary>
        /// MediapipeResourceManager writes the model files once per run into the persistent data path of then (fixed in a
        /// run of the program, not from test to test): puts them back there.
        /// </summary>
        public static void PrepareModels()
        {
            foreach (string asset in (string[])typeof(MediapipeResourceManager).GetField("m_DependentAssets", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))
                MediapipeResourceManager.Instance.PrepareAsset(asset);
        }

        /// <summary>Runs a console command (the lines are the answers that dialogs will read) and returns its output.</summary>
        public string Do(string command, params string[] answers)
        {
            var output = new StringWriter();
            Engine.Out = output;
            Engine.In = new StringReader(string.Join("\n", answers));
            Engine.Execute(command);
            Engine.Out = null;
            return output.ToString();
        }

        /// <summary>
        /// Writes a lossless marker video: each frame's 2x2 markers, given as (stream, index, x, y) in
        /// pixels from the top left, on a grey picture of width x height.
        /// </summary>
        public string MarkerVideo(string name, int frames, Func<int, IEnumerable<(int stream, int index, int x, int y)>> markers, int width = 320, int height = 240)
        {
            string path = Path.Combine(Folder, name);
            var start = new ProcessStartInfo("ffmpeg", $"-v error -y -f rawvideo -pix_fmt rgba -s {width}x{height} -r 30 -i - -c:v libx264rgb -qp 0 \"{path}\"") { RedirectStandardInput = true };
            using (var ffmpeg = Process.Start(start))
            {
                for (int f = 0; f < frames; f++)
                {
                    var pixels = new byte[width * height * 4];
                    for (int i = 0; i < pixels.Length; i++) pixels[i] = (byte)(i % 4 == 3 ? 255 : 40);
                    foreach (var (stream, index, x, y) in markers(f))
                        for (int dy = 0; dy < 2; dy++)
                            for (int dx = 0; dx < 2; dx++)
                            {
                                int at = ((y + dy) * width + x + dx) * 4;
                                pixels[at] = (byte)(index % 256); pixels[at + 1] = (byte)(16 * stream + index / 256); pixels[at + 2] = 254;
                            }
                    ffmpeg.StandardInput.BaseStream.Write(pixels, 0, pixels.Length);
                }
                ffmpeg.StandardInput.Close();
                ffmpeg.WaitForExit();
            }
            return path;
        }

        /// <summary>A person standing, arms down (the 33 pose landmarks), its right wrist raised by lift pixels.</summary>
        public static IEnumerable<(int, int, int, int)> Standing(int lift = 0)
        {
            int[] xy = { 160,36, 163,31, 165,31, 166,31, 157,31, 155,31, 154,31, 170,36, 150,36, 163,46, 157,46, 186,67, 134,67,
                198,101, 122,101, 205,132, 115,132, 208,137, 112,137, 208,139, 112,139, 205,137, 115,137, 176,132, 144,132,
                176,173, 144,173, 176,216, 144,216, 179,223, 141,223, 173,228, 147,228 };
            for (int i = 0; i < 33; i++) yield return (1, i, xy[2 * i], xy[2 * i + 1] - (i == 16 ? lift : 0));
        }

        public void Dispose()
        {
            Engine.Reset();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
