namespace CYTATOR.SyverioLive.Mediapipe
{
    /// <summary>
    /// These indexes correspond to the indexes used in Mediapipe's pose_landmark data.
    /// https://developers.google.com/mediapipe/solutions/vision/pose_landmarker
    /// </summary>
    public enum MediapipePoseLandmark
    {
        /// <summary>
        /// Values equal Mediapipe's pose indices: 33 points from 0 to 32 with no gaps. Changing one
        /// breaks the mapping.
        /// </summary>
        Nose = 0,
        LeftEyeInner = 1,
        LeftEye = 2,
        LeftEyeOuter = 3,
        RightEyeInner = 4,
        RightEye = 5,
        RightEyeOuter = 6,
        LeftEar = 7,
        RightEar = 8,
        MouthLeft = 9,
        MouthRight = 10,
        LeftShoulder = 11,
        RightShoulder = 12,
        LeftElbow = 13,
        RightElbow = 14,
        LeftWrist = 15,
        RightWrist = 16,
        LeftPinky = 17,
        RightPinky = 18,
        LeftIndex = 19,
        RightIndex = 20,
        LeftThumb = 21,
        RightThumb = 22,
        LeftHip = 23,
        RightHip = 24,
        LeftKnee = 25,
        RightKnee = 26,
        LeftAnkle = 27,
        RightAnkle = 28,
        LeftHeel = 29,
        RightHeel = 30,
        LeftFootIndex = 31,
        RightFootIndex = 32,
    }

    /// <summary>
    /// These indexes correspond to the ones used in Mediapipe's hand_landmarks data.
    /// </summary>
    public enum MediapipeHandLandmarks
    {
        /// <summary>
        /// 21 hand points, 0 to 20, in Mediapipe's order.
        /// </summary>
        WRIST = 0,
        ThumbCMC = 1,
        ThumbMCP = 2,
        ThumbIP = 3,
        ThumbTIP = 4,
        IndexMCP = 5,
        IndexPIP = 6,
        IndexDIP = 7,
        IndexTIP = 8,
        MiddleMCP = 9,
        MiddlePIP = 10,
        MiddleDIP = 11,
        MiddleTIP = 12,
        RingMCP = 13,
        RingPIP = 14,
        RingDIP = 15,
        RingTIP = 16,
        PinkyMCP = 17,
        PinkyPIP = 18,
        PinkyDIP = 19,
        PinkyTIP = 20
    }

    /// <summary>
    /// These indexes correspond to the ones used in Mediapipe's face landmark dictionnary.
    /// </summary>
    public enum MediapipeFaceLandmark
    {
        /// <summary>
        /// Indices into Mediapipe's face landmarks. Only four extremity points are named, so the
        /// values are sparse.
        /// </summary>
        TopFaceExtremity = 10,
        BottomFaceExtremity = 152,
        RightFaceExtremity = 234,
        LeftFaceExtremity = 454
    }

    // Domain-specific POSE_LANDMARKS indexes (keep only some of mediapipe's landmarks)
    public enum PoseLandmark
    {
        //trunk
        LEFT_SHOULDER = 0,
        /// <summary>
        /// PoseLandmark uses its own dense indices, not Mediapipe's: LEFT_SHOULDER is 0 here and 11
        /// in MediapipePoseLandmark.
        /// </summary>
        RIGHT_SHOULDER = 1,

        //upper extremities
        LEFT_ELBOW = 2,
        RIGHT_ELBOW = 3,
        LEFT_WRIST = 4,
        RIGHT_WRIST = 5,

        //inferior extremities
        LEFT_HIP = 6,
        RIGHT_HIP = 7,
        LEFT_KNEE = 8,
        RIGHT_KNEE = 9,
        LEFT_ANKLE = 10,
        RIGHT_ANKLE = 11,
        LEFT_HEEL = 12,
        RIGHT_HEEL = 13,
        LEFT_FOOT_INDEX = 14,
        RIGHT_FOOT_INDEX = 15,
        
        /// <summary>
        /// From here on, members have no point of the same name in MediapipePoseLandmark.
        /// </summary>
        SPINE = 16,
        PELVIS = 17,

        LEFT_HEAD_REFERENCE = 18,
        RIGHT_HEAD_REFERENCE = 19,
        TOP_HEAD_REFERENCE = 20,
        BOTTOM_HEAD_REFERENCE = 21
    }
}
