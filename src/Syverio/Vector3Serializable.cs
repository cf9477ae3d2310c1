/*
 * Carries a Vector3's three components in a form that both Unity serialization and protobuf can
 * write, with conversions from and to Vector3.
 */
using System;
using ProtoBuf;
using UnityEngine;

namespace CYTATOR.Syverio
{
    [Serializable]
    [ProtoContract]
    public class Vector3Serializable
    {
        [ProtoMember(1)]
        public float x;

        [ProtoMember(2)]
        public float y;

        [ProtoMember(3)]
        public float z;

        /// <summary>
        /// Lets serializers build an empty instance, whose fields then default to zero.
        /// </summary>
        public Vector3Serializable()
        {
        }

        public Vector3Serializable(Vector3 vector)
        {
            x = vector.x;
            y = vector.y;
            z = vector.z;
        }

        public Vector3 ToVector3()
        {
            return new Vector3(x, y, z);
        }
    }
}
