/*
 * Records a short take from a marker webcam video, then replays it three times and gives each
 * answer to the 2D-avatar prompt. Refuse opens nothing. Third opens the take without writing a
 * landmarks file. Validate shows a processing message, writes one landmarks container per mocap
 * frame and opens the take without leaving a message box.
 */
using System.IO;
using System.Linq;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.IO;
using CYTATOR.Syverio.Record;
using CYTATOR.Syverio.Storage;
using CYTATOR.SyverioLive.Mediapipe;
using UnityEngine.StandIn;
using Xunit;
using static SyverioLive.Tests.Jobs.Helpers2D;
using static SyverioLive.Tests.Jobs.TakeSteps;

namespace SyverioLive.Tests.Jobs
{
    public class GenerateAvatarTests
    {
        [Fact]
        public void ReplayingAWebcamTakeAsksWhetherToGenerateThe2DAvatarFirst()
        {
            using var env = new TestEnv();
            env.Start(env.MarkerVideo("webcam.mp4", 30, f => TestEnv.Standing(2 * f)));
            // The record button starts the recording on its first click and stops it on its
            // second; box is the prefix of the prompt's buttons.
            const string record = "click Canvas/LiveView/BottomPanel/Recorder/Recorder(Clone)/Record", box = "click Canvas/Popups/MessageBox(Clone)/";
            env.Do("click Canvas/LiveView/CameraStream/Stream");
            Engine.Step(2);
            env.Do(record);
            Engine.Step(15);
            env.Do(record);
            env.Do("click Canvas/MainMenu/Project");
            Engine.Step();
            var take = Storage.GetTakes().Single();
            // The landmarks path is computed in advance, so the test can check both its absence
            // and, later, its contents.
            string replay = $"click {Takes}/Takes/{take.Name}/Replay", landmarks = take.TakeFile(take.GenerateTakeFileName("Landmarks", "bin"));
            var takes = MonoBehaviourSingleton<TakeManager>.Instance;

            env.Do(replay);
            Assert.Contains("Message: Text \"Do you want to generate the 2D avatar?", env.Do("show"));
            env.Do(box + "Refuse");
            Engine.Step();
            Assert.Null(takes.OpenedTake);

            env.Do(replay);
            env.Do(box + "Third");
            Engine.Step();
            Assert.Equal(take.ID, takes.OpenedTake.StorageTake.ID);
            // Third opened the take without generating anything.
            Assert.False(File.Exists(landmarks));

            // Going back to the project view makes the Replay button reachable again.
            env.Do("click Canvas/MainMenu/Project");
            Engine.Step();
            env.Do(replay);
            env.Do(box + "Validate");
            Engine.Step();
            Assert.Contains("Message: Text \"Processing", env.Do("show"));
            Engine.Step(20);
            Assert.Equal(take.ID, takes.OpenedTake.StorageTake.ID);
            // One pose container per recorded mocap frame.
            Assert.Equal(Storage.GetMocap(take.ID).Frames, Serializer.Deserialize<LandmarksArraySerializable>(landmarks).poseLandmarksContainers.Length);
            Assert.DoesNotContain("MessageBox", env.Do("show"));
        }
    }
}
