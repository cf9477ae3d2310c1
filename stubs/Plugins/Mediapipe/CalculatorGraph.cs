// Stand-in of MediaPipe's holistic CalculatorGraph: finds the landmarks as coloured markers in the frame.
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;
using Mediapipe.Unity;
using Mediapipe.Unity.CoordinateSystem;

namespace Mediapipe
{
    /// <summary>
    /// Runs the holistic graph of a config with the input stream <c>input_video</c>. No model can be had, so each
    /// landmark is found as a marker: pixels coloured (R, G, B) = (index % 256, 16 * stream + index / 256, 254) mark
    /// landmark <c>index</c> of stream 1 pose (33), 2 face (468), 3 left hand (21) or 4 right hand (21). A landmark is
    /// the centre of its marker pixels in the image after the input rotation and flips (x right, y down, 0..1, z 0);
    /// one not drawn is at (0, 0). A stream with no marker in the frame outputs an empty list.
    /// </summary>
    public class CalculatorGraph : IDisposable
    {
        const string INPUT_STREAM = "input_video";
        static readonly (string Name, int Count)[] s_LandmarkStreams =
        {
            ("pose_landmarks", 33), ("face_landmarks", 468), ("left_hand_landmarks", 21), ("right_hand_landmarks", 21),
        };
        /// <summary>The model files the holistic graph loads; {0} is the pose model of the model complexity.</summary>
        static readonly string[] s_ModelFiles =
        {
            "pose_detection.tflite", "pose_landmark_{0}.tflite", "face_detection_short_range.tflite", "face_landmark.tflite",
            "iris_landmark.tflite", "palm_detection_full.tflite", "hand_landmark_full.tflite", "hand_recrop.tflite", "handedness.txt",
        };
        static readonly string[] s_PoseModels = { "lite", "full", "heavy" };

        readonly List<IOutputStream> m_OutputStreams = new List<IOutputStream>();
        CalculatorGraphConfig m_Config;
        SidePacket m_SidePacket;
        bool m_Closed;
        long m_LastTimestampMicrosec = long.MinValue;

        internal bool IsRunning => m_SidePacket != null && !m_Closed;

        internal void AddOutputStream(IOutputStream stream) => m_OutputStreams.Add(stream);

        public Status Initialize(CalculatorGraphConfig config)
        {
            if (!config.InputStream.Contains(INPUT_STREAM))
            {
                return Status.InvalidArgument($"the graph has no input stream \"{INPUT_STREAM}\"");
            }
            var missing = m_OutputStreams.FirstOrDefault(stream => !config.OutputStream.Contains(stream.Name));
            if (missing != null)
            {
                return Status.InvalidArgument($"the graph has no output stream \"{missing.Name}\"");
            }
            m_Config = config;
            return new Status();
        }

        /// <summary>Takes the side packets the config names and loads the model files through the ResourceManager.</summary>
        public Status StartRun(SidePacket sidePacket)
        {
            if (m_Config == null || m_SidePacket != null)
            {
                return Status.FailedPrecondition(m_Config == null ? "the graph is not initialized" : "the graph already runs");
            }
            var missing = m_Config.InputSidePacket.FirstOrDefault(name => !sidePacket.Has(name));
            if (missing != null)
            {
                return Status.InvalidArgument($"side packet \"{missing}\" is missing");
            }
            var modelComplexity = sidePacket.Get<int>("model_complexity");
            if (modelComplexity < 0 || modelComplexity >= s_PoseModels.Length)
            {
                return Status.InvalidArgument($"model_complexity {modelComplexity} is not 0, 1 or 2");
            }
            foreach (var file in s_ModelFiles)
            {
                var status = ResourceManager.ReadFile("mediapipe/modules/" + string.Format(file, s_PoseModels[modelComplexity]));
                if (!status.Ok())
                {
                    return status;
                }
            }
            m_SidePacket = sidePacket;
            return new Status();
        }

        public Status AddPacketToInputStream(string streamName, ImageFramePacket packet)
        {
            if (!IsRunning)
            {
                return Status.FailedPrecondition("the graph does not run");
            }
            if (!m_Config.InputStream.Contains(streamName))
            {
                return Status.InvalidArgument($"the graph has no input stream \"{streamName}\"");
            }
            var timestamp = packet.Timestamp;
            if (timestamp.Microseconds <= m_LastTimestampMicrosec)
            {
                return Status.InvalidArgument($"timestamp {timestamp.Microseconds} is not after {m_LastTimestampMicrosec}");
            }
            m_LastTimestampMicrosec = timestamp.Microseconds;

            var frame = packet.Get();
            var sums = s_LandmarkStreams.Select(stream => new double[stream.Count, 3]).ToArray(); // x, y, pixel count
            for (int row = 0, pixel = 0; row < frame.Height; row++)
            {
                for (var column = 0; column < frame.Width; column++, pixel += 4)
                {
                    var stream = frame.PixelData[pixel + 1] / 16 - 1;
                    var index = frame.PixelData[pixel + 1] % 16 * 256 + frame.PixelData[pixel];
                    if (frame.PixelData[pixel + 2] == 254 && stream >= 0 && stream < sums.Length && index < s_LandmarkStreams[stream].Count)
                    {
                        sums[stream][index, 0] += column + 0.5;
                        sums[stream][index, 1] += row + 0.5;
                        sums[stream][index, 2]++;
                    }
                }
            }

            var rotation = (RotationAngle)m_SidePacket.Get<int>("input_rotation");
            var flipHorizontally = m_SidePacket.Get<bool>("input_horizontally_flipped");
            var flipVertically = m_SidePacket.Get<bool>("input_vertically_flipped");
            for (var stream = 0; stream < sums.Length; stream++)
            {
                var sum = sums[stream];
                var landmarks = new NormalizedLandmarkList();
                var found = Enumerable.Range(0, sum.GetLength(0)).Any(index => sum[index, 2] > 0);
                for (var index = 0; found && index < sum.GetLength(0); index++)
                {
                    var (x, y) = sum[index, 2] == 0 ? (0f, 0f) : ImageCoordinate.Transform((float)(sum[index, 0] / sum[index, 2] / frame.Width),
                        (float)(sum[index, 1] / sum[index, 2] / frame.Height), rotation, flipHorizontally, flipVertically);
                    landmarks.Landmark.Add(new NormalizedLandmark { X = x, Y = y, Z = 0 });
                }
                var output = new NormalizedLandmarkListPacket(landmarks, timestamp);
                foreach (var outputStream in m_OutputStreams.Where(outputStream => outputStream.Name == s_LandmarkStreams[stream].Name))
                {
                    outputStream.Push(output);
                }
            }
            return new Status();
        }

        /// <summary>No more inputs; the outputs of every input were already given, so there is nothing to wait for.</summary>
        public Status CloseAllPacketSources()
        {
            m_Closed = true;
            return new Status();
        }

        public Status WaitUntilDone() => new Status();

        public void Dispose()
        {
            m_Closed = true;
            m_OutputStreams.Clear();
        }
    }

    /// <summary>A graph config checked for streams and side packets that nothing gives.</summary>
    public class ValidatedGraphConfig : IDisposable
    {
        CalculatorGraphConfig m_Config;

        public Status Initialize(CalculatorGraphConfig config)
        {
            static string Name(string tagged) => tagged.Substring(tagged.LastIndexOf(':') + 1); // "TAG:index:name"
            var streams = new HashSet<string>(config.InputStream.Concat(config.Node.SelectMany(node => node.OutputStream)).Select(Name));
            var missing = config.Node.SelectMany(node => node.InputStream).Concat(config.OutputStream).Select(Name)
                .FirstOrDefault(stream => !streams.Contains(stream))
                ?? config.Node.SelectMany(node => node.InputSidePacket).Select(Name).FirstOrDefault(name => !config.InputSidePacket.Contains(name));
            if (missing != null)
            {
                return Status.InvalidArgument($"\"{missing}\" is used but given by no node nor by the graph's inputs");
            }
            m_Config = config.Clone();
            return new Status();
        }

        /// <summary>The config, its node options read with the extensions of <paramref name="extensionRegistry"/>.</summary>
        public CalculatorGraphConfig Config(ExtensionRegistry extensionRegistry)
        {
            return CalculatorGraphConfig.Parser.WithExtensionRegistry(extensionRegistry).ParseFrom(m_Config.ToByteString());
        }

        public void Dispose()
        {
        }
    }
}
