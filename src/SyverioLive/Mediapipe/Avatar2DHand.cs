/*
 * Draws one hand as six polylines over hand landmark indices: a palm loop through the finger bases
 * and one line from each base out to a fingertip. All six lines share a single color. Subclasses
 * pick which landmark array and which bone color to use.
 */
using CYTATOR.Syverio.Ergo;
using UnityEngine;

namespace CYTATOR.SyverioLive.Mediapipe
{
    public abstract class Avatar2DHand : Abstract2DBodyPart
    {
        private static readonly int[] m_PalmPattern = new int[] { 0, 5, 9, 13, 17, 0 };
        private static readonly int[] m_ThumbPattern = new int[] { 0, 1, 2, 3, 4 };
        private static readonly int[] m_IndexFingerPattern = new int[] { 5, 6, 7, 8 };
        private static readonly int[] m_MiddleFingerPattern = new int[] { 9, 10, 11, 12 };
        private static readonly int[] m_RingFingerPattern = new int[] { 13, 14, 15, 16 };
        private static readonly int[] m_PinkyPattern = new int[] { 17, 18, 19, 20 };

        private readonly int[][] m_Patterns = new int[][] { m_PalmPattern,
            m_ThumbPattern, m_IndexFingerPattern, m_MiddleFingerPattern,
            m_RingFingerPattern, m_PinkyPattern };

        protected override int[][] Patterns => m_Patterns;

        protected void UpdateColors(Color color)
        {
            foreach (var line in m_Lines)
            {
                line.SetColor(color);
            }
        }

        /// <summary>
        /// This is a separate overload from the virtual Draw. Subclasses call the base Draw first,
        /// so the lines are shown and sized before points are copied here.
        /// </summary>
        protected void Draw(Vector2[] landmarks2d)
        {
            for (int i = 0; i < m_Patterns.Length; i++)
            {
                DrawLine(m_Lines[i], m_Patterns[i], landmarks2d);
                m_Lines[i].Draw();
            }
        }
    }
}
