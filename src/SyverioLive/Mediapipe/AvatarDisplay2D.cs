using CYTATOR.Syverio.Ergo;
using UnityEngine;

namespace CYTATOR.SyverioLive.Mediapipe
{
    public class AvatarDisplay2D : MonoBehaviour
    {
        private const float LINES_MAX_WIDTH = 15f;

        private RectTransform m_ScreenRectTransform;

        private Avatar2D m_Avatar;

        /// <summary>
        /// This must run before Initialize, Draw or UpdateColors, because they all use m_Avatar and
        /// the screen rect.
        /// </summary>
        public void Create2DBodyParts(RectTransform mediaScreen)
        {
            m_ScreenRectTransform = mediaScreen;
            m_ScreenRectTransform.GetAddComponent<Canvas>();

            m_Avatar = new Avatar2D(
                new Avatar2DBody(),
                new Avatar2DNeck());
        }

        public void UpdateColors(AvatarColorLevels colorLevels)
        {
            m_Avatar.UpdateColors(colorLevels);
        }

        public void Initialize()
        {
            var screenCanvas = m_ScreenRectTransform.GetComponent<Canvas>();
            m_Avatar.ResizeLines(screenCanvas);
        }

        void OnDestroy()
        {
            if (m_Avatar != null) m_Avatar.Clear();
        }

        public void Draw(Vector3[] poseLandmarks, Vector3[] leftHandLandmarks, Vector3[] rightHandLandmarks)
        {
            var landmarks = new Landmarks(poseLandmarks, leftHandLandmarks, rightHandLandmarks, m_ScreenRectTransform.rect.size);

            // The width scales with the distance between the shoulders and is clamped to
            // the range 3 to 15. For example, a distance of 200 gives 0.04 × 200 − 1 = 7. Without a
            // pose (its parts then hide) the hands take the smallest width.
            float poseDistance = landmarks.PoseLandmarks == null ? 0 : Vector2.Distance(landmarks.PoseLandmarks[(int)PoseLandmark.LEFT_SHOULDER], landmarks.PoseLandmarks[(int)PoseLandmark.RIGHT_SHOULDER]);
            float lineWidth = Mathf.Clamp(0.04f * poseDistance - 1, 3, LINES_MAX_WIDTH);

            m_Avatar.Draw(landmarks, lineWidth);
        }

        public void HideAvatar() => m_Avatar.Hide();
    }
}
