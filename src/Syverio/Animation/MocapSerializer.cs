using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace CYTATOR.Syverio.Animation
{
    /// <summary>
    /// Records frames of bones (the first bone's local position, every bone's local rotation) and writes them to a
    /// motion file: bone count, bone names, frame count, duration, then per frame x y z and per bone x y z w.
    /// </summary>
    public class MocapSerializer
    {
        private Transform[] m_Bones;
        private readonly List<float> m_Data = new List<float>();

        public int FrameCount { get; private set; }

        public void Initialize(Transform[] bones)
        {
            m_Bones = bones;
            ClearData();
        }

        public void AddFrame()
        {
            Vector3 position = m_Bones[0].localPosition;
            m_Data.AddRange(new[] { position.x, position.y, position.z });
            foreach (Transform bone in m_Bones)
            {
                Quaternion rotation = bone.localRotation;
                m_Data.AddRange(new[] { rotation.x, rotation.y, rotation.z, rotation.w });
            }
            FrameCount++;
        }

        /// <summary>Writes the first frameCount frames recorded (fewer if fewer were) and returns the file's size.</summary>
        public long Serialize(string path, int frameCount, float duration)
        {
            frameCount = Math.Min(frameCount, FrameCount);
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(m_Bones.Length);
                foreach (Transform bone in m_Bones)
                    writer.Write(bone.name);
                writer.Write(frameCount);
                writer.Write(duration);
                int count = frameCount * (3 + 4 * m_Bones.Length);
                for (int i = 0; i < count; i++)
                    writer.Write(m_Data[i]);
            }
            return new FileInfo(path).Length;
        }

        public void ClearData()
        {
            m_Data.Clear();
            FrameCount = 0;
        }
    }

    /// <summary>A motion file written by MocapSerializer, read back.</summary>
    public class MocapClip
    {
        public string[] BoneNames { get; private set; }
        public int FrameCount { get; private set; }
        public float Duration { get; private set; }
        private float[] m_Data;

        public static MocapClip Load(string path)
        {
            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                var clip = new MocapClip { BoneNames = new string[reader.ReadInt32()] };
                for (int i = 0; i < clip.BoneNames.Length; i++)
                    clip.BoneNames[i] = reader.ReadString();
                clip.FrameCount = reader.ReadInt32();
                clip.Duration = reader.ReadSingle();
                clip.m_Data = new float[clip.FrameCount * (3 + 4 * clip.BoneNames.Length)];
                for (int i = 0; i < clip.m_Data.Length; i++)
                    clip.m_Data[i] = reader.ReadSingle();
                return clip;
            }
        }

        /// <summary>The frame shown at a time: frame i covers [i, i + 1) * Duration / FrameCount.</summary>
        public int FrameAt(float time)
            => Duration > 0 ? Mathf.Clamp((int)(time * FrameCount / Duration), 0, FrameCount - 1) : 0;

        /// <summary>Puts the bones (in BoneNames order; null ones skipped) in the pose of a frame.</summary>
        public void Apply(Transform[] bones, int frame)
        {
            if (FrameCount == 0) return;
            int i = frame * (3 + 4 * bones.Length);
            if (bones[0] != null) bones[0].localPosition = new Vector3(m_Data[i], m_Data[i + 1], m_Data[i + 2]);
            i += 3;
            foreach (Transform bone in bones)
            {
                if (bone != null) bone.localRotation = new Quaternion(m_Data[i], m_Data[i + 1], m_Data[i + 2], m_Data[i + 3]);
                i += 4;
            }
        }
    }
}
