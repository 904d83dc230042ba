/*
 * Drives an NPC's roaming with the Seeker's A* paths, plus helpers that move it into, out of and
 * between interiors and out of the scene. Roam is meant to run repeatedly, since its timers add
 * Time.deltaTime. It either counts down a random wait in ActionWait or steers along the current
 * path in ActionMove. When SetNextPointToMove reaches the last point of a path, ChangeRoamingState
 * uses m_roamState to pick the next m_newDestination and asks the Seeker for a path. That path
 * arrives later in OnPathComplete, which tags its nodes and resets segment tracking. The node
 * lists and the AreaRoamManager must be set before SetRoamState, because the states index those
 * lists directly.
 */
using System.Collections.Generic;
using UnityEngine;
using Unwilling.Environment;
using System.Linq;
using System;
using Pathfinding;
using Unwilling.Isometric;
using Unwilling.Interior;
using Unwilling.Utils;
using DG.Tweening;
using Unwilling.UI;

namespace Unwilling.Character {
    public class NpcRoaming : MonoBehaviour {
        /// <summary>
        /// Parameterless callback run when a scripted destination is reached, or when a door
        /// crossing ends in a conversation or another NPC contact.
        /// </summary>
        public delegate void NpcCharacterReachedTarget ();
        /// <summary>
        /// Stored by SetPointAsDestination and never cleared after it fires, so a later arrival
        /// check can invoke it again.
        /// </summary>
        private NpcCharacterReachedTarget npcCharacterArrivedCallback = null;

        // Roam State of Behaviour Tree
        public enum MoveRoamState {
            /// <summary>
            /// WAITING makes Roam run ActionWait and MOVING makes it run ActionMove; SwitchToWait
            /// and SwitchToMove are the usual ways it changes.
            /// </summary>
            MOVING,
            WAITING
        }

        /// <summary>
        /// Read by ChangeRoamingState each time a path ends, to decide the next target; several
        /// cases overwrite it with the follow-up state.
        /// </summary>
        public enum RoamState {
            ENTER_TO_ROAM,              // When the NPC enters to the Area, the first move is always to the middle area.
            ENTERING_TO_POINT,          // When the NPC is entering to a certain position (Point in the middle that it would use to roam)
            ROAMING,                    // When the NPC is roaming inside the limits of the current area
            ROAMING_INFINITE,           // When the NPC is roaming inside the limits of the current area and will always be in the same area/house
            STANDING,                   // When the NPC is standing it will not execute the Move Action
            EXIT_SCENE,                 // When the NPC is exiting the Scene
            EXITING_TO_POINT,           // When the NPC needs to exit to a certain point
            ENTERING_TO_INTERIOR,       // When the NPC is entering in an active interior
            ROAMING_INTERIOR,           // When the NPC is roaming inside an active interior
            TELEPORT,                   // When the NPC needs to be teleported to a certain point
            ENTERANDDROPITEM,           // When the NPC enters to an area and drops an item (animation) 
            ENTERANDPICKITEM            // When the NPC enters to an area and pick an item (animation)
        }

        #region Member Variables
        
        /// <summary>
        /// Compared against UnityEngine.Random.Range(0, 100), which returns an int from 0 to 99. A
        /// value of 10 therefore gives the values 0 to 9, a 10% chance per ROAMING stop.
        /// </summary>
        [Tooltip("Probability of the NPC trying to exit the scene")]
        [SerializeField, Range(0, 100)]
        private float m_initialProbabilityToSearchForExit = 10f;

        /// <summary>
        /// Added to m_currExitProbability on each ROAMING stop that does not exit. With 10 and 10
        /// the chance runs 10%, 20%, 30% and so on, and it is certain once it reaches 100.
        /// </summary>
        [Tooltip("How much does the probability to exit increases each time the NPC stops")]
        [SerializeField, Range(0, 100)]
        private float m_probabilityIncreseInEachStop = 10f;

        // Inside Area Variables
        [Tooltip("Maximum time to idle on a node")]
        [Range(0, 30)] [SerializeField] private float m_maxWaitTimeInNode;

        /// <summary>
        /// Together with the maximum, bounds the float Random.Range that SwitchToWait uses to pick
        /// each idle time.
        /// </summary>
        [Tooltip("Minimum time to idle on a node")]
        [Range(0, 30)] [SerializeField] private float m_minWaitTimeInNode;

        /// <summary>
        /// Idle duration for the current stop, in seconds, chosen in SwitchToWait.
        /// </summary>
        private float m_currTimeToWait;
        /// <summary>
        /// Seconds idled so far; ActionWait resets it to 0 when it switches to moving.
        /// </summary>
        private float m_currTimeWaited;

        // Exterior Roam 
        private float m_currExitProbability;

        // Exterior NPCs 
        private float m_secondsWaitingUntilChangeRoute = 0f;

        // Shadows debugging
        private float m_timerToSlipThroughShadows = 0f;

        /// <summary>
        /// Passed by ref to CheckCanMove, which may write the tag of the shadow collided with.
        /// </summary>
        private string m_tagShadowCollidesWith;

        // Middle NPCs
        private bool m_isExitingThroughHouse;

        /// <summary>
        /// The four node lists are replaced by reference through their setters. Any list passed to
        /// GetClosestAreaNodeFromList must be non-empty, because it reads index 0 unconditionally.
        /// </summary>
        private List<AreaNode> m_exitNodes = new List<AreaNode>();
        private List<AreaNode> m_houseNodes = new List<AreaNode>();
        private List<AreaNode> m_interiorNodes = new List<AreaNode>();
        private List<AreaNode> m_centerNodes = new List<AreaNode>();
        /// <summary>
        /// Exit node chosen by FindTargetTowardsClosestExit or EXIT_SCENE; ExitNodeReached marks it
        /// unoccupied.
        /// </summary>
        private AreaNode m_nodeToExit;

        /// <summary>
        /// Decides the house-exit chance and receives the NPC back in ExitNodeReached and
        /// ExitFromTheScene.
        /// </summary>
        private AreaRoamManager m_areaRoamManager;

        /// <summary>
        /// "EXTERIOR" marks the outside world. Visibility and collisions depend on whether this
        /// string equals PlayerController.InteriorName.
        /// </summary>
        [SerializeField] private string m_currentInterior = "EXTERIOR";
        /// <summary>
        /// Index into m_interiorNodes for ROAMING_INTERIOR targets; it must be a valid index once
        /// that state is used.
        /// </summary>
        private int m_nodeToRoamInteriorAround;

        [SerializeField] private RoamState m_roamState = RoamState.ROAMING;
        [SerializeField] private LayerMask m_nodeLayerMask;
        [SerializeField] private LayerMask m_nodeInteriorLayerMask;
        /// <summary>
        /// Only the values "INTERIOR" and "HOUSE" enable the conversation or callback handling when
        /// the NPC is blocked near a door.
        /// </summary>
        [SerializeField] private string m_destinationToArrive = string.Empty;

        /// <summary>
        /// Set false when a path is requested, and true again in OnPathComplete or OnDisable.
        /// </summary>
        protected bool m_canSearchAgain = true;
        /// <summary>
        /// Becomes true when SetNextPointToMove reaches the last path point, and false again when
        /// OnPathComplete installs a new path.
        /// </summary>
        public bool TargetReached { get; private set; }
        /// <summary>
        /// Index of the vectorPath point where the segment being walked begins.
        /// </summary>
        public int SegmentIndex { get; private set; }
        
        /// <summary>
        /// Target of the next path request; it is also drawn as a gizmo while roaming.
        /// </summary>
        private Vector2 m_newDestination = Vector2.zero;
        /// <summary>
        /// Direction of the chosen house node; EXITING_TO_POINT passes it to EnterHouseOrInterior.
        /// </summary>
        private IsoVector2.IsoDir m_desitantionDirection = IsoVector2.IsoDir.Zero;
        private MoveRoamState m_moveRoamState = MoveRoamState.WAITING;
        /// <summary>
        /// Offset from the transform to the collider. GetBasePosition adds it so that distances and
        /// path starts use the NPC's feet, not its pivot.
        /// </summary>
        private Vector2 m_colliderOffset;
        
        // From behaviour
        private CharacterMovement m_npcMovement;
        private Transform m_trans;
        /// <summary>
        /// Set by DoorToInterior trigger enter and exit, and checked before any door conversation
        /// or callback runs.
        /// </summary>
        private bool m_isNearDoor;   // This will avoid to continuously call the method to enter to a house
        /// <summary>
        /// Set by the first Roam call; it only gates the destination gizmo.
        /// </summary>
        private bool m_isRoaming;

        // Used to set the destination that the NPCs will walk to and automatically reach it, avoiding obstacles on Astar 
        private Seeker m_seeker;
        /// <summary>
        /// Claimed by this component in OnPathComplete, and released when replaced or when the
        /// component is disabled, so the path pool can reuse it.
        /// </summary>
        protected ABPath m_path;
        /// <summary>
        /// Written onto the graph nodes of each accepted path, and set through SetPathTag.
        /// </summary>
        private uint tagIndex;
        /// <summary>
        /// Length of the segment starting at SegmentIndex. SetNextPointToMove compares
        /// distance-from-segment-start against it.
        /// </summary>
        private float m_currentSegmentLength = 0.0f;

        // NPC arguments to interact
        private int m_indexAmountOfNPCsTouching = 0;

        /// <summary>
        /// True while a crossing conversation runs, so no second one starts until its end callback
        /// clears it.
        /// </summary>
        private bool m_isNPCTalking = false;

        private bool m_isTouchingPlayer = false;
        private bool m_isTouchingNPC = false;

        /// <summary>
        /// Object reparented by DropGameobject and PickGameobject.
        /// </summary>
        [SerializeField] private Transform m_transObjectToDrop;

        #endregion

        /// <summary>
        /// Expects IsometricCollider and CharacterMovement on the same object, since it calls into
        /// both without checks.
        /// </summary>
        private void Awake() {
            m_colliderOffset = GetComponent<IsometricCollider>().GetColliderOffset();
            m_npcMovement = GetComponent<CharacterMovement>();

            // For finding paths
            m_seeker = GetComponent<Seeker>();
            m_trans = transform;
            if (m_seeker != null)
            {
                // Makes every path request start from the base position instead of the transform
                // pivot, matching the start used in ForceSearchPath.
                m_seeker.startEndModifier.adjustStartPoint = () =>
                {
                    return GetBasePosition();
                };
            }
            
            m_currExitProbability = m_initialProbabilityToSearchForExit;
        }

        /// <summary>
        /// Draws the current m_newDestination as a small blue cube in play mode, once Roam has run.
        /// </summary>
        private void OnDrawGizmos()
        {
            // Path target gizmo for debugging purposes
            if (Application.isPlaying) 
            {
                if (m_isRoaming)
                {
                    Gizmos.color = Color.blue;
                    Gizmos.DrawWireCube(m_newDestination, Vector3.one / 4);
                }
            }
        }

        /// <summary>
        /// Updates the contact flags that ActionMove uses to choose between a player conversation,
        /// an NPC callback and a plain path retry.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D col) {
            switch (col.tag) {
                case "Player":
                    m_isTouchingPlayer = true;
                    break;
                case "InteractableNPC":
                    m_indexAmountOfNPCsTouching++;
                    m_isTouchingNPC = true;
                    break;
                case "DoorToInterior":
                    m_isNearDoor = true;
                    break;
            }
        }

        /// <summary>
        /// Re-asserts player contact every frame of overlap, so a missed enter event still sets the
        /// flag.
        /// </summary>
        private void OnTriggerStay2D(Collider2D col)
        {
            switch (col.tag)
            {
                case "Player":
                    m_isTouchingPlayer = true;
                    break;
            }
        }

        /// <summary>
        /// The NPC counter is clamped at 0, and the flag drops only when no NPC contacts remain.
        /// </summary>
        private void OnTriggerExit2D(Collider2D col) {
            switch (col.tag) {
                case "Player":
                    m_isTouchingPlayer = false;
                    break;
                case "InteractableNPC":
                    m_indexAmountOfNPCsTouching--;
                    if (m_indexAmountOfNPCsTouching <= 0) {
                        m_indexAmountOfNPCsTouching = 0;
                        m_isTouchingNPC = false;
                    }
                    break;
                case "DoorToInterior":
                    m_isNearDoor = false;
                    break;
            }
        }

        /// <summary>
        /// True when this NPC's interior name equals the player's.
        /// </summary>
        public bool ReturnsIsNpcWithCharacter()
        {
            if (m_currentInterior == Singleton<PlayerController>.Instance.InteriorName) {
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Relies on Awake having found the Seeker. Path results and player interior changes reach
        /// this component only while it is enabled.
        /// </summary>
        private void OnEnable()
        {
            m_seeker.pathCallback += OnPathComplete;

            InteriorChangeCollider.EvCharacterHasMoved += IsNpcWithCharacter;
        }

        /// <summary>
        /// Cancels any pending request and releases the claimed path, so a disabled NPC holds no
        /// pooled path and receives no further callbacks.
        /// </summary>
        private void OnDisable()
        {
            if (m_seeker != null)
            {
                m_seeker.CancelCurrentPathRequest();
            }

            m_canSearchAgain = true;

            if (m_path != null)
            {
                m_path.Release(this);
            }

            m_path = null;
            m_seeker.pathCallback -= OnPathComplete;

            InteriorChangeCollider.EvCharacterHasMoved -= IsNpcWithCharacter;
        }

        /// <summary>
        /// Handler for EvCharacterHasMoved. In the player's interior it enables all child colliders
        /// and sets sprite alpha to 1. Elsewhere it disables them and sets alpha to 0, keeping RGB.
        /// </summary>
        private void IsNpcWithCharacter () {
            if (m_currentInterior == Singleton<PlayerController>.Instance.InteriorName) {
                foreach (var col in GetComponentsInChildren<Collider2D>()) {
                    col.enabled = true;
                }
                foreach (var spriteRend in GetComponentsInChildren<SpriteRenderer>()) {
                    spriteRend.color = new Color(spriteRend.color.r, spriteRend.color.g, spriteRend.color.b, 1);
                }
            }
            else {
                foreach (var col in GetComponentsInChildren<Collider2D>()) {
                    col.enabled = false;
                }
                foreach (var spriteRend in GetComponentsInChildren<SpriteRenderer>()) {
                    spriteRend.color = new Color(spriteRend.color.r, spriteRend.color.g, spriteRend.color.b, 0);
                }
            }
        }

        /// <summary>
        /// One tick of roaming: it idles or steers depending on m_moveRoamState.
        /// </summary>
        public void Roam()
        {
            if (!m_isRoaming)
            {
                m_isRoaming = true;
            }

            switch (m_moveRoamState)
            {
                case MoveRoamState.WAITING:

                    ActionWait();

                    break;
                case MoveRoamState.MOVING:

                    ActionMove();

                    break;
            }
        }

        public Vector2 GetColliderOffset()
        {
            return m_colliderOffset;
        }

        public void SetAreaRoamManager(AreaRoamManager areaRoamManager)
        {
            m_areaRoamManager = areaRoamManager;
        }

        public void SetCenterNodes(List<AreaNode> centerNodes)
        {
            m_centerNodes = centerNodes;
        }

        public void SetExitNodes(List<AreaNode> exitNodes)
        {
            m_exitNodes = exitNodes;
        }

        public void SetHouseNodes(List<AreaNode> houseNodes)
        {
            m_houseNodes = houseNodes;
        }

        public void SetInteriorNodes(List<AreaNode> interiorNodes)
        {
            m_interiorNodes = interiorNodes;
        }

        public void SetInteriorToRoam(int nodeToRoam)
        {
            m_nodeToRoamInteriorAround = nodeToRoam;
        }

        /// <summary>
        /// Applies the new state at once. For ROAMING_INTERIOR, skipWait true starts the next
        /// target without an idle stop.
        /// </summary>
        public void SetRoamState(RoamState state, bool skipWait = false)
        {
            m_roamState = state;
            ChangeRoamingState(skipWait);
        }

        public void SetCharacterPosition(Vector3 newPosition)
        {
            m_trans.position = newPosition;
        }

        /// <summary>
        /// Places the transform so that GetBasePosition equals the given point. With offset (0,
        /// -0.3) and target (2, 1), the transform goes to (2, 1.3).
        /// </summary>
        public void SetCharacterPositionForTimeline(Vector3 newPosition)
        {
            transform.position = newPosition - new Vector3(GetColliderOffset().x, GetColliderOffset().y, 0);
        }

        public void SetInterior(string interior)
        {
            m_currentInterior = interior;
        }

        public string GetInterior()
        {
            return m_currentInterior;
        }

        public void SetMovementSpeed(float speed)
        {
            m_npcMovement.GlobalSpeed = speed;
        }

        /// <summary>
        /// Seeker mask holding the NPC's own tag bit plus tag 0. Tag 3 gives 1&lt;&lt;3 | 1 = 9,
        /// and the shift binds before the OR. Nodes on this NPC's path carry tagIndex until reset
        /// to 0.
        /// </summary>
        public void SetPathTag(uint tagNumber)
        {
            int tagnoPower2 = (int)tagNumber;
            tagIndex = tagNumber;
            m_seeker.traversableTags = 1 << tagnoPower2 | 1;
        }

        public RoamState GetRoamState()
        {
            return m_roamState;
        }

        public MoveRoamState GetMoveRoamState()
        {
            return m_moveRoamState;
        }

        /// <summary>
        /// The z of the destination is dropped. SetRoamState then either fires the callback at once
        /// when already within range, or requests a path, for the point-based states.
        /// </summary>
        public void SetPointAsDestination(Vector3 destination, RoamState newState, string destinationToArrive, NpcCharacterReachedTarget callback = null)
        {
            npcCharacterArrivedCallback = callback;

            m_destinationToArrive = destinationToArrive;

            m_newDestination = new Vector2(destination.x, destination.y);
            SetRoamState(newState);
        }

        /// <summary>
        /// Disables colliders and fades each sprite out over 1 second, then moves it to the
        /// MG_Interior sorting layer. With the default "EXTERIOR", ExitNodeReached runs inside each
        /// renderer's fade completion.
        /// </summary>
        public void EnterHouseOrInterior (IsoVector2.IsoDir enterDirection, string interior = "EXTERIOR", NpcCharacterReachedTarget callback = null) {
            foreach (var col in GetComponentsInChildren<Collider2D>()) {
                col.enabled = false;
            }
            foreach (var spriteRend in GetComponentsInChildren<SpriteRenderer>()) {
                spriteRend.DOFade(0, 1).OnComplete(() => {
                    spriteRend.sortingLayerName = "MG_Interior";
                    if (interior == "EXTERIOR") {
                        ExitNodeReached();
                    }
                });
            }
            SetInterior(interior);
            // The step into the doorway uses speed 0.6, and the completion callback restores 2.
            m_npcMovement.GlobalSpeed = 0.6f;
            GetComponent<NpcController>().MoveNpcDistInDir(1, enterDirection, () => {
                m_npcMovement.GlobalSpeed = 2f;
                GetComponent<NpcController>().StopMovement();

                // Lets every subscribed NPC, this one included, recheck visibility against the
                // player's interior once the step ends.
                InteriorChangeCollider.EvCharacterHasMoved.Invoke();

                if (callback != null) {
                    callback();
                }
            });
        }

        /// <summary>
        /// Re-enables colliders and sets the interior to "EXTERIOR" before the loop. The comparison
        /// inside therefore asks whether the player is also outside: if so, the sprites fade in; if
        /// not, they fade to 0.
        /// </summary>
        public void ExitHouseOrInteriorToExterior (IsoVector2.IsoDir exitDirection, NpcCharacterReachedTarget callback = null) {
            foreach (var col in GetComponentsInChildren<Collider2D>()) {
                col.enabled = true;
            }
            SetInterior("EXTERIOR");

            foreach (var spriteRend in GetComponentsInChildren<SpriteRenderer>()) {
                spriteRend.sortingLayerName = "Mid-Ground";

                if (Singleton<PlayerController>.Instance.InteriorName == m_currentInterior) {
                    spriteRend.DOFade(1, 1).OnComplete(() => { // NPC is EXTERIOR and player is EXTERIOR or into normal SG (not indoor interiors with normal shadows)
                        InteriorChangeCollider.EvCharacterHasMoved.Invoke();
                    });
                } else {
                    spriteRend.DOFade(0, 1).SetEase(Ease.InOutSine);
                }

            }
            m_npcMovement.GlobalSpeed = 0.6f;
            GetComponent<NpcController>().MoveNpcDistInDir(1, exitDirection, () => {
                m_npcMovement.GlobalSpeed = 2f;

                InteriorChangeCollider.EvCharacterHasMoved.Invoke();
                // Hands control back to NpcController's roaming state after the step out.
                GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);

                if (callback != null) {
                    callback();
                }
            });
        }


        /// <summary>
        /// Colliders stay off here. Sprites fade out only when the player is not in the destination
        /// interior; the event raised after the step enables colliders and full alpha again if the
        /// player is there.
        /// </summary>
        public void ExitHouseOrInteriorToInterior (IsoVector2.IsoDir exitDirection, string interior = "EXTERIOR", NpcCharacterReachedTarget callback = null) {
            foreach (var col in GetComponentsInChildren<Collider2D>()) {
                col.enabled = false;
            }
            SetInterior(interior);

            foreach (var spriteRend in GetComponentsInChildren<SpriteRenderer>()) {
                if (interior == "EXTERIOR") {
                    spriteRend.sortingLayerName = "Mid-Ground";
                }

                if (Singleton<PlayerController>.Instance.InteriorName != interior) {    // Player is not in the same area that the NPC wants to exit (this prevents animation problems)
                    spriteRend.DOFade(0, 1).SetEase(Ease.InOutSine);
                }
                

            }
            m_npcMovement.GlobalSpeed = 0.6f;
            GetComponent<NpcController>().MoveNpcDistInDir(1, exitDirection, () => {
                m_npcMovement.GlobalSpeed = 2f;

                InteriorChangeCollider.EvCharacterHasMoved.Invoke();
                GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);

                if (callback != null) {
                    callback();
                }
            });
        }

        /// <summary>
        /// The 0.7-second interval matches the fade, so the manager receives the NPC only after it
        /// is invisible and non-colliding.
        /// </summary>
        public void ExitFromTheScene () {
            // Fade out, then hand the NPC back to the area manager
            foreach (var spriteRend in GetComponentsInChildren<SpriteRenderer>())
            {
                spriteRend.DOFade(0, .7f).SetEase(Ease.InOutSine);
            }
            foreach (var col in GetComponentsInChildren<Collider2D>()) {
                col.enabled = false;
            }
            DOTween.Sequence().AppendInterval(.7f).AppendCallback(() => {
                m_areaRoamManager.ReinstanceShadow(this);
            });
        }

        /// <summary>
        /// Unlike EnterHouseOrInterior, this fades sprites in, leaves colliders as they are, and
        /// raises no EvCharacterHasMoved.
        /// </summary>
        public void EnterInteriorCinematic (IsoVector2.IsoDir enterDirection, string interior = "EXTERIOR", NpcCharacterReachedTarget callback = null) {
            foreach (var spriteRend in GetComponentsInChildren<SpriteRenderer>()) {
                spriteRend.DOFade(1, 1).OnComplete(() => {
                    spriteRend.sortingLayerName = "MG_Interior";
                });
            }
            SetInterior(interior);
            m_npcMovement.GlobalSpeed = 0.6f;
            GetComponent<NpcController>().MoveNpcDistInDir(1, enterDirection, () => {
                m_npcMovement.GlobalSpeed = 2f;
                GetComponent<NpcController>().StopMovement();

                if (callback != null) {
                    callback();
                }
            });
        }

        /// <summary>
        /// Reparents the object to the NPC's parent, so it stays where it is as the NPC walks away.
        /// </summary>
        public void DropGameobject () {
            if (m_transObjectToDrop != null) {
                m_transObjectToDrop.SetParent(m_trans.parent);
            }
        }

        /// <summary>
        /// Reparents the object under the NPC so that it moves with it; m_transObjectToDrop must be
        /// assigned.
        /// </summary>
        public void PickGameobject () {
            m_transObjectToDrop.SetParent(m_trans);
        }

        /// <summary>
        /// Inputs are zeroed each tick so the NPC stands still. A 3-second wait at 60 frames per
        /// second ends on about the 181st tick.
        /// </summary>
        private void ActionWait()
        {
            m_npcMovement.SetTraditionalInputs(0, 0);
            m_currTimeWaited += Time.deltaTime;

            if (m_currTimeWaited > m_currTimeToWait)
            {
                m_currTimeWaited = 0;
                SwitchToMove();
            }
        }

        /// <summary>
        /// Follows the current path. While blocked it either re-plans or, near doors, runs the
        /// crossing logic. With no path, or once the target is reached, it requests a new one.
        /// </summary>
        private void ActionMove()
        {
            if (m_path != null && !TargetReached)
            {
                Vector2 moveInput = SetNextPointToMove();
                // Global Speed stays with its default value set in CharacterMovement
                m_npcMovement.SetTraditionalInputs(moveInput.x, moveInput.y);
                
                // Delays restoring the npc's layer so the player does not slip through shadows
                if (m_npcMovement.CanSlideThroughShadows)
                {
                    m_timerToSlipThroughShadows += Time.deltaTime;
                    if (m_timerToSlipThroughShadows > 2f)
                    {
                        m_npcMovement.CanSlideThroughShadows = false;
                        m_timerToSlipThroughShadows = 0;
                        // Restores the normal collision layer after 2 seconds of shadow sliding.
                        gameObject.layer = LayerMask.NameToLayer("RaycastCollision");
                    }
                }

                // Collision Detection
                if (!TargetReached && !m_npcMovement.CheckCanMove(moveInput, true, ref m_tagShadowCollidesWith) && m_roamState != RoamState.ENTERING_TO_POINT && m_roamState != RoamState.EXITING_TO_POINT && m_roamState != RoamState.EXIT_SCENE && m_roamState != RoamState.ENTER_TO_ROAM)
                {
                    m_secondsWaitingUntilChangeRoute += Time.deltaTime;

                    // After 1 second blocked, non-shadow NPCs in ROAMING_INFINITE, or in
                    // ROAMING_INTERIOR with an enabled collider, pick a fresh target. Other states
                    // re-search toward the same destination.
                    if (m_secondsWaitingUntilChangeRoute >= 1 && (!GetComponent<NpcController>().IsAlwaysInShadowForm()))
                    {
                        if (m_roamState == RoamState.ROAMING_INFINITE)
                        {
                            FindTargetInsideNode(m_centerNodes[0]);
                        } else if (m_roamState == RoamState.ROAMING_INTERIOR && GetComponent<Collider2D>().enabled) {
                            FindTargetInsideNode(m_interiorNodes[m_nodeToRoamInteriorAround], true);
                        }

                        SearchPath();

                        m_secondsWaitingUntilChangeRoute = 0;
                    }
                }
                else if (!TargetReached && !m_npcMovement.CheckCanMove(moveInput, true, ref m_tagShadowCollidesWith) && GetComponent<Collider2D>().enabled && (m_roamState == RoamState.ENTERING_TO_POINT || m_roamState == RoamState.EXITING_TO_POINT || m_roamState == RoamState.EXIT_SCENE || m_roamState == RoamState.ENTER_TO_ROAM))
                // NPC Colliders disabled when NPC is not in the same level than the player
                {
                    m_secondsWaitingUntilChangeRoute += Time.deltaTime;

                    // Only after at least 1 second blocked at a door, when not already talking and
                    // not in permanent shadow form.
                    if (m_isNearDoor && m_secondsWaitingUntilChangeRoute >= 1 && !m_isNPCTalking && !GetComponent<NpcController>().IsAlwaysInShadowForm()) {
                        if (m_destinationToArrive == "INTERIOR" || m_destinationToArrive == "HOUSE") {
                            // Play and begin conversation pattern

                            if (m_isTouchingPlayer) {   // Interaction with the player
                                m_isNPCTalking = true;
                                Singleton<PlayerController>.Instance.LookAtNPC(GetComponent<NpcController>());
                                Singleton<PlayerController>.Instance.GetPlayerPosition();
                                Singleton<PlayerController>.Instance.StopPlayer();
                                List<NpcController> npcList = new List<NpcController> { GetComponent<NpcController>() };
                                // The conversation key is the NPC's name with "_CROSSING". When it
                                // ends, the arrival callback runs and the blocked timer goes to
                                // -1.
                                Singleton<UIManager>.Instance.StartConversation(Singleton<PlayerController>.Instance, npcList, GetComponent<NpcController>().GetNpcName() + "_CROSSING", false, false, () => {
                                    if (npcCharacterArrivedCallback != null) {
                                        npcCharacterArrivedCallback();
                                    }
                                    m_isNPCTalking = false;
                                    m_secondsWaitingUntilChangeRoute = -1;
                                    Singleton<UIManager>.Instance.ConversationHasEnded();
                                });
                            }
                            else if (m_isTouchingNPC) { // Interaction with another NPC
                                // The timer is set to -1 only when a callback exists; with no
                                // callback the NPC just stays blocked.
                                if (npcCharacterArrivedCallback != null) {
                                    npcCharacterArrivedCallback();
                                    m_secondsWaitingUntilChangeRoute = -1;
                                }
                            } else {
                                // Nothing to interact with, so it re-plans toward the same
                                // destination and restarts the 1-second count.
                                SearchPath();

                                m_secondsWaitingUntilChangeRoute = 0;
                            }
                        }
                    }

                    // A permanent-shadow NPC blocked for 4 seconds switches to PlayerCollision.
                    // The timer goes to -1, and the else-if restores RaycastCollision on a later
                    // blocked tick while still on that layer.
                    if (m_secondsWaitingUntilChangeRoute >= 4 && GetComponent<NpcController>().IsAlwaysInShadowForm()) { //NPC IntoShadows
                        gameObject.layer = LayerMask.NameToLayer("PlayerCollision");
                        m_secondsWaitingUntilChangeRoute = -1;
                    } else if (gameObject.layer == LayerMask.NameToLayer("PlayerCollision") && GetComponent<NpcController>().IsAlwaysInShadowForm()) {
                        gameObject.layer = LayerMask.NameToLayer("RaycastCollision");
                        m_secondsWaitingUntilChangeRoute = 0;
                    }
                }
            }
            else if (m_path == null || TargetReached)
            {
                SearchPath();
            }
        }

        /// <summary>
        /// Applies the current roam state, choosing the next target and searching a path to it
        /// </summary>
        private void ChangeRoamingState(bool skipWait = false)
        {
            // Each case sets m_newDestination and calls SearchPath, or fires a completion action
            // when the base position is already close enough.
            switch (m_roamState)
            {
                // Measures against the nearest center node, but both targets use m_centerNodes[0].
                // Inside the radius, shadow-form NPCs get ROAMING (which can exit) and others get
                // ROAMING_INFINITE.
                case RoamState.ENTER_TO_ROAM:

                    SwitchToWait();
                    AreaNode centerNode = GetClosestAreaNodeFromList(m_centerNodes);
                    if (Vector2.Distance(GetBasePosition(), centerNode.transform.position) < centerNode.GetAreaRadius())
                    {
                        if (GetComponent<NpcController>().IsAlwaysInShadowForm())
                        {
                            m_roamState = RoamState.ROAMING;
                        }
                        else
                        {
                            m_roamState = RoamState.ROAMING_INFINITE;
                        }
                        FindTargetInsideNode(m_centerNodes[0]);
                        SearchPath();
                    }
                    else
                    {
                        FindTargetTowardsCenter();
                        SearchPath();
                    }

                    break;
                // Within 0.5 units the arrival callback fires and no new path is requested.
                case RoamState.ENTERING_TO_POINT:

                    if (Vector2.Distance(GetBasePosition(), m_newDestination) < 0.5f)
                    {
                        // Triggering the callback after the destination has been arrived
                        if (npcCharacterArrivedCallback != null) {
                            npcCharacterArrivedCallback();
                        }
                    }
                    else
                    {
                        SearchPath();
                    }

                    break;
                // No idle stop. Once inside the nearest interior node, roaming uses the node
                // chosen by SetInteriorToRoam, not necessarily the nearest.
                case RoamState.ENTERING_TO_INTERIOR:
                    
                    AreaNode interiorNode = GetClosestAreaNodeFromList(m_interiorNodes);
                    if (Vector2.Distance(GetBasePosition(), interiorNode.transform.position) < interiorNode.GetAreaRadius())
                    {
                        m_roamState = RoamState.ROAMING_INTERIOR;
                        FindTargetInsideNode(m_interiorNodes[m_nodeToRoamInteriorAround]);
                        SearchPath();
                    }
                    else
                    {
                        FindTargetTowardsClosestInteriorNode();
                        SearchPath();
                    }

                    break;
                // Already inside the nearest exit's radius means the NPC leaves immediately.
                // Otherwise it walks to a random point within 90% of that radius.
                case RoamState.EXIT_SCENE:

                    SwitchToWait();

                    m_nodeToExit = GetClosestAreaNodeFromList(m_exitNodes);
                    if (Vector2.Distance(GetBasePosition(), m_nodeToExit.transform.position) < m_nodeToExit.GetAreaRadius())
                    {
                        m_roamState = RoamState.ROAMING;
                        ExitNodeReached();
                    }
                    else
                    {
                        FindTargetTowardsClosestExit();
                        SearchPath();
                    }

                    break;
                // Uses a 1-unit threshold, looser than the 0.5 used for entering.
                case RoamState.EXITING_TO_POINT:

                    if (Vector2.Distance(GetBasePosition(), m_newDestination) < 1f)
                    {
                        if (m_isExitingThroughHouse)
                        {
                            EnterHouseOrInterior(m_desitantionDirection);
                        }
                        else
                        {
                            ExitNodeReached();
                        }
                    }
                    else
                    {
                        SearchPath();
                    }

                    break;
                // Two rolls, both 0 to 99. With exit chance 10 and ChanceShadowExitIntoHouse 30: a
                // first roll of 0 to 9 exits, then a second roll of 30 or more leaves by the scene
                // edge and 0 to 29 leaves through a house.
                case RoamState.ROAMING:

                    SwitchToWait();

                    if (UnityEngine.Random.Range(0, 100) < m_currExitProbability)
                    {
                        if (UnityEngine.Random.Range(0, 100) >= m_areaRoamManager.ChanceShadowExitIntoHouse)
                        {
                            m_roamState = RoamState.EXIT_SCENE;
                            m_isExitingThroughHouse = false;

                            FindTargetTowardsClosestExit();
                            SearchPath();
                        }
                        else
                        {
                            m_roamState = RoamState.EXITING_TO_POINT;
                            m_isExitingThroughHouse = true;

                            FindTargetTowardsAnyHouseExit();
                            SearchPath();
                        }
                    }
                    else
                    {
                        // A stop without exiting raises the next stop's exit chance.
                        m_currExitProbability += m_probabilityIncreseInEachStop;
                        FindTargetInsideNode(m_centerNodes[0]);
                        SearchPath();
                    }

                    break;
                case RoamState.ROAMING_INFINITE:

                    SwitchToWait();
                    FindTargetInsideNode(m_centerNodes[0]);
                    SearchPath();

                    break;
                // Interior roaming passes isInterior true, so the fallback raycast uses the
                // interior node mask.
                case RoamState.ROAMING_INTERIOR:

                    if (!skipWait) {
                        SwitchToWait();
                    }
                    FindTargetInsideNode(m_interiorNodes[m_nodeToRoamInteriorAround], true);
                    SearchPath();

                    break;
                // Same arrival rule as ENTERING_TO_POINT; the drop itself happens in whatever the
                // callback runs.
                case RoamState.ENTERANDDROPITEM:
                    
                    if (Vector2.Distance(GetBasePosition(), m_newDestination) < 0.5f)
                    {
                        // Triggering the callback after the destination has been arrived
                        if (npcCharacterArrivedCallback != null) {
                            npcCharacterArrivedCallback();
                        }
                    }
                    else
                    {
                        SearchPath();
                    }
                    break;
                case RoamState.ENTERANDPICKITEM:
                    
                    if (Vector2.Distance(GetBasePosition(), m_newDestination) < 0.5f)
                    {
                        // Triggering the callback after the destination has been arrived
                        if (npcCharacterArrivedCallback != null) {
                            npcCharacterArrivedCallback();
                        }
                    }
                    else
                    {
                        SearchPath();
                    }
                    break;
                // Does nothing, so no path is requested and ActionMove keeps retrying only if it
                // is already moving.
                case RoamState.STANDING:
                    break;
                // Reached only by a RoamState value without a case, such as TELEPORT.
                default:
                    Debug.LogError("Variable 'm_roamState' has not been assigned correctly");
                    break;
            }
        }

        /// <summary>
        /// Targets a random point within 90% of the first center node's radius.
        /// </summary>
        private void FindTargetTowardsCenter()
        {
            AreaNode centerNode = m_centerNodes[0];
            m_newDestination = FindNewDestinationNearPoint(centerNode.transform.position, centerNode.GetAreaRadius());
        }

        private void FindTargetTowardsClosestExit()
        {
            AreaNode exitNode = GetClosestAreaNodeFromList(m_exitNodes);
            m_nodeToExit = exitNode;
            m_newDestination = FindNewDestinationNearPoint(exitNode.transform.position, exitNode.GetAreaRadius());
        }

        /// <summary>
        /// Uses the house node's exact position with no random offset, and keeps its direction for
        /// the walk through the door.
        /// </summary>
        private void FindTargetTowardsAnyHouseExit()
        {
            AreaNode exitNode = GetAnyAreaNodeFromList(m_houseNodes);
            m_newDestination = exitNode.transform.position;
            m_desitantionDirection = exitNode.GetNodeDirection();
        }

        private void FindTargetTowardsClosestInteriorNode()
        {
            AreaNode exitNode = GetClosestAreaNodeFromList(m_interiorNodes);
            m_newDestination = FindNewDestinationNearPoint(exitNode.transform.position, exitNode.GetAreaRadius());
        }

        /// <summary>
        /// Find a point to target inside a node and set it as the new destination
        /// </summary>
        /// <param name="nodeToWalkInto">Area node to walk into</param>
        /// <param name="isInterior">Whether the node belongs to an interior</param>
        private void FindTargetInsideNode(AreaNode nodeToWalkInto, bool isInterior = false)
        {
            Bounds nodeBounds = nodeToWalkInto.GetPolygonBounds();
            Vector3 nodeCenter = nodeBounds.center;

            // Random position in 2D space
            float xPos = UnityEngine.Random.Range(nodeCenter.x - nodeBounds.extents.x, nodeCenter.x + nodeBounds.extents.x);
            float yPos = UnityEngine.Random.Range(nodeCenter.y - nodeBounds.extents.y, nodeCenter.y + nodeBounds.extents.y);

            // If is not on the forbidden zone, look for another position towards the center
            if (!nodeToWalkInto.IsPointOnCollider(xPos, yPos))
            {
                // Ray Casting to find a point inside the node instead of a target outside it
                if (isInterior)
                {
                    RaycastHit2D newVector = Physics2D.Raycast(new Vector2(xPos, yPos), (new Vector2(nodeCenter.x, nodeCenter.y) - new Vector2(xPos, yPos)), 5000, m_nodeInteriorLayerMask);
                    if (newVector.collider != null)
                    {
                        xPos = newVector.point.x; 
                        yPos = newVector.point.y;
                    }
                }
                else
                {
                    RaycastHit2D newVector = Physics2D.Raycast(new Vector2(xPos, yPos), (new Vector2(nodeCenter.x, nodeCenter.y) - new Vector2(xPos, yPos)), 5000, m_nodeLayerMask);
                    if (newVector.collider != null)
                    {
                        xPos = newVector.point.x; 
                        yPos = newVector.point.y;
                    }
                }
            }

            m_newDestination = new Vector2(xPos, yPos);
        }

        /// <summary>
        /// With radius 2 the result lies within 1.8 units of the point. The default radius of 0
        /// returns the point unchanged.
        /// </summary>
        private Vector2 FindNewDestinationNearPoint(Vector2 targetVector, float areaRadius = 0)
        {
            // 0.9f is for preventing the NPC go into the exact limit of the node. (Sometimes it produces collider issues)
            return targetVector + UnityEngine.Random.insideUnitCircle * areaRadius * 0.9f;
        }

        /// <summary>
        /// Stops movement and picks the next idle time. The float Range may return either bound.
        /// </summary>
        private void SwitchToWait()
        {
            m_moveRoamState = MoveRoamState.WAITING;
            m_npcMovement.StopMoving();
            m_currTimeToWait = UnityEngine.Random.Range(m_minWaitTimeInNode, m_maxWaitTimeInNode);
        }

        private void SwitchToMove()
        {
            m_moveRoamState = MoveRoamState.MOVING;
        }

        /// <summary>
        /// Gets the closest Area Node from the list given
        /// </summary>
        /// <param name="nodeList">List to look in for an Area Node</param>
        /// <returns>Area Node found</returns>
        private AreaNode GetClosestAreaNodeFromList(List<AreaNode> nodeList)
        {
            AreaNode closestNode = nodeList[0];
            float closestDistance = Vector2.Distance(GetBasePosition(), nodeList[0].transform.position);
            if (nodeList.Count > 1)
            {
                for (int i = 1; i < nodeList.Count; i++)
                {
                    float newClosestDistance = Vector2.Distance(GetBasePosition(), nodeList[i].transform.position);
                    if (newClosestDistance < closestDistance)
                    {
                        closestDistance = newClosestDistance;
                        closestNode = nodeList[i];
                    }
                }
            }

            return closestNode;
        }

        /// <summary>
        /// Starts at a random index and walks forward, wrapping to 0, until it finds an unoccupied
        /// node. With 4 nodes, start 2, node 2 occupied and node 3 free, it returns node 3. The
        /// list must contain at least one free node.
        /// </summary>
        private AreaNode GetAnyAreaNodeFromList(List<AreaNode> nodeList)
        {
            AreaNode possibleNode = null;
            int freeNodes = 0;
            int index = UnityEngine.Random.Range(0, nodeList.Count);

            while (freeNodes < 1) 
            {
                if (index >= nodeList.Count)
                {
                    index = 0;
                }
                possibleNode = nodeList[index];
                if (!possibleNode.IsNodeOccupied)
                {
                    freeNodes++;
                }

                index++;
            }

            return possibleNode;
        }

        /// <summary>
        /// Handles the NPC reaching an Exit Node of the scene
        /// </summary>
        private void ExitNodeReached()
        {
            m_moveRoamState = MoveRoamState.WAITING;
            m_currExitProbability = m_initialProbabilityToSearchForExit;

            if (m_nodeToExit != null)
            {
                m_nodeToExit.IsNodeOccupied = false;
            }

            if (name == "NPC_Stranger(Clone)") {
                m_areaRoamManager.RemoveShadowFromScene(this);
            } else {
                m_areaRoamManager.RemoveNpcCharacterFromScene(this);
            }
        }

        /// <summary>
        /// The collider-offset point used as the NPC's real position in every distance check and
        /// path start.
        /// </summary>
        private Vector2 GetBasePosition()
        {
            return m_trans.position + (Vector3)m_colliderOffset;
        }

        private void SearchPath()
        {
            ForceSearchPath();
        }

        /// <summary>
        /// The request is asynchronous. Its result comes through the pathCallback registered in
        /// OnEnable, and until then the old path and TargetReached stay as they were.
        /// </summary>
        private void ForceSearchPath()
        {
            Vector3 end = m_newDestination;
            Vector3 start = GetBasePosition();
            m_canSearchAgain = false;
            m_seeker.StartPath(start, end);
        }

        /// <summary>
        /// Clears this NPC's tag from the finished path's nodes before choosing the next target.
        /// </summary>
        private void OnTargetReached() {
            if (m_path != null)
            {
                for (int i = 0; i < m_path.path.Count; i++)
                {
                    m_path.path[i].Tag = 0;
                }
            }
            ChangeRoamingState();
        }

        /// <summary>
        /// A failed path is released and ignored, which keeps the previous path and TargetReached
        /// unchanged. The old path's tags are cleared before the new path is tagged, and the old
        /// path is released only afterwards.
        /// </summary>
        private void OnPathComplete(Path _p)
        {
            ABPath p = _p as ABPath;

            if (p == null) 
            {
                throw new System.Exception("This function only handles ABPaths, do not use special path types");
            }

            m_canSearchAgain = true;

            // Claim the new path
            p.Claim(this);

            // Path couldn't be calculated of some reason.
            // More info in p.errorLog (debug string)
            if (p.error) {
                p.Release(this);
                return;
            }

            // Reset nodes on previous path
            if (m_path != null)
            {
                for (int i = 0; i < m_path.path.Count; i++)
                {
                    m_path.path[i].Tag = 0;
                }
            }

            // Setting the paths node tags
            for (int i = 0; i < p.path.Count; i++)
            {
                p.path[i].Tag = tagIndex;
            }

            // Release the previous path AFTER the new one is seeted on
            if (m_path != null)
            {
                m_path.Release(this);
            }

            m_path = p;
            TargetReached = false;

            // A one-point path gets the base position inserted before it, giving the two points
            // that ConfigureNewPath and SetNextPointToMove index.
            if (m_path.vectorPath != null && m_path.vectorPath.Count == 1)
            {
                m_path.vectorPath.Insert(0, GetBasePosition());
            }

            ConfigureNewPath();
        }

        /// <summary>
        /// Restarts walking at the first segment; it requires at least two vectorPath points.
        /// </summary>
        private void ConfigureNewPath()
        {
            List<Vector3> vectorPath = m_path.vectorPath;

            m_currentSegmentLength = (vectorPath[1] - vectorPath[0]).magnitude;
            SegmentIndex = 0;
        }

        /// <summary>
        /// Advances at most one segment per call, when the distance from the segment start exceeds
        /// its length. For a segment from (0,0) to (3,0), length 3, a base at (3.1,0) advances. The
        /// result is the segment's fixed direction, or zero on arrival.
        /// </summary>
        private Vector2 SetNextPointToMove()
        {
            if (m_path.vectorPath.Count < 2)
            {
                Debug.LogError("Path must have a length of at least 2");
                throw new System.ArgumentException("Path must have a length of at least 2");
            }

            Vector2 delta = Vector2.zero;

            if (SegmentIndex < m_path.vectorPath.Count - 1 && (m_currentSegmentLength < Vector2.Distance(GetBasePosition(), m_path.vectorPath[SegmentIndex])))
            {
                SegmentIndex++;

                if (SegmentIndex < m_path.vectorPath.Count - 1)
                {
                    m_currentSegmentLength = (m_path.vectorPath[SegmentIndex + 1] - m_path.vectorPath[SegmentIndex]).magnitude;
                }
            }

            if (SegmentIndex >= m_path.vectorPath.Count - 1 && !TargetReached)
            {
                TargetReached = true;
                delta = Vector2.zero;
                // Called before returning zero, so the next target and path request are chosen on
                // the same tick the end is reached.
                OnTargetReached();

                return delta.normalized;
            }

            delta = m_path.vectorPath[SegmentIndex + 1] - m_path.vectorPath[SegmentIndex];

            return delta.normalized;
        }

        /// <summary>
        /// Editor context action. It takes the interior name from the ancestor above whichever of
        /// the parent or grandparent has InteriorShadowGroupsChecker, falling back to "EXTERIOR";
        /// it needs a parent and a grandparent to exist.
        /// </summary>
        [ContextMenu("Set Shadow Interiors")]
        private void CheckCurrentInterior()
        {
            if (transform.parent.GetComponent<InteriorShadowGroupsChecker>() != null)
            {
                SetInterior(transform.parent.parent.name);
            }
            else if (transform.parent.parent.GetComponent<InteriorShadowGroupsChecker>() != null)
            {
                SetInterior(transform.parent.parent.parent.name);
            }
            else
            {
                SetInterior("EXTERIOR");
            }
            
        }
    }
}
