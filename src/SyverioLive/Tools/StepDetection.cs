/*
 * Tracks the avatar skeleton's feet each frame to decide whether each foot is on the ground,
 * raising events when one lands or lifts. LateUpdate turns foot movement into averaged speeds and
 * estimates the floor height from the lowest flat foot while both are still. It then moves each
 * foot between grounded and lifted, with separate thresholds for each direction.
 * ActivateStepDetection binds the skeleton and enables the frame loop; spawner events rebind or
 * unbind it, and DeactivateStepDetection stops both.
 */
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Devices;
using CYTATOR.Syverio.Ergo;
using CYTATOR.Syverio.Maths;
using System;
using UnityEngine;

namespace CYTATOR.SyverioLive.Tools
{
    public class StepDetection : MonoBehaviour
    {
        /// <summary>
        /// The descending thresholds decide when a foot counts as landed and also gate the floor
        /// estimate; the ascending ones decide when it counts as lifted. The gap between them keeps
        /// a foot near either limit from flipping state every frame.
        /// </summary>
        public float DescendingVelocityThreshold = 0.2f;
        public float AscendingVelocityThreshold = 1;
        public float DescendingPositionThreshold = 0.01f;
        public float AscendingPositionThreshold = 0.1f;
        private LiveAssessmentAvatar m_Skeleton;
        private Vector3 lastLeftFootPosition;
        private Vector3 lastRightFootPosition;
        /// <summary>
        /// Largest heel-to-tip height difference for a foot to count as flat when the floor height
        /// is taken from it.
        /// </summary>
        private const float FOOT_HORIZONTAL_TOLERANCE = 0.03f;
        public bool LeftGrounded { get; private set; }
        public bool RightGrounded { get; private set; }
        private MeanCalculator lastVelocitiesLeftFoot;
        private MeanCalculator lastVelocitiesRightFoot;
        private const int SPEED_SIZE = 5;
        public float LeftFootSpeed => lastVelocitiesLeftFoot.Mean;
        public float RightFootSpeed => lastVelocitiesRightFoot.Mean;
        public float FloorElevation { get; private set; }

        public Transform LeftFoot { get; private set; }
        public Transform RightFoot { get; private set; }
        public Transform Hips { get; private set; }

        public Transform RightFootTip { get; private set; }
        public Transform LeftFootTip { get; private set; }
        public Transform RightFootHeel { get; private set; }
        public Transform LeftFootHeel { get; private set; }

        public event Action OnLeftFootGrounded;
        public event Action OnLeftFootLifted;
        public event Action OnRightFootGrounded;
        public event Action OnRightFootLifted;
        public event Action<bool, bool> OnFootStateChanged;

        void Awake()
        {
            FloorElevation = 0;
            lastVelocitiesLeftFoot = new MeanCalculator(SPEED_SIZE);
            lastVelocitiesRightFoot = new MeanCalculator(SPEED_SIZE);
            // LateUpdate reads the foot transforms, so it stays off until a skeleton is bound.
            enabled = false;
        }

        void LateUpdate()
        {
            // Speed is the distance moved since the last frame over the frame time, e.g. 0.01 in
            // 0.02 s gives 0.5. The thresholds compare against the MeanCalculator means of these
            // values, not against single frames.
            lastVelocitiesLeftFoot.Add((LeftFoot.position - lastLeftFootPosition).magnitude / Time.deltaTime);
            lastVelocitiesRightFoot.Add((RightFoot.position - lastRightFootPosition).magnitude / Time.deltaTime);

            lastLeftFootPosition = LeftFoot.position;
            lastRightFootPosition = RightFoot.position;

            // A foot's floor level is the lower of its heel and tip markers.
            float floorLevelLeft = Mathf.Min(LeftFootHeel.position.y, LeftFootTip.position.y);
            float floorLevelRight = Mathf.Min(RightFootHeel.position.y, RightFootTip.position.y);

            if (LeftFootSpeed < DescendingVelocityThreshold && RightFootSpeed < DescendingVelocityThreshold)
            {
                // The lower foot sets the floor only if it is flat, e.g. a heel at 0.02 and a tip
                // at 0.03 differ by 0.01, giving a floor of 0.02. On a tie the right foot is tried
                // instead; if the lower foot is tilted, the floor keeps its old value.
                if (floorLevelLeft < floorLevelRight)
                {
                    if (Mathf.Abs(LeftFootHeel.position.y - LeftFootTip.position.y) < FOOT_HORIZONTAL_TOLERANCE)
                    {
                        FloorElevation = floorLevelLeft;
                    }
                }
                else if (Mathf.Abs(RightFootHeel.position.y - RightFootTip.position.y) < FOOT_HORIZONTAL_TOLERANCE)
                {
                    FloorElevation = floorLevelRight;
                }
            }

            if (LeftGrounded)
            {
                // A foot counts as lifted when it is more than 0.1 above the floor or faster than
                // 1 (the defaults). A foot 0.05 above the floor keeps its current state either
                // way.
                if (floorLevelLeft - FloorElevation > AscendingPositionThreshold || LeftFootSpeed > AscendingVelocityThreshold)
                {
                    LeftGrounded = false;
                    FootStateChanged(OnLeftFootLifted);
                }
            }
            else if (floorLevelLeft - FloorElevation < DescendingPositionThreshold && LeftFootSpeed < DescendingVelocityThreshold)
            {

                LeftGrounded = true;
                FootStateChanged(OnLeftFootGrounded);
            }

            if (RightGrounded)
            {
                if (floorLevelRight - FloorElevation > AscendingPositionThreshold || RightFootSpeed > AscendingVelocityThreshold)
                {
                    RightGrounded = false;
                    FootStateChanged(OnRightFootLifted);
                }
            }
            else if (floorLevelRight - FloorElevation < DescendingPositionThreshold && RightFootSpeed < DescendingVelocityThreshold)
            {
                RightGrounded = true;
                FootStateChanged(OnRightFootGrounded);
            }
        }

        public void ActivateStepDetection()
        {
            if (!enabled)
            {
                var humanoidSpawner = MonoBehaviourSingleton<DeviceSpawner>.Instance;
                if (humanoidSpawner)
                {
                    humanoidSpawner.OnHumanoidInstantiated += OnHumanoidInstantiated;
                    humanoidSpawner.OnHumanoidKilled += OnHumanoidKilled;
                }

                if (m_Skeleton == null) SetUpSkeleton();
                // Reset runs even without a skeleton. In that case the component stays disabled
                // but subscribed, and OnHumanoidInstantiated enables it once a humanoid spawns.
                ResetStepDetection();

                if (m_Skeleton != null) enabled = true;
            }
        }

        public void DeactivateStepDetection()
        {
            enabled = false;

            var humanoidSpawner = MonoBehaviourSingleton<DeviceSpawner>.Instance;
            if (humanoidSpawner)
            {
                humanoidSpawner.OnHumanoidKilled -= OnHumanoidKilled;
                humanoidSpawner.OnHumanoidInstantiated -= OnHumanoidInstantiated;
            }
        }

        public void ResetStepDetection()
        {
            // Both feet start grounded, so the first event after a reset is a lift. StepAnalysis,
            // which counts landings, adds no step until a foot comes down again.
            LeftGrounded = true;
            RightGrounded = true;
            lastVelocitiesLeftFoot.Reset();
            lastVelocitiesRightFoot.Reset();
        }

        private void SetUpSkeleton()
        {
            if (m_Skeleton == null)
            {
                var avatar = MonoBehaviourSingleton<ErgoController>.Instance.FocusedAvatar;
                m_Skeleton = avatar ? avatar.AssessmentAvatar : null;
            }

            if (m_Skeleton != null)
            {
                LeftFoot = m_Skeleton.GetBone(HumanBodyBones.LeftToes);
                RightFoot = m_Skeleton.GetBone(HumanBodyBones.RightToes);
                Hips = m_Skeleton.GetBone(HumanBodyBones.Hips);

                // Seeding the last positions keeps the first speed from being measured against a
                // stale or zero position.
                lastLeftFootPosition = LeftFoot.position;
                lastRightFootPosition = RightFoot.position;

                Transform leftShin = m_Skeleton.GetBone(HumanBodyBones.LeftFoot);
                Transform rightShin = m_Skeleton.GetBone(HumanBodyBones.RightFoot);

                LeftFootHeel = new GameObject("LeftFootHeel").transform;
                LeftFootTip = new GameObject("LeftFootTip").transform;
                RightFootHeel = new GameObject("RightFootHeel").transform;
                RightFootTip = new GameObject("RightFootTip").transform;

                // The markers are children of transforms under the foot bones, so their local
                // offsets move with the feet.
                LeftFootHeel.SetParent(leftShin.Find("shou_4:shoe_left").transform, false);
                LeftFootTip.SetParent(leftShin.Find("Robot_LeftToeBase").transform, false);
                RightFootHeel.SetParent(rightShin.Find("shou_4:shoe_right").transform, false);
                RightFootTip.SetParent(rightShin.Find("Robot_RightToeBase").transform, false);

                LeftFootHeel.localPosition = new Vector3(0, -0.0298f, -0.1f);
                LeftFootTip.localPosition = new Vector3(0, -0.0175f, 0.102f);
                RightFootHeel.localPosition = new Vector3(0, -0.0372f, -0.1f);
                RightFootTip.localPosition = new Vector3(0, -0.0175f, 0.102f);
            }
            else Debug.LogWarning("Step detection : humanoid is not spawned. Can't initialize the script.");
        }

        private void FootStateChanged(Action footEvent)
        {
            // The grounded flags are already updated when this runs, and the combined event fires
            // before the foot-specific one.
            OnFootStateChanged?.Invoke(LeftGrounded, RightGrounded);
            footEvent?.Invoke();
        }

        private void OnHumanoidInstantiated(GameObject humanoid)
        {
            // This handler is reached only while subscribed, between ActivateStepDetection and
            // DeactivateStepDetection. With m_Skeleton set here, SetUpSkeleton skips its own
            // lookup and binds the new humanoid's bones.
            m_Skeleton = humanoid.GetComponent<SyverioAvatar>().AssessmentAvatar;
            SetUpSkeleton();
            ResetStepDetection();
            enabled = true;
        }

        private void OnHumanoidKilled()
        {
            // Disabling first keeps LateUpdate from reading the cleared transforms. StepAnalysis
            // checks Hips and stops adding distance.
            enabled = false;

            m_Skeleton = null;
            LeftFoot = null;
            RightFoot = null;
            Hips = null;

            lastLeftFootPosition = Vector3.zero;
            lastRightFootPosition = Vector3.zero;

            LeftFootHeel = null;
            LeftFootTip = null;
            RightFootHeel = null;
            RightFootTip = null;
        }
    }
}
