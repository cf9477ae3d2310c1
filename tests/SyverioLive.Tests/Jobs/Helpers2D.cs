using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CYTATOR.Syverio.Storage;
using CYTATOR.Syverio.Tools;
using CYTATOR.SyverioLive.Mediapipe;
using UnityEngine;
using UnityEngine.StandIn;
using static SyverioLive.Tests.Jobs.TakeSteps;

namespace SyverioLive.Tests.Jobs
{
    static class Helpers2D
    {
        public const string Takes = "Canvas/ProjectView/Takes/TakesManager(Clone)";

        /// <summary>Starts, imports a marker video (the right wrist lifted by 3 pixels a frame) and waits for its take.</summary>
        public static ITake ImportTake(TestEnv env, int frames = 20)
        {
            env.Start();
            string video = env.MarkerVideo("lifting.mp4", frames, f => TestEnv.Standing(3 * f));
            env.Do("click Canvas/MainMenu/Project");
            Engine.Step();
            env.Do($"click {Takes}/Import", video);
            Engine.Step(frames + 2);
            return Storage.GetTakes().Last();
        }

        /// <summary>The body lines of a 2D skeleton: torso, right leg, left leg, right arm, left arm.</summary>
        public static List<VectorLine> Lines(AvatarDisplay2D display)
            => (List<VectorLine>)Field(((IList)Field(Field(display, "m_Avatar"), "m_BodyParts"))[0], "m_Lines");

        public static object Field(object o, string name)
        {
            for (var t = o.GetType(); ; t = t.BaseType)
            {
                var field = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null) return field.GetValue(o);
            }
        }

        public static Vector3 RightForearm()
        {
            var animator = Focused.Animator;
            return (animator.GetBoneTransform(HumanBodyBones.RightHand).position - animator.GetBoneTransform(HumanBodyBones.RightLowerArm).position).normalized;
        }

        /// <summary>The right forearm of TestEnv.Standing(lift) from the elbow (122, 101) to the wrist (115, 132 - lift), in the avatar's space.</summary>
        public static Vector3 ExpectedForearm(int lift) => new Vector3(7 / 320f, (lift - 31) / 240f).normalized;

        /// <summary>Where a 2x2 marker at pixel (x, y) of a 320x240 picture lies on a screen (y up from the top).</summary>
        public static Vector2 OnScreen(int x, int y, RectTransform screen)
            => Vector2.Scale(new Vector2((x + 1) / 320f, -(y + 1) / 240f), screen.rect.size);
    }
}
