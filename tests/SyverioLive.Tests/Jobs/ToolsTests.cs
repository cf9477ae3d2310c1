/*
 * Checks four live-view tools on the focused avatar, moving its bones directly and stepping the
 * engine so each tool sees the change. Walk scripts the steps the step analysis counts. The other
 * tests check the elbow angle and its graduated circle, outline children and their registration,
 * and the snap assessment panel opening and closing.
 */
using System.Diagnostics;
using System.Linq;
using CYTATOR.SyverioLive.Tools;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static SyverioLive.Tests.Jobs.Live;
using static SyverioLive.Tests.Jobs.TakeSteps;

namespace SyverioLive.Tests.Jobs
{
    public class ToolsTests
    {
        /// <summary>The focused avatar walks: each step swings a leg up and down while the hips go 0.25 forward, then stands still.</summary>
        internal static void Walk(int steps)
        {
            Transform hips = Bone(HumanBodyBones.Hips);
            for (int s = 0; s < steps; s++)
            {
                // Legs alternate: left on even steps, right on odd.
                Transform leg = Bone(s % 2 == 0 ? HumanBodyBones.LeftUpperLeg : HumanBodyBones.RightUpperLeg);
                for (int f = 1; f <= 20; f++)
                {
                    // The leg pitches to -40 * sin(pi*f/10): -40 degrees at frame 5, about -12 at
                    // frame 9, then 0 from frame 10 to 20.
                    leg.localRotation = Quaternion.Euler(f < 10 ? -40 * Mathf.Sin(Mathf.PI * f / 10) : 0, 0, 0);
                    // The hips move 0.025 on frames 1 to 10, so 0.25 per step, then stay put.
                    if (f <= 10) hips.localPosition += new Vector3(0, 0, 0.025f);
                    Engine.Step();
                }
            }
        }

        [Fact]
        public void StepAnalysisCountsLandingsAndTheHipsDistanceAndProjectsIt()
        {
            using var env = new TestEnv();
            env.Start();
            const string panel = "Canvas/LiveView/StepAnalysisPanel/";
            var analysis = Object.FindObjectOfType<StepAnalysis>();
            env.Do("click Canvas/LiveView/StepAnalysis");
            Engine.Step();
            // Started before the Start click and stopped after the pause click, the stopwatch
            // covers at least the time the analysis ran.
            var clock = Stopwatch.StartNew();
            env.Do("click " + panel + "Start");
            Walk(2);
            string screen = env.Do("show");
            // Two steps of 0.25 give 0.5 meters and a 25 cm step width.
            Assert.Contains(panel + "Steps: Text \"2 steps\"", screen);
            Assert.Contains(panel + "Distance: Text \"0.5 meters\"", screen);
            Assert.Contains(panel + "StepWidth: Text \"25 cm\"", screen);
            // The lookahead rejects "0.0 km", so the projection must be nonzero.
            Assert.Matches(@"DistanceProjection: Text ""(?!0\.0 )\d+\.\d km""", screen);
            Assert.Contains(panel + "Start/Text: Text \"Pause\"", screen);

            // Paused: nothing more is counted and the projection is over the time run.
            env.Do("click " + panel + "Start");
            clock.Stop();
            Walk(1);
            Assert.Equal(2, analysis.StepNumber);
            float projection = analysis.DistanceProjection;
            // Metres per millisecond equal kilometres per second, and 1800 s is the 30-minute
            // projection, so this is a lower bound in km; the stopwatch overcounts, hence >=.
            Assert.True(projection >= 1800 * analysis.TotalDistance / clock.Elapsed.TotalMilliseconds);
            env.Do("click " + panel + "Plus");
            // Plus goes from 30 minutes to one hour, doubling the projection.
            Assert.Equal(2 * projection, analysis.DistanceProjection, 3);
            screen = env.Do("show");
            Assert.Contains(panel + "TimeProjection: Text \"01h:00m\"", screen);
            Assert.Contains(panel + $"DistanceProjection: Text \"{2 * projection:0.0} km\"", screen);
            env.Do("click " + panel + "Minus");
            env.Do("click " + panel + "Minus");
            // Two Minus clicks from one hour still end at 30 minutes.
            Assert.Contains(panel + "TimeProjection: Text \"00h:30m\"", env.Do("show"));

            env.Do("click " + panel + "Reset");
            Assert.Contains(panel + "Steps: Text \"0 step\"", env.Do("show"));
            Assert.Equal(0, analysis.TotalDistance);

            // Reset while running: the time runs on from zero.
            env.Do("click " + panel + "Start");
            analysis.ResetStepAnalysis();
            Walk(1);
            Assert.True(analysis.DistanceProjection > 0);
        }

        [Fact]
        public void AngleDrawerShowsTheElbowAngleOnItsArcAndTheGraduatedCircle()
        {
            using var env = new TestEnv();
            env.Start();
            Transform forearm = Bone(HumanBodyBones.LeftLowerArm);
            // Turning the left forearm 30 degrees about z makes the elbow angle read 30.
            forearm.localRotation = Quaternion.Euler(0, 0, 30);
            Engine.Step();
            Assert.Contains("3DCanvas/AngleText(Clone): Text \"30.00\"", env.Do("show"));
            Assert.Equal(0.5f, Vector3.Distance(forearm.position, GameObject.Find("3DCanvas").transform.position), 3);

            var drawer = forearm.GetComponent<BiomechaDrawer>();
            drawer.DrawFullCircle = true;
            // Steps once so the circle is redrawn before its labels are read.
            string[] Graduations() { Engine.Step(); return env.Do("show").Split('\n').Where(l => l.StartsWith("CircleGraduations/")).ToArray(); }
            var graduations = Graduations();
            // Twelve labels by default, one every 30 degrees, with -150 among them.
            Assert.Equal(12, graduations.Length);
            Assert.Contains("CircleGraduations/AngleText(Clone): Text \"-150.00\"", graduations);

            // The smallest step labels all 72; on a circle of radius 1, a label every quarter turn.
            drawer.Grad = 5;
            graduations = Graduations();
            Assert.Equal(72, graduations.Length);
            Assert.Contains("CircleGraduations/AngleText(Clone): Text \"-5.00\"", graduations);
            drawer.Grad = 90;
            drawer.Radius = 1;
            // Grad 90 gives 360 / 90 = 4 labels.
            Assert.Equal(4, Graduations().Length);
            Transform labels = GameObject.Find("CircleGraduations").transform;
            // Neighbouring labels are about 90 degrees apart as seen from the joint.
            Assert.InRange(Vector3.Angle(labels.GetChild(0).position - forearm.position, labels.GetChild(1).position - forearm.position), 89, 91);
        }

        [Fact]
        public void OutlineControllerRegistersItsRenderersAndTheHumanoidsOutlineComesAsAChild()
        {
            using var env = new TestEnv();
            env.Start();
            var floor = GameObject.Find("Floor").GetComponent<MeshRenderer>();
            // At start only the floor is highlighted: white, with overlay sorting.
            Assert.Equal(new[] { ((Renderer)floor, Color.white, HighlightsFX.SortingType.Overlay) }, Object.FindObjectOfType<HighlightsFX>().Highlighted);

            var outline = Focused.GetComponent<Outline>();
            GameObject body = Focused.transform.Find("Body").gameObject;
            Assert.True(outline.AddOutline(body));
            // Adding the same object again returns false.
            Assert.False(outline.AddOutline(body));
            Transform child = body.transform.Find("Body [outline]");
            // The outline child reuses the body's mesh.
            Assert.Same(body.GetComponent<MeshFilter>().sharedMesh, child.GetComponent<MeshFilter>().sharedMesh);
            outline.SetColor(Color.red);
            Assert.Equal(Color.red, child.GetComponent<MeshRenderer>().sharedMaterial.GetColor("g_vOutlineColor"));
            Assert.True(outline.RemoveOutline(body));
            // The removed child is gone only after the frame ends.
            Engine.Step();
            Assert.Null(body.transform.Find("Body [outline]"));

            // Removing all outlines takes the child too.
            Assert.True(outline.AddOutline(body));
            outline.RemoveAllOutlines();
            Engine.Step();
            Assert.Null(body.transform.Find("Body [outline]"));
        }

        [Fact]
        public void SnapAssessmentButtonOpensAndClosesTheRightPanel()
        {
            using var env = new TestEnv();
            env.Start();
            var button = GameObject.Find("Canvas/LiveView/SnapAssessment").transform;
            env.Do("click Canvas/LiveView/SnapAssessment");
            // Fifteen frames let the open animation finish.
            Engine.Step(15);
            Assert.Contains("Canvas/RightPanel/SnapAssessment(Clone)/Result:", env.Do("show"));
            // Open, the right panel is 400 wide and the button is turned 180 degrees.
            Assert.Equal(new Vector2(400, 0), ((RectTransform)GameObject.Find("Canvas/RightPanel").transform).sizeDelta);
            Assert.Equal(Quaternion.Euler(0, 0, 180), button.localRotation);

            env.Do("click Canvas/LiveView/SnapAssessment");
            Engine.Step(15);
            Assert.Null(GameObject.Find("Canvas/RightPanel"));
            Assert.DoesNotContain("SnapAssessment(Clone)", env.Do("show"));
            Assert.Equal(Quaternion.identity, button.localRotation);

            // Closed while still opening, it goes back too.
            env.Do("click Canvas/LiveView/SnapAssessment");
            // Two frames leave the panel still opening when it is closed.
            Engine.Step(2);
            env.Do("click Canvas/LiveView/SnapAssessment");
            Engine.Step(15);
            Assert.Null(GameObject.Find("Canvas/RightPanel"));
        }
    }
}
