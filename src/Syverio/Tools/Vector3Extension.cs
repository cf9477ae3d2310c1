/*
 * Maps a VectorDirection value to a world-space axis of a Transform: the three positive axes come
 * straight from the transform and the three reverse ones are their negations.
 */
using UnityEngine;

namespace CYTATOR.Syverio.Tools
{
    public static class Vector3Extension
    {
        /// <summary>
        /// An axis of a transform, or its opposite.
        /// </summary>
        public enum VectorDirection
        {
            Right,
            Up,
            Forward,
            ReverseRight,
            ReverseUp,
            ReverseForward
        }
    }

    public static class TransformExtension
    {
        /// <summary>
        /// The world direction of the given axis of the transform.
        /// </summary>
        public static Vector3 Direction(this Transform transform, Vector3Extension.VectorDirection direction)
        {
            switch (direction)
            {
                case Vector3Extension.VectorDirection.Right: return transform.right;
                case Vector3Extension.VectorDirection.Up: return transform.up;
                case Vector3Extension.VectorDirection.Forward: return transform.forward;
                case Vector3Extension.VectorDirection.ReverseRight: return -transform.right;
                case Vector3Extension.VectorDirection.ReverseUp: return -transform.up;
                // The default branch covers ReverseForward and any value outside the enum, so a
                // cast integer such as 7 yields -transform.forward rather than failing.
                default: return -transform.forward;
            }
        }
    }
}
