/*
 * Drives a media player component behind the shared AbstractPlayer interface, showing its frames
 * on a RawImage. The constructor subscribes to the player's events and opens the file without
 * autoplay. It also silences the audio source and seeks just past the start. Once the player
 * reports FirstFrameReady, the adapter seeks back to frame 0. It then resolves the player into a
 * render texture, exposes that as PlayerTexture, sets up the screen if there is one, and raises
 * the texture-created event. Play, Pause, speed and seek pass straight through to the player.
 */
using UnityEngine;
using UnityEngine.UI;
using CYTATOR.Syverio.Media;
using RenderHeads.Media.AVProVideo;

namespace CYTATOR.SyverioLive.Media
{
    public class AVProVideoPlayerAdapter : AbstractPlayer
    {
        public MediaPlayer Player { get; }
        private readonly AudioSource m_AudioSource;
        private readonly ResolveToRenderTexture m_AVProRenderTexture;

        /// <summary>
        /// forceRawImage is passed as true, so the base class is told to use the given RawImage as
        /// the screen.
        /// </summary>
        public AVProVideoPlayerAdapter(RawImage rawImage, AudioSource audioSource, string videoFile, MediaPlayer player, ResolveToRenderTexture renderTexture) : base(rawImage: rawImage, forceRawImage: true)
        {
            Player = player;
            m_AVProRenderTexture = renderTexture;
            Player.Events.AddListener(OnMediaPlayerEvent);
            m_AudioSource = audioSource;

            m_Mode = MediaPlayerMode.MEDIA;
            m_AudioSource.playOnAwake = false;
            m_AudioSource.Pause();

            LoadVideo(videoFile);
            Player.Control.SeekFast(0.02f);
        }

        ~AVProVideoPlayerAdapter()
		{
            Player.Events.RemoveListener(OnMediaPlayerEvent);
        }

        public void OnMediaPlayerEvent(MediaPlayer mediaPlayer, MediaPlayerEvent.EventType eventType, ErrorCode errorCode)
        {
            if (eventType == MediaPlayerEvent.EventType.FirstFrameReady)
            {
                OnMediaPlayerFrameReady(mediaPlayer);
            }
        }

        private void OnMediaPlayerFrameReady(MediaPlayer mediaPlayer)
        {
            // Reacts only to its own player, so a FirstFrameReady from any other player never
            // resets this adapter's texture.
            if (Player == mediaPlayer)
                SetUpVideoPlayer();
        }

        private void ResetState()
        {
            Player.Control.SeekToFrame(0);
            Player.AutoStart = false;
            Player.AutoOpen = false;
        }

        private void SetUpVideoPlayer()
        {
            Player.Control.SeekToFrame(0);
            UpdateTexture();

            // m_Screen can be null, in which case only the texture is updated and the event still
            // fires.
            if (m_Screen != null) SetUpScreen();

            if (PlayerTexture != null)
            {
                FireOnTextureCreatedEvent();
            }
        }
        /// <summary>
        /// The last argument is autoPlay, set to false, so playback waits for an explicit Play.
        /// </summary>
        public void LoadVideo(string videoFile) => Player.OpenMedia(MediaPathType.AbsolutePathOrURL, videoFile, false);

        public override void Play() => Player.Play();
        public override void Pause() => Player.Pause();
        public override void Stop()
        {
            // Rewinds to frame 0 and clears AutoStart and AutoOpen before stopping the player.
            ResetState();
            Player.Stop();
            // A stopped adapter is done with: the shared player's next video is another adapter's.
            Player.Events.RemoveListener(OnMediaPlayerEvent);
        }
        public override void SetPlaybackSpeed(float speed) => Player.PlaybackRate = speed;

        public override void SeekTime(float time) => Player.Control.Seek(time);

        private void UpdateTexture()
        {
            // Resolve must run before TargetTexture is read, or PlayerTexture could hold a stale
            // frame.
            m_AVProRenderTexture.Resolve();
            PlayerTexture = m_AVProRenderTexture.TargetTexture;
        }
    }
}
