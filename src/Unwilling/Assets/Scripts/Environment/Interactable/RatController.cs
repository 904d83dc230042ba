/*
 * Moves an ambient rat from idle into a straight-line escape. While IDLE it counts toward a random
 * escape time. When that time passes, or a player or NPC enters its trigger, it plays the run
 * animation, sets a fixed velocity along m_dirToEscape and switches to ESCAPING. In ESCAPING,
 * Escape destroys the rat once it is within 0.1 of a target point fixed in Start.
 */
using UnityEngine;
using DG.Tweening;
using FMODUnity;
using Unwilling.Isometric;
using Unwilling.Audio;

namespace Unwilling.Environment
{
    [RequireComponent(typeof(Rigidbody2D))]
    public class RatController : MonoBehaviour
    {


        [Range(0f, 30f), SerializeField]
        private int m_minTimeToEscape = 7;
        [Range(0f, 30f), SerializeField]
        private int m_maxTimeToEscape = 17;
        private int m_timeToEscape;
        private float m_timeToEscapePassed;

        private int m_minTimeToMoveHead = 5;
        private int m_maxTimeToMoveHead = 10;
        private int m_timeToMoveHead;
        private float m_timeToMoveHeadPassed;

        [Range(0f, 20f), SerializeField]
        private float m_distToDestroy;
        [SerializeField]
        private IsoVector2.IsoDir m_dirToEscape;

        /// <summary>
        /// Computed once in Start as the start position plus the escape direction times
        /// m_distToDestroy. It does not move if the rat is moved before escaping.
        /// </summary>
        private Vector2 m_targetPos;
        /// <summary>
        /// Written directly into the Rigidbody2D velocity when the escape starts; nothing here
        /// changes the velocity afterwards.
        /// </summary>
        private float m_moveSpeed = 2.6f;

        private Transform m_trans;
        private Rigidbody2D m_rBody2D;
        private Animator m_animator;

        private RatState m_ratState;

        private enum RatState
        {
            IDLE,
            ESCAPING
        }

        private void Awake()
        {
            m_trans = transform;
            m_rBody2D = GetComponent<Rigidbody2D>();
            m_animator = GetComponent<Animator>();
        }

        private void Start()
        {
            m_targetPos = m_trans.position + (Vector3)IsoVector2.GetVectorFromDirection(m_dirToEscape) * m_distToDestroy;
            // Integer Random.Range excludes the maximum: 7 to 16 seconds for the escape with the
            // defaults, and 5 to 9 for the head timer.
            m_timeToEscape = Random.Range(m_minTimeToEscape, m_maxTimeToEscape);
            m_timeToMoveHead = Random.Range(m_minTimeToMoveHead, m_maxTimeToMoveHead);
        }

        private void Update()
        {
            switch (m_ratState)
            {
                case RatState.IDLE:
                    CheckForEscape();
                    break;
                case RatState.ESCAPING:
                    Escape();
                    break;
                default:
                    break;
            }
        }

        private void OnTriggerEnter2D(Collider2D col)
        {
            // Not gated by state, so a contact while already ESCAPING fires the run trigger again
            // and sets the velocity again.
            if (col.CompareTag("Player") || col.CompareTag("NPC"))
            {
                m_animator.SetTrigger("Run_34f");
                m_rBody2D.velocity = IsoVector2.GetVectorFromDirection(m_dirToEscape) * m_moveSpeed;
                m_ratState = RatState.ESCAPING;
            }
        }

        private void OnDrawGizmos() {
            Gizmos.color = Color.magenta;
            Gizmos.DrawLine(transform.position, transform.position + (Vector3)IsoVector2.GetVectorFromDirection(m_dirToEscape) * m_distToDestroy);
            Gizmos.DrawWireSphere(transform.position + (Vector3)IsoVector2.GetVectorFromDirection(m_dirToEscape) * m_distToDestroy, 0.1f);
        }

        private void CheckForEscape()
        {
            // Runs only in IDLE; elapsed time is added on frames that don't reach the limit.
            if (m_timeToEscapePassed >= m_timeToEscape)
            {
                m_timeToEscapePassed = 0f;
                m_animator.SetTrigger("Run_34f");
                m_rBody2D.velocity = IsoVector2.GetVectorFromDirection(m_dirToEscape) * m_moveSpeed;
                m_ratState = RatState.ESCAPING;
            }
            else
            {
                m_timeToEscapePassed += Time.deltaTime;
            }
        }

        private void CheckForHeadMoving()
        {
            // Same counting pattern as CheckForEscape: on reaching the limit it fires Head_34f and
            // draws a new limit of 5 to 9 seconds.
            if (m_timeToMoveHeadPassed >= m_timeToMoveHead)
            {
                m_timeToMoveHeadPassed = 0f;
                m_timeToMoveHead = Random.Range(m_minTimeToMoveHead, m_maxTimeToMoveHead);
                m_animator.SetTrigger("Head_34f");
            }
            else
            {
                m_timeToMoveHeadPassed += Time.deltaTime;
            }
        }

        private void Escape()
        {
            // Arrival is judged by position alone, with a 0.1-unit tolerance around m_targetPos.
            if (Vector2.Distance(m_trans.position, m_targetPos) < 0.1f)
            {
                Destroy(gameObject);
            }
        }
    }
}
