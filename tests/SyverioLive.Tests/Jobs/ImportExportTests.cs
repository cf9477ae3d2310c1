using System.IO;
using System.Linq;
using CYTATOR.Syverio.Animation;
using CYTATOR.Syverio.IO;
using CYTATOR.Syverio.Storage;
using CYTATOR.Syverio.Tracker;
using CYTATOR.SyverioLive.Mediapipe;
using UnityEngine.StandIn;
using Xunit;
using static SyverioLive.Tests.Jobs.Helpers2D;

namespace SyverioLive.Tests.Jobs
{
    public class ImportExportTests
    {
        [Fact]
        public void ImportingAVideoAnalysesItFrameByFrameIntoANewTakeThenGivesTheTrackerBack()
        {
            using var env = new TestEnv();
            Start(env);
            string video = env.MarkerVideo("lifting.mp4", 20, f => TestEnv.Standing(3 * f));
            env.Do("click Canvas/MainMenu/Project");
            Engine.Step();
            env.Do($"click {Takes}/Import", video);
            Engine.Step(10);
            Assert.Matches("Message: Text \"Processing [1-9][0-9] %\"", env.Do("show"));
            Engine.Step(12);

            Assert.DoesNotContain("MessageBox", env.Do("show"));
            Assert.Equal(TrackingSystem.WEBCAM, TrackingManager.GetTrackerType(Focused));
            var take = Storage.GetTakes().Single();
            Assert.Equal("lifting", take.Name);
            Assert.Equal(File.ReadAllBytes(video), File.ReadAllBytes(take.TakeFile(Storage.GetVideo(take.ID).Filename)));
            var mocap = Storage.GetMocap(take.ID);
            Assert.Equal(("ImportedVideo", 20), (mocap.Tracking, MocapClip.Load(take.TakeFile(mocap.Filename)).FrameCount));
            // Frame f's landmarks at f: the right wrist (slot 5, y negated) 3f pixels higher each frame.
            var landmarks = Serializer.Deserialize<LandmarksArraySerializable>(take.TakeFile(take.GenerateTakeFileName("Landmarks", "bin")));
            Assert.Equal(Enumerable.Range(0, 20).Select(f => (float)(3 * f - 133)),
                landmarks.poseLandmarksContainers.Select(frame => (float)System.Math.Round(frame.ToVector3Landmarks()[5].y * 240, 3)));
        }

        [Fact]
        public void AnExportedTakeIsImportedBackIntoTheCurrentProject()
        {
            using var env = new TestEnv();
            var take = ImportTake(env, 5);
            string file = Path.Combine(env.Folder, "lifting.syverio"), projects = "Canvas/ProjectView/Projects/ProjectManager(Clone)/";
            env.Do($"click {Takes}/Takes/lifting");
            env.Do($"click {Takes}/Export", file);
            env.Do($"type {projects}NewProjectName Site B");
            env.Do($"click {projects}NewProject");
            env.Do($"click {projects}Projects/Site B");
            env.Do($"click {Takes}/Import", file);
            Engine.Step();

            Assert.Equal("Site B", Storage.CurrentProject.Name);
            var copy = Storage.GetTakes().Single();
            Assert.Contains($"{Takes}/Takes/lifting: ", env.Do("show"));
            Assert.Equal((take.Name, take.Date), (copy.Name, copy.Date));
            Assert.Equal(Files(take), Files(copy));
            Assert.Equivalent(Storage.GetMocap(take.ID), Storage.GetMocap(copy.ID));
            Assert.Equivalent(Storage.GetVideo(take.ID), Storage.GetVideo(copy.ID));
        }

        static string[] Files(ITake take) => Directory.GetFiles(take.GetFolderPath()).OrderBy(f => f)
            .Select(f => Path.GetFileName(f) + ":" + System.Convert.ToBase64String(File.ReadAllBytes(f))).ToArray();
    }
}
