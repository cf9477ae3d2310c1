/*
 * Checks the statistics view on a replayed take. Opening it pauses playback, and each header tab
 * shows its own view. Export writes one Excel sheet matching the focused avatar's assessment;
 * without a focused avatar, Export shows a message instead.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Ergo;
using CYTATOR.Syverio.Record;
using CYTATOR.SyverioLive.UI;
using MiniExcelLibs;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static SyverioLive.Tests.Jobs.Helpers2D;
using static SyverioLive.Tests.Jobs.TakeSteps;

namespace SyverioLive.Tests.Jobs
{
    public class StatisticsTests
    {
        [Fact]
        public void StatisticsPauseTheReplaySwitchTheirTabsAndExportTheAssessmentToExcel()
        {
            using var env = new TestEnv();
            ImportTake(env, 5);
            env.Do($"click {Takes}/Takes/lifting/Replay");
            Engine.Step();
            env.Do("click Canvas/DashboardView/CustomReplayControls(Clone)/PlayPause");
            Engine.Step(2);
            env.Do("click Canvas/MainMenu/Statistics");
            Engine.Step();

            Assert.False(MonoBehaviourSingleton<TakeManager>.Instance.Replayer.Playing);
            string screen = env.Do("show");
            Assert.Contains("Canvas/MainMenu/Export: Image, Button", screen);
            Assert.Contains("Canvas/BottomPanel/Content/DashboardTimeline(Clone): Image", screen);
            var views = MonoBehaviourSingleton<ApplicationView>.Instance.StatisticsView.transform;
            foreach (var (tab, view) in new[] { ("ManualHandling", "ManualHandling"), ("Cognitive", "CognitiveChecklist"), ("Environmental", "EnvironmentalChecklist"), ("MSD", "MSD") })
            {
                env.Do("click Canvas/Header/Content/StatisticsHeader(Clone)/" + tab);
                // Single fails unless exactly one child view is active, and it must be the one
                // named for the tab.
                Assert.Equal(view, Enumerable.Range(0, views.childCount).Select(views.GetChild).Single(v => v.gameObject.activeSelf).name);
            }

            string folder = Path.Combine(env.Folder, "statistics");
            env.Do("click Canvas/MainMenu/Export", folder);
            // With the header row used, each row is a dictionary keyed by column title.
            var rows = MiniExcel.Query(Directory.GetFiles(folder, "*.xlsx").Single(), true).Cast<IDictionary<string, object>>().ToList();
            var assessment = Focused.Assessment;
            Assert.True(assessment.FrameCount > 0);
            // One row per ColoredBone, in enum name order.
            Assert.Equal(System.Enum.GetNames(typeof(ColoredBone)), rows.Select(row => (string)row["Bone"]));
            foreach (ColoredBone bone in System.Enum.GetValues(typeof(ColoredBone)))
                Assert.Equal(assessment.GetLevelFrameCounts(bone), Enumerable.Range(0, 4).Select(level => System.Convert.ToInt32(rows[(int)bone][$"Level {level} frames"])));

            // Destroy takes effect at frame end, hence the step before exporting.
            Object.Destroy(Focused.gameObject);
            Engine.Step();
            env.Do("click Canvas/MainMenu/Export");
            Assert.Contains("Message: Text \"There is no focused avatar, no data can be exported.\"", env.Do("show"));
        }
    }
}
