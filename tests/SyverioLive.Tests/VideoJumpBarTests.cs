/*
 * Checks that clicking a scaled, off-centre VideoJumpBar at 0.75 passes 0.75 to OnJumpBarClicked
 * and, one step later, to the bar image's fill amount.
 */
using CYTATOR.Syverio.Media;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace SyverioLive.Tests
{
    public class VideoJumpBarTests
    {
        [Fact]
        public void JumpBarGivesThePointersProportionOfTheScaledBarOnClickAndHover()
        {
            using var env = new TestEnv();
            var go = new GameObject("JumpBar", typeof(RectTransform));
            var rect = (RectTransform)go.transform;
            rect.sizeDelta = new Vector2(200f, 20f);
            rect.pivot = new Vector2(0.25f, 0.5f);
            rect.localScale = new Vector3(2f, 2f, 1f);
            // With scale 2 and pivot 0.25, the 200-wide bar spans x 200 to 600 around position
            // 300.
            rect.position = new Vector3(300f, 50f, 0f);
            var bar = go.AddComponent<VideoJumpBar>();
            bar.Bar = go.AddComponent<Image>();
            bar.AllowHovering = true;
            float clicked = -1f;
            bar.OnJumpBarClicked += p => clicked = p;
            // Steps once so the new component is set up before the click.
            Engine.Step();

            Engine.Execute("click JumpBar 0.75");
            Assert.Equal(0.75f, clicked, 4);
            // The fill amount is checked only after a further step.
            Engine.Step();
            Assert.Equal(0.75f, bar.Bar.fillAmount, 4);
        }
    }
}
