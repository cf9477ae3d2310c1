/*
 * Checks recording on a lossless 1280x720 test webcam made with ffmpeg. A first Record click with
 * the stream off only asks for the stream. Once it streams, each take writes a motion file and a
 * video whose size ffprobe reports. RecordVideo drives one take and is called twice, before and
 * after HD quality is turned on, so the take count ends at two.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using CYTATOR;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Media;
using CYTATOR.Syverio.Storage;
using UnityEngine.StandIn;
using Xunit;
using static SyverioLive.Tests.Jobs.TakeSteps;

namespace SyverioLive.Tests.Jobs
{
    public class RecordTests
    {
        /// <summary>Records a take and returns its video's size once the file is there.</summary>
        static string RecordVideo(TestEnv env)
        {
            env.Do("click " + RecordButton);
            string screen = env.Do("show");
            // Each path is put into a regex, so the parentheses of "(Clone)" are escaped to match
            // literally.
            foreach (var locked in new[] { "MainMenu/Project", "MainMenu/Live", "MainMenu/Settings", "LiveView/CameraStream/Stream", "Header/Content/LiveHeader(Clone)/DeviceManager" })
                Assert.Matches($"Canvas/{locked.Replace("(", "\\(").Replace(")", "\\)")}: .*\\(not interactable\\)", screen);
            Engine.Step(10);
            env.Do("click " + RecordButton);
            Assert.DoesNotContain("(not interactable)", env.Do("show").Split('\n').First(l => l.StartsWith("Canvas/MainMenu/Project:")));
            var take = Storage.GetTakes().Last();
            Assert.True(File.Exists(take.TakeFile(Storage.GetMocap(take.ID).Filename)));
            string video = take.TakeFile(Storage.GetVideo(take.ID).Filename);
            // The video may appear after the motion file, so up to 100 frames are stepped while
            // waiting for it.
            for (int i = 0; i < 100 && !File.Exists(video); i++)
                Engine.Step();
            // With csv=p=0, ffprobe prints just "width,height" for the stream, e.g. "320,180";
            // Trim drops the trailing newline.
            var probe = Process.Start(new ProcessStartInfo("ffprobe", $"-v error -show_entries stream=width,height -of csv=p=0 \"{video}\"") { RedirectStandardOutput = true });
            return probe.StandardOutput.ReadToEnd().Trim();
        }

        [Fact]
        public void RecordAsksForTheStreamThenMakesTakesWithMotionAndVideo320WideOr720InHD()
        {
            using var env = new TestEnv();
            string webcam = Path.Combine(env.Folder, "webcam.mp4");
            Process.Start("ffmpeg", $"-v error -f lavfi -i color=s=1280x720:r=30:d=0.4 -c:v libx264rgb -qp 0 \"{webcam}\"").WaitForExit();
            env.Start(webcam);
            var media = MonoBehaviourSingleton<MediaPlatform>.Instance;
            env.Do("click Canvas/LiveView/CameraStream/Stream");
            // Two clicks toggle the stream on and back off, so Record finds it off.
            env.Do("click Canvas/LiveView/CameraStream/Stream");
            Assert.False(media.StreamingWebcam);

            env.Do("click " + RecordButton);
            Assert.False(Manager.Recorder.Recording);
            Assert.Contains("Click on the 'MOVIE CAPTURE' button", env.Do("show"));
            env.Do("click " + Box + "Validate");
            Assert.True(media.StreamingWebcam);
            Engine.Step(2);
            // 320x180 keeps the webcam's 16:9 shape: 1280/4 by 720/4.
            Assert.Equal("320,180", RecordVideo(env));

            UserSession.Instance.HDQualityRecord = true;
            // HD gives 720 wide and 720*720/1280 = 405 high.
            Assert.Equal("720,405", RecordVideo(env));
            Assert.Equal(2, Storage.GetTakes().Count());
        }
    }
}
