/*
 * Plays a Peck animation trigger after random stretches of time.
 */
using UnityEngine;

namespace Unwilling.Environment
{
    public class ChickenController : MonoBehaviour
    {
        private float m_helperTimer;
        private Animator m_chickenAnimator;

        [SerializeField]
        private float m_randomIntervalToPeck = 4f;
        [SerializeField]
        private float m_maxIntervalToPeck = 8f;


        private void Start()
        {
            m_chickenAnimator = GetComponent<Animator>();
        }

        private void Update()
        {
            m_helperTimer += Time.deltaTime;

            // The first peck waits 4 + 4 = 8 seconds. Each later wait is 4 plus a random value
            // from 4 to m_maxIntervalToPeck, so 8 to 12 seconds with the defaults.
            if (m_helperTimer >= 4f + m_randomIntervalToPeck)
            {
                Peck();
                m_helperTimer = 0f;
                m_randomIntervalToPeck = Random.Range(4f, m_maxIntervalToPeck);
            }
        }

        private void Peck()
        {
            m_chickenAnimator.SetTrigger("Peck");
        }
    }
}
