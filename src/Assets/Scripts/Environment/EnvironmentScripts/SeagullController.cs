/*
 * Drives a seagull that idles until either a random delay elapses or a Player or NPC enters its
 * trigger, then switches to flying and destroys itself once it is farther than m_distToDestroy
 * from where it started. Update dispatches on the state: IDLE counts time toward the escape delay,
 * while FLYING only checks distance. Both escape paths fire the same animator trigger. Movement
 * comes from StartFlying and FlapWings, which push the Rigidbody2D and mirror horizontally when
 * the sprite is flipped.
 */
using UnityEngine;

namespace Unwilling.Environment {
    [RequireComponent(typeof(Rigidbody2D))]
    public class SeagullController : MonoBehaviour {
        private enum SeagullState { IDLE, FLYING };

        [SerializeField]
        private bool m_isSeagullBack;
        [FMODUnity.EventRef]
        [SerializeField]
        private string m_wingFlapSound;

        [Range(0, 30), SerializeField]
        private int m_minTimeToEscape = 7;
        [Range(0, 30), SerializeField]
        private int m_maxTimeToEscape = 17;
        [Range(0, 50), SerializeField]
        private float m_distToDestroy;

        private SeagullState m_seagullState;

        private int m_timeToEscape;
        /// <summary>
        /// Seconds spent idle, compared against m_timeToEscape and reset whenever flight starts.
        /// </summary>
        private float m_timeToEscapePassed;

        private Transform m_trans;
        private Rigidbody2D m_rBody2D;
        private Animator m_animator;
        private SpriteRenderer m_spriteRenderer;

        /// <summary>
        /// Start point for the distance check in Escape.
        /// </summary>
        private Vector3 m_originalPos;

        //The force of the wings flaps
        private float m_initialHorizontalForce = 180;
        private float m_verticalWingFlapForce = 111;

        private void Awake() {
            m_trans = transform;
            m_rBody2D = GetComponent<Rigidbody2D>();
            m_animator = GetComponent<Animator>();
            m_spriteRenderer = GetComponent<SpriteRenderer>();

            m_originalPos = m_trans.position;
        }

        private void Start() {
            // The integer overload excludes the maximum, so the defaults 7 and 17 give a
            // whole-second delay from 7 to 16.
            m_timeToEscape = Random.Range(m_minTimeToEscape, m_maxTimeToEscape);
        }

        private void Update() {
            switch(m_seagullState) {
                case SeagullState.IDLE:
                    CheckForEscape();
                    break;

                case SeagullState.FLYING:
                    Escape();
                    break;

                default: break;
            }
        }

        private void OnTriggerEnter2D(Collider2D col) {
            if(col.CompareTag("Player") || col.CompareTag("NPC")) {
                // Ignores contacts once flying, so the animator trigger fires only once.
                if(m_seagullState == SeagullState.IDLE) {
                    m_timeToEscapePassed = 0;
                    m_animator.SetTrigger("Start_Flight_34_f");
                    m_seagullState = SeagullState.FLYING;
                }
            }
        }

        private void OnDrawGizmos() {
            SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
            Gizmos.color = Color.magenta;
            Gizmos.DrawLine(transform.position, transform.position + (spriteRenderer.flipX ? Vector3.left : Vector3.right) * m_distToDestroy);
            Gizmos.DrawWireSphere(transform.position + (spriteRenderer.flipX ? Vector3.left : Vector3.right) * m_distToDestroy, 0.1f);
        }

        public void StartFlying() {
            m_spriteRenderer.sortingLayerName = "Front-Ground";
            if(m_isSeagullBack) {
                m_rBody2D.gravityScale = 0.3f;
                // A unit vector at 45 degrees (135 when flipped) times 250, which is about (±177,
                // 177).
                m_rBody2D.AddForce(new Vector2(m_spriteRenderer.flipX ? Mathf.Cos(135 * Mathf.Deg2Rad) * 1 : Mathf.Cos(45 * Mathf.Deg2Rad) * 1, Mathf.Sin(45 * Mathf.Deg2Rad)) * 250);
            }
            else {
                m_rBody2D.gravityScale = 0.3f;
                // Pushes 180 sideways in the facing direction and 45 upward.
                m_rBody2D.AddForce(new Vector2(m_spriteRenderer.flipX ? -m_initialHorizontalForce : m_initialHorizontalForce, 45));
            }
        }

        private void CheckForEscape() {
            if(m_timeToEscapePassed >= m_timeToEscape) {
                m_timeToEscapePassed = 0;
                m_animator.SetTrigger("Start_Flight_34_f");
                m_seagullState = SeagullState.FLYING;
                // The trigger path in OnTriggerEnter2D skips this step; there the layer changes
                // only when StartFlying runs.
                m_spriteRenderer.sortingLayerName = "Front-Ground";
            }
            else {
                m_timeToEscapePassed += Time.deltaTime;
            }
        }
        
        private void FlapWings() {
            // The vertical push ranges from 88.8 to 111, so each flap varies slightly.
            m_rBody2D.AddForce(new Vector2(m_spriteRenderer.flipX ? -5 : 5, m_verticalWingFlapForce * Random.Range(0.8f, 1f)));
        }

        private void Escape() {
            // Distance ignores z and direction, so moving that far from the start in any direction
            // destroys the bird, though the gizmo draws the limit only in the facing direction.
            if(Vector2.Distance(m_trans.position, m_originalPos) > m_distToDestroy) {
                Destroy(gameObject);
            }
        }
    }
}
