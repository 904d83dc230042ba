/*
 * Drives the player character through a four-state machine: STOP, FREE_ROAM, AUTO_MOVING and SIT.
 * Update runs the input-side work for the current state, such as picking an NPC or object to
 * interact with, updating HUD prompts and standing up. FixedUpdate feeds stick input to
 * CharacterMovement, or steps a scripted walk. Trigger callbacks keep lists of nearby NPCs and
 * interactable objects; the HUD update and the A-button handler both choose a target from these
 * lists with the same facing-cone test. Public methods let UI, cameras and transitions stop, free,
 * auto-move, seat or turn the player, and most of them change the state field that both loops
 * switch on.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using Unwilling.Ink;
using Unwilling.Input;
using Unwilling.Interior;
using Unwilling.Scenes;
using Unwilling.Timer;
using Unwilling.UDebug;
using Unwilling.UI;
using Unwilling.UI.Notebook;
using static Unwilling.UI.UIExtensions;
using Unwilling.Utils;
using Unwilling.Environment;
using Unwilling.Isometric;
using Unwilling.Camera;

namespace Unwilling.Character
{
    /// <summary>
    /// A singleton owning the player's movement state and interaction targets; the protected
    /// constructor leaves creation to the Singleton base and the scene.
    /// </summary>
    public class PlayerController : Singleton<PlayerController>
    {
        /// <summary>
        /// The signature for the optional callback that MovePlayerDistInDir stores and AutoMove
        /// invokes once the scripted walk ends.
        /// </summary>
        public delegate void NoArgCallback();

        #region "Serialize Fields":
        [SerializeField]
        private string m_playerName = string.Empty;
        /// <summary>
        /// Serialized so the starting state can be set in the inspector; with FREE_ROAM,
        /// FixedUpdate reads stick input from the first frame.
        /// </summary>
        [SerializeField]
        private PlayerState m_playerState = PlayerState.FREE_ROAM;
        #endregion



        #region "Player movement variables":
        /// <summary>
        /// Set by MovePlayerDistInDir and invoked by AutoMove after the walk ends and the state has
        /// already been changed, so the callback may switch the state again.
        /// </summary>
        private NoArgCallback m_movePlayerDistInDirCallback;
        private NoArgCallback m_finishToSitCallback;
        private CharacterMovement m_playerMovement;
        private CharacterAnimationController m_playerAnimController;

        // Changes in location FSM
        private InteriorManager.InteriorToTransition m_currentInterior = InteriorManager.InteriorToTransition.EXTERIOR;
        /// <summary>
        /// Holds the interior name passed to SetInterior; its default matches that method's default
        /// argument.
        /// </summary>
        private string m_interiorName = "EXTERIOR";
        
        // Region where the player can interact with another NPCs
        private List<NpcController> m_interactableNPCs = new List<NpcController>();
        /// <summary>
        /// Filled and emptied by the trigger callbacks; Add does not check for duplicates, so each
        /// enter adds one entry and each exit removes one matching entry.
        /// </summary>
        private List<InteractableObject> m_interactableObjects = new List<InteractableObject>();
        /// <summary>
        /// NPC transforms whose trigger was entered during AUTO_MOVING; AutoMove pushes them aside
        /// by the remaining walk distance and then clears the list.
        /// </summary>
        private List<Transform> m_transformCollidedWhenAutomoving = new List<Transform>();
		private Transform m_trans;
		private PolygonCollider2D m_polygonCol2D;

        // Collider managment
        private float m_autoMoveDist = 0.0f;
        /// <summary>
        /// Components are clamped to [-1, 1] on entry; AutoMove normalizes it again wherever it
        /// offsets NPCs.
        /// </summary>
        private Vector2 m_autoMoveDir;
        private Vector2 m_autoMoveStartingPlayerPos;
		/// <summary>
		/// Written by CharacterMovement.CheckCanMove through a ref argument each physics step;
		/// AutoMove keeps walking while it is not "Untagged" (or a transition is active).
		/// </summary>
		private string m_tagToCollide = string.Empty;
        /// <summary>
        /// Results buffer for Physics2D.OverlapCollider; that call fills at most the array length,
        /// so only the first 16 overlaps are seen.
        /// </summary>
        private Collider2D[] m_overlappingColliders = new Collider2D[16];

        /// <summary>
        /// Only the most recently entered contemplate trigger is kept, and leaving any contemplate
        /// trigger clears it.
        /// </summary>
        private ContemplatePoint m_contemplatePoint;
        // Just for the bed, the booth and the last stuff
        private InteractableObject m_currentObjBeingLookedAt = null;

        // Camera managment
        private CameraManager m_currentActiveCamera;

        // ContactFilter to overlapping
        private LayerMask m_playerLayerMask;
        /// <summary>
        /// Built in Awake to list only non-trigger colliders on the player's own layer; AutoMove
        /// uses it to find bodies the player overlaps.
        /// </summary>
        private ContactFilter2D m_playerContactFilter;
        #endregion


        // Buttons state
        private bool m_possibleToInteract = false;
        /// <summary>
        /// Edge flag for the talk prompt: UpdateButtonHud raises the HUD event only when this
        /// flips, not on every frame.
        /// </summary>
        private bool m_possibleToTalk = false;
        /// <summary>
        /// Set by the sit callbacks once seated; CheckToStandUp accepts a button press only while
        /// it is true and clears it first.
        /// </summary>
        private bool m_canStandUp = false;

        // Debug
        private bool isDebugOpen = false;
        /// <summary>
        /// While true, the X, Y and B shortcuts in CheckPosibleInteractions are ignored; the A
        /// button still works.
        /// </summary>
        public bool IsDebugOpen
        {
            get { return isDebugOpen; }
            set { isDebugOpen = value; }
        }

        // Constructor:
        protected PlayerController() { }

        // States of the player
        public enum PlayerState
        {
            /// <summary>
            /// Explicit values, so reordering the members does not change the stored numbers.
            /// </summary>
            STOP = 0,
            FREE_ROAM = 1,
            AUTO_MOVING = 2,
            SIT = 3
        }

        // Getters
        public PlayerState State
        {
            get
            {
                return m_playerState;
            }
        }

        // Interior
        public InteriorManager.InteriorToTransition CurrentInterior
        {
            get
            {
                return m_currentInterior;
            }
        }
        public string InteriorName
        {
            get
            {
                return m_interiorName;
            }
        }

        // NPCs
        public int NpcsNearCharacter
        {
            // Counts list entries, so an NPC that was added twice is counted twice.
            get { return m_interactableNPCs.Count; }
        }

        #region "Unity methods":
        private void Awake()
        {
            // Caches sibling components; everything below assumes this object has
            // CharacterMovement, CharacterAnimationController and PolygonCollider2D.
            m_playerMovement = GetComponent<CharacterMovement>();
            m_playerAnimController = GetComponent<CharacterAnimationController>();

			m_trans = transform;
			m_polygonCol2D = GetComponent<PolygonCollider2D>();

            // Turns the layer index into a one-bit mask, e.g. layer 8 gives 1 << 8 = 256.
            m_playerLayerMask = 1 << gameObject.layer;
            m_playerContactFilter = new ContactFilter2D();
            // Trigger colliders are excluded, so the player's own collider, made a trigger during
            // AUTO_MOVING, and interaction triggers are not reported as overlaps.
            m_playerContactFilter.useTriggers = false;
            m_playerContactFilter.SetLayerMask(m_playerLayerMask);
            m_playerContactFilter.useLayerMask = true;

            // A game reset forces the player into STOP; OnDestroy removes this handler again.
            ResetGame.EvResetGame += StopPlayer;
        }

        private void Update()
        {
            // Input-driven work runs per frame so button presses are not missed between physics
            // steps.
            SelectAction();
        }

        private void FixedUpdate()
        {
            // Movement input and the scripted walk run at the physics rate, in step with
            // CharacterMovement.
            SelectFixedAction();

            if (DebugManager.InputPlayerSprint())
            {
            }
        }

        /// <summary>
        /// Routes each trigger by tag; NPC triggers sit on a child object, so the NpcController is
        /// read from the parent transform.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D col)
        {
            switch (col.tag)
            {
                case "InteractableObject":
                    m_interactableObjects.Add(col.transform.GetComponent<InteractableObject>());
                    break;
                case "InteractableNPC":
                    m_interactableNPCs.Add(col.transform.parent.GetComponent<NpcController>());
                    // NPCs met while walking on a script are remembered so AutoMove can push them
                    // out of the path.
                    if (m_playerState == PlayerState.AUTO_MOVING)
                    {
                        m_transformCollidedWhenAutomoving.Add(col.transform.parent);
                    }
                    break;
                case "ContemplatePoint":
                    m_contemplatePoint = col.GetComponent<ContemplatePoint>();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Mirrors OnTriggerEnter2D, but NPCs remembered during auto-move are not removed here;
        /// AutoMove clears that list.
        /// </summary>
        private void OnTriggerExit2D(Collider2D col)
        {
            switch (col.tag)
            {
                case "InteractableObject":
                    m_interactableObjects.Remove(col.transform.GetComponent<InteractableObject>());
                    break;
                case "InteractableNPC":
                    m_interactableNPCs.Remove(col.transform.parent.GetComponent<NpcController>());
                    break;
                case "ContemplatePoint":
                    m_contemplatePoint = null;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Unsubscribes from the static reset event so the destroyed controller is not called after
        /// it is gone.
        /// </summary>
        private void OnDestroy()
        {
            ResetGame.EvResetGame -= StopPlayer;
        }

        #endregion

        #region "Player methods"

        /// <summary>
        /// Gets the player name
        /// </summary>
        /// <returns>The player name</returns>
        public string GetPlayerName()
        {
            return m_playerName;
        }

        /// <summary>
        /// Sets the player name ant the variable PLAYER_NAME into Ink
        /// </summary>
        /// <param name="name">The string of the player name</param>
        public void SetPlayerName(string name)
        {
            // Keeps the local field and the Ink story variable PLAYER_NAME in step; change both
            // together.
            m_playerName = name;
            InkManager.Instance.SetVarState("PLAYER_NAME", name);
        }

        /// <summary>
        /// Sets the player animator depending on the gender of the protagonist
        /// </summary>
        /// <param name="isPlayerMale">Boolean stating whether or not the character is male</param>
        public void SetPlayerAnimator(bool isPlayerMale)
        {
            // Passes the flag straight to the animation controller, which swaps the animation set.
            m_playerAnimController.ChangeBetweenArthurGenre(isPlayerMale);
        }

        /// <summary>
        /// Method to get the current active camera. Useful for making the determined camera aware
        /// that the player is dialoguing in that precise moment, so it can do some camera effects
        /// </summary>
        /// <param name="myCamera">The active camera at the moment</param>
        public void SetCurrentActiveCamera(CameraManager myCamera)
        {
            // CheckPosibleInteractions reads this camera's IsContemplating and blocks all button
            // actions while it is true; when null, the check is skipped.
            m_currentActiveCamera = myCamera;
        }

        public Vector2 GetPlayerColliderOffset()
        {
            // The polygon collider's local offset; PlayerSits subtracts it so the collider centre,
            // not the pivot, lands on a seat.
            return m_polygonCol2D.offset;
        }

        /// <summary>
        /// Gets the position of the player
        /// </summary>
        /// <returns>The position of the player getting the transform value plus the offset of the player</returns>
		public Vector2 GetPlayerPosition()
		{
			// The collider centre in world space, used as the player's point of reference for
			// facing and distance tests.
			return (Vector2)m_trans.position + m_polygonCol2D.offset;
		}

        /// <summary>
        /// Autonomous moves the player in the direction specified with the distance specified, with a callback as argument
        /// need by some of the callers and optional if we want to do some action after the automove has ended.
        /// NOTE: The direction can be -1 < dir < 1
        /// </summary>
        /// <param name="distance">The float value specifying the distance it want to move</param>
        /// <param name="direction">The direction vector normalized in elevation grades</param>
        /// <param name="callback">The callback to execute when the character has ended automoving</param>
        public void MovePlayerDistInDir(float distance, Vector2 direction, NoArgCallback callback = null)
        {
            // A later call overwrites the callback, so only the last requested walk reports its
            // end.
            m_movePlayerDistInDirCallback = callback;

            // Animation must be running for the walk to animate, since StopPlayer may have paused
            // it.
            m_playerAnimController.ResumeUpdatingAnimation();

            // Change the value, so the player can go through the rendering layer to activate the trigger that deactivates automove
            m_polygonCol2D.isTrigger = true;

            // Distance is measured from the pivot at this moment in a straight line, e.g. distance
            // 3 starting at (0, 0) ends once the pivot is 3 units away in any direction.
            m_autoMoveDist = distance;
            // Each component is clamped on its own, e.g. (2, -0.5) becomes (1, -0.5); the vector
            // is not normalized here.
            m_autoMoveDir = new Vector2(Mathf.Clamp(direction.x, -1.0f, 1.0f), Mathf.Clamp(direction.y, -1.0f, 1.0f));
            // Cleared so a tag left from an earlier walk cannot end this one before CheckCanMove
            // writes a fresh value.
            m_tagToCollide = string.Empty;

            m_autoMoveStartingPlayerPos = m_trans.position;

            // FixedUpdate calls AutoMove from the next physics step onward; Update does no input
            // work in this state.
            m_playerState = PlayerState.AUTO_MOVING;
        }

        /// <summary>
        /// Allows the player to move freely again, enabling all the methods and animations
        /// </summary>
        public void EnablePlayerFreeRoam()
        {
            // Restores animation and control; the highlight on an object still referenced as being
            // looked at is turned back on.
            m_playerAnimController.ResumeUpdatingAnimation();
            m_playerState = PlayerState.FREE_ROAM;

            if (m_currentObjBeingLookedAt != null)
			{
				m_currentObjBeingLookedAt.SetEffect(true);
			}
        }

        /// <summary>
        /// Stops the player from moving freely. Useful when the player is interacting with an NPC.
        /// Changes the FSM state into STOP, stops updating the animation of the player and stops its movement
        /// </summary>
        public void StopPlayer()
        {
            // Only halts; it leaves trigger lists and the looked-at object as they are, so
            // EnablePlayerFreeRoam can restore the highlight later.
            m_playerState = PlayerState.STOP;
            m_playerAnimController.StopUpdatingAnimation();
            m_playerMovement.StopMoving();
        }
        
        /// <summary>
        /// Sets the player's position to the same as last frame
        /// </summary>
        public void FreezePlayerPosition()
        {
            // Delegates entirely to StopPlayer: STOP state, animation updates paused, movement
            // stopped.
            StopPlayer();
        }

        /// <summary>
        /// Activates the update of the animation controller
        /// </summary>
        public void ResumeUpdatingAnim()
        {
            // Same state change as EnablePlayerFreeRoam, without turning the looked-at object's
            // highlight back on.
            m_playerAnimController.ResumeUpdatingAnimation();
            m_playerState = PlayerState.FREE_ROAM;
        }

        public void ResetVariables()
        {
            // Clearing the flags makes the next UpdateButtonHud treat any target as new and raise
            // its HUD event again.
            m_possibleToInteract = false;
            m_possibleToTalk = false;
        }

        /// <summary>
        /// The player changes FSM state regarding whether the character is inside or outside a building, and the current scene
        /// of the graphics the player is walking on
        /// </summary>
        /// <param name="newInteriorToBe">The new FSM state</param>
        /// <param name="interiorName">The current scene of the graphics the character is walking on</param>
        public void SetInterior(InteriorManager.InteriorToTransition newInteriorToBe, string interiorName = "EXTERIOR")
        {
            // Both trigger lists are emptied so the new area starts without targets, and the HUD
            // choice is rebuilt from later trigger events.
            m_currentInterior = newInteriorToBe;
            m_interiorName = interiorName;
			m_interactableNPCs.Clear();
			m_interactableObjects.Clear();

            // The static event is invoked only when something is subscribed.
            if (InteriorChangeCollider.EvCharacterHasMoved != null)
            {
                InteriorChangeCollider.EvCharacterHasMoved();
            }
		}

		/// <summary>
		/// The player is looking at an NPC
		/// </summary>
		/// <param name="npc">The NPC it is looking at</param>
        public void LookAtNPC(NpcController npc)
        {
            // Faces the NPC's collider centre rather than its pivot, matching the points used by
            // the selection tests.
            m_playerAnimController.LookAt((Vector2)npc.transform.position + npc.GetComponent<Collider2D>().offset);
        }
        
        /// <summary>
        /// The player is looking at a direction
        /// </summary>
        /// <param name="direction">The direction it is going to look at</param>
        public void LookAtDirection(IsoVector2.IsoDir direction)
        {
            // Adds the direction vector to the player's own collider centre, so the look target
            // sits one direction vector away from the player.
            m_playerAnimController.LookAt((Vector2)m_trans.position + GetComponent<Collider2D>().offset + IsoVector2.GetVectorFromDirection(direction));
        }

		public void SitPlayerInDirection(IsoVector2.IsoDir directionToSit)
		{
            // Only plays the sit animation; unlike PlayerSits it neither moves the player nor sets
            // the SIT state.
            m_playerAnimController.SitCharacter(directionToSit);
		}

        public void PlayerStandUp()
        {
            // Plays the stand-up animation without a callback and does not leave the SIT state;
            // CheckToStandUp uses PlayerStandsUp to chain free roam instead.
            m_playerAnimController.StandUpCharacter();
        }

        /// <summary>
        /// The player is talking with an NPC
        /// </summary>
        /// <param name="npc">The NPC the player is talking with</param>
        public void PlayerTalking(NpcController npc)
        {
            // The player faces the NPC, the NPC is told the player's collider centre so it can
            // face back, and only then is control stopped.
            m_playerAnimController.LookAt((Vector2)npc.transform.position + npc.GetComponent<Collider2D>().offset);
            npc.StartTalking((Vector2)m_trans.position + m_polygonCol2D.offset);
            StopPlayer();
        }

        #endregion

        #region "Private methods"

        #region FSM

        /// <summary>
        /// Physics-rate half of the state machine: FREE_ROAM forwards stick input and AUTO_MOVING
        /// steps the scripted walk; STOP and SIT do nothing here.
        /// </summary>
        private void SelectFixedAction()
        {
            switch (m_playerState)
            {
                case PlayerState.STOP:
                    break;
                case PlayerState.FREE_ROAM:
                    FreeRoam();
                    break;
                case PlayerState.AUTO_MOVING:
                    AutoMove();
                    break;
                case PlayerState.SIT:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Frame-rate half of the state machine: FREE_ROAM handles interactions and HUD prompts,
        /// SIT waits for a stand-up press; the other states do nothing.
        /// </summary>
        private void SelectAction()
        {
            switch (m_playerState)
            {
                case PlayerState.STOP:
                    break;
                case PlayerState.FREE_ROAM:
                    FreeUpdateRoam();
                    break;
                case PlayerState.AUTO_MOVING:
                    break;
                case PlayerState.SIT:
                    CheckToStandUp();
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region Player Movement
        private void FreeRoam()
        {
			// Stick input is forwarded only outside the start menu and credits scenes and while
			// the UI is not in CREDITS or PAUSE.
			if (GameSceneManager.Instance.ActiveSceneGraphics != "Start_Menu" &&
				GameSceneManager.Instance.ActiveSceneGraphics != "Credits" &&
				UIManager.Instance.State != UIManager.UIState.CREDITS && UIManager.Instance.State != UIManager.UIState.PAUSE)
			{
                m_playerMovement.SetInputs(InputRewiredManager.Instance.DirectionInput.x, InputRewiredManager.Instance.DirectionInput.y);
            }
        }

        private void FreeUpdateRoam()
        {
			// Destroyed NPCs or objects are pruned first so the selection loops below never read a
			// destroyed component.
			CheckForNullInteractableElements();

			// The HUD prompt is refreshed only when no interaction started this frame;
			// CheckPosibleInteractions runs last in the condition, so in menus or pause it is not
			// called at all.
			if (GameSceneManager.Instance.ActiveSceneGraphics != "Start_Menu" &&
				GameSceneManager.Instance.ActiveSceneGraphics != "Credits" &&
				UIManager.Instance.State != UIManager.UIState.PAUSE &&
				UIManager.Instance.State != UIManager.UIState.CREDITS && !CheckPosibleInteractions())
			{
                UpdateButtonHud();
            }

        }


        /// <summary>
        /// Method that moves the player automatically towards the pointing direction and an intented distance given
        /// </summary>
        private void AutoMove()
        {
            // Lets CharacterMovement probe the path and write the tag of what lies ahead into
            // m_tagToCollide.
            m_playerMovement.CheckCanMove(m_autoMoveDir, false, ref m_tagToCollide);

            // The second part reduces to "tag is not Untagged, or a transition is active"; the
            // walk continues only while the pivot has moved less than m_autoMoveDist from its
            // start.
            if (Vector2.Distance(m_autoMoveStartingPlayerPos, new Vector2(transform.position.x, transform.position.y)) < m_autoMoveDist &&
                (m_tagToCollide != "Untagged" || (m_tagToCollide == "Untagged" && TempDataHolder.TransitionActivated)))
            {
                // Feeds the clamped direction as movement input every physics step until the end
                // condition holds.
                m_playerMovement.SetTraditionalInputs(m_autoMoveDir.x, m_autoMoveDir.y);
                // Finds solid colliders on the player's layer overlapping the player's collider,
                // using the filter built in Awake.
                int numColliders = Physics2D.OverlapCollider(m_polygonCol2D, m_playerContactFilter, m_overlappingColliders);

                if (numColliders > 0)
                {
                    // d is the distance between the player's collider centre and the first
                    // overlap's collider centre; it is added to the full walk distance to get the
                    // push.
                    float d = Vector2.Distance((Vector2)m_polygonCol2D.transform.position + m_polygonCol2D.offset, (Vector2)m_overlappingColliders[0].transform.position + m_overlappingColliders[0].offset);
                    Vector2 normCol = m_autoMoveDir.normalized;
                    float addedDist = m_autoMoveDist + d;
                    // Example: walk distance 2, d = 0.5 and direction (1, 1) give a push of about
                    // (1.77, 1.77), a length of 2.5 along the normalized direction.
                    Vector2 offsetMov = normCol * addedDist;

                    for (int i = 0; i < numColliders; i++)
                    {
                        // Only overlaps tagged "NPC" are pushed, each tweened by the same offset
                        // over 0.1 seconds with DOTween.
                        if (m_overlappingColliders[i].tag == "NPC")
                        {
                            m_overlappingColliders[i].transform.DOMove(new Vector2(m_overlappingColliders[i].transform.position.x, m_overlappingColliders[i].transform.position.y) + offsetMov, 0.1f);
                        }
                    }

                    numColliders = 0;
                }
                else if (m_transformCollidedWhenAutomoving.Count > 0)
                {
                    // Runs only when no overlap was found this step, pushing NPCs whose trigger
                    // was entered during the walk.
                    for(int i = 0; i < m_transformCollidedWhenAutomoving.Count; i++)
                    {
                        // The remaining walk distance, e.g. a 3-unit walk with 1 unit covered
                        // pushes each NPC 2 units along the direction.
                        float ds = m_autoMoveDist - Vector2.Distance(m_autoMoveStartingPlayerPos, new Vector2(transform.position.x, transform.position.y));

                        // An entry can be null if that NPC was destroyed since it was recorded,
                        // and is then skipped.
                        if(m_transformCollidedWhenAutomoving[i] != null)
                        {
                            m_transformCollidedWhenAutomoving[i].DOMove((Vector2)m_transformCollidedWhenAutomoving[i].position + (m_autoMoveDir.normalized * ds), 0.1f);
                        }
                    }

                    // Cleared after one push so each recorded NPC is moved once.
                    m_transformCollidedWhenAutomoving.Clear();
                }
            }
            else
            {
                // The walk has ended, so the collider is solid again for normal movement.
                m_polygonCol2D.isTrigger = false;

                // Outside the "Ancient_Lair" scene the player regains control and the HUD is
                // shown.
                if (GameSceneManager.Instance.ActiveSceneGraphics != "Ancient_Lair")
                {
                    EnablePlayerFreeRoam();
                    Hud.HudButtons.EvShowHud();
                }
                // In the "Ancient_Lair" scene the end state is STOP with the HUD hidden: free roam
                // is enabled and then immediately stopped.
                if (GameSceneManager.Instance.ActiveSceneGraphics == "Ancient_Lair")
                {
                    EnablePlayerFreeRoam();
                    FreezePlayerPosition();
                    Hud.HudButtons.EvHideHud();
                }
                // The callback runs after the state change, and it is not cleared here.
                if (m_movePlayerDistInDirCallback != null)
                {
                    m_movePlayerDistInDirCallback();
                }
            }
        }

        #endregion

        #region Interactable methods
        private void CheckToStandUp()
		{
			// Any of the six face or bumper buttons stands the player up, but only after a sit
			// callback has set m_canStandUp.
			if (m_canStandUp &&
				(InputRewiredManager.Instance.A_ButtonPressed || InputRewiredManager.Instance.B_ButtonPressed
				|| InputRewiredManager.Instance.X_ButtonPressed || InputRewiredManager.Instance.Y_ButtonPressed ||
				InputRewiredManager.Instance.RIGHT_BUMPER_ButtonPressed || InputRewiredManager.Instance.LEFT_BUMPER_ButtonPressed))
			{
                // Cleared before the animation starts so presses in the following frames cannot
                // start it again.
                m_canStandUp = false;
                // After the stand-up animation completes, a 0.1-second DOTween delay passes before
                // FREE_ROAM and the highlight restore.
                PlayerStandsUp(() => { DOTween.Sequence().AppendInterval(0.1f).AppendCallback(() => { EnablePlayerFreeRoam(); }); });
            }
		}

		private void CheckForNullInteractableElements()
		{
			// Unity's overloaded equality treats destroyed objects as null, so entries for
			// destroyed NPCs or objects are dropped too.
			m_interactableNPCs.RemoveAll((NpcController item) => item == null);
			m_interactableObjects.RemoveAll((InteractableObject item) => item == null);
		}
        
        /// <summary>
        /// Returns true only when an NPC conversation or object interaction was started; opening
        /// the notebook, inventory or map returns false.
        /// </summary>
        private bool CheckPosibleInteractions()
        {
			// No button action is accepted while the active camera is contemplating.
			if (m_currentActiveCamera != null && m_currentActiveCamera.IsContemplating)
			{
				return false;
			}

            // Interaction with NPCs or InteractableObjects
			if (InputRewiredManager.Instance.A_ButtonPressed)
			{
				// NPCs take priority; objects are tried when no NPC passes the facing test or the
				// UI is not OFF.
				if (m_interactableNPCs.Count > 0)
				{
					// normDir mide 0.5f porque quiero que mida 1 en la posicion de relativamente el propio PJ
					Vector2 normDir = IsoVector2.GetVectorFromDirection(m_playerAnimController.Direction) * 0.5f;
					// The player's collider centre in world space, the same point
					// GetPlayerPosition returns.
					Vector2 playerPos = m_trans.position + (Vector3)m_polygonCol2D.offset;
					NpcController npcToInteract = null;

					for (int i = 0; i < m_interactableNPCs.Count; i++)
					{
                        Vector2 checkpoint = (Vector2)m_interactableNPCs[i].transform.position + m_interactableNPCs[i].GetComponent<Collider2D>().offset;
						// distPlayerDir < distPlayer holds only when the checkpoint's projection
						// onto normDir exceeds half of normDir's length; e.g. with normDir (0.5,
						// 0) at (0, 0), an NPC at (2, 0) gives 1.5 < 2 and passes, while one at
						// (-1, 0) gives 1.5 > 1 and fails.
						float distPlayerDir = Vector2.Distance(playerPos + normDir, checkpoint);
						float distPlayer = Vector2.Distance(playerPos, checkpoint);
                        // Vector2.Angle is already between 0 and 180, so together with the
                        // 45-degree limit this keeps a 90-degree cone ahead of the player.
                        float angle = Mathf.Abs(Vector2.Angle(normDir, checkpoint - playerPos));

						if (npcToInteract == null)
						{
							if (distPlayerDir < distPlayer && angle < 45.0f)
							{
								npcToInteract = m_interactableNPCs[i];
							}
						}
						else
						{
							// A later candidate replaces the current one only if its distance from
							// the look-ahead point is smaller than the pivot-to-pivot distance
							// between the player and the current candidate.
							float distNpcToInteractPlayer = Vector2.Distance(m_trans.position, npcToInteract.transform.position);

							if (distPlayerDir < distPlayer && distPlayerDir < distNpcToInteractPlayer && angle < 45.0f)
							{
								npcToInteract = m_interactableNPCs[i];
							}
						}
					}

					// A conversation starts only while the UI is in its OFF state, so a press
					// during an open UI does not start a second one.
					if (npcToInteract != null && UIManager.Instance.State == UIManager.UIState.OFF)
					{
						PlayerTalking(npcToInteract);
						List<NpcController> npcList = new List<NpcController> { npcToInteract };
						// The conversation gets a one-element list, no completion callback, and
						// the NPC's own overhear flag.
						UIManager.Instance.StartConversation(this, npcList, null/*callback*/, npcList[0].IsOverhearConversation);

						// Drops the object highlight so it does not stay lit during the
						// conversation.
						if (m_currentObjBeingLookedAt != null)
						{
							m_currentObjBeingLookedAt.SetEffect(false);
						}

						// Returning true makes FreeUpdateRoam skip the HUD prompt update for this
						// frame.
						return true;
					}
					// If there is no NPC to interact to and there are interactable objects, the player interact to an object
					else if (m_interactableObjects.Count > 0 && UIManager.Instance.State == UIManager.UIState.OFF)
					{
						// normDir mide 0.5f porque quiero que mida 1 en la posicion de relativamente el propio PJ
						Vector2 normDirObj = IsoVector2.GetVectorFromDirection(m_playerAnimController.Direction) * 0.5f;
						// Objects are measured from their Center point rather than a collider
						// offset.
						Vector2 playerPosObj = m_trans.position + (Vector3)m_polygonCol2D.offset;
						InteractableObject objToInteract = null;

						for (int i = 0; i < m_interactableObjects.Count; i++)
						{
							Vector2 checkpointObj = (Vector2)m_interactableObjects[i].transform.position + m_interactableObjects[i].Center;
							float distPlayerDir = Vector2.Distance(playerPosObj + normDirObj, checkpointObj);
							float distPlayer = Vector2.Distance(playerPosObj, checkpointObj);
							float angle = Mathf.Abs(Vector2.Angle(normDirObj, checkpointObj - playerPosObj));

							if (objToInteract == null)
							{
								if (distPlayerDir < distPlayer && angle < 45.0f)
								{
									objToInteract = m_interactableObjects[i];
								}
							}
							else
							{
								// Same replacement rule as for NPCs, comparing against the
								// pivot-to-pivot distance to the current object.
								float distObjToInteractPlayer = Vector2.Distance(m_trans.position, objToInteract.transform.position);

								if (distPlayerDir < distPlayer && distPlayerDir < distObjToInteractPlayer && angle < 45.0f)
								{
									objToInteract = m_interactableObjects[i];
								}
							}
						}

						if (objToInteract != null)
						{
                            // A few object names get special handling; every other object goes to
                            // the default case.
                            switch(objToInteract.ObjectName)
                            {
                                case "Bed_Henry":
                                    // The player faces the bed and stops before the interaction
                                    // text opens.
                                    PlayerInteracting(objToInteract);
                                    UIManager.Instance.StartInteraction(this, objToInteract, () =>
                                    {
                                        // In this branch, GlobalTime is paused before the sleep
                                        // transition starts; otherwise the text simply closes.
                                        if (Transitions.NewDayTransition.IsPlayerGoingToSleep)
                                        {
                                            GlobalTime.Instance.SetTimePaused(true);
                                            Transitions.NewDayTransition.StartToSleepInBed();
                                        }
                                        else
                                        {
                                            UIManager.Instance.JustTextHasEnded();
                                        }
                                    });

                                    break;
                                case "contemplate":
                                    // The facing direction comes from the vector from the object's
                                    // centre to the player, and PlayerSits uses it to choose
                                    // between the upper and lower seat.
                                    PlayerSits(IsoVector2.GetEuclideanDirectionFromVector(GetPlayerPosition() - ((Vector2)objToInteract.transform.position + objToInteract.Center)),
                                        objToInteract.transform.position, objToInteract.SitUpTeleport, objToInteract.SitBottomTeleport,
                                        objToInteract.UpperPlaceToSit, objToInteract.BottomPlaceToSit, () =>
                                    {
                                        // Runs 0.1 seconds after the sit animation completes; the
                                        // camera contemplation starts only if the player is still
                                        // inside a contemplate trigger.
                                        DOTween.Sequence().AppendInterval(0.1f).AppendCallback(() =>
                                        {
                                            if (m_contemplatePoint != null)
                                            {
                                                PlayerContemplating();
                                            }

                                            // Enables standing up, re-arms the HUD flags and
                                            // clears the highlight on the object being looked at.
                                            m_canStandUp = true;
                                            ResetVariables();
                                            m_currentObjBeingLookedAt.SetEffect(false);
                                            m_currentObjBeingLookedAt = null;
                                        });
                                    });

                                    break;
                                case "silla":
                                    PlayerSits(IsoVector2.GetEuclideanDirectionFromVector(GetPlayerPosition() - ((Vector2)objToInteract.transform.position + objToInteract.Center)),
                                        objToInteract.transform.position, objToInteract.SitUpTeleport, objToInteract.SitBottomTeleport,
                                        objToInteract.UpperPlaceToSit, objToInteract.BottomPlaceToSit, () =>
                                    {
                                        DOTween.Sequence().AppendInterval(0.1f).AppendCallback(() =>
                                        {
                                            // On game day 21 or in the "Last_day" scene, sitting
                                            // starts an interaction built here in code instead of
                                            // just enabling stand-up.
                                            if (GlobalTime.Instance.GameDay == 21 || GameSceneManager.Instance.ActiveSceneGraphics == "Last_day")
                                            {
                                                // Built on the fly with the name "BANCO_FINAL" and
                                                // marked as not an image document, then passed to
                                                // StartInteraction like any scene object.
                                                InteractableScriptObjectClass finalBench = new InteractableScriptObjectClass();
                                                finalBench.ObjectName = "BANCO_FINAL";
                                                finalBench.IsImageDocument = false;
                                                UIManager.Instance.StartInteraction(this, finalBench, () =>
                                                {
                                                    // When that interaction ends, the cinematic
                                                    // conversation is closed, game time is paused and
                                                    // stand-up is enabled.
                                                    UIManager.Instance.ConversationInCinematicHasEnded();
                                                    GlobalTime.Instance.SetTimePaused(true);
                                                    m_canStandUp = true;
                                                    ResetVariables();
                                                    m_currentObjBeingLookedAt.SetEffect(false);
                                                    m_currentObjBeingLookedAt = null;
                                                });
                                            }
                                            else
                                            {
                                                m_canStandUp = true;
                                                ResetVariables();
                                                m_currentObjBeingLookedAt.SetEffect(false);
                                                m_currentObjBeingLookedAt = null;
                                            }
                                        });
                                    });

                                    break;
                                case "lloyd_quemando":
                                    // This case only sets an Ink variable, without stopping the
                                    // player or opening any UI; the method still returns true.
                                    InkManager.Instance.SetVarState("talk_to_lloyd", "true");

                                    break;
                                default:

                                    // The player faces and stops for the object; if the object
                                    // links to an NPC, a conversation with that NPC starts,
                                    // otherwise an object interaction with no callback.
                                    PlayerInteracting(objToInteract);
                                    if (objToInteract.IsNPCInteraction)
                                    {
                                        List<NpcController> npcInteractable = new List<NpcController>();
                                        npcInteractable.Add(objToInteract.NpcToInteract);
                                        UIManager.Instance.StartConversation(this, npcInteractable, null/*callback*/, npcInteractable[0].IsOverhearConversation);
                                    }
                                    else
                                    {
                                        UIManager.Instance.StartInteraction(this, objToInteract, null);
                                    }

                                    break;
                            }

							// Reached after any matched case, including the one that only sets an
							// Ink variable.
							return true;
						}
					}
				}
				else if (m_interactableObjects.Count > 0)
				{
					// normDir mide 0.5f porque quiero que mida 1 en la posicion de relativamente el propio PJ
					Vector2 normDirObj = IsoVector2.GetVectorFromDirection(m_playerAnimController.Direction) * 0.5f;
					// The same facing-cone selection as above, repeated for objects.
					Vector2 playerPosObj = m_trans.position + (Vector3)m_polygonCol2D.offset;
					InteractableObject objToInteract = null;

					for (int i = 0; i < m_interactableObjects.Count; i++)
					{
						Vector2 checkpointObj = (Vector2)m_interactableObjects[i].transform.position + m_interactableObjects[i].Center;
						float distPlayerDir = Vector2.Distance(playerPosObj + normDirObj, checkpointObj);
						float distPlayer = Vector2.Distance(playerPosObj, checkpointObj);
						float angle = Mathf.Abs(Vector2.Angle(normDirObj, checkpointObj - playerPosObj));

						if (objToInteract == null)
						{
							if (distPlayerDir < distPlayer && angle < 45.0f)
							{
								objToInteract = m_interactableObjects[i];
							}
						}
						else
						{
							float distObjToInteractPlayer = Vector2.Distance(m_trans.position, objToInteract.transform.position);

							if (distPlayerDir < distPlayer && distPlayerDir < distObjToInteractPlayer && angle < 45.0f)
							{
								objToInteract = m_interactableObjects[i];
							}
						}
					}

					// Case handling mirrors the object block above.
					if (objToInteract != null)
					{
                        switch (objToInteract.ObjectName)
                        {
                            case "Bed_Henry":
                                PlayerInteracting(objToInteract);
                                UIManager.Instance.StartInteraction(this, objToInteract, () =>
                                {
                                    // Unlike the matching case above, this branch starts the sleep
                                    // transition without pausing GlobalTime.
                                    if (Transitions.NewDayTransition.IsPlayerGoingToSleep)
                                    {
                                        Transitions.NewDayTransition.StartToSleepInBed();
                                    }
                                    else
                                    {
                                        UIManager.Instance.JustTextHasEnded();
                                    }
                                });

                                break;
                            case "contemplate":
                                PlayerSits(IsoVector2.GetEuclideanDirectionFromVector(GetPlayerPosition() - ((Vector2)objToInteract.transform.position + objToInteract.Center)),
                                    objToInteract.transform.position, objToInteract.SitUpTeleport, objToInteract.SitBottomTeleport,
                                    objToInteract.UpperPlaceToSit, objToInteract.BottomPlaceToSit, () =>
                                {
                                    // Same delayed follow-up as the contemplate case above:
                                    // optional contemplation, stand-up enabled, flags reset,
                                    // highlight cleared.
                                    DOTween.Sequence().AppendInterval(0.1f).AppendCallback(() =>
                                    {
                                        if (m_contemplatePoint != null)
                                        {
                                            PlayerContemplating();
                                        }

                                        m_canStandUp = true;
                                        ResetVariables();
                                        m_currentObjBeingLookedAt.SetEffect(false);
                                        m_currentObjBeingLookedAt = null;
                                    });
                                });

                                break;
                            case "silla":
                                PlayerSits(IsoVector2.GetEuclideanDirectionFromVector(GetPlayerPosition() - ((Vector2)objToInteract.transform.position + objToInteract.Center)),
                                    objToInteract.transform.position, objToInteract.SitUpTeleport, objToInteract.SitBottomTeleport,
                                    objToInteract.UpperPlaceToSit, objToInteract.BottomPlaceToSit, () =>
                                {
                                    DOTween.Sequence().AppendInterval(0.1f).AppendCallback(() =>
                                    {
                                        // Same day 21 or "Last_day" check as above, with the same
                                        // built-in interaction.
                                        if (GlobalTime.Instance.GameDay == 21 || GameSceneManager.Instance.ActiveSceneGraphics == "Last_day")
                                        {
                                            InteractableScriptObjectClass finalBench = new InteractableScriptObjectClass();
                                            finalBench.ObjectName = "BANCO_FINAL";
                                            finalBench.IsImageDocument = false;
                                            UIManager.Instance.StartInteraction(this, finalBench, () =>
                                            {
                                                UIManager.Instance.ConversationInCinematicHasEnded();
                                                GlobalTime.Instance.SetTimePaused(true);
                                                m_canStandUp = true;
                                                ResetVariables();
                                                m_currentObjBeingLookedAt.SetEffect(false);
                                                m_currentObjBeingLookedAt = null;
                                            });
                                        }
                                        else
                                        {
                                            m_canStandUp = true;
                                            ResetVariables();
                                            m_currentObjBeingLookedAt.SetEffect(false);
                                            m_currentObjBeingLookedAt = null;
                                        }
                                    });
                                });

                                break;
                            case "lloyd_quemando":
                                // Only the Ink variable is set; the player keeps moving and no UI
                                // opens.
                                InkManager.Instance.SetVarState("talk_to_lloyd", "true");

                                break;
                            default:
                                // Same default handling as above: face and stop, then a linked NPC
                                // conversation or an object interaction.
                                PlayerInteracting(objToInteract);
                                if (objToInteract.IsNPCInteraction)
                                {
                                    List<NpcController> npcInteractable = new List<NpcController>();
                                    npcInteractable.Add(objToInteract.NpcToInteract);
                                    UIManager.Instance.StartConversation(this, npcInteractable, null/*callback*/, npcInteractable[0].IsOverhearConversation);
                                }
                                else
                                {
                                    UIManager.Instance.StartInteraction(this, objToInteract, null);
                                }

                                break;
                        }

						return true;
					}
				}
			}
            // Activation of the inventory and notebook
			else if (!isDebugOpen && InputRewiredManager.Instance.X_ButtonPressed)
			{
                // The notebook opens only when its model allows it; otherwise the press is ignored
                // and control stays with the player.
                if(NotebookModel.Instance.CanNotebookBeOpened())
                {
				    PlayerNotebook();
                }
			}
			else if (!isDebugOpen && InputRewiredManager.Instance.Y_ButtonPressed)
			{
				PlayerInventory();
			}
			else if (!isDebugOpen && InputRewiredManager.Instance.B_ButtonPressed && m_currentInterior == InteriorManager.InteriorToTransition.EXTERIOR && GameSceneManager.Instance.ActiveSceneGraphics != "Last_day")
			{
				// The map is available only outdoors and not in the "Last_day" scene.
				PlayerMap();
			}

			return false;
		}

        private void PlayerInteracting(InteractableObject obj)
        {
			// Faces the object's Center point, then stops control before the UI opens.
			m_playerAnimController.LookAt(obj.transform.position + (Vector3)obj.Center);
			StopPlayer();
        }

        private void PlayerContemplating()
        {
            Debug.Log("Player contemplating");
			// Uses the main camera's CameraManager and passes the current contemplate point's
			// position, camera size and music; callers check that point for null first.
			UnityEngine.Camera.main.GetComponent<CameraManager>().StartContemplatingTarget(m_contemplatePoint.ContemplatePos, m_contemplatePoint.ContemplateCamSize, 3.0f, this, m_contemplatePoint.ContemplateMusic);
        }

        /// <summary>
        /// Each switch matches the player's facing against a three-direction range for the upper or
        /// lower seat; if nothing matches, nothing moves and customCallback is not invoked.
        /// </summary>
        private void PlayerSits(IsoVector2.IsoDir directionThePlayerIs, Vector2 intObjPos, Vector2 sitTeleportUp, Vector2 sitTeleportBot, InteractableObject.PlacesItCanBeSat directionToSitUp, InteractableObject.PlacesItCanBeSat directionToSitBot, CharacterAnimationController.AnimComplete customCallback = null)
        {
            // The character has different cases in order to sit in the desired direction
            switch (directionToSitUp)
            {
                case InteractableObject.PlacesItCanBeSat.NorthToEast:
                    switch (directionThePlayerIs)
                    {
                        case IsoVector2.IsoDir.N:
                        case IsoVector2.IsoDir.NE:
                        case IsoVector2.IsoDir.E:
                            // Control stops at once, but SIT is set only after the 0.1-second move
                            // completes and the sit animation has been started.
                            StopPlayer();
                            // Subtracting the collider offset puts the collider centre on the seat
                            // point, e.g. object (5, 5), teleport (0, 1) and offset (0, -0.5) move
                            // the pivot to (5, 6.5).
                            m_trans.DOMove(intObjPos + sitTeleportUp - GetPlayerColliderOffset(), 0.1f).OnComplete(() =>
                            {
                                m_playerAnimController.SitCharacter(IsoVector2.IsoDir.NE, customCallback);
                                m_playerState = PlayerState.SIT;
							});
                            break;
                    }
                    break;
                case InteractableObject.PlacesItCanBeSat.WestToNorth:
                    switch (directionThePlayerIs)
                    {
                        case IsoVector2.IsoDir.W:
                        case IsoVector2.IsoDir.NW:
                        case IsoVector2.IsoDir.N:
                            StopPlayer();
							m_trans.DOMove(intObjPos + sitTeleportUp - GetPlayerColliderOffset(), 0.1f).OnComplete(() =>
							{
								m_playerAnimController.SitCharacter(IsoVector2.IsoDir.NW, customCallback);
                                m_playerState = PlayerState.SIT;
							});
                            break;
                    }
                    break;
            }

            // The lower seat is checked separately with the bottom teleport point and the SW or SE
            // sitting pose.
            switch (directionToSitBot)
            {
                case InteractableObject.PlacesItCanBeSat.SouthToWest:
                    switch (directionThePlayerIs)
                    {
                        case IsoVector2.IsoDir.S:
                        case IsoVector2.IsoDir.SW:
                        case IsoVector2.IsoDir.W:
                            StopPlayer();
							m_trans.DOMove(intObjPos + sitTeleportBot - GetPlayerColliderOffset(), 0.1f).OnComplete(() =>
							{
								m_playerAnimController.SitCharacter(IsoVector2.IsoDir.SW, customCallback);
                                m_playerState = PlayerState.SIT;
							});
                            break;
                    }
                    break;
                case InteractableObject.PlacesItCanBeSat.EastToSouth:
                    switch (directionThePlayerIs)
                    {
                        case IsoVector2.IsoDir.S:
                        case IsoVector2.IsoDir.SE:
                        case IsoVector2.IsoDir.E:
                            StopPlayer();
							m_trans.DOMove(intObjPos + sitTeleportBot - GetPlayerColliderOffset(), 0.1f).OnComplete(() =>
							{
								m_playerAnimController.SitCharacter(IsoVector2.IsoDir.SE, customCallback);
                                m_playerState = PlayerState.SIT;
							});
                            break;
                    }
                    break;
            }
        }

        private void PlayerStandsUp(CharacterAnimationController.AnimComplete customCallback = null)
        {
            // The callback is forwarded to the animation controller; CheckToStandUp uses it to
            // delay the return to free roam.
            m_playerAnimController.StandUpCharacter(customCallback);
        }
        #endregion

		private void PlayerInventory()
        {
            // Control stops before the inventory opens; the UI receives this controller.
            StopPlayer();
            UIManager.Instance.ShowInventory(this);
        }

        private void PlayerNotebook()
        {
            StopPlayer();
            // Control stops before the notebook opens; the UI receives this controller.
            UIManager.Instance.ShowNotebook(this);
        }

        private void PlayerMap()
        {
            // Control stops before the map opens; the UI receives this controller.
            StopPlayer();
            UIManager.Instance.ShowMap(this);
        }
        
        /// <summary>
        /// Method that updates the subtitles button in the HUD. It update the conversation button if the player is
        /// very near an NPC and it updates the interaction button if the player is near an interactable object
        /// </summary>
        private void UpdateButtonHud()
        {
            // Repeats the facing-cone selection from CheckPosibleInteractions so the prompt
            // matches what an A press would choose.
            if (m_interactableNPCs.Count > 0)
            {
                // normDir is being set to 0.5f because the default vector output in the direction normalized has modulus of 1 and if
                // I want position relative to the character the norm of the vector should be 2
                Vector2 normDir = IsoVector2.GetVectorFromDirection(m_playerAnimController.Direction) * 0.5f;
                Vector2 playerPos = m_trans.position + (Vector3)m_polygonCol2D.offset;
                NpcController npcToInteract = null;

                for (int i = 0; i < m_interactableNPCs.Count; i++)
                {
                    Vector2 checkpoint = (Vector2)m_interactableNPCs[i].transform.position + m_interactableNPCs[i].GetComponent<Collider2D>().offset;
                    float distPlayerDir = Vector2.Distance(playerPos + normDir, checkpoint);
                    float distPlayer = Vector2.Distance(playerPos, checkpoint);
                    float angle = Mathf.Abs(Vector2.Angle(normDir, checkpoint - playerPos));

                    if (npcToInteract == null)
                    {
                        if (distPlayerDir < distPlayer && angle < 45.0f)
                        {
                            npcToInteract = m_interactableNPCs[i];
                        }
                    }
                    else
                    {
                        float distNpcToInteractPlayer = Vector2.Distance(m_trans.position, npcToInteract.transform.position);

                        if (distPlayerDir < distPlayer && distPlayerDir < distNpcToInteractPlayer && angle < 45.0f)
                        {
                            npcToInteract = m_interactableNPCs[i];
                        }
                    }
                }

                // The HUD event is raised only on a change, using m_possibleToTalk as the latch.
                if (npcToInteract != null && !m_possibleToTalk)
                {
                    m_possibleToTalk = true;
                    Hud.HudButtons.EvAddSelectObj(true);
                }
                else if (npcToInteract == null && m_possibleToTalk)
                {
                    m_possibleToTalk = false;
                    Hud.HudButtons.EvAddSelectObj(false);
                }
            }

            // Objects are checked after NPCs; both raise the same HUD event.
            if (m_interactableObjects.Count > 0)
            {
                // normDir is being set to 0.5f because the default vector output in the direction normalized has modulus of 1 and if
                // I want position relative to the character the norm of the vector should be 2
                Vector2 normDirObj = IsoVector2.GetVectorFromDirection(m_playerAnimController.Direction) * 0.5f;
                Vector2 playerPosObj = m_trans.position + (Vector3)m_polygonCol2D.offset;
                InteractableObject objToInteract = null;

                for (int i = 0; i < m_interactableObjects.Count; i++)
                {
                    Vector2 checkpointObj = (Vector2)m_interactableObjects[i].transform.position + m_interactableObjects[i].Center;
                    float distPlayerDir = Vector2.Distance(playerPosObj + normDirObj, checkpointObj);
                    float distPlayer = Vector2.Distance(playerPosObj, checkpointObj);
                    float angle = Mathf.Abs(Vector2.Angle(normDirObj, checkpointObj - playerPosObj));

                    if (objToInteract == null)
                    {
                        if (distPlayerDir < distPlayer && angle < 45.0f)
                        {
                            objToInteract = m_interactableObjects[i];
                        }
                    }
                    else
                    {
                        float distObjToInteractPlayer = Vector2.Distance(m_trans.position, objToInteract.transform.position);

                        if (distPlayerDir < distPlayer && distPlayerDir < distObjToInteractPlayer && angle < 45.0f)
                        {
                            objToInteract = m_interactableObjects[i];
                        }
                    }
                }

                // While m_possibleToInteract stays true, a different candidate does not move the
                // highlight; it moves only after the flag has dropped and a new target is found.
                if (objToInteract != null && !m_possibleToInteract)
                {
                    m_possibleToInteract = true;

                    // Lights the new target, and first turns off any object that was still lit.
                    if (m_currentObjBeingLookedAt == null)
                    {
                        m_currentObjBeingLookedAt = objToInteract;
                        m_currentObjBeingLookedAt.SetEffect(true);
                    }
                    else if(m_currentObjBeingLookedAt!= objToInteract)
                    {
                        m_currentObjBeingLookedAt.SetEffect(false);
                        m_currentObjBeingLookedAt = objToInteract;
                        m_currentObjBeingLookedAt.SetEffect(true);
                    }
                    
                    Hud.HudButtons.EvAddSelectObj(true);
                }
                else if(objToInteract == null && m_possibleToInteract && m_currentObjBeingLookedAt != null)
                {
                    m_possibleToInteract = false;
                    m_currentObjBeingLookedAt.SetEffect(false);
                    m_currentObjBeingLookedAt = null;
                    Hud.HudButtons.EvAddSelectObj(false);
                }
            }

            // With both lists empty, the flags and the reference are cleared and the prompt
            // hidden, without calling SetEffect(false) on the remembered object.
            if (m_interactableNPCs.Count == 0 && m_interactableObjects.Count == 0)
            {
                if (m_possibleToInteract || m_possibleToTalk)
                {
                    m_possibleToTalk = false;
                    m_possibleToInteract = false;
                    m_currentObjBeingLookedAt = null;
                    Hud.HudButtons.EvAddSelectObj(false);
                }
            }
        }
        #endregion
    }
}
