using CYTATOR.SyverioLive.Tools;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static SyverioLive.Tests.Jobs.Live;
using static SyverioLive.Tests.Jobs.TakeSteps;

namespace SyverioLive.Tests.Rules
{
    public class ToolsRulesTests
    {
        /// <summary>Moves a bone by the given local offset and rotation, slowly over frames, then holds it still.</summary>
        static void Move(Transform bone, float up, float pitch = 0, int frames = 10)
        {
            Vector3 step = new Vector3(0, up / frames, 0);
            for (int f = 0; f < frames; f++)
            {
                bone.localPosition += step;
                bone.localRotation *= Quaternion.Euler(pitch / frames, 0, 0);
                Engine.Step();
            }
            Engine.Step(6);
        }

        static StepDetection Detection()
        {
            var detection = Object.FindObjectOfType<StepDetection>();
            detection.ActivateStepDetection();
            Engine.Step(6);
            return detection;
        }

        [Fact]
        public void AFootLiftsAboveTheUpperThresholdAndLandsBelowTheLowerOneByItsLowestPoint()
        {
            using var env = new TestEnv();
            env.Start();
            StepDetection detection = Detection();
            Transform leg = Bone(HumanBodyBones.LeftUpperLeg);

            Move(leg, 0.05f);
            Assert.True(detection.LeftGrounded);
            Move(leg, 0.1f);
            Assert.False(detection.LeftGrounded);
            Move(leg, -0.1f);
            Assert.False(detection.LeftGrounded);
            Move(leg, -0.05f);
            Assert.True(detection.LeftGrounded);
            Assert.True(detection.RightGrounded);

            // Toes up, on its heel.
            Move(Bone(HumanBodyBones.LeftFoot), 0, -30, 20);
            Assert.True(detection.LeftGrounded);
        }

        [Fact]
        public void TheFloorFollowsOnlyStillFlatFeet()
        {
            using var env = new TestEnv();
            env.Start();
            StepDetection detection = Detection();
            Transform hips = Bone(HumanBodyBones.Hips);
            float floor = detection.FloorElevation;

            Move(hips, 0.2f, frames: 40);
            Assert.Equal(floor + 0.2f, detection.FloorElevation, 3);
            Assert.True(detection.LeftGrounded && detection.RightGrounded);

            // Moving fast, the floor stays.
            floor = detection.FloorElevation;
            hips.localPosition += new Vector3(0, 0.1f, 0);
            Engine.Step();
            Assert.Equal(floor, detection.FloorElevation);
            Move(hips, -0.1f, frames: 1);

            // Toes up: no foot is flat, the right one lower, then the left one.
            Move(Bone(HumanBodyBones.LeftFoot), 0, -30, 20);
            Move(Bone(HumanBodyBones.RightFoot), 0, -30, 20);
            floor = detection.FloorElevation;
            Move(hips, 0.2f, frames: 40);
            Assert.Equal(floor, detection.FloorElevation);
            Assert.False(detection.LeftGrounded || detection.RightGrounded);
            Move(Bone(HumanBodyBones.LeftFoot), 0, -15, 10);
            Move(hips, 0.2f, frames: 40);
            Assert.Equal(floor, detection.FloorElevation);
        }

        [Fact]
        public void StepAnalysisStartedWithoutAHumanoidRunsAndCountsNothing()
        {
            using var env = new TestEnv();
            var analysis = new GameObject("StepAnalysis", typeof(StepDetection), typeof(StepAnalysis)).GetComponent<StepAnalysis>();
            Engine.Step();
            analysis.StartStepAnalysis();
            Engine.Step(5);
            Assert.True(analysis.Running);
            Assert.Equal(0, analysis.TotalDistance);
            Assert.DoesNotContain(env.Log, line => line.StartsWith("Exception"));
        }

        [Fact]
        public void AngleDrawerMethodsGiveTheSignedAngleAboutTheNormalOrTheLocalRotation()
        {
            using var env = new TestEnv();
            env.Start();
            Transform forearm = Bone(HumanBodyBones.LeftLowerArm);
            var drawer = forearm.GetComponent<BiomechaDrawer>();
            float AngleOf(AngleComputing method, Quaternion rotation)
            {
                drawer.Method = method;
                forearm.localRotation = rotation;
                Engine.Step();
                return drawer.Angle;
            }

            Assert.Equal(-50f, AngleOf(AngleComputing.VectorProduct, Quaternion.Euler(0, 0, -50)), 3);
            Assert.Equal(-50f, AngleOf(AngleComputing.VectorProjection, Quaternion.Euler(0, 0, -50)), 3);
            Assert.Equal(0f, AngleOf(AngleComputing.VectorProduct, Quaternion.Euler(20, 0, 0)), 3);
            Assert.Equal(-20f, AngleOf(AngleComputing.LocalRotation, Quaternion.Euler(20, 0, 0)), 3);
        }
    }
}
