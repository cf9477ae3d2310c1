/*
 * Holds the pose and both hand landmark sets as 2D points sized to the screen rect, converted once
 * at construction. A null input array stays null, which the body parts take as a sign to hide.
 */
using System;
using UnityEngine;

namespace CYTATOR.SyverioLive.Mediapipe
{
    public readonly struct Landmarks
    {
        public readonly Vector2[] PoseLandmarks;
        public readonly Vector2[] LeftHandLandmarks;
        public readonly Vector2[] RightHandLandmarks;

        public Landmarks(Vector3[] poseLandmarks, Vector3[] leftHandLandmarks, Vector3[] rightHandLandmarks, Vector2 screenDimensions)
        {
            PoseLandmarks = ScaleLandmarksToScreenDimensions(poseLandmarks, screenDimensions);
            LeftHandLandmarks = ScaleLandmarksToScreenDimensions(leftHandLandmarks, screenDimensions);
            RightHandLandmarks = ScaleLandmarksToScreenDimensions(rightHandLandmarks, screenDimensions);
        }

        static Vector2[] ScaleLandmarksToScreenDimensions(Vector3[] landmarks, Vector2 screenDimensions)
        {
            if (landmarks != null)
            {
                // Vector2.Scale multiplies per component, e.g. a converted point (0.5, -0.25) on
                // an 800 × 600 rect becomes (400, -150).
                return Array.ConvertAll(landmarks, landmark => Vector2.Scale(landmark.OpposeX(), screenDimensions));
            }
            return null;
        }
    }
}
