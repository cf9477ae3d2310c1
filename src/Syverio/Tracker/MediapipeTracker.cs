/*
 * Base for trackers fed by an image source component of type T: Load puts the avatar in a T-pose
 * and attaches the source, and subclasses add the solution afterwards.
 */
using UnityEngine;
using CYTATOR.SyverioLive.Mediapipe;

namespace CYTATOR.Syverio.Tracker
{
    public abstract class MediapipeTracker<T> : AbstractTracker where T: ImageSource
    {
        protected Solution<T> m_HolisticSolution;
        
        public override void Load()
        {
            gameObject.GetAddComponent<HumanoidManipulator>().ApplyPoseImmediately(CalibrationPosture.T_POSE);

            gameObject.GetAddComponent<T>();
        }

        /// <summary>
        /// Delete the solution and the image source
        /// </summary>
        public override void Unload()
        {
            base.Unload();

            DestroyImmediate(m_HolisticSolution);
            DestroyImmediate(gameObject.GetComponent<T>());
        }

        public override void Reconnect()
        {
            // Reconnect destroys both components and adds them again, so any state held in the old
            // solution or source is lost.
            Unload();
            Load();
        }
    }
}
