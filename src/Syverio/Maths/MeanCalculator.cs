using System.Collections.Generic;
using System.Linq;

namespace CYTATOR.Syverio.Maths
{
    /// <summary>
    /// Moving mean of the last values added (at most size of them).
    /// </summary>
    public class MeanCalculator
    {
        private readonly int m_Size;
        private readonly Queue<float> m_Values = new Queue<float>();

        public MeanCalculator(int size)
        {
            m_Size = size;
        }

        /// <summary>
        /// 0 while no value was added.
        /// </summary>
        public float Mean => m_Values.Count == 0 ? 0f : m_Values.Average();

        public void Add(float value)
        {
            m_Values.Enqueue(value);
            while (m_Values.Count > m_Size)
            {
                m_Values.Dequeue();
            }
        }

        public void Reset()
        {
            m_Values.Clear();
        }
    }
}
