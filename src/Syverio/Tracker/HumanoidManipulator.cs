/*
 * Snapshots the local rotations of the animator's record bones when the component wakes and writes
 * them back on request, along with the first bone's local position.
 */
using CYTATOR.Syverio.Ergo;
using UnityEngine;

namespace CYTATOR.Syverio.Tracker
{
    public enum CalibrationPosture
    {
        T_POSE
    }

    /// <summary>Holds the humanoid's pose when it wakes (the rig's T-pose) and puts the bones back to it.</summary>
    [RequireComponent(typeof(Animator))]
    public class HumanoidManipulator : MonoBehaviour
    {
        private Transform[] m_Bones;
        private Quaternion[] m_Rotations;
        private Vector3 m_HipsPosition;

        private void Awake()
        {
            m_Bones = new ParametricBones(GetComponent<Animator>()).GetRecordBones();
            m_Rotations = System.Array.ConvertAll(m_Bones, b => b.localRotation);
            // Only the first bone's position is kept; with no bones it stays zero and is never
            // restored.
            m_HipsPosition = m_Bones.Length > 0 ? m_Bones[0].localPosition : Vector3.zero;
        }

        public void ApplyPoseImmediately(CalibrationPosture posture)
        {
            // Needs Awake to have run first, since both arrays are filled there in matching order.
            for (int i = 0; i < m_Bones.Length; i++)
                m_Bones[i].localRotation = m_Rotations[i];
            if (m_Bones.Length > 0)
                m_Bones[0].localPosition = m_HipsPosition;
        }
    }
}
