/*
 * Tracker that drives the avatar from a Neuron animator driver: Load sets a T-pose, attaches the
 * driver and subscribes to its position reports, which become the avatar's local position. Unload
 * removes the subscription and destroys the driver, and enabling or disabling the tracker enables
 * or disables the driver.
 */
using UnityEngine;

namespace CYTATOR.Syverio.Tracker
{
    public class NeuronPerceptionTracker : AbstractTracker
    {
        private bool m_Loaded;

        public override TrackingSystem TrackerType => TrackingSystem.PERCEPTION;

        private NeuronAnimatorDriver NeuronController => GetComponent<NeuronAnimatorDriver>();

        /// <summary>
        /// Initialize
        /// </summary>
        public override void Load()
        {
            gameObject.GetAddComponent<HumanoidManipulator>().ApplyPoseImmediately(CalibrationPosture.T_POSE);

            // control neuron animator driver
            gameObject.GetAddComponent<NeuronAnimatorDriver>();
            // The m_Loaded flag keeps repeated Load calls from subscribing the handler twice;
            // Unload clears it so a later Load subscribes again.
            if (!m_Loaded && NeuronController)
            {
                NeuronController.OnUpdatePosition += UpdateLocalPosition;
                m_Loaded = true;
            }
        }

        private void UpdateLocalPosition(Vector3 position)
        {
            transform.localPosition = position;
        }

        /// <summary>
        /// Delete
        /// </summary>
        public override void Unload()
        {
            base.Unload();
            if(m_Loaded&&NeuronController)
            {
                m_Loaded = false;
                NeuronController.OnUpdatePosition -= UpdateLocalPosition;
                Destroy(NeuronController);
            }
        }

        public override void Reconnect()
        {
            // Reconnect restarts the existing driver in place; unlike the MediaPipe trackers, it
            // does not unload and reload any component.
            if (NeuronController) NeuronController.Reconnect();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (NeuronController) NeuronController.enabled = true;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (NeuronController) NeuronController.enabled = false;
        }
    }
}
