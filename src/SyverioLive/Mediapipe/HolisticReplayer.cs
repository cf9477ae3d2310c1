/*
 * Replays stored holistic landmarks over a take's video. On enable it reads the take's landmarks
 * file, converts each stored frame into Vector3 arrays for the body and both hands, and adds an
 * AvatarDisplay2D under the media screen. Each LateUpdate picks the video's current frame and
 * draws that frame's landmarks in the focused avatar's assessment colors. The screen's aspect
 * ratio follows the video texture, either at once or when the texture is created.
 */
using System.IO;
using Google.Protobuf;
using CYTATOR.Syverio;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Ergo;
using CYTATOR.Syverio.IO;
using CYTATOR.Syverio.Media;
using CYTATOR.Syverio.Record;
using CYTATOR.Syverio.Storage;
using CYTATOR.SyverioLive.Media;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.UI;

namespace CYTATOR.SyverioLive.Mediapipe
{
	public class HolisticReplayer : MonoBehaviour
	{
		/// <summary>
		/// Shared with VideoSource.SaveVideo, which writes the file under the same generated name
		/// that OnEnable reads.
		/// </summary>
		public const string LANDMARKS_FILE = "Landmarks";
		private AvatarDisplay2D m_AvatarDisplay2D;

		private Vector3[][] m_Body3DLandmarks;
		private Vector3[][] m_LeftHand3DLandmarks;
		private Vector3[][] m_RightHand3DLandmarks;
		private IMediaControl m_VideoController;

		private SyverioAvatar m_FocusedAvatar;

		private void OnEnable()
		{
			var take = MonoBehaviourSingleton<TakeManager>.Instance.OpenedTake.StorageTake;
			string landmarksFilepath = take.TakeFile(take.GenerateTakeFileName(LANDMARKS_FILE, "bin"));

			// With no file, no display is created, so LateUpdate draws nothing.
			if(!File.Exists(landmarksFilepath))
				return;
			
			m_FocusedAvatar = MonoBehaviourSingleton<ErgoController>.Instance.FocusedAvatar;
			LandmarksArraySerializable landmarksArray = Serializer.Deserialize<LandmarksArraySerializable>(landmarksFilepath);

			RectTransform avatarScreen = (RectTransform)GetComponentInChildren<MediaScreen>()
				.transform;
			m_AvatarDisplay2D = gameObject.AddComponent<AvatarDisplay2D>();
			m_AvatarDisplay2D.Create2DBodyParts(avatarScreen);
			m_AvatarDisplay2D.Initialize();

			// Body frames are converted without the empty check that the hand frames get.
			m_Body3DLandmarks = new Vector3[landmarksArray.poseLandmarksContainers.Length][];

			for (int containerIndex = 0; containerIndex < landmarksArray.poseLandmarksContainers.Length; containerIndex++)
			{
				m_Body3DLandmarks[containerIndex] = landmarksArray.poseLandmarksContainers[containerIndex].ToVector3Landmarks();
			}

			m_LeftHand3DLandmarks = new Vector3[landmarksArray.leftHandLandmarksContainers.Length][];

			for (int containerIndex = 0; containerIndex < landmarksArray.leftHandLandmarksContainers.Length; containerIndex++)
			{
				var containerToConvert = landmarksArray.leftHandLandmarksContainers[containerIndex];
				// Frames with no hand landmarks are kept as null entries so that indexes stay
				// aligned with the body frames.
				if (containerToConvert.landmarks == null || containerToConvert.landmarks.Length == 0)
				{
					m_LeftHand3DLandmarks[containerIndex] = null;
					continue;
				}

				m_LeftHand3DLandmarks[containerIndex] = containerToConvert.ToVector3Landmarks();
			}

			m_RightHand3DLandmarks = new Vector3[landmarksArray.rightHandLandmarksContainers.Length][];

			for (int containerIndex = 0; containerIndex < landmarksArray.rightHandLandmarksContainers.Length; containerIndex++)
			{
				var containerToConvert = landmarksArray.rightHandLandmarksContainers[containerIndex];
				if (containerToConvert.landmarks == null || containerToConvert.landmarks.Length == 0)
				{
					m_RightHand3DLandmarks[containerIndex] = null;
					continue;
				}

				m_RightHand3DLandmarks[containerIndex] = containerToConvert.ToVector3Landmarks();
			}

			AVProVideoPlayerAdapter player = (AVProVideoPlayerAdapter)MonoBehaviourSingleton<MediaPlatform>.Instance.Player;
			m_VideoController = player.Player.Control;

			if (player.IsTextureCreated)
			{
				avatarScreen.GetComponentInParent<AspectRatioFitter>().aspectRatio = (float)player.PlayerTexture.width /
					player.PlayerTexture.height;
			}
			else
			{
				// While the texture is not ready, the ratio is set later by
				// ResizeOnTextureCreated, which unsubscribes itself after its first call.
				player.OnTextureCreated += ResizeOnTextureCreated;
			}
		}
		
		private void ResizeOnTextureCreated(Texture texture)
		{
			AVProVideoPlayerAdapter player = (AVProVideoPlayerAdapter)MonoBehaviourSingleton<MediaPlatform>.Instance.Player;
			player.OnTextureCreated -= ResizeOnTextureCreated;

			GetComponentInChildren<AspectRatioFitter>().aspectRatio = (float)texture.width / texture.height;
		}

		private void OnDisable()
		{
			if (m_AvatarDisplay2D != null)
			{
				// Destroying the component lets a later OnEnable add a new one.
				Destroy(m_AvatarDisplay2D);
			}
			if (MonoBehaviourSingleton<MediaPlatform>.Exists)
			{
				AVProVideoPlayerAdapter player = MonoBehaviourSingleton<MediaPlatform>.Instance.Player as AVProVideoPlayerAdapter;
				if (player != null)
				{
					player.OnTextureCreated -= ResizeOnTextureCreated;
				}
			}
		}

		private void LateUpdate()
		{
			if (m_AvatarDisplay2D != null)
			{
				m_AvatarDisplay2D.UpdateColors(m_FocusedAvatar.Assessment.ColorLevels);
				// The same frame index reads all three arrays, so each must hold an entry for
				// every frame the video reports; hand entries may be null.
				int frameAtTime = m_VideoController.GetCurrentTimeFrames(0);
				m_AvatarDisplay2D.Draw(m_Body3DLandmarks[frameAtTime], m_LeftHand3DLandmarks[frameAtTime], m_RightHand3DLandmarks[frameAtTime]);	
			}
		}
	}
}
