using System.IO;
using CYTATOR.Syverio.Animation;
using CYTATOR.Syverio.Tracker;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static SyverioLive.Tests.Jobs.Helpers2D;
using static SyverioLive.Tests.Jobs.Live;
using static SyverioLive.Tests.Jobs.TakeSteps;

namespace SyverioLive.Tests.Jobs
{
    public class TrackingTests
    {
        [Fact]
        public void DeviceManagerTogglesLoadTheTrackersAndFollowTheFocusedAvatar()
        {
            using var env = new TestEnv();
            env.Start(env.MarkerVideo("webcam.mp4", 60, f => TestEnv.Standing(60)));
            OpenDevices(env);
            string screen = env.Do("show");
            Assert.Contains(Devices + "Webcam: Image, Toggle on", screen);
            Assert.Contains(Devices + "Neuron: Image, Toggle off", screen);
            // The MocapFile and None choices only appear with UNITY_EDITOR set.
            Assert.DoesNotContain(Devices + "MocapFile:", screen);
            Assert.DoesNotContain(Devices + "None:", screen);

            // The loaded tracker's toggle stays on when clicked; the webcam tracking goes on after Reconnect.
            env.Do("click " + Devices + "Webcam");
            env.Do("click " + Devices + "Reconnect");
            // 10 frames for the webcam tracking to reach the avatar.
            Engine.Step(10);
            Assert.Contains(Devices + "Webcam: Image, Toggle on", env.Do("show"));
            Assert.Equal(0, Vector3.Distance(ExpectedForearm(60), RightForearm()), 3);
            env.Do("click " + Devices + "Close");
            Engine.Step(2);

            // A motion file of two poses of the left arm, half a second each.
            Transform arm = Bone(HumanBodyBones.LeftUpperArm);
            var serializer = new MocapSerializer();
            serializer.Initialize(Focused.ParametricBones.GetRecordBones());
            Quaternion first = Quaternion.Euler(0, 0, 40), second = Quaternion.Euler(0, 0, -60);
            arm.localRotation = first;
            serializer.AddFrame();
            arm.localRotation = second;
            serializer.AddFrame();
            // The arm is reset so that any pose seen later comes from playing the file.
            arm.localRotation = Quaternion.identity;
            string file = Path.Combine(env.Folder, "motion.bin");
            serializer.Serialize(file, 2, 1f);

            using (Setting("UNITY_EDITOR", "1"))
            {
                OpenDevices(env);
                env.Do("click " + Devices + "Neuron");
                // Choosing Neuron turns the webcam off; one tracker is on at a time.
                Assert.Equal(TrackingSystem.PERCEPTION, TrackingManager.GetTrackerType(Focused));
                screen = env.Do("show");
                Assert.Contains(Devices + "Neuron: Image, Toggle on", screen);
                Assert.Contains(Devices + "Webcam: Image, Toggle off", screen);

                env.Do("click " + Devices + "None");
                Assert.Equal(TrackingSystem.NONE, TrackingManager.GetTrackerType(Focused));
                Assert.Contains(Devices + "None: Image, Toggle on", env.Do("show"));

                // The file is the dialog's answer. Its first pose applies at once.
                env.Do("click " + Devices + "MocapFile", file);
            Assert.Equal(TrackingSystem.SYVERIO, TrackingManager.GetTrackerType(Focused));
                Assert.Contains(Devices + "MocapFile: Image, Toggle on", env.Do("show"));
                Assert.Equal(first, arm.localRotation);
                // 20 frames reach the second pose.
                Engine.Step(20);
                Assert.Equal(second, arm.localRotation);

                // Reconnecting the file's tracker plays it again from its start.
                env.Do("click " + Devices + "Reconnect");
                Engine.Step();
                Assert.Equal(first, arm.localRotation);
            }
        }

        [Fact]
        public void DashboardMediaPanelShowsOnlyForVideoTrackingAndForAReplayedTakeItsOwnTracking()
        {
            using var env = new TestEnv();
            env.Start(env.MarkerVideo("webcam.mp4", 10, f => TestEnv.Standing()));
            var panel = GameObject.Find("Canvas").transform.Find("DashboardView/MediaPanel").gameObject;
            // The panel shows under webcam tracking and hides under Neuron.
            Assert.True(panel.activeSelf);
            OpenDevices(env);
            env.Do("click " + Devices + "Neuron");
            Assert.False(panel.activeSelf);
            env.Do("click " + Devices + "Close");
            // The take is recorded under Neuron, so its replay hides the panel even though the
            // webcam is chosen afterwards.
            string take = RecordTake(env);

            env.Do("click Canvas/MainMenu/Live");
            Engine.Step(2);
            OpenDevices(env);
            env.Do("click " + Devices + "Webcam");
            Assert.True(panel.activeSelf);
            env.Do("click " + Devices + "Close");
            Replay(env, take);
            Assert.Equal(TrackingSystem.SYVERIO, TrackingManager.GetTrackerType(Focused));
            Assert.False(panel.activeSelf);

            // Leaving the replay gives the webcam tracker back, whose view shows without the take.
            env.Do("click Canvas/MainMenu/Live");
            Engine.Step(2);
            Assert.True(panel.activeSelf);
            // Switching trackers must log no exception.
            Assert.DoesNotContain(env.Log, l => l.Contains("Exception"));
        }
    }
}
