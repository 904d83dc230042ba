/*
 * Drives a character's Animator from its Rigidbody2D speed, directional input and
 * CharacterMovement. It picks walk and idle triggers for eight facings and flips the sprite so one
 * set of side-facing clips covers both sides. Awake caches components and subscribes to save
 * loads; OnEnable and Start face m_initLookDir through LookAt, and every FixedUpdate runs
 * SelectAction unless m_disableAnims is set. m_direction holds the facing, and the stored previous
 * walk and idle directions let triggers fire only on a change. Sitting and standing set triggers
 * and store one-shot callbacks, run by SitAnimationCompleteCallback or
 * StandAnimationCompleteCallback, while m_isSitting blocks walk and idle updates.
 */
using System;
using DG.Tweening;
using FMODUnity;
using UnityEngine;
using Unwilling.Isometric;
using Unwilling.Input;
using Unwilling.Save;
using Unwilling.Utils;

namespace Unwilling.Character {

	/// <summary>
	/// Collider2D and CharacterMovement are also fetched with GetComponent, so both must be on the
	/// same object even though this attribute does not add them.
	/// </summary>
	[RequireComponent (typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(Animator))]
	public class CharacterAnimationController : MonoBehaviour {
		public delegate void AnimComplete ();
		/// <summary>
		/// Each holds at most one pending callback; a later call with a callback replaces it, and a
		/// call without one leaves it in place.
		/// </summary>
		private AnimComplete sitAnimationCallback;
		private AnimComplete standAnimationCallback;

		/// <summary>
		/// Direction the last walk trigger was fired for; cleared whenever the body is at rest so
		/// the next movement always fires a walk trigger.
		/// </summary>
		private Vector2 m_previousWalkDirection = Vector2.zero;
		/// <summary>
		/// Last input direction that turned the idle pose, so the same held input does not call
		/// LookAt again every step.
		/// </summary>
		private Vector2 m_previousIdleDirection = Vector2.zero;
		private Vector2 m_inputDir = Vector2.zero;
		private Vector2 m_euclideanDir = Vector2.zero;

		private Rigidbody2D m_rBody2D;

		private Animator m_animator;
		/// <summary>
		/// Seconds of accumulated deltaTime CheckDirectionChange waits before allowing a turn to a
		/// new idle facing.
		/// </summary>
		private float m_dirChangeDelay = 0.01f;
		private CharacterMovement m_movement;
		private Transform m_trans;

		private float m_horInput;
		private float m_verInput;


		private float m_prevHorizontalInput;
		private float m_prevVerticalInput;

		private SpriteRenderer m_spriteRenderer;
		private float m_dirChangeTime;
		private IsoVector2.IsoDir m_direction;

		/// <summary>
		/// Starts as PLAYING, the enum's zero value, so full updates run until
		/// StopUpdatingAnimation is called.
		/// </summary>
		private AnimState m_animState;
		private bool m_isSittingAtTop;
		private bool m_isSitting;
		/// <summary>
		/// Stays false unless the object is tagged Player; only then do idle turns and save-loaded
		/// gender changes apply.
		/// </summary>
		private bool m_isPlayer;
		private float m_maxSpeedForIdleAnim = 0.1f;

		/// <summary>
		/// Set by every LookAt call so Start does not override a facing that has already been
		/// applied.
		/// </summary>
		private bool m_initiatedDirection;

		[SerializeField]
		private bool m_disableAnims;

		/// <summary>
		/// When set, LookAt only mirrors the sprite and fires Sit_Character, leaving m_direction
		/// unchanged.
		/// </summary>
		[SerializeField] private bool m_initCharracterSit;

		[SerializeField] private IsoVector2.IsoDir m_initLookDir = IsoVector2.IsoDir.S;
		
		[Header("Helpers for player animations")] [SerializeField]
		private SpriteRenderer m_extraSpriteRendererToSit;

		[SerializeField] private SpriteRenderer m_extraSpriteRendererLegs;
		[SerializeField] private Animator m_shadowAnimator;
		private RuntimeAnimatorController m_defaultAnimator;
		[SerializeField] private AnimatorOverrideController m_femthurAnimator;

		public IsoVector2.IsoDir Direction {
			get { return m_direction; }
		}

		private void Awake () {
			m_rBody2D = GetComponent<Rigidbody2D>();
			m_animator = GetComponent<Animator>();
			m_spriteRenderer = GetComponent<SpriteRenderer>();
			m_movement = GetComponent<CharacterMovement>();
			m_trans = transform;

			m_defaultAnimator = m_animator.runtimeAnimatorController;

			if (transform.CompareTag("Player")) {
				m_isPlayer = true;
			} else if (transform.CompareTag("NPC")) {
				m_isPlayer = false;
			}

			// Paired with the unsubscribe in OnDestroy so a destroyed character is not called on
			// later loads.
			SaveGameManager.SaveLoaded += LoadDataFromSave;
		}

		private void OnEnable () {
			// The target is position plus collider offset plus the unit vector of m_initLookDir;
			// LookAt subtracts the same origin, so the facing is exactly that direction, reapplied
			// each time the object is enabled.
			LookAt((Vector2)m_trans.position + IsoVector2.GetVectorFromDirection(m_initLookDir) +
					GetComponent<Collider2D>().offset);

			SetRandomAnimFrame();
		}

		private void Start () {
			if (!m_initiatedDirection) {
			    LookAt((Vector2)m_trans.position + IsoVector2.GetVectorFromDirection(m_initLookDir) +
			           GetComponent<Collider2D>().offset);
			}

			// Seeds the last walk direction with the facing until UpdateAnimation sees the body at
			// rest and clears it.
			m_previousWalkDirection = IsoVector2.GetVectorFromDirection(m_direction);
		}

		private void FixedUpdate () {
			if (m_disableAnims == false) {
				SelectAction();
			}
		}

		private void OnDestroy () {
			SaveGameManager.SaveLoaded -= LoadDataFromSave;
		}

		/// <summary>
		/// While IDLING, SelectAction still feeds SpeedMagnitude but fires no walk or idle triggers
		/// and leaves flip and facing as they are.
		/// </summary>
		public void StopUpdatingAnimation () {
			m_animState = AnimState.IDLING;
		}

		public void ResumeUpdatingAnimation () {
			m_animState = AnimState.PLAYING;
		}

		public void SetRandomAnimFrame () {
			// Waits 0.1 s so the Animator has entered its state, then restarts the current layer-0
			// state at a random normalized time so characters sharing a clip do not animate in
			// step; the null check covers the component being destroyed during the wait.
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
		/// Faces the point by the direction from the collider centre: |x| above 0.2 gives a lateral
		/// pose split by y at ±0.2, otherwise front or back. Example: an offset of (0.5, 0.8)
		/// normalizes to about (0.53, 0.85), giving Idle_Back_Lat with flipX false and facing NE.
		/// </summary>
		public void LookAt (Vector2 focusPoint) {
		    m_initiatedDirection = true;
			if (!m_disableAnims && !m_initCharracterSit) {
				var dirVector = focusPoint - ((Vector2)m_trans.position + GetComponent<Collider2D>().offset);
				var dirNormalized = dirVector.normalized;

				// Mirrors the sprite by the sign of x; x of exactly zero keeps the current flip.
				if (dirNormalized.x < 0f && m_spriteRenderer.flipX == false ||
					dirNormalized.x > 0f && m_spriteRenderer.flipX) {
					m_spriteRenderer.flipX = !m_spriteRenderer.flipX;
				}

				var absX = Mathf.Abs(dirNormalized.x);
				var y = dirNormalized.y;

				if (absX > 0.2f) {
					if (y > 0.2f) {
						m_animator.SetTrigger("Idle_Back_Lat");
						m_direction = !m_spriteRenderer.flipX ? IsoVector2.IsoDir.NE : IsoVector2.IsoDir.NW;
					} else if (y <= 0.2f && y > -0.2f) {
						m_animator.SetTrigger("Idle_Side");
						m_direction = !m_spriteRenderer.flipX ? IsoVector2.IsoDir.E : IsoVector2.IsoDir.W;
					} else {
						m_animator.SetTrigger("Idle_Front_Lat");
						m_direction = !m_spriteRenderer.flipX ? IsoVector2.IsoDir.SE : IsoVector2.IsoDir.SW;
					}
				} else {
					// Front and back poses are never mirrored. A zero offset normalizes to zero
					// and lands here with y not above 0, giving Idle_Front and S.
					m_spriteRenderer.flipX = false;
					if (y > 0f) {
						m_animator.SetTrigger("Idle_Back");
						m_direction = IsoVector2.IsoDir.N;
					} else {
						m_animator.SetTrigger("Idle_Front");
						m_direction = IsoVector2.IsoDir.S;
					}
				}
			} else if (m_initCharracterSit) {
				var dirVector = focusPoint - ((Vector2) m_trans.position + GetComponent<Collider2D>().offset);
				var dirNormalized = dirVector.normalized;

				if (dirNormalized.x < 0f && m_spriteRenderer.flipX == false ||
				    dirNormalized.x > 0f && m_spriteRenderer.flipX) {
					m_spriteRenderer.flipX = !m_spriteRenderer.flipX;
				}
				
				m_animator.SetTrigger("Sit_Character");
			}
		}


		/// <summary>
		/// Only the four diagonals have a case; N, E, S or W still mark the character as sitting
		/// and hide the shadow but fire no sit trigger and leave m_isSittingAtTop unchanged.
		/// </summary>
		public void SitCharacter (IsoVector2.IsoDir directionToSit, AnimComplete animCompleteCallback = null) {
			m_isSitting = true;

			if (animCompleteCallback != null) {
				sitAnimationCallback = animCompleteCallback;
			}

			m_shadowAnimator.SetTrigger("HideShadow");

			switch (directionToSit) {
				case IsoVector2.IsoDir.NW:
					m_spriteRenderer.flipX = false;
					m_animator.SetTrigger("Sit_Down_Back_Lat");
					m_isSittingAtTop = true;

					m_extraSpriteRendererToSit.flipX = m_spriteRenderer.flipX;
					m_extraSpriteRendererLegs.flipX = m_spriteRenderer.flipX;
					break;
				case IsoVector2.IsoDir.NE:
					m_spriteRenderer.flipX = true;
					m_animator.SetTrigger("Sit_Down_Back_Lat");
					m_isSittingAtTop = true;
					
					m_extraSpriteRendererToSit.flipX = m_spriteRenderer.flipX;
					m_extraSpriteRendererLegs.flipX = m_spriteRenderer.flipX;
					break;
				case IsoVector2.IsoDir.SE:
					m_spriteRenderer.flipX = true;
					m_animator.SetTrigger("Sit_Down_Front_Lat");
					m_isSittingAtTop = false;
					
					m_extraSpriteRendererToSit.flipX = m_spriteRenderer.flipX;
					m_extraSpriteRendererLegs.flipX = m_spriteRenderer.flipX;
					break;
				case IsoVector2.IsoDir.SW:
					m_spriteRenderer.flipX = false;
					m_animator.SetTrigger("Sit_Down_Front_Lat");
					m_isSittingAtTop = false;
					
					m_extraSpriteRendererToSit.flipX = m_spriteRenderer.flipX;
					m_extraSpriteRendererLegs.flipX = m_spriteRenderer.flipX;
					break;
			}
		}

		/// <summary>
		/// With a callback, m_isSitting stays true until StandAnimationCompleteCallback runs,
		/// keeping walk and idle updates blocked through the stand-up animation; without one it is
		/// cleared at once.
		/// </summary>
		public void StandUpCharacter (AnimComplete animCompleteCallback = null) {
			if (animCompleteCallback != null) {
				standAnimationCallback = animCompleteCallback;
			} else {
				m_isSitting = false;
			}

			// Uses the side recorded by the last SitCharacter; if none has run the flag is false
			// and the front trigger fires.
			if (m_isSittingAtTop) {
				m_animator.SetTrigger("Stand_Up_Back_Lat");
			} else {
				m_animator.SetTrigger("Stand_Up_Front_Lat");
			}
			
			m_shadowAnimator.SetTrigger("ShowShadow");
		}

		public void SitAnimationCompleteCallback () {
			// Cleared after invoking so each stored callback runs once; a call with nothing stored
			// does nothing.
			if (sitAnimationCallback != null) {
				sitAnimationCallback();
				sitAnimationCallback = null;
			}
		}

		public void StandAnimationCompleteCallback () {
			if (standAnimationCallback != null) {
				standAnimationCallback();
				standAnimationCallback = null;
				// m_isSitting is cleared here only when a callback was pending, matching the
				// branch in StandUpCharacter that left it set.
				m_isSitting = false;
			}
		}

		/// <summary>
		/// Does not change m_defaultAnimator, so a later ChangeBetweenArthurGenre(true) restores
		/// the controller captured in Awake, not this one.
		/// </summary>
		public void ChangeAnimator (RuntimeAnimatorController newAnimator) {
			m_animator.runtimeAnimatorController = newAnimator;
		}
		
		public void ChangeBetweenArthurGenre (bool isMale) {
			if (isMale) {
				m_shadowAnimator.GetComponent<Transform>().localScale = Vector3.one;
				m_animator.runtimeAnimatorController = m_defaultAnimator;
			} else {
				m_shadowAnimator.GetComponent<Transform>().localScale = new Vector3(1.45f, 1.45f, 1.45f);
				m_animator.runtimeAnimatorController = m_femthurAnimator;
			}
		}


		/// <summary>
		/// STOPPING has no case, so that state does nothing each step.
		/// </summary>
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
			// The player in FREE_ROAM takes its direction from the stick; NPCs, and the player in
			// other states, take it from CharacterMovement.RayDir. Either is snapped by
			// GetClosestEuclideanVectorToVector.
			if (m_trans.tag == "Player" &&
				PlayerController.Instance.State == PlayerController.PlayerState.FREE_ROAM) {
				m_euclideanDir = IsoVector2.GetClosestEuclideanVectorToVector(new Vector2(m_verInput, m_horInput).normalized);
			
			} else {
				m_euclideanDir = IsoVector2.GetClosestEuclideanVectorToVector(m_movement.RayDir.normalized);
			}
			
			m_animator.SetFloat("SpeedMagnitude", m_rBody2D.velocity.magnitude);
			
			// Clearing the walk direction at rest means the next movement fires a walk trigger
			// even in the same direction as before.
			if (Mathf.Approximately(m_rBody2D.velocity.magnitude, 0)) {
				m_previousWalkDirection = Vector2.zero;
			}
			// A walk trigger fires only on a change of snapped direction while moving and not
			// sitting, and only if movement or shadow sliding is allowed or the object is named
			// NPC_Bishop, so it is not re-sent every step.
			if ((m_movement.CanCharacterMove || m_movement.CanSlideThroughShadows || m_trans.name == "NPC_Bishop") &&
				(m_rBody2D.velocity.magnitude > 0 &&
				IsoVector2.GetEuclideanDirectionFromVector(m_euclideanDir) !=
				IsoVector2.GetEuclideanDirectionFromVector(m_previousWalkDirection) && !m_isSitting)) {
				UpdateWalkAnim();
			} else if (m_inputDir.normalized != m_previousIdleDirection) {
				/* Keeping only m_rBody2D.velocity.magnitude < m_maxSpeedForIdleAnim will causes problems with
				 * triggers from walking to idle if the speed is slow before the joystick is released
				 */
				if (m_rBody2D.velocity.magnitude < m_maxSpeedForIdleAnim && CheckDirectionChange() && m_isPlayer) {
					if (!m_isSitting) {
						UpdateIdleAnim();
					}
				}
			}
		}

		/// <summary>
		/// Returns true at once when the input's direction already matches m_direction; otherwise
		/// it accumulates deltaTime and returns true once that reaches m_dirChangeDelay, then
		/// resets. With a 0.02 s fixed step the first call adds 0.02 and returns false, and the
		/// second returns true.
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

		/// <summary>
		/// The flip is set from the sign of x before the switch so lateral triggers show the
		/// correct side; N and S then force it off.
		/// </summary>
		private void UpdateWalkAnim () {
			if (m_euclideanDir.x < 0f && m_spriteRenderer.flipX == false ||
			    m_euclideanDir.x > 0f && m_spriteRenderer.flipX) {
				m_spriteRenderer.flipX = !m_spriteRenderer.flipX;
			}
			
			// The player's state picks the branch for every character using this component:
			// outside AUTO_MOVING the snapped direction is used, during it the raw velocity.
			if (PlayerController.Instance.State != PlayerController.PlayerState.AUTO_MOVING) {
				switch (IsoVector2.GetAnimationDirectionFromVector(m_euclideanDir)) {
					case IsoVector2.IsoDir.N:
						m_animator.SetTrigger("Walk_Back");
						m_spriteRenderer.flipX = false;
						m_direction = IsoVector2.IsoDir.N;
						break;
					case IsoVector2.IsoDir.NE:
						m_animator.SetTrigger("Walk_Back_Lat");
						m_direction = IsoVector2.IsoDir.NE;
						break;
					case IsoVector2.IsoDir.E:
						m_animator.SetTrigger("Walk_Side");
						m_direction = IsoVector2.IsoDir.E;
						break;
					case IsoVector2.IsoDir.SE:
						m_animator.SetTrigger("Walk_Front_Lat");
						m_direction = IsoVector2.IsoDir.SE;
						break;
					case IsoVector2.IsoDir.S:
						m_animator.SetTrigger("Walk_Front");
						m_spriteRenderer.flipX = false;
						m_direction = IsoVector2.IsoDir.S;
						break;
					case IsoVector2.IsoDir.SW:
						m_animator.SetTrigger("Walk_Front_Lat");
						m_direction = IsoVector2.IsoDir.SW;
						break;
					case IsoVector2.IsoDir.W:
						m_animator.SetTrigger("Walk_Side");
						m_direction = IsoVector2.IsoDir.W;
						break;
					case IsoVector2.IsoDir.NW:
						m_animator.SetTrigger("Walk_Back_Lat");
						m_direction = IsoVector2.IsoDir.NW;
						break;
					// No trigger fires here, but m_previousWalkDirection is still stored below.
					case IsoVector2.IsoDir.Zero:
						break;
				}

				m_previousWalkDirection = m_euclideanDir;

				
			} else {
				switch (IsoVector2.GetDirectionFromVector(m_rBody2D.velocity.normalized)) {
					case IsoVector2.IsoDir.N:
						m_animator.SetTrigger("Walk_Back");
						m_spriteRenderer.flipX = false;
						m_direction = IsoVector2.IsoDir.N;
						break;
					case IsoVector2.IsoDir.NE:
						m_animator.SetTrigger("Walk_Back_Lat");
						m_direction = IsoVector2.IsoDir.NE;
						break;
					case IsoVector2.IsoDir.E:
						m_animator.SetTrigger("Walk_Side");
						m_direction = IsoVector2.IsoDir.E;
						break;
					case IsoVector2.IsoDir.SE:
						m_animator.SetTrigger("Walk_Front_Lat");
						m_direction = IsoVector2.IsoDir.SE;
						break;
					case IsoVector2.IsoDir.S:
						m_animator.SetTrigger("Walk_Front");
						m_spriteRenderer.flipX = false;
						m_direction = IsoVector2.IsoDir.S;
						break;
					case IsoVector2.IsoDir.SW:
						m_animator.SetTrigger("Walk_Front_Lat");
						m_direction = IsoVector2.IsoDir.SW;
						break;
					case IsoVector2.IsoDir.W:
						m_animator.SetTrigger("Walk_Side");
						m_direction = IsoVector2.IsoDir.W;
						break;
					case IsoVector2.IsoDir.NW:
						m_animator.SetTrigger("Walk_Back_Lat");
						m_direction = IsoVector2.IsoDir.NW;
						break;
					case IsoVector2.IsoDir.Zero:
						Debug.Log("We're stopped in UpdateWalkAnim");
						break;
				}

				// Stores the unsnapped velocity, which UpdateAnimation compares by its Euclidean
				// direction on later steps.
				m_previousWalkDirection = m_rBody2D.velocity.normalized;
			}
		}

		/// <summary>
		/// Zero input leaves the idle pose and m_previousIdleDirection unchanged, so releasing the
		/// stick keeps the last facing.
		/// </summary>
		private void UpdateIdleAnim () {
			if (m_inputDir.magnitude > 0f) {
				LookAt(m_inputDir + (Vector2) m_trans.position + GetComponent<Collider2D>().offset);
				m_previousIdleDirection = m_inputDir.normalized;
			}
		}

		/// <summary>
		/// Only the player switches controller and shadow scale on load; NPCs ignore the saved
		/// gender.
		/// </summary>
		private void LoadDataFromSave(SaveGameData saveGameData) {
			bool isMale = saveGameData.IsPlayerGenderMale;

			if (m_isPlayer) {
				ChangeBetweenArthurGenre(isMale);
			}
		}

		// ############## Classes and Enums ##############

		private enum AnimState {
			PLAYING,
			STOPPING,
			IDLING
		}
	}
}
