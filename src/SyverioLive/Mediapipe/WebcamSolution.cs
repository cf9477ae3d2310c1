/*
 * Runs the MediaPipe graph on the webcam feed and draws the result as a 2D avatar overlay. Graph
 * callbacks store the latest pose, face and hand landmarks in fields. Each ImageProcess pass
 * copies the hand wrists into the pose, updates the avatar rotation and draws it, or hides the
 * avatar after too many pose outputs in a row with no landmarks. When the platform reports a new
 * webcam player, the graph is restarted and WaitForTextureBeforeRunning is started.
 */
using System;
using System.Collections;
using System.Linq;
using Google.Protobuf.Collections;
using CYTATOR.Syverio;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Media;
using CYTATOR.SyverioLive.UI;
using Mediapipe;
using Mediapipe.Unity;
using UnityEngine;

namespace CYTATOR.SyverioLive.Mediapipe
{
    public class WebcamSolution : Solution<WebCamSource>
    {
        private AvatarDisplay2D m_AvatarDisplay2D;

        private UnityEngine.Vector3[] m_PoseLandmarks;
        private UnityEngine.Vector3[] m_LeftHandLandmarks;
        private UnityEngine.Vector3[] m_RightHandLandmarks;

        /// <summary>
        /// Counts pose outputs in a row without landmarks; any detected pose resets it to zero, and
        /// at 5 or more ImageProcess hides the avatar instead of drawing it.
        /// </summary>
        private int m_NumberOfDetectionTimeouts;
        private const int DETECTION_TIMEOUTS_LIMIT = 5;

        protected override bool IsAsynchronous => true;

        protected override void Start()
        {
            MonoBehaviourSingleton<MediaPlatform>.Instance.OpenWebcamPlayer(UserSession.Instance.PreferredWebcam);
            // The pose array is sized to the PoseLandmark enum, so landmark values cast to int
            // index it directly; it is later replaced by the arrays that ProcessPoseLandmarks
            // returns.
            m_PoseLandmarks = new UnityEngine.Vector3[EnumExtension.Count<PoseLandmark>()];

            m_AvatarDisplay2D = gameObject.AddComponent<AvatarDisplay2D>();
            m_AvatarDisplay2D.Create2DBodyParts(MonoBehaviourSingleton<ApplicationView>.Instance.LiveView.CameraRendering);

            m_ImageSource = GetComponent<WebCamSource>();
            // This subscription pairs with the unsubscribe in OnDestroy; WebCamChanged runs on
            // every player ready event but acts only when the player is a WebcamPlayer.
            MonoBehaviourSingleton<MediaPlatform>.Instance.OnPlayerReady += WebCamChanged;
            base.Start();
        }

        protected override IEnumerator Run()
        {
            if (MonoBehaviourSingleton<ApplicationView>.Instance.LiveView.isActiveAndEnabled)
            {
                m_AvatarDisplay2D.Initialize();
            }

            // Run has no yield of its own, so these handlers attach as soon as Run is called,
            // before the base enumerator is iterated.
            m_GraphRunner.OnFaceLandmarksOutput += OnFaceLandmarksOutput;
            m_GraphRunner.OnPoseLandmarksOutput += OnPoseLandmarksOutput;
            m_GraphRunner.OnLeftHandLandmarksOutput += OnLeftHandLandmarksOutput;
            m_GraphRunner.OnRightHandLandmarksOutput += OnRightHandLandmarksOutput;
            return base.Run();
        }

        protected override void OnDestroy()
        {
            MonoBehaviourSingleton<MediaPlatform>.Instance.OnPlayerReady -= WebCamChanged;
            base.OnDestroy();

            if (m_AvatarDisplay2D != null)
            {
                Destroy(m_AvatarDisplay2D);
            }
        }

        private void WebCamChanged(UnityEngine.UI.RawImage screen)
        {
            if (MonoBehaviourSingleton<MediaPlatform>.Instance.Player is WebcamPlayer)
            {
                m_AvatarDisplay2D.HideAvatar();
                m_GraphRunner.Restart();
                StartCoroutine(WaitForTextureBeforeRunning() );
            }
        }

        public void Load2DAvatarManager(RectTransform cameraRendering)
        {
            if (m_AvatarDisplay2D != null)
            {
                // The ratio is texture width over height, for example 1280 by 720 gives about
                // 1.78; the float cast avoids integer division, which would give 1.
                cameraRendering.GetComponentInParent<UnityEngine.UI.AspectRatioFitter>().aspectRatio =
                    (float) m_ImageSource.TextureWidth / m_ImageSource.TextureHeight;
                m_AvatarDisplay2D.Initialize();
            }
        }

        protected override IEnumerator ImageProcess()
        {
            if (m_NumberOfDetectionTimeouts < DETECTION_TIMEOUTS_LIMIT)
            {
                m_AvatarDisplay2D.UpdateColors(GetComponent<CYTATOR.Syverio.Ergo.SyverioAvatar>().Assessment.ColorLevels);
                // if hands detected we update the wrist position with hands pipeline; read once, as
                // the graph's thread may clear them meanwhile
                var leftHandLandmarks = m_LeftHandLandmarks;
                var rightHandLandmarks = m_RightHandLandmarks;
                if (leftHandLandmarks != null)
                {
                    // Hand wrists overwrite the pose wrists in place, so they stay in the pose
                    // array until the next pose output replaces the array.
                    m_PoseLandmarks[(int) PoseLandmark.LEFT_WRIST] = leftHandLandmarks[(int) MediapipeHandLandmarks.WRIST];
                }

                if (rightHandLandmarks != null)
                {
                    m_PoseLandmarks[(int) PoseLandmark.RIGHT_WRIST] = rightHandLandmarks[(int) MediapipeHandLandmarks.WRIST];
                }

                m_AvatarRotationProcessing.ProcessAvatarRotation(m_PoseLandmarks);
                m_AvatarDisplay2D.Draw(m_PoseLandmarks, leftHandLandmarks, rightHandLandmarks);
            }
            else
            {
                m_AvatarDisplay2D.HideAvatar();
            }

            // The pass yields once and resumes after the current frame has rendered.
            yield return new WaitForEndOfFrame();
        }


        private void OnPoseLandmarksOutput(object stream, OutputEventArgs<NormalizedLandmarkList> landmarksList)
        {
            // Null-conditional access makes a null output, value or list give null, and null > 0
            // is false, so those cases count as a missed detection.
            if (landmarksList?.value?.Landmark?.Count() > 0)
            {
                m_NumberOfDetectionTimeouts = 0;
                m_PoseLandmarks = ProcessPoseLandmarks(landmarksList.value.Landmark);
            }
            else
            {
                m_NumberOfDetectionTimeouts++;
            }
        }

        private void OnFaceLandmarksOutput(object stream, OutputEventArgs<NormalizedLandmarkList> landmarksList)
        {
            // When there are face landmarks, they are passed to ProcessHeadLandmarks together with
            // the current pose array, and the result replaces that array; an empty output keeps
            // the array as it is and leaves the timeout counter unchanged.
            m_PoseLandmarks = landmarksList?.value?.Landmark?.Count() > 0
                ? ProcessHeadLandmarks(landmarksList.value.Landmark, m_PoseLandmarks)
                : m_PoseLandmarks;
        }

        private void OnLeftHandLandmarksOutput(object stream, OutputEventArgs<NormalizedLandmarkList> landmarksList)
        {
            if (landmarksList?.value?.Landmark?.Count() > 0)
            {
                // Each hand is processed relative to the current pose wrist; an empty output sets
                // the field to null, so ImageProcess keeps the pose wrist for that side.
                m_LeftHandLandmarks =
                    ProcessHandLandmark(landmarksList.value.Landmark, m_PoseLandmarks[(int) PoseLandmark.LEFT_WRIST]);
            }
            else
            {
                m_LeftHandLandmarks = null;
            }
        }

        private void OnRightHandLandmarksOutput(object stream, OutputEventArgs<NormalizedLandmarkList> landmarksList)
        {
            if (landmarksList?.value?.Landmark?.Count() > 0)
            {
                m_RightHandLandmarks =
                    ProcessHandLandmark(landmarksList.value.Landmark,
                        m_PoseLandmarks[(int) PoseLandmark.RIGHT_WRIST]);
            }
            else
            {
                m_RightHandLandmarks = null;
            }
        }
    }
}
