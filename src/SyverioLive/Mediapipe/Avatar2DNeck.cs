/*
 * Draws the neck as one two-point line, colored as the head, from the midpoint between the
 * shoulders to the midpoint between the two head reference landmarks.
 */
using CYTATOR.Syverio.Ergo;
using UnityEngine;

namespace CYTATOR.SyverioLive.Mediapipe
{
    public class Avatar2DNeck : Abstract2DBodyPart
    {
        /// <summary>
        /// Only the point count matters; Draw writes both points directly and never reads the
        /// pattern's indices.
        /// </summary>
        protected override int[][] Patterns => new int[][] { new int[2] };

        public override void Draw(Landmarks landmarks, float lineWidth)
        {
            if (landmarks.PoseLandmarks == null)
            {
                Hide();
                return;
            }
            base.Draw(landmarks, lineWidth);

            var linePoints = m_Lines[0].points2;
            // Averaging gives the midpoint, e.g. shoulders at (100, 50) and (200, 70) give (150,
            // 60).
            linePoints[0] = (landmarks.PoseLandmarks[(int)PoseLandmark.RIGHT_SHOULDER] + landmarks.PoseLandmarks[(int)PoseLandmark.LEFT_SHOULDER]) / 2;
            linePoints[1] = (landmarks.PoseLandmarks[(int)PoseLandmark.LEFT_HEAD_REFERENCE] + landmarks.PoseLandmarks[(int)PoseLandmark.RIGHT_HEAD_REFERENCE]) / 2;

            m_Lines[0].Draw();
        }

        public override void UpdateColors(AvatarColorLevels colorLevels)
        {
            m_Lines[0].SetColor(colorLevels.GetBoneColor(ColoredBone.Head));
        }
    }
}
