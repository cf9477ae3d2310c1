using System;
using CYTATOR.StandaloneFileBrowser;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Ergo;
using UnityEngine;

namespace CYTATOR.Syverio.Tracker
{
    /// <summary>The systems that move an avatar; the upper-case aliases name the same values.</summary>
    public enum TrackingSystem
    {
        NONE, SYVERIO, PERCEPTION, WEBCAM, VIDEOTRACKER, KINECT, CapturedVideo, ImportedVideo,
        NO_TRACKER = NONE,
        MOCAP_FILE = SYVERIO,
        NOITOM = PERCEPTION,
        MEDIAPIPE_WEBCAM = WEBCAM,
        MEDIAPIPE_BLAZEPOSE = WEBCAM,
        MEDIAPIPE_HOLISTIC = VIDEOTRACKER
    }

    /// <summary>
    /// Puts on the focused avatar the tracker component of a tracking system; the focused avatar gets the default
    /// system at start when it has no tracker.
    /// </summary>
    public abstract class TrackingManager : MonoBehaviourSingleton<TrackingManager>
    {
        [SerializeField]
        private TrackingSystem m_DefaultTrackingSystem = TrackingSystem.WEBCAM;

        public TrackingSystem DefaultTrackingSystem => m_DefaultTrackingSystem;

        public event Action<GameObject, TrackingSystem> OnTrackingSystemLoaded;

        /// <summary>The AbstractTracker type of a system; null for a system without one.</summary>
        public abstract Type GetTrackerComponentType(TrackingSystem trackingSystem);

        /// <summary>The system of the avatar's tracker; NONE when it has none.</summary>
        public static TrackingSystem GetTrackerType(SyverioAvatar avatar)
        {
            AbstractTracker tracker = avatar ? avatar.GetComponent<AbstractTracker>() : null;
            return tracker ? tracker.TrackerType : TrackingSystem.NONE;
        }

        protected virtual void Start()
        {
            SyverioAvatar avatar = MonoBehaviourSingleton<ErgoController>.Instance.FocusedAvatar;
            if (avatar && !avatar.GetComponent<AbstractTracker>())
                LoadFocusedTracker(m_DefaultTrackingSystem);
        }

        /// <summary>Unloads the focused avatar's tracker, then adds and loads the system's one (if it has one).</summary>
        public void LoadFocusedTracker(TrackingSystem trackingSystem)
        {
            SyverioAvatar avatar = MonoBehaviourSingleton<ErgoController>.Instance.FocusedAvatar;
            if (avatar == null)
                return;

            GameObject avatarObject = avatar.gameObject;
            AbstractTracker previous = avatarObject.GetComponent<AbstractTracker>();
            if (previous)
            {
                previous.enabled = false;
                previous.Unload();
                DestroyImmediate(previous);
            }

            Type type = GetTrackerComponentType(trackingSystem);
            if (type != null)
            {
                // Added while the avatar is inactive so that the tracker is loaded before its OnEnable runs.
                bool active = avatarObject.activeSelf;
                avatarObject.SetActive(false);
                ((AbstractTracker)avatarObject.AddComponent(type)).Load();
                avatarObject.SetActive(active);
            }
            OnTrackingSystemLoaded?.Invoke(avatarObject, GetTrackerType(avatar));
        }

        /// <summary>Asks for a motion file and plays it on the focused avatar through the SYVERIO tracker.</summary>
        public void OpenMocapFile()
        {
            string path = FileBrowser.OpenSingleFile(I18n.Tr("Open a motion capture file"), UserSession.Instance.ProjectPath,
                new ExtensionFilter(I18n.Tr("Motion capture"), "bin"));
            SyverioAvatar avatar = MonoBehaviourSingleton<ErgoController>.Instance.FocusedAvatar;
            if (string.IsNullOrEmpty(path) || avatar == null)
                return;
            if (GetTrackerType(avatar) != TrackingSystem.SYVERIO)
                LoadFocusedTracker(TrackingSystem.SYVERIO);
            avatar.GetComponent<SyverioMocapTracker>().Play(path);
        }
    }
}
