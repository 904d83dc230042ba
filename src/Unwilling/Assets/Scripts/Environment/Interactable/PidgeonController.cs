/*
 * Drives an ambient pigeon through three states. IDLE plays random Eat or Tuck animations and
 * counts toward an escape it starts by itself. QUIET plays the same animations but never escapes.
 * FLYING only watches the distance from the start point and destroys the bird once it is far
 * enough away. Contact with the player or an NPC, or the escape timer, fires the flight animation
 * and switches to FLYING. The physical push comes from StartFlying and FlapWings, whose force
 * direction depends on m_isPidgeonBack and the sprite's flipX.
 */
using UnityEngine;
using DG.Tweening;
using Unwilling.Transitions;
using Unwilling.Ink;
using Unwilling.Audio;
using Unwilling.Isometric;
using FMODUnity;

namespace Unwilling.Environment
{
    public class PidgeonController : MonoBehaviour
    {

        /// <summary>
        /// Picks the flight direction. Back pigeons fly right (left when flipX) and start with an
        /// upward kick; the others fly left (right when flipX) and start with a downward one. The
        /// gizmo line uses the same directions.
        /// </summary>
        [SerializeField]
        private bool m_isPidgeonBack;

        [SerializeField]
        private PidgeonState m_pidgeonState;

        [Range(0f, 30f), SerializeField]
        private int m_minTimeToEscape = 7;
        [Range(0f, 30f), SerializeField]
        private int m_maxTimeToEscape = 17;
        /// <summary>
        /// Drawn in Start with integer Random.Range, which excludes the maximum, so 7 to 16 seconds
        /// with the defaults.
        /// </summary>
        private int m_timeToEscape;
        private float m_timeToEscapePassed;

        private float m_helperTimer;
        [Range(0f, 30f), SerializeField]
        private int m_minTimeToTuckOrEat = 5;
        [Range(0f, 30f), SerializeField]
        private int m_maxTimeToTuckOrEat = 12;
        /// <summary>
        /// Replaced in Start by an integer draw from m_minTimeToTuckOrEat up to but excluding
        /// m_maxTimeToTuckOrEat, so 5 to 11 seconds by default.
        /// </summary>
        private float m_timeToTriggerThings = 2f;

        /// <summary>
        /// Only half of this is used, as the horizontal part of the delayed push for front pigeons:
        /// 90.
        /// </summary>
        private float m_initialHorizontalForce = 180f;
        private float m_verticalWingFlapForce = 55f;

        [Range(0f, 50f), SerializeField]
        private float m_distToDestroy;

        private Transform m_trans;
        private Rigidbody2D m_rBody2D;
        private Animator m_animator;
        private SpriteRenderer m_spriteRenderer;
        private IsometricMovingObject m_floorHeight;
        /// <summary>
        /// Captured in Awake; Escape measures distance from this point.
        /// </summary>
        private Vector3 m_originalPos;

        [EventRef, SerializeField]
        private string m_wingFlapSound;

        private enum PidgeonState
        {
            IDLE,
            FLYING,
            QUIET
        }

        private void Awake()
        {
            m_trans = transform;
            m_rBody2D = GetComponent<Rigidbody2D>();
            m_animator = GetComponent<Animator>();
            m_spriteRenderer = GetComponent<SpriteRenderer>();
            m_floorHeight = GetComponent<IsometricMovingObject>();
            m_originalPos = m_trans.position;
        }

        private void Start()
        {
            m_timeToEscape = Random.Range(m_minTimeToEscape, m_maxTimeToEscape);
            m_timeToTriggerThings = Random.Range(m_minTimeToTuckOrEat, m_maxTimeToTuckOrEat);
            m_helperTimer = 0f;
        }

        private void Update()
        {
            switch (m_pidgeonState)
            {
                case PidgeonState.IDLE:
                    TriggerRandomBehaviour();
                    CheckForEscape();
                    break;
                case PidgeonState.FLYING:
                    Escape();
                    break;
                case PidgeonState.QUIET:
                    TriggerRandomBehaviour();
                    break;
                default:
                    break;
            }
        }


        private void OnTriggerEnter2D(Collider2D col)
        {
            // Only an IDLE pigeon reacts; a FLYING or QUIET one ignores the contact.
            if (col.CompareTag("Player") || col.CompareTag("NPC"))
            {
                if (m_pidgeonState == PidgeonState.IDLE)
                {
                    m_timeToEscapePassed = 0f;
                    m_animator.SetTrigger("Start_Flight_34_f");
                    m_pidgeonState = PidgeonState.FLYING;
                }
            }
        }

        private void OnDrawGizmos()
        {
            var sprite = GetComponent<SpriteRenderer>();

            Gizmos.color = Color.magenta;

            if (m_isPidgeonBack)
            {
                Gizmos.DrawLine(transform.position, transform.position + (sprite.flipX ? Vector3.left : Vector3.right) * m_distToDestroy);
                Gizmos.DrawWireSphere(transform.position + (sprite.flipX ? Vector3.left : Vector3.right) * m_distToDestroy, 0.1f);
            }
            else
            {
                Gizmos.DrawLine(transform.position, transform.position + (sprite.flipX ? Vector3.right : Vector3.left) * m_distToDestroy);
                Gizmos.DrawWireSphere(transform.position + (sprite.flipX ? Vector3.right : Vector3.left) * m_distToDestroy, 0.1f);
            }
        }

        public void StartFlying()
        {
            // Switched to the front sorting layer for the whole flight.
            m_spriteRenderer.sortingLayerName = "Front-Ground";

            if (m_isPidgeonBack)
            {
                // Applies an initial kick of 120 sideways and 65 up. After 0.4 seconds the floor
                // height drops to -1.9, gravity is reduced to 0.3 and a second push of 130 along a
                // fixed angle is applied.
                m_rBody2D.AddForce(new Vector2(m_spriteRenderer.flipX ? -120 : 120, 65));

                DOTween.Sequence().AppendInterval(0.4f).AppendCallback(() => {
                    m_floorHeight.floorHeight = -1.9f;
                    // Unity compares a destroyed Rigidbody2D as equal to null. The physics changes
                    // are therefore skipped if the pigeon was destroyed during the 0.4-second
                    // wait.
                    if (m_rBody2D != null)
                    {
                        m_rBody2D.gravityScale = 0.3f;
                        m_rBody2D.AddForce(new Vector2(m_spriteRenderer.flipX ? Mathf.Cos(2.35619449f) : Mathf.Cos(0.785398163f), Mathf.Sin(0.95993114f)) * 130f);
                    }
                });
                
            }
            else
            {
                // Front pigeons start with a kick of 120 sideways and 65 downward (y = -65). After
                // the same 0.4-second delay they get a push of 90 sideways and 50 up.
                m_rBody2D.AddForce(new Vector2(m_spriteRenderer.flipX ? 120 : -120, -65));

                DOTween.Sequence().AppendInterval(0.4f).AppendCallback(() => {
                    m_floorHeight.floorHeight = -1.9f;
                    if (m_rBody2D != null)
                    {
                        m_rBody2D.gravityScale = 0.3f;
                        m_rBody2D.AddForce(new Vector2(m_spriteRenderer.flipX ? m_initialHorizontalForce / 2f : -m_initialHorizontalForce / 2f, 50));
                    }
                });
            }

        }


        private void CheckForEscape()
        {
            if (m_timeToEscapePassed >= m_timeToEscape)
            {
                m_timeToEscapePassed = 0f;
                m_animator.SetTrigger("Start_Flight_34_f");
                m_pidgeonState = PidgeonState.FLYING;
            }
            else
            {
                m_timeToEscapePassed += Time.deltaTime;
            }
        }

        private void FlapWings()
        {
            if (m_isPidgeonBack)
            {
                // Each flap adds 5 sideways in the flight direction and an upward push of 80% to
                // 100% of m_verticalWingFlapForce, which is 44 to 55 with the default.
                m_rBody2D.AddForce(new Vector2(m_spriteRenderer.flipX ? -5f : 5f, m_verticalWingFlapForce * Random.Range(0.8f, 1f)));
            }
            else
            {
                m_rBody2D.AddForce(new Vector2(m_spriteRenderer.flipX ? 5f : -5f, m_verticalWingFlapForce * Random.Range(0.8f, 1f)));
            }

        }

        private void Escape()
        {
            // Straight-line distance from m_originalPos, so flight in any direction counts.
            if (Vector2.Distance(m_trans.position, m_originalPos) > m_distToDestroy)
            {

                // DOTween.Kill(this) kills tweens whose target is this component before the object
                // is destroyed.
                DOTween.Kill(this);
                Destroy(gameObject);

            }

        }

        private void TriggerRandomBehaviour()
        {
            if (m_helperTimer >= m_timeToTriggerThings)
            {
                // Integer Random.Range(0, 100) gives 0 to 99. Values 41 to 99 pick Eat, so Eat has
                // 59 chances in 100 and Tuck has 41.
                if (Random.Range(0, 100) > 40)
                {
                    m_animator.SetTrigger("Eat");
                }
                else
                {
                    m_animator.SetTrigger("Tuck");
                }
                m_helperTimer = 0f;
                // The timer restarts and a new interval is drawn only after an animation fires.
                // IDLE and QUIET share this timer.
                m_timeToTriggerThings = Random.Range(m_minTimeToTuckOrEat, m_maxTimeToTuckOrEat);
            }
            else
            {
                m_helperTimer += Time.deltaTime;
            }
        }
    }
}
