/*
 * Feeds frames from an ImageSource into a MediaPipe GraphRunner and converts the resulting
 * normalized landmarks into avatar-space Vector3 arrays. Start adds a TextureFramePool and a
 * GraphRunner to the same GameObject. WaitForTextureBeforeRunning then waits for the source to
 * play and starts Run, which copies each source texture into a pooled frame, pushes it to the
 * graph and yields to the subclass's ImageProcess. Subclasses must set m_ImageSource before
 * base.Start runs. The Process helpers turn graph output into the arrays that subclasses store or
 * pass to the avatar rotation.
 */
using System;
using System.Collections;
using System.Linq;
using Google.Protobuf.Collections;
using Mediapipe;
using Mediapipe.Unity;
using UnityEngine;
using CYTATOR.Syverio.Animation;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Ergo;

namespace CYTATOR.SyverioLive.Mediapipe
{
    public abstract class Solution<T> : MonoBehaviour where T : ImageSource
    {
        protected T m_ImageSource;
        protected AvatarArticulationRotation m_AvatarRotationProcessing;

        protected GraphRunner m_GraphRunner;
        protected TextureFramePool m_TextureFramePool;

        Coroutine m_ImagesProcessingCoroutine;
        protected abstract bool IsAsynchronous { get; }

        protected abstract IEnumerator ImageProcess();

        protected virtual void Start()
        {
            m_TextureFramePool = gameObject.AddComponent<TextureFramePool>();
            m_GraphRunner = gameObject.AddComponent<GraphRunner>();
            // Requires a SyverioAvatar component on the same GameObject.
            m_AvatarRotationProcessing = new AvatarArticulationRotation(GetComponent<SyverioAvatar>().Animator);
            StartCoroutine(WaitForTextureBeforeRunning());
        }

        /// <summary>
        /// Stopping any earlier processing coroutine first keeps two Run loops from pushing frames
        /// into the same graph when this is started again.
        /// </summary>
        protected IEnumerator WaitForTextureBeforeRunning()
        {
            if (m_ImagesProcessingCoroutine != null)
            {
                StopCoroutine(m_ImagesProcessingCoroutine);
            }

            yield return m_ImageSource.Play();

            m_ImagesProcessingCoroutine = StartCoroutine(Run());
        }

        /// <summary>
        /// Frames are sized to the source's current texture dimensions in RGBA32 before the graph
        /// starts. When the pool has no free frame, the loop waits for the end of the Unity frame
        /// and retries. Otherwise it copies, submits, and waits for ImageProcess to finish before
        /// taking the next frame.
        /// </summary>
        protected virtual IEnumerator Run()
        {
            m_TextureFramePool.ResizeTexture(m_ImageSource.TextureWidth, m_ImageSource.TextureHeight,
                TextureFormat.RGBA32);
            m_GraphRunner.StartRun(m_ImageSource, IsAsynchronous);

            while (true)
            {
                if (!m_TextureFramePool.TryGetTextureFrame(out var textureFrame))
                {
                    yield return new WaitForEndOfFrame();
                    continue;
                }

                ReadFromImageSource(textureFrame);
                AddTextureFrameToInputStream(textureFrame);

                yield return ImageProcess();
            }
        }

        /// <summary>
        /// Stops the processing loop before destroying the pool and graph runner that Start added,
        /// so Run cannot touch destroyed components.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (m_ImagesProcessingCoroutine != null)
            {
                StopCoroutine(m_ImagesProcessingCoroutine);
                m_ImagesProcessingCoroutine = null;
            }

            Destroy(m_TextureFramePool);
            Destroy(m_GraphRunner);
        }

        /// <summary>
        /// The exact runtime type picks the overload, so a subclass of WebCamTexture or Texture2D
        /// falls through to the general Texture overload. A null texture only logs a warning, and
        /// Run still adds the frame afterwards.
        /// </summary>
        void ReadFromImageSource(TextureFrame textureFrame)
        {
            var sourceTexture = m_ImageSource.GetCurrentTexture();
            if (sourceTexture == null)
            {
                Debug.LogWarning("sourceTexture null");
                return;
            }
            var sourceTextureType = sourceTexture.GetType();

            if (sourceTextureType == typeof(WebCamTexture))
            {
                textureFrame.ReadTextureFromOnCPU((WebCamTexture)sourceTexture);
            }
            else if (sourceTextureType == typeof(Texture2D))
            {
                textureFrame.ReadTextureFromOnCPU((Texture2D)sourceTexture);
            }
            else
                textureFrame.ReadTextureFromOnCPU(sourceTexture);
        }

        protected void AddTextureFrameToInputStream(TextureFrame textureFrame)
        {
            m_GraphRunner.AddTextureFrameToInputStream(textureFrame);
        }

        /// <summary>
        /// Negating X, Y and Z mirrors MediaPipe's normalized coordinates into the avatar's axes.
        /// Every helper here uses the same sign flip.
        /// </summary>
        protected Vector3[] ProcessPoseLandmarks(RepeatedField<NormalizedLandmark> poseLandmarks)
        {
            var originalLandmarkList = new Vector3[EnumExtension.Count<PoseLandmark>()];
            // Mediapipe pose indexes 11 to 16 (shoulders to wrists), then 23 onwards (hips to feet)
            for (int mediapipeIndex = (int)MediapipePoseLandmark.LeftShoulder, avatarIndex = 0; mediapipeIndex < poseLandmarks.Count; mediapipeIndex++)
            {
                // Reaching LeftPinky jumps to LeftHip while avatarIndex keeps counting, so the
                // avatar slots are filled without gaps. Shoulders to wrists go into slots 0 to 5,
                // and hips onward follow from slot 6.
                if (mediapipeIndex == (int)MediapipePoseLandmark.LeftPinky)
                {
                    mediapipeIndex = (int)MediapipePoseLandmark.LeftHip;
                }
                originalLandmarkList[avatarIndex] = new Vector3(-(poseLandmarks[mediapipeIndex].X), -(poseLandmarks[mediapipeIndex].Y), -(poseLandmarks[mediapipeIndex].Z));
                ++avatarIndex;
            }

            // Runs after the loop, so it replaces any loop value in the PELVIS slot with the hip
            // midpoint. For example, hips at (0.2,0.5,0) and (0.4,0.5,0.1) give (0.3,0.5,0.05).
            originalLandmarkList[(int)PoseLandmark.PELVIS] = (originalLandmarkList[(int)PoseLandmark.LEFT_HIP] + originalLandmarkList[(int)PoseLandmark.RIGHT_HIP]) / 2f;
            // Head landmarks at indexes 18+: ears, nose and center of the mouth
            originalLandmarkList[(int)PoseLandmark.LEFT_HEAD_REFERENCE] = new Vector3(
                -(poseLandmarks[(int)MediapipePoseLandmark.LeftEar].X),
                -(poseLandmarks[(int)MediapipePoseLandmark.LeftEar].Y),
                -(poseLandmarks[(int)MediapipePoseLandmark.LeftEar].Z));
            originalLandmarkList[(int)PoseLandmark.RIGHT_HEAD_REFERENCE] = new Vector3(
                -(poseLandmarks[(int)MediapipePoseLandmark.RightEar].X),
                -(poseLandmarks[(int)MediapipePoseLandmark.RightEar].Y),
                -(poseLandmarks[(int)MediapipePoseLandmark.RightEar].Z));
            var mouthLeft = new Vector3(
                -(poseLandmarks[(int)MediapipePoseLandmark.MouthLeft].X),
                -(poseLandmarks[(int)MediapipePoseLandmark.MouthLeft].Y),
                -(poseLandmarks[(int)MediapipePoseLandmark.MouthLeft].Z));
            var mouthRight = new Vector3(
                -(poseLandmarks[(int)MediapipePoseLandmark.MouthRight].X),
                -(poseLandmarks[(int)MediapipePoseLandmark.MouthRight].Y),
                -(poseLandmarks[(int)MediapipePoseLandmark.MouthRight].Z));
            // The bottom head reference is taken as the midpoint of the two mouth corners.
            originalLandmarkList[(int)PoseLandmark.BOTTOM_HEAD_REFERENCE] =
                (mouthLeft + mouthRight) / 2f;

            // The nose stands in for the top of the head. ProcessHeadLandmarks replaces all four
            // head references when face landmarks are present.
            originalLandmarkList[(int)PoseLandmark.TOP_HEAD_REFERENCE] = new Vector3(
                -(poseLandmarks[(int)MediapipePoseLandmark.Nose].X),
                -(poseLandmarks[(int)MediapipePoseLandmark.Nose].Y),
                -(poseLandmarks[(int)MediapipePoseLandmark.Nose].Z));

            return originalLandmarkList;
        }

        /// <summary>
        /// Writes into and returns the array it was given, so the caller's pose array changes in
        /// place. Example: a face z of -0.05 becomes 0.05 after negation, and with shoulders at z
        /// 0.2 and 0.4 the neck z is 0.3, giving a final z of 0.35.
        /// </summary>
        protected Vector3[] ProcessHeadLandmarks(RepeatedField<NormalizedLandmark> faceLandmarks, Vector3[] poseLandmarks)
        {
            //Find center point between shoulders e.g neck location
            var neck = (poseLandmarks[(int)PoseLandmark.RIGHT_SHOULDER] + poseLandmarks[(int)PoseLandmark.LEFT_SHOULDER]) / 2;
            // Assigning avatar landmark val = Face landmark val + Neck location z (shoulder center point z where neck located)
            // @See https://github.com/google/mediapipe/issues/636

            // Face sides, top of the head and chin
            poseLandmarks[(int)PoseLandmark.LEFT_HEAD_REFERENCE] = new Vector3(
                -(faceLandmarks[(int)MediapipeFaceLandmark.LeftFaceExtremity].X),
                -(faceLandmarks[(int)MediapipeFaceLandmark.LeftFaceExtremity].Y),
                -(faceLandmarks[(int)MediapipeFaceLandmark.LeftFaceExtremity].Z) + neck.z);
            poseLandmarks[(int)PoseLandmark.RIGHT_HEAD_REFERENCE] = new Vector3(
                -(faceLandmarks[(int)MediapipeFaceLandmark.RightFaceExtremity].X),
                -(faceLandmarks[(int)MediapipeFaceLandmark.RightFaceExtremity].Y),
                -(faceLandmarks[(int)MediapipeFaceLandmark.RightFaceExtremity].Z) + neck.z);
            poseLandmarks[(int)PoseLandmark.BOTTOM_HEAD_REFERENCE] = new Vector3(
                -(faceLandmarks[(int)MediapipeFaceLandmark.BottomFaceExtremity].X),
                -(faceLandmarks[(int)MediapipeFaceLandmark.BottomFaceExtremity].Y),
                -(faceLandmarks[(int)MediapipeFaceLandmark.BottomFaceExtremity].Z) + neck.z);
            poseLandmarks[(int)PoseLandmark.TOP_HEAD_REFERENCE] = new Vector3(
                -(faceLandmarks[(int)MediapipeFaceLandmark.TopFaceExtremity].X),
                -(faceLandmarks[(int)MediapipeFaceLandmark.TopFaceExtremity].Y),
                -(faceLandmarks[(int)MediapipeFaceLandmark.TopFaceExtremity].Z) + neck.z);

            return poseLandmarks;
        }

        /// <summary>
        /// The array length comes from the MediapipeHandLandmarks count, not from the input. Each z
        /// is offset by the pose wrist's z so the hand sits at the wrist's depth, and any slot past
        /// handLandmarks.Count stays zero.
        /// </summary>
        protected Vector3[] ProcessHandLandmark(RepeatedField<NormalizedLandmark> handLandmarks, Vector3 poseWristLandmark)
        {
            var landmark = new Vector3[EnumExtension.Count<MediapipeHandLandmarks>()];
            for (int i = 0; i < handLandmarks.Count; i++)
            {
                landmark[i] = new Vector3(-(handLandmarks[i].X), -(handLandmarks[i].Y),
                    -(handLandmarks[i].Z) + poseWristLandmark.z);
            }

            return landmark;
        }
    }
}
