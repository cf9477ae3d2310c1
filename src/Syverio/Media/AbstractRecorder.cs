using UnityEngine;

namespace CYTATOR.Syverio.Media
{
    /// <summary>
    /// Records a texture to a video file.
    /// </summary>
    public interface IRecorder
    {
        /// <summary>Bytes of the last video written.</summary>
        long Weight { get; }
        /// <summary>Seconds recorded.</summary>
        long Duration { get; }
        Vector2 Resolution { get; set; }
        bool Recording { get; }
        void Record(Texture source);
        void Stop(string path);
    }

    public abstract class AbstractRecorder : IRecorder
    {
        public abstract long Weight { get; }
        public abstract long Duration { get; }
        public abstract Vector2 Resolution { get; set; }
        public abstract bool Recording { get; }
        public abstract void Record(Texture source);
        public abstract void Stop(string path);
    }
}
