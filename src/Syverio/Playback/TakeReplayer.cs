using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Media;
using UnityEngine;

namespace CYTATOR.Syverio.Playback
{
    /// <summary>
    /// The clock of the opened take (seconds from its start) and the video player following it. A take opens paused
    /// at its start; playing stops at its end.
    /// </summary>
    public class TakeReplayer
    {
        /// <summary>True while a take is open.</summary>
        public bool Replaying { get; private set; }
        public bool Playing { get; private set; }
        public float Time { get; private set; }
        public float Duration { get; private set; }

        private static AbstractPlayer Player
            => MonoBehaviourSingleton<MediaPlatform>.Exists ? MonoBehaviourSingleton<MediaPlatform>.Instance.Player : null;

        public void Play()
        {
            if (!Replaying || Playing)
                return;
            if (Time >= Duration)
                Seek(0);
            Playing = true;
            Player?.Play();
        }

        public void Pause()
        {
            if (!Playing)
                return;
            Playing = false;
            Player?.Pause();
        }

        /// <summary>Goes to a proportion (0 to 1) of the take.</summary>
        public void Seek(float proportion)
        {
            if (!Replaying)
                return;
            Time = Mathf.Clamp01(proportion) * Duration;
            Player?.SeekTime(Time);
        }

        internal void Open(float duration)
        {
            Replaying = true;
            Playing = false;
            Duration = duration;
            Time = 0;
        }

        internal void Close()
        {
            Pause();
            Replaying = false;
            Time = 0;
        }

        internal void Tick(float deltaTime)
        {
            if (!Playing)
                return;
            Time = Mathf.Min(Time + deltaTime, Duration);
            if (Time >= Duration)
                Pause();
        }
    }
}
