/*
 * UI tests of the main menu, the project view, the live view, the webcam controls and the header.
 * Each is driven by env.Do commands and checked through "show" output or objects found by path.
 * Shown requires that exactly one of the four views is active. The menu test also covers the three
 * answers to the changed-replay prompt and that the folded width survives Engine.Reset and
 * MainScene.Load. The webcam test reloads the scene without UNITY_WEBCAM to get an empty dropdown.
 */
using System;
using System.IO;
using System.Linq;
using CYTATOR;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Media;
using CYTATOR.Syverio.Storage;
using CYTATOR.SyverioLive;
using CYTATOR.SyverioLive.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.StandIn;
using Xunit;
using static SyverioLive.Tests.Jobs.TakeSteps;

namespace SyverioLive.Tests.Jobs
{
    public class MenuAndViewsTests
    {
        /// <summary>
        /// Fails unless the given view is the only active one among the four, so two open views or
        /// none both fail.
        /// </summary>
        static void Shown(string view) =>
            Assert.Equal(new[] { view }, new[] { "Project", "Live", "Dashboard", "Statistics" }.Where(v => Active($"Canvas/{v}View")));

        /// <summary>
        /// The menu's width from sizeDelta: 60 when folded and 200 when unfolded, as the asserts
        /// below expect.
        /// </summary>
        static float MenuWidth => ((RectTransform)GameObject.Find("Canvas/MainMenu").transform).sizeDelta.x;

        [Fact]
        public void MainMenuSwitchesViewsFoldsRememberedAndAsksBeforeLeavingAChangedReplay()
        {
            using var env = new TestEnv();
            // StartAndRecord gives a recorded take to replay.
            var take = StartAndRecord(env);
            env.Do("click Canvas/MainMenu/Project");
            Shown("Project");
            env.Do("click Canvas/MainMenu/Live");
            Shown("Live");
            Replay(env, take.Name);
            Shown("Dashboard");
            env.Do("click Canvas/MainMenu/Statistics");
            Shown("Statistics");
            env.Do("click Canvas/MainMenu/Dashboard");
            Shown("Dashboard");

            // Changed take data: Cancel stays on the replay, No drops the change, Yes saves it.
            string data = take.TakeFile("TakeData.bin");
            // Changing the checklist marks the take data as changed, so leaving the dashboard asks
            // first.
            ChooseChecklist(env);
            env.Do("click Canvas/MainMenu/Live");
            // Refuse cancels: the dashboard stays shown and its menu toggle stays on.
            env.Do("click " + Box + "Refuse");
            Shown("Dashboard");
            Assert.Contains("Canvas/MainMenu/Dashboard: Image, Toggle on", env.Do("show"));
            env.Do("click Canvas/MainMenu/Project");
            // Third leaves without saving: the take is closed and TakeData.bin is never written.
            env.Do("click " + Box + "Third");
            Shown("Project");
            Assert.Null(Manager.OpenedTake);
            Assert.False(File.Exists(data));
            Replay(env, take.Name);
            ChooseChecklist(env);
            env.Do("click Canvas/MainMenu/Live");
            // Validate saves the change before switching to the live view.
            env.Do("click " + Box + "Validate");
            Shown("Live");
            Assert.True(File.Exists(data));

            // Folded, still folded after a restart, unfolded.
            env.Do("click Canvas/MainMenu");
            // Fifteen steps let the fold animation reach its end width.
            Engine.Step(15);
            Assert.Equal(60, MenuWidth);
            // Reset and reload, to show the fold state is kept and restored.
            Engine.Reset();
            MainScene.Load();
            Engine.Step(2);
            Assert.Equal(60, MenuWidth);
            env.Do("click Canvas/MainMenu");
            Engine.Step(15);
            Assert.Equal(200, MenuWidth);
        }

        [Fact]
        public void ProjectViewCreatesAndSelectsProjectsListsTheirTakesAndLoadsOneIntoTheDashboard()
        {
            using var env = new TestEnv();
            var take = StartAndRecord(env);
            // P and T prefix the project list and the take list.
            const string P = "Canvas/ProjectView/Projects/ProjectManager(Clone)/", T = "Canvas/ProjectView/Takes/TakesManager(Clone)/Takes/";
            env.Do("click Canvas/MainMenu/Project");
            Engine.Step();
            env.Do($"type {P}NewProjectName Site A");
            env.Do($"click {P}NewProject");
            Engine.Step();
            Assert.Equal("Site A", Storage.CurrentProject.Name);
            string screen = env.Do("show");
            Assert.Contains($"{P}Projects/Default project: Image, Toggle off", screen);
            Assert.Contains($"{P}Projects/Site A: Image, Toggle on", screen);
            // A new project lists no takes.
            Assert.DoesNotContain(T, screen);

            env.Do($"click {P}Projects/Default project");
            Engine.Step();
            // Clicking the current project again keeps its toggle on.
            env.Do($"click {P}Projects/Default project");
            // The take was recorded in the default project, so it appears again once that project
            // is selected.
            Engine.Step();
            Assert.Equal("Default project", Storage.CurrentProject.Name);
            screen = env.Do("show");
            Assert.Contains($"{P}Projects/Default project: Image, Toggle on", screen);
            Assert.Contains($"{T}{take.Name}/Text: Text \"{take.Name}\"", screen);
            env.Do($"click {T}{take.Name}/Replay");
            // Third opens the take without generating landmarks, as the replay prompt does in the
            // avatar test.
            env.Do("click " + Box + "Third");
            Shown("Dashboard");
            Assert.Equal(take.ID, Manager.OpenedTake.StorageTake.ID);
        }

        [Fact]
        public void LiveViewHasItsPanelsADeviceManagerPopupAndASlidingBottomPanel()
        {
            using var env = new TestEnv();
            env.Start();
            const string H = "Canvas/Header/Content/LiveHeader(Clone)/";
            string screen = env.Do("show");
            // The live view's timeline, recorder and assessment panels are instantiated at start.
            Assert.Contains("Canvas/LiveView/BottomPanel/Timeline/Timeline(Clone)", screen);
            Assert.Contains("Canvas/LiveView/BottomPanel/Recorder/Recorder(Clone)/Record", screen);
            Assert.Contains("Canvas/LiveView/Assessment/AssessmentResult(Clone)/Result", screen);

            env.Do($"click {H}DeviceManager");
            Engine.Step();
            Assert.True(Active("Canvas/Popups/DeviceManager(Clone)"));
            env.Do("click Canvas/Popups/DeviceManager(Clone)/Close");
            Assert.False(Active("Canvas/Popups/DeviceManager(Clone)"));
            // Closing through the popup's button also turns the header toggle off.
            Assert.Contains($"{H}DeviceManager: Image, Toggle off", env.Do("show"));

            var bottom = (RectTransform)GameObject.Find("Canvas/LiveView/BottomPanel").transform;
            // The bottom panel starts 300 high and slides to 0, then back, over 15 steps each.
            Assert.Equal(300, bottom.sizeDelta.y);
            env.Do($"click {H}BottomPanel");
            Engine.Step(15);
            Assert.Equal(0, bottom.sizeDelta.y);
            env.Do($"click {H}BottomPanel");
            Engine.Step(15);
            Assert.Equal(300, bottom.sizeDelta.y);
        }

        [Fact]
        public void WebcamStreamToggleFlipsAndWebcamDropdown()
        {
            using var env = new TestEnv();
            // Two fake webcams joined with ':': a 320x240 one with a standing person and a 160x120
            // one showing no one.
            env.Start(env.MarkerVideo("webcam.mp4", 10, f => TestEnv.Standing()) + ":" + env.MarkerVideo("side.mp4", 10, f => new (int, int, int, int)[0], 160, 120));
            const string S = "Canvas/LiveView/CameraStream/", W = "Canvas/LiveView/BottomPanel/Recorder/Recorder(Clone)/Webcam";
            var media = MonoBehaviourSingleton<MediaPlatform>.Instance;
            // Both webcams are listed, with the first one selected and preferred.
            Assert.Contains(W + ": Image, Dropdown 0 \"webcam\" of [\"webcam\", \"side\"]", env.Do("show"));
            Assert.Equal("webcam", UserSession.Instance.PreferredWebcam);

            // Off, then on (the webcam tracker's stream is already there at the start).
            env.Do($"click {S}Stream");
            env.Do($"click {S}Stream");
            Assert.False(Active(S + "LivePanel") || media.StreamingWebcam);
            env.Do($"click {S}Stream");
            Assert.True(Active(S + "LivePanel") && media.StreamingWebcam);
            env.Do($"click {S}LivePanel/FlipHorizontal");
            env.Do($"click {S}LivePanel/FlipVertical");
            // Both flips together invert the live screen's uvRect on both axes.
            Assert.Equal(new Rect(1, 1, -1, -1), GameObject.Find(S + "Screen").GetComponent<RawImage>().uvRect);

            // Choosing the second webcam, then the first again, reopens the stream each time with that file's frames.
            env.Do($"select {W} 1");
            Engine.Step();
            // Selecting the second entry reopens the stream at that file's 160x120 size.
            Assert.Contains(S + "Screen: RawImage 160x120", env.Do("show"));
            env.Do($"select {W} 0");
            Engine.Step();
            Assert.Contains(S + "Screen: RawImage 320x240", env.Do("show"));
            // Choosing the first entry again keeps "webcam" as the preferred webcam.
            Assert.Equal("webcam", UserSession.Instance.PreferredWebcam);

            // With UNITY_WEBCAM cleared before the reload, no webcam is found, so the dropdown is
            // empty and not interactable.
            Environment.SetEnvironmentVariable("UNITY_WEBCAM", null);
            Engine.Reset();
            MainScene.Load();
            Engine.Step();
            Assert.Contains(W + ": Image, Dropdown 0 of [] (not interactable)", env.Do("show"));
        }

        [Fact]
        public void LayoutInformationShowsEachViewsTitleAndTheLoadedTakesNameAndDate()
        {
            using var env = new TestEnv();
            var take = StartAndRecord(env);
            string Title() => GameObject.Find("Canvas/Header/Title").GetComponent<Text>().text;
            // The header clock is used both to show the take's date and to tick live time.
            var clock = GameObject.Find("Canvas/Header/Clock").GetComponent<ClockGUI>();
            Assert.Equal("LIVE", Title());
            Replay(env, take.Name);
            Assert.Equal("DASHBOARD", Title());
            Assert.Contains($"Canvas/Header/Information: Text \"{take.Name}\"", env.Do("show"));
            // While a take is replayed, the clock shows the take's date and is disabled so it does
            // not overwrite it.
            Assert.Equal(take.Date.ToFormatedString(), clock.GetComponent<Text>().text);
            Assert.False(clock.enabled);
            env.Do("click Canvas/MainMenu/Statistics");
            Assert.Equal("STATISTICS", Title());

            env.Do("click Canvas/MainMenu/Project");
            Assert.Equal("PROJECT", Title());
            // The project view clears the information text and turns the clock back on.
            Assert.Contains("Canvas/Header/Information: Text \"\"", env.Do("show"));
            Assert.True(clock.enabled);
            // The Dashboard menu entry is shown off and not interactable in the project view.
            Assert.Contains("Canvas/MainMenu/Dashboard: Image, Toggle off (not interactable)", env.Do("show"));
        }
    }
}
