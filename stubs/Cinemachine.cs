// Stand-in for Cinemachine: a virtual camera component that only holds what it follows and looks at.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public Transform Follow;
        public Transform LookAt;
    }
}
