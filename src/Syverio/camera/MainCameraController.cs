using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Ergo;
using UnityEngine;

namespace CYTATOR.Syverio.camera
{
    public enum CameraBehavior
    {
        /// <summary>The camera stays where it is.</summary>
        Fixed,
        /// <summary>The camera orbits a target (MouseOrbitTarget).</summary>
        Target
    }

    /// <summary>Moves the main camera through one behaviour component at a time.</summary>
    public class MainCameraController : MonoBehaviourSingleton<MainCameraController>
    {
        private CameraBehavior m_BehaviorType = CameraBehavior.Fixed;

        /// <summary>The component of the current behaviour; null when Fixed.</summary>
        public AbstractCameraBehavior AbstractBehavior { get; private set; }

        public CameraBehavior BehaviorType
        {
            get { return m_BehaviorType; }
            set
            {
                if (value == m_BehaviorType)
                    return;
                m_BehaviorType = value;
                if (AbstractBehavior)
                    DestroyImmediate(AbstractBehavior);
                AbstractBehavior = value == CameraBehavior.Target ? gameObject.AddComponent<MouseOrbitTarget>() : null;
            }
        }
    }

    public abstract class AbstractCameraBehavior : MonoBehaviour
    {
    }

    /// <summary>Looks at a target from a distance; dragging with the right mouse button turns around it.</summary>
    public class MouseOrbitTarget : AbstractCameraBehavior
    {
        public float Distance = 3f;
        public float Yaw = 180f;
        public float Pitch = 10f;
        public float Speed = 5f;

        private Transform m_Target;

        /// <summary>Targets the avatar's hips (its root when it has none).</summary>
        public void SetTarget(SyverioAvatar avatar)
        {
            m_Target = avatar ? avatar.Animator.GetBoneTransform(HumanBodyBones.Hips) ?? avatar.transform : null;
        }

        private void LateUpdate()
        {
            if (m_Target == null)
                return;
            if (Input.GetMouseButton(1))
            {
                Yaw += Input.GetAxis("Mouse X") * Speed;
                Pitch = Mathf.Clamp(Pitch - Input.GetAxis("Mouse Y") * Speed, -80f, 80f);
            }
            transform.position = m_Target.position - Quaternion.Euler(Pitch, Yaw, 0) * Vector3.forward * Distance;
            transform.LookAt(m_Target);
        }
    }
}
