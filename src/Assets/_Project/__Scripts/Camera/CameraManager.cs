/*
 * Drives an orthographic 2D camera through a small state machine that advances once per
 * LateUpdate. Its states are: idle, damped following of the player with a look-ahead offset toward
 * the way it faces, damped following of any transform, a two-phase contemplate move-and-zoom that
 * a button press ends, and a damped move to a fixed point. The public Start/Move methods only
 * store targets and switch the state. Each per-state method writes x and y and keeps z. All damped
 * states share one SmoothDamp velocity. Exterior and interior rectangles limit the view, and the
 * static EvMoveCamera event lets other code teleport the camera.
 */
using DG.Tweening;
using System;
using Unwilling.Audio;
using Unwilling.Character;
using Unwilling.Isometric;
using Unwilling.Input;
using Unwilling.ScriptableObjects;
using Unwilling.Utils;
using UnityEngine;

namespace Unwilling.Camera
{
    public class CameraManager : MonoBehaviour
    {
        /// <summary>
        /// Static, so any code can raise it without a reference; every CameraManager that
        /// subscribed in Awake jumps instantly to the given point.
        /// </summary>
        public static Action<Vector2> EvMoveCamera;

        private Transform m_playerTrans;
        private Rigidbody2D m_playerRBody2D;
        private PlayerController m_playerController;
        //SceneFollow
        private Transform m_targetToFollow;
        //Contemplate
        private Vector2 m_contemplateTarget;
        private float m_camSizeTarget;
        private Vector2 m_posBeforeContemplating;
        private float m_camSizeBeforeContemplating;
        private float m_timeToReachContemplateTarget;
        /// <summary>
        /// Defaults to IDLE, the first enum value, so nothing moves until a Start/Move method picks
        /// a state.
        /// </summary>
        private CameraState m_camState;
        private Transform m_trans;
        private UnityEngine.Camera m_cam;
        /// <summary>
        /// These defaults are overwritten with CameraDataSO values in SetupCamera during Awake.
        /// </summary>
        private float m_verticalOffsetMoving = 2f;
        private float m_horizontalOffsetMoving = 2f;
        private float m_diagonalOffsetMoving = 2f;
        private float m_verticalOffsetStatic = 1f;
        private float m_horizontalOffsetStatic = 1f;
        private float m_diagonalOffsetStatic = 1f;
        private float m_lookSmoothTimeMoving = 0.5f;
        private float m_lookSmoothTimeStatic = 1f;
        private float m_minSpeedToConsiderMoving = 1f;

        /// <summary>
        /// Unit vectors 30 degrees above and below +x, about (0.866, 0.5) and (0.866, -0.5);
        /// negated, they give SW and NW.
        /// </summary>
        private readonly Vector3 m_NEVectorDir = Vector3.Normalize(new Vector3(Mathf.Cos(30 * Mathf.Deg2Rad), Mathf.Sin(30 * Mathf.Deg2Rad), 0));
        private readonly Vector3 m_SEVectorDir = Vector3.Normalize(new Vector3(Mathf.Cos(30 * Mathf.Deg2Rad), - Mathf.Sin(30 * Mathf.Deg2Rad), 0));

        /// <summary>
        /// One SmoothDamp velocity shared by every damped state and never reset, so motion from one
        /// state carries into the next.
        /// </summary>
        private Vector3 m_camVelocity = Vector3.zero;
        private Vector3 m_moveToSmoothTarget;

        [SerializeField]
        private CameraDataSO m_camDataRef;

        /// <summary>
        /// The exterior bounds are offsets from this transform's position: left and bottom are
        /// normally negative, right and top positive.
        /// </summary>
        [SerializeField]
        private Transform m_center;
        [SerializeField]
        private float m_rightSideBounds;
        [SerializeField]
        private float m_leftSideBounds;
        [SerializeField]
        private float m_topSideBounds;
        [SerializeField]
        private float m_bottomSideBounds;
        /// <summary>
        /// The interior rectangle is filled by SetInteriorCamera and measured from
        /// m_interiorCenter, not m_center.
        /// </summary>
        private float m_interiorRightSideBounds;
        private float m_interiorLeftSideBounds;
        private float m_interiorTopSideBounds;
        private float m_interiorBottomSideBounds;
        private Vector3 m_interiorCenter;

        [SerializeField]
        private bool m_clampPosToBounds = true;

        [SerializeField]
        private bool m_isAtInterior;

        private float m_sizeVelocity = 0;
        private bool m_isContemplating = false;
        /// <summary>
        /// Lets a button press end contemplation only once; it is cleared when the delayed exit is
        /// scheduled, so later frames in the 0.1 second wait schedule no second exit.
        /// </summary>
        private bool m_contemplatingHelper = false;

        public bool ClampPosToBounds { get => m_clampPosToBounds; set => m_clampPosToBounds = value; }
        public bool IsContemplating { get => m_isContemplating; }

        private void Awake()
        {
            SetupCamera();
            EvMoveCamera += MoveCamera;
        }

        /// <summary>
        /// LateUpdate runs after every Update, so the camera reads the player's position after the
        /// player has moved this frame.
        /// </summary>
        private void LateUpdate()
        {
            OnLateUpdate();
        }

        void OnDrawGizmos()
        {
            // Draws only when some bound is nonzero; the green rectangle shows the exterior limits
            // around m_center, not the interior ones.
            if (m_rightSideBounds != 0f || m_leftSideBounds != 0f || m_topSideBounds != 0f || m_bottomSideBounds != 0f)
            {
                var alpha1 = (Vector2)m_center.position + new Vector2(m_rightSideBounds, m_topSideBounds);
                var alpha2 = (Vector2)m_center.position + new Vector2(m_leftSideBounds, m_topSideBounds);
                var beta1 = (Vector2)m_center.position + new Vector2(m_rightSideBounds, m_bottomSideBounds);
                var beta2 = (Vector2)m_center.position + new Vector2(m_leftSideBounds, m_bottomSideBounds);

                Gizmos.color = Color.green;
                Gizmos.DrawLine(alpha1, beta1);
                Gizmos.DrawLine(beta1, beta2);
                Gizmos.DrawLine(beta2, alpha2);
                Gizmos.DrawLine(alpha2, alpha1);
            }
        }

        private void OnDestroy()
        {
            EvMoveCamera -= MoveCamera;
        }

        #region Public interfaces

        /// <summary>
        /// Needs m_cam and m_trans from SetupCamera, so it must come after Awake. It snaps the
        /// camera inside the active rectangle at once, so damping does not start from outside it.
        /// </summary>
        public void StartPlayerFollow(Transform playerTrans)
        {
            m_playerTrans = playerTrans;
            m_playerRBody2D = m_playerTrans.GetComponent<Rigidbody2D>();

            // Half the visible area: orthographic size is half the view height, and times aspect
            // it gives half the width.
            Vector2 bounds = new Vector2(m_cam.orthographicSize * m_cam.aspect, m_cam.orthographicSize);
            Vector2 center = m_center.position;

            //Temporarily clamp camera
            if (!m_isAtInterior)
            {
                // Keeps the camera centre far enough in that the view edges stay inside the
                // rectangle. Example: centre x 0, bounds -20 and 20, size 5 and aspect 16/9 give a
                // half width of about 8.89, so x is held between about -11.11 and 11.11.
                m_trans.position = new Vector3(Mathf.Clamp(m_trans.position.x, center.x + m_leftSideBounds + bounds.x,
                center.x + m_rightSideBounds - bounds.x),
                                               Mathf.Clamp(m_trans.position.y, center.y + m_bottomSideBounds + bounds.y,
                center.y + m_topSideBounds - bounds.y),
                                               m_trans.position.z);
            }
            else
            {
                m_trans.position = new Vector3(Mathf.Clamp(m_trans.position.x, m_interiorCenter.x + m_interiorLeftSideBounds + bounds.x,
                m_interiorCenter.x + m_interiorRightSideBounds - bounds.x),
                                               Mathf.Clamp(m_trans.position.y, m_interiorCenter.y + m_interiorBottomSideBounds + bounds.y,
                m_interiorCenter.y + m_interiorTopSideBounds - bounds.y),
                                               m_trans.position.z);
            }

            m_camState = CameraState.FOLLOW_PLAYER;
        }

        public void StartTargetFollow(Transform target)
        {
            m_targetToFollow = target;
            m_camState = CameraState.FOLLOW_TARGET;
        }

        public void StartContemplatingTarget(Vector2 target, float camSize, float time, PlayerController playerController, string music)
        {
            m_contemplateTarget = target;
            m_camSizeTarget = camSize;
            m_timeToReachContemplateTarget = time;
            m_playerController = playerController;

            // Saves the position and size that the return phase of ContemplateTarget damps back to
            // and compares against.
            m_posBeforeContemplating = m_trans.position;
            m_camSizeBeforeContemplating = m_cam.orthographicSize;

            // Music changes only when a name is given, but ReturnToPlayerFollow calls
            // ReturnToMainMusic on the way back either way.
            if (!string.IsNullOrEmpty(music))
            {
                Singleton<AudioController>.Instance.ChangeMusicTo(music, AudioController.MusicState.CONTEMPLATE);
            }

            m_isContemplating = true;
            m_contemplatingHelper = true;

            m_camState = CameraState.CONTEMPLATE_TARGET;
        }

        /// <summary>
        /// Only stores the target; MoveToSmooth damps toward it each frame, and the state stays
        /// MOVE_SMOOTH after arrival until another state is chosen.
        /// </summary>
        public void MoveCameraSmoothTo(Vector2 pos)
        {
            m_moveToSmoothTarget = pos;
            m_camState = CameraState.MOVE_SMOOTH;
        }

        /// <summary>
        /// Neither changes the state nor resets velocity, so in a follow state the next LateUpdate
        /// keeps damping from the new position.
        /// </summary>
        public void MoveCameraInstantTo(Vector2 pos)
        {
            m_trans.position = new Vector3(pos.x, pos.y, m_trans.position.z);
        }

        public void MakeCameraIdle()
        {
            m_camState = CameraState.IDLE;
        }

        /// <summary>
        /// Turning exterior clamping off is what lets FollowPlayer reach its interior branch, since
        /// it tests m_clampPosToBounds first.
        /// </summary>
        public void SetInteriorCamera(float interiorRightSideBounds, float interiorLeftSideBounds
                                      , float interiorTopSideBounds, float interiorBottomSideBounds, Vector3 interiorCenter)
        {
            m_isAtInterior = true;
            m_clampPosToBounds = false;

            m_interiorRightSideBounds = interiorRightSideBounds;
            m_interiorLeftSideBounds = interiorLeftSideBounds;
            m_interiorTopSideBounds = interiorTopSideBounds;
            m_interiorBottomSideBounds = interiorBottomSideBounds;
            m_interiorCenter = interiorCenter;
        }

        public void SetCameraExterior()
        {
            // The interior bounds stay stored; only the two flags change.
            m_isAtInterior = false;
            m_clampPosToBounds = true;
        }

        public UnityEngine.Camera GetCamera()
        {
            return m_cam;
        }

        #endregion

        private void OnLateUpdate()
        {
            switch (m_camState)
            {
                case CameraState.IDLE:
                    break;
                case CameraState.FOLLOW_PLAYER:
                    FollowPlayer();
                    break;
                case CameraState.FOLLOW_TARGET:
                    FollowTarget();
                    break;
                case CameraState.CONTEMPLATE_TARGET:
                    ContemplateTarget();
                    break;
                case CameraState.MOVE_SMOOTH:
                    MoveToSmooth();
                    break;
            }
        }

        private void FollowPlayer()
        {
            //Follow with some offset on the directions you're towards
            Vector3 playerTargetPos = m_playerTrans.position;
            Vector3 playerOffset = GetPlayerDirectionOffsetVector();
            // The smooth time uses the m_minSpeedToConsiderMoving threshold, but the offset counts
            // any speed above zero as moving. A slow player therefore gets the moving offset
            // together with the static smooth time.
            float smoothTime = Vector3.Magnitude(m_playerRBody2D.velocity) > m_minSpeedToConsiderMoving ? m_lookSmoothTimeMoving : m_lookSmoothTimeStatic;
            Vector2 playerTargetPosWithOffset = playerTargetPos + playerOffset;

            //Temporarily clamp camera
            Vector2 bounds = new Vector2(m_cam.orthographicSize * m_cam.aspect, m_cam.orthographicSize);
            Vector2 center = m_center.position;

            Vector3 newPos;

            // Exterior clamping wins whenever ClampPosToBounds is true, even with m_isAtInterior
            // set; with both flags off, the camera follows with no clamp.
            if (m_clampPosToBounds)
            {
                newPos = Vector3.SmoothDamp(m_trans.position, new Vector2(Mathf.Clamp(playerTargetPosWithOffset.x, center.x + m_leftSideBounds + bounds.x,
                center.x + m_rightSideBounds - bounds.x),
                                               Mathf.Clamp(playerTargetPosWithOffset.y, center.y + m_bottomSideBounds + bounds.y,
                center.y + m_topSideBounds - bounds.y)), ref m_camVelocity, smoothTime);
            }
            else if (m_isAtInterior)
            {
                newPos = Vector3.SmoothDamp(m_trans.position, new Vector2(Mathf.Clamp(playerTargetPosWithOffset.x, m_interiorCenter.x + m_interiorLeftSideBounds + bounds.x,
                m_interiorCenter.x + m_interiorRightSideBounds - bounds.x),
                                               Mathf.Clamp(playerTargetPosWithOffset.y, m_interiorCenter.y + m_interiorBottomSideBounds + bounds.y,
                m_interiorCenter.y + m_interiorTopSideBounds - bounds.y)), ref m_camVelocity, smoothTime);
            }
            else
            {
                newPos = Vector3.SmoothDamp(m_trans.position, playerTargetPosWithOffset, ref m_camVelocity, smoothTime);
            }

            // Only x and y are taken, so the camera keeps its depth.
            m_trans.position = new Vector3(newPos.x, newPos.y, m_trans.position.z);
        }

        private Vector3 GetPlayerDirectionOffsetVector()
        {
            bool isMoving = Vector3.Magnitude(m_playerRBody2D.velocity) > 0f;

            float horizontalOffset = isMoving ? m_horizontalOffsetMoving : m_horizontalOffsetStatic;
            float verticalOffset = isMoving ? m_verticalOffsetMoving : m_verticalOffsetStatic;
            float diagonalOffset = isMoving ? m_diagonalOffsetMoving : m_diagonalOffsetStatic;

            // Facing is read from the player's CharacterAnimationController on every call; a
            // direction not listed here gives no offset.
            switch (m_playerTrans.GetComponent<CharacterAnimationController>().Direction)
            {
                case IsoVector2.IsoDir.N:
                    return Vector3.up * verticalOffset;
                case IsoVector2.IsoDir.NE:
                    return m_NEVectorDir * diagonalOffset;
                case IsoVector2.IsoDir.E:
                    return Vector3.right * horizontalOffset;
                case IsoVector2.IsoDir.SE:
                    return m_SEVectorDir * diagonalOffset;
                case IsoVector2.IsoDir.S:
                    return Vector3.down * verticalOffset;
                case IsoVector2.IsoDir.SW:
                    return -m_NEVectorDir * diagonalOffset;
                case IsoVector2.IsoDir.W:
                    return Vector3.left * horizontalOffset;
                case IsoVector2.IsoDir.NW:
                    return -m_SEVectorDir * diagonalOffset;
                default:
                    return Vector3.zero;
            }
        }

        private void FollowTarget()
        {
            Vector3 targetPos = m_targetToFollow.position;
            Vector3 newPos = Vector3.SmoothDamp(m_trans.position, targetPos, ref m_camVelocity, m_lookSmoothTimeStatic);
            m_trans.position = new Vector3(newPos.x, newPos.y, m_trans.position.z);
        }

        /// <summary>
        /// Phase one damps position and size toward the target until a button press ends it. Phase
        /// two damps back to the saved position and size, then resumes following the player.
        /// </summary>
        private void ContemplateTarget()
        {
            if (m_isContemplating)
            {
                Vector3 newPos = Vector3.SmoothDamp(m_trans.position, m_contemplateTarget, ref m_camVelocity, m_lookSmoothTimeStatic);
                // Size damps with the smooth time divided by 1.2; a smooth time of 1 gives about
                // 0.83, so zoom settles a little ahead of position.
                float newCameraSize = Mathf.SmoothDamp(m_cam.orthographicSize, m_camSizeTarget, ref m_sizeVelocity, m_lookSmoothTimeStatic/1.2f);
                m_trans.position = new Vector3(newPos.x, newPos.y, m_trans.position.z);
                m_cam.orthographicSize = newCameraSize;

                // A press counts only once the camera has moved more than 0.5 from its start or
                // come within 0.5 of the target. Any one of the six buttons is enough.
                if (m_contemplatingHelper && 
                    (Vector2.Distance(m_trans.position, m_posBeforeContemplating) > 0.5f
                    || Vector2.Distance(m_trans.position, m_contemplateTarget) < 0.5f) &&
                   (Singleton<InputRewiredManager>.Instance.A_ButtonPressed 
                   || Singleton<InputRewiredManager>.Instance.B_ButtonPressed 
                   || Singleton<InputRewiredManager>.Instance.X_ButtonPressed
                   || Singleton<InputRewiredManager>.Instance.Y_ButtonPressed
                   || Singleton<InputRewiredManager>.Instance.RIGHT_BUMPER_ButtonPressed
                   || Singleton<InputRewiredManager>.Instance.LEFT_BUMPER_ButtonPressed))
                {
                    m_contemplatingHelper = false;

                    // m_isContemplating goes false after a 0.1 second DOTween delay, and from the
                    // next frame the else branch runs.
                    DOTween.Sequence().AppendInterval(0.1f)
                                      .AppendCallback(() => { m_isContemplating = false; });
                }
            }
            else
            {
                Vector3 newPos = Vector3.SmoothDamp(m_trans.position, m_posBeforeContemplating, ref m_camVelocity, m_lookSmoothTimeStatic);
                float newCameraSize = Mathf.SmoothDamp(m_cam.orthographicSize, m_camSizeBeforeContemplating, ref m_sizeVelocity, m_lookSmoothTimeStatic /1.2f);
                m_trans.position = new Vector3(newPos.x, newPos.y, m_trans.position.z);
                m_cam.orthographicSize = newCameraSize;

                // The return ends within 0.5 units and 0.2 of size. Follow states never touch
                // orthographic size, so the size stays where the damping left it.
                if (Vector2.Distance(m_trans.position, m_posBeforeContemplating) < 0.5f
                    && Mathf.Abs(m_camSizeBeforeContemplating - m_cam.orthographicSize) < 0.2f)
                {
                    ReturnToPlayerFollow();
                }
            }
        }

        private void MoveToSmooth()
        {
            Vector3 targetPos = m_moveToSmoothTarget;
            Vector3 newPos = Vector3.SmoothDamp(m_trans.position, targetPos, ref m_camVelocity, m_lookSmoothTimeStatic);
            m_trans.position = new Vector3(newPos.x, newPos.y, m_trans.position.z);
        }

        /// <summary>
        /// Restores the main music whether or not contemplation changed it.
        /// </summary>
        private void ReturnToPlayerFollow()
        {
            m_camState = CameraState.FOLLOW_PLAYER;
            Singleton<AudioController>.Instance.ReturnToMainMusic();
        }

        private void MoveCamera(Vector2 newPosition)
        {
            MoveCameraInstantTo(newPosition);
        }

        private void SetupCamera()
        {
            // Overwrites the field defaults with CameraDataSO values and registers this camera
            // with the PlayerController singleton; the saved contemplate size starts as the
            // scene's size.
            m_trans = transform;
            m_cam = GetComponent<UnityEngine.Camera>();

            m_camSizeBeforeContemplating = m_cam.orthographicSize;

            m_verticalOffsetMoving = m_camDataRef.VerticalOffsetMoving;
            m_horizontalOffsetMoving = m_camDataRef.HorizontalOffsetMoving;
            m_diagonalOffsetMoving = m_camDataRef.DiagonalOffsetMoving;

            m_verticalOffsetStatic = m_camDataRef.VerticalOffsetStatic;
            m_horizontalOffsetStatic = m_camDataRef.HorizontalOffsetStatic;
            m_diagonalOffsetStatic = m_camDataRef.DiagonalOffsetStatic;

            m_lookSmoothTimeMoving = m_camDataRef.LookSmoothTimeMoving;
            m_lookSmoothTimeStatic = m_camDataRef.LookSmoothTimeStatic;

            m_minSpeedToConsiderMoving = m_camDataRef.MinSpeedToConsiderMoving;

            Singleton<PlayerController>.Instance.SetCurrentActiveCamera(this);
        }

        private enum CameraState
        {
            IDLE, FOLLOW_PLAYER, FOLLOW_TARGET, CONTEMPLATE_TARGET, MOVE_SMOOTH
        }
    }
}
