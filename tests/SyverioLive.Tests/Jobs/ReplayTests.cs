/*
 * Checks replaying an imported take named "lifting" and taking snapshots of it. The replay test
 * plays and pauses, then uses the jump bar. After each it checks the same frame on the 2D skeleton
 * over the video and on the 3D avatar's forearm. It also checks the camera, the timeline zoom kept
 * across views and a regenerated timeline. The snapshot test answers the Snapshot folder prompt
 * three ways: a new folder, an empty answer and a path under a plain file.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using CYTATOR;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Labeling.UI;
using CYTATOR.Syverio.Record;
using CYTATOR.Syverio.UI;
using CYTATOR.SyverioLive.Mediapipe;
using CYTATOR.SyverioLive.UI;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static SyverioLive.Tests.Jobs.Helpers2D;
using static SyverioLive.Tests.Jobs.TakeSteps;

namespace SyverioLive.Tests.Jobs
{
    public class ReplayTests
    {
        /// <summary>
        /// Prefix of the replay control buttons; the action name is appended.
        /// </summary>
        const string Controls = "click Canvas/DashboardView/CustomReplayControls(Clone)/";

        [Fact]
        public void ReplayShowsTheVideoWithItsSkeletonAndTheMotionOnTheAvatarFollowingPlayPauseAndTheJumpBar()
        {
            using var env = new TestEnv();
            var take = ImportTake(env);
            env.Do($"click {Takes}/Takes/lifting/Replay");
            Engine.Step();

            string screen = env.Do("show");
            Assert.Contains("Canvas/Header/Information: Text \"lifting\"", screen);
            Assert.Contains($"Canvas/Header/Clock: Text \"{take.Date.ToFormatedString()}\"", screen);
            // The header clock shows the take's date, so its live-time component is off.
            Assert.False(GameObject.Find("Canvas/Header/Clock").GetComponent<ClockGUI>().enabled);
            Assert.Contains("Canvas/DashboardView/MediaPanel/Screen: RawImage 320x240", screen);

            // Five frames played, then paused: the picture, its skeleton and the avatar stay at the take's frame 5.
            var replayer = MonoBehaviourSingleton<TakeManager>.Instance.Replayer;
            var media = (RectTransform)GameObject.Find("Canvas/DashboardView/MediaPanel/Screen").transform;
            var rightArm = Lines(media.GetComponentInParent<AvatarDisplay2D>())[3];
            env.Do(Controls + "PlayPause");
            Engine.Step(5);
            env.Do(Controls + "PlayPause");
            Engine.Step(2);
            // One frame per engine step at 30 fps: five frames give 5/30 s.
            Assert.Equal(5 / 30f, replayer.Time, 4);
            // The expected point's second coordinate drops by 15 at frame 5 and by 30 at frame 10,
            // the same values ExpectedForearm is given.
            Assert.Equal(OnScreen(115, 132 - 15, media).ToString(), rightArm.points2[2].ToString());
            Assert.Equal(0, Vector3.Distance(ExpectedForearm(15), RightForearm()), 2);

            // Half of the jump bar: frame 10 of 20.
            env.Do(Controls + "JumpBar 0.5");
            Engine.Step();
            Assert.Equal(OnScreen(115, 132 - 30, media).ToString(), rightArm.points2[2].ToString());
            Assert.Equal(0, Vector3.Distance(ExpectedForearm(30), RightForearm()), 2);

            var camera = Camera.main.transform;
            // The camera has moved off (0, 1, -3) and looks at the avatar's hips within one
            // degree.
            Assert.NotEqual(new Vector3(0, 1, -3), camera.position);
            Assert.Equal(0, Vector3.Angle(camera.forward, Focused.Animator.GetBoneTransform(HumanBodyBones.Hips).position - camera.position), 1);

            // The timeline's zoom is the same when the dashboard is shown again.
            HorizontalDraggableRange Zoom() => GuiPanelsManager.GetPanel(GuiPanelType.DASHBOARD_TIMELINE).GetComponent<AbscissaConfiguration>().ZoomSlider;
            var zoom = Zoom();
            zoom.MinimumHandle.Value = 0.2f;
            zoom.MaximumHandle.Value = 0.6f;
            env.Do("click Canvas/MainMenu/Statistics");
            env.Do("click Canvas/MainMenu/Dashboard");
            Engine.Step();
            // Read again after the view switch, so the check uses the panel shown now.
            zoom = Zoom();
            Assert.Equal((0.2f, 0.6f), (zoom.MinimumHandle.Value, zoom.MaximumHandle.Value));

            // Made again while the bottom panel holds the old one: the new one stays.
            MonoBehaviourSingleton<ApplicationView>.Instance.GenerateDashboardTimeline();
            Engine.Step();
            Assert.NotNull(GuiPanelsManager.GetPanel(GuiPanelType.DASHBOARD_TIMELINE));
        }

        [Fact]
        public void SnapshotWritesTheGameAndMediaPanelsIntoTheChosenFolderElseTellsItCannot()
        {
            using var env = new TestEnv();
            ImportTake(env, 5);
            env.Do($"click {Takes}/Takes/lifting/Replay");
            Engine.Step();
            // The folder does not exist yet; file is a plain file, so no folder can be made under
            // it.
            string folder = Path.Combine(env.Folder, "shots"), file = Path.Combine(env.Folder, "file");
            File.WriteAllText(file, "");

            env.Do(Controls + "Snapshot", folder);
            Engine.Step();
            // File names start with the panel's name before a '-', so sorting gives GamePanel then
            // MediaPanel.
            Assert.Equal(new[] { "GamePanel", "MediaPanel" }, Directory.GetFiles(folder, "*.png").Select(f => Path.GetFileName(f).Split('-')[0]).OrderBy(n => n));

            // The media panel's PNG shows the video's nose marker (160, 36) where its screen puts it; the game panel's differs.
            var shots = Directory.GetFiles(folder, "*.png").OrderBy(f => f).Select(File.ReadAllBytes).ToArray();
            var png = new Texture2D(1, 1);
            // LoadImage resizes the 1x1 texture to the PNG's size.
            png.LoadImage(shots[1]);
            var media = (RectTransform)GameObject.Find("Canvas/DashboardView/MediaPanel/Screen").transform;
            Vector3[] panel = new Vector3[4], screen = new Vector3[4];
            ((RectTransform)media.parent).GetWorldCorners(panel);
            media.GetWorldCorners(screen);
            // GetWorldCorners gives bottom-left first and top-left second. screen[1] - panel[0]
            // therefore places the screen's top-left in the panel image, whose pixel origin is
            // bottom-left, and the marker's offset from OnScreen is added to it.
            var at = (Vector2)(screen[1] - panel[0]) + OnScreen(160, 36, media);
            Assert.Equal(new Color32(0, 16, 254, 255), (Color32)png.GetPixel((int)at.x, (int)at.y));
            Assert.NotEqual(shots[0], shots[1]);

            // Cancelled, then a folder that cannot be made: one error each.
            env.Do(Controls + "Snapshot", "");
            env.Do(Controls + "Snapshot", Path.Combine(file, "shots"));
            // The empty answer and the uncreatable folder each add one message.
            Assert.Equal(2, Regex.Matches(env.Do("show"), "Message: Text \"Unable to save screenshots.\"").Count);
        }
    }
}
