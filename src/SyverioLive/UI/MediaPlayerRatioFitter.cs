/*
 * Fits the media screen to its video and wires the crop toggle, flip and rotate buttons while
 * enabled. When the media platform's player is the AVPro adapter, the crop toggle is shown and the
 * fitter follows the player texture's ratio, using fit-in-parent when cropped and envelope
 * otherwise. With any other player, or none, the crop toggle is hidden and the fitter envelopes at
 * the RawImage ratio. The crop choice is kept in the user session. Every listener added in
 * OnEnable is removed in OnDisable, so the two must stay paired.
 */
using UnityEngine;
using CYTATOR.Syverio;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Media;
using CYTATOR.Syverio.UI;
using CYTATOR.SyverioLive.Media;

namespace CYTATOR.SyverioLive.UI
{
	[RequireComponent(typeof(MediaScreen))]
	public class MediaPlayerRatioFitter : AbstractRatioFitter
	{
		#region Fields

		[SerializeField]
		private RadioToggle m_CropToggle;

		[SerializeField]
		private UnityEngine.UI.Button m_HorizontalFlipButton;

		[SerializeField]
		private UnityEngine.UI.Button m_VerticalFlipButton;

		[SerializeField]
		private UnityEngine.UI.Button m_RotateButton;

		private MediaScreen MediaScreen => GetComponent<MediaScreen>();

		#endregion Fields

		#region MonoBehaviour functions

		private void OnEnable()
		{
			// Bind screen crop
			if (m_CropToggle != null)
			{
				// Setting without notification restores the saved state without calling
				// SetCropped.
				m_CropToggle.SetIsOnWithoutNotify(UserSession.Instance.MediaScreenCropped);
				m_CropToggle.onValueChanged.AddListener(SetCropped);
			}

			// Bind screen flip
			if (m_HorizontalFlipButton != null) m_HorizontalFlipButton.onClick.AddListener(MediaScreen.FlipHorizontally);
			if (m_VerticalFlipButton != null) m_VerticalFlipButton.onClick.AddListener(MediaScreen.FlipVertically);
			if (m_RotateButton != null) m_RotateButton.onClick.AddListener(Rotate);

			// Check media player information
			if (MonoBehaviourSingleton<MediaPlatform>.Exists)
			{
				AbstractPlayer vPlayer = MonoBehaviourSingleton<MediaPlatform>.Instance.Player;

				if (vPlayer is AVProVideoPlayerAdapter)
				{
					// Show crop button
					if (m_CropToggle != null) m_CropToggle.gameObject.Activate();

					// Check texture state
					vPlayer.OnTextureCreated += SetUpTexture;
					// Covers a texture that was created before the subscription.
					if (vPlayer.IsTextureCreated) SetUpTexture(vPlayer.PlayerTexture);

					// Returning skips the fallback below, which hides the crop toggle.
					return;
				}
			}

			// Hide crop button
			UpdateFitter(fullSize, Ratio);
			if (m_CropToggle != null) m_CropToggle.gameObject.Deactivate();
		}

		private void OnDisable()
		{
			// Unbind screen crop
			if (m_CropToggle != null) m_CropToggle.onValueChanged.RemoveListener(SetCropped);

			// Unbind screen flip
			if (m_HorizontalFlipButton != null) m_HorizontalFlipButton.onClick.RemoveListener(MediaScreen.FlipHorizontally);
			if (m_VerticalFlipButton != null) m_VerticalFlipButton.onClick.RemoveListener(MediaScreen.FlipVertically);
			if (m_RotateButton != null) m_RotateButton.onClick.RemoveListener(Rotate);

			// Check media player information
			if (MonoBehaviourSingleton<MediaPlatform>.Exists)
			{
				AbstractPlayer vPlayer = MonoBehaviourSingleton<MediaPlatform>.Instance.Player;

				if (vPlayer is AVProVideoPlayerAdapter)
				{
					vPlayer.OnTextureCreated -= SetUpTexture;
				}
			}
		}

		#endregion MonoBehaviour functions

		#region UI

		private void SetCropped(bool cropped)
		{
			UpdateFitter(cropped ? croppedSize : fullSize, Ratio);
			// Stored in the session so that OnEnable restores the choice.
			UserSession.Instance.MediaScreenCropped = cropped;
		}

		private void SetUpTexture(Texture texture)
		{
			// Uses the player texture's ratio, e.g. 1280x720 gives about 1.78; a missing toggle
			// counts as not cropped.
			UpdateFitter(m_CropToggle != null && m_CropToggle.isOn ? croppedSize : fullSize, (float)texture.width / texture.height);
		}

		#endregion UI

		#region Flip

		private void Rotate()
		{
			// Swaps the parent's width and height, then turns this screen 90 degrees clockwise;
			// e.g. an 800x450 container becomes 450x800, and four presses return to the start.
			var container = (RectTransform)transform.parent;
			Rect rect = container.rect;
			container.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rect.height);
			container.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rect.width);

			transform.Rotate(0f, 0f, -90f);
		}

		#endregion Flip
	}
}
