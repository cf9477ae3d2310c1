using System.IO;
using System.Linq;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Ergo;
using CYTATOR.Syverio.Record;
using CYTATOR.Syverio.Storage;
using UnityEngine;
using UnityEngine.StandIn;

namespace SyverioLive.Tests.Jobs
{
    /// <summary>Steps several jobs' tests share: a recorded take, its replay, a change of its data.</summary>
    static class TakeSteps
    {
        public const string RecordButton = "Canvas/LiveView/BottomPanel/Recorder/Recorder(Clone)/Record", Box = "Canvas/Popups/MessageBox(Clone)/";

        public static TakeManager Manager => MonoBehaviourSingleton<TakeManager>.Instance;
        public static AbstractTakeStorage Storage => MonoBehaviourSingleton<AbstractTakeStorage>.Instance;
        public static SyverioAvatar Focused => MonoBehaviourSingleton<ErgoController>.Instance.FocusedAvatar;

        public static bool Active(string path) => GameObject.Find(path) != null;

        /// <summary>The program's start on a marker webcam (streaming for the webcam tracker), then a short take recorded.</summary>
        public static ITake StartAndRecord(TestEnv env)
        {
            env.Start(env.MarkerVideo("webcam.mp4", 10, f => TestEnv.Standing()));
            env.Do("click " + RecordButton);
            Engine.Step(10);
            env.Do("click " + RecordButton);
            return Storage.GetTakes().Last();
        }

        /// <summary>Replays a take from the project view, without generating its 2D avatar ("No").</summary>
        public static void Replay(TestEnv env, string take)
        {
            env.Do("click Canvas/MainMenu/Project");
            Engine.Step(2);
            env.Do($"click Canvas/ProjectView/Takes/TakesManager(Clone)/Takes/{take}/Replay");
            Engine.Step(2);
            env.Do("click " + Box + "Third");
            Engine.Step(5);
        }

        /// <summary>Settings, preferences, then a cognitive checklist chosen: the opened take's data changes.</summary>
        public static string ChooseChecklist(TestEnv env, string text = "<checklist/>")
        {
            string xml = Path.Combine(env.Folder, "cognitive.xml");
            File.WriteAllText(xml, text);
            env.Do("click Canvas/MainMenu/Settings");
            Engine.Step();
            env.Do("click Canvas/Popups/Settings(Clone)/Preferences");
            Engine.Step();
            env.Do("click Canvas/Popups/Preferences(Clone)/CognitiveChecklist", xml);
            return xml;
        }
    }
}
