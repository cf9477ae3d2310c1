using System;
using UnityEngine;

namespace CYTATOR.Syverio.Labeling.UI
{
    /// <summary>
    /// The abscissa of a timeline: its zoom slider gives the visible part of the take, as fractions of its
    /// duration.
    /// </summary>
    public class AbscissaConfiguration : MonoBehaviour
    {
        public HorizontalDraggableRange ZoomSlider;
    }

    /// <summary>
    /// A range of two handles between 0 and 1, the minimum never above the maximum.
    /// </summary>
    public class HorizontalDraggableRange : MonoBehaviour
    {
        public class Handle
        {
            private readonly Func<float, float> m_Clamp;
            private float m_Value;

            internal Handle(float value, Func<float, float> clamp)
            {
                m_Value = value;
                m_Clamp = clamp;
            }

            public float Value
            {
                get => m_Value;
                set => m_Value = m_Clamp(value);
            }
        }

        public Handle MinimumHandle { get; }
        public Handle MaximumHandle { get; }

        public HorizontalDraggableRange()
        {
            MinimumHandle = new Handle(0f, value => Mathf.Clamp(value, 0f, MaximumHandle.Value));
            MaximumHandle = new Handle(1f, value => Mathf.Clamp(value, MinimumHandle.Value, 1f));
        }
    }
}
