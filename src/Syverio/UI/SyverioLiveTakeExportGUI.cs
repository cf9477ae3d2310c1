/*
 * Extends take import so movie files go through the video tracker: the focused avatar's tracker is
 * swapped for the video tracker, the file is loaded into its video source, and the previous
 * tracker is restored once a take is inserted into storage. Files ending in .syverio, in any
 * letter case, use the base import.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;
using CYTATOR.Syverio.Ergo;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Storage;
using CYTATOR.Syverio.Tracker;
using CYTATOR.SyverioLive.Mediapipe;

namespace CYTATOR.Syverio.UI
{
    public class SyverioLiveTakeExportGUI : TakeExportGUI
    {
        private TrackingSystem m_PreviousTrackingSystem;
        private VideoSource m_ImportedSource;

        protected override string[] ImportAvailableExtensions => new[]
        { 
            "syverio", 
            // Movie
            "asf", "avi", "dv", "m4v", "mov", "mp4", "mpg", "mpeg", "ogv", "vp8", "webm", "wmv"
        };


        protected override void Import(string filePath)
        {
            if (!Path.GetExtension(filePath).Equals(".syverio", System.StringComparison.OrdinalIgnoreCase))
            {
                var avatar = MonoBehaviourSingleton<ErgoController>.Instance.FocusedAvatar;
                // The current tracker type is saved so TakeCreated can restore it afterwards.
                m_PreviousTrackingSystem = TrackingManager.GetTrackerType(avatar);

                MonoBehaviourSingleton<TrackingManager>.Instance.LoadFocusedTracker(TrackingSystem.VIDEOTRACKER);

                // The VideoSource is read only after the video tracker has been loaded, because
                // that tracker's Load attaches it.
                m_ImportedSource = avatar.GetComponent<VideoSource>();
                m_ImportedSource.SetupVideoPlayer(filePath);
                MonoBehaviourSingleton<AbstractTakeStorage>.Instance.OnTakeInserted += TakeCreated;
            }
            else
            {
                base.Import(filePath);
            }
        }

        private void TakeCreated(ITake take)
        {
            // The handler unsubscribes itself first, so only the first take inserted after an
            // import triggers the restore.
            MonoBehaviourSingleton<AbstractTakeStorage>.Instance.OnTakeInserted -= TakeCreated;
            MonoBehaviourSingleton<TrackingManager>.Instance.LoadFocusedTracker(m_PreviousTrackingSystem);
        }
    }
}
