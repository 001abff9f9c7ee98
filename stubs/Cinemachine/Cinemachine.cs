// Stand-in for Cinemachine (Unity camera package): the brain, the virtual camera and its transposer, as the
// game calls them. Nothing is rendered or blended; the cameras hold what is set on them.
using UnityEngine;

namespace Cinemachine
{
    /// <summary>Drives the Unity camera on its GameObject.</summary>
    public class CinemachineBrain : MonoBehaviour
    {
        private Camera mOutputCamera;

        /// <summary>The Camera on this GameObject; one is added when there is none, as the brain requires one.</summary>
        public Camera OutputCamera
        {
            get
            {
                if (mOutputCamera == null)
                {
                    mOutputCamera = GetComponent<Camera>();
                    if (mOutputCamera == null)
                    {
                        mOutputCamera = gameObject.AddComponent<Camera>();
                    }
                }
                return mOutputCamera;
            }
        }
    }

    public class CinemachineVirtualCameraBase : MonoBehaviour
    {
        /// <summary>Puts the camera at the given position at once.</summary>
        public virtual void SetStateRawPosition(Vector3 pos)
        {
            transform.position = pos;
        }
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public Transform LookAt { get; set; }

        public Transform Follow { get; set; }

        /// <summary>The pipeline component of that type on this camera or its children (null when it has none).</summary>
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            return GetComponentInChildren<T>();
        }
    }

    public class CinemachineComponentBase : MonoBehaviour
    {
    }

    /// <summary>Follows the target at an offset.</summary>
    public class CinemachineTransposer : CinemachineComponentBase
    {
        public Vector3 m_FollowOffset = new Vector3(0f, 0f, -10f);

        public float m_ZDamping = 1f;
    }
}
