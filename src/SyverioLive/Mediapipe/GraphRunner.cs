/*
 * Runs a MediaPipe holistic CPU graph inside Unity. The config text is loaded from Resources,
 * parsed and validated, and given a relaxed pose threshold; the graph is then initialized with
 * four landmark output streams: pose, face, left hand and right hand. Restart tears down any
 * previous graph and builds a new one. StartRun then starts it with side packets for rotation,
 * flips and model complexity, and each frame is pushed with AddTextureFrameToInputStream under a
 * stopwatch-based timestamp. Results arrive through the four events in asynchronous runs, or by
 * polling TryGetNext in synchronous runs.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using Google.Protobuf;
using Mediapipe;
using Mediapipe.Unity;
using Mediapipe.Unity.CoordinateSystem;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace CYTATOR.SyverioLive.Mediapipe
{
	public class GraphRunner : MonoBehaviour
	{
		/// <summary>
		/// The numeric values are sent as the model_complexity side packet: BuildSidePacket picks
		/// Lite for asynchronous runs and Heavy for synchronous ones.
		/// </summary>
		public enum ModelComplexity
		{
			Lite = 0,
			Full = 1,
			Heavy = 2,
		}

		/// <summary>
		/// Each event hands its subscribers straight to its output stream. Subscribing before
		/// Restart has built the streams, or after Stop has cleared them, dereferences a null
		/// field, and a Restart creates new stream objects that carry none of the earlier
		/// listeners.
		/// </summary>
		public event EventHandler<OutputEventArgs<NormalizedLandmarkList>> OnPoseLandmarksOutput
		{
			add => m_PoseLandmarksStream.AddListener(value);
			remove => m_PoseLandmarksStream.RemoveListener(value);
		}

		public event EventHandler<OutputEventArgs<NormalizedLandmarkList>> OnFaceLandmarksOutput
		{
			add => m_FaceLandmarksStream.AddListener(value);
			remove => m_FaceLandmarksStream.RemoveListener(value);
		}

		public event EventHandler<OutputEventArgs<NormalizedLandmarkList>> OnLeftHandLandmarksOutput
		{
			add => m_LeftHandLandmarksStream.AddListener(value);
			remove => m_LeftHandLandmarksStream.RemoveListener(value);
		}

		public event EventHandler<OutputEventArgs<NormalizedLandmarkList>> OnRightHandLandmarksOutput
		{
			add => m_RightHandLandmarksStream.AddListener(value);
			remove => m_RightHandLandmarksStream.RemoveListener(value);
		}

		/// <summary>
		/// All four streams are created in ConfigureCalculatorGraph and set back to null by Stop.
		/// </summary>
		private OutputStream<NormalizedLandmarkListPacket, NormalizedLandmarkList> m_PoseLandmarksStream;
		private OutputStream<NormalizedLandmarkListPacket, NormalizedLandmarkList> m_FaceLandmarksStream;
		private OutputStream<NormalizedLandmarkListPacket, NormalizedLandmarkList> m_LeftHandLandmarksStream;
		private OutputStream<NormalizedLandmarkListPacket, NormalizedLandmarkList> m_RightHandLandmarksStream;
		private TextAsset m_CpuConfig;

		/// <summary>
		/// Used both as each stream's own timeout and as the limit passed to
		/// ResetTimestampIfTimedOut when polling.
		/// </summary>
		private const long TIMEOUT_MICROSEC = 100000; // 0.1 sec
		/// <summary>
		/// Written into the threshold option of the matching pose nodes in
		/// ConfigureCalculatorGraph.
		/// </summary>
		private const float MIN_TRACKING_CONFIDENCE = 0.5f;

		/// <summary>
		/// Holds the reversed input rotation set by SetImageTransformationOptions; within this
		/// class it is only read there.
		/// </summary>
		private RotationAngle m_AngleRotation;
		private Stopwatch m_Stopwatch;
		private CalculatorGraph m_CalculatorGraph;

		private void Start()
		{
			m_CpuConfig = Resources.Load<TextAsset>("MediapipeConfigs/Holistic/holistic_cpu");

			// The instance is read and discarded before Restart builds the graph.
			_ = MediapipeResourceManager.Instance;

			Restart();
		}

		public void Restart()
		{
			// Stop first disposes any existing graph and streams, so Restart can be called
			// repeatedly.
			Stop();
			InitializeCalculatorGraph().AssertOk();
			// A fresh stopwatch makes timestamps start near zero for the new graph; until it runs,
			// GetCurrentTimestampMicrosec returns -1.
			m_Stopwatch = new Stopwatch();
			m_Stopwatch.Start();
		}

		private void OnDestroy()
		{
			Stop();
		}

		public void StartRun(ImageSource imageSource, bool isAsynchronous)
		{
			// In synchronous mode, polling is enabled on all four streams before the graph starts,
			// so that TryGetNext can read them. Asynchronous runs rely on the listeners added
			// through the events.
			if (!isAsynchronous)
			{
				m_PoseLandmarksStream.StartPolling().AssertOk();
				m_FaceLandmarksStream.StartPolling().AssertOk();
				m_LeftHandLandmarksStream.StartPolling().AssertOk();
				m_RightHandLandmarksStream.StartPolling().AssertOk();
			}

			// Needs a Restart since the last Stop, because Stop sets the graph and streams to
			// null.
			m_CalculatorGraph.StartRun(BuildSidePacket(imageSource, isAsynchronous)).AssertOk();
		}

		public void Stop()
		{
			m_PoseLandmarksStream?.Close();
			m_PoseLandmarksStream = null;
			m_FaceLandmarksStream?.Close();
			m_FaceLandmarksStream = null;
			m_LeftHandLandmarksStream?.Close();
			m_LeftHandLandmarksStream = null;
			m_RightHandLandmarksStream?.Close();
			m_RightHandLandmarksStream = null;

			if (m_CalculatorGraph != null)
			{
				// Packet sources are closed before WaitUntilDone so the graph can finish. Failures
				// are only logged, so the teardown still reaches Dispose.
				using (var status = m_CalculatorGraph.CloseAllPacketSources())
				{
					if (!status.Ok())
					{
						UnityEngine.Debug.LogError($"{nameof(GraphRunner)} : {status}");
					}
				}
				using (var status = m_CalculatorGraph.WaitUntilDone())
				{
					if (!status.Ok())
					{
						UnityEngine.Debug.LogError($"{nameof(GraphRunner)} : {status}");
					}
				}
				m_CalculatorGraph.Dispose();
				m_CalculatorGraph = null;
			}

			// Once the stopwatch is stopped, timestamps read as -1 again.
			if (m_Stopwatch != null && m_Stopwatch.IsRunning)
			{
				m_Stopwatch.Stop();
			}
		}

		/// <summary>
		/// Any exception while parsing, including one from a config asset that Start has not yet
		/// loaded, becomes a FailedPrecondition status, so Restart's AssertOk handles it like any
		/// other failure.
		/// </summary>
		private Status InitializeCalculatorGraph()
		{
			m_CalculatorGraph = new CalculatorGraph();
			try
			{
				return ConfigureCalculatorGraph(CalculatorGraphConfig.Parser.ParseFromTextFormat(m_CpuConfig.text));
			}
			catch (System.Exception exception)
			{
				return Status.FailedPrecondition(exception.ToString());
			}
		}

		public void AddTextureFrameToInputStream(TextureFrame textureFrame)
		{
			var currentTimestampMicrosec = GetCurrentTimestampMicrosec();
			// A -1 timestamp, meaning no stopwatch is running, is sent as Timestamp.Unset().
			Timestamp imageTimestamp = (currentTimestampMicrosec < 0L)
				? Timestamp.Unset()
				: new Timestamp(currentTimestampMicrosec);

			ImageFrame imageFrame = textureFrame.BuildImageFrame();
			// The texture frame is released only after BuildImageFrame has read it.
			textureFrame.Release();

			// The stream name has to match the input stream declared in the loaded config.
			m_CalculatorGraph.AddPacketToInputStream("input_video",
				new ImageFramePacket(imageFrame, imageTimestamp)).AssertOk();
		}

		private long GetCurrentTimestampMicrosec()
		{
			// Divides ElapsedTicks by TimeSpan.TicksPerMillisecond / 1000, which is 10000 / 1000 =
			// 10, so 2,500,000 ticks give 250,000.
			return (m_Stopwatch != null && m_Stopwatch.IsRunning) ? (m_Stopwatch.ElapsedTicks / (System.TimeSpan.TicksPerMillisecond / 1000)) : -1L;
		}

		/// <summary>
		/// Polls the next landmarks of every output stream.
		/// </summary>
		public bool TryGetNext(
			out NormalizedLandmarkList poseLandmarks,
			out NormalizedLandmarkList faceLandmarks,
			out NormalizedLandmarkList leftHandLandmarks,
			out NormalizedLandmarkList rightHandLandmarks)
		{
			// A single timestamp is shared by the four timeout checks in this call.
			var currentTimestampMicrosec = GetCurrentTimestampMicrosec();

			// The non-short-circuit & polls every stream even after one fails. The result is true
			// only if all four either yielded a packet or were reset after timing out: for
			// example, a face stream that is empty but not yet timed out makes the call false, yet
			// both hands are still polled.
			return TryGetNext(m_PoseLandmarksStream, out poseLandmarks, currentTimestampMicrosec)
				& TryGetNext(m_FaceLandmarksStream, out faceLandmarks, currentTimestampMicrosec)
				& TryGetNext(m_LeftHandLandmarksStream, out leftHandLandmarks, currentTimestampMicrosec)
				& TryGetNext(m_RightHandLandmarksStream, out rightHandLandmarks, currentTimestampMicrosec);
		}

		private bool TryGetNext(
			OutputStream<NormalizedLandmarkListPacket, NormalizedLandmarkList> stream,
			out NormalizedLandmarkList value,
			long currentTimestampMicrosec)
		{
			// True when a packet was read, or when the stream had no output for TIMEOUT_MICROSEC
			// and its timestamp was reset; in that second case value is whatever the stream's
			// TryGetNext left in it.
			return stream.TryGetNext(out value) || stream.ResetTimestampIfTimedOut(currentTimestampMicrosec, TIMEOUT_MICROSEC);
		}

		private Status ConfigureCalculatorGraph(CalculatorGraphConfig config)
		{
			// The streams are attached to the new graph before it is initialized with the edited
			// config.
			m_PoseLandmarksStream = new OutputStream<NormalizedLandmarkListPacket, NormalizedLandmarkList>(m_CalculatorGraph, "pose_landmarks", observeTimestampBounds: true, timeoutMicrosec: TIMEOUT_MICROSEC);
			m_FaceLandmarksStream = new OutputStream<NormalizedLandmarkListPacket, NormalizedLandmarkList>(m_CalculatorGraph, "face_landmarks", observeTimestampBounds: true, timeoutMicrosec: TIMEOUT_MICROSEC);
			m_LeftHandLandmarksStream = new OutputStream<NormalizedLandmarkListPacket, NormalizedLandmarkList>(m_CalculatorGraph, "left_hand_landmarks", observeTimestampBounds: true, timeoutMicrosec: TIMEOUT_MICROSEC);
			m_RightHandLandmarksStream = new OutputStream<NormalizedLandmarkListPacket, NormalizedLandmarkList>(m_CalculatorGraph, "right_hand_landmarks", observeTimestampBounds: true, timeoutMicrosec: TIMEOUT_MICROSEC);

			using (var validatedGraphConfig = new ValidatedGraphConfig())
			{
				// A validation failure is returned at once, and the streams created above stay
				// assigned.
				var status = validatedGraphConfig.Initialize(config);
				if (!status.Ok())
				{
					return status;
				}

				// Registering these option extensions lets the config returned below expose them
				// through HasExtension and GetExtension.
				var extensionRegistry = new ExtensionRegistry();
				extensionRegistry.Add(TensorsToDetectionsCalculatorOptions.Extensions.Ext);
				extensionRegistry.Add(ThresholdingCalculatorOptions.Extensions.Ext);
				
				var newConfig = validatedGraphConfig.Config(extensionRegistry);
				// Matches only nodes whose names end with this suffix.
				Regex poseTrackingCalculatorPattern = new Regex(@"tensorstoposelandmarksandsegmentation__ThresholdingCalculator$");

				// Force Threshold to be permissive (influences on WorldLandmarks reliability)
				foreach (var node in newConfig.Node.Where(node => poseTrackingCalculatorPattern.Match(node.Name).Success).ToList())
				{
					// Nodes without thresholding options are skipped rather than given the
					// extension.
					if (!node.Options.HasExtension(ThresholdingCalculatorOptions.Extensions.Ext))
					{
						continue;
					}
					node.Options.GetExtension(ThresholdingCalculatorOptions.Extensions.Ext).Threshold = MIN_TRACKING_CONFIDENCE;
				}

				// The graph is initialized with the edited config, not with the parsed original.
				return m_CalculatorGraph.Initialize(newConfig);
			}
		}

		/// <summary>
		/// Prepares emplaced side packets streams to set up all necessary settings for the model.
		/// </summary>
		private SidePacket BuildSidePacket(ImageSource imageSource, bool isAsynchronous)
		{
			var sidePacket = new SidePacket();
			// Input rotation and flips are emplaced first; output settings are derived separately
			// below.
			SetImageTransformationOptions(sidePacket, imageSource.ImageRotation);

			// If the source is flipped vertically and the image is being rotated backwards (i.e. counter-clockwise), then flip the side packet output horizontally.
			// This is because the output texture is vertically flipped
			// Does not swap axis however, just a transformation of the output by flipping it.
			var inverted = imageSource.ImageRotation.IsInverted();
			var outputHorizontal = !inverted;
			// Output vertical flip is set when exactly one of these holds: an asynchronous
			// vertically flipped source, or an inverted rotation.
			var outputVertical = (isAsynchronous && imageSource.IsVerticallyFlipped) ^ inverted;

			// Additional rotation workaround for 180 as its odd that it's not output properly
			var outputRotation = imageSource.ImageRotation;
			// Mirroring both axes equals a half turn, so both flips are traded for 180° more
			// rotation. Example: not inverted, asynchronous and vertically flipped gives
			// horizontal true and vertical true, which become false and false with 180° added.
			if ((outputHorizontal && outputVertical) || outputRotation == RotationAngle.Rotation180)
			{
				outputRotation = outputRotation.Add(RotationAngle.Rotation180);
				outputHorizontal = !outputHorizontal;
				outputVertical = !outputVertical;
			}

			sidePacket.Emplace("output_rotation", new IntPacket((int)outputRotation));
			sidePacket.Emplace("output_horizontally_flipped", new BoolPacket(outputHorizontal));
			sidePacket.Emplace("output_vertically_flipped", new BoolPacket(outputVertical));
			// Asynchronous runs get Lite (0) and synchronous runs get Heavy (2).
			sidePacket.Emplace("model_complexity", new IntPacket(isAsynchronous ? (int)ModelComplexity.Lite : (int)ModelComplexity.Heavy));
			sidePacket.Emplace("smooth_landmarks", new BoolPacket(true));

			return sidePacket;
		}

		/// <summary>
		/// Configures the input/output image transformations.
		/// </summary>
		/// <remarks>
		/// Note: Input image textures are not vertically flipped prior to input to the graph, so the graph handles all flipping to avoid unexpected behaviour.
		/// Note2: Graphs only rotates and flips axis, but does not shift coordinates. So it can rotate (90) and flip (1,0) images, but it will still keep them in the frame (0 - 1)
		/// </remarks>
		/// <param name="sidePacket">SidePacket to set the configuration</param>
		/// <param name="imageRotation">ImageSource rotation</param>
		private void SetImageTransformationOptions(SidePacket sidePacket, RotationAngle imageRotation)
		{
			// The reversed angle is stored in the field before the flips are derived from it.
			m_AngleRotation = imageRotation.Reverse();
			var rotationAngle = m_AngleRotation;
			var isInverted = m_AngleRotation.IsInverted();
			// The two flips always start as opposites, so the swap below happens only when the
			// reversed angle is Rotation180.
			var flipHorizontally = isInverted;
			var flipVertically = !isInverted;

			if ((flipHorizontally && flipVertically) || m_AngleRotation == RotationAngle.Rotation180)
			{
				rotationAngle = rotationAngle.Add(RotationAngle.Rotation180);
				flipHorizontally = !flipHorizontally;
				flipVertically = !flipVertically;
			}

			sidePacket.Emplace("input_rotation", new IntPacket((int)rotationAngle));
			sidePacket.Emplace("input_horizontally_flipped", new BoolPacket(flipHorizontally));
			sidePacket.Emplace("input_vertically_flipped", new BoolPacket(flipVertically));
		}

	}
}
