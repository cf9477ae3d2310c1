using System;
using UnityEngine;
using UnityEngine.UI;

namespace CYTATOR.Syverio.Media
{
    public enum MediaPlayerMode
    {
        MEDIA,
        WEBCAM
    }

    /// <summary>
    /// A player of the media platform: its picture is PlayerTexture, shown on its screen.
    /// </summary>
    public abstract class AbstractPlayer
    {
        protected MediaPlayerMode m_Mode;
        protected RawImage m_Screen;
        private readonly bool m_ForceRawImage;

        /// <param name="forceRawImage">Whether SetUpScreen replaces a texture the screen already shows.</param>
        protected AbstractPlayer(RawImage rawImage, bool forceRawImage)
        {
            m_Screen = rawImage;
            m_ForceRawImage = forceRawImage;
        }

        public MediaPlayerMode Mode => m_Mode;

        public Texture PlayerTexture { get; protected set; }

        public bool IsTextureCreated => PlayerTexture != null;

        public event Action<Texture> OnTextureCreated;

        public void SetUpScreen()
        {
            if (m_ForceRawImage || m_Screen.texture == null) m_Screen.texture = PlayerTexture;
        }

        protected void FireOnTextureCreatedEvent() => OnTextureCreated?.Invoke(PlayerTexture);

        public abstract void Play();
        public abstract void Pause();
        public abstract void Stop();
        public abstract void SetPlaybackSpeed(float speed);
        public abstract void SeekTime(float time);
    }

    /// <summary>
    /// Streams a webcam; a live stream has no speed nor time to seek.
    /// </summary>
    public class WebcamPlayer : AbstractPlayer
    {
        public WebCamTexture WebCamTexture { get; }

        public WebcamPlayer(RawImage rawImage, string deviceName) : base(rawImage, true)
        {
            m_Mode = MediaPlayerMode.WEBCAM;
            PlayerTexture = WebCamTexture = new WebCamTexture(deviceName);
            Play();
            if (m_Screen != null) SetUpScreen();
        }

        public override void Play() => WebCamTexture.Play();
        public override void Pause() => WebCamTexture.Pause();
        public override void Stop() => WebCamTexture.Stop();
        public override void SetPlaybackSpeed(float speed) { }
        public override void SeekTime(float time) { }
    }

    /// <summary>
    /// The scene's maker of video players.
    /// </summary>
    public abstract class AbstractVideoPlayerFactory : MonoBehaviour
    {
        public abstract AbstractPlayer CreateVideoPlayer(RawImage screen, AudioSource audioSource, string videoPath);
    }
}
