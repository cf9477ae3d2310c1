/*
 * Measures a walking session. While enabled, it adds up the hips' horizontal travel each frame,
 * counts a step whenever StepDetection reports a foot landing, and times the session with a
 * stopwatch. Enabling and disabling the component starts and stops StepDetection and the timer and
 * adds or removes the step handlers, so Start and Stop pause and resume without losing totals.
 * ResetStepAnalysis zeroes the totals.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace CYTATOR.SyverioLive.Tools
{
    public class StepAnalysis : MonoBehaviour
    {
        public float TotalDistance { get; private set; }
        public int StepNumber { get; private set; }
        public int AverageStepWidth { get; private set; }

        public float ProjectionTime { get; private set; }
        public bool Running => enabled;
        public float DistanceProjection
        {
            get
            {
                float elapsedMilliseconds = (float)timer.Elapsed.TotalMilliseconds;
                // Extrapolates the distance walked so far to ProjectionTime milliseconds at the
                // mean rate, e.g. 3 units in 900 ms with a projection of 1800 gives 6. Zero
                // elapsed time returns 0 instead of dividing by zero.
                return elapsedMilliseconds == 0 ? 0 : ProjectionTime * TotalDistance / elapsedMilliseconds;
            }
        }

        private StepDetection stepDetection;
        private Stopwatch timer;

        // Duration is in ms
        private const int PROJECTION_STEP = 1800;
        private Vector2 lastHipsPosition;
        private bool init;

        private void Start()
        {
            timer = new Stopwatch();
            ProjectionTime = PROJECTION_STEP;
            lastHipsPosition = default;
            if (!(stepDetection = GetComponent<StepDetection>()))
            {
                if (!(stepDetection = FindObjectOfType<StepDetection>()))
                {
                    Debug.LogWarning("Step analysis : unable to find the StepDetection script.");
                }
            }
            ResetStepAnalysis();
            // OnEnable has already run before Start, and this line triggers OnDisable. init is
            // still false in both, so neither touches the timer or the events before setup.
            enabled = false;
            init = true;
        }

        void OnEnable()
        {
            if (init)
            {
                stepDetection.ActivateStepDetection();
                // Taking the current hips position as the start keeps the first frame from
                // counting a jump from an older or zero position.
                if (stepDetection.Hips)
                    lastHipsPosition.Set(stepDetection.Hips.position.x, stepDetection.Hips.position.z);
                // Start resumes the stopwatch without clearing it, so time spent paused is not
                // counted.
                timer.Start();
                stepDetection.OnLeftFootGrounded += OnFootGrounded;
                stepDetection.OnRightFootGrounded += OnFootGrounded;
            }
        }

        private void LateUpdate()
        {
            // No distance while there is no skeleton (no humanoid spawned, or it was killed).
            if (!stepDetection.Hips)
                return;
            // Only x and z count, so vertical hip motion adds nothing; a move from (0, 0) to (0.3,
            // 0.4) adds 0.5.
            Vector2 newHipsPosition = new Vector2(stepDetection.Hips.position.x, stepDetection.Hips.position.z);
            float lastMovement = Vector2.Distance(newHipsPosition, lastHipsPosition);
            lastHipsPosition = newHipsPosition;
            TotalDistance += lastMovement;
        }

        void OnDisable()
        {
            if (init)
            {
                timer.Stop();
                stepDetection.DeactivateStepDetection();
                stepDetection.OnLeftFootGrounded -= OnFootGrounded;
                stepDetection.OnRightFootGrounded -= OnFootGrounded;
            }
        }

        private void StepWidthComputation()
        {
            if (StepNumber > 0)
                AverageStepWidth = (int)System.Math.Round(TotalDistance / StepNumber * 100);
        }

        private void OnFootGrounded()
        {
            StepNumber++;
            StepWidthComputation();
        }

        public void IncrementProjectionTimer() => ProjectionTime += PROJECTION_STEP;
        public void DecrementProjectionTimer()
        {
            // ProjectionTime never drops below one step of 1800, while increments have no upper
            // bound.
            if (ProjectionTime > PROJECTION_STEP)
                ProjectionTime -= PROJECTION_STEP;
        }
        public string TimerToString() => timer.Elapsed.ToFormattedString();

        public void StartStepAnalysis() => enabled = true;
        public void StopStepAnalysis() => enabled = false;

        public void ResetStepAnalysis()
        {
            // A running analysis goes on timing from zero.
            if (timer.IsRunning) timer.Restart();
            else timer.Reset();
            TotalDistance = 0;
            StepNumber = 0;
            AverageStepWidth = 0;

            if (stepDetection && stepDetection.Hips)
                lastHipsPosition.Set(stepDetection.Hips.position.x, stepDetection.Hips.position.z);
            else lastHipsPosition.Set(0,0);
        }
    }
}
