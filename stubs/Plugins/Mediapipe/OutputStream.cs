// Stand-in of the MediaPipe plugin's OutputStream: an output stream of a CalculatorGraph, polled or listened to.
using System;
using System.Collections.Generic;

namespace Mediapipe
{
    public class OutputEventArgs<TValue> : EventArgs
    {
        public readonly TValue value;

        public OutputEventArgs(TValue value)
        {
            this.value = value;
        }
    }

    interface IOutputStream
    {
        string Name { get; }
        void Push(object packet);
    }

    /// <summary>
    /// The graph gives the stream its outputs in timestamp order while it processes an input (inside
    /// AddPacketToInputStream): listeners are told at once; after StartPolling the outputs also queue for TryGetNext.
    /// An output with no value (a timestamp with nothing found) is only given when timestamp bounds are observed.
    /// </summary>
    public class OutputStream<TPacket, TValue> : IOutputStream where TPacket : Packet<TValue>
    {
        readonly CalculatorGraph m_Graph;
        readonly string m_StreamName;
        readonly bool m_ObserveTimestampBounds;
        readonly Queue<TPacket> m_Queue = new Queue<TPacket>();
        EventHandler<OutputEventArgs<TValue>> m_Listeners;
        bool m_Polling;
        bool m_Closed;
        long m_LastTimestampMicrosec;

        /// <summary>Made before the graph is initialized, which then checks that its config has the stream.</summary>
        public OutputStream(CalculatorGraph calculatorGraph, string streamName, bool observeTimestampBounds = false, long timeoutMicrosec = 0)
        {
            m_Graph = calculatorGraph;
            m_StreamName = streamName;
            m_ObserveTimestampBounds = observeTimestampBounds;
            calculatorGraph.AddOutputStream(this);
        }

        string IOutputStream.Name => m_StreamName;

        public Status StartPolling()
        {
            if (m_Graph.IsRunning)
            {
                return Status.FailedPrecondition($"{m_StreamName}: polling must start before the graph runs");
            }
            m_Polling = true;
            return new Status();
        }

        public void AddListener(EventHandler<OutputEventArgs<TValue>> listener) => m_Listeners += listener;

        public void RemoveListener(EventHandler<OutputEventArgs<TValue>> listener) => m_Listeners -= listener;

        /// <summary>The next output in order, if one came since the last call.</summary>
        public bool TryGetNext(out TValue value)
        {
            if (m_Queue.Count == 0)
            {
                value = default;
                return false;
            }
            var packet = m_Queue.Dequeue();
            m_LastTimestampMicrosec = packet.Timestamp.Microseconds;
            value = packet.Get();
            return true;
        }

        /// <summary>
        /// When no output was taken for more than <paramref name="timeoutMicrosec"/> before
        /// <paramref name="currentTimestampMicrosec"/>, the wait starts again from now; true when it does.
        /// </summary>
        public bool ResetTimestampIfTimedOut(long currentTimestampMicrosec, long timeoutMicrosec)
        {
            if (currentTimestampMicrosec - m_LastTimestampMicrosec <= timeoutMicrosec)
            {
                return false;
            }
            m_LastTimestampMicrosec = currentTimestampMicrosec;
            return true;
        }

        public void Close()
        {
            m_Closed = true;
            m_Queue.Clear();
            m_Listeners = null;
        }

        void IOutputStream.Push(object output)
        {
            var packet = (TPacket)output;
            if (m_Closed || (!m_ObserveTimestampBounds && IsEmpty(packet.Get())))
            {
                return;
            }
            if (m_Polling)
            {
                m_Queue.Enqueue(packet);
            }
            m_Listeners?.Invoke(this, new OutputEventArgs<TValue>(packet.Get()));
        }

        static bool IsEmpty(TValue value) => value == null || value is NormalizedLandmarkList list && list.Landmark.Count == 0;
    }
}
