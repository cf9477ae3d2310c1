using UnityEngine;
using CYTATOR.Syverio.Utils;
using CYTATOR.Syverio.MotionCapture;
using CYTATOR.Syverio.Mathematics;
using CYTATOR.SyverioLive.Mediapipe;

namespace CYTATOR.Syverio.Tracker
{
    public class MediapipeWebcamTracker : MediapipeTracker<WebCamSource>
    { 
        public override TrackingSystem TrackerType => TrackingSystem.WEBCAM;

        public override void Load()
        {
            base.Load();
            // Added after base.Load so the WebCamSource the solution fetches in Start already
            // exists.
            m_HolisticSolution = gameObject.GetAddComponent<WebcamSolution>();
        }
    }
}
