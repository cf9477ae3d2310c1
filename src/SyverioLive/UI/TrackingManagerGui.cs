/*
 * Keeps the tracker toggles in step with the tracking system of the focused avatar, and turns
 * toggle clicks into tracker loads. It listens for loaded tracking systems, focus changes and an
 * empty avatar list. It updates the toggles with SetIsOnWithoutNotify, so syncing never fires the
 * click handlers. Turning a toggle on loads that tracker for the focused avatar, and turning one
 * off does nothing. The mocap-file and no-tracker toggles are visible only in the editor. The
 * reconnect button calls Reconnect on the focused avatar's tracker if it has one.
 */
using CYTATOR.Syverio.Animation;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Ergo;
using CYTATOR.Syverio.Infra;
using CYTATOR.Syverio.Tracker;
using UnityEngine;
using UnityEngine.UI;

namespace CYTATOR.SyverioLive.UI
{
	public class TrackingManagerGui : MonoBehaviour
	{
		public Toggle NeuronToggle;
		public Toggle MediapipeWebcamToggle;
		public Toggle SyverioMocapToggle;
		public Toggle SyverioNoneToggle;
		public Button ReconnectButton;

		private void Start()
		{
			var ergoController = MonoBehaviourSingleton<ErgoController>.Instance;
			var actualFocusedAvatar = ergoController.FocusedAvatar;

			// On enregistre les listeners.
			MonoBehaviourSingleton<TrackingManager>.Instance.OnTrackingSystemLoaded += UpdateTrackerToggleActivation;
			ergoController.OnAvatarFocused += UpdateTrackerToggleActivation;
			ergoController.OnAvatarsEmpty += ResetTrackerToggleActivation;

			// Syncs the toggles once at start; a focused avatar must already exist here.
			UpdateTrackerToggleActivation(actualFocusedAvatar.gameObject, TrackingManager.GetTrackerType(actualFocusedAvatar));

			// Toggle value changed listeners
			NeuronToggle.onValueChanged.AddListener((bool value) => ToggleTracking(value, TrackingSystem.NOITOM));
			MediapipeWebcamToggle.onValueChanged.AddListener((bool value) => ToggleTracking(value, TrackingSystem.MEDIAPIPE_WEBCAM));
			SyverioNoneToggle.onValueChanged.AddListener((bool value) => ToggleTracking(value, TrackingSystem.NO_TRACKER));
			// Opens a mocap file only after the mocap tracker has been requested, and only when
			// the toggle is turned on.
			SyverioMocapToggle.onValueChanged.AddListener((bool value) => { ToggleTracking(value, TrackingSystem.MOCAP_FILE); if(value) TrackingManager.Instance.OpenMocapFile(); });

			SyverioMocapToggle.gameObject.SetActive(Application.isEditor);
			SyverioNoneToggle.gameObject.SetActive(Application.isEditor);

			ReconnectButton.onClick.AddListener(ReconnectTracking);
		}

		private void OnDestroy()
		{
			var trackingManager = MonoBehaviourSingleton<TrackingManager>.Instance;
			// Unity's bool check is false for missing or destroyed singletons, so unsubscribing is
			// skipped then.
			if (trackingManager)
			{
				trackingManager.OnTrackingSystemLoaded -= UpdateTrackerToggleActivation;
			}
			
			var ergoController = MonoBehaviourSingleton<ErgoController>.Instance;
			if (ergoController)
			{
				ergoController.OnAvatarFocused -= UpdateTrackerToggleActivation;
				ergoController.OnAvatarsEmpty -= ResetTrackerToggleActivation;
			}
		}

		private void UpdateTrackerToggleActivation(GameObject avatar, TrackingSystem trackingSystem)
		{
			// Events for avatars other than the focused one are ignored.
			if(avatar == MonoBehaviourSingleton<ErgoController>.Instance.FocusedAvatar.gameObject)
				UpdateTrackerToggleActivation(trackingSystem);
		}

		private void UpdateTrackerToggleActivation(SyverioAvatar avatar)
		{			
			UpdateTrackerToggleActivation(TrackingManager.GetTrackerType(avatar));			
		}

		private void ResetTrackerToggleActivation() => UpdateTrackerToggleActivation(TrackingSystem.NO_TRACKER);

		/// <summary>
		/// Each toggle is on only for its own system, so a system with no toggle, such as an
		/// unlisted value, clears them all.
		/// </summary>
		private void UpdateTrackerToggleActivation(TrackingSystem trackingSystem)
		{
			NeuronToggle.SetIsOnWithoutNotify(trackingSystem == TrackingSystem.NOITOM );
			MediapipeWebcamToggle.SetIsOnWithoutNotify(trackingSystem == TrackingSystem.MEDIAPIPE_WEBCAM );
			SyverioMocapToggle.SetIsOnWithoutNotify(trackingSystem == TrackingSystem.MOCAP_FILE );
			SyverioNoneToggle.SetIsOnWithoutNotify(trackingSystem == TrackingSystem.NO_TRACKER );
		}

		private void ToggleTracking(bool isOn, TrackingSystem tracking)
		{
			// Allow the system to enable the tracking
			if (isOn)
			{
				// Turning a toggle off requests nothing.
				TrackingManager.Instance.LoadFocusedTracker(tracking);
			}			
		}

		private void ReconnectTracking()
		{
			var tracker = MonoBehaviourSingleton<ErgoController>.Instance.FocusedAvatar.GetComponent<AbstractTracker>();
			// An avatar with no AbstractTracker component is skipped without error.
			if (tracker)
				tracker.Reconnect();
		}
	}
}
