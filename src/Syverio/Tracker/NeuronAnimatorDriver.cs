/*
 * Animator driver for the Neuron stream that reports a position each time frame data stops or
 * resumes, so a listener can move the avatar: a fixed raised position (1.11 on Y) while no data
 * arrives, and the origin once data resumes.
 */
using System;
using UnityEngine;


namespace CYTATOR.Syverio.Tracker
{
    [RequireComponent(typeof(Animator))]
    public class NeuronAnimatorDriver : NeuronAnimatorInstance
    {
        public event Action<Vector3> OnUpdatePosition;

        private readonly Vector3 INITIAL_POSITION = new Vector3(0, 1.11f, 0);

        protected virtual void UpdatePosition(Vector3 position)
        {
            OnUpdatePosition?.Invoke(position);
        }

        private void OnEnable()
        {
            boundAnimator = GetComponent<Animator>();
            // The animator is bound before the base enable runs, so the base enable already sees
            // it.
            base.OnEnable();

            // added to override no connection check
            // NEURON has a eventual consistent connection (connect to axis)
            connectToAxis = true;
        }

        public void Reconnect()
        {
            // Reconnect calls the base disable and then this class's OnEnable, which binds the
            // animator again and sets connectToAxis again.
            base.OnDisable();
            OnEnable();
        }

        public override bool OnNoFrameData()
        {
            bool toReturn = base.OnNoFrameData();

            UpdatePosition(INITIAL_POSITION);

            return toReturn;
        }

        public override bool OnResumeFrameData()
        {
            bool toReturn = base.OnResumeFrameData();

            UpdatePosition(Vector3.zero);

            return toReturn;
        }
    }
}
