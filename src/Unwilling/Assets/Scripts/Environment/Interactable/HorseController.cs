/*
 * Animates a horse split into a front Animator and a back Animator, each on its own random timer.
 * Every frame CheckForAnimChange advances both timers. When a timer passes its limit, it resets,
 * draws a new limit between its min and max, and fires a random trigger on that half. The two
 * halves therefore change independently.
 */
using UnityEngine;

namespace Unwilling.Environment
{
    public class HorseController : MonoBehaviour
    {

        /// <summary>
        /// The limits are drawn in Start and redrawn after each change; the Passed fields count
        /// seconds since the last change.
        /// </summary>
        private float m_timeToChangeFrontAnim;
        private float m_timeToChangeFrontAnimPassed;
        private float m_timeToChangeBackAnim;
        private float m_timeToChangeBackAnimPassed;

        [SerializeField]
        private Animator m_frontAnimator;
        [SerializeField]
        private Animator m_backAnimator;

        [SerializeField]
        private float m_minTimeToChangeFrontAnim = 2f;
        [SerializeField]
        private float m_maxTimeToChangeFrontAnim = 7f;
        [SerializeField]
        private float m_minTimeToChangeBackAnim = 2f;
        [SerializeField]
        private float m_maxTimeToChangeBackAnim = 7f;


        private void Start()
        {
            m_timeToChangeFrontAnim = Random.Range(m_minTimeToChangeFrontAnim, m_maxTimeToChangeFrontAnim);
            m_timeToChangeBackAnim = Random.Range(m_minTimeToChangeBackAnim, m_maxTimeToChangeBackAnim);
        }

        private void Update()
        {
            CheckForAnimChange();
        }

        private void CheckForAnimChange()
        {
            // Time is added only on frames where the limit is not exceeded, and the test is
            // strictly greater. A change therefore fires on the first frame after the accumulated
            // time passes the limit.
            if (m_timeToChangeFrontAnimPassed > m_timeToChangeFrontAnim)
            {
                m_timeToChangeFrontAnimPassed = 0f;
                m_timeToChangeFrontAnim = Random.Range(m_minTimeToChangeFrontAnim, m_maxTimeToChangeFrontAnim);
                FrontAnimChange();
            }
            else
            {
                m_timeToChangeFrontAnimPassed += Time.deltaTime;
            }

            if (m_timeToChangeBackAnimPassed > m_timeToChangeBackAnim)
            {
                m_timeToChangeBackAnimPassed = 0f;
                m_timeToChangeBackAnim = Random.Range(m_minTimeToChangeBackAnim, m_maxTimeToChangeBackAnim);
                BackAnimChange();
            }
            else
            {
                m_timeToChangeBackAnimPassed += Time.deltaTime;
            }

        }

        private void FrontAnimChange()
        {
            // Integer Random.Range excludes the upper bound, giving an index from 0 to Length - 1.
            // Every parameter on the Animator can be picked and is fired as a trigger.
            int parameter = Random.Range(0, m_frontAnimator.parameters.Length);
            m_frontAnimator.SetTrigger(m_frontAnimator.parameters[parameter].name);
        }

        private void BackAnimChange()
        {
            int parameter = Random.Range(0, m_backAnimator.parameters.Length);
            m_backAnimator.SetTrigger(m_backAnimator.parameters[parameter].name);
        }
    }
}
