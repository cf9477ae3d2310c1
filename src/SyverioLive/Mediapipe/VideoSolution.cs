/*
 * Runs the landmark pipeline over a video one frame at a time and records the results. For each
 * frame it converts the graph's pose, face and hand output into arrays indexed by frame, drives
 * the avatar rotation and adds a mocap frame. When the VideoSource raises OnVideoProcessed,
 * VideoAnalyzed serializes the mocap recording and hands it, together with the three landmark
 * tracks, to the source to save. Start initializes the recorder and subscribes before base.Start
 * begins the loop.
 */
using System.Collections;
using System.Linq;
using CYTATOR.Syverio.Animation;
using CYTATOR.Syverio.Ergo;
using Mediapipe;
using UnityEngine;

namespace CYTATOR.SyverioLive.Mediapipe
{
    public class VideoSolution : Solution<VideoSource>
    {
        readonly MocapSerializer m_MocapRecorder = new MocapSerializer();
        Vector3[][] m_SavedPoseLandmarks;
        Vector3[][] m_SavedLeftHandLandmarks;
        Vector3[][] m_SavedRightHandLandmarks;

        protected override bool IsAsynchronous => false;

        protected override void Start()
        {
            m_ImageSource = GetComponent<VideoSource>();
            var recordBones = GetComponent<SyverioAvatar>().ParametricBones.GetRecordBones();
            m_MocapRecorder.Initialize(recordBones);
            m_ImageSource.OnVideoProcessed += VideoAnalyzed;

            base.Start();
        }

        /// <summary>
        /// Allocates one slot per video frame before base.Run starts, so each result can be written
        /// at its CurrentFrame index. Populate receives a zero-filled array of the landmark count
        /// as the per-frame default.
        /// </summary>
        protected override IEnumerator Run()
        {
            m_SavedPoseLandmarks = new Vector3[m_ImageSource.FrameCount][];
            m_SavedPoseLandmarks.Populate(new Vector3[EnumExtension.Count<PoseLandmark>()]);
            m_SavedLeftHandLandmarks = new Vector3[m_ImageSource.FrameCount][];
            m_SavedLeftHandLandmarks.Populate(new Vector3[EnumExtension.Count<MediapipeHandLandmarks>()]);
            m_SavedRightHandLandmarks = new Vector3[m_ImageSource.FrameCount][];
            m_SavedRightHandLandmarks.Populate(new Vector3[EnumExtension.Count<MediapipeHandLandmarks>()]);
            return base.Run();
        }

        /// <summary>
        /// Once CurrentFrame reaches FrameCount, nothing more is read or stepped. The yield return
        /// null hands control back to Run for one Unity frame.
        /// </summary>
        protected override IEnumerator ImageProcess()
        {
            if (m_ImageSource.CurrentFrame < m_ImageSource.FrameCount)
            {
                WaitForNextValue();
                m_ImageSource.StepForward();
            }

            yield return null;
        }

        /// <summary>
        /// AddFrame runs even when TryGetNext fails or no pose is found, so the mocap recording
        /// gains one frame per call. The landmark arrays for such frames keep their defaults.
        /// </summary>
        void WaitForNextValue()
        {
            if (m_GraphRunner.TryGetNext(out var poseLandmarks, out var faceLandmarks, out var leftHandLandmarks, out var rightHandLandmarks))
            {
                if (poseLandmarks?.Landmark?.Count() > 0)
                {
                    m_SavedPoseLandmarks[m_ImageSource.CurrentFrame] = ProcessPoseLandmarks(poseLandmarks.Landmark);
                    // Face landmarks, when present, replace the four head references computed from
                    // the pose.
                    m_SavedPoseLandmarks[m_ImageSource.CurrentFrame] = faceLandmarks?.Landmark?.Count() > 0 ?
                        ProcessHeadLandmarks(faceLandmarks.Landmark, m_SavedPoseLandmarks[m_ImageSource.CurrentFrame]) : m_SavedPoseLandmarks[m_ImageSource.CurrentFrame];

                    if (leftHandLandmarks?.Landmark?.Count() > 0)
                    {
                        m_SavedLeftHandLandmarks[m_ImageSource.CurrentFrame] =
                            ProcessHandLandmark(leftHandLandmarks.Landmark, m_SavedPoseLandmarks[m_ImageSource.CurrentFrame][(int)PoseLandmark.LEFT_WRIST]);
                        // The pose wrist takes the hand model's wrist point passed through SetZ
                        // with the pose wrist's own z, so only its x and y come from the hand.
                        m_SavedPoseLandmarks[m_ImageSource.CurrentFrame][(int)PoseLandmark.LEFT_WRIST] =
                            m_SavedLeftHandLandmarks[m_ImageSource.CurrentFrame][(int)MediapipeHandLandmarks.WRIST].SetZ(
                                m_SavedPoseLandmarks[m_ImageSource.CurrentFrame][(int)PoseLandmark.LEFT_WRIST].z);
                    }
                    else
                    {
                        // An empty array, rather than the populated default, marks a frame where
                        // this hand was not found.
                        m_SavedLeftHandLandmarks[m_ImageSource.CurrentFrame] = new Vector3[0];
                    }
                    if (rightHandLandmarks?.Landmark?.Count() > 0)
                    {
                        m_SavedRightHandLandmarks[m_ImageSource.CurrentFrame] =
                            ProcessHandLandmark(rightHandLandmarks.Landmark, m_SavedPoseLandmarks[m_ImageSource.CurrentFrame][(int)PoseLandmark.RIGHT_WRIST]);
                        m_SavedPoseLandmarks[m_ImageSource.CurrentFrame][(int)PoseLandmark.RIGHT_WRIST] =
                            m_SavedRightHandLandmarks[m_ImageSource.CurrentFrame][(int)MediapipeHandLandmarks.WRIST].SetZ(
                                m_SavedPoseLandmarks[m_ImageSource.CurrentFrame][(int)PoseLandmark.RIGHT_WRIST].z);
                    }
                    else
                    {
                        m_SavedRightHandLandmarks[m_ImageSource.CurrentFrame] = new Vector3[0];
                    }

                    m_AvatarRotationProcessing.ProcessAvatarRotation(m_SavedPoseLandmarks[m_ImageSource.CurrentFrame]);
                }
            }

            m_MocapRecorder.AddFrame();
        }

        /// <summary>
        /// Unsubscribing first means a later OnVideoProcessed event from this source is ignored.
        /// ClearData runs only after SaveVideo has received the serialized bytes.
        /// </summary>
        protected void VideoAnalyzed(string motionFilePath, int frameCount, float duration)
        {
            m_ImageSource.OnVideoProcessed -= VideoAnalyzed;
            var mocapBytes = m_MocapRecorder.Serialize(motionFilePath, frameCount, duration);
            m_ImageSource.SaveVideo(mocapBytes, m_SavedPoseLandmarks, m_SavedLeftHandLandmarks, m_SavedRightHandLandmarks);
            m_MocapRecorder.ClearData();
        }
    }
}
