using UnityEngine;

namespace CYTATOR.Syverio.Tracker
{
    /// <summary>A component that moves its avatar's bones; TrackingManager adds it, then calls Load.</summary>
    public abstract class AbstractTracker : MonoBehaviour
    {
        public abstract TrackingSystem TrackerType { get; }

        public abstract void Load();

        /// <summary>Called before the tracker is removed.</summary>
        public virtual void Unload() { }

        public virtual void Reconnect() { }

        protected virtual void OnEnable() { }

        protected virtual void OnDisable() { }
    }

    /// <summary>Leaves the avatar as it is.</summary>
    public class NoneTracker : AbstractTracker
    {
        public override TrackingSystem TrackerType => TrackingSystem.NONE;

        public override void Load() { }
    }
}
