// Stand-in of Unity's AudioSource and AudioClip (UnityEngine): no sound here; a source only keeps its play state.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float volume { get; set; } = 1f;
        public float time { get; set; }
        public bool isPlaying { get; private set; }

        void Awake() { if (playOnAwake && clip != null) Play(); }

        public void Play() { time = 0; isPlaying = true; }
        public void Pause() => isPlaying = false;
        public void UnPause() => isPlaying = true;
        public void Stop() { isPlaying = false; time = 0; }
    }
}
