using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.StandIn;
using static SyverioLive.Tests.Jobs.TakeSteps;

namespace SyverioLive.Tests.Jobs
{
    /// <summary>Shared steps of the tracking, device, tool and media job tests.</summary>
    static class Live
    {
        public const string Devices = "Canvas/Popups/DeviceManager(Clone)/";

        public static Transform Bone(HumanBodyBones bone) => Focused.Animator.GetBoneTransform(bone);

        /// <summary>Sets an environment variable until disposed.</summary>
        public static IDisposable Setting(string name, string value)
        {
            string old = Environment.GetEnvironmentVariable(name);
            Environment.SetEnvironmentVariable(name, value);
            return new Undo(() => Environment.SetEnvironmentVariable(name, old));
        }

        sealed class Undo : IDisposable
        {
            readonly Action m_Action;
            public Undo(Action action) => m_Action = action;
            public void Dispose() => m_Action();
        }

        /// <summary>The repository's folder (holding stubs/bin).</summary>
        public static string Repo
        {
            get
            {
                var dir = new DirectoryInfo(AppContext.BaseDirectory);
                while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "bin"))) dir = dir.Parent;
                return dir.FullName;
            }
        }

        /// <summary>Opens the device manager popup from the live header.</summary>
        public static void OpenDevices(TestEnv env)
        {
            env.Do("click Canvas/Header/Content/LiveHeader(Clone)/DeviceManager");
            Engine.Step(2);
        }

        /// <summary>Records a take of a few frames from the marker webcam (env started with it); returns its name.</summary>
        public static string RecordTake(TestEnv env)
        {
            const string record = "click Canvas/LiveView/BottomPanel/Recorder/Recorder(Clone)/Record";
            env.Do("click Canvas/LiveView/CameraStream/Stream");
            Engine.Step(5);
            // The capture's file is named alike in every program's temp folder: this one has its own.
            using (Setting("TMPDIR", env.Folder))
                env.Do(record);
            Engine.Step(20);
            env.Do(record);
            Engine.Step(5);
            env.Do("click Canvas/MainMenu/Project");
            Engine.Step(2);
            return Regex.Match(env.Do("show"), @"TakesManager\(Clone\)/Takes/([^/]+)/Replay:").Groups[1].Value;
        }
    }
}
