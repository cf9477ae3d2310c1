using UnityEngine;
using CYTATOR.Syverio.Utils;
using CYTATOR.Syverio.MotionCapture;
using CYTATOR.Syverio.Mathematics;
using CYTATOR.SyverioLive.Mediapipe;

namespace CYTATOR.Syverio.Tracker
{
    public class MediapipeVideoTracker : MediapipeTracker<VideoSource>
    { 
        public override TrackingSystem TrackerType => TrackingSystem.VIDEOTRACKER;

        public override void Load()
        {
            base.Load();
            // Added after base.Load so the VideoSource the solution uses already exists.
            m_HolisticSolution = gameObject.GetAddComponent<VideoSolution>();
        }
    }
}
