/*
 * Keeps the program's single media player, a webcam stream or a video made by the scene's factory,
 * and mirrors its texture onto every registered screen. Opening a player stops the previous one,
 * hooks ShowTexture to its OnTextureCreated event, paints the current texture at once and raises
 * OnPlayerReady; Stop undoes these steps and blanks the screens. While a TakeManager exists, the
 * start of a take recording is forwarded as OnStartRecord with the webcam texture, but only while
 * the webcam is playing.
 */
using System;
using System.Collections.Generic;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Record;
using UnityEngine;
using UnityEngine.UI;

namespace CYTATOR.Syverio.Media
{
    /// <summary>
    /// The program's one media player (the webcam stream or a video) and the screens that show its picture.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class MediaPlatform : MonoBehaviourSingleton<MediaPlatform>
    {
        [SerializeField]
        private AbstractVideoPlayerFactory m_VideoPlayerFactory;

        private readonly List<RawImage> m_Screens = new List<RawImage>();

        public AbstractPlayer Player { get; private set; }

        public bool StreamingWebcam => Player is WebcamPlayer webcam && webcam.WebCamTexture.isPlaying;

        public bool PlayingVideo => Player != null && Player.Mode == MediaPlayerMode.MEDIA;

        /// <summary>
        /// Raised with the newest screen each time a player is opened.
        /// </summary>
        public event Action<RawImage> OnPlayerReady;

        /// <summary>
        /// Raised when a take recording starts while the webcam streams.
        /// </summary>
        public event Action<WebCamTexture> OnStartRecord;

        /// <summary>
        /// The newest registered screen, or null when none is registered; it is the screen handed
        /// to each new player.
        /// </summary>
        private RawImage Screen => m_Screens.Count > 0 ? m_Screens[m_Screens.Count - 1] : null;

        private void Start()
        {
            if (MonoBehaviourSingleton<TakeManager>.Exists)
            {
                MonoBehaviourSingleton<TakeManager>.Instance.Recorder.OnRecordStarted += StartRecord;
            }
        }

        private void OnDestroy()
        {
            if (MonoBehaviourSingleton<TakeManager>.Exists)
            {
                MonoBehaviourSingleton<TakeManager>.Instance.Recorder.OnRecordStarted -= StartRecord;
            }
            Stop();
        }

        public void SetUpScreen(RawImage screen)
        {
            // A screen added twice stays listed once; with no player yet it gets its texture later
            // from Open.
            if (!m_Screens.Contains(screen)) m_Screens.Add(screen);
            if (Player != null) screen.texture = Player.PlayerTexture;
        }

        public void ResetScreen(RawImage screen)
        {
            // The texture is cleared even for a screen that was never registered.
            m_Screens.Remove(screen);
            screen.texture = null;
        }

        public void OpenWebcamPlayer(string deviceName)
        {
            Stop();
            Open(new WebcamPlayer(Screen, deviceName));
        }

        /// <summary>
        /// The previous player is stopped first, as the scene's factory may reuse its decoder.
        /// </summary>
        public void OpenVideoPlayer(string path)
        {
            Stop();
            Open(m_VideoPlayerFactory.CreateVideoPlayer(Screen, GetComponent<AudioSource>(), path));
        }

        public void Stop()
        {
            if (Player == null) return;
            // Unhooked before stopping so that the old player can no longer repaint the screens.
            Player.OnTextureCreated -= ShowTexture;
            Player.Stop();
            Player = null;
            ShowTexture(null);
        }

        private void Open(AbstractPlayer player)
        {
            Player = player;
            player.OnTextureCreated += ShowTexture;
            // PlayerTexture can still be null here; the OnTextureCreated hook then paints the
            // screens once the texture exists.
            ShowTexture(player.PlayerTexture);
            OnPlayerReady?.Invoke(Screen);
        }

        private void ShowTexture(Texture texture)
        {
            foreach (RawImage screen in m_Screens) screen.texture = texture;
        }

        private void StartRecord()
        {
            if (StreamingWebcam) OnStartRecord?.Invoke(((WebcamPlayer)Player).WebCamTexture);
        }
    }
}
