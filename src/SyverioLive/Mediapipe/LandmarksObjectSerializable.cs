/*
 * Wraps per-frame Unity Vector3 landmark arrays in protobuf-net containers so pose, left-hand and
 * right-hand tracks can be stored and read back. LandmarksArraySerializable holds one
 * LandmarksSerializable per frame for each track, and each of those holds one Vector3Serializable
 * per landmark. ToVector3Landmarks turns one frame back into Vector3 values. Each static
 * constructor registers its members on RuntimeTypeModel.Default under the same numbers as the
 * ProtoMember attributes.
 */
using System;
using CYTATOR.Syverio;
using ProtoBuf;
using ProtoBuf.Meta;
using UnityEngine;

namespace CYTATOR.SyverioLive.Mediapipe
{
    [Serializable]
    [ProtoContract]
    public class LandmarksArraySerializable
    {
        [ProtoMember(1)]
        public LandmarksSerializable[] poseLandmarksContainers;

        [ProtoMember(2)]
        public LandmarksSerializable[] leftHandLandmarksContainers;

        [ProtoMember(3)]
        public LandmarksSerializable[] rightHandLandmarksContainers;

        /// <summary>
        /// Passing false as applyDefaultBehaviour makes protobuf-net skip attribute scanning for
        /// this registration, so the members come only from the Add calls below. The IsDefined
        /// check stops the type from being registered twice.
        /// </summary>
        static LandmarksArraySerializable()
        {
            if (!RuntimeTypeModel.Default.IsDefined(typeof(LandmarksArraySerializable)))
            {
                var metaType = RuntimeTypeModel.Default.Add(typeof(LandmarksArraySerializable), false);
                metaType.Add(1, "poseLandmarksContainers");
                metaType.Add(2, "leftHandLandmarksContainers");
                metaType.Add(3, "rightHandLandmarksContainers");
            }
        }

        public LandmarksArraySerializable()
        {
        }

        /// <summary>
        /// Each argument is indexed by frame. All three must be non-null, because Array.ConvertAll
        /// throws ArgumentNullException on a null array.
        /// </summary>
        public LandmarksArraySerializable(Vector3[][] poseLandmarksPerFrame, Vector3[][] leftHandLandmarksPerFrame, Vector3[][] rightHandLandmarksPerFrame)
        {
            poseLandmarksContainers = Array.ConvertAll(poseLandmarksPerFrame, poseLandmark => new LandmarksSerializable(poseLandmark));
            leftHandLandmarksContainers = Array.ConvertAll(leftHandLandmarksPerFrame, handLandmark => new LandmarksSerializable(handLandmark));
            rightHandLandmarksContainers = Array.ConvertAll(rightHandLandmarksPerFrame, handLandmark => new LandmarksSerializable(handLandmark));
        }
    }

    [Serializable]
    [ProtoContract]
    public class LandmarksSerializable
    {
        [ProtoMember(1)]
        public Vector3Serializable[] landmarks;

        static LandmarksSerializable()
        {
            if (!RuntimeTypeModel.Default.IsDefined(typeof(LandmarksSerializable)))
            {
                RuntimeTypeModel.Default.Add(typeof(LandmarksSerializable), false).Add(1, "landmarks");
            }
        }

        public LandmarksSerializable()
        {
        }

        public LandmarksSerializable(Vector3[] landmarks3D)
        {
            landmarks = Array.ConvertAll(landmarks3D, landmark => new Vector3Serializable(landmark));
        }

        /// <summary>
        /// Rebuilds one frame's Vector3 array in the same landmark order the constructor stored.
        /// </summary>
        public Vector3[] ToVector3Landmarks()
        {
            return Array.ConvertAll(landmarks, landmark => landmark.ToVector3());
        }
    }
}
