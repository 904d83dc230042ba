/*
 * Moves a character's Rigidbody2D from normalized input using a four-state speed machine (STOP,
 * ACCEL, MAXSPEED, DECEL). A controller passes input through SetInputs or SetTraditionalInputs.
 * CheckInputs then moves the state along, CheckDirectionChange holds back direction changes, and
 * CheckDirection turns the input into the direction m_rayDir. The Move methods then write the
 * velocity. Before moving, CheckCanMove casts short rays from the isometric collider's leading
 * edge. When a hit surface is angled enough, it swaps the direction for one along that surface so
 * the character slides. A player held against an NPC long enough can make roaming shadow-form NPCs
 * ahead leave the scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.U2D;
using Unwilling.Isometric;
using Unwilling.Utils;

namespace Unwilling.Character
{
    /// <summary>
    /// Unity adds both required components on attach; the IsometricCollider read in Awake also has
    /// to be on the same object, since every movement check dereferences it.
    /// </summary>
    [RequireComponent(typeof(Rigidbody2D))]
    [RequireComponent(typeof(PolygonCollider2D))]
    public class CharacterMovement : MonoBehaviour
    {
        [Header("Movement speed variables")]
        [SerializeField] private float m_globalSpeed = 1.0f;
        /// <summary>
        /// Vertical and horizontal speeds scale only the cardinal directions of traditional
        /// movement; the diagonal speed scales the isometric diagonal in both modes.
        /// </summary>
        [SerializeField] private float m_verticalSpeed = 1.0f;
        [SerializeField] private float m_horizontalSpeed = 1.0f;
        [SerializeField] private float m_diagonalSpeed = 1.0f;
        /// <summary>
        /// Seconds MoveAccel takes to ramp linearly from zero to m_globalSpeed; with 0.3, speed is
        /// half of global after 0.15 s.
        /// </summary>
        [SerializeField] private float m_accelerationTime = 0.3f;

        /// <summary>
        /// Accumulates only while the player is blocked; it resets when input goes to zero or when
        /// the shadow exit fires.
        /// </summary>
        private float m_currentTimePressingButton = 0.0f;
        /// <summary>
        /// Traditional mode ignores an axis whose absolute value is at or below this.
        /// </summary>
        private float m_controllerDeadzone = 0.05f;
        /// <summary>
        /// Seconds the player must keep pushing against an NPC before the ray that makes shadows
        /// leave is cast.
        /// </summary>
        private float m_playerTresspassingShadowsThreshold = 0.6f;
        /// <summary>
        /// While true, the normal blocking check is skipped and only non-NPC obstacles stop the
        /// player; CheckInputs clears it once no NPCs are near the player.
        /// </summary>
        private bool m_canSlideThroughShadows = false;
        /// <summary>
        /// Grows on every CheckDirection call; the shadow exit can only fire once it reaches
        /// m_timeForAShadowToGoThrough, then it is zeroed.
        /// </summary>
        private float m_cooldownToMakeShadowsDissapear = 0.0f;
        private float m_timeForAShadowToGoThrough = 4.0f;
        /// <summary>
        /// Ramp progress for MoveAccel; both are zeroed by StopMoving and MoveDecel so the next
        /// acceleration starts from rest.
        /// </summary>
        private float m_transitionSpeed;
        private float m_transitionTime;

        /// <summary>
        /// Last input accepted by CheckDirectionChange, compared against new input to detect a
        /// direction change.
        /// </summary>
        private float m_prevHorizontalInput;
        private float m_prevVerticalInput;
        private float m_horInput;
        private float m_verInput;

        /// <summary>
        /// Last non-zero direction handed to a Move method; CheckCanMove and the shadow ray use it
        /// to pick collider vertices when there is no current direction.
        /// </summary>
        Vector3 m_previousSpeedDir = Vector3.zero;
        /// <summary>
        /// Seconds a changed input must persist before it is applied, and the timer counting toward
        /// that.
        /// </summary>
        private float m_dirChangeDelay = 0.05f;
        private float m_dirChangeTime = 0.0f;
        /// <summary>
        /// Current movement direction. CheckCanMove may replace it with a slide direction, and it
        /// is set to zero when movement is blocked.
        /// </summary>
        Vector2 m_rayDir = Vector2.up;
        /// <summary>
        /// Slide direction chosen by CheckCanSlide; cleared at the start of each CheckCanMove pass.
        /// </summary>
        Vector2 m_rayDirSlide = Vector2.zero;

        private MovementState m_moveState = MovementState.STOP;

        /// <summary>
        /// ACCEL ramps up and MAXSPEED holds the speed. DECEL does not ramp down: MoveDecel zeroes
        /// the velocity and returns to STOP in the same call.
        /// </summary>
        public enum MovementState
        {
            STOP = 0,
            ACCEL = 1,
            MAXSPEED = 2,
            DECEL = 3
        }

        private Transform m_trans;

        private Rigidbody2D m_rBody2D;
        private IsometricCollider m_isoCollider;

        /// <summary>
        /// Tag of the last obstacle reported by CheckCanMove, passed by ref from CheckDirection and
        /// read by the shadow-exit rules.
        /// </summary>
        [HideInInspector] public string m_tagToCollide = string.Empty;
        /// <summary>
        /// Every ray in this class only hits colliders on the "RaycastCollision" layer.
        /// </summary>
        private int m_raycastLayer;
        private bool m_canCharacterMove = false;

        /// <summary>
        /// Degrees: the largest angle between the movement direction and a surface tangent that
        /// still lets the character slide, for cardinal and diagonal movement respectively.
        /// </summary>
        private float m_slideAngleThreshold = 62.0f;
        private float m_slideAngleThresholdDiagonal = 32.0f;

        public float GlobalSpeed { get => m_globalSpeed; set => m_globalSpeed = value; }
        public bool CanCharacterMove => m_canCharacterMove;
        public bool CanSlideThroughShadows { get => m_canSlideThroughShadows; set => m_canSlideThroughShadows = value; }
        public Vector2 RayDir => m_rayDir;
        public MovementState MoveState => m_moveState;

        /// <summary>
        /// Caches the components and layer mask used by every later movement call.
        /// </summary>
        private void Awake()
        {
            m_trans = transform;
            m_rBody2D = GetComponent<Rigidbody2D>();
            m_isoCollider = GetComponent<IsometricCollider>();
            m_raycastLayer = LayerMask.GetMask("RaycastCollision");
        }

        /// <summary>
        /// Called from a controller, to transmit the values of the inputs
        /// </summary>
        /// <param name="_horInput"></param>
        /// <param name="_verInput"></param>
        public void SetInputs(float _horInput, float _verInput)
        {
            // Normalizing makes the stored input unit length or zero, so (1,1) becomes
            // (0.707,0.707) and the deadzone and sign tests below see a bounded vector.
            Vector2 direction = new Vector2(_horInput, _verInput).normalized;
            m_horInput = direction.x;
            m_verInput = direction.y;

            // Passes false, which selects the isometric branch of CheckDirection.
            CheckInputs(!true);
        }

        /// <summary>
        /// Same as SetInputs but runs the traditional branch, where cardinal directions use the
        /// per-axis speeds and the deadzone applies.
        /// </summary>
        public void SetTraditionalInputs(float _horInput, float _verInput)
        {
            var direction = new Vector2(_horInput, _verInput).normalized;
            m_horInput = direction.x;
            m_verInput = direction.y;

            CheckInputs(true);
        }

        /// <summary>
        /// stops the character
        /// </summary>
        public void StopMoving()
        {
            // Zeroing the ramp means the next input restarts acceleration from rest; RayDir
            // reports no direction until input resumes.
            m_rayDir = Vector2.zero;
            m_rBody2D.velocity = Vector2.zero;
            m_transitionTime = 0.0f;
            m_transitionSpeed = 0.0f;
            m_moveState = MovementState.STOP;
        }

        /// <summary>
        /// Casts several raycasts to check if there's an obstacle that stops the character
        /// </summary>
        /// <param name="rayDir"></param>
        /// <param name="checkForSlide"></param>
        /// <param name="tagToCollide"></param>
        /// <returns></returns>
        public bool CheckCanMove(Vector2 rayDir, bool checkForSlide, ref string tagToCollide)
        {
            // In DECEL nothing is cast and the character is reported as unable to move.
            if (m_moveState != MovementState.DECEL)
            {
                // Prevents a slide chosen in an earlier call from redirecting this one.
                m_rayDirSlide = Vector2.zero;

                // The code indexes four vertices, d[0] to d[3], for the facing direction; d[1] to
                // d[2] is the middle segment of the leading edge.
                Vector2[] d = rayDir == Vector2.zero ? m_isoCollider.GetVerticesForCustomDirection(m_previousSpeedDir) : m_isoCollider.GetVerticesForCustomDirection(rayDir);

                var pos = (Vector2)m_trans.position + m_isoCollider.GetColliderOffset();

                #region CenterCheck
                // Ray along the middle segment, starting 20% in and nudged 0.04 forward, covering
                // 60% of its length; for a segment of length 1 it spans 0.2 to 0.8.
                Vector2 vector3 = d[2] - d[1];

                var check1 = Physics2D.Raycast(pos + d[1] + rayDir * 0.04f + vector3 * 0.2f, vector3, vector3.magnitude * 0.6f, m_raycastLayer);
                Debug.DrawRay(pos + d[1] + rayDir * 0.04f + vector3 * 0.2f, vector3 * 0.6f, Color.magenta, 0.1f);

                // A hit here blocks outright with no slide attempt, except that an NPC passes
                // through another NPC.
                if (check1 && check1.transform.gameObject.GetInstanceID() != gameObject.GetInstanceID())
                {
                    if (check1.transform.tag == "NPC" && tag == "NPC")
                    {
                        m_canCharacterMove = true;

                        tagToCollide = check1.transform.tag;
                        return true;
                    }
                    m_canCharacterMove = false;
                    
                    tagToCollide = check1.transform.tag;
                    return false;
                }
                #endregion

                #region CentralCheck
                // Midpoint of the middle segment. The forward ray starts 0.1 behind it and runs
                // 0.2, so it catches obstacles within 0.1 on either side of the edge.
                Vector2 vector5 = new Vector2((d[1].x + d[2].x) / 2, (d[1].y + d[2].y) / 2);

                var check5 = Physics2D.RaycastAll(pos + vector5 - rayDir * 0.1f, rayDir, 0.2f, m_raycastLayer).ToList();
                Debug.DrawRay(pos + vector5 - rayDir * 0.1f, rayDir * 0.2f, Color.yellow, 0.1f);

                // The character's own collider is on the same layer, so its hits are dropped.
                check5.RemoveAll(s => s.transform.gameObject.GetInstanceID() == gameObject.GetInstanceID());

                if (check5.Count > 0)
                {
                    // Blocks when the nearest surface cannot be slid along, or whenever sliding is
                    // off; the second pass below runs with sliding off, so any hit then blocks.
                    if (!CheckForRayHits(check5, ref tagToCollide) || checkForSlide == false)
                    {
                        m_canCharacterMove = false;
                        return false;
                    }
                }
                #endregion

                #region CentralCheckLeft
                // Same forward test at the midpoint of the left segment; a later segment that can
                // slide overwrites an earlier slide direction.
                Vector2 vector6 = new Vector2((d[0].x + d[1].x) / 2, (d[0].y + d[1].y) / 2);

                var check6 = Physics2D.RaycastAll(pos + vector6 - rayDir * 0.1f, rayDir, 0.2f, m_raycastLayer).ToList();
                Debug.DrawRay(pos + vector6 - rayDir * 0.1f, rayDir * 0.2f, Color.yellow, 0.2f);
                check6.RemoveAll(s => s.transform.gameObject.GetInstanceID() == gameObject.GetInstanceID());

                if (check6.Count > 0)
                {
                    if (!CheckForRayHits(check6, ref tagToCollide) || checkForSlide == false)
                    {
                        m_canCharacterMove = false;
                        return false;
                    }
                }
                #endregion

                #region CentralCheckRight
                // Same forward test at the midpoint of the right segment.
                Vector2 vector7 = new Vector2((d[2].x + d[3].x) / 2, (d[2].y + d[3].y) / 2);

                var check7 = Physics2D.RaycastAll(pos + vector7 - rayDir * 0.1f, rayDir, 0.2f, m_raycastLayer).ToList();
                Debug.DrawRay(pos + vector7 - rayDir * 0.1f, rayDir * 0.2f, Color.yellow, 0.2f);
                check7.RemoveAll(s => s.transform.gameObject.GetInstanceID() == gameObject.GetInstanceID());

                if (check7.Count > 0)
                {
                    if (!CheckForRayHits(check7, ref tagToCollide) || checkForSlide == false)
                    {
                        m_canCharacterMove = false;
                        return false;
                    }
                }
                #endregion

                #region Check <SLIDINGGG>
                // The slide replaces m_rayDir and the whole check runs once more along it with
                // sliding disabled. The slide path must therefore be clear, and recursion stops at
                // one level.
                if (m_rayDirSlide != Vector2.zero)
                {
                    m_rayDir = m_rayDirSlide;
                    return CheckCanMove(m_rayDir, false, ref tagToCollide);
                }
                #endregion

                m_canCharacterMove = true;
                return true;
            }
            else
            {
                m_canCharacterMove = false;
                return false;
            }
        }

        /// <summary>
        /// Checks if an obstacle can be slided through  
        /// </summary>
        /// <param name="rayHits"></param>
        /// <param name="tagToCollide"></param>
        /// <returns></returns>
        private bool CheckForRayHits(List<RaycastHit2D> rayHits, ref string tagToCollide)
        {
            RaycastHit2D check = new RaycastHit2D();
            float minDistance = float.MaxValue;

            foreach (RaycastHit2D rayHit in rayHits)
            {
                if (minDistance > rayHit.distance)
                {
                    minDistance = rayHit.distance;
                    check = rayHit;
                }
            }

            Debug.DrawRay(check.point, check.normal * 0.3f, Color.white, 0.1f);

            if (check.transform.tag == "NPC" && tag == "NPC")
            {
                tagToCollide = "NPC";
                return true;
            }
            else
            {
                // The tag is recorded even when a slide is allowed, so CheckDirection sees the
                // last surface touched.
                tagToCollide = check.transform.tag;
                return CheckCanSlide(check.normal);
            }

        }

        /// <summary>
        /// Checks the geometric normal of an obstacle, in order to check if the player getting near it would slide properly 
        /// </summary>
        /// <param name="colliderNormal"></param>
        /// <returns></returns>
        private bool CheckCanSlide(Vector2 colliderNormal)
        {
            Vector2 normal1 = new Vector2(-colliderNormal.y, colliderNormal.x);
            Vector2 normal2 = new Vector2(colliderNormal.y, -colliderNormal.x);

            Vector2 normal = Vector2.Angle(normal1, m_rayDir) < Vector2.Angle(normal2, m_rayDir) ? normal1 : normal2;

            // Cardinal directions get the wider threshold, diagonals the narrower one.
            IsoVector2.IsoDir direction = IsoVector2.GetDirectionFromVector(m_rayDir);
            float slideThreshold;

            if (direction == IsoVector2.IsoDir.E || direction == IsoVector2.IsoDir.N || direction == IsoVector2.IsoDir.W || direction == IsoVector2.IsoDir.S)
            {
                slideThreshold = m_slideAngleThreshold;
            }
            else
            {
                slideThreshold = m_slideAngleThresholdDiagonal;
            }

            if (Vector2.Angle(normal, m_rayDir) < slideThreshold)
            {
                Vector2 origin = (Vector2)m_trans.position + m_isoCollider.GetColliderOffset();
                Debug.DrawRay(origin, normal * 0.5f, Color.magenta, 0.1f);
                m_rayDirSlide = normal;
                return true;
            }

            return false;
        }

        /// <summary>
        /// <para>Analyzes the inputs.</para>
        /// <para>Depending on the <see cref="MovementState"/> determines the direction and if the character can make the displacement.</para>
        /// </summary>
        /// <param name="traditionalMovement"></param>
        private void CheckInputs(bool traditionalMovement = false)
        {
            // Ends shadow-slide mode once the player has no NPCs near, putting the object back on
            // the raycast layer.
            if(m_canSlideThroughShadows && tag == "Player" && Singleton<PlayerController>.Instance.NpcsNearCharacter == 0)
            {
                gameObject.layer = LayerMask.NameToLayer("RaycastCollision");
                m_canSlideThroughShadows = false;
            }


            // Releasing input sends ACCEL or MAXSPEED to DECEL. In STOP the velocity is forced to
            // zero without running the direction logic.
            if (Mathf.Approximately(m_horInput, 0.0f) && Mathf.Approximately(m_verInput, 0.0f))
            {
                m_currentTimePressingButton = 0.0f;
                switch (m_moveState)
                {
                    case MovementState.STOP:
                        m_rBody2D.velocity = Vector2.zero;
                        break;
                    case MovementState.ACCEL:
                        m_moveState = MovementState.DECEL;
                        CheckDirectionChange(traditionalMovement);
                        break;
                    case MovementState.MAXSPEED:
                        m_moveState = MovementState.DECEL;
                        CheckDirectionChange(traditionalMovement);
                        break;
                    case MovementState.DECEL:
                        CheckDirectionChange(traditionalMovement);
                        break;
                }
            }
            else
            {
                // Any input restarts acceleration from STOP or DECEL; ACCEL and MAXSPEED carry on.
                switch (m_moveState)
                {
                    case MovementState.STOP:
                        m_moveState = MovementState.ACCEL;
                        CheckDirectionChange(traditionalMovement);
                        break;
                    case MovementState.ACCEL:
                        CheckDirectionChange(traditionalMovement);
                        break;
                    case MovementState.MAXSPEED:
                        CheckDirectionChange(traditionalMovement);
                        break;
                    case MovementState.DECEL:
                        m_moveState = MovementState.ACCEL;
                        CheckDirectionChange(traditionalMovement);
                        break;
                }
            }
        }

        /// <summary>
        /// Unchanged input is applied at once. Changed input, including a release to zero, is
        /// applied only after m_dirChangeDelay of accumulated deltaTime; until then the velocity is
        /// left as it was. At 60 fps that is about three calls. The timer gets this call's
        /// deltaTime again right after being reset.
        /// </summary>
        private void CheckDirectionChange(bool traditionalMovement = false)
        {
            if (Mathf.Approximately(m_horInput, m_prevHorizontalInput) && Mathf.Approximately(m_verInput, m_prevVerticalInput))
            {
                CheckDirection(traditionalMovement);
            }
            else
            {
                if (m_dirChangeTime >= m_dirChangeDelay)
                {
                    // get the current values so if they change in between frames, the direction is stored
                    m_prevHorizontalInput = m_horInput;
                    m_prevVerticalInput = m_verInput;

                    m_dirChangeTime = 0.0f;

                    CheckDirection(traditionalMovement);
                }

                m_dirChangeTime += Time.deltaTime;
            }
        }

        private void CheckDirection(bool traditionalMovement = false)
        {
            // The isometric branch and the traditional fallback both start from this snapped
            // direction.
            m_rayDir = new Vector2(m_horInput, m_verInput).normalized.GetClosestEuclideanVectorToVector();

            if (!traditionalMovement)
            {
                //X is horizontal
                m_rayDir = new Vector2(m_horInput, m_verInput).normalized.GetClosestEuclideanVectorToVector();

                if (m_rayDir.GetEuclideanDirectionFromVector() == IsoVector2.IsoDir.NE ||
                    m_rayDir.GetEuclideanDirectionFromVector() == IsoVector2.IsoDir.NW ||
                    m_rayDir.GetEuclideanDirectionFromVector() == IsoVector2.IsoDir.SE ||
                    m_rayDir.GetEuclideanDirectionFromVector() == IsoVector2.IsoDir.SW)
                {
                    // Diagonals become the isometric diagonal (cos 30°, 0.5) times
                    // m_diagonalSpeed, signed by input; input (0.707,0.707) with speed 1 gives
                    // (0.866,0.5), a unit vector at 30°.
                    m_rayDir = new Vector2(m_diagonalSpeed * Mathf.Sign(m_horInput) * Mathf.Cos(Mathf.Deg2Rad * 30), m_diagonalSpeed * Mathf.Sign(m_verInput) * 0.5f);
                }

                Debug.DrawLine(new Vector3(transform.position.x, transform.position.y, 0), new Vector3(transform.position.x, transform.position.y, 0) + new Vector3(m_horInput, m_verInput, 0), Color.magenta, 0.05f);
            }
            else //Traditional movement, no isometric 2.5D restrictions => free 360 degrees direction
            {
                // With normalized input one axis is at least 0.707 unless both are zero, so in
                // practice only zero input falls through and keeps the snapped vector.
                if (Mathf.Abs(m_horInput) > m_controllerDeadzone && Mathf.Abs(m_verInput) > m_controllerDeadzone)
                {
                    m_rayDir = new Vector2(m_diagonalSpeed * Mathf.Sign(m_horInput) * Mathf.Cos(Mathf.Deg2Rad * 30), m_diagonalSpeed * Mathf.Sign(m_verInput) * 0.5f);
                }

                else if (Mathf.Abs(m_horInput) > m_controllerDeadzone)
                {
                    m_rayDir = new Vector2(Mathf.Sign(m_horInput) * m_horizontalSpeed, 0);
                }

                else if (Mathf.Abs(m_verInput) > m_controllerDeadzone)
                {
                    m_rayDir = new Vector2(0, Mathf.Sign(m_verInput) * m_verticalSpeed);
                }
            }

            // Counts every call, so the exit cooldown also runs while the character moves freely.
            m_cooldownToMakeShadowsDissapear += Time.deltaTime;

            // A zero direction skips all collision checks; the state check below then turns it
            // into DECEL.
            if (m_rayDir == Vector2.zero)
            {
                // this means no rule of the ifs above was used so it didn't get to calculate an m_rayDir so we can stop the characters to go forever
            }
            else if (m_isoCollider.IsColliderEnabled && !m_canSlideThroughShadows && !CheckCanMove(m_rayDir, true, ref m_tagToCollide))
            {
                // This branch runs when the normal check blocks. For the player it counts pushing
                // time and, if the blocker is an NPC, may make shadows ahead leave.
                if (this.tag == "Player")
                {
                    m_currentTimePressingButton += Time.deltaTime;

                    // All three must hold: pushed at least 0.6 s, at least 4 s since the last
                    // exit, and the last blocker tagged NPC.
                    if (m_currentTimePressingButton >= m_playerTresspassingShadowsThreshold && m_cooldownToMakeShadowsDissapear >= m_timeForAShadowToGoThrough && m_tagToCollide == "NPC")
                    {
                        m_currentTimePressingButton = 0.0f;
                        m_cooldownToMakeShadowsDissapear = 0.0f;
                        bool canOnlyTresspassShadows = false;

                        //We cast a ray to check if there are shadows in the way, if there are, they leave the scene

                        Vector2[] d;

                        var pos = (Vector2)m_trans.position + m_isoCollider.GetColliderOffset();

                        // Uses the last movement direction's vertices, as m_rayDir here is the
                        // blocked direction.
                        d = m_isoCollider.GetVerticesForCustomDirection(m_previousSpeedDir);

                        #region CentralCheck
                        //Central part of IsoDirection raycast
                        Vector2 vector6 = new Vector2((d[1].x + d[2].x) / 2, (d[1].y + d[2].y) / 2);

                        // A 2.5-long ray from the middle of the leading edge collects everything
                        // ahead on the raycast layer.
                        var check5 = Physics2D.RaycastAll(pos + vector6 - m_rayDir * 0.1f, m_rayDir, 2.5f, m_raycastLayer).ToList();

                        // Any untagged collider on the ray cancels every exit.
                        foreach (var rayHit in check5)
                        {
                            if (rayHit.collider.tag == "Untagged")
                            {
                                canOnlyTresspassShadows = true;
                            }
                        }

                        if (canOnlyTresspassShadows == false)
                        {
                            foreach (var rayHit in check5)
                            {
                                // Only NPCs that are roaming and always in shadow form are told to
                                // leave.
                                if (rayHit.collider.tag == "NPC" && rayHit.collider.GetComponent<NpcController>().GetNpcState() == NpcController.NpcState.ROAMING
                                    && rayHit.collider.GetComponent<NpcController>().IsAlwaysInShadowForm())
                                {
                                    rayHit.collider.GetComponent<NpcRoaming>().ExitFromTheScene();
                                }
                            }
                        }
                        #endregion

                    }
                }

                // Blocked movement becomes a zero direction, which switches the state to DECEL
                // below.
                m_rayDir = Vector3.zero;
            }
            else if(m_canSlideThroughShadows && !CheckCanMove(m_rayDir, true, ref m_tagToCollide)  && this.tag == "Player" && m_tagToCollide != "NPC")
            {
                // In shadow-slide mode NPCs do not stop the player, but any other unslidable
                // obstacle does.
                m_rayDir = Vector3.zero;
            }

            // Within this same call, DECEL runs MoveDecel and stops the character.
            if (m_rayDir == Vector2.zero)
            {
                if (m_moveState == MovementState.MAXSPEED || m_moveState == MovementState.ACCEL)
                {
                    m_moveState = MovementState.DECEL;
                }
            }

            switch (m_moveState)
            {
                case MovementState.ACCEL:
                    MoveAccel(m_rayDir);
                    break;
                case MovementState.MAXSPEED:
                    MoveMaxSpeed(m_rayDir);
                    break;
                case MovementState.DECEL:
                    MoveDecel();
                    break;
            }
        }

        /// <summary>
        /// Speed grows linearly with elapsed time. With 0.3 s acceleration, global speed 2 and 0.1
        /// s steps, the speeds are 0.667, 1.333 and 2.0. The next call switches to MAXSPEED without
        /// setting velocity, so the last value persists. Speed scales speedDir, whose length
        /// depends on the per-axis multipliers.
        /// </summary>
        private void MoveAccel(Vector3 speedDir)
        {
            if (speedDir != Vector3.zero)
            {
                // Kept for later vertex lookups in CheckCanMove when the direction is zero.
                m_previousSpeedDir = speedDir;
            }

            if (m_transitionSpeed < m_globalSpeed && m_transitionTime < m_accelerationTime)
            {
                // MAX SPEED at point {Time, Speed} = { 1,1 }
                m_transitionTime += Time.deltaTime;
                if (m_transitionTime >= m_accelerationTime)
                {
                    m_transitionTime = m_accelerationTime;
                }
                m_transitionSpeed = ((m_transitionTime / m_accelerationTime) * m_globalSpeed);
                m_rBody2D.velocity = speedDir * m_transitionSpeed;
            }
            else
            {
                m_moveState = MovementState.MAXSPEED;
            }
        }

        private void MoveMaxSpeed(Vector3 speedDir)
        {
            if (speedDir != Vector3.zero)
            {
                m_previousSpeedDir = speedDir;
            }

            // Final velocity is the direction, with its per-axis scaling, times m_globalSpeed.
            m_rBody2D.velocity = speedDir * m_globalSpeed;
        }

        /// <summary>
        /// Stops at once rather than ramping down, and resets the ramp for the next acceleration.
        /// </summary>
        private void MoveDecel()
        {
            m_rBody2D.velocity = Vector2.zero;
            m_transitionTime = 0.0f;
            m_transitionSpeed = 0.0f;
            m_moveState = MovementState.STOP;
        }
    }
}
