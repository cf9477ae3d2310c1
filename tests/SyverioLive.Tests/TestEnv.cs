using System;
using System.IO;
using System.Threading;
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
        }

        public void Dispose()
        {
            Engine.Reset();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
