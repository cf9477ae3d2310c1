using UnityEngine;

namespace CYTATOR.SyverioLive.Mediapipe
{
	/// <summary>
	/// Turns one frame of pose landmarks into world rotations for the avatar's humanoid bones, with
	/// the neck and head handled apart from the landmark-indexed bones.
	/// </summary>
	public class AvatarArticulationRotation
	{
		/// <summary>
		/// Index arrays are referenced to a link between a parent and its child limb.
		/// </summary>
		readonly int[] m_ParentChildLink;

		/// <summary>
		/// Marks a landmark that drives no bone or has no child in the limb chain.
		/// </summary>
		private const int INVALID_BONE = -1;

		/// <summary>
		/// The array is indexed by PoseLandmark.
		/// </summary>
		private readonly Transform[] m_AvatarArticulations;

		/// <summary>
		/// Enable orientation between the neck and head.
		/// </summary>
		private readonly Transform m_NeckArticulation, m_HeadArticulation;

		/// <summary>
		/// AvatarArticulationRotation is processing the avatar orientation from Google
		/// Mediapipe. The parent-child correlation indexes are being use to compute vectors.
		/// </summary>
		/// <param name="avatarAnimator">Avatar animator</param>
		public AvatarArticulationRotation(Animator avatarAnimator)
		{
			// Each hip, knee, shoulder and elbow points to the next joint down its limb, so a
			// bone's direction is the vector from one entry to the one it links to.
			m_ParentChildLink = new int[EnumExtension.Count<PoseLandmark>()].Populate(INVALID_BONE);
			// Configuration of the parent/child correlation indexes for the legs
			m_ParentChildLink[(int)PoseLandmark.LEFT_HIP]		= (int)PoseLandmark.LEFT_KNEE;
			m_ParentChildLink[(int)PoseLandmark.LEFT_KNEE]		= (int)PoseLandmark.LEFT_ANKLE;
			m_ParentChildLink[(int)PoseLandmark.RIGHT_HIP]		= (int)PoseLandmark.RIGHT_KNEE;
			m_ParentChildLink[(int)PoseLandmark.RIGHT_KNEE]		= (int)PoseLandmark.RIGHT_ANKLE;

			// Configuration of the parent/child correlation indexes for the arms
			m_ParentChildLink[(int)PoseLandmark.LEFT_SHOULDER]	= (int)PoseLandmark.LEFT_ELBOW;
			m_ParentChildLink[(int)PoseLandmark.LEFT_ELBOW]		= (int)PoseLandmark.LEFT_WRIST;
			m_ParentChildLink[(int)PoseLandmark.RIGHT_SHOULDER]	= (int)PoseLandmark.RIGHT_ELBOW;
			m_ParentChildLink[(int)PoseLandmark.RIGHT_ELBOW]	= (int)PoseLandmark.RIGHT_WRIST;

			// Configuration of the avatar bone driven by each landmark
			int[] avatarJointsLandmarksIndex = new int[EnumExtension.Count<PoseLandmark>() - 4].Populate(INVALID_BONE);
			avatarJointsLandmarksIndex[(int)PoseLandmark.LEFT_SHOULDER]		= (int)HumanBodyBones.LeftUpperArm;
			avatarJointsLandmarksIndex[(int)PoseLandmark.RIGHT_SHOULDER]	= (int)HumanBodyBones.RightUpperArm;
			avatarJointsLandmarksIndex[(int)PoseLandmark.LEFT_ELBOW]		= (int)HumanBodyBones.LeftLowerArm;
			avatarJointsLandmarksIndex[(int)PoseLandmark.RIGHT_ELBOW]		= (int)HumanBodyBones.RightLowerArm;
			avatarJointsLandmarksIndex[(int)PoseLandmark.LEFT_WRIST]		= (int)HumanBodyBones.LeftHand;
			avatarJointsLandmarksIndex[(int)PoseLandmark.RIGHT_WRIST]		= (int)HumanBodyBones.RightHand;
			avatarJointsLandmarksIndex[(int)PoseLandmark.LEFT_HIP]			= (int)HumanBodyBones.LeftUpperLeg;
			avatarJointsLandmarksIndex[(int)PoseLandmark.RIGHT_HIP]			= (int)HumanBodyBones.RightUpperLeg;
			avatarJointsLandmarksIndex[(int)PoseLandmark.LEFT_KNEE]			= (int)HumanBodyBones.LeftLowerLeg;
			avatarJointsLandmarksIndex[(int)PoseLandmark.RIGHT_KNEE]		= (int)HumanBodyBones.RightLowerLeg;
			avatarJointsLandmarksIndex[(int)PoseLandmark.LEFT_ANKLE]		= (int)HumanBodyBones.LeftFoot;
			avatarJointsLandmarksIndex[(int)PoseLandmark.RIGHT_ANKLE]		= (int)HumanBodyBones.RightFoot;
			// Heel and foot index both map to the toes bone, so whichever is read gives the same
			// transform.
			avatarJointsLandmarksIndex[(int)PoseLandmark.LEFT_HEEL]			= (int)HumanBodyBones.LeftToes;
			avatarJointsLandmarksIndex[(int)PoseLandmark.RIGHT_HEEL]		= (int)HumanBodyBones.RightToes;
			avatarJointsLandmarksIndex[(int)PoseLandmark.LEFT_FOOT_INDEX]	= (int)HumanBodyBones.LeftToes;
			avatarJointsLandmarksIndex[(int)PoseLandmark.RIGHT_FOOT_INDEX]	= (int)HumanBodyBones.RightToes;
			avatarJointsLandmarksIndex[(int)PoseLandmark.SPINE]				= (int)HumanBodyBones.Chest;
			avatarJointsLandmarksIndex[(int)PoseLandmark.PELVIS]			= (int)HumanBodyBones.Hips;

			// Full landmark count so any PoseLandmark can index it directly; unmapped slots stay
			// null.
			m_AvatarArticulations = new Transform[EnumExtension.Count<PoseLandmark>()];

			for (int i = 0; i < avatarJointsLandmarksIndex.Length; i++)
			{
				if (avatarJointsLandmarksIndex[i] != INVALID_BONE)
				{
					// GetBoneTransform can return null when the rig lacks that bone, and
					// ProcessAvatarRotation later writes to these entries without a null check.
					m_AvatarArticulations[i] = avatarAnimator.GetBoneTransform((HumanBodyBones)avatarJointsLandmarksIndex[i]);
				}
			}

			m_NeckArticulation = avatarAnimator.GetBoneTransform(HumanBodyBones.Neck);
			m_HeadArticulation = avatarAnimator.GetBoneTransform(HumanBodyBones.Head);
		}

		/// <summary>
		/// Function responsible for performing the necessary orientations
		/// to control the avatar without mistakes.
		/// </summary>
		/// <param name="poseLandmarks"></param>
		public void ProcessAvatarRotation(Vector3[] poseLandmarks)
		{
			// Expects poseLandmarks indexed by PoseLandmark, including the SPINE and PELVIS
			// entries used below.
			Vector3 shoulderMidVector = (poseLandmarks[(int)PoseLandmark.RIGHT_SHOULDER] + poseLandmarks[(int)PoseLandmark.LEFT_SHOULDER]) / 2;
			Vector3 hipVector = shoulderMidVector - poseLandmarks[(int)PoseLandmark.PELVIS];
			// Zeroing depth keeps the torso's up axis in the image plane, so leaning toward or
			// away from the camera does not tilt the hips or chest.
			hipVector.z = 0;

			// Hips and chest orientation
			m_AvatarArticulations[(int)PoseLandmark.PELVIS].rotation = Quaternion.FromToRotation(Vector3.up, hipVector) * Quaternion.FromToRotation(Vector3.right, poseLandmarks[(int)PoseLandmark.RIGHT_HIP] - poseLandmarks[(int)PoseLandmark.LEFT_HIP]);
			// Same up vector as the pelvis; only the shoulder line differs, so the chest twists
			// apart from the hips but never bends apart from them.
			m_AvatarArticulations[(int)PoseLandmark.SPINE].rotation = Quaternion.FromToRotation(Vector3.up, hipVector) * Quaternion.FromToRotation(Vector3.right, poseLandmarks[(int)PoseLandmark.RIGHT_SHOULDER] - poseLandmarks[(int)PoseLandmark.LEFT_SHOULDER]);

			// Orientation of arms
			m_AvatarArticulations[(int)PoseLandmark.LEFT_SHOULDER].rotation			= Quaternion.FromToRotation(Vector3.right, poseLandmarks[(int)PoseLandmark.LEFT_SHOULDER] - poseLandmarks[m_ParentChildLink[(int)PoseLandmark.LEFT_SHOULDER]]);
			m_AvatarArticulations[(int)PoseLandmark.LEFT_ELBOW].rotation			= Quaternion.FromToRotation(Vector3.right, poseLandmarks[(int)PoseLandmark.LEFT_ELBOW] - poseLandmarks[m_ParentChildLink[(int)PoseLandmark.LEFT_ELBOW]]);
			// Right side subtracts in the opposite order to the left, so both arms map their bone
			// direction onto positive x.
			m_AvatarArticulations[(int)PoseLandmark.RIGHT_SHOULDER].rotation		= Quaternion.FromToRotation(Vector3.right, poseLandmarks[m_ParentChildLink[(int)PoseLandmark.RIGHT_SHOULDER]] - poseLandmarks[(int)PoseLandmark.RIGHT_SHOULDER]);
			m_AvatarArticulations[(int)PoseLandmark.RIGHT_ELBOW].rotation			= Quaternion.FromToRotation(Vector3.right, poseLandmarks[m_ParentChildLink[(int)PoseLandmark.RIGHT_ELBOW]] - poseLandmarks[(int)PoseLandmark.RIGHT_ELBOW]);

			// Orientation of legs
			m_AvatarArticulations[(int)PoseLandmark.LEFT_HIP].rotation				= Quaternion.FromToRotation(Vector3.down, poseLandmarks[m_ParentChildLink[(int)PoseLandmark.LEFT_HIP]] - poseLandmarks[(int)PoseLandmark.LEFT_HIP]);
			m_AvatarArticulations[(int)PoseLandmark.LEFT_KNEE].rotation				= Quaternion.FromToRotation(Vector3.down, poseLandmarks[m_ParentChildLink[(int)PoseLandmark.LEFT_KNEE]] - poseLandmarks[(int)PoseLandmark.LEFT_KNEE]);
			m_AvatarArticulations[(int)PoseLandmark.RIGHT_HIP].rotation				= Quaternion.FromToRotation(Vector3.down, poseLandmarks[m_ParentChildLink[(int)PoseLandmark.RIGHT_HIP]] - poseLandmarks[(int)PoseLandmark.RIGHT_HIP]);
			m_AvatarArticulations[(int)PoseLandmark.RIGHT_KNEE].rotation			= Quaternion.FromToRotation(Vector3.down, poseLandmarks[m_ParentChildLink[(int)PoseLandmark.RIGHT_KNEE]] - poseLandmarks[(int)PoseLandmark.RIGHT_KNEE]);

			// Orientation of feet
			m_AvatarArticulations[(int)PoseLandmark.LEFT_ANKLE].rotation			= Quaternion.FromToRotation(Vector3.forward, poseLandmarks[(int)PoseLandmark.LEFT_FOOT_INDEX] - poseLandmarks[(int)PoseLandmark.LEFT_HEEL]);
			m_AvatarArticulations[(int)PoseLandmark.RIGHT_ANKLE].rotation			= Quaternion.FromToRotation(Vector3.forward, poseLandmarks[(int)PoseLandmark.RIGHT_FOOT_INDEX] - poseLandmarks[(int)PoseLandmark.RIGHT_HEEL]);

			// The midpoint between the two sides of the head, used as the top end of the neck
			// vector.
			Vector3 headMidpoint = (poseLandmarks[(int)PoseLandmark.LEFT_HEAD_REFERENCE] + poseLandmarks[(int)PoseLandmark.RIGHT_HEAD_REFERENCE]) / 2;

			// Neck orientation
			m_NeckArticulation.rotation = Quaternion.FromToRotation(Vector3.up, headMidpoint - shoulderMidVector);

			// Head orientation
			Vector3 headUp = poseLandmarks[(int)PoseLandmark.TOP_HEAD_REFERENCE] - poseLandmarks[(int)PoseLandmark.BOTTOM_HEAD_REFERENCE];
			// Drops x so only the bottom-to-top line's height and depth tilt the head; side-to-side
			// heading comes from the line between the head's sides.
			Quaternion inclination = Quaternion.FromToRotation(Vector3.up, new Vector3(0, headUp.y, headUp.z));
			Quaternion lookingForwards = Quaternion.FromToRotation(Vector3.right, poseLandmarks[(int)PoseLandmark.RIGHT_HEAD_REFERENCE] - poseLandmarks[(int)PoseLandmark.LEFT_HEAD_REFERENCE]);

			// Tilt is applied after the side-to-side heading, so swapping the factors gives a
			// different head pose.
			m_HeadArticulation.rotation = inclination * lookingForwards;
		}
	}
}
