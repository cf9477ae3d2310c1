using System.Collections.Generic;

using CYTATOR.Syverio;
using CYTATOR.Syverio.camera;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Tools;
using CYTATOR.Syverio.UI;

using UnityEngine;
using UnityEngine.UI;

namespace CYTATOR.SyverioLive.Tools
{
    /// <summary>
    /// Each frame, draws the signed angle from a direction of Reference to a direction of this
    /// transform, measured about a normal taken from Reference. It shows this as an arc with a
    /// label, and optionally as a graduated circle.
    /// </summary>
    public class BiomechaDrawer : MonoBehaviour
    {
        /// <summary>
        /// Select the Reference direction of the normal to the interested plane
        /// </summary>
        [Tooltip("Select the Reference direction of the normal to draw on the interested plane.")]
        public Vector3Extension.VectorDirection NormalVector = Vector3Extension.VectorDirection.Forward;

        #region Parameters from the inspector

        [Header("Transform of reference")]
        /// <summary>
        /// Transform of reference
        /// </summary>
        [Tooltip("Select the transform you want to use as reference")]
        public Transform Reference;

        /// <summary>
        /// Select the Reference direction you want to compute angles from
        /// </summary>
        [Tooltip("Select the Reference direction you want to compute angles from")]
        public Vector3Extension.VectorDirection FromVector;

        /// <summary>
        /// Select the transform direction you want to compute angles to
        /// </summary>
        [Tooltip("Select the transform direction you want to compute angles to")]
        public Vector3Extension.VectorDirection ToVector;

        [Header("Draw configuration")]
        /// <summary>
        /// Draw the angle ARC
        /// </summary>
        [Tooltip("Draw the angle arc when it's true")]
        public bool DrawAngle = true;

        /// <summary>
        /// Draw base gizmo for references
        /// </summary>
        [Tooltip("Draw the gizmos when it's true")]
        public bool DrawBase = false;

        /// <summary>
        /// Draw the full circle
        /// </summary>
        [Tooltip("Draw the Circle zone when it's true")]
        public bool DrawFullCircle = false;

        #endregion

        /// <summary>
        /// Step between graduations.
        /// Set Grat value
        /// </summary>
        public uint Grad
        {
            get
            {
                return grad;
            }
            set
            {
                // The step is kept between 5 and 90 degrees, so 360 / Grad gives 4 to 72
                // divisions. 72 is the number of graduation texts created in Awake. For example,
                // Grad 30 gives 12 labels.
                grad = (uint)Mathf.Clamp(value, 5, 90);
            }
        }

        /// <summary>
        /// The duration the rays stay before clearing
        /// </summary>
        [Tooltip("The duration the rays stay before clearing")]
        public float Trace = 0.002f;

        /// <summary>
        /// Number of points wich draw the arc
        /// </summary>
        [Tooltip("Number of points used to draw the arc")]
        public int Points = 100;

        /// <summary>
        /// Width of the arc
        /// </summary>
        [Tooltip("The width of the arc")]
        public float Width = 2f;

        /// <summary>
        /// Radius of the arc, x and y used
        /// </summary>
        [Tooltip("The radius of the arc, used for x and y")]
        public float Radius = 0.5f;

        /// <summary>
        /// Set the start value, and move the end value to offset + angle
        /// </summary>
        [Tooltip("Set the start value, and move the end value to offset + angle.")]
        public float Offset;

        /// <summary>
        /// Prefab to use when display angle
        /// </summary>
        public Text TextPrefab;

        /// <summary>
        /// Right color
        /// </summary>
        public Color rightColor = SyverioColor.RightVectorColor;
        /// <summary>
        /// Up color
        /// </summary>
        public Color upColor = SyverioColor.UpVectorColor;
        /// <summary>
        /// Forward color
        /// </summary>
        public Color forwardColor = SyverioColor.ForwardVectorColor;

        #region Debug vars

        [Header("Debug infos")]
        /// <summary>
        /// Current condering method
        /// </summary>
        public AngleComputing Method;

        /// <summary>
        /// Output angle to watch on the DrawerInspector
        /// </summary>
        public float Angle;

        /// <summary>
        /// Direction of the reference the angle is computed from
        /// </summary>
        private Vector3 fromAngle;

        /// <summary>
        /// Direction of the transform the angle is computed to
        /// </summary>
        private Vector3 toAngle;

        /// <summary>
        /// Direction of the reference normal to the interested plane.
        /// </summary>
        private Vector3 normalAngle;

        #endregion

        #region Drawing & Display vars

        /// <summary>
        /// Vector line used to draw an arc
        /// </summary>
        private VectorLine arc;

        /// <summary>
        /// Vector line used to draw a circle
        /// </summary>
        private VectorLine circle;

        /// <summary>
        /// Canvas to display angle
        /// </summary>
        private Canvas angleCanvas;
        /// <summary>
        /// Unique canvas displaying graduations
        /// </summary>
        private Canvas graduationCanvas;

        /// <summary>
        /// Text to write the angle
        /// </summary>
        private Text angleText;
        /// <summary>
        /// Graduation texts
        /// </summary>
        private List<Text> graduations;
        /// <summary>
        /// Number of graduations labelled, so the labels are set again only when Grad changes
        /// </summary>
        private uint labelledGraduations;
        #endregion

        #region Unity Methods

        private void Awake()
        {
            // Falls back to the parent transform. On a root object this stays null, and the
            // per-frame reads of Reference depend on it.
            if (!Reference)
            {
                Reference = transform.parent;
            }

            // This only logs and does not return: the text setup below still instantiates from the
            // prefab.
            if (!TextPrefab)
            {
                Debug.LogError("BiomechaDrawer: missing TextPrefab reference.");
            }

            // The list size is only a capacity, so the lines start empty. MakeArc and MakeCircle
            // fill them each frame.
            arc = new VectorLine("Arc3D", new List<Vector3>(Points), Width);
            arc.Draw3DAuto();
            circle = new VectorLine("Circle3D", new List<Vector3>(Points), Width);
            // The circle stays black, while the arc takes its colour from NormalVector every
            // frame.
            circle.color = Color.black;
            circle.Draw3DAuto();

            //Initialization of angle display
            angleCanvas = new GameObject("3DCanvas", typeof(Canvas)).GetComponent<Canvas>();
            // A world-space canvas one unit square, so it can be placed directly at points on the
            // arc in scene units.
            angleCanvas.renderMode = RenderMode.WorldSpace;
            angleCanvas.GetComponent<RectTransform>().sizeDelta = Vector2.one;

            //Initialization of graduations display
            graduationCanvas = Instantiate(angleCanvas);
            graduationCanvas.name = "CircleGraduations";

            // 72 slots cover the smallest step, 360 / 5. All are created up front and only the
            // first 360 / Grad are shown. Names use the Grad value at Awake time.
            graduations = new List<Text>(72);
            for (int i = 0; i < graduations.Capacity; i++)
            {
                Text grad = InitializeText(string.Format("Grad{0}", i * Grad));
                // Set before parenting. SetParent keeps the world pose, so each text stays at the
                // world origin until DrawCircle moves it.
                grad.transform.localPosition = Vector3.zero;
                grad.transform.localRotation = Quaternion.identity;
                grad.transform.SetParent(graduationCanvas.transform);
                grad.color = Color.black;
                graduations.Add(grad);
            }

            angleText = InitializeText("Angle");
            angleText.transform.SetParent(angleCanvas.transform);
        }

        private void OnEnable()
        {
            // Awake has already run, so the lines and canvases exist here.
            arc.active = true;
            circle.active = true;

            angleCanvas.gameObject.SetActive(true);
            graduationCanvas.gameObject.SetActive(true);
        }

        private void Update()
        {
            DebugDraw();
            GameDraw();
        }

        private void OnDisable()
        {
            arc.active = false;
            circle.active = false;

            // Skipped while the application quits, when the canvas objects may already be
            // destroyed.
            if (!SyverioController.ApplicationQuitting)
            {
                angleCanvas.gameObject.SetActive(false);
                graduationCanvas.gameObject.SetActive(false);
            }
        }

        private void OnValidate()
        {
            // Passes the serialized field through the setter, so inspector edits are clamped to
            // 5..90 as well.
            Grad = grad;
        }

        #endregion

        #region Private compute & display Methods

        /// <summary>
        /// Instanced a text element from the prefab
        /// </summary>
        /// <param name="text">Default ttext on it</param>
        /// <returns>Instancied text</returns>
        private Text InitializeText(string text = "")
        {
            // Empty or blank names become "grad".
            if(string.IsNullOrWhiteSpace(text))
            {
                text = "grad";
            }
            Text t = Instantiate(TextPrefab);
            t.text = text;
            return t;
        }

        /// <summary>
        /// Selects the corresponding color for a direction
        /// </summary>
        /// <param name="dir">direction selected</param>
        /// <returns>Corresponding color</returns>
        private Color VectorColor(Vector3Extension.VectorDirection dir)
        {
            switch (dir)
            {
                case Vector3Extension.VectorDirection.Right:
                case Vector3Extension.VectorDirection.ReverseRight:
                    return rightColor;
                case Vector3Extension.VectorDirection.Up:
                case Vector3Extension.VectorDirection.ReverseUp:
                    return upColor;
                case Vector3Extension.VectorDirection.Forward:
                case Vector3Extension.VectorDirection.ReverseForward:
                    return forwardColor;
                default:
                    return Color.black;
            }
        }

        /// <summary>
        /// Draws an arc from a line.
        /// </summary>
        /// <param name="lineArc">A vector line set as TRS</param>
        /// <param name="upOrigin">Vector from reference to target in the interested plane</param>
        /// <param name="angle">Angle of the two</param>
        /// <param name="offset">An offset to apply on drawing</param>
        private void DrawArc(VectorLine lineArc, Vector3 upOrigin, float angle, float offset = 0f)
        {
            if (DrawAngle)
            {
                // The start bound goes before the end bound, so for a negative angle the bounds
                // swap. For example, angle -40 with offset 10 draws from -30 to 10.
                if (angle > 0)
                {
                    lineArc.MakeArc(transform.position, upOrigin, Radius, Radius, offset, angle + offset);
                }
                else
                {
                    lineArc.MakeArc(transform.position, upOrigin, Radius, Radius, angle + offset, offset);
                }

                // One radius at each end of the arc: at its start, and at its end (the angle's magnitude
                // lies past the arc's length).
                VectorLine.SetLine3D(lineArc.color, Trace, transform.position, lineArc.GetPoint3D(0));
                VectorLine.SetLine3D(lineArc.color, Trace, transform.position, lineArc.GetPoint3D(Mathf.Abs(angle)));

                // "N" gives two decimals with culture group separators, e.g. 37.5 shows as
                // "37.50".
                angleText.text = angle.ToString("N");
                angleText.color = lineArc.color;
                angleCanvas.transform.position = lineArc.GetPoint3D(angle);

                // LookAt turns the label's forward axis toward the camera each frame.
                angleCanvas.transform.LookAt(MonoBehaviourSingleton<MainCameraController>.Instance.transform ?? Camera.main.transform);

                lineArc.active = true;
                angleCanvas.gameObject.SetActive(true);
            }
            else
            {
                lineArc.active = false;
                angleCanvas.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Draws a circle with graduations.
        /// </summary>
        /// <param name="origin">Intersection between the reference vectors.</param>
        /// <param name="normal">Vector normal to the interested plane.</param>
        /// <param name="offset">An Offset.</param>
        private void DrawCircle(Vector3 origin, Vector3 normal, float offset = 0f)
        {
            if (DrawFullCircle)
            {
                // Integer division: Grad 30 gives 12, while Grad 7 gives 51, covering 357 degrees.
                uint division = 360 / Grad;
                if (labelledGraduations != division)
                {
                    labelledGraduations = division;
                    foreach (Text grad in graduations)
                    {
                        grad.gameObject.SetActive(false);
                    }
                    for (int i = 0; i < division; i++)
                    {
                        Text grad = graduations[i];
                        // Labels above 180 are shown as negatives, so they read -180..180 like the
                        // arc angle. For example, with step 30, 210 shows as -150.
                        grad.text = (i * Grad <= 180 ? i * Grad : i * Grad - 360).ToString("N");
                        grad.gameObject.SetActive(true);
                    }
                }

                circle.active = true;
                // The circle is built from 16 segments.
                circle.MakeCircle(origin, normal, Radius, 16, offset);

                graduationCanvas.gameObject.SetActive(true);
                graduationCanvas.transform.position = transform.position;
                graduationCanvas.transform.LookAt(MonoBehaviourSingleton<MainCameraController>.Instance.transform ?? Camera.main.transform);


                for (int i = 0; i < graduations.Count; i++)
                {
                    graduations[i].GetComponent<RectTransform>().position = circle.GetPoint3D(i * Grad * Mathf.Deg2Rad * Radius);
                }
            }
            else
            {
                circle.active = false;
                graduationCanvas.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Draw direction gizmo and transform gizmo
        /// </summary>
        private void DrawGizmo()
        {
            if (DrawBase)
            {
                VectorLine.SetRay(rightColor, Trace, Reference.position, Reference.right);
                VectorLine.SetRay(upColor, Trace, Reference.position, Reference.up);
                VectorLine.SetRay(forwardColor, Trace, Reference.position, Reference.forward);

                VectorLine.SetRay(rightColor, Trace, transform.position, transform.right);
                VectorLine.SetRay(upColor, Trace, transform.position, transform.up);
                VectorLine.SetRay(forwardColor, Trace, transform.position, transform.forward);
            }
        }

        /// <summary>
        /// The debug draws from the vectors
        /// </summary>
        private void DebugDraw()
        {
            if (DrawBase)
            {
                Debug.DrawRay(transform.position, transform.right, Color.red);
                Debug.DrawRay(transform.position, transform.up, Color.green);
                Debug.DrawRay(transform.position, transform.forward, Color.blue);

                Debug.DrawRay(Reference.position, Reference.right, Color.red);
                Debug.DrawRay(Reference.position, Reference.up, Color.green);
                Debug.DrawRay(Reference.position, Reference.forward, Color.blue);
            }
        }

        /// <summary>
        /// The gizmos draws from the vectors
        /// </summary>
        private void GameDraw()
        {
            DrawGizmo();

            // Directions are recomputed every frame from the current orientations.
            fromAngle = TransformExtension.Direction(Reference, FromVector);
            toAngle = TransformExtension.Direction(transform, ToVector);
            normalAngle = TransformExtension.Direction(Reference, NormalVector);

            VectorLine.SetRay(VectorColor(FromVector), Trace, transform.position, fromAngle);
            VectorLine.SetRay(VectorColor(ToVector), Trace, transform.position, toAngle);

            switch (Method)
            {
                // SignedAngle gives -180..180, with the sign following rotation about normalAngle.
                case AngleComputing.VectorProduct:
                    Angle = Vector3.SignedAngle(fromAngle, toAngle, normalAngle);
                    break;
                case AngleComputing.VectorProjection:
                    Angle = Vector3.SignedAngle(fromAngle, toAngle, normalAngle);
                    break;
                case AngleComputing.LocalRotation:
                    Angle = LocalAxisRotation();
                    break;
                default:
                    Angle = 0;
                    break;
            }

            arc.color = VectorColor(NormalVector);
            DrawArc(arc, normalAngle, Angle, Offset);
            DrawCircle(transform.position, normalAngle, Offset);
        }

        /// <summary>
        /// Rotation from local axis
        /// </summary>
        /// <returns>The angle between reference and target according to the local axis</returns>
        private float LocalAxisRotation()
        {
            float result = 0f;
            // Exact vector equality, so this matches only when toAngle is precisely one axis of
            // this transform. Any other direction leaves the result at 0.
            if (toAngle.Equals(transform.right))
            {
                // localEulerAngles lie in 0..360, so the reversed axes give -360..0. For example,
                // 30 on -right becomes -30.
                result = transform.localEulerAngles.x;
            }
            else if (toAngle.Equals(-transform.right))
            {
                result = -transform.localEulerAngles.x;
            }
            else if (toAngle.Equals(transform.up))
            {
                result = transform.localEulerAngles.y;
            }
            else if (toAngle.Equals(-transform.up))
            {
                result = -transform.localEulerAngles.y;
            }
            else if (toAngle.Equals(transform.forward))
            {
                result = transform.localEulerAngles.z;
            }
            else if (toAngle.Equals(-transform.forward))
            {
                result = -transform.localEulerAngles.z;
            }

            return result;
        }

        #endregion
        /// <summary>
        /// Grat value
        /// </summary>
        [SerializeField]
        private uint grad = 30;
    }
}
