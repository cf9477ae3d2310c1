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
    /// <summary>
    /// Base class for a MediaPipe pipeline. It feeds frames from the image source into the graph
    /// and turns the landmarks into avatar space. Subclasses set m_ImageSource before calling
    /// base.Start.
    /// </summary>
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
            m_AvatarRotationProcessing = new AvatarArticulationRotation(GetComponent<SyverioAvatar>().Animator);
            // Graph setup has to wait until the source has started, because the frame pool size
            // comes from the source texture size.
            StartCoroutine(WaitForTextureBeforeRunning());
        }

        protected IEnumerator WaitForTextureBeforeRunning()
        {
            // Stops an earlier processing loop so that two loops never feed the same graph.
            if (m_ImagesProcessingCoroutine != null)
            {
                StopCoroutine(m_ImagesProcessingCoroutine);
            }

            yield return m_ImageSource.Play();

            m_ImagesProcessingCoroutine = StartCoroutine(Run());
        }

        protected virtual IEnumerator Run()
        {
            // The pool has to match the source size, because frames are read straight from the
            // source texture on the CPU.
            m_TextureFramePool.ResizeTexture(m_ImageSource.TextureWidth, m_ImageSource.TextureHeight,
                TextureFormat.RGBA32);
            m_GraphRunner.StartRun(m_ImageSource, IsAsynchronous);

            while (true)
            {
                // Every pooled frame is still in use by the graph, so the loop waits a frame
                // instead of allocating more.
                if (!m_TextureFramePool.TryGetTextureFrame(out var textureFrame))
                {
                    yield return new WaitForEndOfFrame();
                    continue;
                }

                ReadFromImageSource(textureFrame);
                AddTextureFrameToInputStream(textureFrame);

                // Subclasses decide the pacing; the loop only moves on after ImageProcess has
                // finished.
                yield return ImageProcess();
            }
        }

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

        void ReadFromImageSource(TextureFrame textureFrame)
        {
            var sourceTexture = m_ImageSource.GetCurrentTexture();
            if (sourceTexture == null)
            {
                Debug.LogWarning("sourceTexture null");
                return;
            }
            var sourceTextureType = sourceTexture.GetType();

            // Exact type checks select the specialised overloads; subclasses of these types fall
            // through to the general Texture read.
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
        /// All axes are negated to move MediaPipe coordinates into avatar space. Indexes 0 to 5
        /// come from MediaPipe 11 to 16 and indexes 6 onward from 23 onward, so the array must have
        /// room for MediaPipe count minus 17 entries plus the head slots.
        /// </summary>
        protected Vector3[] ProcessPoseLandmarks(RepeatedField<NormalizedLandmark> poseLandmarks)
        {
            var originalLandmarkList = new Vector3[EnumExtension.Count<PoseLandmark>()];
            // Mediapipe pose indexes 11 to 16 (shoulders to wrists), then 23 onwards (hips to feet)
            for (int mediapipeIndex = 11, avatarIndex = 0; mediapipeIndex < poseLandmarks.Count; mediapipeIndex++)
            {
                if (mediapipeIndex == 17)
                {
                    mediapipeIndex = 23;
                }
                originalLandmarkList[avatarIndex] = new Vector3(-(poseLandmarks[mediapipeIndex].X), -(poseLandmarks[
                                                               mediapipeIndex].Y), -(poseLandmarks[mediapipeIndex].Z));
                ++avatarIndex;
            }

            // Index 17 is the midpoint of avatar 6 and 7, which are MediaPipe 23 and 24.
            originalLandmarkList[17] = (originalLandmarkList[6] + originalLandmarkList[
                                                                       7]) / 2f;
            // Head landmarks at indexes 18+: ears, nose and center of the mouth
            originalLandmarkList[18] = new Vector3(-(poseLandmarks[7].X), -(poseLandmarks[7].Y), -(poseLandmarks[7].Z));
            originalLandmarkList[19] = new Vector3(-(poseLandmarks[8].X), -(poseLandmarks[8].Y), -(poseLandmarks[8].Z));
            var mouth1 = new Vector3(-(poseLandmarks[9].X), -(poseLandmarks[9].Y), -(poseLandmarks[9].Z));
            var mouth2 = new Vector3(-(poseLandmarks[10].X), -(poseLandmarks[10].Y), -(poseLandmarks[10].Z));
            originalLandmarkList[21] =
                (mouth1 + mouth2) / 2f;

            originalLandmarkList[20] = new Vector3(-(poseLandmarks[0].X), -(poseLandmarks[0].Y), -(poseLandmarks[0].Z));

            return originalLandmarkList;
        }

        /// <summary>
        /// Replaces the head slots 18 to 21 in place and returns the same array. Face z is only
        /// relative, so the neck z is added to place the face at body depth.
        /// </summary>
        protected Vector3[] ProcessHeadLandmarks(RepeatedField<NormalizedLandmark> faceLandmarks, Vector3[] poseLandmarks)
        {
            //Find center point between shoulders e.g neck location
            var neck = (poseLandmarks[1] + poseLandmarks[0]) / 2;
            // Assigning avatar landmark val = Face landmark val + Neck location z (shoulder center point z where neck located)
            // @See https://github.com/google/mediapipe/issues/636

            // Face sides, top of the head and chin
            poseLandmarks[18] = new Vector3(-(
                faceLandmarks[454].X), -(
                faceLandmarks[454].Y), -(
                faceLandmarks[454].Z) + neck.z);
            // Face mesh 454 and 234 are the two sides of the face, 152 is the chin and 10 is the
            // top of the head, as the comment above says.
            poseLandmarks[19] = new Vector3(-(
                faceLandmarks[234].X), -(
                faceLandmarks[234].Y), -(
                faceLandmarks[234].Z) + neck.z);
            poseLandmarks[21] = new Vector3(-(
                faceLandmarks[152].X), -(
                faceLandmarks[152].Y), -(faceLandmarks[
                                                                               152].Z) + neck.z);
            poseLandmarks[20] =
                new Vector3(-(faceLandmarks[10].X),
                    -(faceLandmarks[10].Y), -(faceLandmarks[
                                                                              10].Z) + neck.z);

            return poseLandmarks;
        }

        /// <summary>
        /// Hand z is relative to the wrist, so the wrist z from the pose is added. The array length
        /// comes from the enum, so a list longer than the enum would overflow it.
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
