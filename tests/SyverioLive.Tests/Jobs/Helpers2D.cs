using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Ergo;
using CYTATOR.Syverio.Storage;
using CYTATOR.Syverio.Tools;
using CYTATOR.SyverioLive.Mediapipe;
using UnityEngine;
using UnityEngine.StandIn;

namespace SyverioLive.Tests.Jobs
{
    /// <summary>What the jobs of the 2D skeleton and the takes read from the program.</summary>
    static class Helpers2D
    {
        public const string Takes = "Canvas/ProjectView/Takes/TakesManager(Clone)";

        public static AbstractTakeStorage Storage => MonoBehaviourSingleton<AbstractTakeStorage>.Instance;

        /// <summary>
        /// The program's start. MediapipeResourceManager writes the model files once per run into the persistent data
        /// path of that time, which never changes in a run of the program but does from test to test: they are put
        /// back there first.
        /// </summary>
        public static void Start(TestEnv env, string webcam = null)
        {
            foreach (string asset in (string[])typeof(MediapipeResourceManager).GetField("m_DependentAssets", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))
                MediapipeResourceManager.Instance.PrepareAsset(asset);
            env.Start(webcam);
        }

        /// <summary>
        /// Starts the program, imports a marker video (a person lifting the right wrist by 3 pixels a frame) on the
        /// Project view and waits for its take.
        /// </summary>
        public static ITake ImportTake(TestEnv env, int frames = 20)
        {
            Start(env);
            string video = env.MarkerVideo("lifting.mp4", frames, f => TestEnv.Standing(3 * f));
            env.Do("click Canvas/MainMenu/Project");
            Engine.Step();
            env.Do($"click {Takes}/Import", video);
            Engine.Step(frames + 2);
            return Storage.GetTakes().Last();
        }

        public static SyverioAvatar Focused => MonoBehaviourSingleton<ErgoController>.Instance.FocusedAvatar;

        /// <summary>The lines of a 2D skeleton (part 0 the body: torso, right leg, left leg, right arm, left arm; part 1 the neck).</summary>
        public static List<VectorLine> Lines(AvatarDisplay2D display, int part = 0)
            => (List<VectorLine>)Field(((IList)Field(Field(display, "m_Avatar"), "m_BodyParts"))[part], "m_Lines");

        public static object Field(object o, string name)
        {
            for (var t = o.GetType(); ; t = t.BaseType)
            {
                var field = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null) return field.GetValue(o);
            }
        }

        /// <summary>The direction of the focused avatar's right forearm, from its elbow to its wrist.</summary>
        public static Vector3 RightForearm()
        {
            var animator = Focused.Animator;
            return (animator.GetBoneTransform(HumanBodyBones.RightHand).position - animator.GetBoneTransform(HumanBodyBones.RightLowerArm).position).normalized;
        }

        /// <summary>A person's right forearm from the elbow (122, 101) of TestEnv.Standing to its wrist raised by lift, as the avatar should turn it.</summary>
        public static Vector3 ExpectedForearm(int lift) => new Vector3(7 / 320f, (lift - 31) / 240f).normalized;

        /// <summary>Where a marker drawn at pixel (x, y) of a 320x240 picture lies on a screen rect (its 2x2 centre, y up from the top).</summary>
        public static Vector2 OnScreen(int x, int y, RectTransform screen)
            => Vector2.Scale(new Vector2((x + 1) / 320f, -(y + 1) / 240f), screen.rect.size);
    }
}
