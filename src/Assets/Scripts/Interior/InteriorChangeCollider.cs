/*
 * Drives a door trigger that moves the player between the exterior and an interior, or between two
 * interiors. When the player enters the 2D trigger, the code caches the PlayerController, sends
 * the select flag to the HUD and brightens the door light or highlight. Update then polls for the
 * A button and, while no UI is open and the player is free-roaming, runs the transition chosen by
 * m_transitionType. Each transition may first be blocked or preceded by a dialogue, based on Ink
 * story variables, the game day or the place's timetable read through IsInteriorOpen, before
 * InteriorManager is called. A successful entry arms m_canKickPlayer, so a later frame can eject
 * the player once the place closes, and paired doors hand each other camera bounds through
 * GetHelperValues.
 */
using System.Collections.Generic;

using UnityEngine;
using DG.Tweening;

using Unwilling.Character;
using Unwilling.Environment;
using Unwilling.Hud;
using Unwilling.Ink;
using Unwilling.Input;
using Unwilling.Inventory;
using Unwilling.Isometric;
using Unwilling.TheaterPlay;
using Unwilling.Save;
using Unwilling.UI;
using static Unwilling.UI.UIExtensions;
using Unwilling.Utils;
using Unwilling.Timer;
using Unwilling.Transitions;
using Unwilling.Missions;

namespace Unwilling.Interior
{
    /// <summary>
    /// One instance sits on each door. Which side the player is on is not stored: it is read from
    /// m_interiorObj1.activeSelf, so the same press enters or leaves depending on which interior
    /// object is currently shown.
    /// </summary>
    public class InteriorChangeCollider : MonoBehaviour
    {
        /// <summary>
        /// Selects both the transition a press runs and which sprites the trigger fades: door
        /// lights for INTERIOR_EXTERIOR, interior highlights for INTERIOR_INTERIOR.
        /// </summary>
        private enum TransitionType
        {
            INTERIOR_EXTERIOR,
            INTERIOR_INTERIOR
        }

        public static System.Action EvCharacterHasMoved;

        /// <summary>
        /// Receives every transition call and supplies PlaceToTransition and TimetableOfThePlace,
        /// which gate most branches below.
        /// </summary>
        [SerializeField]
        private InteriorManager m_interiorManager;

        /// <summary>
        /// Counterpart door whose bounds frame interior 1's camera area; read when moving from
        /// interior 2 back to interior 1 and by ActivateInterior(0). TransitionInteriorInterior
        /// reads it without a null check.
        /// </summary>
        [SerializeField]
        private InteriorChangeCollider m_interiorChangeColliderToSwap;

        /// <summary>
        /// Fixed per door in the inspector; nothing here changes it at runtime.
        /// </summary>
        [SerializeField]
        private TransitionType m_transitionType;

        /// <summary>
        /// Optional; its effect is switched on while the player stands in the trigger and off when
        /// they leave.
        /// </summary>
        [SerializeField]
        private InteractableObject m_doorRenderer;

        /// <summary>
        /// For INTERIOR_EXTERIOR, active means the player is inside and a press leaves, while
        /// inactive means a press tries to enter. For INTERIOR_INTERIOR, active means a press moves
        /// on to m_interiorObj2.
        /// </summary>
        [SerializeField]
        private GameObject m_interiorObj1;

        /// <summary>
        /// Read only by interior-to-interior moves, ActivateInterior and the interior name getters.
        /// </summary>
        [SerializeField]
        private GameObject m_interiorObj2;

        /// <summary>
        /// Passed to InteriorManager on every exterior entry, exit, kick and close.
        /// </summary>
        [SerializeField]
        private Collider2D m_exteriorObjCol;

        /// <summary>
        /// Exterior entries, exits, kicks and closes all pass this field. Interior-to-interior
        /// moves pass it together with m_exitInteriorMusic, in an order that depends on the
        /// direction.
        /// </summary>
        [SerializeField, FMODUnity.EventRef]
        private string m_enterInteriorMusic;

        [SerializeField, FMODUnity.EventRef]
        private string m_exitInteriorMusic;

        /// <summary>
        /// Highlights for INTERIOR_INTERIOR. Each fades to full alpha on trigger entry, to 0.5 on
        /// exit and to 0 after a transition, with 1 or 2 chosen by which interior is active.
        /// </summary>
        [SerializeField]
        private SpriteRenderer m_highlightInteriorTransition1;

        [SerializeField]
        private SpriteRenderer m_highlightInteriorTransition2;

        /// <summary>
        /// Door lights for INTERIOR_EXTERIOR. The exterior one brightens when the player approaches
        /// from outside, the interior one when approaching from inside.
        /// </summary>
        [SerializeField]
        private SpriteRenderer m_exteriorDoorLightAnimator;

        [SerializeField]
        private SpriteRenderer m_interiorDoorLightAnimator;

        /// <summary>
        /// m_enterDir is the facing for exterior entries and interior 1 to 2 moves; m_exitDir is
        /// used for exits, kicks and interior 2 to 1 moves.
        /// </summary>
        [SerializeField]
        private IsoVector2.IsoDir m_enterDir;

        [SerializeField]
        private IsoVector2.IsoDir m_exitDir;

        /// <summary>
        /// Offsets from this transform, drawn as green (enter) and red (exit) gizmo cubes. Entries
        /// and interior 1 to 2 moves place the player at position plus m_enterPos; exits, kicks and
        /// 2 to 1 moves use position plus m_exitPos. With the transform at (10, 5) and the default
        /// m_exitPos of (0, -1), the exit point is (10, 4).
        /// </summary>
        [SerializeField]
        private Vector2 m_enterPos = Vector2.up;

        [SerializeField]
        private Vector2 m_exitPos = Vector2.down;

        [SerializeField]
        private Vector2 m_centerCamPos;

        /// <summary>
        /// Origin for the four bound offsets; its world position is passed to the manager together
        /// with them.
        /// </summary>
        [SerializeField]
        private Transform m_center;

        /// <summary>
        /// Signed offsets from m_center, added unchanged, so the left and bottom values are
        /// normally negative. They frame this door's destination side: interior 1 when coming from
        /// the exterior, interior 2 for interior-to-interior moves. An all-zero set hides the gizmo
        /// rectangle.
        /// </summary>
        [SerializeField]
        private float m_rightSideBounds;

        [SerializeField]
        private float m_leftSideBounds;

        [SerializeField]
        private float m_topSideBounds;

        [SerializeField]
        private float m_bottomSideBounds;

        /// <summary>
        /// Scratch copies of the counterpart's bounds. Each GetHelperValues call overwrites them,
        /// and they are read straight after.
        /// </summary>
        private float m_helperRightSideBounds;
        private float m_helperLeftSideBounds;
        private float m_helperTopSideBounds;
        private float m_helperBottomSideBounds;
        private Vector3 m_helperCenter;

        /// <summary>
        /// Speaker for the theater and club conversations. It must be assigned wherever those
        /// branches can run, since npcList[0] is dereferenced.
        /// </summary>
        [SerializeField]
        private NpcController m_npcControllerToTalk;

        /// <summary>
        /// Cached from the last player to enter the trigger and null until then. The kick check
        /// waits on it, and transitions pass it to the manager.
        /// </summary>
        private PlayerController m_playerController;
        private Transform m_trans;

        /// <summary>
        /// True only while the player is in the trigger and was free-roaming on entry. It is
        /// cleared on exit and on the first accepted press, so one press starts one transition.
        /// </summary>
        private bool m_checkForButtonPress;
        /// <summary>
        /// Armed by each successful entry into an interior through this door. Cleared when leaving,
        /// when the place is found shut, and before a kick is scheduled.
        /// </summary>
        private bool m_canKickPlayer = false;


        /// <summary>
        /// Caches the transform before any Start, Update or trigger callback reads m_trans.
        /// </summary>
        private void Awake()
        {
            m_trans = this.transform;
        }

        private void OnEnable()
        {
            // Runs on every enable and settles the interior door light to half alpha over 0.5
            // seconds; doors without that light skip it.
            if(m_interiorDoorLightAnimator != null)
            {
                m_interiorDoorLightAnimator.DOFade(0.5f, 0.5f).SetEase(Ease.InOutSine);
            }
        }

        private void Start()
        {
            // Makes the light a child of interior 1 so it follows that object's transform and
            // hierarchy activation. m_interiorObj1 must be assigned whenever the light is.
            if(m_interiorDoorLightAnimator != null)
                 m_interiorDoorLightAnimator.transform.parent = m_interiorObj1.transform;
        }

        private void Update()
        {
            // Input is handled before the kick check, so on most exit paths a press to leave
            // clears m_canKickPlayer before the check reads it in the same frame.
            CheckForInput();
            CheckIfWeCanKickPlayer();
        }

        /// <summary>
        /// Reacts only to the Player-tagged collider; other colliders entering leave the prompt and
        /// lights untouched.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D col)
        {
            if(col.CompareTag("Player"))
            {
                // Assumes the Player-tagged object carries a PlayerController.
                m_playerController = col.GetComponent<PlayerController>();
                // Sampled once on entry. A player who walks in while not free-roaming gets no
                // accepted press until they leave and re-enter.
                m_checkForButtonPress = m_playerController.State == PlayerController.PlayerState.FREE_ROAM;
                // Passes the same flag to the HUD's select-object event.
                HudButtons.EvAddSelectObj(m_checkForButtonPress);

                if(m_doorRenderer != null)
                    m_doorRenderer.SetEffect(true);

                switch (m_transitionType)
                {
                    case TransitionType.INTERIOR_EXTERIOR:
                    // Interior 1 active means the player is inside, so the interior-side light
                    // brightens; otherwise the exterior light does.
                    if (m_interiorObj1.activeSelf)
                    {
                        // Skipped when the light's own GameObject is switched off.
                        if (m_interiorDoorLightAnimator.gameObject.activeSelf)
                        {
                            m_interiorDoorLightAnimator.DOFade(1, 0.5f).SetEase(Ease.InOutSine);
                        }
                    }
                    else
                    {
                        m_exteriorDoorLightAnimator.DOFade(1, 0.5f).SetEase(Ease.InOutSine);
                    }
                    break;

                    case TransitionType.INTERIOR_INTERIOR:
                    // Brightens the highlight of whichever interior is shown, to full alpha over
                    // 0.5 seconds.
                    if (m_interiorObj1.activeSelf)
                    {
                        m_highlightInteriorTransition1.DOFade(1, 0.5f);
                    }
                    else
                    {
                        m_highlightInteriorTransition2.DOFade(1, 0.5f);
                    }
                    break;
                }
            }
        }

        private void OnTriggerExit2D(Collider2D col)
        {
            if (col.CompareTag("Player"))
            {
                // Clearing the flag here stops a press made after walking away from starting a
                // transition.
                m_checkForButtonPress = false;
                HudButtons.EvAddSelectObj(false);
                if (m_doorRenderer != null)
                    m_doorRenderer.SetEffect(false);
            }

            // Drops the lights back to a resting level, 0.7 for door lights and 0.5 for interior
            // highlights, using the same side choice as OnTriggerEnter2D.
            switch (m_transitionType)
            {
                case TransitionType.INTERIOR_EXTERIOR:
                if (m_interiorObj1.activeSelf)
                {
                    if (m_interiorDoorLightAnimator.gameObject.activeSelf)
                    {
                        m_interiorDoorLightAnimator.DOFade(0.7f, 0.3f).SetEase(Ease.InOutSine);
                    }
                }
                else
                {
                    m_exteriorDoorLightAnimator.DOFade(0.7f, 0.5f).SetEase(Ease.InOutSine);
                }
                break;

                case TransitionType.INTERIOR_INTERIOR:
                if (m_interiorObj1.activeSelf)
                {
                    m_highlightInteriorTransition1.DOFade(0.5f, 0.5f);
                }
                else
                {
                    m_highlightInteriorTransition2.DOFade(0.5f, 0.5f);
                }
                break;
            }

        }

        /// <summary>
        /// Editor-only drawing; it has no effect on play.
        /// </summary>
        private void OnDrawGizmos()
        {
            // Green marks the enter offset and red the exit offset, each as a cube one third of a
            // unit wide.
            Gizmos.color = Color.green;
            Gizmos.DrawWireCube(this.transform.position + (Vector3)m_enterPos, Vector3.one / 3);
            Gizmos.color = Color.red;
            Gizmos.DrawWireCube(this.transform.position + (Vector3)m_exitPos, Vector3.one / 3);

            // The rectangle is drawn only when some bound is nonzero, and in that case m_center
            // must be assigned.
            if(m_rightSideBounds != 0 || m_leftSideBounds != 0 || m_topSideBounds != 0 || m_bottomSideBounds != 0)
            {
                // Each corner is m_center plus a horizontal and vertical offset pair. With center
                // (0, 0), right 5, left -5, top 3 and bottom -3, the corners are (5, 3), (-5, 3),
                // (5, -3) and (-5, -3).
                Vector2 camTR = (Vector2)m_center.position + new Vector2(m_rightSideBounds, m_topSideBounds);
                Vector2 camTL = (Vector2)m_center.position + new Vector2(m_leftSideBounds, m_topSideBounds);
                Vector2 camBR = (Vector2)m_center.position + new Vector2(m_rightSideBounds, m_bottomSideBounds);
                Vector2 camBL = (Vector2)m_center.position + new Vector2(m_leftSideBounds, m_bottomSideBounds);

                // Components given on a 0 to 255 scale and divided down to Unity's 0 to 1 range.
                Gizmos.color = new Color(253/255.0f, 106/255.0f, 2/255.0f);

                Gizmos.DrawLine(camTR, camBR);
                Gizmos.DrawLine(camBR, camBL);
                Gizmos.DrawLine(camBL, camTL);
                Gizmos.DrawLine(camTL, camTR);
            }
        }

        public void PublicTransitionExterior()
        {
            // Runs the same open-hours and story gating as an A-button press. It skips the input,
            // UI-state and player-state checks in CheckForInput and does not clear the prompt
            // flag.
            TransitionInteriorExterior();
        }

        public void CloseInteriorWithoutTransition()
        {
            // Passes the cached controller, which stays null if the player has never entered this
            // trigger, together with the enter-music field.
            m_interiorManager.CloseInterior(m_interiorObj1, m_exteriorObjCol, m_playerController, m_enterInteriorMusic);
        }

        /// <summary>
        /// Shows one interior of a pair and updates the manager's camera settings without moving
        /// the player. Index 0 shows interior 1, takes bounds from the counterpart door and passes
        /// the exit point. Any other value shows interior 2 with this door's own bounds and the
        /// enter point. This is the same bounds split TransitionInteriorInterior uses. With no
        /// counterpart, index 0 only switches the objects.
        /// </summary>
        public void ActivateInterior(int interiorToOpen)
        {
            if(interiorToOpen == 0)
            {
                m_interiorObj1.SetActive(true);
                m_interiorObj2.SetActive(false);

                if(m_interiorChangeColliderToSwap != null) {
                    m_interiorChangeColliderToSwap.GetHelperValues(
                        out m_helperRightSideBounds, 
                        out m_helperLeftSideBounds, 
                        out m_helperTopSideBounds, 
                        out m_helperBottomSideBounds, 
                        out m_helperCenter);
                    
                    m_interiorManager.ChangeInteriorCameraSettings(
                        m_helperRightSideBounds, 
                        m_helperLeftSideBounds,
                        m_helperTopSideBounds, 
                        m_helperBottomSideBounds,
                        m_helperCenter,
                        (Vector2)m_trans.position + m_exitPos);
                }
            }
            else
            {
                m_interiorObj1.SetActive(false);
                m_interiorObj2.SetActive(true);

                m_interiorManager.ChangeInteriorCameraSettings(
                    m_rightSideBounds, 
                    m_leftSideBounds,
                    m_topSideBounds, 
                    m_bottomSideBounds,
                    m_center.position,
                    (Vector2)m_trans.position + m_enterPos);
            }
        }

        /// <summary>
        /// Builds the world point at the m_exitPos offset with z forced to 0. With the transform at
        /// (10, 5) and m_exitPos of (0, -1), this returns (10, 4, 0).
        /// </summary>
        public Vector3 GetEnterPosition()
        {
            return new Vector3(m_trans.position.x + m_exitPos.x, m_trans.position.y + m_exitPos.y, 0.0f);
        }

        /// <summary>
        /// Same construction, using the m_enterPos offset.
        /// </summary>
        public Vector3 GetExitPosition()
        {
            return new Vector3(m_trans.position.x + m_enterPos.x, m_trans.position.y + m_enterPos.y, 0.0f);
        }

        public IsoVector2.IsoDir GetEnterDirection()
        {
            return m_enterDir;
        }

        public IsoVector2.IsoDir GetExitDirection()
        {
            return m_exitDir;
        }

        /// <summary>
        /// Returns GameObject names, so renaming the interior objects in the scene changes these
        /// strings. The default arm is reached only by a value outside the two enum members.
        /// </summary>
        public string GetInteriorStringWhenEntering()
        {
            switch (m_transitionType)
            {
                case TransitionType.INTERIOR_EXTERIOR:
                    return m_interiorObj1.name;
                case TransitionType.INTERIOR_INTERIOR:
                    return m_interiorObj2.name;
                default:
                    return "EXTERIOR";
            }
        }

        /// <summary>
        /// An exterior door reports "EXTERIOR" when left; an interior-to-interior door reports
        /// interior 1's name.
        /// </summary>
        public string GetInteriorStringWhenLeaving()
        {
            switch (m_transitionType)
            {
                case TransitionType.INTERIOR_EXTERIOR:
                    return "EXTERIOR";
                case TransitionType.INTERIOR_INTERIOR:
                    return m_interiorObj1.name;
                default:
                    return "EXTERIOR";
            }
        }

        /// <summary>
        /// Same mapping as GetInteriorStringWhenEntering.
        /// </summary>
        public string GetInteriorNameWhenCharacterSpawns()
        {
            switch (m_transitionType)
            {
                case TransitionType.INTERIOR_EXTERIOR:
                    return m_interiorObj1.name;
                case TransitionType.INTERIOR_INTERIOR:
                    return m_interiorObj2.name;
                default:
                    return "EXTERIOR";
            }
        }

        /// <summary>
        /// Hands out the raw offsets plus m_center's world position. The caller adds nothing, so
        /// the bounds stay relative to the counterpart's own centre.
        /// </summary>
        public void GetHelperValues(
            out float rightBound, 
            out float leftBound, 
            out float topBound, 
            out float botBound, 
            out Vector3 interiorCentre)
        {
            rightBound = m_rightSideBounds;
            leftBound = m_leftSideBounds;
            topBound = m_topSideBounds;
            botBound = m_bottomSideBounds;
            interiorCentre = m_center.position;
        }

        /// <summary>
        /// Polled every frame by Update.
        /// </summary>
        private void CheckForInput()
        {
            // All four must hold in the same frame: the player is in the trigger, A was pressed,
            // the UI is OFF and the singleton player is free-roaming.
            if(m_checkForButtonPress && 
                Singleton<InputRewiredManager>.Instance.A_ButtonPressed &&
                Singleton<UIManager>.Instance.State == UIManager.UIState.OFF &&
                Singleton<PlayerController>.Instance.State == PlayerController.PlayerState.FREE_ROAM)
            {
                // Cleared before the transition starts so later frames cannot start a second one.
                // The prompt returns only after the player leaves and re-enters the trigger.
                m_checkForButtonPress = false;
                HudButtons.EvAddSelectObj(false);

                switch (m_transitionType)
                {
                    case TransitionType.INTERIOR_EXTERIOR:
                        TransitionInteriorExterior();
                        break;
                    case TransitionType.INTERIOR_INTERIOR:
                        TransitionInteriorInterior();
                        break;
                }
            }
        }

        /// <summary>
        /// Polled every frame. It ejects a player who is still inside once the place stops being
        /// open.
        /// </summary>
        private void CheckIfWeCanKickPlayer()
        {
            // Fires only when armed, when the player's current interior is not the exterior and
            // equals the manager's PlaceToTransition, and when IsInteriorOpen now returns false. A
            // player who entered during opening hours is therefore ejected once the timetable or a
            // story variable closes the place.
            if(m_playerController != null && m_canKickPlayer &&
                m_playerController.CurrentInterior != InteriorManager.InteriorToTransition.EXTERIOR &&
                m_playerController.CurrentInterior == m_interiorManager.PlaceToTransition && !IsInteriorOpen())
            {
                // Disarmed at once so only one kick is scheduled, even though these conditions
                // stay true on later frames.
                m_canKickPlayer = false;

                // The kick is queued with TimedEventsManager rather than run in this frame.
                Singleton<TimedEventsManager>.Instance.AddEvent(
                    () =>
                    {
                        Singleton<PlayerController>.Instance.FreezePlayerPosition();
                        // The text key is the place's enum name followed by "_KICK"; CHURCH, for
                        // example, gives "CHURCH_KICK".
                        Singleton<UIManager>.Instance.StartJustText(
                            m_interiorManager.PlaceToTransition + "_KICK",
                            () =>
                            {
                                // After the text, the player is moved outside, and the text is
                                // released 0.7 seconds later, so the move starts before the UI is
                                // freed.
                                KickPlayerFromInterior();
                                DOTween.Sequence()
                                    .AppendInterval(0.7f)
                                    .AppendCallback(() => Singleton<UIManager>.Instance.JustTextHasEnded());
                            });
                    }
                );


            }
        }

        /// <summary>
        /// Makes the same exit call as a normal departure, at the exit point facing m_exitDir. It
        /// does not set HasLeftHouse or run the mission checks that TransitionInteriorExterior
        /// does.
        /// </summary>
        private void KickPlayerFromInterior()
        {
            m_interiorManager.TransitionToExterior(
                m_interiorObj1,
                m_exteriorObjCol,
                m_playerController,
                m_exitDir,
                (Vector2)m_trans.position + m_exitPos,
                m_enterInteriorMusic);
        }

        /// <summary>
        /// Handles both directions of an exterior door. Per place, it decides whether a press moves
        /// the player, plays a text or conversation first, or is refused.
        /// </summary>
        private void TransitionInteriorExterior()
        {
            // Opening hours gate both directions, so even a player standing inside cannot leave
            // through this door while IsInteriorOpen returns false.
            if (IsInteriorOpen())
            {
                // Interior 1 hidden means the player is outside, so this branch handles entry and
                // the else branch handles leaving.
                if (!m_interiorObj1.activeSelf)
                {
                    // Each named place adds its own entry rule; places not listed enter directly
                    // in the final else.
                    if(m_interiorManager.PlaceToTransition == InteriorManager.InteriorToTransition.OPERA_THEATER)
                    {
                        // With the play on, the ticket flag set and the entry not yet given, the
                        // player talks to the NPC before entering. If theater_play is not "on",
                        // none of the three branches matches and no dialogue or move starts.
                        if(Singleton<InkManager>.Instance.GetVarState("theater_play").ToString() == "on" && System.Convert.ToBoolean(Singleton<InkManager>.Instance.GetVarState("entrada_teatro")) &&
                            !System.Convert.ToBoolean(Singleton<InkManager>.Instance.GetVarState("ha_dado_entrada")))
                        {
                            // The player is stopped before the conversation. The callback unpauses
                            // time and ends the conversation before firing the theater event and
                            // requesting the move.
                            Singleton<PlayerController>.Instance.StopPlayer();

                            InteractableScriptObjectClass interactableScriptObject = new InteractableScriptObjectClass {
                                IsImageDocument = false, IsNPCInteraction = true
                            };

                            var npcList = new List<NpcController> { m_npcControllerToTalk };

                            Singleton<UIManager>.Instance.StartConversation(
                                Singleton<PlayerController>.Instance,
                                npcList, null, npcList[0].IsOverhearConversation, false,
                                () => 
                                {
                                    Singleton<GlobalTime>.Instance.SetTimePaused(false);
                                    Singleton<UIManager>.Instance.ConversationHasEnded();
                                    TheaterPlayManager.EvEnterTheater();

                                    // This door's own bounds and m_center frame the camera for
                                    // interior 1, and the player appears at the enter point facing
                                    // m_enterDir.
                                    m_interiorManager.TransitionToInteriorCameraNotFixed(
                                        m_interiorObj1,
                                        m_exteriorObjCol,
                                        m_playerController,
                                        m_enterDir,
                                        (Vector2)m_trans.position + m_enterPos,
                                        m_enterInteriorMusic,
                                        m_rightSideBounds,
                                        m_leftSideBounds,
                                        m_topSideBounds,
                                        m_bottomSideBounds,
                                        m_center.position);

                                    // Armed inside the callback, only after the move has been
                                    // requested.
                                    m_canKickPlayer = true;
                                });
                        }
                        else if(Singleton<InkManager>.Instance.GetVarState("theater_play").ToString() == "on" && !System.Convert.ToBoolean(Singleton<InkManager>.Instance.GetVarState("entrada_teatro")))
                        {
                            // Play on but no ticket flag: the conversation runs and ends without
                            // any move.
                            Singleton<PlayerController>.Instance.StopPlayer();

                            InteractableScriptObjectClass interactableScriptObject = new InteractableScriptObjectClass {
                                IsImageDocument = false, IsNPCInteraction = true
                            };

                            var npcList = new List<NpcController> { m_npcControllerToTalk };

                            Singleton<UIManager>.Instance.StartConversation(
                                Singleton<PlayerController>.Instance,
                                npcList, null, npcList[0].IsOverhearConversation, false,
                                () => 
                                {
                                    Singleton<GlobalTime>.Instance.SetTimePaused(false);
                                    Singleton<UIManager>.Instance.ConversationHasEnded();
                                });
                        }
                        else if(Singleton<InkManager>.Instance.GetVarState("theater_play").ToString() == "on" && System.Convert.ToBoolean(Singleton<InkManager>.Instance.GetVarState("ha_dado_entrada")))
                        {
                            // The entry was already given, so the player walks straight in.
                            TheaterPlayManager.EvEnterTheater();

                            m_interiorManager.TransitionToInteriorCameraNotFixed(
                                m_interiorObj1,
                                m_exteriorObjCol,
                                m_playerController,
                                m_enterDir,
                                (Vector2)m_trans.position + m_enterPos,
                                m_enterInteriorMusic,
                                m_rightSideBounds,
                                m_leftSideBounds,
                                m_topSideBounds,
                                m_bottomSideBounds,
                                m_center.position);

                            m_canKickPlayer = true;
                        }
                    }
                    else if(m_interiorManager.PlaceToTransition == InteriorManager.InteriorToTransition.SAUL_LIGHTHOUSE)
                    {
                        // The lighthouse needs llave_faro to be true. Without it the "FARO_KICK"
                        // text plays and time is unpaused when the text ends.
                        if(System.Convert.ToBoolean(Singleton<InkManager>.Instance.GetVarState("llave_faro")))
                        {
                            m_interiorManager.TransitionToInteriorCameraNotFixed(
                                m_interiorObj1,
                                m_exteriorObjCol,
                                m_playerController,
                                m_enterDir,
                                (Vector2)m_trans.position + m_enterPos,
                                m_enterInteriorMusic,
                                m_rightSideBounds,
                                m_leftSideBounds,
                                m_topSideBounds,
                                m_bottomSideBounds,
                                m_center.position);

                            m_canKickPlayer = true;
                        }
                        else
                        {
                            Singleton<PlayerController>.Instance.StopPlayer();

                            InteractableScriptObjectClass interactableScriptObject = new InteractableScriptObjectClass {
                                ObjectName = "FARO_KICK",
                                IsImageDocument = false
                            };

                            Singleton<UIManager>.Instance.StartInteraction(Singleton<PlayerController>.Instance, 
                                interactableScriptObject, () =>
                            {
                                Singleton<GlobalTime>.Instance.SetTimePaused(false);
                                Singleton<UIManager>.Instance.JustTextHasEnded();
                            });
                        }
                    }
                    else if(m_interiorManager.PlaceToTransition == InteriorManager.InteriorToTransition.EMILY_HOUSE)
                    {
                        // Same key pattern, using llave_emily.
                        if(System.Convert.ToBoolean(Singleton<InkManager>.Instance.GetVarState("llave_emily")))
                        {
                            m_interiorManager.TransitionToInteriorCameraNotFixed(
                                m_interiorObj1,
                                m_exteriorObjCol,
                                m_playerController,
                                m_enterDir,
                                (Vector2)m_trans.position + m_enterPos,
                                m_enterInteriorMusic,
                                m_rightSideBounds,
                                m_leftSideBounds,
                                m_topSideBounds,
                                m_bottomSideBounds,
                                m_center.position);

                            m_canKickPlayer = true;
                        }
                        else
                        {
                            Singleton<PlayerController>.Instance.StopPlayer();

                            InteractableScriptObjectClass interactableScriptObject = new InteractableScriptObjectClass {
                                ObjectName = "EMILY_HOUSE",
                                IsImageDocument = false
                            };

                            Singleton<UIManager>.Instance.StartInteraction(Singleton<PlayerController>.Instance, 
                                interactableScriptObject, () =>
                            {
                                Singleton<GlobalTime>.Instance.SetTimePaused(false);
                                Singleton<UIManager>.Instance.JustTextHasEnded();
                            });
                        }
                    }
                    else if(m_interiorManager.PlaceToTransition == InteriorManager.InteriorToTransition.SECRET_HOSPITAL_ROOM)
                    {
                        // Same key pattern, using llave_hospital.
                        if(System.Convert.ToBoolean(Singleton<InkManager>.Instance.GetVarState("llave_hospital")))
                        {
                            m_interiorManager.TransitionToInteriorCameraNotFixed(
                                m_interiorObj1,
                                m_exteriorObjCol,
                                m_playerController,
                                m_enterDir,
                                (Vector2)m_trans.position + m_enterPos,
                                m_enterInteriorMusic,
                                m_rightSideBounds,
                                m_leftSideBounds,
                                m_topSideBounds,
                                m_bottomSideBounds,
                                m_center.position);

                            m_canKickPlayer = true;
                        }
                        else
                        {
                            Singleton<PlayerController>.Instance.StopPlayer();

                            InteractableScriptObjectClass interactableScriptObject = new InteractableScriptObjectClass {
                                ObjectName = "SECRET_HOSPITAL_DOOR",
                                IsImageDocument = false
                            };

                            Singleton<UIManager>.Instance.StartInteraction(Singleton<PlayerController>.Instance, 
                                interactableScriptObject, () =>
                            {
                                Singleton<GlobalTime>.Instance.SetTimePaused(false);
                                Singleton<UIManager>.Instance.JustTextHasEnded();
                            });
                        }
                    }
                    else if(m_interiorManager.PlaceToTransition == InteriorManager.InteriorToTransition.MASS_GRAVE)
                    {
                        // This rule is the inverse of the others: the place can be entered until
                        // sabado_rico_helper reads "visto", after which a door text plays instead.
                        if(Singleton<InkManager>.Instance.GetVarState("sabado_rico_helper").ToString() != "visto")
                        {
                            m_interiorManager.TransitionToInteriorCameraNotFixed(
                                m_interiorObj1,
                                m_exteriorObjCol,
                                m_playerController,
                                m_enterDir,
                                (Vector2)m_trans.position + m_enterPos,
                                m_enterInteriorMusic,
                                m_rightSideBounds,
                                m_leftSideBounds,
                                m_topSideBounds,
                                m_bottomSideBounds,
                                m_center.position);

                            m_canKickPlayer = true;
                        }
                        else
                        {
                            Singleton<PlayerController>.Instance.StopPlayer();

                            InteractableScriptObjectClass interactableScriptObject = new InteractableScriptObjectClass {
                                ObjectName = "SABADO_RICO_FINAL_PUERTA",
                                IsImageDocument = false
                            };

                            Singleton<UIManager>.Instance.StartInteraction(Singleton<PlayerController>.Instance, 
                                interactableScriptObject, () =>
                            {
                                Singleton<GlobalTime>.Instance.SetTimePaused(false);
                                Singleton<UIManager>.Instance.JustTextHasEnded();
                            });
                        }
                    }
                    else if(m_interiorManager.PlaceToTransition == InteriorManager.InteriorToTransition.CHURCH)
                    {
                        // Entry is refused on game days 4, 11 and 18, seven days apart, when the
                        // "MISA" text plays instead.
                        if(Singleton<GlobalTime>.Instance.GameDay != 4 && Singleton<GlobalTime>.Instance.GameDay != 11 && Singleton<GlobalTime>.Instance.GameDay != 18)
                        {
                            m_interiorManager.TransitionToInteriorCameraNotFixed(
                                m_interiorObj1,
                                m_exteriorObjCol,
                                m_playerController,
                                m_enterDir,
                                (Vector2)m_trans.position + m_enterPos,
                                m_enterInteriorMusic,
                                m_rightSideBounds,
                                m_leftSideBounds,
                                m_topSideBounds,
                                m_bottomSideBounds,
                                m_center.position);

                            m_canKickPlayer = true;
                        }
                        else
                        {
                            Singleton<PlayerController>.Instance.StopPlayer();

                            InteractableScriptObjectClass interactableScriptObject = new InteractableScriptObjectClass {
                                ObjectName = "MISA",
                                IsImageDocument = false
                            };

                            Singleton<UIManager>.Instance.StartInteraction(Singleton<PlayerController>.Instance, 
                                interactableScriptObject, () =>
                            {
                                Singleton<GlobalTime>.Instance.SetTimePaused(false);
                                Singleton<UIManager>.Instance.JustTextHasEnded();
                            });
                        }
                    }
                    else
                    {
                        // Places not listed above enter with no story check.
                        m_interiorManager.TransitionToInteriorCameraNotFixed(
                            m_interiorObj1,
                            m_exteriorObjCol,
                            m_playerController,
                            m_enterDir,
                            (Vector2)m_trans.position + m_enterPos,
                            m_enterInteriorMusic,
                            m_rightSideBounds,
                            m_leftSideBounds,
                            m_topSideBounds,
                            m_bottomSideBounds,
                            m_center.position);

                        m_canKickPlayer = true;
                    }
                }
                else
                {
                    // Leaving branch. The theater event also fires when the player leaves the
                    // theater.
                    if (m_interiorManager.PlaceToTransition == InteriorManager.InteriorToTransition.OPERA_THEATER)
                    {
                        TheaterPlayManager.EvEnterTheater();
                    }

                    // Leaving Arthur's home with unread daily notes shows them first. The flag is
                    // cleared before the text starts, so the notes show once.
                    if (m_interiorManager.PlaceToTransition == InteriorManager.InteriorToTransition.ARTHUR_HOME && Singleton<DailyNotesManager>.Instance.HasNotesToRead)
                    {
                        Singleton<PlayerController>.Instance.StopPlayer();

                        Singleton<DailyNotesManager>.Instance.HasNotesToRead = false;

                        var interactableAux = new InteractableScriptObjectClass
                        {
                            IsImageDocument = false,
                            ObjectName = "NOTAS_NEW_DAY"
                        };

                        Singleton<UIManager>.Instance.StartInteraction(Singleton<PlayerController>.Instance, interactableAux, () =>
                        {
                            Singleton<UIManager>.Instance.JustTextHasEnded();
                            Singleton<SaveGameManager>.Instance.HasLeftHouse = true;

                            // Day 1: after the move, the code waits 1 second, then stops the
                            // player, pauses time again and shows the help screen.
                            if (Singleton<GlobalTime>.Instance.GameDay == 1)
                            {
                                HudButtons.EvSetExteriorHud();
                                Singleton<GlobalTime>.Instance.SetTimePaused(false);

                                m_interiorManager.TransitionToExterior(
                                    m_interiorObj1,
                                    m_exteriorObjCol,
                                    m_playerController,
                                    m_exitDir,
                                    (Vector2)m_trans.position + m_exitPos,
                                    m_enterInteriorMusic);

                                DOTween
                                    .Sequence()
                                    .AppendInterval(1f)
                                    .AppendCallback(() => {
                                        Singleton<PlayerController>.Instance.StopPlayer();
                                        Singleton<GlobalTime>.Instance.SetTimePaused(true);
                                        Singleton<UIManager>.Instance.ShowHelp(Singleton<PlayerController>.Instance);
                                    });
                            } 
                            else if (Singleton<GlobalTime>.Instance.GameDay != 21)
                            {
                                // Days other than 1 and 21 move outside and run the exit mission
                                // checks 1.5 seconds later. On day 21 the callback only closes the
                                // text: no move is made and SetTimePaused(false) is not called.
                                HudButtons.EvSetExteriorHud();
                                Singleton<GlobalTime>.Instance.SetTimePaused(false);

                                m_interiorManager.TransitionToExterior(
                                    m_interiorObj1,
                                    m_exteriorObjCol,
                                    m_playerController,
                                    m_exitDir,
                                    (Vector2)m_trans.position + m_exitPos,
                                    m_enterInteriorMusic);

                                DOTween
                                    .Sequence()
                                    .AppendInterval(1.5f)
                                    .AppendCallback(() =>
                                    {
                                        Singleton<MissionDataManager>.Instance.CheckEventsWhenExitingFromArthurHouse();
                                    });

                                m_canKickPlayer = false;
                            }
                        });
                    }
                    else
                    {
                        // Ordinary exit: Arthur's home runs its mission checks immediately rather
                        // than after a delay, and HasLeftHouse is set for whichever place is being
                        // left.
                        if (m_interiorManager.PlaceToTransition == InteriorManager.InteriorToTransition.ARTHUR_HOME)
                        {
                            Singleton<MissionDataManager>.Instance.CheckEventsWhenExitingFromArthurHouse();
                        }

                        Singleton<SaveGameManager>.Instance.HasLeftHouse = true;

                        m_interiorManager.TransitionToExterior(
                            m_interiorObj1,
                            m_exteriorObjCol,
                            m_playerController,
                            m_exitDir,
                            (Vector2)m_trans.position + m_exitPos,
                            m_enterInteriorMusic);

                        m_canKickPlayer = false;
                    }
                }

                // Runs after both the entry and leaving branches, including when entry was refused
                // or deferred to a dialogue, and fades the interior light out.
                if (m_interiorDoorLightAnimator.gameObject.activeSelf)
                {
                    m_interiorDoorLightAnimator.DOFade(0, 0.5f).SetEase(Ease.InOutSine);
                }
            }
            else
            {
                // Closed: the text keyed by the place's InteriorName plays and the player is
                // frozen. IsInteriorOpen returns true when there is no timetable, so this branch
                // always has a timetable to read.
                m_canKickPlayer = false;

                InteractableScriptObjectClass interactableScriptObject = new InteractableScriptObjectClass {
                    ObjectName = m_interiorManager.TimetableOfThePlace.InteriorName.ToString(),
                    IsImageDocument = false
                };
                Singleton<UIManager>.Instance.StartInteraction(Singleton<PlayerController>.Instance, interactableScriptObject);
                Singleton<PlayerController>.Instance.FreezePlayerPosition();
            }
        }

        /// <summary>
        /// Moves between the two interiors of a pair, with per-place story gates applied only to
        /// the move from interior 1 to interior 2.
        /// </summary>
        private void TransitionInteriorInterior()
        {
            // Interior 1 shown means a press moves on to interior 2, framed by this door's own
            // bounds; the else branch returns to interior 1 using the counterpart's bounds.
            if(m_interiorObj1.activeSelf)
            {
                if (m_interiorManager.PlaceToTransition == InteriorManager.InteriorToTransition.TOPHATS_CLUB)
                {
                    // While thomas_club is "on" and the card item is missing, a conversation plays
                    // and then lets the player through. Without the card in any other state, the
                    // conversation plays with no move. With the card, the player walks straight
                    // in.
                    if(Singleton<InkManager>.Instance.GetVarState("thomas_club").ToString() == "on" && !System.Convert.ToBoolean(Singleton<InkManager>.Instance.GetVarState("thomas_club_tarjeta_item")))
                    {
                        Singleton<PlayerController>.Instance.StopPlayer();

                        InteractableScriptObjectClass interactableScriptObject = new InteractableScriptObjectClass {
                            IsImageDocument = false, IsNPCInteraction = true
                        };

                        var npcList = new List<NpcController> { m_npcControllerToTalk };

                        Singleton<UIManager>.Instance.StartConversation(
                            Singleton<PlayerController>.Instance,
                            npcList, null, npcList[0].IsOverhearConversation, false,
                            () => 
                            {
                                Singleton<GlobalTime>.Instance.SetTimePaused(false);
                                Singleton<UIManager>.Instance.ConversationHasEnded();

                                // Arguments go in this order: destination interior first, then the
                                // one being left, then the enter-side facing and point, then the
                                // music pair in enter-then-exit order.
                                m_interiorManager.TransitionBetweenInteriors(
                                    m_interiorObj2,
                                    m_interiorObj1,
                                    m_playerController,
                                    m_enterDir,
                                    (Vector2)m_trans.position + m_enterPos,
                                    m_enterInteriorMusic,
                                    m_exitInteriorMusic,
                                    m_rightSideBounds,
                                    m_leftSideBounds,
                                    m_topSideBounds,
                                    m_bottomSideBounds,
                                    m_center.position);
                            });
                    }
                    else if(!System.Convert.ToBoolean(Singleton<InkManager>.Instance.GetVarState("thomas_club_tarjeta_item")))
                    {
                        Singleton<PlayerController>.Instance.StopPlayer();

                        InteractableScriptObjectClass interactableScriptObject = new InteractableScriptObjectClass {
                            IsImageDocument = false, IsNPCInteraction = true
                        };

                        var npcList = new List<NpcController> { m_npcControllerToTalk };

                        Singleton<UIManager>.Instance.StartConversation(
                            Singleton<PlayerController>.Instance,
                            npcList, null, npcList[0].IsOverhearConversation, false,
                            () => 
                            {
                                Singleton<GlobalTime>.Instance.SetTimePaused(false);
                                Singleton<UIManager>.Instance.ConversationHasEnded();
                            });
                    }
                    else
                    {
                        m_interiorManager.TransitionBetweenInteriors(
                            m_interiorObj2,
                            m_interiorObj1,
                            m_playerController,
                            m_enterDir,
                            (Vector2)m_trans.position + m_enterPos,
                            m_enterInteriorMusic,
                            m_exitInteriorMusic,
                            m_rightSideBounds,
                            m_leftSideBounds,
                            m_topSideBounds,
                            m_bottomSideBounds,
                            m_center.position);
                    }
                }
                else if(m_interiorManager.PlaceToTransition == InteriorManager.InteriorToTransition.DORIS_HOUSE)
                { 
                    // Once both Doris operation variables read "completado", the door text plays
                    // even if the key is held; before that, llave_doris decides.
                    if(Singleton<InkManager>.Instance.GetVarState("doris_operacion_progreso").ToString() == "completado" && Singleton<InkManager>.Instance.GetVarState("doris_operacion").ToString() == "completado")
                    {
                        Singleton<PlayerController>.Instance.StopPlayer();

                        InteractableScriptObjectClass interactableScriptObject = new InteractableScriptObjectClass {
                            IsImageDocument = false,
                            IsNPCInteraction = false,
                            ObjectName = "DORIS_DOOR"
                        };

                        Singleton<UIManager>.Instance.StartInteraction(Singleton<PlayerController>.Instance, interactableScriptObject, () => 
                        {
                            Singleton<GlobalTime>.Instance.SetTimePaused(false);
                            Singleton<UIManager>.Instance.JustTextHasEnded();
                        });
                    }
                    else
                    {
                        if(System.Convert.ToBoolean(Singleton<InkManager>.Instance.GetVarState("llave_doris")))
                        {
                            m_interiorManager.TransitionBetweenInteriors(
                                m_interiorObj2,
                                m_interiorObj1,
                                m_playerController,
                                m_enterDir,
                                (Vector2)m_trans.position + m_enterPos,
                                m_enterInteriorMusic,
                                m_exitInteriorMusic,
                                m_rightSideBounds,
                                m_leftSideBounds,
                                m_topSideBounds,
                                m_bottomSideBounds,
                                m_center.position);
                        }
                        else
                        {
                            Singleton<PlayerController>.Instance.StopPlayer();

                            InteractableScriptObjectClass interactableScriptObject = new InteractableScriptObjectClass {
                                IsImageDocument = false,
                                IsNPCInteraction = false,
                                ObjectName = "DORIS_DOOR"
                            };

                            Singleton<UIManager>.Instance.StartInteraction(Singleton<PlayerController>.Instance, interactableScriptObject, () => 
                            {
                                Singleton<GlobalTime>.Instance.SetTimePaused(false);
                                Singleton<UIManager>.Instance.JustTextHasEnded();
                            });
                        }
                    }
                }
                else if(m_interiorManager.PlaceToTransition == InteriorManager.InteriorToTransition.LUCAS_LIBRARY)
                {
                    // llave_libreria gates the library; without it the "Puerta_Lucas" text plays.
                    if(System.Convert.ToBoolean(Singleton<InkManager>.Instance.GetVarState("llave_libreria")))
                    {
                        m_interiorManager.TransitionBetweenInteriors(
                            m_interiorObj2,
                            m_interiorObj1,
                            m_playerController,
                            m_enterDir,
                            (Vector2)m_trans.position + m_enterPos,
                            m_enterInteriorMusic,
                            m_exitInteriorMusic,
                            m_rightSideBounds,
                            m_leftSideBounds,
                            m_topSideBounds,
                            m_bottomSideBounds,
                            m_center.position);
                    }
                    else
                    {
                        Singleton<PlayerController>.Instance.StopPlayer();

                        InteractableScriptObjectClass interactableScriptObject = new InteractableScriptObjectClass {
                            IsImageDocument = false,
                            IsNPCInteraction = false,
                            ObjectName = "Puerta_Lucas"
                        };

                        Singleton<UIManager>.Instance.StartInteraction(Singleton<PlayerController>.Instance, interactableScriptObject, () => 
                        {
                            Singleton<GlobalTime>.Instance.SetTimePaused(false);
                            Singleton<UIManager>.Instance.JustTextHasEnded();
                        });
                    }
                }
                else if(m_interiorManager.PlaceToTransition == InteriorManager.InteriorToTransition.HOSPITAL)
                {
                    // Leaving the hospital never moves through a door. After the "EXIT_HOSPITAL"
                    // text the hospital sleep transition starts, and time is not unpaused here.
                    InteractableScriptObjectClass interactableScriptObject = new InteractableScriptObjectClass {
                        IsImageDocument = false,
                        IsNPCInteraction = false,
                        ObjectName = "EXIT_HOSPITAL"
                    };

                    Singleton<UIManager>.Instance.StartInteraction(Singleton<PlayerController>.Instance, interactableScriptObject, () => 
                    {
                        NewDayTransition.StartToSleepInHospital();
                    });
                }
                else
                {
                    // Other places move straight on to interior 2.
                    m_interiorManager.TransitionBetweenInteriors(
                            m_interiorObj2,
                            m_interiorObj1,
                            m_playerController,
                            m_enterDir,
                            (Vector2)m_trans.position + m_enterPos,
                            m_enterInteriorMusic,
                            m_exitInteriorMusic,
                            m_rightSideBounds,
                            m_leftSideBounds,
                            m_topSideBounds,
                            m_bottomSideBounds,
                            m_center.position);
                }
                
            }
            else
            {
                // Going back to interior 1: the bounds come from the counterpart door, which must
                // be assigned for this path.
                m_interiorChangeColliderToSwap.GetHelperValues(
                    out m_helperRightSideBounds, 
                    out m_helperLeftSideBounds, 
                    out m_helperTopSideBounds, 
                    out m_helperBottomSideBounds, 
                    out m_helperCenter);

                // Arguments mirror the forward move: interior 1 as destination, the exit facing
                // and point, and the music pair swapped.
                m_interiorManager.TransitionBetweenInteriors(
                    m_interiorObj1,
                    m_interiorObj2,
                    m_playerController,
                    m_exitDir,
                    (Vector2)m_trans.position + m_exitPos,
                    m_exitInteriorMusic,
                    m_enterInteriorMusic,
                    m_helperRightSideBounds, 
                    m_helperLeftSideBounds,
                    m_helperTopSideBounds, 
                    m_helperBottomSideBounds,
                    m_helperCenter);
            }

            // Fades out the highlight of whichever interior is active when this line runs.
            if (m_interiorObj1.activeSelf)
            {
                m_highlightInteriorTransition1.DOFade(0, 0.5f);
            }
            else
            {
                m_highlightInteriorTransition2.DOFade(0, 0.5f);
            }
        }

        /// <summary>
        /// Decides whether the current place is open right now, checking story overrides first and
        /// the day's timetable second. It gates every exterior door press and is checked each frame
        /// by the kick logic.
        /// </summary>
        private bool IsInteriorOpen()
        {
            // Days are 1-based: day 1 reads DailyTimeTable[0] below.
            int currentDay = Singleton<GlobalTime>.Instance.GameDay;
            int currentHours = Singleton<GlobalTime>.Instance.GameHours;
            int currentMinutes = Singleton<GlobalTime>.Instance.GameMinutes;

            // Story overrides run before the timetable and can close a place or, for Harriet's
            // shop, open it outside its hours.
            if (m_interiorManager.TimetableOfThePlace != null)
            {
                switch (m_interiorManager.TimetableOfThePlace.InteriorName)
                {
                    // No override; the result falls through to the timetable.
                    case InteriorManager.InteriorToTransition.ALLEN_MANSION:
                        break;

                    case InteriorManager.InteriorToTransition.GAIL_SHOP:
                    case InteriorManager.InteriorToTransition.LLOYD_SHOP:
                    case InteriorManager.InteriorToTransition.FLORENCE_SHOP:
                    case InteriorManager.InteriorToTransition.GAIL_ANTIQUES:
                    case InteriorManager.InteriorToTransition.THOMAS_SHOP:
                        // Market closure: "cerrado1" shuts these shops on day 17 only, while
                        // "cerradosemana" shuts them on day 17 and every later day. On day 18 with
                        // "cerrado1", the timetable decides.
                        if ((Singleton<InkManager>.Instance.GetVarState("wallace_mercado").ToString() == "cerrado1" && Singleton<GlobalTime>.Instance.GameDay == 17) ||
                            (Singleton<InkManager>.Instance.GetVarState("wallace_mercado").ToString() == "cerradosemana" && Singleton<GlobalTime>.Instance.GameDay >= 17))
                        {
                            return false;
                        }
                        break;

                    case InteriorManager.InteriorToTransition.HARRIET_SHOP:
                        if ((Singleton<InkManager>.Instance.GetVarState("wallace_mercado").ToString() == "cerrado1" && Singleton<GlobalTime>.Instance.GameDay == 17) ||
                            (Singleton<InkManager>.Instance.GetVarState("wallace_mercado").ToString() == "cerradosemana" && Singleton<GlobalTime>.Instance.GameDay >= 17))
                        {
                            return false;
                        }

                        // Checked after the market closure and before the night opening, so both
                        // closures take precedence over that opening.
                        if (Singleton<InkManager>.Instance.GetVarState("semana_sangre_progreso").ToString() == "detenida")
                        {
                            return false;
                        }

                        // Night opening on day 13 covers hours 22 to 23 and 0 to 6. At 23:30 this
                        // returns true, while at 7:00 the check falls through to the timetable.
                        if (Singleton<GlobalTime>.Instance.GameDay == 13 &&
                            (Singleton<GlobalTime>.Instance.GameHours >= 22 || Singleton<GlobalTime>.Instance.GameHours < 7) &&
                            Singleton<InkManager>.Instance.GetVarState("harriet_gallina").ToString() == "completado")
                        {
                            return true;
                        }
                        break;
                }
            }

            // A place with no timetable is always open; the override switch above is skipped for
            // it as well.
            if (m_interiorManager.TimetableOfThePlace == null)
            {
                return true;
            }

            // The table needs an entry for every reachable day, or indexing fails; day 3 reads
            // element 2.
            var todayTimetable = m_interiorManager.TimetableOfThePlace.DailyTimeTable[currentDay - 1];

            // Regular hours: open when the current time is past the opening time and before the
            // closing time.
            if (TimeExtensions.IsCurrentTimeLaterThanCheckTime(todayTimetable.openingHour, todayTimetable.openingMinute) &&
                TimeExtensions.IsCurrentTimeSoonerThanCheckTime(todayTimetable.closingHour, todayTimetable.closingMinute))
            {
                return true;
            }

            // Second opening: open from the later opening time onward, with no closing time
            // checked for that period. For a 9:00 to 13:00 day with a later opening at 16:00,
            // 14:00 is closed while 17:00 and 23:00 are open.
            if (todayTimetable.shopOpensLater &&
                TimeExtensions.IsCurrentTimeLaterThanCheckTime(todayTimetable.laterOpeningHour, todayTimetable.laterOpeningMinute))
            {
                return true;
            }

            return false;
        }
    }
}
