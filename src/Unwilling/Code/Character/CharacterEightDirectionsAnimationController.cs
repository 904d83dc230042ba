/*
 * Drives a character's Animator from Rigidbody2D velocity and directional input, with separate
 * Left and Right triggers for each of eight facings, so no sprite flipping is done. OnEnable and
 * Start face m_initLookDir through LookAt, Start also offsets the clip frame, and every
 * FixedUpdate runs SelectAction unless m_disableAnims is set. Walk triggers follow the velocity's
 * direction once speed reaches m_minSpeedForWalkAnim and fire only when that direction changes.
 * Below 0.1 the player's input turns the idle pose through LookAt, and m_direction keeps the
 * current facing.
 */
using DG.Tweening;
using UnityEngine;
using Unwilling.Isometric;
using Unwilling.Input;
using Unwilling.Utils;

namespace Unwilling.Character {
	public class CharacterEightDirectionsAnimationController : MonoBehaviour {
		private Vector2 m_previousWalkDirection = Vector2.zero;
		private Vector2 m_previousIdleDirection = Vector2.zero;
		private Vector2 m_inputDir = Vector2.zero;

		private Rigidbody2D m_rBody2D;

		private Animator m_animator;
		private float m_dirChangeDelay = 0.01f;
		private Transform m_trans;

		private float m_horInput;
		private float m_verInput;


		private float m_prevHorizontalInput;
		private float m_prevVerticalInput;

		private SpriteRenderer m_spriteRenderer;
		private float m_dirChangeTime;
		private bool m_initiatedDirection;

		/// <summary>
		/// Walk triggers need at least this speed; between 0.1 and this value neither walk nor idle
		/// triggers fire.
		/// </summary>
		[SerializeField] private float m_minSpeedForWalkAnim = 0.2f;
		private float m_maxSpeedForIdleAnim = 0.1f;

		private IsoVector2.IsoDir m_direction;

		private AnimState m_animState;
		private bool m_isPlayer;

		/// <summary>
		/// When set, FixedUpdate skips all updates and LookAt does nothing.
		/// </summary>
		[SerializeField]
		private bool m_disableAnims;

		[SerializeField] private IsoVector2.IsoDir m_initLookDir = IsoVector2.IsoDir.S;

		public IsoVector2.IsoDir Direction {
			get { return m_direction; }
		}

		private void Awake () {
			m_rBody2D = GetComponent<Rigidbody2D>();
			m_animator = GetComponent<Animator>();
			m_spriteRenderer = GetComponent<SpriteRenderer>();
			m_trans = transform;

			if (transform.CompareTag("Player")) {
				m_isPlayer = true;
			} else if (transform.CompareTag("NPC")) {
				m_isPlayer = false;
			}
		}

		private void OnEnable () {
			LookAt((Vector2)m_trans.position + IsoVector2.GetVectorFromDirection(m_initLookDir) +
			       GetComponent<Collider2D>().offset);
		}

		private void Start () {
			if (!m_initiatedDirection) {
				LookAt((Vector2)m_trans.position + IsoVector2.GetVectorFromDirection(m_initLookDir) +
				       GetComponent<Collider2D>().offset);
			}
			// Seeds the last walk direction from the facing until the body is first seen at rest.
			m_previousWalkDirection = IsoVector2.GetVectorFromDirection(m_direction);
			// Offsets the current clip to a random point after 0.1 s, so characters sharing it do
			// not animate in step.
			SetRandomAnimFrame();
		}

		private void FixedUpdate () {
			if (m_disableAnims == false) {
				SelectAction();
			}
		}

		public void StopUpdatingAnimation () {
			m_animState = AnimState.IDLING;
		}

		public void ResumeUpdatingAnimation () {
			m_animState = AnimState.PLAYING;
		}

		public void SetRandomAnimFrame () {
			Sequence oneFramePerAnimLoop = DOTween.Sequence();
			oneFramePerAnimLoop.AppendInterval(0.10f).AppendCallback(() => {
				if (m_animator != null) {
					AnimatorStateInfo animatorStateInfo = m_animator.GetCurrentAnimatorStateInfo(0);
					var randFrame = UnityEngine.Random.Range(0f, 1f);
					m_animator.Play(animatorStateInfo.fullPathHash, 0, randFrame);
				}
			});
		}

		/// <summary>
		/// Each axis is split at ±0.2 into three bands, and the centre band picks front or back by
		/// the sign of y. Example: an offset of (-0.6, 0.1) normalizes to about (-0.99, 0.16),
		/// giving Idle_Side_Left and W; a zero offset gives Idle_Front and S.
		/// </summary>
		public void LookAt (Vector2 focusPoint) {
            m_initiatedDirection = true;
            if (m_disableAnims == false) {
				var dirVector = focusPoint - ((Vector2)m_trans.position + GetComponent<Collider2D>().offset);
				var dirNormalized = dirVector.normalized;

				
				var x = dirNormalized.x;
				var y = dirNormalized.y;

				if (x > 0.2f) {
					if (y > 0.2f) {
						m_animator.SetTrigger("Idle_Back_Lat_Right");
						m_direction = IsoVector2.IsoDir.NE;
					}
					else if (y <= 0.2f && y > -0.2f) {
						m_animator.SetTrigger("Idle_Side_Right");
						m_direction = IsoVector2.IsoDir.E;
					}
					else {
						m_animator.SetTrigger("Idle_Front_Lat_Right");
						m_direction = IsoVector2.IsoDir.SE;
					}
				} else if (x < -0.2) {
					if (y > 0.2f) {
						m_animator.SetTrigger("Idle_Back_Lat_Left");
						m_direction = IsoVector2.IsoDir.NW;
					}
					else if (y <= 0.2f && y > -0.2f) {
						m_animator.SetTrigger("Idle_Side_Left");
						m_direction = IsoVector2.IsoDir.W;
					}
					else {
						m_animator.SetTrigger("Idle_Front_Lat_Left");
						m_direction = IsoVector2.IsoDir.SW;
					}
				} else if (x <= 0.2f && x > -0.2f) {
					if (y > 0f) {
						m_animator.SetTrigger("Idle_Back");
						m_direction = IsoVector2.IsoDir.N;
					} else {
						m_animator.SetTrigger("Idle_Front");
						m_direction = IsoVector2.IsoDir.S;
					}
				}
			
			}
		}

		/// <summary>
		/// Clears any flip, since this controller's triggers carry their own Left and Right clips
		/// and never set flipX.
		/// </summary>
		public void ChangeAnimator (RuntimeAnimatorController newAnimator) {
			m_spriteRenderer.flipX = false;
			m_animator.runtimeAnimatorController = newAnimator;
		}

		private void SelectAction () {
			switch (m_animState) {
				case AnimState.PLAYING:
					UpdateAnimation();
					break;

				case AnimState.IDLING:
					m_animator.SetFloat("SpeedMagnitude", m_rBody2D.velocity.magnitude);
					break;
			}
		}

		private void UpdateAnimation () {
			m_inputDir = new Vector2(InputManager.Instance.DirectionInput.x, InputManager.Instance.DirectionInput.y)
				.normalized;
			m_verInput = m_inputDir.x;
			m_horInput = m_inputDir.y;
			m_animator.SetFloat("SpeedMagnitude", m_rBody2D.velocity.magnitude);
			
			if (Mathf.Approximately(m_rBody2D.velocity.magnitude, 0)) {
				m_previousWalkDirection = Vector2.zero;
			}

			// Direction comes from the velocity, not the input, so any movement of the body
			// changes the walk clip; the trigger is sent only when that direction changes.
			if (m_rBody2D.velocity.magnitude >= m_minSpeedForWalkAnim &&
			    IsoVector2.GetDirectionFromVector(m_rBody2D.velocity.normalized) !=
			    IsoVector2.GetDirectionFromVector(m_previousWalkDirection)) {
				UpdateWalkAnim();
			} else if (m_inputDir.normalized != m_previousIdleDirection) {
				/* keeping only m_rBody2D.velocity.magnitude < m_maxSpeedForIdleAnim will causes problems with
				 * triggers from walking to idle if the speed is slow before the joystick is released
				 */
				if (m_rBody2D.velocity.magnitude < m_maxSpeedForIdleAnim && CheckDirectionChange() && m_isPlayer) {
					// Reached only for the player, at speed under 0.1, once CheckDirectionChange
					// allows the turn.
					UpdateIdleAnim();
				}
			}
		}

		/// <summary>
		/// Returns true when the input already matches m_direction, otherwise once deltaTime has
		/// built up to 0.01 s, resetting the timer; with a 0.02 s fixed step that is the second
		/// call.
		/// </summary>
		private bool CheckDirectionChange () {
			if (IsoVector2.GetDirectionFromVector(new Vector2(m_horInput, m_verInput)) == m_direction) {
				return true;
			}

			if (m_dirChangeTime >= m_dirChangeDelay) {
				m_dirChangeTime = 0f;
				return true;
			}
			m_dirChangeTime += Time.deltaTime;
			return false;
		}

		private void UpdateWalkAnim () {
			// Zero or any unlisted value fires no trigger, yet m_previousWalkDirection is still
			// updated below.
			switch (IsoVector2.GetDirectionFromVector(m_rBody2D.velocity.normalized)) {
				case IsoVector2.IsoDir.N:
					m_animator.SetTrigger("Walk_Back");
					m_direction = IsoVector2.IsoDir.N;
					break;
				case IsoVector2.IsoDir.NE:
					m_animator.SetTrigger("Walk_Back_Lat_Right");
					m_direction = IsoVector2.IsoDir.NE;
					break;
				case IsoVector2.IsoDir.E:
					m_animator.SetTrigger("Walk_Side_Right");
					m_direction = IsoVector2.IsoDir.E;
					break;
				case IsoVector2.IsoDir.SE:
					m_animator.SetTrigger("Walk_Front_Lat_Right");
					m_direction = IsoVector2.IsoDir.SE;
					break;
				case IsoVector2.IsoDir.S:
					m_animator.SetTrigger("Walk_Front");
					m_direction = IsoVector2.IsoDir.S;
					break;
				case IsoVector2.IsoDir.SW:
					m_animator.SetTrigger("Walk_Front_Lat_Left");
					m_direction = IsoVector2.IsoDir.SW;
					break;
				case IsoVector2.IsoDir.W:
					m_animator.SetTrigger("Walk_Side_Left");
					m_direction = IsoVector2.IsoDir.W;
					break;
				case IsoVector2.IsoDir.NW:
					m_animator.SetTrigger("Walk_Back_Lat_Left");
					m_direction = IsoVector2.IsoDir.NW;
					break;
			}

			// Stored unsnapped and compared through GetDirectionFromVector on the next step.
			m_previousWalkDirection = m_rBody2D.velocity.normalized;
		}

		/// <summary>
		/// Zero input keeps the current idle facing and m_previousIdleDirection.
		/// </summary>
		private void UpdateIdleAnim () {
			if (m_inputDir.magnitude > 0f) {
				LookAt(m_inputDir + (Vector2)m_trans.position + GetComponent<Collider2D>().offset);
				m_previousIdleDirection = m_inputDir.normalized;
			}
		}

		// ############## Classes and Enums ##############

		private enum AnimState {
			/// <summary>
			/// Zero value, so updates run from the start until StopUpdatingAnimation.
			/// </summary>
			PLAYING,
			STOPPING,
			IDLING
		}
	}
}
