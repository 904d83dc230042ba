/*
 * Editor helper, run from the component's context menu, that lines up fence transforms in a
 * diagonal chain.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Unwilling.Test
{
    public class OrderBigFenceSprites : MonoBehaviour
    {
        [SerializeField]
        private float m_xAxisOffset = 0.2f;

        [SerializeField]
        private float m_yAxisOffset = 0.1f;

        [SerializeField]
        private List<Transform> m_fencesPositions = new List<Transform>();

        [ContextMenu("ORDER FENCE")]
        private void OrderFences()
        {
            // Starts at 1 so the first transform stays as the anchor. Each following one sits
            // m_xAxisOffset left of and m_yAxisOffset above the already moved previous one,
            // keeping its z. With the defaults, an anchor at (0, 0) gives (-0.2, 0.1), then (-0.4,
            // 0.2).
            for (int i = 1; i < m_fencesPositions.Count; i++)
            {
                m_fencesPositions[i].position = new Vector3(
                                   m_fencesPositions[i - 1].position.x - m_xAxisOffset,
                                   m_fencesPositions[i - 1].position.y + m_yAxisOffset,
                                   m_fencesPositions[i - 1].position.z);
            }
        }
    }
}
