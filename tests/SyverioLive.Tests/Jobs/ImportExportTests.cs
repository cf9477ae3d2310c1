/*
 * Import and export tests run through the takes manager. The first imports a generated marker
 * video and checks the progress message midway. It then checks the take's name, the copied video
 * bytes, the mocap clip length and the per-frame landmarks. Last, it checks that a non-movie file
 * fails without stopping a later import. The second test exports an imported take, creates and
 * selects another project, imports the file there and compares everything.
 */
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
using static SyverioLive.Tests.Jobs.TakeSteps;

namespace SyverioLive.Tests.Jobs
{
    public class ImportExportTests
    {
        [Fact]
        public void ImportingAVideoAnalysesItFrameByFrameIntoANewTakeThenGivesTheTrackerBack()
        {
            using var env = new TestEnv();
            env.Start();
            // A person lifting the right wrist by 3 pixels a frame, the left hand seen from frame 10, nobody in frame 19.
            string video = env.MarkerVideo("lifting.mp4", 20, f => f == 19 ? new (int, int, int, int)[0]
                : TestEnv.Standing(3 * f).Append((f < 10 ? 0 : 3, 0, 200, 150)));
            env.Do("click Canvas/MainMenu/Project");
            Engine.Step();
            env.Do($"click {Takes}/Import", video);
            // Halfway through the 20 frames, the progress message shows a two-digit percentage.
            Engine.Step(10);
            Assert.Matches("Message: Text \"Processing [1-9][0-9] %\"", env.Do("show"));
            // Twelve more steps, 22 in all, leave room for the remaining frames and the finish.
            Engine.Step(12);

            Assert.DoesNotContain("MessageBox", env.Do("show"));
            // The webcam tracker is back on the focused avatar after the import.
            Assert.Equal(TrackingSystem.WEBCAM, TrackingManager.GetTrackerType(Focused));
            var take = Storage.GetTakes().Single();
            Assert.Equal("lifting", take.Name);
            // The stored video is a byte-for-byte copy of the imported file.
            Assert.Equal(File.ReadAllBytes(video), File.ReadAllBytes(take.TakeFile(Storage.GetVideo(take.ID).Filename)));
            var mocap = Storage.GetMocap(take.ID);
            // One mocap frame per video frame, including the empty frame 19.
            Assert.Equal(("ImportedVideo", 20), (mocap.Tracking, MocapClip.Load(take.TakeFile(mocap.Filename)).FrameCount));
            // Frame f's landmarks at f: the right wrist (slot 5, y negated) 3f pixels higher each frame, none in frame 19;
            // the left hand's wrist in place of the pose's (slot 4) once the hand is seen.
            var landmarks = Serializer.Deserialize<LandmarksArraySerializable>(take.TakeFile(take.GenerateTakeFileName("Landmarks", "bin")));
            var pose = landmarks.poseLandmarksContainers.Select(frame => frame.ToVector3Landmarks()).ToArray();
            // The right wrist's y, scaled to pixels, is expected at 3f-133, e.g. -133 at f=0 and
            // -79 at f=18; frame 19 has no person, so it is 0. Rounding to three places removes
            // float noise.
            Assert.Equal(Enumerable.Range(0, 20).Select(f => f < 19 ? 3 * f - 133 : 0f), pose.Select(frame => (float)System.Math.Round(frame[5].y * 240, 3)));
            // The left hand has 21 landmarks from frame 10 on; frames with a null array count as
            // 0.
            Assert.Equal(Enumerable.Range(0, 20).Select(f => f < 10 ? 0 : 21), landmarks.leftHandLandmarksContainers.Select(hand => hand.landmarks?.Length ?? 0));
            // The hand marker at (200, 150) lands in slot 4 as (-201/320, -151/240); comparing as
            // F4 strings allows for float error.
            Assert.Equal(new UnityEngine.Vector3(-201 / 320f, -151 / 240f, 0).ToString("F4"), pose[10][4].ToString("F4"));

            // A file that is no movie fails to import; a movie imported after it still becomes a take.
            string notes = Path.Combine(env.Folder, "notes.txt");
            // Text content that no video decoder accepts.
            File.WriteAllText(notes, "no movie");
            env.Do($"click {Takes}/Import", notes);
            Engine.Step(2);
            env.Do($"click {Takes}/Import", video);
            // The same 22 steps as before, for the second 20-frame import.
            Engine.Step(22);
            // Two takes: the failed text file created none.
            Assert.Equal(2, Storage.GetTakes().Count());
        }

        [Fact]
        public void AnExportedTakeIsImportedBackIntoTheCurrentProject()
        {
            using var env = new TestEnv();
            // Five frames keep the import short.
            var take = ImportTake(env, 5);
            string file = Path.Combine(env.Folder, "lifting.syverio"), projects = "Canvas/ProjectView/Projects/ProjectManager(Clone)/";
            env.Do($"click {Takes}/Takes/lifting");
            env.Do($"click {Takes}/Export", file);
            env.Do($"type {projects}NewProjectName Site B");
            env.Do($"click {projects}NewProject");
            env.Do($"click {projects}Projects/Site B");
            // The import lands in the project selected just before, Site B.
            env.Do($"click {Takes}/Import", file);
            Engine.Step();

            Assert.Equal("Site B", Storage.CurrentProject.Name);
            var copy = Storage.GetTakes().Single();
            Assert.Contains($"{Takes}/Takes/lifting: ", env.Do("show"));
            Assert.Equal((take.Name, take.Date), (copy.Name, copy.Date));
            // File names and contents must match exactly, so the copy carries every file of the
            // take.
            Assert.Equal(Files(take), Files(copy));
            Assert.Equivalent(Storage.GetMocap(take.ID), Storage.GetMocap(copy.ID));
            Assert.Equivalent(Storage.GetVideo(take.ID), Storage.GetVideo(copy.ID));
        }

        /// <summary>
        /// Sorted by path, and each file is given as "name:base64", so a mismatch shows which file
        /// differs.
        /// </summary>
        static string[] Files(ITake take) => Directory.GetFiles(take.GetFolderPath()).OrderBy(f => f)
            .Select(f => Path.GetFileName(f) + ":" + System.Convert.ToBase64String(File.ReadAllBytes(f))).ToArray();
    }
}
