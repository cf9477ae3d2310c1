/*
 * Plays a loaded motion clip on the avatar's record bones, matched by name, and poses them each
 * frame. While the take manager's replayer is replaying, the clip follows the replay time.
 * Otherwise time advances by frame time and wraps at the clip's end.
 */
using System.Linq;
using CYTATOR.Syverio.Animation;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Ergo;
using CYTATOR.Syverio.Record;
using UnityEngine;

namespace CYTATOR.Syverio.Tracker
{
    /// <summary>
    /// Plays a motion file on the avatar: at the replay's time while a take is replayed, else on its own, looping.
    /// </summary>
    public class SyverioMocapTracker : AbstractTracker
    {
        private MocapClip m_Clip;
        private Transform[] m_Bones;
        private float m_Time;

        public override TrackingSystem TrackerType => TrackingSystem.SYVERIO;
        public float Duration => m_Clip != null ? m_Clip.Duration : 0;

        public override void Load() { }

        public override void Unload()
        {
            m_Clip = null;
        }

        public override void Reconnect()
        {
            m_Time = 0;
        }

        public void Play(string path)
        {
            m_Clip = MocapClip.Load(path);
            Transform[] bones = GetComponent<SyverioAvatar>().ParametricBones.GetRecordBones();
            // Bones are matched by name in the clip's order; a name with no matching bone leaves
            // null in that slot.
            m_Bones = m_Clip.BoneNames.Select(name => bones.FirstOrDefault(b => b.name == name)).ToArray();
            m_Time = 0;
            m_Clip.Apply(m_Bones, 0);
        }

        private void Update()
        {
            if (m_Clip == null)
                return;
            var replayer = MonoBehaviourSingleton<TakeManager>.Exists ? MonoBehaviourSingleton<TakeManager>.Instance.Replayer : null;
            // When not replaying, time wraps to zero instead of carrying the overshoot: a 2 s clip
            // at 1.99 s plus 0.05 s restarts at 0, not 0.04.
            if (replayer != null && replayer.Replaying)
                m_Time = replayer.Time;
            else if ((m_Time += Time.deltaTime) >= m_Clip.Duration)
                m_Time = 0;
            m_Clip.Apply(m_Bones, m_Clip.FrameAt(m_Time));
        }
    }
}
