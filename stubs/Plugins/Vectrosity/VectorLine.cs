// Stand-in of the Vectrosity line library (a renderer): a line keeps its points, width and colours and computes arcs and circles; drawing only counts the draws.
using System.Collections.Generic;
using UnityEngine;

namespace CYTATOR.Syverio.Tools
{
    /// <summary>Continuous joins every point to the next; Discrete draws one segment per pair of points.</summary>
    public enum LineType { Continuous, Discrete, Points }

    public enum Joins { Fill, Weld, None }

    public class VectorLine
    {
        public string name;
        public LineType lineType;
        public Joins joins;
        public float lineWidth;
        public float capLength;
        public Texture texture;
        /// <summary>One colour per segment, as set by SetColor or SetColors.</summary>
        public readonly List<Color32> colors = new List<Color32>();
        /// <summary>Times Draw, Draw3D or Draw3DAuto were called (nothing is rendered).</summary>
        public int drawCount { get; private set; }
        public bool isAutoDrawing { get; private set; }

        private Color m_Color = Color.white;
        private bool m_Active = true;
        private GameObject m_GameObject;

        /// <summary>A list passed with Count 0 is filled with zero points up to its Capacity, since callers write by index.</summary>
        public VectorLine(string name, List<Vector2> points, float width, LineType lineType = LineType.Discrete, Joins joins = Joins.None)
            : this(name, width, lineType, joins) => points2 = Filled(points);

        public VectorLine(string name, List<Vector3> points, float width, LineType lineType = LineType.Discrete, Joins joins = Joins.None)
            : this(name, width, lineType, joins) => points3 = Filled(points);

        private VectorLine(string name, float width, LineType lineType, Joins joins)
        {
            this.name = name;
            lineWidth = width;
            this.lineType = lineType;
            this.joins = joins;
        }

        private static List<T> Filled<T>(List<T> points)
        {
            if (points.Count == 0)
            {
                while (points.Count < points.Capacity)
                    points.Add(default);
            }
            return points;
        }

        public List<Vector2> points2 { get; }
        public List<Vector3> points3 { get; }

        private int PointCount => points2 != null ? points2.Count : points3.Count;

        public int SegmentCount => lineType == LineType.Continuous ? Mathf.Max(0, PointCount - 1)
            : lineType == LineType.Discrete ? PointCount / 2 : PointCount;

        public Color color
        {
            get => m_Color;
            set => SetColor(value);
        }

        public void SetColor(Color color)
        {
            m_Color = color;
            colors.Clear();
            for (int i = 0; i < SegmentCount; i++)
                colors.Add(color);
        }

        public void SetColors(List<Color32> segmentColors)
        {
            colors.Clear();
            colors.AddRange(segmentColors);
        }

        public bool active
        {
            get => m_Active;
            set
            {
                m_Active = value;
                if (m_GameObject) m_GameObject.SetActive(value);
            }
        }

        /// <summary>The line's own object ("VectorLine name"), made on first use.</summary>
        public RectTransform rectTransform
        {
            get
            {
                if (!m_GameObject)
                {
                    m_GameObject = new GameObject("VectorLine " + name, typeof(RectTransform));
                    m_GameObject.SetActive(m_Active);
                }
                return m_GameObject.GetComponent<RectTransform>();
            }
        }

        public void SetCanvas(Canvas canvas) => rectTransform.SetParent(canvas.transform, false);

        public void Draw() => drawCount++;

        public void Draw3D() => drawCount++;

        /// <summary>The library then redraws the line every frame.</summary>
        public void Draw3DAuto()
        {
            isAutoDrawing = true;
            drawCount++;
        }

        public static void Destroy(List<VectorLine> lines)
        {
            foreach (var line in lines)
            {
                if (line != null && line.m_GameObject) Object.Destroy(line.m_GameObject);
            }
            lines.Clear();
        }

        /// <summary>A line through the points, shown for time seconds by the library; here it is only drawn once.</summary>
        public static VectorLine SetLine3D(Color color, float time, params Vector3[] points)
        {
            var line = new VectorLine("Line3D", new List<Vector3>(points), 1f, LineType.Continuous) { color = color };
            line.Draw3D();
            return line;
        }

        public static VectorLine SetRay(Color color, float time, Vector3 origin, Vector3 direction) =>
            SetLine3D(color, time, origin, origin + direction);

        /// <summary>Fills the line with an arc about origin in the plane normal to up, over its segments.</summary>
        public void MakeArc(Vector3 origin, Vector3 up, float xRadius, float yRadius, float startDegrees, float endDegrees) =>
            MakeArc(origin, up, xRadius, yRadius, startDegrees, endDegrees, SegmentCount);

        /// <summary>Sets the line to a circle of the given segments, its first point at pointRotation degrees.</summary>
        public void MakeCircle(Vector3 origin, Vector3 up, float radius, int segments, float pointRotation) =>
            MakeArc(origin, up, radius, radius, pointRotation, pointRotation + 360f, segments);

        /// <summary>
        /// 0 degrees lies along the world up (or forward when up is vertical) projected on the plane; angles turn
        /// about up as Quaternion.AngleAxis does. xRadius is across, yRadius along the 0 degree direction.
        /// </summary>
        private void MakeArc(Vector3 origin, Vector3 up, float xRadius, float yRadius, float startDegrees, float endDegrees, int segments)
        {
            Vector3 n = up.normalized;
            Vector3 reference = Mathf.Abs(n.y) < 0.99f ? Vector3.up : Vector3.forward;
            Vector3 v = (reference - n * Vector3.Dot(reference, n)).normalized;
            Vector3 u = Vector3.Cross(n, v);

            points3.Clear();
            for (int i = 0; segments > 0 && i <= segments; i++)
            {
                float a = Mathf.Deg2Rad * (startDegrees + (endDegrees - startDegrees) * i / segments);
                Vector3 p = origin + v * (yRadius * Mathf.Cos(a)) + u * (xRadius * Mathf.Sin(a));
                points3.Add(p);
                if (lineType == LineType.Discrete && i > 0 && i < segments)
                    points3.Add(p);
            }
        }

        /// <summary>The point at that distance along the line's segments (clamped to its ends).</summary>
        public Vector3 GetPoint3D(float distance)
        {
            int step = lineType == LineType.Discrete ? 2 : 1;
            for (int i = 0; i + 1 < points3.Count; i += step)
            {
                float length = Vector3.Distance(points3[i], points3[i + 1]);
                if (distance <= length)
                    return length > 0 ? Vector3.Lerp(points3[i], points3[i + 1], distance / length) : points3[i];
                distance -= length;
            }
            return points3.Count > 0 ? points3[points3.Count - 1] : Vector3.zero;
        }
    }
}
