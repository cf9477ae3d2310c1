/*
 * Checks the start-up screen: the live view with its header, clock and locked Dashboard and
 * Statistics entries, the step analysis panel and the Empatica link. With a client logo added and
 * AppVersion.txt moved aside, it checks that the logo loads and the version reads unknown. Both
 * tests change shared state, PATH and streaming assets, and put it back in finally blocks.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;
using CYTATOR.Syverio.Devices.Empatica;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace SyverioLive.Tests.Jobs
{
    public class StartTests
    {
        [Fact]
        public void StartOpensOnTheLiveViewWithRunningClockLockedReplayViewsStepAnalysisAndEmpatica()
        {
            // The stand-in Empatica server on PATH, already listening.
            string bin = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/bin"));
            string path = Environment.GetEnvironmentVariable("PATH");
            // ':' is the PATH separator on Unix-like systems; the stub folder is put first so it
            // is searched before the rest.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            using var env = new TestEnv();
            var server = Process.Start(Path.Combine(bin, "EmpaticaBLEServer.exe"), $"KEY {EmpaticaWatchController.SERVER_ADDRESS} {EmpaticaWatchController.SERVER_PORT}");
            try
            {
                // Waits up to 100 × 50 ms for the stub to listen on the controller's port, so the
                // program finds it at start.
                for (int i = 0; i < 100 && !IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any(e => e.Port == EmpaticaWatchController.SERVER_PORT); i++)
                    Thread.Sleep(50);
                env.Start();

                string screen = env.Do("show");
                Assert.Contains("Canvas/Header/Title: Text \"LIVE\"", screen);
                Assert.Contains("Canvas/Header/AppVersion: Text \"1.0.0\"", screen);
                Assert.Contains("Canvas/MainMenu/Dashboard: Image, Toggle off (not interactable)", screen);
                Assert.Contains("Canvas/MainMenu/Statistics: Image, Toggle off (not interactable)", screen);
                Assert.DoesNotContain("ClientLogo", screen);
                // The clock text starts with 19 characters in yyyy-MM-dd HH:mm:ss form and must be
                // at most three seconds behind now.
                var clock = DateTime.ParseExact(screen.Split("Canvas/Header/Clock: Text \"")[1].Substring(0, 19), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                Assert.InRange((DateTime.Now - clock).TotalSeconds, 0, 3);

                env.Do("click Canvas/LiveView/StepAnalysis");
                Engine.Step();
                // Thirty minutes is the panel's starting time projection.
                Assert.Contains("StepAnalysisPanel/TimeProjection: Text \"00h:30m\"", env.Do("show"));
                // The exchange with the stub runs alongside the engine, so the log is polled for
                // the reply listing no devices, stepping each time.
                for (int i = 0; i < 100 && !env.Log.Contains("Log: MSG: R device_discover_list 0"); i++)
                {
                    Thread.Sleep(50);
                    Engine.Step();
                }
                Assert.Contains("Log: MSG: R device_discover_list 0", env.Log);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                // The controller's own server exits when it can't bind (while ours listens); ours exits with its client.
                var copy = (Process)typeof(EmpaticaWatchController).GetField("server", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                if (copy != null && !copy.WaitForExit(10000)) copy.Kill();
                Engine.Reset();
                // The stub gets two seconds to exit before being killed.
                if (!server.WaitForExit(2000)) server.Kill();
            }
        }

        [Fact]
        public void ClientLogoShownAndUnknownVersionWithoutAppVersionFile()
        {
            string client = Path.Combine(Application.streamingAssetsPath, "Client"), version = Path.Combine(Application.streamingAssetsPath, "AppVersion.txt");
            Directory.CreateDirectory(client);
            // A 3x2 PNG, so its size in the header shows this image was loaded.
            File.WriteAllBytes(Path.Combine(client, "client_logo.png"), new Texture2D(3, 2).EncodeToPNG());
            File.Move(version, version + ".off");
            try
            {
                using var env = new TestEnv();
                env.Start();
                string screen = env.Do("show");
                // The logo is read in the background.
                for (int i = 0; i < 100 && !screen.Contains("ClientLogo: Image 3x2"); i++, Thread.Sleep(20), Engine.Step())
                    screen = env.Do("show");
                Assert.Contains("Canvas/Header/ClientLogo: Image 3x2", screen);
                Assert.Contains("Canvas/Header/AppVersion: Text \"unknown version\"", screen);
            }
            finally
            {
                Directory.Delete(client, true);
                // Puts the version file back for other tests.
                File.Move(version + ".off", version);
            }
        }
    }
}
