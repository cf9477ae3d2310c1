/*
 * Device-manager job tests driven through UI clicks and environment variables. The Neuron test
 * points the tracker at a local listener that stands in for Axis. It checks the T-pose and the
 * avatar's starting height, then that the avatar's position follows once bytes arrive, and that
 * Reconnect opens a new connection. The Empatica test lets the controller start a stub server
 * found through PATH, fed by a samples file, and waits for each sample in the log.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CYTATOR.Syverio.Tracker;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static SyverioLive.Tests.Jobs.Live;
using static SyverioLive.Tests.Jobs.TakeSteps;

namespace SyverioLive.Tests.Jobs
{
    public class DevicesTests
    {
        [Fact]
        public void NeuronTrackerTPosesAndFollowsTheAxisFramesAndReconnects()
        {
            using var env = new TestEnv();
            var axis = new TcpListener(IPAddress.Loopback, 0);
            axis.Start();
            try
            {
                // The variable is restored when this using scope ends.
                using var address = Setting("NEURON_AXIS_ADDRESS", "127.0.0.1:" + ((IPEndPoint)axis.LocalEndpoint).Port);
                env.Start();
                Transform arm = Bone(HumanBodyBones.LeftUpperArm);
                Quaternion rest = arm.localRotation;
                // Turning the arm away from its rest rotation lets the next asserts see the T-pose
                // put it back.
                arm.localRotation = Quaternion.Euler(0, 0, 50);

                OpenDevices(env);
                env.Do("click " + Devices + "Neuron");
                Engine.Step();
                Assert.Equal(TrackingSystem.PERCEPTION, TrackingManager.GetTrackerType(Focused));
                Assert.Equal(rest, arm.localRotation);
                Assert.Equal(new Vector3(0, 1.11f, 0), Focused.transform.localPosition);

                Assert.True(SpinWait.SpinUntil(axis.Pending, 5000));
                using var suit = axis.AcceptTcpClient();
                // The position is polled with Engine.Step inside the spin, so the scene updates
                // while it waits.
                suit.GetStream().Write(new byte[] { 1, 2, 3 });
                Assert.True(SpinWait.SpinUntil(() => { Engine.Step(); return Focused.transform.localPosition == Vector3.zero; }, 3000));

                // Reconnecting connects to Axis again.
                env.Do("click " + Devices + "Reconnect");
                // A fresh pending connection on the same listener shows that Reconnect dialled
                // Axis again.
                Assert.True(SpinWait.SpinUntil(axis.Pending, 5000));
            }
            finally
            {
                // Stopping in finally releases the port even when an assert fails.
                axis.Stop();
            }
        }

        [Fact]
        public void EmpaticaControllerLogsTheWristbandsStreamedData()
        {
            using var env = new TestEnv();
            string samples = Path.Combine(env.Folder, "samples.txt");
            // One temperature, one GSR and one HR sample, each with a timestamp and a value.
            File.WriteAllLines(samples, new[] { "E4_Temperature 10.0 33.25", "E4_Gsr 10.1 0.5", "E4_Hr 10.2 72.5" });
            // The controller starts the server itself; its client tries again until the server listens.
            using (Setting("EMPATICA_SAMPLES", samples))
            using (Setting("PATH", Path.Combine(Repo, "stubs", "bin") + ":" + System.Environment.GetEnvironmentVariable("PATH")))
                env.Start();

            // Each sample is expected as "<tag>[<time>]: <value>", e.g. "E4_Gsr 10.1 0.5" becomes
            // "GSR[10.1]: 0.5".
            string[] expected = { "Log: TMP[10]: 33.25", "Log: GSR[10.1]: 0.5", "Log: HR[10.2]: 72.5" };
            // Polled for up to 10 s, since the server is started and connected to after env.Start.
            Assert.True(SpinWait.SpinUntil(() => { lock (env.Log) return expected.All(env.Log.Contains); }, 10000));
        }
    }
}
