/*
 * Widens an orthographic camera each Update as the player nears a point. The size is a linear
 * function of the distance between them, but it changes only while that distance lies between the
 * finish and start radii. Outside that band it keeps its last value.
 */
using Unwilling.Character;
using Unwilling.Utils;
using UnityEngine;

namespace Unwilling.Camera
{
    public class CameraZoomOutExitCity : MonoBehaviour
    {
        [SerializeField]
        UnityEngine.Camera m_camera;
        [SerializeField]
        UnityEngine.Camera m_auxiliarCamera;
        [SerializeField]
        Transform m_pointToCheckDistance;
        [SerializeField]
        float m_aditionalMaxCameraZoom;
        [SerializeField]
        float m_distanceToStartZoom;
        [SerializeField]
        float m_distanceToFinishZoom;

        private float m_initialZoom;

        void Start()
        {
            // The size at Start is the base that the formula adds to.
            m_initialZoom = m_camera.orthographicSize;
        }

        void Update()
        {
            CheckDistance();
        }

        private void OnDrawGizmos()
        {
            Gizmos.DrawWireSphere(m_pointToCheckDistance.position, m_distanceToStartZoom);
            Gizmos.DrawWireSphere(m_pointToCheckDistance.position, m_distanceToStartZoom - m_distanceToFinishZoom);
            Gizmos.DrawWireSphere(m_pointToCheckDistance.position, m_distanceToFinishZoom);
        }

        private void CheckDistance()
        {
            float distance = Vector3.Distance(Singleton<PlayerController>.Instance.GetPlayerPosition(), m_pointToCheckDistance.position);
            if (distance <= m_distanceToStartZoom && distance >= m_distanceToFinishZoom)
            {
                // Equals the initial size at the start radius and grows by
                // m_aditionalMaxCameraZoom/m_distanceToStartZoom for each unit closer. Example:
                // initial 5, extra 2, start 10 and distance 6 give 5 + 0.2*4 = 5.8.
                m_camera.orthographicSize = m_initialZoom + (-m_aditionalMaxCameraZoom / m_distanceToStartZoom) * (distance - m_distanceToStartZoom);
            }
        }
    }
}
