/*
 * Shows or hides a set of scene objects depending on which tracking system was loaded last: on
 * each load event from the tracking manager, every listed object is activated if the system is one
 * of the configured ones and deactivated otherwise.
 */
using System.Linq;
using UnityEngine;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Record;
using CYTATOR.Syverio.Storage;
using CYTATOR.Syverio.Tracker;

namespace CYTATOR.Syverio.UI
{
    public class TrackerViewActivator : MonoBehaviour
    {
        [SerializeField]
        private TrackingSystem[] m_TrackingSystems = new TrackingSystem[0];

        [SerializeField]
        private GameObject[] m_TrackerRelatedObjects = new GameObject[0];

        protected virtual void Awake()
        {
            // If no tracking manager exists when Awake runs, no subscription is made and the
            // objects keep their current active state.
            if (MonoBehaviourSingleton<TrackingManager>.Exists)
            {
                MonoBehaviourSingleton<TrackingManager>.Instance.OnTrackingSystemLoaded += UpdateActivation;
            }
        }

        protected virtual void OnDestroy()
        {
            if (MonoBehaviourSingleton<TrackingManager>.Exists)
            {
                MonoBehaviourSingleton<TrackingManager>.Instance.OnTrackingSystemLoaded -= UpdateActivation;
            }
        }

        protected virtual void UpdateActivation(GameObject avatarObject, TrackingSystem trackingSystem)
        {
            // For a SYVERIO avatar with an opened take, the tracking system is replaced by the one
            // stored with that take's mocap; if parsing fails the out value is the enum default.
            if (trackingSystem == TrackingSystem.SYVERIO && MonoBehaviourSingleton<TakeManager>.Instance.OpenedTake != null)
            {
                System.Enum.TryParse(
                    MonoBehaviourSingleton<AbstractTakeStorage>.Instance.GetMocap(
                        MonoBehaviourSingleton<TakeManager>.Instance.OpenedTake.StorageTake.ID).Tracking, out trackingSystem);
            }

            // Example: with m_TrackingSystems holding WEBCAM and VIDEOTRACKER, loading PERCEPTION
            // deactivates every listed object and loading WEBCAM activates them; an empty array
            // deactivates them on every load.
            var activated = m_TrackingSystems.Contains(trackingSystem);
            foreach (var go in m_TrackerRelatedObjects)
            {
                go.SetActive(activated);
            }
        }
    }
}
