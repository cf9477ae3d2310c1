/*
 * Maps each tracking system value to the tracker component type that is attached for it.
 */
using UnityEngine;

namespace CYTATOR.Syverio.Tracker
{
    public class SyverioLiveTrackingManager : TrackingManager
    {
        public override System.Type GetTrackerComponentType(TrackingSystem trackingSystem)
        {
            switch (trackingSystem)
            {
            case TrackingSystem.NONE: return typeof(NoneTracker);
            case TrackingSystem.SYVERIO: return typeof(SyverioMocapTracker);
            case TrackingSystem.PERCEPTION: return typeof(NeuronPerceptionTracker);
            case TrackingSystem.WEBCAM: return typeof(MediapipeWebcamTracker);
            case TrackingSystem.VIDEOTRACKER: return typeof(MediapipeVideoTracker);

            // A value without a case yields null, so callers must handle a missing tracker type.
            default: return null;
            }
        }
    }
}
