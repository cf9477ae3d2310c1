// Stand-in of Unity's humanoid rig (UnityEngine): HumanBodyBones, HumanTrait, HumanDescription, Avatar, AvatarBuilder and Animator's bones.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's humanoid rig: AvatarBuilder records, for each human bone, the name of a
    /// transform found under the object, and Animator.GetBoneTransform searches for that name again
    /// on each call.
    /// </summary>
    public enum HumanBodyBones
    {
        Hips, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest, Neck, Head,
        LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm, LeftHand, RightHand,
        LeftToes, RightToes, LeftEye, RightEye, Jaw,
        LeftThumbProximal, LeftThumbIntermediate, LeftThumbDistal, LeftIndexProximal, LeftIndexIntermediate, LeftIndexDistal,
        LeftMiddleProximal, LeftMiddleIntermediate, LeftMiddleDistal, LeftRingProximal, LeftRingIntermediate, LeftRingDistal,
        LeftLittleProximal, LeftLittleIntermediate, LeftLittleDistal,
        RightThumbProximal, RightThumbIntermediate, RightThumbDistal, RightIndexProximal, RightIndexIntermediate, RightIndexDistal,
        RightMiddleProximal, RightMiddleIntermediate, RightMiddleDistal, RightRingProximal, RightRingIntermediate, RightRingDistal,
        RightLittleProximal, RightLittleIntermediate, RightLittleDistal,
        UpperChest, LastBone
    }

    public static class HumanTrait
    {
        /// <summary>Human bone names, in HumanBodyBones order: "Hips", "LeftUpperArm", ..., fingers spaced ("Left Thumb Proximal").</summary>
        public static string[] BoneName { get; } = Array.ConvertAll(
            (HumanBodyBones[])Enum.GetValues(typeof(HumanBodyBones)),
            b => b >= HumanBodyBones.LeftThumbProximal && b <= HumanBodyBones.RightLittleDistal
                ? Regex.Replace(b.ToString(), "(?<=.)([A-Z])", " $1") : b.ToString())[..(int)HumanBodyBones.LastBone];

        public static int BoneCount => BoneName.Length;
    }

    [Serializable]
    public struct HumanBone
    {
        public string boneName;
        public string humanName;
    }

    [Serializable]
    public struct SkeletonBone
    {
        public string name;
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 scale;
    }

    [Serializable]
    public struct HumanDescription
    {
        public HumanBone[] human;
        public SkeletonBone[] skeleton;
    }

    /// <summary>A rig description: which transform (by name, under the animated object) plays each human bone.</summary>
    public class Avatar : Object
    {
        internal readonly Dictionary<HumanBodyBones, string> m_Bones = new Dictionary<HumanBodyBones, string>();

        internal Avatar() { }

        public HumanDescription humanDescription { get; internal set; }
        /// <summary>
        /// Unity's AvatarBuilder needs the required bones (hips, legs, spine, head, arms) to make a
        /// human avatar, but this stub accepts any subset, so a single mapped bone already makes
        /// the avatar human.
        /// </summary>
        public bool isHuman => m_Bones.Count > 0;
        /// <summary>
        /// This is always true here, whereas Unity reports false for an avatar whose build failed.
        /// </summary>
        public bool isValid => true;
    }

    public static class AvatarBuilder
    {
        /// <summary>An avatar mapping each human bone name (HumanTrait.BoneName) to the bone name found under root.</summary>
        public static Avatar BuildHumanAvatar(GameObject go, HumanDescription humanDescription)
        {
            var avatar = new Avatar { humanDescription = humanDescription, name = go.name };
            foreach (HumanBone bone in humanDescription.human ?? new HumanBone[0])
            {
                int index = Array.IndexOf(HumanTrait.BoneName, bone.humanName);
                if (index < 0)
                    Debug.LogError("Unknown human bone name " + bone.humanName);
                else if (Animator.Find(go.transform, bone.boneName) == null)
                    Debug.LogError("Transform '" + bone.boneName + "' for human bone '" + bone.humanName + "' not found");
                else
                    avatar.m_Bones[(HumanBodyBones)index] = bone.boneName;
            }
            return avatar;
        }
    }

    public class Animator : Behaviour
    {
        public Avatar avatar { get; set; }
        public bool isHuman => avatar != null && avatar.isHuman;

        /// <summary>The transform under this object that the avatar names for the bone; null when none.</summary>
        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            if (humanBoneId < 0 || humanBoneId >= HumanBodyBones.LastBone) throw new IndexOutOfRangeException("humanBoneId");
            return isHuman && avatar.m_Bones.TryGetValue(humanBoneId, out string boneName) ? Find(transform, boneName) : null;
        }

        internal static Transform Find(Transform t, string name)
        {
            if (t.name == name) return t;
            for (int i = 0; i < t.childCount; i++)
            {
                Transform found = Find(t.GetChild(i), name);
                if (found != null) return found;
            }
            return null;
        }
    }
}
