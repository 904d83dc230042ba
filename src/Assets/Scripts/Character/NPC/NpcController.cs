/*
 * Drives one NPC. Each frame it reads a three-value state and either stops the NPC, lets
 * NpcRoaming roam it, or walks it a set distance in one isometric direction. It also manages the
 * NPC's shadow form and the Ink knot used when the NPC is talked to. On enable it rolls small
 * random dialogue values and, for always-shadow NPCs whose name contains STRANGER or POLICEMAN,
 * replaces the knot based on Ink variables and the loaded scene graphics. Start reads the SOMBRA_
 * Ink variable to pick the starting form, and Update later swaps in the normal animator when that
 * variable turns false or when the player comes close.
 */
using UnityEngine;
using Unwilling.Ink;
using Unwilling.Isometric;
using Unwilling.Scenes;
using Unwilling.UI;
using Unwilling.Utils;
using static Unwilling.Isometric.IsoVector2;

namespace Unwilling.Character
{
    /// <summary>
    /// Expects CharacterMovement, NpcRoaming and one of the two character animation controllers on
    /// the same GameObject. Awake caches them, and later calls use the plain animation controller
    /// when it exists, otherwise the eight-direction one.
    /// </summary>
    public class NpcController : MonoBehaviour
    {
        // Constants
        public delegate void VoidCallback();

        /// <summary>
        /// SelectAction reads this every frame. STOP feeds zero input, ROAMING hands control to
        /// NpcRoaming.Roam, and MOVING_TO_TARGET runs MoveToTarget until the requested distance is
        /// covered.
        /// </summary>
        public enum NpcState
        {
            STOP,
            ROAMING,
            MOVING_TO_TARGET
        }

        // Serializable fields
        [SerializeField]
        private string m_npcName = string.Empty;
        /// <summary>
        /// Optional knot override. When it is empty, GetNpcInkKnot falls back to InkDataManager for
        /// the NPC name. OnEnable may overwrite it for always-shadow strangers and policemen.
        /// </summary>
        [SerializeField]
        private string m_npcInkKnot = string.Empty;
        /// <summary>
        /// Serialized starting state, so each instance can begin stopped or roaming.
        /// </summary>
        [SerializeField]
        private NpcState m_npcState;
        [SerializeField]
        private RuntimeAnimatorController m_normalFormAnimator = default;

        // Comoponents and compoenent's controllers
        private NpcController.VoidCallback moveDistInDirAnimComplete;

        private Transform m_trans = default;
        private InkManager m_inkManager = default;
        /// <summary>
        /// State to return to after a stop. SetNpcState records it only on a real change, and
        /// MoveNpcDistInDir writes it directly.
        /// </summary>
        private NpcState m_prevNpcState;

        private CharacterMovement m_npcMovement = default;
        private CharacterAnimationController m_animController = default;
        private CharacterEightDirectionsAnimationController m_eightDirectionsAnimController = default;
        private NpcRoaming m_npcRoaming = default;

        [SerializeField]
        private GameObject m_shadowTransformation;
        /// <summary>
        /// When true the NPC keeps its shadow form. OnStartNpc skips the Ink lookup, Update and
        /// OnDrawGizmos never test for transformation, and only these NPCs get the OnEnable knot
        /// overrides.
        /// </summary>
        [SerializeField]
        private bool m_isAlwaysShadow;
        [SerializeField]
        private bool m_isOverhearConversation;
        /// <summary>
        /// Set together by MoveNpcDistInDir. MoveToTarget compares the straight-line distance from
        /// the start position against this value, not the length of the path walked.
        /// </summary>
        private float m_moveToTargetDist;
        private Vector2 m_moveToTargetInitPos;
        private Vector2 m_moveToTargetDir;
        /// <summary>
        /// Rerolled on every enable; the integer Random.Range excludes its upper bound, so the
        /// value is 1 to 4.
        /// </summary>
        private int m_patience;
        private int m_diagAux1;
        private int m_diagAux2;

        // Shadow Transformation Variables
        private Vector3 m_lastPlaceLooked = Vector3.zero;
        /// <summary>
        /// Radius used by CheckForTransformationIfSeenByPlayer and drawn by OnDrawGizmos. Nothing
        /// shown changes it, so it stays 5 world units.
        /// </summary>
        private float m_distanceToTransformIfSeen = 5f;
        /// <summary>
        /// Starts true. OnStartNpc replaces it from the SOMBRA_ Ink variable for NPCs that are not
        /// always shadow, and TransformateFromShadow clears it.
        /// </summary>
        private bool m_isInShadowForm = true;
        /// <summary>
        /// Reset to false whenever an OnEnable override picks a new knot, so the new line counts as
        /// not yet spoken.
        /// </summary>
        private bool m_hasShadowBeenSpoken;
        /// <summary>
        /// Set by the random rolls in the SABADO branches of OnEnable and mirrored into an Ink
        /// variable of the same meaning.
        /// </summary>
        private bool m_saturdayPoorShadow;

        [SerializeField]
        private string m_overheardHelperSecondCharacter = string.Empty;

        // Methods / Properties
        public int Patience
        {
            get { return m_patience; }
            set { m_patience = value; }
        }

        public int DiagAux1
        {
            get { return m_diagAux1; }
        }

        public int DiagAux2
        {
            get { return m_diagAux2; }
        }

        public bool HasShadowBeenSpoken
        {
            set { m_hasShadowBeenSpoken = value; }
            get { return m_hasShadowBeenSpoken; }
        }

        public bool SaturdayPoorShadow
        {
            set { m_saturdayPoorShadow = value; }
            get { return m_saturdayPoorShadow; }
        }

        public bool IsOverhearConversation
        {
            get { return m_isOverhearConversation; }
        }

        private void Awake()
        {
            m_trans = transform;

            m_npcRoaming = GetComponent<NpcRoaming>();
            m_npcMovement = GetComponent<CharacterMovement>();
            m_animController = GetComponent<CharacterAnimationController>();
            m_eightDirectionsAnimController = GetComponent<CharacterEightDirectionsAnimationController>();
        }

        /// <summary>
        /// Runs on every enable, not only the first, so these values are rerolled and the knot
        /// overrides re-evaluated each time the object is activated. Integer ranges exclude the
        /// maximum: DiagAux1 is 0 to 3 and DiagAux2 is 0 to 5.
        /// </summary>
        private void OnEnable()
        {
            m_patience = Random.Range(1, 5);
            m_diagAux1 = Random.Range(0, 4);
            m_diagAux2 = Random.Range(0, 6);

            // Get the npc state and if we need to change the nkp knot in case the player
            // got ids or done something that always has a diferent result if it is reentered
            #region STRANGER
            // ==== If player has not been suspect and we are at downtown/central, giles will share a novelty
            if (m_isAlwaysShadow && m_npcName.Contains("STRANGER"))
            {
                // The stranger checks run in order, and each match overwrites m_npcInkKnot, so the
                // last matching block wins. For example, in Poor with florence_caridad on and
                // myles_desaparecido_progreso enproceso, the knot ends as
                // MYLES_DESAPARECIDO_SOMBRA.
                if (global::Unwilling.Utils.Singleton<global::Unwilling.Ink.InkManager>.Instance.GetVarState("giles_rumores").ToString() == "on" && global::Unwilling.Utils.Singleton<global::Unwilling.Scenes.GameSceneManager>.Instance.SceneGraphicsToLoad.Contains("Central"))
                {
                    m_npcInkKnot = "GILES_RUMORES_SOMBRA";
                    m_hasShadowBeenSpoken = false;
                }
            }

            // ==== If player asked for charity and we are at poor, florence will share a novelty
            if (m_isAlwaysShadow && m_npcName.Contains("STRANGER"))
            {
                if (global::Unwilling.Utils.Singleton<global::Unwilling.Ink.InkManager>.Instance.GetVarState("florence_caridad").ToString() == "on" && global::Unwilling.Utils.Singleton<global::Unwilling.Scenes.GameSceneManager>.Instance.SceneGraphicsToLoad.Contains("Poor"))
                {
                    m_npcInkKnot = "FLORENCE_CARIDAD_SOMBRA";
                    m_hasShadowBeenSpoken = false;
                }
            }

            // ==== If player meet lloys and met him at poor, lloyd characters will share more info
            if(m_isAlwaysShadow && m_npcName.Contains("STRANGER"))
            {
                // This check also needs the knot to still contain STRANGER. An earlier override in
                // this method, or a serialized knot without that word, blocks it. After
                // FLORENCE_CARIDAD_SOMBRA is set, for instance, the lloyd knot is not applied.
                if (global::Unwilling.Utils.Singleton<global::Unwilling.Ink.InkManager>.Instance.GetVarState("lloyd_medicina_progreso").ToString() == "enproceso" && global::Unwilling.Utils.Singleton<global::Unwilling.Scenes.GameSceneManager>.Instance.SceneGraphicsToLoad.Contains("Poor") && m_npcInkKnot.Contains("STRANGER"))
                {
                    m_npcInkKnot = "LLOYD_MEDICINA_SOMBRA";
                    m_hasShadowBeenSpoken = false;
                }
            }

            // ==== If player asked about the myles when talking to wallace and is at poor
            // shadowns will talk
            if (m_isAlwaysShadow && m_npcName.Contains("STRANGER"))
            {
                // Applies unless the current knot is exactly WALLACE_ESPIAR_SOMBRA, whether that
                // knot came from serialization or from an earlier block.
                if (global::Unwilling.Utils.Singleton<global::Unwilling.Ink.InkManager>.Instance.GetVarState("myles_desaparecido_progreso").ToString() == "enproceso" && global::Unwilling.Utils.Singleton<global::Unwilling.Scenes.GameSceneManager>.Instance.SceneGraphicsToLoad.Contains("Poor") && m_npcInkKnot != "WALLACE_ESPIAR_SOMBRA")
                {
                    m_npcInkKnot = "MYLES_DESAPARECIDO_SOMBRA";
                    m_hasShadowBeenSpoken = false;
                }
            }

            // ==== If florence's signatures are in progress and player is at rich
            // shadowns will talk
            if (m_isAlwaysShadow && m_npcName.Contains("STRANGER"))
            {
                // Same STRANGER requirement as the lloyd check, so an earlier override in this
                // method takes precedence over this one.
                if (global::Unwilling.Utils.Singleton<global::Unwilling.Ink.InkManager>.Instance.GetVarState("florence_firmas_progreso").ToString() == "enproceso" && global::Unwilling.Utils.Singleton<global::Unwilling.Scenes.GameSceneManager>.Instance.SceneGraphicsToLoad.Contains("Rich") && m_npcInkKnot.Contains("STRANGER"))
                {
                    m_npcInkKnot = "FLORENCE_FIRMAS_SOMBRA";
                    m_hasShadowBeenSpoken = false;
                }
            }

            if (m_isAlwaysShadow && m_npcName.Contains("STRANGER"))
            {
                // Random.Range(0, 10) returns 0 to 9, and values 5 to 9 pass, giving a 50% chance.
                // The result is stored both in the field and in the sabado_rico_pobres Ink
                // variable so the dialogue can branch on it.
                if (global::Unwilling.Utils.Singleton<global::Unwilling.Ink.InkManager>.Instance.GetVarState("sabado").ToString() == "rico" && global::Unwilling.Utils.Singleton<global::Unwilling.Scenes.GameSceneManager>.Instance.SceneGraphicsToLoad.Contains("Poor"))
                {
                    m_npcInkKnot = "SABADO_RICO_POBRES";
                    m_hasShadowBeenSpoken = false;

                    if (Random.Range(0, 10) > 4)
                    {
                        m_saturdayPoorShadow = true;
                        Singleton<InkManager>.Instance.SetVarState("sabado_rico_pobres", true);
                    }
                    else
                    {
                        m_saturdayPoorShadow = false;
                        Singleton<InkManager>.Instance.SetVarState("sabado_rico_pobres", false);
                    }
                }

                if (global::Unwilling.Utils.Singleton<global::Unwilling.Ink.InkManager>.Instance.GetVarState("sabado").ToString() == "rico" && global::Unwilling.Utils.Singleton<global::Unwilling.Scenes.GameSceneManager>.Instance.SceneGraphicsToLoad.Contains("Poor"))
                {
                    m_npcInkKnot = "SABADO_RICO_POBRES";
                    m_hasShadowBeenSpoken = false;

                    if (Random.Range(0, 10) > 4)
                    {
                        m_saturdayPoorShadow = true;
                        Singleton<InkManager>.Instance.SetVarState("sabado_rico_pobres", true);
                    }
                    else
                    {
                        m_saturdayPoorShadow = false;
                        Singleton<InkManager>.Instance.SetVarState("sabado_rico_pobres", false);
                    }
                }

                // This branch writes its roll to its own Ink variable, sabado_pobre_pobres, with
                // the same 50% chance.
                if (global::Unwilling.Utils.Singleton<global::Unwilling.Ink.InkManager>.Instance.GetVarState("sabado").ToString() == "pobre" && global::Unwilling.Utils.Singleton<global::Unwilling.Scenes.GameSceneManager>.Instance.SceneGraphicsToLoad.Contains("Poor"))
                {
                    m_npcInkKnot = "SABADO_POBRE_POBRES";
                    m_hasShadowBeenSpoken = false;

                    if (Random.Range(0, 10) > 4)
                    {
                        m_saturdayPoorShadow = true;
                        Singleton<InkManager>.Instance.SetVarState("sabado_pobre_pobres", true);
                    }
                    else
                    {
                        m_saturdayPoorShadow = false;
                        Singleton<InkManager>.Instance.SetVarState("sabado_pobre_pobres", false);
                    }
                }

                if (global::Unwilling.Utils.Singleton<global::Unwilling.Ink.InkManager>.Instance.GetVarState("sabado_pobre_progreso").ToString() == "completado" && global::Unwilling.Utils.Singleton<global::Unwilling.Scenes.GameSceneManager>.Instance.SceneGraphicsToLoad.Contains("Rich"))
                {
                    // Values 2 to 9 pass, so 8 of 10 rolls pick SABADO_POBRE_REVOLUCIONARIOS and
                    // the other 2 pick SABADO_POBRE_CIVILES.
                    if (Random.Range(0, 10) > 1)
                    {
                        m_npcInkKnot = "SABADO_POBRE_REVOLUCIONARIOS";
                    }
                    else
                    {
                        m_npcInkKnot = "SABADO_POBRE_CIVILES";
                    }

                    m_hasShadowBeenSpoken = false;
                }

            }
            #endregion
            #region POLICE
            // The policeman checks also run in order, so giles_arrestar being on overrides either
            // sabado knot chosen here.
            if (m_isAlwaysShadow && global::Unwilling.Utils.Singleton<global::Unwilling.Ink.InkManager>.Instance.GetVarState("sabado").ToString() == "pobre" && m_npcName.Contains("POLICEMAN"))
            {
                m_npcInkKnot = "SABADO_POBRE_AGENTES";
                m_hasShadowBeenSpoken = false;
            }
            // ==== If the saturday went the rich way, the police will talk about it
            if (m_isAlwaysShadow && m_npcName.Contains("POLICEMAN"))
            {
                if (global::Unwilling.Utils.Singleton<global::Unwilling.Ink.InkManager>.Instance.GetVarState("sabado").ToString() == "rico")
                {
                    m_npcInkKnot = "SABADO_RICO_AGENTES";
                    m_hasShadowBeenSpoken = false;
                }
            }

            // ==== If giles is to be arrested, the police will talk about giles
            if (m_isAlwaysShadow && m_npcName.Contains("POLICEMAN"))
            {
                if (global::Unwilling.Utils.Singleton<global::Unwilling.Ink.InkManager>.Instance.GetVarState("giles_arrestar").ToString() == "on")
                {
                    m_npcInkKnot = "GILES_ARRESTAR_POLICIA";
                    m_hasShadowBeenSpoken = false;
                }
            }
            #endregion

        }

        private void Start()
        {
            // Start runs after Awake and the first OnEnable, so the Ink overrides are already
            // applied when the initial form is decided.
            OnStartNpc();
        }

        /// <summary>
        /// SelectAction runs every frame whatever the form. The shadow checks after it only apply
        /// to NPCs that can transform.
        /// </summary>
        private void Update()
        {
            // Check the action based on the current npc state
            SelectAction();

            // Transform when the shadow state has been turned off and no menu is open
            if (m_isAlwaysShadow == false && m_isInShadowForm == true && System.Convert.ToBoolean(m_inkManager.GetVarState("SOMBRA_" + m_npcName)) == false && global::Unwilling.Utils.Singleton<global::Unwilling.UI.UIManager>.Instance.State == global::Unwilling.UI.UIManager.UIState.OFF)
            {
                // Waits until the UI state is OFF so the effect does not start under an open menu.
                // TransformateFromShadow clears m_isInShadowForm right away, so this fires once.
                TransformateFromShadow(null);
            }
            // Chek if player is close to npc
            else if (m_isAlwaysShadow == false && m_isInShadowForm == true && System.Convert.ToBoolean(m_inkManager.GetVarState("DESCRIPCION_" + m_npcName)) == true)
            {
                // m_inkManager is only assigned for NPCs that are not always shadow. Both branches
                // test m_isAlwaysShadow first, so short-circuiting keeps the unassigned field from
                // being read.
                CheckForTransformationIfSeenByPlayer();
            }
        }

        private void OnDrawGizmos()
        {
            // Uses the same condition as the proximity branch in Update, so the radius is drawn
            // only while that check is active.
            if (Application.isPlaying == true && m_isAlwaysShadow == false && m_isInShadowForm == true && System.Convert.ToBoolean(m_inkManager.GetVarState("DESCRIPCION_" + m_npcName)) == true)
            {
                Gizmos.color = Color.white;
                Gizmos.DrawWireSphere(transform.position, m_distanceToTransformIfSeen);
            }
        }

        public void SetNpcState(NpcState state)
        {
            // Records the previous state only on a real change. For example, ROAMING then STOP
            // then STOP leaves ROAMING saved, so ResumeMovement returns to roaming.
            if (m_npcState != state) m_prevNpcState = m_npcState;

            m_npcState = state;
        }

        public NpcState GetNpcState()
        {
            return m_npcState;
        }

        // Get the npc name
        public string GetNpcName()
        {
            return m_npcName;
        }

        // Set the npc ink knot from other classes in order to
        // dynamically update the knot here
        public void SetNpcInkKnot(string npcInkKnot)
        {
            m_npcInkKnot = npcInkKnot;
        }

        // Get the npc ink knot manage if is dynamically updated
        // or instead returns the ink knot from the ink data manager
        public string GetNpcInkKnot()
        {
            // A non-empty override, including any set in OnEnable or through SetNpcInkKnot, always
            // takes precedence over the InkDataManager lookup.
            if (m_npcInkKnot != string.Empty) return m_npcInkKnot;

            return Singleton<InkDataManager>.Instance.GetCharacterActiveInk(m_npcName);
        }

        public string GetOverheardNPCHelperName()
        {
            // Returns the serialized second character name, which is empty when none is set.
            if(m_overheardHelperSecondCharacter == string.Empty)
            {
                return string.Empty;
            }

            return m_overheardHelperSecondCharacter;
        }
        
        public bool IsInShadowForm()
        {
            return m_isInShadowForm;
        }

        public bool IsAlwaysInShadowForm()
        {
            return m_isAlwaysShadow;
        }

        public void ResumeMovement()
        {
            // Animation updates restart unconditionally. The saved state is restored only when
            // roaming is not STANDING, so a standing NPC stays in STOP.
            if (m_animController != null) m_animController.ResumeUpdatingAnimation();
            else m_eightDirectionsAnimController.ResumeUpdatingAnimation();

            // Stop the movement only if the npc is not standing
            if (m_npcRoaming.GetRoamState() != NpcRoaming.RoamState.STANDING) SetNpcState(m_prevNpcState);
        }

        public void StopMovement()
        {
            // Unlike StopNpc, this leaves the animation controller updating.
            m_npcMovement.StopMoving();

            SetNpcState(NpcState.STOP);
        }

        public void ExitFromCuadrant()
        {
            // Hands the exit to NpcRoaming's EXIT_SCENE roam state. This controller's state is
            // left as it is.
            m_npcRoaming.SetRoamState(NpcRoaming.RoamState.EXIT_SCENE, false);
        }

        public void StopNpc()
        {
            if (m_animController != null) m_animController.StopUpdatingAnimation();
            else m_eightDirectionsAnimController.StopUpdatingAnimation();
            m_npcMovement.StopMoving();

            SetNpcState(NpcState.STOP);
        }

        public void StartTalking(Vector2 lookPos)
        {
            // The two sitting stranger objects, matched by GameObject name, are neither turned nor
            // stopped, so they keep their pose during dialogue.
            if (this.name != "NPC_Stranger_sit_back" && this.name != "NPC_Stranger_sit_front") {
                if (m_animController != null) m_animController.LookAt(lookPos);
                else m_eightDirectionsAnimController.LookAt(lookPos);
                m_lastPlaceLooked = lookPos;

                StopNpc();
            }
        }

        public void TransformateFromShadow(VoidCallback callback)
        {
            StopNpc();

            // The effect is spawned 0.005 lower on z and parented to the NPC so it moves with it.
            // It is also given the NPC's sorting layer so the two are drawn on the same layer.
            ShadowTransformation transformation = Instantiate(m_shadowTransformation, new Vector3(m_trans.position.x, m_trans.position.y, m_trans.position.z - 0.005f), Quaternion.identity).GetComponent<ShadowTransformation>();
            transformation.transform.parent = m_trans;
            transformation.GetComponent<SpriteRenderer>().sortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
            transformation.SetEndAnimCallback(callback);
            // The caller's callback runs when the effect's animation ends. The fade callback swaps
            // in the normal animator and resumes movement, so the NPC stays stopped until the
            // effect reaches its fade point.
            transformation.SetCharacterFadeCallback(() => { ChangeToNormalForm(); ResumeMovement(); });

            // Cleared immediately rather than in a callback, so Update does not spawn another
            // effect on the following frames.
            m_isInShadowForm = false;
        }

        public void LookInTheDirection(IsoDir lookPos)
        {
            // The look target is the direction vector added to the NPC position plus its isometric
            // collider offset, that is, a point from the collider's anchor toward the requested
            // direction.
            if (m_animController != null) m_animController.LookAt(GetVectorFromDirection(lookPos) + (Vector2)m_trans.position + m_trans.GetComponent<IsometricCollider>().GetColliderOffset());
            else m_eightDirectionsAnimController.LookAt(GetVectorFromDirection(lookPos) + (Vector2)m_trans.position + m_trans.GetComponent<IsometricCollider>().GetColliderOffset());
        }

        public void ChangeToNormalForm()
        {
            if (m_animController != null)
            {
                m_animController.ChangeAnimator(m_normalFormAnimator);
                // Looking again at the current Direction after the animator swap keeps the new
                // animator facing the way the shadow faced.
                m_animController.LookAt(GetVectorFromDirection(m_animController.Direction) + (Vector2)m_trans.position + m_trans.GetComponent<IsometricCollider>().GetColliderOffset());
            }
            else
            {
                m_eightDirectionsAnimController.ChangeAnimator(m_normalFormAnimator);
                m_eightDirectionsAnimController.LookAt(GetVectorFromDirection(m_eightDirectionsAnimController.Direction) + (Vector2)m_trans.position + m_trans.GetComponent<IsometricCollider>().GetColliderOffset());
            }
        }

        public void MoveNpcDistInDir(float distance, IsoDir direction, VoidCallback callback = null)
        {
            // Writes both the current and previous state directly, bypassing SetNpcState. A
            // StopNpc and ResumeMovement pair during the walk therefore resumes the walk.
            m_moveToTargetDist = distance;
            m_moveToTargetDir = GetVectorFromDirection(direction);
            moveDistInDirAnimComplete = callback;
            m_moveToTargetInitPos = m_trans.position;

            m_npcState = NpcState.MOVING_TO_TARGET;
            m_prevNpcState = NpcState.MOVING_TO_TARGET;
        }

        private void SelectAction()
        {
            switch (m_npcState)
            {
                case NpcState.STOP:
                    // Zero input every frame keeps a stopped NPC still, including on the frame
                    // after MoveToTarget switches to STOP.
                    m_npcMovement.SetInputs(0f, 0f);
                    break;
                case NpcState.ROAMING:
                    m_npcRoaming.Roam();
                    break;
                case NpcState.MOVING_TO_TARGET:
                    MoveToTarget();
                    break;
            }
        }

        // Start the npcs with state depending on ink manager variables
        private void OnStartNpc()
        {
            // Always-shadow NPCs keep the default shadow form and never fetch the InkManager.
            if (m_isAlwaysShadow == false)
            {
                m_inkManager = Singleton<InkManager>.Instance;

                // State that checks if the npc is in shadow mode or its normal
                // form
                m_isInShadowForm = System.Convert.ToBoolean(m_inkManager.GetVarState("SOMBRA_" + m_npcName));

                if (m_isInShadowForm == false)
                {
                    ChangeToNormalForm();
                }
            }
        }

        private void CheckForTransformationIfSeenByPlayer()
        {
            // Transformation needs both the 2D distance to the player below the radius and
            // NpcRoaming reporting the NPC as with a character. Writing SOMBRA_ false to Ink first
            // keeps the change: a later OnStartNpc starts the NPC in normal form.
            if (Vector2.Distance(m_trans.position, Singleton<PlayerController>.Instance.transform.position) < m_distanceToTransformIfSeen && m_npcRoaming.ReturnsIsNpcWithCharacter())
            {
                m_inkManager.SetVarState("SOMBRA_" + m_npcName, false);
                TransformateFromShadow(null);
            }
        }

        private void FadeNpcFromAlpha()
        {
            // Fires the Fade_From_Alpha trigger on the Animator attached to this object.
            GetComponent<Animator>().SetTrigger("Fade_From_Alpha");
        }

        private void MoveToTarget()
        {
            // Example: with distance 3 from (0,0), the NPC gets input along the direction each
            // frame. Once it is at least 3 units from the start, the state becomes STOP and the
            // callback runs. Input is zeroed on the next frame by the STOP case.
            if (Vector2.Distance(m_moveToTargetInitPos, m_trans.position) < m_moveToTargetDist)
            {
                m_npcMovement.SetTraditionalInputs(m_moveToTargetDir.x, m_moveToTargetDir.y);
            }
            else
            {
                m_npcState = NpcState.STOP;

                if (moveDistInDirAnimComplete != null)
                {
                    moveDistInDirAnimComplete();
                }
            }
        }
    }
}
