/*
 * Tracker variant for video files; after the base Load attaches the VideoSource, this Load adds
 * the VideoSolution and keeps it for Unload.
 */
using UnityEngine;
using CYTATOR.SyverioLive.Mediapipe;

namespace CYTATOR.Syverio.Tracker
{
    public class MediapipeVideoTracker : MediapipeTracker<VideoSource>
    { 
        public override TrackingSystem TrackerType => TrackingSystem.VIDEOTRACKER;

        public override void Load()
        {
            base.Load();
            m_HolisticSolution = gameObject.GetAddComponent<VideoSolution>();
        }
    }
}
