/*
 * Feeds a video file to the graph one frame at a time through the shared AVPro player. A Setup
 * overload records the tracking system label and opens the video, Play waits for the player
 * texture, and each StepForward advances CurrentFrame and seeks to it while reporting progress. At
 * the last frame, a take is created if none was given, and OnVideoProcessed passes the motion
 * capture file path; SaveVideo then records the mocap entry and writes the landmarks file for
 * HolisticReplayer.
 */
using System;
using System.Collections;
using System.IO;
using Google.Protobuf;
using CYTATOR.Syverio;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.IO;
using CYTATOR.Syverio.Media;
using CYTATOR.Syverio.Storage;
using CYTATOR.Syverio.Tracker;
using CYTATOR.Syverio.UI.Popups;
using CYTATOR.SyverioLive.Media;
using Mediapipe.Unity;
using RenderHeads.Media.AVProVideo;
using UnityEngine;

namespace CYTATOR.SyverioLive.Mediapipe
{
	public class VideoSource : ImageSource
	{
		public override int TextureWidth => m_VideoPlayerAdapter.Player.Info.GetVideoWidth();
		public override int TextureHeight => m_VideoPlayerAdapter.Player.Info.GetVideoHeight();
		public override bool IsVerticallyFlipped => false;
		/// <summary>
		/// Output is fixed as unrotated and unflipped, so BuildSidePacket's flags for this source
		/// depend only on Rotation0.
		/// </summary>
		public override RotationAngle ImageRotation => RotationAngle.Rotation0;

		public int CurrentFrame { get; private set; }
		public int FrameCount => m_VideoPlayerAdapter.Player.Info.GetDurationFrames(0);

		private ProgressHandler m_ImportProgressHandler;
		private AVProVideoPlayerAdapter m_VideoPlayerAdapter;
		private ITake m_RecordedTake;

		private string m_UsedTrackingSystem;

		public event Action<string, int, float> OnVideoProcessed;
		public event Action OnTakeCreated;

		public override IEnumerator Play()
		{
			yield return new WaitUntil(() => m_VideoPlayerAdapter.IsTextureCreated);
		}

		public override Texture GetCurrentTexture()
		{
			if (m_VideoPlayerAdapter == null)
			{
				return null;
			}

			return m_VideoPlayerAdapter.PlayerTexture;
		}

		/// <summary>
		/// CurrentFrame is incremented before the seek, so the first call from 0 seeks to frame 1.
		/// </summary>
		public void StepForward()
		{
			CheckProgress();
			m_VideoPlayerAdapter.Player.Control.SeekToFrame(CurrentFrame, 0);
		}

		private void CheckProgress()
		{
			CurrentFrame += 1;
			IMediaInfo info = m_VideoPlayerAdapter.Player.Info;
			// Progress is the share of frames stepped: 30 of 300 gives 0.1.
			m_ImportProgressHandler.SetProgress((float)CurrentFrame / info.GetDurationFrames(0));

			// Completion fires only on an exact match, so stepping past the last frame does not
			// fire it again.
			if (CurrentFrame == info.GetDurationFrames(0))
			{
				// The overload that takes a take supplies one; otherwise a take is created here
				// and the video is copied into its folder.
				if (m_RecordedTake == null)
				{
					string videoPath = m_VideoPlayerAdapter.Player.MediaPath.Path;
					m_RecordedTake = MonoBehaviourSingleton<AbstractTakeStorage>.Instance.InsertTakeCurrentProject(Path.GetFileNameWithoutExtension(videoPath), DateTime.Now, "");
					File.Copy(videoPath, Path.Combine(m_RecordedTake.GetFolderPath(), Path.GetFileName(videoPath)));
					MonoBehaviourSingleton<AbstractTakeStorage>.Instance.InsertVideo(
						m_RecordedTake.ID,
						(long)info.GetDuration(),
						new FileInfo( videoPath ).Length,
						Path.GetFileName( videoPath )
						);
				}

				string mocapFileName = m_RecordedTake.TakeFile( m_RecordedTake.GenerateTakeFileName("MotionCapture", "bin") );
				OnVideoProcessed?.Invoke(mocapFileName, info.GetDurationFrames(0), (float)info.GetDuration());
			}
		}

		public void SetupVideoPlayer(string webcamVideoPath, ITake take)
		{
			m_UsedTrackingSystem = TrackingSystem.CapturedVideo.ToString();
			m_RecordedTake = take;
			Setup(webcamVideoPath);
		}

		public void SetupVideoPlayer(string videoPath)
		{
			m_UsedTrackingSystem = TrackingSystem.ImportedVideo.ToString();
			Setup(videoPath);
		}

		private void Setup(string videoPath)
		{
			MonoBehaviourSingleton<MediaPlatform>.Instance.OpenVideoPlayer(videoPath);
			m_VideoPlayerAdapter = (AVProVideoPlayerAdapter)MonoBehaviourSingleton<MediaPlatform>.Instance.Player;
			m_ImportProgressHandler = new ProgressHandler(1f, -1f, null);
		}

		public void SaveVideo(long mocapBytes, Vector3[][] poseLandmarks, Vector3[][] leftHandLandmarks, Vector3[][] rightHandLandmarks)
		{
			int durationFrames = m_VideoPlayerAdapter.Player.Info.GetDurationFrames(0);
			// Requires m_RecordedTake, which is set only when a take was given or once the last
			// frame has been reached.
			MonoBehaviourSingleton<AbstractTakeStorage>.Instance.InsertMocap(
					m_RecordedTake.ID, 
					m_UsedTrackingSystem, 
					durationFrames,
					mocapBytes,
					m_RecordedTake.GenerateTakeFileName("MotionCapture", "bin")
					);
					
			string landmarksPath = m_RecordedTake.TakeFile(m_RecordedTake.GenerateTakeFileName(HolisticReplayer.LANDMARKS_FILE, "bin"));
			Serializer.Serialize(new LandmarksArraySerializable(poseLandmarks, leftHandLandmarks, rightHandLandmarks), landmarksPath);
			
			OnTakeCreated?.Invoke();
		}
	}
}
