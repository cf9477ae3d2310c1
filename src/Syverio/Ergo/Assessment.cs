using System;
using UnityEngine;

namespace CYTATOR.Syverio.Ergo
{
    public enum ColoredBone
    {
        Head, Spine, Spine1, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm,
        LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftHeel, RightHeel, LeftFoot, RightFoot
    }

    /// <summary>
    /// Gives each coloured bone a level (0 green to 3 red) from the angle between its segment and that segment in the
    /// neutral standing pose (the rig's pose at start with the arms hanging down), and counts the frames spent at
    /// each level since the last ResetStatistics: the assessment statistics.
    /// </summary>
    public class AvatarAssessment
    {
        /// <summary>A bone is at level i when its angle (degrees) is below THRESHOLDS[i]; else at the last level.</summary>
        private static readonly float[] THRESHOLDS = { 20f, 45f, 90f };
        private static int LevelCount => THRESHOLDS.Length + 1;

        /// <summary>Per coloured bone: the segment from one bone to the next.</summary>
        private static readonly HumanBodyBones[,] SEGMENTS =
        {
            { HumanBodyBones.Neck, HumanBodyBones.Head }, { HumanBodyBones.Spine, HumanBodyBones.Chest },
            { HumanBodyBones.Chest, HumanBodyBones.Neck },
            { HumanBodyBones.LeftUpperArm, HumanBodyBones.LeftLowerArm }, { HumanBodyBones.RightUpperArm, HumanBodyBones.RightLowerArm },
            { HumanBodyBones.LeftLowerArm, HumanBodyBones.LeftHand }, { HumanBodyBones.RightLowerArm, HumanBodyBones.RightHand },
            { HumanBodyBones.LeftUpperLeg, HumanBodyBones.LeftLowerLeg }, { HumanBodyBones.RightUpperLeg, HumanBodyBones.RightLowerLeg },
            { HumanBodyBones.LeftLowerLeg, HumanBodyBones.LeftFoot }, { HumanBodyBones.RightLowerLeg, HumanBodyBones.RightFoot },
            { HumanBodyBones.LeftFoot, HumanBodyBones.LeftToes }, { HumanBodyBones.RightFoot, HumanBodyBones.RightToes },
            { HumanBodyBones.LeftFoot, HumanBodyBones.LeftToes }, { HumanBodyBones.RightFoot, HumanBodyBones.RightToes }
        };

        private static readonly int BONE_COUNT = Enum.GetValues(typeof(ColoredBone)).Length;

        private readonly LiveAssessmentAvatar m_Skeleton;
        private readonly Transform m_Root;
        private readonly Vector3?[] m_Neutral = new Vector3?[BONE_COUNT];
        private readonly int[] m_Levels = new int[BONE_COUNT];
        private readonly int[,] m_Counts = new int[BONE_COUNT, LevelCount];

        public AvatarColorLevels ColorLevels { get; }
        /// <summary>Frames counted since the last ResetStatistics.</summary>
        public int FrameCount { get; private set; }

        public AvatarAssessment(LiveAssessmentAvatar skeleton, Transform root)
        {
            m_Skeleton = skeleton;
            m_Root = root;
            ColorLevels = new AvatarColorLevels(m_Levels);
            for (int i = 0; i < BONE_COUNT; i++)
            {
                bool arm = i >= (int)ColoredBone.LeftUpperArm && i <= (int)ColoredBone.RightLowerArm;
                m_Neutral[i] = arm ? Vector3.down : Segment(i);
            }
        }

        /// <summary>The angle of a bone away from the neutral pose, in degrees (0 when the rig lacks it).</summary>
        private float GetBoneAngle(ColoredBone bone)
        {
            Vector3? segment = Segment((int)bone);
            Vector3? neutral = m_Neutral[(int)bone];
            return segment.HasValue && neutral.HasValue ? Vector3.Angle(neutral.Value, segment.Value) : 0f;
        }

        /// <summary>Updates the levels from the skeleton now and, when count is true, counts this frame.</summary>
        public void Evaluate(bool count)
        {
            for (int i = 0; i < BONE_COUNT; i++)
            {
                float angle = GetBoneAngle((ColoredBone)i);
                int level = 0;
                while (level < THRESHOLDS.Length && angle >= THRESHOLDS[level]) level++;
                m_Levels[i] = level;
                if (count) m_Counts[i, level]++;
            }
            if (count) FrameCount++;
        }

        /// <summary>The statistics: per level, the frames this bone spent at it.</summary>
        public int[] GetLevelFrameCounts(ColoredBone bone)
        {
            var counts = new int[LevelCount];
            for (int level = 0; level < LevelCount; level++)
                counts[level] = m_Counts[(int)bone, level];
            return counts;
        }

        public void ResetStatistics()
        {
            Array.Clear(m_Counts, 0, m_Counts.Length);
            FrameCount = 0;
        }

        /// <summary>The direction of a bone's segment in the avatar's own frame; null when the rig lacks a bone.</summary>
        private Vector3? Segment(int bone)
        {
            Transform from = m_Skeleton.GetBone(SEGMENTS[bone, 0]);
            Transform to = m_Skeleton.GetBone(SEGMENTS[bone, 1]);
            if (from == null || to == null) return null;
            return m_Root.InverseTransformDirection(to.position - from.position);
        }
    }

    /// <summary>The levels of an assessment as colours.</summary>
    public class AvatarColorLevels
    {
        private static readonly Color[] LEVEL_COLORS =
        {
            new Color(0f, 0.8f, 0f), new Color(1f, 0.9f, 0f), new Color(1f, 0.5f, 0f), new Color(0.9f, 0f, 0f)
        };

        private readonly int[] m_Levels;

        public AvatarColorLevels(int[] levels)
        {
            m_Levels = levels;
        }

        public int GetBoneLevel(ColoredBone bone) => m_Levels[(int)bone];

        public Color GetBoneColor(ColoredBone bone) => LEVEL_COLORS[m_Levels[(int)bone]];
    }
}
