using System;
using System.Collections.Generic;
using System.Linq;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Tracker;
using UnityEngine;

namespace CYTATOR.Syverio.Ergo
{
    /// <summary>
    /// A humanoid of the scene: its rig, the bones a take records and its ergonomic assessment. It joins the
    /// ErgoController when it wakes and leaves it when destroyed.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class SyverioAvatar : MonoBehaviour
    {
        public Animator Animator => GetComponent<Animator>();
        public ParametricBones ParametricBones { get; private set; }
        public LiveAssessmentAvatar AssessmentAvatar { get; private set; }
        public AvatarAssessment Assessment { get; private set; }

        private void Awake()
        {
            ParametricBones = new ParametricBones(Animator);
            AssessmentAvatar = new LiveAssessmentAvatar(Animator);
            // Holds the rig's pose at start, for the trackers that calibrate from the T-pose.
            gameObject.GetAddComponent<HumanoidManipulator>();
            Assessment = new AvatarAssessment(AssessmentAvatar, transform);
            MonoBehaviourSingleton<ErgoController>.Instance.AddAvatar(this);
        }

        private void OnDestroy()
        {
            if (MonoBehaviourSingleton<ErgoController>.Exists)
                MonoBehaviourSingleton<ErgoController>.Instance.RemoveAvatar(this);
        }
    }

    /// <summary>The bones of the rig that motion files hold.</summary>
    public class ParametricBones
    {
        private readonly Animator m_Animator;

        public ParametricBones(Animator animator)
        {
            m_Animator = animator;
        }

        /// <summary>Every human bone the rig has, in HumanBodyBones order (the hips first).</summary>
        public Transform[] GetRecordBones()
            => Enumerable.Range(0, (int)HumanBodyBones.LastBone)
                .Select(i => m_Animator.GetBoneTransform((HumanBodyBones)i)).Where(t => t != null).ToArray();
    }

    /// <summary>The skeleton the assessment reads.</summary>
    public class LiveAssessmentAvatar
    {
        private readonly Animator m_Animator;

        public LiveAssessmentAvatar(Animator animator)
        {
            m_Animator = animator;
        }

        public Transform GetBone(HumanBodyBones bone) => m_Animator.GetBoneTransform(bone);
    }

    /// <summary>Keeps the scene's avatars and the one the program works on.</summary>
    public class ErgoController : MonoBehaviourSingleton<ErgoController>
    {
        private readonly List<SyverioAvatar> m_Avatars = new List<SyverioAvatar>();

        public SyverioAvatar FocusedAvatar { get; private set; }

        public event Action<SyverioAvatar> OnAvatarFocused;
        public event Action OnAvatarsEmpty;

        /// <summary>The first avatar added is focused.</summary>
        public void AddAvatar(SyverioAvatar avatar)
        {
            m_Avatars.Add(avatar);
            if (FocusedAvatar == null)
                Focus(avatar);
        }

        public void RemoveAvatar(SyverioAvatar avatar)
        {
            m_Avatars.Remove(avatar);
            if (FocusedAvatar != avatar)
                return;
            FocusedAvatar = null;
            if (m_Avatars.Count > 0)
                Focus(m_Avatars[0]);
            else
                OnAvatarsEmpty?.Invoke();
        }

        private void Focus(SyverioAvatar avatar)
        {
            FocusedAvatar = avatar;
            OnAvatarFocused?.Invoke(avatar);
        }
    }
}
