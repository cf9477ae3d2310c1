/*
 * Tracker variant for a webcam; after the base Load attaches the WebCamSource, this Load adds the
 * WebcamSolution and keeps it for Unload.
 */
using UnityEngine;
using CYTATOR.SyverioLive.Mediapipe;

namespace CYTATOR.Syverio.Tracker
{
    public class MediapipeWebcamTracker : MediapipeTracker<WebCamSource>
    { 
        public override TrackingSystem TrackerType => TrackingSystem.WEBCAM;

        public override void Load()
        {
            base.Load();
            m_HolisticSolution = gameObject.GetAddComponent<WebcamSolution>();
        }
    }
}
