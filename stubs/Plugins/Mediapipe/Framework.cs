// Stand-in of MediaPipe's framework values (Status, Timestamp, packets, side packets, ImageFrame) as the program uses them.
using System;
using System.Collections.Generic;

namespace Mediapipe
{
    /// <summary>The outcome of a graph call; <see cref="AssertOk"/> throws when it failed.</summary>
    public sealed class Status : IDisposable
    {
        readonly string m_Code;
        readonly string m_Message;

        internal Status(string code = null, string message = null)
        {
            m_Code = code;
            m_Message = message;
        }

        public static Status FailedPrecondition(string message) => new Status("FAILED_PRECONDITION", message);
        internal static Status InvalidArgument(string message) => new Status("INVALID_ARGUMENT", message);

        public bool Ok() => m_Code == null;

        public void AssertOk()
        {
            if (!Ok())
            {
                throw new InvalidOperationException(ToString());
            }
        }

        public override string ToString() => Ok() ? "OK" : $"{m_Code}: {m_Message}";

        public void Dispose()
        {
        }
    }

    /// <summary>A time in microseconds; input packets need strictly increasing ones.</summary>
    public sealed class Timestamp
    {
        internal readonly long Microseconds;

        public Timestamp(long microseconds)
        {
            Microseconds = microseconds;
        }

        public static Timestamp Unset() => new Timestamp(long.MinValue);
    }

    public abstract class Packet<TValue>
    {
        readonly TValue m_Value;
        internal readonly Timestamp Timestamp;

        protected Packet(TValue value, Timestamp timestamp)
        {
            m_Value = value;
            Timestamp = timestamp ?? Timestamp.Unset();
        }

        public TValue Get() => m_Value;
    }

    public class ImageFramePacket : Packet<ImageFrame>
    {
        public ImageFramePacket(ImageFrame value, Timestamp timestamp) : base(value, timestamp)
        {
        }
    }

    public class NormalizedLandmarkListPacket : Packet<NormalizedLandmarkList>
    {
        public NormalizedLandmarkListPacket(NormalizedLandmarkList value, Timestamp timestamp) : base(value, timestamp)
        {
        }
    }

    public class IntPacket : Packet<int>
    {
        public IntPacket(int value) : base(value, null)
        {
        }
    }

    public class BoolPacket : Packet<bool>
    {
        public BoolPacket(bool value) : base(value, null)
        {
        }
    }

    /// <summary>The named packets a graph run starts with.</summary>
    public class SidePacket
    {
        readonly Dictionary<string, object> m_Packets = new Dictionary<string, object>();

        public void Emplace<TValue>(string name, Packet<TValue> packet) => m_Packets[name] = packet;

        internal bool Has(string name) => m_Packets.ContainsKey(name);

        internal TValue Get<TValue>(string name) => m_Packets.TryGetValue(name, out var packet) ? ((Packet<TValue>)packet).Get() : default;
    }

    /// <summary>
    /// An SRGBA image, 4 bytes a pixel, rows in the order given: a texture's rows come bottom row first, so MediaPipe
    /// sees the picture upside down unless the graph flips its input.
    /// </summary>
    public class ImageFrame
    {
        internal readonly int Width;
        internal readonly int Height;
        internal readonly byte[] PixelData;

        internal ImageFrame(int width, int height, byte[] pixelData)
        {
            Width = width;
            Height = height;
            PixelData = pixelData;
        }
    }
}
