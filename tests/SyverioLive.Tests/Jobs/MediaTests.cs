/*
 * Records a webcam take, replays it and checks the dashboard media screen. The screen should show
 * the player's texture with a 320/240 aspect ratio. The two flips should negate the uvRect axes,
 * crop should switch to FitInParent, and rotate should swap the panel size and turn the screen by
 * -90 degrees. The jump bar should seek, play should advance at the set speed, and leaving should
 * stop the player while a new replay wraps the same player in a new adapter.
 */
using CYTATOR;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Media;
using CYTATOR.SyverioLive.Media;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static SyverioLive.Tests.Jobs.Live;
using static SyverioLive.Tests.Jobs.TakeSteps;

namespace SyverioLive.Tests.Jobs
{
    public class MediaTests
    {
        [Fact]
        public void DashboardScreenShowsTheTakesVideoFlipsCropsRotatesAndItsPlayerSeeksPlaysAndStops()
        {
            using var env = new TestEnv();
            env.Start(env.MarkerVideo("webcam.mp4", 30, f => TestEnv.Standing(f)));
            string take = RecordTake(env);
            Replay(env, take);
            const string media = "Canvas/DashboardView/MediaPanel/";
            var screen = GameObject.Find(media + "Screen").GetComponent<RawImage>();
            var adapter = (AVProVideoPlayerAdapter)MonoBehaviourSingleton<MediaPlatform>.Instance.Player;
            Assert.Same(adapter.PlayerTexture, screen.texture);
            Assert.Equal(320, screen.texture.width);
            var fitter = screen.GetComponent<AspectRatioFitter>();
            Assert.Equal(AspectRatioFitter.AspectMode.EnvelopeParent, fitter.aspectMode);
            Assert.Equal(320f / 240f, fitter.aspectRatio, 3);

            env.Do("click " + media + "FlipHorizontal");
            // A horizontal flip starts the uvRect at x=1 with width -1; the vertical flip then
            // does the same for y.
            Assert.Equal(new Rect(1, 0, -1, 1), screen.uvRect);
            env.Do("click " + media + "FlipVertical");
            Assert.Equal(new Rect(1, 1, -1, -1), screen.uvRect);
            env.Do("click " + media + "Crop");
            Assert.Equal(AspectRatioFitter.AspectMode.FitInParent, fitter.aspectMode);
            Assert.True(UserSession.Instance.MediaScreenCropped);
            var panel = (RectTransform)screen.transform.parent;
            Vector2 size = panel.rect.size;
            env.Do("click " + media + "Rotate");
            Assert.Equal(new Vector2(size.y, size.x), panel.rect.size);
            Assert.Equal(Quaternion.Euler(0, 0, -90), screen.transform.localRotation);

            int frames = adapter.Player.Info.GetDurationFrames();
            env.Do("click Canvas/DashboardView/CustomReplayControls(Clone)/JumpBar 0.5");
            // Half of the bar lands on frames/2, using integer division.
            Assert.Equal(frames / 2, adapter.Player.Control.GetCurrentTimeFrames());
            adapter.SetPlaybackSpeed(2f);
            env.Do("click Canvas/DashboardView/CustomReplayControls(Clone)/PlayPause");
            Engine.Step(3);
            // At speed 2, three steps advance 6 frames, i.e. 2 frames per step.
            Assert.Equal(frames / 2 + 6, adapter.Player.Control.GetCurrentTimeFrames());

            // Leaving the replay stops the player at its start; a new replay wraps the same player.
            env.Do("click Canvas/MainMenu/Live");
            Engine.Step(3);
            Assert.Equal(0, adapter.Player.Control.GetCurrentTimeFrames());
            int stale = 0;
            // Counts textures that the old adapter still reports once the next replay loads a
            // video.
            adapter.OnTextureCreated += texture => stale++;
            Replay(env, take);
            var next = (AVProVideoPlayerAdapter)MonoBehaviourSingleton<MediaPlatform>.Instance.Player;
            Assert.NotSame(adapter, next);
            // The player is shared while the adapter is new.
            Assert.Same(adapter.Player, next.Player);
            Assert.Equal(0, stale); // the stopped adapter is done with the player's new video
        }
    }
}
