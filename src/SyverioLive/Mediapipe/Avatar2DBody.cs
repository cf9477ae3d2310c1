/*
 * Draws the torso, both legs and both arms as five polylines through pose landmark indices, and
 * colors each segment from bone color levels. The order of m_Patterns fixes m_Lines indices 0 to 4
 * as torso, right leg, left leg, right arm and left arm, and UpdateColors relies on that order.
 * CreateLines must come before UpdateColors or Draw.
 */
using CYTATOR.Syverio.Ergo;
using System.Collections.Generic;
using UnityEngine;

namespace CYTATOR.SyverioLive.Mediapipe
{
    public class Avatar2DBody : Abstract2DBodyPart
    {
        /// <summary>
        /// The torso closes its loop by returning to index 0.
        /// </summary>
        private static readonly int[] m_TorsoPattern = new int[] { 0, 1, 7, 6, 0 };
        /// <summary>
        /// Each leg ends back at its own third point, 11 or 10, closing a small loop at the end of
        /// the leg.
        /// </summary>
        private static readonly int[] m_RightLegPattern = new int[] { 7, 9, 11, 13, 15, 11 };
        private static readonly int[] m_LeftLegPattern = new int[] { 6, 8, 10, 12, 14, 10 };
        private static readonly int[] m_RightArmPattern = new int[] { 1, 3, 5 };
        private static readonly int[] m_LeftArmPattern = new int[] { 0, 2, 4 };

        private readonly List<Color32> m_TorsoArticulationColors = new List<Color32>();
        private readonly List<Color32> m_LegsArticulationColors = new List<Color32>();
        private readonly List<Color32> m_ArmsArticulationColors = new List<Color32>();

        private readonly int[][] m_Patterns = new int[][] { m_TorsoPattern,
            m_RightLegPattern, m_LeftLegPattern, m_RightArmPattern, m_LeftArmPattern };

        protected override int[][] Patterns => m_Patterns;

        public override void CreateLines()
        {
            base.CreateLines();
            // One color per segment, which is one fewer than the points: 4 for the torso, 5 for a
            // leg and 2 for an arm, matching the highest indices UpdateColors writes. The leg and
            // arm lists are shared by both sides and sized from the left patterns, which are as
            // long as the right ones.
            m_TorsoArticulationColors.EnsureCount(m_TorsoPattern.Length - 1);
            m_LegsArticulationColors.EnsureCount(m_LeftLegPattern.Length - 1);
            m_ArmsArticulationColors.EnsureCount(m_LeftArmPattern.Length - 1);
        }

        public override void UpdateColors(AvatarColorLevels colorLevels)
        {
            Color spine1 = colorLevels.GetBoneColor(ColoredBone.Spine1);
            Color spine = colorLevels.GetBoneColor(ColoredBone.Spine);

            // Segments 0-1, 1-7, 7-6 and 6-0 alternate between the two spine colors.
            m_TorsoArticulationColors[0] = spine1;
            m_TorsoArticulationColors[1] = spine;
            m_TorsoArticulationColors[2] = spine1;
            m_TorsoArticulationColors[3] = spine;

            m_Lines[0].SetColors(m_TorsoArticulationColors);

            Color footColor = colorLevels.GetBoneColor(ColoredBone.RightFoot);
            // Segments 7-9, 9-11 and 11-13 take the upper leg, lower leg and heel colors; 13-15
            // and the closing 15-11 both take the foot color.
            m_LegsArticulationColors[0] = colorLevels.GetBoneColor(ColoredBone.RightUpperLeg);
            m_LegsArticulationColors[1] = colorLevels.GetBoneColor(ColoredBone.RightLowerLeg);
            m_LegsArticulationColors[2] = colorLevels.GetBoneColor(ColoredBone.RightHeel);
            m_LegsArticulationColors[3] = footColor;
            m_LegsArticulationColors[4] = footColor;

            m_Lines[1].SetColors(m_LegsArticulationColors);

            // The same list is refilled for the left leg after the right leg's line has been given
            // its colors.
            footColor = colorLevels.GetBoneColor(ColoredBone.LeftFoot);
            m_LegsArticulationColors[0] = colorLevels.GetBoneColor(ColoredBone.LeftUpperLeg);
            m_LegsArticulationColors[1] = colorLevels.GetBoneColor(ColoredBone.LeftLowerLeg);
            m_LegsArticulationColors[2] = colorLevels.GetBoneColor(ColoredBone.LeftHeel);
            m_LegsArticulationColors[3] = footColor;
            m_LegsArticulationColors[4] = footColor;

            m_Lines[2].SetColors(m_LegsArticulationColors);

            m_ArmsArticulationColors[0] = colorLevels.GetBoneColor(ColoredBone.RightUpperArm);
            m_ArmsArticulationColors[1] = colorLevels.GetBoneColor(ColoredBone.RightLowerArm);

            m_Lines[3].SetColors(m_ArmsArticulationColors);

            m_ArmsArticulationColors[0] = colorLevels.GetBoneColor(ColoredBone.LeftUpperArm);
            m_ArmsArticulationColors[1] = colorLevels.GetBoneColor(ColoredBone.LeftLowerArm);

            m_Lines[4].SetColors(m_ArmsArticulationColors);
        }

        public override void Draw(Landmarks landmarks, float lineWidth)
        {
            // Without pose landmarks the lines are hidden and no landmark index is read.
            if (landmarks.PoseLandmarks == null)
            {
                Hide();
                return;
            }

            base.Draw(landmarks, lineWidth);

            for (int i = 0; i < m_Patterns.Length; i++)
            {
                DrawLine(m_Lines[i], m_Patterns[i], landmarks.PoseLandmarks);
                m_Lines[i].Draw();
            }
        }
    }
}
