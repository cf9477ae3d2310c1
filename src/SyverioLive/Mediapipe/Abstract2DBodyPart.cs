/*
 * Base for one drawn group of 2D polylines. Each int[] in Patterns lists landmark indices, and
 * CreateLines makes one continuous line per pattern. Draw shows the lines and sets their width,
 * then subclasses copy landmark points into them with DrawLine and redraw. CreateLines must run
 * before any other member, since the rest read m_Lines.
 */
using CYTATOR.Syverio.Ergo;
using CYTATOR.Syverio.Tools;
using System.Linq;
using UnityEngine;

namespace CYTATOR.SyverioLive.Mediapipe
{

    public abstract class Abstract2DBodyPart
    {
        protected System.Collections.Generic.List<VectorLine> m_Lines;

        /// <summary>
        /// Read once per CreateLines; the order of its entries fixes which index in m_Lines draws
        /// which pattern.
        /// </summary>
        protected abstract int[][] Patterns { get; }
        public abstract void UpdateColors(AvatarColorLevels colorLevels);

        public virtual void CreateLines()
        {
            m_Lines = Patterns.Select(pattern => new VectorLine(string.Empty,
                new System.Collections.Generic.List<Vector2>(pattern.Length), 0f, LineType.Continuous, Joins.Weld)).ToList();
            m_Lines.ForEach(line => line.texture = Texture2D.whiteTexture);
        }

        public virtual void DestroyLines()
        {
            VectorLine.Destroy(m_Lines);
        }

        public virtual void ResizeLines(Canvas screenCanvas)
        {
            m_Lines.ForEach(line => ResizeLine(screenCanvas, line));
        }

        protected void ResizeLine(Canvas screenCanvas, VectorLine line)
        {
            line.SetCanvas(screenCanvas);
            // Anchoring both corners at (0, 1) pins each line to the canvas's top-left corner, so
            // point coordinates are offsets from that corner.
            line.rectTransform.anchorMax = Vector2.up;
            line.rectTransform.anchorMin = Vector2.up;
            line.rectTransform.anchoredPosition = Vector2.zero;
            line.rectTransform.localScale = Vector3.one;
        }

        private void UpdateWidth(float width)
        {
            foreach (var line in m_Lines)
            {
                line.lineWidth = width;
                // Caps follow at half the width, e.g. a width of 8 gives caps of 4.
                line.capLength = width / 2;
            }
        }

        public virtual void Draw(Landmarks landmarks, float lineWidth)
        {
            // Only the first line is checked as a sign for the whole group, so parts hidden by
            // Hide reappear on the first Draw after their landmarks return.
            if (m_Lines.Count > 0 && !m_Lines[0].active)
            {
                Show();
            }

            UpdateWidth(lineWidth);
        }

        protected void DrawLine(VectorLine line, int[] pattern, Vector2[] landmarks)
        {
            var linePoints = line.points2;
            for (int i = 0; i < pattern.Length; i++)
            {
                linePoints[i] = landmarks[pattern[i]];
            }
        }

        public void Show() => Show(true);
        public void Hide() => Show(false);

        public virtual void Show(bool active)
        {
            foreach (var line in m_Lines)
            {
                line.active = active;
            }
        }
    }
}
