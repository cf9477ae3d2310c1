using System.Linq;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Ergo;
using CYTATOR.SyverioLive.Mediapipe;
using CYTATOR.SyverioLive.UI;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static SyverioLive.Tests.Jobs.Helpers2D;
using static SyverioLive.Tests.Jobs.TakeSteps;

namespace SyverioLive.Tests.Jobs
{
    public class WebcamTrackingTests
    {
        [Fact]
        public void WebcamLandmarksTurnTheAvatarAndDrawTheColouredSkeletonHiddenWithoutAPoseAndRestartedOnAWebcamChange()
        {
            using var env = new TestEnv();
            // 20 frames of a person whose right wrist is raised above the elbow, then 40 frames without anybody.
            env.Start(env.MarkerVideo("webcam.mp4", 60, f => f < 20 ? TestEnv.Standing(60) : Enumerable.Empty<(int, int, int, int)>()));
            Engine.Step(19);

            Assert.Equal(0, Vector3.Distance(ExpectedForearm(60), RightForearm()), 3);

            var screen = MonoBehaviourSingleton<ApplicationView>.Instance.LiveView.CameraRendering;
            var rightArm = Lines(Focused.GetComponent<AvatarDisplay2D>())[3];
            Assert.True(rightArm.active);
            Assert.Equal(string.Join(" ", OnScreen(134, 67, screen), OnScreen(122, 101, screen), OnScreen(115, 72, screen)), string.Join(" ", rightArm.points2));
            var levels = Focused.Assessment.ColorLevels;
            Assert.Equal(new Color32[] { levels.GetBoneColor(ColoredBone.RightUpperArm), levels.GetBoneColor(ColoredBone.RightLowerArm) }, rightArm.colors);
            Assert.NotEqual(rightArm.colors[0], rightArm.colors[1]);

            // The picture has been empty for three frames: the fifth without a pose hides the skeleton.
            Engine.Step(1);
            Assert.True(rightArm.active);
            Engine.Step(1);
            Assert.False(rightArm.active);

            // Opening the stream again is a new webcam: the tracking restarts on it (its first frames show the person).
            env.Do("click Canvas/LiveView/CameraStream/Stream");
            Engine.Step(5);
            Assert.True(rightArm.active);
        }
    }
}
