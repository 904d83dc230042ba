/*
 * Plays a character's directional walk and idle animations from InputRewiredManager's direction
 * input, and sends matching triggers and horizontal flips to Animators tagged Wearable. The static
 * EvWalkToRun event toggles each instance between walk mode and idle mode. In walk mode a walk
 * trigger fires only when the snapped input direction changes. It uses either a mirrored path,
 * with five clip sets plus flipX, or an eight-direction path when a
 * CharacterEightDirectionsAnimationController is present. In idle mode an idle trigger is chosen
 * every frame from the input, using 0.2 thresholds. Both modes record the chosen facing in
 * m_direction.
 */
using System.Collections.Generic;
using UnityEngine;
using Unwilling.Utils;
using Unwilling.Input;
using Unwilling.Character;
using Unwilling.Isometric;
using System;


namespace Unwilling.Test
{
    public class AnimationTestController : MonoBehaviour
    {
        /// <summary>
        /// Static, so one Invoke toggles walk and idle on every instance subscribed in Awake;
        /// OnDestroy removes the subscription so destroyed instances stop receiving it.
        /// </summary>
        public static Action EvWalkToRun;

        /// <summary>
        /// Normalized input for the current frame; it is the zero vector when no direction is held.
        /// </summary>
        Vector2 m_inputDir = Vector2.zero;
        /// <summary>
        /// The input passed through IsoVector2.GetClosestEuclideanVectorToVector. The walk paths
        /// compare it with m_previousWalkDirection and pick clips and flip side from it.
        /// </summary>
        private Vector2 m_euclideanDir = Vector2.zero;
        /// <summary>
        /// Snapped direction of the last walk trigger. It is reset to zero when input is released,
        /// so the next press is compared against zero rather than the old direction.
        /// </summary>
        private Vector2 m_previousWalkDirection = Vector2.zero;
        private Vector2 m_previousIdleDirection = Vector2.zero;

        Transform m_trans;
        Animator m_animator;
        SpriteRenderer m_spriteRenderer;

        private float m_dirChangeDelay = 0.01f;
        private float m_dirChangeTime;

        private float m_horInput;
        private float m_verInput;

        /// <summary>
        /// Set in Start when a CharacterEightDirectionsAnimationController is on this GameObject;
        /// it selects the eight-direction walk and idle paths.
        /// </summary>
        private bool m_hasEightDirections;

        /// <summary>
        /// Facing chosen by the last walk or idle update.
        /// </summary>
        private IsoVector2.IsoDir m_direction;
        private IsoVector2.IsoDir m_directionToLook;

        /// <summary>
        /// Starts false, so the character is in idle mode until EvWalkToRun is first raised.
        /// </summary>
        private bool m_isWalking;

        /// <summary>
        /// Animators tagged Wearable, filled in Start. The renderer list is filled in the same
        /// loop, so renderer k belongs to animator k.
        /// </summary>
        List<Animator> m_wearablesAnimatorList = new List<Animator>();
        List<SpriteRenderer> m_wearablesRendererList = new List<SpriteRenderer>();
        private void Awake()
        {
            // Pairs with the unsubscribe in OnDestroy; without that removal the static delegate
            // would keep calling this instance.
            EvWalkToRun += ChangeWalkIdle;
        }

        private void OnEnable()
        {
        }

        /// <summary>
        /// Caches the body Animator and SpriteRenderer and collects the wearables. The
        /// eight-direction check looks only at this GameObject, not at its children.
        /// </summary>
        void Start()
        {
            m_trans = transform;

            m_animator = GetComponent<Animator>();
            m_spriteRenderer = GetComponent<SpriteRenderer>();


            if (GetComponent<CharacterEightDirectionsAnimationController>() != null)
            {
                m_hasEightDirections = true;
            }

            // GetComponentsInChildren also returns this object's own Animator, which is added only
            // if this object itself is tagged Wearable.
            Animator[] childrenAnimators = GetComponentsInChildren<Animator>();

            foreach(Animator anim in childrenAnimators)
            {
                if(anim.tag == "Wearable")
                {
                    m_wearablesAnimatorList.Add(anim);
                    m_wearablesRendererList.Add(anim.GetComponent<SpriteRenderer>());
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
            m_inputDir = new Vector2(InputRewiredManager.Instance.DirectionInput.x, InputRewiredManager.Instance.DirectionInput.y).normalized;
            // m_verInput receives x and m_horInput receives y.
            m_verInput = m_inputDir.x;
            m_horInput = m_inputDir.y;

            // Rebuilds (x, y) from the two fields above and snaps it; only this snapped vector
            // drives walk clip choice.
            m_euclideanDir = IsoVector2.GetClosestEuclideanVectorToVector(new Vector2(m_verInput, m_horInput).normalized);

            // SpeedMagnitude is written every frame in both modes: 0 with no input, 3 otherwise,
            // on the body and on each wearable Animator.
            if (m_inputDir == Vector2.zero)
            {
                // Clearing this makes the next nonzero input compare against zero, so walking
                // resumes with a new trigger.
                m_previousWalkDirection = Vector2.zero;
                m_animator.SetFloat("SpeedMagnitude", 0);

                foreach (Animator animator in m_wearablesAnimatorList)
                {
                    animator.SetFloat("SpeedMagnitude", 0);
                }
            }
            else
            {
                m_animator.SetFloat("SpeedMagnitude", 3);

                foreach (Animator animator in m_wearablesAnimatorList)
                {
                    animator.SetFloat("SpeedMagnitude", 3);
                }
            }

            m_directionToLook = IsoVector2.GetDirectionFromVector(new Vector2(m_horInput, m_verInput));

            // In walk mode a trigger fires only on a change of snapped direction and never on zero
            // input, so holding one direction fires a single trigger. Idle mode re-evaluates every
            // frame.
            if (m_isWalking)
            {
                if (IsoVector2.GetEuclideanDirectionFromVector(m_euclideanDir)
                    != IsoVector2.GetEuclideanDirectionFromVector(m_previousWalkDirection)
                    && m_inputDir != Vector2.zero )
                {
                    if (m_hasEightDirections)
                    {
                        UpdateWalkAnim8Dir();
                    }
                    else
                    {
                        UpdateWalkAnim();
                    }

                }

            }
            else
            {
                UpdateIdleAnim();
            }
        }

        private void OnDestroy()
        {
            EvWalkToRun -= ChangeWalkIdle;
        }

        /// <summary>
        /// Raised through EvWalkToRun. Each call flips between walk and idle mode, so two raises
        /// return to the starting mode.
        /// </summary>
        public void ChangeWalkIdle()
        {

            m_isWalking = !m_isWalking;
        }

        private bool CheckDirectionChange()
        {
            if (IsoVector2.GetDirectionFromVector(new Vector2(m_horInput, m_verInput)) == m_direction)
            {
                return true;
            }

            if (m_dirChangeTime >= m_dirChangeDelay)
            {
                m_dirChangeTime = 0;
                return true;
            }

            m_dirChangeTime += Time.deltaTime;
            return false;
        }

        /// <summary>
        /// Mirrored walk path. The flip is set first from the sign of x, then the switch picks a
        /// trigger from IsoVector2.GetAnimationDirectionFromVector and records m_direction.
        /// West-side results reuse the east-side clips, so a W result fires Walk_Side just like E.
        /// N and S force flipX off on the body and on every wearable after the trigger is set.
        /// </summary>
        private void UpdateWalkAnim()
        {
            // Toggles only when the current flip disagrees with the sign of x; x exactly 0 leaves
            // the flip unchanged.
            if (m_euclideanDir.x < 0 && !m_spriteRenderer.flipX || m_euclideanDir.x > 0 && m_spriteRenderer.flipX)
            {
                m_spriteRenderer.flipX = !m_spriteRenderer.flipX;

                foreach (SpriteRenderer renderer in m_wearablesRendererList)
                {
                    renderer.flipX = m_spriteRenderer.flipX;
                }
            }

            switch (IsoVector2.GetAnimationDirectionFromVector(m_euclideanDir))
            {
                case IsoVector2.IsoDir.N:
                    m_animator.SetTrigger("Walk_Back");

                    foreach (Animator animator in m_wearablesAnimatorList)
                    {
                        animator.SetTrigger("Walk_Back");
                    }

                    m_spriteRenderer.flipX = false;

                    foreach (SpriteRenderer renderer in m_wearablesRendererList)
                    {
                        renderer.flipX = false;
                    }
                    m_direction = IsoVector2.IsoDir.N;
                    break;
                case IsoVector2.IsoDir.NE:
                    m_animator.SetTrigger("Walk_Back_Lat");

                    foreach (Animator animator in m_wearablesAnimatorList)
                    {
                        animator.SetTrigger("Walk_Back_Lat");
                    }
                    m_direction = IsoVector2.IsoDir.NE;
                    break;
                case IsoVector2.IsoDir.E:
                    m_animator.SetTrigger("Walk_Side");

                    foreach (Animator animator in m_wearablesAnimatorList)
                    {
                        animator.SetTrigger("Walk_Side");
                    }
                    m_direction = IsoVector2.IsoDir.E;
                    break;
                case IsoVector2.IsoDir.SE:
                    m_animator.SetTrigger("Walk_Front_Lat");

                    foreach (Animator animator in m_wearablesAnimatorList)
                    {
                        animator.SetTrigger("Walk_Front_Lat");
                    }
                    m_direction = IsoVector2.IsoDir.SE;
                    break;
                case IsoVector2.IsoDir.S:
                    m_animator.SetTrigger("Walk_Front");

                    foreach (Animator animator in m_wearablesAnimatorList)
                    {
                        animator.SetTrigger("Walk_Front");
                    }

                    m_spriteRenderer.flipX = false;

                    foreach (SpriteRenderer renderer in m_wearablesRendererList)
                    {
                        renderer.flipX = false;
                    }
                    m_direction = IsoVector2.IsoDir.S;
                    break;
                case IsoVector2.IsoDir.SW:
                    m_animator.SetTrigger("Walk_Front_Lat");

                    foreach (Animator animator in m_wearablesAnimatorList)
                    {
                        animator.SetTrigger("Walk_Front_Lat");
                    }
                    m_direction = IsoVector2.IsoDir.SW;
                    break;
                case IsoVector2.IsoDir.W:
                    m_animator.SetTrigger("Walk_Side");

                    foreach (Animator animator in m_wearablesAnimatorList)
                    {
                        animator.SetTrigger("Walk_Side");
                    }
                    m_direction = IsoVector2.IsoDir.W;
                    break;
                case IsoVector2.IsoDir.NW:
                    m_animator.SetTrigger("Walk_Back_Lat");

                    foreach (Animator animator in m_wearablesAnimatorList)
                    {
                        animator.SetTrigger("Walk_Back_Lat");
                    }
                    m_direction = IsoVector2.IsoDir.NW;
                    break;
                // Zero and any unlisted value fire no trigger but still update
                // m_previousWalkDirection below.
                case IsoVector2.IsoDir.Zero:
                    break;
                default:
                    break;
            }

            // Stored after the switch so the next Update compares against the direction just
            // handled.
            m_previousWalkDirection = m_euclideanDir;

        }

        /// <summary>
        /// Eight-direction walk path using GetDirectionFromVector. The body Animator gets a
        /// separate clip for each side (the _Right and _Left variants), and its own SpriteRenderer
        /// is not flipped here. Wearables keep the five mirrored clip sets and are flipped only for
        /// SW, W and NW.
        /// </summary>
        private void UpdateWalkAnim8Dir()
        {
            switch (IsoVector2.GetDirectionFromVector(m_euclideanDir))
            {
                case IsoVector2.IsoDir.N:
                    foreach (Animator animator in m_wearablesAnimatorList)
                    {
                        animator.SetTrigger("Walk_Back");
                    }

                    foreach (SpriteRenderer renderer in m_wearablesRendererList)
                    {
                        renderer.flipX = false;
                    }
                    m_animator.SetTrigger("Walk_Back");

                    m_direction = IsoVector2.IsoDir.N;
                    break;
                case IsoVector2.IsoDir.NE:
                    m_animator.SetTrigger("Walk_Back_Lat_Right");

                    foreach (Animator animator in m_wearablesAnimatorList)
                    {
                        animator.SetTrigger("Walk_Back_Lat");
                    }

                    foreach (SpriteRenderer renderer in m_wearablesRendererList)
                    {
                        renderer.flipX = false;
                    }
                    m_direction = IsoVector2.IsoDir.NE;
                    break;
                case IsoVector2.IsoDir.E:
                    m_animator.SetTrigger("Walk_Side_Right");

                    foreach (Animator animator in m_wearablesAnimatorList)
                    {
                        animator.SetTrigger("Walk_Side");
                    }

                    foreach (SpriteRenderer renderer in m_wearablesRendererList)
                    {
                        renderer.flipX = false;
                    }
                    m_direction = IsoVector2.IsoDir.E;
                    break;
                case IsoVector2.IsoDir.SE:
                    m_animator.SetTrigger("Walk_Front_Lat_Right");

                    foreach (Animator animator in m_wearablesAnimatorList)
                    {
                        animator.SetTrigger("Walk_Front_Lat");
                    }

                    foreach (SpriteRenderer renderer in m_wearablesRendererList)
                    {
                        renderer.flipX = false;
                    }
                    m_direction = IsoVector2.IsoDir.SE;
                    break;
                case IsoVector2.IsoDir.S:
                    m_animator.SetTrigger("Walk_Front");

                    foreach (Animator animator in m_wearablesAnimatorList)
                    {
                        animator.SetTrigger("Walk_Front");
                    }

                    foreach (SpriteRenderer renderer in m_wearablesRendererList)
                    {
                        renderer.flipX = false;
                    }
                    m_direction = IsoVector2.IsoDir.S;
                    break;
                case IsoVector2.IsoDir.SW:
                    m_animator.SetTrigger("Walk_Front_Lat_Left");

                    foreach (Animator animator in m_wearablesAnimatorList)
                    {
                        animator.SetTrigger("Walk_Front_Lat");
                    }

                    foreach (SpriteRenderer renderer in m_wearablesRendererList)
                    {
                        renderer.flipX = true;
                    }
                    m_direction = IsoVector2.IsoDir.SW;
                    break;
                case IsoVector2.IsoDir.W:
                    m_animator.SetTrigger("Walk_Side_Left");

                    foreach (Animator animator in m_wearablesAnimatorList)
                    {
                        animator.SetTrigger("Walk_Side");
                    }
                    foreach (SpriteRenderer renderer in m_wearablesRendererList)
                    {
                        renderer.flipX = true;
                    }
                    m_direction = IsoVector2.IsoDir.W;
                    break;
                case IsoVector2.IsoDir.NW:
                    m_animator.SetTrigger("Walk_Back_Lat_Left");

                    foreach (Animator animator in m_wearablesAnimatorList)
                    {
                        animator.SetTrigger("Walk_Back_Lat");
                    }

                    foreach (SpriteRenderer renderer in m_wearablesRendererList)
                    {
                        renderer.flipX = true;
                    }
                    m_direction = IsoVector2.IsoDir.NW;
                    break;
                // An unlisted result fires nothing but still records m_previousWalkDirection
                // below.
                default:
                    break;
            }

            m_previousWalkDirection = m_euclideanDir;

        }

        /// <summary>
        /// Runs on every idle-mode frame. With no input it leaves the current idle clip and facing
        /// alone; otherwise it picks an idle trigger again from the input on each frame.
        /// </summary>
        private void UpdateIdleAnim()
        {

            if (m_inputDir.magnitude > 0)
            {
                if (!m_hasEightDirections)
                {
                    // The focus point is the input offset from the collider center. LookAt
                    // subtracts the same center, so its view direction equals the normalized
                    // input.
                    LookAt(m_inputDir + (Vector2)m_trans.position + GetComponent<Collider2D>().offset);
                }
                else
                {
                    LookAt8Dir(m_inputDir + (Vector2)m_trans.position + GetComponent<Collider2D>().offset);
                }
                m_previousIdleDirection = m_inputDir.normalized;
            }

        }

        /// <summary>
        /// Mirrored idle selection. If the absolute x is above 0.2, flipX follows the sign of x, a
        /// lateral or side clip is chosen from y, and the flip picks the west or east facing.
        /// Otherwise the flip is cleared and y chooses Back or Front. Example: view (0.6, 0.8)
        /// gives horizontal 0.6 and vertical 0.8, so Idle_Back_Lat with no flip and NE; view (-0.6,
        /// -0.8) flips and gives Idle_Front_Lat and SW.
        /// </summary>
        private void LookAt(Vector2 focusPoint)
        {
            Vector2 viewDir = (focusPoint - ((Vector2)m_trans.position + GetComponent<Collider2D>().offset)).normalized;
            if (viewDir.x < 0 && !m_spriteRenderer.flipX || viewDir.x > 0 && m_spriteRenderer.flipX)
            {
                m_spriteRenderer.flipX = !m_spriteRenderer.flipX;

                foreach (SpriteRenderer renderer in m_wearablesRendererList)
                {
                    renderer.flipX = m_spriteRenderer.flipX;
                }
            }

            float horizontal = Mathf.Abs(viewDir.x);
            float vertical = viewDir.y;

            // Vertical bands: above 0.2 is back-lateral; above -0.2 and up to 0.2 is side; -0.2 or
            // below is front-lateral.
            if (horizontal > 0.2f)
            {
                if (vertical > 0.2f)
                {
                    m_animator.SetTrigger("Idle_Back_Lat");

                    foreach (Animator animator in m_wearablesAnimatorList)
                    {
                        animator.SetTrigger("Idle_Back_Lat");
                    }
                    m_direction = m_spriteRenderer.flipX ? IsoVector2.IsoDir.NW : IsoVector2.IsoDir.NE;

                }
                else if (vertical <= 0.2f && vertical > -0.2f)
                {
                    m_animator.SetTrigger("Idle_Side");

                    foreach (Animator animator in m_wearablesAnimatorList)
                    {
                        animator.SetTrigger("Idle_Side");
                    }
                    m_direction = m_spriteRenderer.flipX ? IsoVector2.IsoDir.W : IsoVector2.IsoDir.E;
                }
                else
                {
                    m_animator.SetTrigger("Idle_Front_Lat");

                    foreach (Animator animator in m_wearablesAnimatorList)
                    {
                        animator.SetTrigger("Idle_Front_Lat");
                    }
                    m_direction = m_spriteRenderer.flipX ? IsoVector2.IsoDir.SW : IsoVector2.IsoDir.SE;
                }
            }
            else
            {
                m_spriteRenderer.flipX = false;

                foreach (SpriteRenderer renderer in m_wearablesRendererList)
                {
                    renderer.flipX = false;
                }

                // With the absolute x at most 0.2 on a unit vector, the absolute y is at least
                // about 0.98, so the sign of y alone decides.
                if (vertical > 0)
                {
                    m_animator.SetTrigger("Idle_Back");

                    foreach (Animator animator in m_wearablesAnimatorList)
                    {
                        animator.SetTrigger("Idle_Back");
                    }
                    m_direction = IsoVector2.IsoDir.N;
                }
                else
                {
                    m_animator.SetTrigger("Idle_Front");

                    foreach (Animator animator in m_wearablesAnimatorList)
                    {
                        animator.SetTrigger("Idle_Front");
                    }
                    m_direction = IsoVector2.IsoDir.S;
                }
            }
        }

        /// <summary>
        /// Eight-direction idle selection. It uses the same 0.2 bands but on signed x, so right and
        /// left each get their own body clips and fixed wearable flips. Only the central x band,
        /// above -0.2 and up to 0.2, uses Back or Front. The body sprite is not flipped. Example:
        /// view about (-0.98, 0.2) is on the left, and vertical 0.2 falls in the side band, so the
        /// body gets Idle_Side_Left, flipped wearables get Idle_Side, and the facing is W.
        /// </summary>
        public void LookAt8Dir(Vector2 focusPoint)
        {
            Vector2 viewDir = (focusPoint - ((Vector2)m_trans.position + GetComponent<Collider2D>().offset)).normalized;

            float horizontal = viewDir.x;
            float vertical = viewDir.y;

            if (horizontal > 0.2f)
            {
                foreach (SpriteRenderer renderer in m_wearablesRendererList)
                {
                    renderer.flipX = false;
                }

                if (vertical > 0.2f)
                {
                    m_animator.SetTrigger("Idle_Back_Lat_Right");

                    foreach (Animator animator in m_wearablesAnimatorList)
                    {
                        animator.SetTrigger("Idle_Back_Lat");
                    }
                    m_direction = IsoVector2.IsoDir.NE;
                }
                else if (vertical <= 0.2f && vertical > -0.2f)
                {
                    m_animator.SetTrigger("Idle_Side_Right");

                    foreach (Animator animator in m_wearablesAnimatorList)
                    {
                        animator.SetTrigger("Idle_Side");
                    }
                    m_direction = IsoVector2.IsoDir.E;
                }
                else
                {
                    m_animator.SetTrigger("Idle_Front_Lat_Right");

                    foreach (Animator animator in m_wearablesAnimatorList)
                    {
                        animator.SetTrigger("Idle_Front_Lat");
                    }
                    m_direction = IsoVector2.IsoDir.SE;
                }
            }
            else if (horizontal < -0.2)
            {
                foreach (SpriteRenderer renderer in m_wearablesRendererList)
                {
                    renderer.flipX = true;
                }

                if (vertical > 0.2f)
                {
                    m_animator.SetTrigger("Idle_Back_Lat_Left");

                    foreach (Animator animator in m_wearablesAnimatorList)
                    {
                        animator.SetTrigger("Idle_Back_Lat");
                    }
                    m_direction = IsoVector2.IsoDir.NW;
                }
                else if (vertical <= 0.2f && vertical > -0.2f)
                {
                    m_animator.SetTrigger("Idle_Side_Left");

                    foreach (Animator animator in m_wearablesAnimatorList)
                    {
                        animator.SetTrigger("Idle_Side");
                    }
                    m_direction = IsoVector2.IsoDir.W;
                }
                else
                {
                    m_animator.SetTrigger("Idle_Front_Lat_Left");

                    foreach (Animator animator in m_wearablesAnimatorList)
                    {
                        animator.SetTrigger("Idle_Front_Lat");
                    }
                    m_direction = IsoVector2.IsoDir.SW;
                }
            }
            else if (horizontal <= 0.2f && horizontal > -0.2f)
            {
                // In this central band the wearable flips are left as they were.
                if (vertical > 0)
                {
                    m_animator.SetTrigger("Idle_Back");

                    foreach (Animator animator in m_wearablesAnimatorList)
                    {
                        animator.SetTrigger("Idle_Back");
                    }
                    m_direction = IsoVector2.IsoDir.N;
                }
                else
                {
                    m_animator.SetTrigger("Idle_Front");

                    foreach (Animator animator in m_wearablesAnimatorList)
                    {
                        animator.SetTrigger("Idle_Front");
                    }
                    m_direction = IsoVector2.IsoDir.S;
                }
            }
        }
    }
}
