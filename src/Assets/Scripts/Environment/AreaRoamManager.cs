/*
 * Drives the roaming population of one city scene. Pooled anonymous shadows and police shadows
 * appear on random timers, wander and leave. Named characters whose timetable route crosses this
 * scene are created, placed and walked between exits, spawn nodes, houses and interiors. Awake
 * loads the cached pathfinding graph and subscribes the static events that other code raises, and
 * OnDestroy unsubscribes them. Start places characters for the current time and then fills and
 * scatters the shadow pools, while Update spawns more shadows and rechecks every route once a
 * second. Several fields are scratch state that each loop pass overwrites before reading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Unwilling.Character;
using Unwilling.Pathfinder;
using Unwilling.ScriptableObjects;
using Unwilling.Utils;
using Unwilling.Interior;
using Unwilling.Isometric;
using Unwilling.Ink;
using DG.Tweening;
using UnityEngine.SceneManagement;
using Unwilling.Camera;
using Unwilling.Timer;
using Unwilling.Roaming;
using static Unwilling.Isometric.IsoVector2;

namespace Unwilling.Environment
{
    /// <summary>
    /// Scene component whose inspector lists of nodes and interior entries are handed unchanged to
    /// every NPC it creates, so the manager and its NPCs walk the same nodes.
    /// </summary>
    public class AreaRoamManager : MonoBehaviour
    {
        #region Events & Callbacks
        /// <summary>
        /// Completion callback type taken by NPCLeavingInteriorToExterior and invoked once the
        /// character has reached the door of the outermost interior listed in the location.
        /// </summary>
        public delegate void VoidCallback();
        /// <summary>
        /// Static, so every live manager receives it. MakeCharacterNPCDissapear deactivates the
        /// matching character but leaves it in m_npcCharacters, so it is not recreated by the
        /// timetable checks.
        /// </summary>
        public static System.Action<string> EvCharacterDissapears; //Character name
        /// <summary>
        /// Handled by CloseInteriorAndShowExterior. The int indexes m_interiorEntries directly, so
        /// it must be a valid position in this scene's list.
        /// </summary>
        public static System.Action<int> EvHideInterior; // Interior index
        /// <summary>
        /// Handled by RemoveTheInterior, which deactivates the whole entry GameObject instead of
        /// just closing it. Start raises it for index 0 in one scene when the story state and day
        /// match.
        /// </summary>
        public static System.Action<int> EvRemoveInterior; // Interior index
        /// <summary>
        /// Handled by TeleportNPC. The node name is looked up only among m_teleportHelpers, and the
        /// special character name PLAYER moves the player and the camera instead of an NPC.
        /// </summary>
        public static System.Action<string, string> EvTeleportNPC; // Name of character to teleport, node to teleport to
        /// <summary>
        /// Uses the same lookup as EvTeleportNPC, but also switches the moved character back to the
        /// exterior: an NPC gets interior EXTERIOR and Mid-Ground sorting, and the player gets
        /// exterior step sounds.
        /// </summary>
        public static System.Action<string, string> EvTeleportNPCFromInteriorToExterior; // Name of character to teleport, node to teleport to
        /// <summary>
        /// Handled by PlacePlayerAtDoor, which always uses the enter position of
        /// m_interiorEntries[0].
        /// </summary>
        public static System.Action EvPlacePlayerAtDoor;
        /// <summary>
        /// Handled by OpenOtherInterior, which calls ActivateInterior on the first entry and passes
        /// the second index to it.
        /// </summary>
        public static System.Action<int, int> EvOpenInterior; // Index of interior px from where the interior was opened, other interior to open
        /// <summary>
        /// This is a Func, not an Action. If several managers are subscribed, invoking it returns
        /// only the last subscriber's result, which is null when that manager has no character of
        /// that name.
        /// </summary>
        public static System.Func<string, NpcController> EvReturnNpcControllerInScene; // Name of character to access
        #endregion

        #region Roaming Nodes List
        /// <summary>
        /// Passed to every shadow and character through SetCenterNodes, SetExitNodes, SetHouseNodes
        /// and SetInteriorNodes, so editing these lists changes where all NPCs of the scene walk.
        /// </summary>
        [Header("List of nodes")]
        [Tooltip("Node used to Roam Around")]
        [SerializeField]
        List<AreaNode> m_centerNodes = new List<AreaNode>();
        /// <summary>
        /// Exit nodes also serve as entry points. Shadows appear at an unoccupied one, and
        /// GetExitNodeInDirection picks one whose GetNodeDirection matches the direction of a
        /// neighbouring scene.
        /// </summary>
        [Tooltip("Node that indicates where the NPCs can exit the scene")]
        [SerializeField]
        List<AreaNode> m_exitNodes = new List<AreaNode>();
        /// <summary>
        /// Spawn points for characters and shadows. A named node is matched against the second part
        /// of a location string. At scene start only nameless nodes receive regular shadows, and
        /// indices taken by characters are recorded in m_indexWhereNpcHaveAlreadySpawned.
        /// </summary>
        [Tooltip("Nodes where the NPCs and shadows can spawn or travel to with pathfinding")]
        [SerializeField]
        List<AreaNode> m_spawnNodes = new List<AreaNode>();
        /// <summary>
        /// Only searched by TeleportNPC and TeleportNPCFromInteriorToExteriorNode, which match on
        /// node name.
        /// </summary>
        [Tooltip("Nodes used mainly when we need to teleport the player or NPCs around for some missions")]
        [SerializeField]
        List<AreaNode> m_teleportHelpers = new List<AreaNode>();
        /// <summary>
        /// House doors are matched by name against the third part of a HOUSE location and are also
        /// picked at random by shadows. A character comes out of a house facing the opposite of the
        /// node's direction and goes in facing the node's direction.
        /// </summary>
        [Tooltip("Nodes to indicate the existence of doors to go into or from houses.")]
        [SerializeField]
        List<AreaNode> m_npcHouseNodes = new List<AreaNode>();
        /// <summary>
        /// Named spots inside interiors, matched against the node part of an INTERIOR location.
        /// When several nodes share a name, each one moves the character and the last match decides
        /// where it ends up.
        /// </summary>
        [Tooltip("Nodes to postion NPCs at the interiors and also make them Roam")]
        [SerializeField]
        List<AreaNode> m_npcInteriorNodes = new List<AreaNode>();

        /// <summary>
        /// The position of an entry in this list is the interior index written in location strings
        /// and passed by the interior events. In Poor_d3, entries 0 and 1 are the doors that routes
        /// use to cross between the two sides of the scene.
        /// </summary>
        [SerializeField]
        List<InteriorChangeCollider> m_interiorEntries = new List<InteriorChangeCollider>();
        #endregion

        #region Shadows Roaming Parameters
        /// <summary>
        /// Regular shadows form a fixed pool of m_maxConcurrentShadows instances built in
        /// PreLoadShadows. m_currentShadowsInScene is compared against that cap on every frame to
        /// decide whether another inactive shadow may appear.
        /// </summary>
        [Header("Citizens Roaming Setup")]
        //Maximum amount of Shadows that can be active in game
        [Tooltip("Maximum amount of simultaneous shadows in scene")]
        [Range(0, 10)]
        [SerializeField]
        int m_maxConcurrentShadows;

        //Maximum amount of Shadows with threshold when spawned
        [Tooltip("Maximum amount shadows created in the scene")]
        [Range(0, 10)]
        [SerializeField]
        int m_maxShadowsAlreadyInScene;

        //Minimum amount of Shadows with threshold when spawned
        [Tooltip("Minimum amount shadows created in the scene")]
        [Range(0, 10)]
        [SerializeField]
        int m_minShadowsAlreadyInScene;

        //Limits for the range each Shadow can appear
        [Tooltip("Minimum amount of time for a shadow to appear")]
        [Range(1, 60)]
        [SerializeField]
        float m_minTimeForShadowToAppear;
        /// <summary>
        /// Together with the minimum, bounds the float Random.Range that draws each wait. The float
        /// overload includes both ends, so min 5 and max 12 gives any wait from 5 to 12 seconds.
        /// Police shadows reuse the same bounds.
        /// </summary>
        [Tooltip("Maximum amount of time for a shadow to appear")]
        [Range(1, 60)]
        [SerializeField]
        float m_maxTimeForShadowToAppear;
        /// <summary>
        /// Seconds that m_currTimePassed must exceed before CheckIfSpawnShadow may activate the
        /// next shadow. It is drawn in Awake and redrawn after every spawn and reinstatement.
        /// </summary>
        float m_currTimeToWaitForShadow;

        /// <summary>
        /// Compared against an integer roll of 0 to 99, and the exit-node entrance is taken when
        /// the roll is at or above this value. A value of 30 therefore sends 70 of 100 outcomes to
        /// an exit node and 30 to a house door, provided any house node exists.
        /// </summary>
        [Tooltip("Chance for a shadow when it spawns to come from a house")]
        [Range(0, 100)]
        [SerializeField]
        float m_chanceShadowEnterFromHouse;

        //Chance for a shadow to orient his self to go to a house when he dissapears from this place
        [Tooltip("Chance for a shadow when it exits to go into a house")]
        [Range(0, 100)]
        [SerializeField]
        float m_chanceShadowExitIntoHouse;

        /// <summary>
        /// Tested as roll &lt;= chance on a 0 to 99 roll. A value of 30 lets 31 of 100 outcomes
        /// roam, and a value of 0 still roams on a roll of 0. Shadows that do not roam walk to a
        /// house or an exit instead.
        /// </summary>
        [Tooltip("Chance for a shadow when it spawns to go stay Roaming")]
        [Range(0, 100)]
        [SerializeField]
        float m_chanceShadowStaysRoaming;

        // The time since the last shadow was gone
        float m_currTimePassed = 0;

        //Current amount of shadows
        int m_currentShadowsInScene = 0;

        /// <summary>
        /// Prefab that ShadowToInstantiate returns for index 0 and for any index outside 0 to 2.
        /// </summary>
        [SerializeField]
        GameObject m_shadowNpcGameObject;

        /// <summary>
        /// Prefab that ShadowToInstantiate returns for index 1 of its weights.
        /// </summary>
        [SerializeField]
        GameObject m_shadowCentralNpcGameObject;

        /// <summary>
        /// Prefab that ShadowToInstantiate returns for index 2 of its weights.
        /// </summary>
        [SerializeField]
        GameObject m_shadowPoorNpcGameObject;

        /// <summary>
        /// These three weights are passed in this order to RandomExtensions.Choose once per pooled
        /// shadow. The mix of shadow kinds is therefore fixed when PreLoadShadows runs and does not
        /// change while the scene is loaded.
        /// </summary>
        [Header("Citizens Roaming percentages")]
        [Tooltip("Chance for a Rich shadow to Spawn")]
        [Range(0, 100)]
        [SerializeField]
        int m_chanceRichShadowSpawn;

        [Tooltip("Chance for a Central shadow to Spawn")]
        [Range(0, 100)]
        [SerializeField]
        int m_chanceCentralShadowSpawn;

        [Tooltip("Chance for a Poor shadow to Spawn")]
        [Range(0, 100)]
        [SerializeField]
        int m_chancePoorShadowSpawn;

        #endregion

        #region Police Roaming Parameters

        /// <summary>
        /// Police shadows share the spawn timing bounds of regular shadows but have their own cap
        /// and counter. They only exist when m_isExtraPoliceActivated was set in Start.
        /// </summary>
        [Header("Police Roaming Setup")]
        //Maximum amount of Shadows that can be active in game
        [Tooltip("Maximum amount of simultaneous shadows in scene")]
        [Range(0, 10)]
        [SerializeField]
        int m_maxConcurrentPoliceShadows;

        //Maximum amount of Shadows with threshold when spawned
        [Tooltip("Maximum amount shadows created in the scene")]
        [Range(0, 10)]
        [SerializeField]
        int m_maxPoliceShadowsAlreadyInScene;

        //Minimum amount of Shadows with threshold when spawned
        [Tooltip("Minimum amount shadows created in the scene")]
        [Range(0, 10)]
        [SerializeField]
        int m_minPoliceShadowsAlreadyInScene;

        /// <summary>
        /// Instantiated m_maxPoliceShadowsAlreadyInScene times in PreLoadShadows. That value, and
        /// not m_maxConcurrentPoliceShadows, sets the size of the police pool.
        /// </summary>
        [SerializeField]
        GameObject m_shadowPoliceNpcGameObject;

        /// <summary>
        /// True when the story variable read in Start equals policia. It gates police preloading,
        /// police placement at scene start and timed police spawning.
        /// </summary>
        bool m_isExtraPoliceActivated;
        /// <summary>
        /// Starts at 0, so the first police shadow can appear on the second Update after Start:
        /// m_currPoliceTimePassed must first grow above zero. Later waits are drawn from the
        /// regular minimum and maximum.
        /// </summary>
        float m_currTimeToWaitForPoliceShadow;

        /// <summary>
        /// Accumulates Time.deltaTime only on frames when the police spawn condition fails, and
        /// resets to 0 on each police spawn.
        /// </summary>
        float m_currPoliceTimePassed;
        /// <summary>
        /// Compared with m_maxConcurrentPoliceShadows to cap police spawns. It is raised both by
        /// scene-start placement and by timed spawning.
        /// </summary>
        int m_currentPoliceShadowsInScene;

        #endregion

        #region Character Routing Parameters

        /// <summary>
        /// Serialized A* graph cache. Awake installs it as the startup cache of the active
        /// AstarPath and loads it before any NPC of this scene is created or routed.
        /// </summary>
        [SerializeField]
        TextAsset m_quadrantPathfindingCache;

        /// <summary>
        /// City graph of quadrants and their neighbour directions. CityPathfinder uses it for
        /// routes, and GetNodeConectionDirection uses it to find which exit faces a neighbouring
        /// scene.
        /// </summary>
        [SerializeField]
        CityNodesDataSO m_cityNodesDataSO;

        /// <summary>
        /// Index of the first timetable entry still ahead for the character last passed to
        /// GetCurrentCharacterPath. Callers read entry [index] as the destination and [index - 1]
        /// as the current location, so the value must be refreshed for each character before it is
        /// used.
        /// </summary>
        int m_currentTimetableIndex;
        /// <summary>
        /// Game hour copied at the start of FindWhatNPCsAreInThisScene. Both placement methods
        /// compare leave times against this snapshot rather than the live clock.
        /// </summary>
        int m_currentHour;
        /// <summary>
        /// Game minute taken in the same snapshot as m_currentHour.
        /// </summary>
        int m_currentMinute;
        /// <summary>
        /// Routine of the character currently being processed, overwritten on every loop pass.
        /// </summary>
        RoamingNPCDataSO.RoamingNPCData m_routineToCheck;
        /// <summary>
        /// Position of this scene in the current route: 0 means the character starts here, and
        /// Count - 1 means it ends here.
        /// </summary>
        int m_indexOfTheScene;
        /// <summary>
        /// Route length from this scene to the end, counting this scene. It equals the full route
        /// length only when this scene is the first one.
        /// </summary>
        int m_nodesToCross;
        /// <summary>
        /// Minutes after midnight at which the character should set off from this scene. The value
        /// allows 5 minutes for each scene still to cross, plus one.
        /// </summary>
        int m_timeToLeave;
        /// <summary>
        /// Cached scene name, compared against route entries and against the hard-coded scene names
        /// that switch on special behaviour.
        /// </summary>
        string m_currentSceneName;
        /// <summary>
        /// Parent objects created in Awake, under which pooled shadows and created characters are
        /// grouped.
        /// </summary>
        GameObject m_npcShadowsHolder;
        GameObject m_npcCharactersHolder;

        #endregion

        /// <summary>
        /// Starts at 1 so that the first Update already runs the once-a-second character check.
        /// </summary>
        float timerToCheckNpcCharactersEntering = 1;

        /// <summary>
        /// Pool of regular shadows. Inactive members are free slots that spawning reactivates.
        /// </summary>
        private List<NpcRoaming> m_npcShadows = new List<NpcRoaming>();
        /// <summary>
        /// Pool of police shadows, filled only when extra police is active.
        /// </summary>
        private List<NpcRoaming> m_npcPoliceShadows = new List<NpcRoaming>();
        /// <summary>
        /// Every named character this manager has created. Entries are never removed, even when
        /// deactivated, so IsNpcCharacterInTheScene keeps reporting them and they are not created
        /// twice.
        /// </summary>
        private List<NpcRoaming> m_npcCharacters = new List<NpcRoaming>();
        /// <summary>
        /// Indices into m_spawnNodes already taken by characters placed without a specific node.
        /// Scene-start shadows avoid these indices. The list is never cleared, and once it holds as
        /// many entries as there are spawn nodes, characters may take any index again.
        /// </summary>
        private List<int> m_indexWhereNpcHaveAlreadySpawned = new List<int>();

        /// <summary>
        /// Route of the character last handled, as scene names from CityPathfinder. It is null when
        /// the timetable has no previous or no next entry for the current time.
        /// </summary>
        private List<string> m_characterPath = new List<string>();
        /// <summary>
        /// Separator for location strings such as Scene*INTERIOR*0*Node, which are split with
        /// ParseStringWithCustomChar into their parts.
        /// </summary>
        private char m_locationSeparator = '*';

        /// <summary>
        /// Names of characters whose current route includes this scene. FindWhatNPCsAreInThisScene
        /// rebuilds it from scratch, and both placement methods iterate it.
        /// </summary>
        private List<string> m_charactersThatHasToBeInstanced = new List<string>();

        private int m_chanceRichShadowSpawnCache;
        private int m_chanceCentralShadowSpawnCache;
        private int m_chancePoorShadowSpawnCache;

        /// <summary>
        /// Read-only view of m_chanceShadowExitIntoHouse, on the same 0 to 100 scale as the
        /// inspector range.
        /// </summary>
        public float ChanceShadowExitIntoHouse => m_chanceShadowExitIntoHouse;
        #region Setup on Awake() & Start() & Destroy()

        /// <summary>
        /// Setup of pathfinding, events and variables
        /// </summary>
        private void Awake()
        {
            // The cache must be assigned before LoadFromCache reads it. Doing both in Awake means
            // the graph is loaded before Start creates and routes any NPC.
            AstarPath.active.data.file_cachedStartup = m_quadrantPathfindingCache;
            AstarPath.active.data.LoadFromCache();

            // The first shadow wait is drawn here, and later waits are redrawn after each spawn.
            m_currTimeToWaitForShadow = UnityEngine.Random.Range(m_minTimeForShadowToAppear, m_maxTimeForShadowToAppear);

            // New GameObjects are created in the active scene, which need not be the scene of this
            // manager. The two moves below tie the holders to this manager's scene so they unload
            // with it.
            m_npcShadowsHolder = new GameObject("Roaming_Shadows");
            m_npcCharactersHolder = new GameObject("Roaming_Characters");

            SceneManager.MoveGameObjectToScene(m_npcShadowsHolder, gameObject.scene);
            SceneManager.MoveGameObjectToScene(m_npcCharactersHolder, gameObject.scene);

            // Cached because route checks compare scene names every second.
            m_currentSceneName = gameObject.scene.name;

            // Subscribing in Awake makes the handlers exist before any Start runs, including this
            // class's own Start, which may raise EvRemoveInterior.
            EvTeleportNPC += TeleportNPC;
            EvTeleportNPCFromInteriorToExterior += TeleportNPCFromInteriorToExteriorNode;
            EvPlacePlayerAtDoor += PlacePlayerAtDoor;

            EvOpenInterior += OpenOtherInterior;
            EvRemoveInterior += RemoveTheInterior;
            EvHideInterior += CloseInteriorAndShowExterior;

            EvCharacterDissapears += MakeCharacterNPCDissapear;

            EvReturnNpcControllerInScene += ReturnNpcController;
        }

        private void Start()
        {
            // GetVarState is compared through its string form, and any value other than policia
            // leaves extra police off.
            m_isExtraPoliceActivated = InkManager.Instance.GetVarState("wallace_mejorar").ToString() == "policia";

            // Runs before characters are placed, so a removed interior entry is already inactive
            // when placement reads m_interiorEntries.
            CheckIfGilesShopIsOpen();
            // Order matters here. The name list must be filled before
            // CheckPlacesOfNpcsFoundInTheScene reads it. Characters are also placed before
            // shadows, so the spawn indices they take are already recorded when
            // CreateInSceneShadows avoids them.
            FindWhatNPCsAreInThisScene();
            CheckPlacesOfNpcsFoundInTheScene();

            // The whole test is negated: shadows are set up unless all three hold, that is in
            // Rich_a1 on game day 14 once the clock passes 23:00.
            if (!(m_currentSceneName == "Rich_a1" && TimeExtensions.IsCurrentTimeLaterThanCheckTime(23, 0) && GlobalTime.Instance.GameDay == 14))
            {// Police mission G, Last night Gunter is awake, we need to hide the shadows
                // A further story state blocks both preloading and placement. In that state the
                // pools stay empty, so CheckIfSpawnShadow finds nothing to activate for the rest
                // of the scene.
                if (InkManager.Instance.GetVarState("myles_matar_progreso").ToString() != "callejon")
                {
                    // The pools must exist before CreateInSceneShadows runs, because it only
                    // reactivates inactive pool members.
                    PreLoadShadows();
                    CreateInSceneShadows();
                }
            }
        }

        private void Update()
        {
            // The same scene, day and hour test as in Start, re-evaluated every frame. Timed
            // shadow spawning stops as soon as the condition becomes true, while shadows already
            // out stay where they are.
            if (!(m_currentSceneName == "Rich_a1" && TimeExtensions.IsCurrentTimeLaterThanCheckTime(23, 0) && GlobalTime.Instance.GameDay == 14))
            {
                CheckIfSpawnShadow();
                CheckIfSpawnPoliceShadow();
            }
            // The one-second timer advances even while game time is paused. In that case the check
            // is skipped, but the timer still resets.
            timerToCheckNpcCharactersEntering += Time.deltaTime;

            if (timerToCheckNpcCharactersEntering >= 1) // Check every second if there is a NPC Character to instantiate
            {
                if (!GlobalTime.Instance.IsTimePaused)
                {
                    // Refreshes the clock snapshot and the name list first, because
                    // WhereToInstantiateNpcsInTheScene reads both.
                    FindWhatNPCsAreInThisScene();
                    WhereToInstantiateNpcsInTheScene();
                }
                timerToCheckNpcCharactersEntering = 0f;
            }
        }

        private void OnDestroy()
        {
            // The events are static and outlive this object. Without removing the handlers, a
            // later raise would reach a destroyed manager, and reloading the scene would add a
            // second set of handlers.
            EvTeleportNPC -= TeleportNPC;
            EvTeleportNPCFromInteriorToExterior -= TeleportNPCFromInteriorToExteriorNode;
            EvPlacePlayerAtDoor -= PlacePlayerAtDoor;

            EvOpenInterior -= OpenOtherInterior;
            EvRemoveInterior -= RemoveTheInterior;
            EvHideInterior -= CloseInteriorAndShowExterior;

            EvCharacterDissapears -= MakeCharacterNPCDissapear;

            EvReturnNpcControllerInScene -= ReturnNpcController;
        }
        #endregion

        #region Shadow Functions

        /// <summary>
        /// Returns a shadow to the pool. In Central_e4 the shadow is first made transparent with
        /// colliders off, then re-enabled and tweened to full alpha over 0.7 seconds, and each
        /// SpriteRenderer's tween deactivates it when it completes. Elsewhere it is hidden at once.
        /// In both cases the count drops immediately, and the timer restarts so the next spawn
        /// waits a full m_currTimeToWaitForShadow from now.
        /// </summary>
        public void RemoveShadowFromScene(NpcRoaming shadow)
        {
            if (m_currentSceneName == "Central_e4")
            {
                ResetToFadeCharacterColliderAndAlpha(shadow);
                shadow.gameObject.SetActive(true);
                foreach (var collider in shadow.GetComponentsInChildren<Collider2D>())
                {
                    collider.enabled = true;
                }
                foreach (var spriteRender in shadow.GetComponentsInChildren<SpriteRenderer>())
                {
                    spriteRender.DOFade(1, 0.7f).OnComplete(() => shadow.gameObject.SetActive(false));
                }
            }
            else
            {
                shadow.gameObject.SetActive(false);
            }
            
            m_currTimePassed = 0f;

            m_currentShadowsInScene -= 1;
        }
        /// <summary>
        /// Hides a named character but keeps it in m_npcCharacters, so the once-a-second check
        /// still treats it as present and does not create it again.
        /// </summary>
        public void RemoveNpcCharacterFromScene(NpcRoaming character)
        {
            character.GetComponent<NpcController>().StopMovement();
            character.gameObject.SetActive(false);
        }
        /// <summary>
        /// Brings a given shadow back in with the same entrance logic as CheckIfSpawnShadow, but
        /// without checking m_maxConcurrentShadows or the timer. It still adds one to the count,
        /// restarts the timer and draws a new wait.
        /// </summary>
        public void ReinstanceShadow(NpcRoaming character)
        {
            // In Central_e4 the shadow fades from its current alpha to full over 0.7 seconds
            // instead of appearing at once.
            if (m_currentSceneName == "Central_e4")
            {
                character.gameObject.SetActive(true);
                foreach (var collider in character.GetComponentsInChildren<Collider2D>())
                {
                    collider.enabled = true;
                }
                foreach (var spriteRender in character.GetComponentsInChildren<SpriteRenderer>())
                {
                    spriteRender.DOFade(1, 0.7f);
                }
            }
            else
            {
                ResetToOpaqueCharacterColliderAndAlpha(character);
                character.gameObject.SetActive(true);
            }

            bool willShadowRoam = false;

            // Integer Random.Range(0, 100) yields 0 to 99, so the test passes for chance + 1 of
            // 100 outcomes. A chance of 100 always roams.
            willShadowRoam = UnityEngine.Random.Range(0, 100) <= m_chanceShadowStaysRoaming;

            // Exit-node entrance when the roll is at or above m_chanceShadowEnterFromHouse. The
            // house entrance additionally needs at least one house node, and when there is none
            // neither branch positions the shadow.
            if (UnityEngine.Random.Range(0, 100) >= m_chanceShadowEnterFromHouse)
            {
                ResetToOpaqueCharacterColliderAndAlpha(character);

                int i = 0;
                AreaNode entryNode = null;

                // Scans exit nodes cyclically from a random start for one that is not occupied.
                // With 4 nodes and a start of 2, it checks 2 and 3, wraps to 0 and 1, and on
                // returning to 2 with didLoop set it stops, leaving entryNode on node 2 even if
                // that node is occupied.
                int randNodeIndex = UnityEngine.Random.Range(0, m_exitNodes.Count);
                bool didLoop = false;

                int currNodeIndex = randNodeIndex;
                while (i < 1)
                {

                    if (currNodeIndex >= m_exitNodes.Count)
                    {
                        currNodeIndex = 0;
                        didLoop = true;
                    }

                    entryNode = m_exitNodes[currNodeIndex];

                    if (!entryNode.IsNodeOccupied)
                    {
                        i++;
                    }

                    if (randNodeIndex == currNodeIndex && didLoop)
                    {
                        break;
                    }
                    currNodeIndex++;
                }

                // Switched to ROAMING before any destination is set, so the shadow can move right
                // after being placed.
                character.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);

                // Positions are offset by the collider offset so that the collider, not the
                // transform pivot, lands on the node. Most placements in this class follow the
                // same rule.
                character.SetCharacterPosition(entryNode.GetPosition() - (Vector3)character.GetColliderOffset());

                if (willShadowRoam)
                {
                    character.SetRoamState(NpcRoaming.RoamState.ENTER_TO_ROAM);
                }
                else if (m_npcHouseNodes.Count > 0)
                {
                    // A non-roaming shadow picks any house node, occupied or not, walks there with
                    // ENTERING_TO_POINT, and goes in through the door in the callback.
                    entryNode = m_npcHouseNodes[UnityEngine.Random.Range(0, m_npcHouseNodes.Count())];

                    character.SetPointAsDestination(entryNode.GetPosition(), NpcRoaming.RoamState.ENTERING_TO_POINT, "EXTERIOR",
                                                   () =>
                                                   {
                                                       character.EnterHouseOrInterior(entryNode.GetNodeDirection(), "EXTERIOR");
                                                   }
                                              );
                }
            }
            else if (m_npcHouseNodes.Count > 0) // Shadow exits to House
            {
                // House entrance: the shadow starts transparent with colliders off at the door and
                // plays an exit facing away from the door's own direction.
                AreaNode entryNode = null;
                entryNode = m_npcHouseNodes[UnityEngine.Random.Range(0, m_npcHouseNodes.Count())];

                ResetToFadeCharacterColliderAndAlpha(character);

                character.SetCharacterPosition(entryNode.GetPosition() - (Vector3)character.GetColliderOffset());

                character.ExitHouseOrInteriorToExterior(IsoVector2.GetOppositeDir(entryNode.GetNodeDirection()),
                    () =>
                    {
                        // Decided only after the door exit has finished, using the roll taken
                        // before it started.
                        if (willShadowRoam)
                        {
                            character.SetRoamState(NpcRoaming.RoamState.ENTER_TO_ROAM);
                        }
                        else
                        {
                            int i = 0;

                            int randNodeIndex = UnityEngine.Random.Range(0, m_exitNodes.Count);
                            bool didLoop = false;
                            int currNodeIndex = randNodeIndex;

                            // Same cyclic search as above, but here the wrap check runs before the
                            // node is read. When all exits are occupied, entryNode is therefore
                            // the node before the start: a start of 2 with 4 nodes gives node 1.
                            while (i < 1)
                            {
                                
                                if (currNodeIndex >= m_exitNodes.Count)
                                {
                                    currNodeIndex = 0;
                                    didLoop = true;
                                }

                                if (randNodeIndex == currNodeIndex && didLoop)
                                {
                                    break;
                                }

                                entryNode = m_exitNodes[currNodeIndex];

                                if (!entryNode.IsNodeOccupied)
                                {
                                    i++;
                                }

                                currNodeIndex++;
                            }

                            character.SetPointAsDestination(entryNode.GetPosition(), NpcRoaming.RoamState.EXITING_TO_POINT, "EXTERIOR");
                        }
                    });
            }
            // Counted immediately, even though a shadow coming out of a house is still playing its
            // door exit.
            m_currentShadowsInScene += 1;

            m_currTimePassed = 0f;
            m_currTimeToWaitForShadow = UnityEngine.Random.Range(m_minTimeForShadowToAppear, m_maxTimeForShadowToAppear);
        }

        #endregion

        #region Character Routine Functions

        /// <summary>
        /// Rebuilds m_charactersThatHasToBeInstanced. For every roaming prefab known to
        /// RoamingDataManager, it resolves the active routine, gets the route between the previous
        /// and the next timetable entries, and keeps the name when that route passes through this
        /// scene. Characters without a current route are skipped. It also takes the hour and minute
        /// snapshot that the leave-time checks use.
        /// </summary>
        private void FindWhatNPCsAreInThisScene()
        {
            m_currentHour = GlobalTime.Instance.GameHours;
            m_currentMinute = GlobalTime.Instance.GameMinutes;
            m_charactersThatHasToBeInstanced.Clear();

            foreach (var npcPrefab in RoamingDataManager.Instance.NpcPrefabsData)
            {
                m_routineToCheck = RoamingDataManager.Instance.GetCharacterRoutineData(RoamingDataManager.Instance.GetCharacterActiveRoamData(npcPrefab.name));
                // Also sets m_currentTimetableIndex for this character as a side effect.
                m_characterPath = GetCurrentCharacterPath(npcPrefab.name);

                if (m_characterPath != null)
                {
                    if (m_characterPath.Contains(m_currentSceneName))
                    {
                        m_charactersThatHasToBeInstanced.Add(npcPrefab.name);
                    }
                }
            }
        }

        /// <summary>
        /// Placement at scene start. For each routed character not yet created, the leave time
        /// decides whether it appears already leaving, arriving from a neighbour, passing through,
        /// or waiting at its current location, and it is created accordingly. Characters already
        /// present are left untouched.
        /// </summary>
        private void CheckPlacesOfNpcsFoundInTheScene()
        {
            foreach (var npcNameInScene in m_charactersThatHasToBeInstanced)
            {
                m_routineToCheck = RoamingDataManager.Instance.GetCharacterRoutineData(RoamingDataManager.Instance.GetCharacterActiveRoamData(npcNameInScene));
                // Must run before the m_currentTimetableIndex reads below, because it recomputes
                // that index for this character.
                m_characterPath = GetCurrentCharacterPath(npcNameInScene);

                if (m_characterPath != null)
                {
                    // Names come from FindWhatNPCsAreInThisScene, which kept only routes
                    // containing this scene, so this index points into the route.
                    m_indexOfTheScene = m_characterPath.IndexOf(m_currentSceneName);
                    m_nodesToCross = m_characterPath.Count - m_indexOfTheScene;
                    // Worked example: the next entry is at 10:30 (630 minutes) and the route has
                    // three scenes with this one first, so m_nodesToCross is 3. The leave time is
                    // then 630 - 15 - 1 = 614, which is 10:14.
                    m_timeToLeave = (m_routineToCheck.hoursAndLocations[m_currentTimetableIndex].hour * 60 + m_routineToCheck.hoursAndLocations[m_currentTimetableIndex].minute) - (m_nodesToCross * 5) - 1;
                    // A next entry before 04:00, seen from 19:00 or later, lies after midnight.
                    // For a next entry at 00:10 with two scenes to cross, 10 - 10 - 1 = -1 becomes
                    // 1439, that is 23:59. The threshold here is 19, while
                    // WhereToInstantiateNpcsInTheScene uses 22.
                    if (m_routineToCheck.hoursAndLocations[m_currentTimetableIndex].hour < 4 && m_currentHour >= 19)
                    { // For daytimes that has 0, 1, 2, 3 as hours take into account that the time difference is larger than 24*60
                        m_timeToLeave = 1440 + m_timeToLeave;
                    }

                    // The current location is the previous timetable entry, because
                    // m_currentTimetableIndex points at the next one. Its first part is the scene
                    // where the character is waiting.
                    string[] currentLocationStringParsed = m_routineToCheck.hoursAndLocations[m_currentTimetableIndex - 1].location.ParseStringWithCustomChar(m_locationSeparator, true);

                    // Leave window: the clock is 0 to 3 minutes past the leave time. With a leave
                    // time of 614, clock values 614 to 617 (10:14 to 10:17) take this branch.
                    if (m_timeToLeave - (m_currentHour * 60 + m_currentMinute) <= 0 && m_timeToLeave - (m_currentHour * 60 + m_currentMinute) > -4)
                    {// If we are to leave the location
                        if (!IsNpcCharacterInTheScene(npcNameInScene))
                        {
                            // When the index is 0, m_nodesToCross equals the route length, so this
                            // condition holds exactly when this scene starts the route.
                            if ((m_indexOfTheScene == 0 && m_characterPath.Count == 1) || m_indexOfTheScene == 0 && m_nodesToCross != 1) // we are in the node where we need to go to
                            {
                                // Start and end in the same scene: the direction from a scene to
                                // itself is IsoDir.Zero, so GetExitNodeInDirection yields null and
                                // the character only receives the next location to walk to.
                                if (m_characterPath.Count == 1)
                                {
                                    CreateNpcCharacterInScene(npcNameInScene, m_routineToCheck.hoursAndLocations[m_currentTimetableIndex - 1].location, GetExitNodeInDirection(GetNodeConectionDirection(m_currentSceneName, m_characterPath[m_indexOfTheScene])), m_routineToCheck.hoursAndLocations[m_currentTimetableIndex].location);
                                }
                                else
                                {
                                    // Leaving towards the next scene on the route: the node to go
                                    // to is an exit facing that neighbour.
                                    CreateNpcCharacterInScene(npcNameInScene, m_routineToCheck.hoursAndLocations[m_currentTimetableIndex - 1].location, GetExitNodeInDirection(GetNodeConectionDirection(m_currentSceneName, m_characterPath[m_indexOfTheScene + 1])));
                                }

                            }
                            else if (m_indexOfTheScene == m_characterPath.Count - 1 && m_characterPath.Count != 1)// we are in the last node of the character path TRANSITIONING
                            {
                                // Arriving from the previous scene: the character is created at
                                // the exit facing the scene it came from and walks to its next
                                // location.
                                CreateNpcCharacterEnteringInScene(npcNameInScene, m_routineToCheck.hoursAndLocations[m_currentTimetableIndex].location, IsoDir.Zero, GetNodeConectionDirection(m_currentSceneName, m_characterPath[m_indexOfTheScene - 1]), false);
                            }
                            else if (m_characterPath.Count >= 3) // we are in the middle of the character path TRANSITIONING
                            {
                                // Passing through: the route entry is a bare scene name, so
                                // CreateNpcCharacterInScene treats it as a one-part location,
                                // drops the character at a free spawn node, and sends it to the
                                // exit facing the following scene.
                                CreateNpcCharacterInScene(npcNameInScene, m_characterPath[m_indexOfTheScene], GetExitNodeInDirection(GetNodeConectionDirection(m_currentSceneName, m_characterPath[m_indexOfTheScene + 1])));

                            }
                        }     
                    }
                    else if (m_timeToLeave - (m_currentHour * 60 + m_currentMinute) >= -3 && !IsNpcCharacterInTheScene(npcNameInScene) && currentLocationStringParsed[0] == m_currentSceneName)
                    {// We are staying around, lets put them in the last position they where
                        // Reached when the leave time is still ahead (a difference above 0), the
                        // character is absent and its current location is in this scene. It is
                        // recreated where the previous entry put it, with no destination, so it
                        // stays there.
                        CreateNpcCharacterInScene(npcNameInScene, m_routineToCheck.hoursAndLocations[m_currentTimetableIndex - 1].location, null);
                    }
                }
                
            }
        }

        /// <summary>
        /// Instantiates a named character and puts it into the state given by locationNotParsed,
        /// the location it occupies now. NodeToGo is an exit to walk to afterwards, and
        /// locationToGoNotParsed is a location in this scene to walk to; when both are null the
        /// character stays put. Location strings split on '*' into scene, kind (INTERIOR, HOUSE,
        /// SIT or a spawn node name) and further parts, and a single part means any free spawn
        /// node. Every path ends by parenting the character and adding it to m_npcCharacters.
        /// </summary>
        private void CreateNpcCharacterInScene(string charName, string locationNotParsed = null, AreaNode NodeToGo = null, string locationToGoNotParsed = null)
        {
            NpcRoaming charInstance = Instantiate(RoamingDataManager.Instance.GetCharacterNpcPrefab(charName), Vector3.zero, Quaternion.identity).GetComponent<NpcRoaming>();

            // Characters get the same node lists as shadows. The interior to roam defaults to 0
            // until a location sets another one.
            charInstance.SetAreaRoamManager(this);

            charInstance.SetCenterNodes(m_centerNodes);
            charInstance.SetExitNodes(m_exitNodes);
            charInstance.SetHouseNodes(m_npcHouseNodes);
            charInstance.SetInteriorNodes(m_npcInteriorNodes);

            charInstance.SetInteriorToRoam(0);

            string[] locationStringParsed = locationNotParsed.ParseStringWithCustomChar(m_locationSeparator, true);

            if (locationStringParsed.Length > 1)
            {
                // Characters with a specific location start in STOP. Only the branches that send
                // them walking switch them to ROAMING.
                charInstance.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.STOP);

                switch (locationStringParsed[1])
                {
                    // INTERIOR location: part 2 is the index into m_interiorEntries, part 3 is a
                    // node name, WALK or ROAM, and any later parts continue a walk through further
                    // interiors.
                    case "INTERIOR":
                        if (NodeToGo != null || locationToGoNotParsed != null)
                        {


                            // Starts invisible and without colliders, since the character is about
                            // to come out through a door.
                            ResetToFadeCharacterColliderAndAlpha(charInstance);

                            // Poor_d3 only: when the exit faces SE, the character comes out
                            // through entry 0, and for any other exit it uses entry 1.
                            if (m_currentSceneName == "Poor_d3" && NodeToGo != null && NodeToGo.GetNodeDirection() == IsoDir.SE)
                            {
                                charInstance.SetCharacterPosition(m_interiorEntries[0].GetEnterPosition() - (Vector3)charInstance.GetColliderOffset());
                                charInstance.ExitHouseOrInteriorToExterior(m_interiorEntries[0].GetExitDirection(),
                                                                            () =>
                                                                            {
                                                                                if (locationToGoNotParsed != null)
                                                                                {
                                                                                    NPCEntersSameScene(charInstance, locationToGoNotParsed);
                                                                                }
                                                                                else
                                                                                {
                                                                                    charInstance.SetPointAsDestination(NodeToGo.GetPosition(), NpcRoaming.RoamState.EXITING_TO_POINT, locationStringParsed[1]);

                                                                                }
                                                                            }
                                                                           );
                            }
                            else if (m_currentSceneName == "Poor_d3" && NodeToGo != null && NodeToGo.GetNodeDirection() != IsoDir.SE)
                            {
                                charInstance.SetCharacterPosition(m_interiorEntries[1].GetEnterPosition() - (Vector3)charInstance.GetColliderOffset());
                                charInstance.ExitHouseOrInteriorToExterior(m_interiorEntries[1].GetExitDirection(),
                                                                            () =>
                                                                            {
                                                                                if (locationToGoNotParsed != null)
                                                                                {
                                                                                    NPCEntersSameScene(charInstance, locationToGoNotParsed);
                                                                                }
                                                                                else
                                                                                {
                                                                                    charInstance.SetPointAsDestination(NodeToGo.GetPosition(), NpcRoaming.RoamState.EXITING_TO_POINT, locationStringParsed[1]);
                                                                                }
                                                                            }
                                                                           );
                            }
                            
                            else if(locationToGoNotParsed != null)
                            {
                                // Only a destination in this scene is given, so the character
                                // starts at the enter position of its current interior entry (part
                                // 2).
                                charInstance.SetCharacterPosition(m_interiorEntries[Convert.ToInt16(locationStringParsed[2])].GetEnterPosition() - (Vector3)charInstance.GetColliderOffset());
                                string[] locationToGoStringParsed = locationToGoNotParsed.ParseStringWithCustomChar(m_locationSeparator, true);

                                string placeToSpawn = null;
                                string MLInteriorToRoam = null;

                                // When the destination is also an interior, the character is
                                // placed directly at its interior node inside instead of playing
                                // the door.
                                if(locationToGoStringParsed.Length > 1)
                                {
                                    switch (locationToGoStringParsed[1])
                                    {
                                        case "INTERIOR":
                                            // Named node: the interior to roam is read from the
                                            // second-to-last part, and locations with more than
                                            // four parts also start interior roaming.
                                            if (locationStringParsed[3] != "WALK")
                                            {
                                                placeToSpawn = locationStringParsed[3];
                                                MLInteriorToRoam = m_interiorEntries[Convert.ToInt16(locationStringParsed[2])].GetInteriorNameWhenCharacterSpawns();
                                                charInstance.SetInteriorToRoam(Convert.ToInt16(locationStringParsed[locationStringParsed.Length - 2]));

                                                if (locationStringParsed.Length > 4)
                                                {
                                                    charInstance.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);
                                                    charInstance.SetRoamState(NpcRoaming.RoamState.ROAMING_INTERIOR);
                                                }
                                            }
                                            else
                                            {
                                                // A WALK chain ends in the target node, and the
                                                // interior index comes before it; parity picks the
                                                // part. With 6 parts the index is part 4, and with 5
                                                // parts it is part 2.
                                                placeToSpawn = locationStringParsed[locationStringParsed.Length-1];

                                                if (locationStringParsed.Length % 2 == 0)
                                                {
                                                    charInstance.SetInteriorToRoam(Convert.ToInt16(locationStringParsed[locationStringParsed.Length - 2]));
                                                    MLInteriorToRoam = m_interiorEntries[Convert.ToInt16(locationStringParsed[locationStringParsed.Length - 2])].GetInteriorNameWhenCharacterSpawns();
                                                }
                                                else
                                                {
                                                    charInstance.SetInteriorToRoam(Convert.ToInt16(locationStringParsed[locationStringParsed.Length - 3]));
                                                    MLInteriorToRoam = m_interiorEntries[Convert.ToInt16(locationStringParsed[locationStringParsed.Length - 3])].GetInteriorNameWhenCharacterSpawns();
                                                }
                                                
                                            }

                                            // Every interior node with the wanted name moves the
                                            // character, turns it and sets its interior, and
                                            // EvCharacterHasMoved is raised after each move.
                                            foreach (var nodeToSpawn in m_npcInteriorNodes.Where(nodeToSpawn => nodeToSpawn.GetNodeName() == placeToSpawn))
                                            {
                                                charInstance.SetCharacterPosition(nodeToSpawn.GetPosition() - (Vector3)charInstance.GetColliderOffset());
                                                charInstance.GetComponent<NpcController>().LookInTheDirection(nodeToSpawn.GetNodeDirection()); // Turn around the character
                                                charInstance.SetInterior(MLInteriorToRoam);
                                                InteriorChangeCollider.EvCharacterHasMoved();
                                            }

                                            if (locationToGoNotParsed != null)
                                            {
                                                NPCEntersSameScene(charInstance, locationToGoNotParsed);
                                            }
                                            else
                                            {
                                                charInstance.SetPointAsDestination(NodeToGo.GetPosition(), NpcRoaming.RoamState.EXITING_TO_POINT, locationStringParsed[1]);
                                            }

                                            break;
                                        // Any other destination kind: the character plays the exit
                                        // from its current interior door and then walks on.
                                        case "HOUSE":
                                        default:
                                            charInstance.ExitHouseOrInteriorToExterior(m_interiorEntries[Convert.ToInt16(locationStringParsed[2])].GetExitDirection(),
                                                                                       () =>
                                                                                       {
                                                                                           if (locationToGoNotParsed != null)
                                                                                           {
                                                                                               NPCEntersSameScene(charInstance, locationToGoNotParsed);
                                                                                            }
                                                                                           else
                                                                                           {
                                                                                               charInstance.SetPointAsDestination(NodeToGo.GetPosition(), NpcRoaming.RoamState.EXITING_TO_POINT, locationStringParsed[1]);
                                                                                           }
                                                                                       }
                                                                                      );
                                            break;
                                    }
                                }
                                else
                                {
                                    // One-part destination: the character plays the same door
                                    // exit, after which NPCEntersSameScene sets it roaming.
                                    charInstance.ExitHouseOrInteriorToExterior(m_interiorEntries[Convert.ToInt16(locationStringParsed[2])].GetExitDirection(),
                                                                               () =>
                                                                               {
                                                                                   if (locationToGoNotParsed != null)
                                                                                   {
                                                                                       NPCEntersSameScene(charInstance, locationToGoNotParsed);
                                                                                   }
                                                                                   else
                                                                                   {
                                                                                       charInstance.SetPointAsDestination(NodeToGo.GetPosition(), NpcRoaming.RoamState.EXITING_TO_POINT, locationStringParsed[1]);
                                                                                   }
                                                                               }
                                                                              );
                                }

                                
                            }
                        }
                        else if(NodeToGo == null && locationToGoNotParsed == null)
                        {
                            // No movement at all: the character is hidden inside the interior,
                            // with colliders off, fully transparent and on the MG_Interior sorting
                            // layer. It is then placed at its node or set roaming there.
                            foreach (var collider in charInstance.GetComponentsInChildren<Collider2D>())
                            {
                                collider.enabled = false;
                            }
                            foreach (var spriteRenderer in charInstance.GetComponentsInChildren<SpriteRenderer>())
                            {
                                spriteRenderer.color = new Color(1, 1, 1, 0);
                                spriteRenderer.sortingLayerName = "MG_Interior";
                            }

                            

                            string placeToSpawn = null;
                            string MLInteriorToRoam = null;

                            charInstance.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.STOP);

                            if (locationStringParsed[3] != "WALK")
                            {
                                placeToSpawn = locationStringParsed[3];
                                MLInteriorToRoam = m_interiorEntries[Convert.ToInt16(locationStringParsed[2])].GetInteriorNameWhenCharacterSpawns();
                                charInstance.SetInteriorToRoam(Convert.ToInt16(locationStringParsed[locationStringParsed.Length - 2]));
                                
                                if (locationStringParsed.Length > 4)
                                {
                                    charInstance.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);
                                    charInstance.SetRoamState(NpcRoaming.RoamState.ROAMING_INTERIOR);
                                }
                            }
                            else
                            {
                                // For WALK the last part is where the character ends up, either a
                                // node name or ROAM.
                                placeToSpawn = locationStringParsed[locationStringParsed.Length - 1];

                                if (locationStringParsed.Length % 2 == 0)
                                {
                                    charInstance.SetInteriorToRoam(Convert.ToInt16(locationStringParsed[locationStringParsed.Length - 2]));
                                    MLInteriorToRoam = m_interiorEntries[Convert.ToInt16(locationStringParsed[locationStringParsed.Length - 2])].GetInteriorNameWhenCharacterSpawns();
                                }
                                else
                                {
                                    charInstance.SetInteriorToRoam(Convert.ToInt16(locationStringParsed[locationStringParsed.Length - 3]));
                                    MLInteriorToRoam = m_interiorEntries[Convert.ToInt16(locationStringParsed[locationStringParsed.Length - 3])].GetInteriorNameWhenCharacterSpawns();
                                }

                            }

                            // ROAM as the spawn place means no fixed node: the character is put at
                            // the exit position of the interior entry and roams inside it.
                            if (placeToSpawn != "ROAM")
                            {
                                bool nodeHasBeenFound = false;

                                foreach (var nodeToSpawn in m_npcInteriorNodes.Where(nodeToSpawn => nodeToSpawn.GetNodeName() == placeToSpawn))
                                {

                                    charInstance.SetCharacterPosition(nodeToSpawn.GetPosition() - (Vector3)charInstance.GetColliderOffset());
                                    charInstance.GetComponent<NpcController>().LookInTheDirection(nodeToSpawn.GetNodeDirection()); // Turn around the character
                                    charInstance.SetInterior(MLInteriorToRoam);
                                    InteriorChangeCollider.EvCharacterHasMoved();

                                    nodeHasBeenFound = true;
                                }

                                // When no interior node matches the name, the character stays at
                                // the origin where it was instantiated, and the missing name is
                                // logged.
                                if (!nodeHasBeenFound)
                                {
                                    Debug.LogError("No ha encontrado el nodo seleccionado " + placeToSpawn);
                                }
                            }
                            else
                            {
                                // For ROAM locations the second-to-last part is the interior
                                // index: Scene*INTERIOR*0*ROAM has 4 parts, so part 2 is read and
                                // the entry is 0.
                                charInstance.SetCharacterPosition(m_interiorEntries[Convert.ToInt16(locationStringParsed[locationStringParsed.Length - 2])].GetExitPosition() - (Vector3)charInstance.GetColliderOffset());
                                charInstance.SetInterior(MLInteriorToRoam);
                                charInstance.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);
                                charInstance.SetRoamState(NpcRoaming.RoamState.ROAMING_INTERIOR, true);
                            }
                        }
                        break;
                    // HOUSE location: part 2 names a house door node. Only when there is somewhere
                    // to go does the character appear at that door and play its exit. Otherwise it
                    // stays stopped where it was instantiated.
                    case "HOUSE":
                        if (NodeToGo != null || locationToGoNotParsed != null)
                        {
                            ResetToFadeCharacterColliderAndAlpha(charInstance);
                            foreach (var nodeToSpawn in m_npcHouseNodes.Where(nodeToSpawn => nodeToSpawn.GetNodeName() == locationStringParsed[2]))
                            {
                                charInstance.SetCharacterPosition(nodeToSpawn.GetPosition() - (Vector3)charInstance.GetColliderOffset());
                                charInstance.GetComponent<NpcController>().LookInTheDirection(nodeToSpawn.GetNodeDirection()); // Turn around the character
                                charInstance.ExitHouseOrInteriorToExterior(IsoVector2.GetOppositeDir(nodeToSpawn.GetNodeDirection()),
                                                                           () =>
                                                                           {
                                                                               if (locationToGoNotParsed != null)
                                                                               {
                                                                                   NPCEntersSameScene(charInstance, locationToGoNotParsed);
                                                                               }
                                                                               else
                                                                               {
                                                                                   charInstance.SetPointAsDestination(NodeToGo.GetPosition(), NpcRoaming.RoamState.EXITING_TO_POINT, locationStringParsed[1]);
                                                                               }
                                                                           }
                                                                              );
                            }

                        }
                        break;
                    // SIT leaves the character stopped where it was instantiated.
                    case "SIT":
                        break;
                    // Any other kind is a spawn node name: the character stands there facing the
                    // node's direction. With a destination, it is then set roaming towards it.
                    default:
                        foreach (var nodeToSpawn in m_spawnNodes.Where(nodeToSpawn => nodeToSpawn.GetNodeName() == locationStringParsed[1]))
                        {
                            charInstance.SetCharacterPosition(nodeToSpawn.GetPosition() - (Vector3)charInstance.GetColliderOffset());
                            charInstance.GetComponent<NpcController>().LookInTheDirection(nodeToSpawn.GetNodeDirection()); // Turn around the character
                            charInstance.SetRoamState(NpcRoaming.RoamState.STANDING);
                        }

                        if (locationToGoNotParsed != null)
                        {
                            NPCEntersSameScene(charInstance, locationToGoNotParsed);
                            charInstance.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);
                        }
                        break;
                }

            }
            else
            {
                // One-part location: the character may appear at any spawn node. The scan starts
                // at a random index and wraps around. An index already in
                // m_indexWhereNpcHaveAlreadySpawned is skipped unless every index is taken, and
                // the chosen index is recorded so shadows and later characters avoid it.
                int i = 0;

                int randNodeIndex = UnityEngine.Random.Range(0, m_spawnNodes.Count);
                int currNodeIndex = randNodeIndex;

                while (i < 1)
                {

                    if (currNodeIndex >= m_spawnNodes.Count)
                    {
                        currNodeIndex = 0;
                    }

                    if (!m_indexWhereNpcHaveAlreadySpawned.Contains(currNodeIndex) || m_indexWhereNpcHaveAlreadySpawned.Count >= m_spawnNodes.Count)
                    {
                        charInstance.SetCharacterPosition(m_spawnNodes[currNodeIndex].transform.position - (Vector3)charInstance.GetColliderOffset());
                        charInstance.GetComponent<NpcController>().LookInTheDirection(m_spawnNodes[currNodeIndex].GetNodeDirection());
                        m_indexWhereNpcHaveAlreadySpawned.Add(currNodeIndex);

                        if (locationToGoNotParsed != null)
                        {
                            NPCEntersSameScene(charInstance, locationToGoNotParsed);
                        }
                        else if (NodeToGo != null)
                        {
                            // Poor_d3 with an exit facing SE: the character walks to entry 1, goes
                            // through it, is put at its exit position, and then goes out through
                            // entry 0 and on to Poor_e3. The fixed parts {Poor_d3, INTERIOR, 0}
                            // make NPCLeavingInteriorToExterior walk straight to the exit of entry
                            // 0.
                            if (m_currentSceneName == "Poor_d3" && NodeToGo.GetNodeDirection() == IsoDir.SE)
                            {
                                charInstance.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);

                                charInstance.SetPointAsDestination(m_interiorEntries[1].GetEnterPosition(), NpcRoaming.RoamState.ENTERING_TO_POINT, "EXTERIOR",
                                                                        () =>
                                                                        {
                                                                            charInstance.EnterHouseOrInterior(m_interiorEntries[1].GetEnterDirection(), m_interiorEntries[1].GetInteriorStringWhenEntering(),
                                                                                                            () =>
                                                                                                            {
                                                                                                                string[] locationStringParsedTemp = {
                                                                                                                    "Poor_d3",
                                                                                                                    "INTERIOR",
                                                                                                                    "0"
                                                                                                                };

                                                                                                                charInstance.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);
                                                                                                                charInstance.SetCharacterPosition(m_interiorEntries[1].GetExitPosition() - (Vector3)charInstance.GetColliderOffset());

                                                                                                                NPCLeavingInteriorToExterior(charInstance, locationStringParsedTemp, 3,
                                                                                                                    () =>
                                                                                                                    {
                                                                                                                        charInstance.ExitHouseOrInteriorToExterior(m_interiorEntries[0].GetExitDirection(),
                                                                                                                            () =>
                                                                                                                            {

                                                                                                                                NPCLeavingTheScene(charInstance, "Poor_e3");
                                                                                                                            }

                                                                                                                        );
                                                                                                                    }

                                                                                                                );
                                                                                                            }
                                                                                                        );
                                                                        }
                                                                   );
                            }
                            else
                            {
                                charInstance.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);
                                // Any other exit is walked to directly with EXITING_TO_POINT.
                                charInstance.SetPointAsDestination(NodeToGo.transform.position, NpcRoaming.RoamState.EXITING_TO_POINT, "EXTERIOR");
                            }
                            
                        }
                        else
                        {
                            // With no target at all, the character roams without end.
                            charInstance.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);
                            charInstance.SetRoamState(NpcRoaming.RoamState.ROAMING_INFINITE);
                        }

                        // The loop ends after one placement. When every index is taken, the first
                        // index checked is used.
                        i += 1;

                    }
                    currNodeIndex++;
                }
            }

            charInstance.transform.parent = m_npcCharactersHolder.transform;
            m_npcCharacters.Add(charInstance);
        }

        /// <summary>
        /// Runs every second from Update. For each routed character it recomputes the leave time,
        /// and only inside the leave window does it act. It either sends a present character off
        /// (out of an interior, a house or a spawn point, to another room, or to the exit towards
        /// the next scene) or creates a character that should be arriving or passing through.
        /// Outside the window it changes nothing.
        /// </summary>
        private void WhereToInstantiateNpcsInTheScene()
        {
            foreach (var npcNameInScene in m_charactersThatHasToBeInstanced)
            {
                m_routineToCheck = RoamingDataManager.Instance.GetCharacterRoutineData(RoamingDataManager.Instance.GetCharacterActiveRoamData(npcNameInScene));
                // Kept in a local rather than m_characterPath because the completion lambdas below
                // capture it and run after the loop has moved on.
                List<string> characterPath = GetCurrentCharacterPath(npcNameInScene);
                m_indexOfTheScene = characterPath.IndexOf(m_currentSceneName);
                m_nodesToCross = characterPath.Count - m_indexOfTheScene;
                m_timeToLeave = 0;
                m_timeToLeave = (m_routineToCheck.hoursAndLocations[m_currentTimetableIndex].hour * 60 + m_routineToCheck.hoursAndLocations[m_currentTimetableIndex].minute) - (m_nodesToCross * 5) - 1;
                // Same midnight rule as in CheckPlacesOfNpcsFoundInTheScene, but applied only from
                // 22:00 on.
                if (m_routineToCheck.hoursAndLocations[m_currentTimetableIndex].hour < 4 && m_currentHour >= 22)
                { // For daytimes that has 0, 1, 2, 3 as hours take into account that the time difference is larger than 24*60
                    m_timeToLeave = 1440 + m_timeToLeave;
                }

                // Here the window is 0 to 2 minutes past the leave time, so for a leave time of
                // 614 the clock values are 614 to 616. That is one minute shorter than at scene
                // start.
                if (m_timeToLeave - (m_currentHour * 60 + m_currentMinute) <= 0 && m_timeToLeave - (m_currentHour * 60 + m_currentMinute) > -3)
                {// If we are to leave the location
                    // The current location (previous entry) says where the character is now, and
                    // the next location says where it must end up.
                    string[] currentLocationStringParsed = m_routineToCheck.hoursAndLocations[m_currentTimetableIndex - 1].location.ParseStringWithCustomChar(m_locationSeparator, true);
                    string[] locationToGoStringParsed = m_routineToCheck.hoursAndLocations[m_currentTimetableIndex].location.ParseStringWithCustomChar(m_locationSeparator, true);

                    // This scene starts the route and the two timetable locations differ.
                    // Identical locations leave nothing to do.
                    if (m_nodesToCross == characterPath.Count && (characterPath.Count == 1 || m_nodesToCross != 1) && m_routineToCheck.hoursAndLocations[m_currentTimetableIndex - 1].location != m_routineToCheck.hoursAndLocations[m_currentTimetableIndex].location)
                    { // we are in the node where we need to go to

                        // Only a present character that is not already EXITING_TO_POINT is sent,
                        // so repeated checks inside the window do not restart its walk.
                        if (IsNpcCharacterInTheScene(npcNameInScene) && !IsNpcCharacterLeavingTheScene(GetNpcCharacter(npcNameInScene)))
                        {
                            

                            NpcRoaming characterToLeave = GetNpcCharacter(npcNameInScene);
                            NpcController characterToLeaveControler = characterToLeave.GetComponent<NpcController>();
                            // Cached into locals because the door callbacks run later, when
                            // m_routineToCheck and m_indexOfTheScene may already belong to another
                            // character.
                            string locationToCache = m_routineToCheck.hoursAndLocations[m_currentTimetableIndex].location;
                            int cachedSceneIndex = m_indexOfTheScene;


                            // More than two parts means the character is inside an interior or a
                            // house.
                            if (currentLocationStringParsed.Length > 2)
                            {
                                if(currentLocationStringParsed[1] == "INTERIOR")
                                {
                                    // Only characters standing still or roaming the interior are
                                    // moved, so one that is already walking is left to finish.
                                    if (characterToLeaveControler.GetNpcState() == NpcController.NpcState.STOP || characterToLeave.GetRoamState() == NpcRoaming.RoamState.ROAMING_INTERIOR)
                                    {
                                        
                                        // A character standing at a named node is put straight on
                                        // the entry's enter position and plays the exit from that
                                        // door, skipping the walk to it.
                                        if (currentLocationStringParsed[3] != "WALK" && currentLocationStringParsed[3] != "ROAM")
                                        {
                                            
                                            characterToLeave.transform.position = m_interiorEntries[Convert.ToInt16(currentLocationStringParsed[2])].GetEnterPosition() - (Vector3)characterToLeave.GetColliderOffset();
                                            characterToLeave.SetRoamState(NpcRoaming.RoamState.ENTERING_TO_POINT);
                                            characterToLeave.ExitHouseOrInteriorToExterior(m_interiorEntries[Convert.ToInt16(currentLocationStringParsed[2])].GetExitDirection(),
                                                    () =>
                                                    {
                                                        if (characterPath.Count == 1)
                                                        {// HERE THE CHARACTER SPAWNS AND ENDS UP BEING IN A ROOM
                                                            NPCEntersSameScene(characterToLeave, locationToCache);
                                                        }
                                                        else
                                                        {
                                                            NPCLeavingTheScene(characterToLeave, characterPath[cachedSceneIndex + 1]);
                                                        }
                                                    }
                                                );
                                        }
                                        else if(m_currentSceneName == "Poor_d3")
                                        {
                                            // Poor_d3 with a WALK or ROAM location: the door to
                                            // leave by is entry 0 when the next scene lies SE, and
                                            // entry 1 when the route stays in this scene or heads
                                            // elsewhere.
                                            string[] locationHelper = { "AS"};
                                            if (characterPath.Count == 1)
                                            {
                                                locationHelper = new string[] { "Poor_d3", "INTERIOR", "1" };
                                            }
                                            else if (GetNodeConectionDirection(m_currentSceneName, characterPath[cachedSceneIndex + 1]) == IsoDir.SE)
                                            {
                                                locationHelper = new string[] { "Poor_d3", "INTERIOR", "0" };
                                            }
                                            else
                                            {
                                                locationHelper = new string[] { "Poor_d3", "INTERIOR", "1" };
                                            }

                                            // Marked ENTERING_TO_POINT before the walk so later
                                            // window checks skip this character.
                                            characterToLeave.SetRoamState(NpcRoaming.RoamState.ENTERING_TO_POINT);
                                            NPCLeavingInteriorToExterior(characterToLeave, locationHelper, 3,
                                                        () =>
                                                        {
                                                            characterToLeave.ExitHouseOrInteriorToExterior(m_interiorEntries[Convert.ToInt16(locationHelper[2])].GetExitDirection(),
                                                            () =>
                                                            {
                                                                if (characterPath.Count == 1)
                                                                {
                                                                    NPCEntersSameScene(characterToLeave, locationToCache);
                                                                }
                                                                else
                                                                {
                                                                    NPCLeavingTheScene(characterToLeave, characterPath[cachedSceneIndex + 1]);
                                                                }
                                                            }
                                                        );
                                                        }
                                                    );
                                        }
                                        else if (characterPath.Count == 1 && locationToGoStringParsed.Length > 2 && locationToGoStringParsed[1] == "INTERIOR")
                                        {
                                            // Compares the second-to-last part of both locations,
                                            // which is the interior index for single-node
                                            // locations. Equal indices, or a WALK in that slot,
                                            // fall through to walking to part 4 inside the same
                                            // room.
                                            if (locationToGoStringParsed[locationToGoStringParsed.Length - 2] != currentLocationStringParsed[currentLocationStringParsed.Length - 2] && locationToGoStringParsed[locationToGoStringParsed.Length - 2] != "WALK" && currentLocationStringParsed[currentLocationStringParsed.Length - 2] != "WALK")
                                            {// This means the character is gonna walk from one room to another
                                                Debug.Log("LEAVE ROOM TO ANOTHER ROOM");
                                                characterToLeaveControler.SetNpcState(NpcController.NpcState.ROAMING);
                                                // From interior 0 the character walks straight to
                                                // the door of the target room and enters it. From
                                                // any other room it first leaves through its own
                                                // room's exit into the interior outside.
                                                if (Convert.ToInt16(currentLocationStringParsed[currentLocationStringParsed.Length - 2]) == 0)
                                                {
                                                    characterToLeave.SetPointAsDestination(m_interiorEntries[Convert.ToInt16(locationToGoStringParsed[locationToGoStringParsed.Length - 2])].GetEnterPosition(), NpcRoaming.RoamState.ENTERING_TO_POINT, locationToGoStringParsed[1],
                                                        () =>
                                                        {
                                                            characterToLeave.EnterHouseOrInterior(m_interiorEntries[Convert.ToInt16(locationToGoStringParsed[locationToGoStringParsed.Length - 2])].GetEnterDirection(), m_interiorEntries[Convert.ToInt16(locationToGoStringParsed[locationToGoStringParsed.Length - 2])].GetInteriorStringWhenEntering(),
                                                                                                  () =>
                                                                                                  {
                                                                                                      // After entering: a named node teleports the
                                                                                                      // character there, ROAM starts interior roaming for
                                                                                                      // the room chosen by parity, and WALK continues
                                                                                                      // through further rooms from part 4.
                                                                                                      if (locationToGoStringParsed[3] != "WALK" && locationToGoStringParsed[3] != "ROAM")
                                                                                                      {
                                                                                                          foreach (var nodeToTeleport in m_npcInteriorNodes.Where(nodeToTeleport => nodeToTeleport.GetNodeName() == locationToGoStringParsed[3]))
                                                                                                          {
                                                                                                              characterToLeave.SetCharacterPosition(nodeToTeleport.GetPosition() - (Vector3)characterToLeave.GetColliderOffset());
                                                                                                              characterToLeave.GetComponent<NpcController>().LookInTheDirection(nodeToTeleport.GetNodeDirection());
                                                                                                          }

                                                                                                          if (locationToGoStringParsed.Length > 4)
                                                                                                          {
                                                                                                              characterToLeave.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);
                                                                                                              characterToLeave.SetRoamState(NpcRoaming.RoamState.ENTERING_TO_INTERIOR);
                                                                                                          }
                                                                                                      }
                                                                                                      else if (locationToGoStringParsed[3] == "ROAM")
                                                                                                      {
                                                                                                          
                                                                                                          characterToLeave.SetCharacterPosition(m_interiorEntries[Convert.ToInt16(locationToGoStringParsed[locationToGoStringParsed.Length - 2])].GetEnterPosition() - (Vector3)characterToLeave.GetColliderOffset());
                                                                                                          characterToLeave.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);
                                                                                                          characterToLeave.SetRoamState(NpcRoaming.RoamState.ENTERING_TO_INTERIOR);

                                                                                                          if (locationToGoStringParsed.Length % 2 == 0)
                                                                                                          {
                                                                                                              characterToLeave.SetInteriorToRoam(Convert.ToInt16(locationToGoStringParsed[locationToGoStringParsed.Length - 2]));
                                                                                                          }
                                                                                                          else
                                                                                                          {
                                                                                                              characterToLeave.SetInteriorToRoam(Convert.ToInt16(locationToGoStringParsed[locationToGoStringParsed.Length - 3]));
                                                                                                          }
                                                                                                      }
                                                                                                      else
                                                                                                      {
                                                                                                          characterToLeave.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);
                                                                                                          characterToLeave.SetCharacterPosition(m_interiorEntries[Convert.ToInt16(locationToGoStringParsed[locationToGoStringParsed.Length - 2])].GetEnterPosition() - (Vector3)characterToLeave.GetColliderOffset());
                                                                                                          NPCGoingToAnotherInterior(characterToLeave, locationToGoStringParsed, 4);
                                                                                                      }
                                                                                                  }
                                                                                              );
                                                        }
                                                        );

                                                        
                                                }
                                                else
                                                {
                                                    characterToLeave.SetPointAsDestination(m_interiorEntries[Convert.ToInt16(currentLocationStringParsed[currentLocationStringParsed.Length - 2])].GetExitPosition(), NpcRoaming.RoamState.ENTERING_TO_POINT, currentLocationStringParsed[1],
                                                        () =>
                                                        {
                                                            characterToLeave.ExitHouseOrInteriorToInterior(m_interiorEntries[Convert.ToInt16(currentLocationStringParsed[currentLocationStringParsed.Length - 2])].GetExitDirection(), m_interiorEntries[Convert.ToInt16(currentLocationStringParsed[currentLocationStringParsed.Length - 2])].GetInteriorStringWhenLeaving(),
                                                            () =>
                                                            {
                                                                if (locationToGoStringParsed[3] != "WALK" && locationToGoStringParsed[3] != "ROAM")
                                                                {
                                                                    foreach (var nodeToTeleport in m_npcInteriorNodes.Where(nodeToTeleport => nodeToTeleport.GetNodeName() == locationToGoStringParsed[3]))
                                                                    {
                                                                        characterToLeave.SetCharacterPosition(nodeToTeleport.GetPosition() - (Vector3)characterToLeave.GetColliderOffset());
                                                                        characterToLeave.GetComponent<NpcController>().LookInTheDirection(nodeToTeleport.GetNodeDirection());
                                                                    }

                                                                    if (locationToGoStringParsed.Length > 4)
                                                                    {
                                                                        characterToLeave.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);
                                                                        characterToLeave.SetRoamState(NpcRoaming.RoamState.ENTERING_TO_INTERIOR);
                                                                    }
                                                                }
                                                                else if (locationToGoStringParsed[3] == "ROAM")
                                                                {
                                                                    
                                                                    characterToLeave.SetCharacterPosition(m_interiorEntries[Convert.ToInt16(currentLocationStringParsed[currentLocationStringParsed.Length - 2])].GetEnterPosition() - (Vector3)characterToLeave.GetColliderOffset());
                                                                    characterToLeave.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);
                                                                    characterToLeave.SetRoamState(NpcRoaming.RoamState.ENTERING_TO_INTERIOR);

                                                                    if (locationToGoStringParsed.Length % 2 == 0)
                                                                    {
                                                                        characterToLeave.SetInteriorToRoam(Convert.ToInt16(locationToGoStringParsed[locationToGoStringParsed.Length - 2]));
                                                                    }
                                                                    else
                                                                    {
                                                                        characterToLeave.SetInteriorToRoam(Convert.ToInt16(locationToGoStringParsed[locationToGoStringParsed.Length - 3]));
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    characterToLeave.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);
                                                                    characterToLeave.SetCharacterPosition(m_interiorEntries[Convert.ToInt16(currentLocationStringParsed[currentLocationStringParsed.Length - 2])].GetEnterPosition() - (Vector3)characterToLeave.GetColliderOffset());
                                                                    NPCGoingToAnotherInterior(characterToLeave, locationToGoStringParsed, 4);
                                                                }
                                                            }
                                                            );
                                                        }
                                                        );

                                                    
                                                }

                                            }
                                            else
                                            {
                                                // Same room or a WALK slot: the character walks to
                                                // the node named by part 4 of the destination and
                                                // stops facing it.
                                                foreach(var nodeToMove in m_npcInteriorNodes.Where(nodeToTeleport => nodeToTeleport.GetNodeName() == locationToGoStringParsed[4]))
                                                {
                                                    characterToLeave.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);
                                                    characterToLeave.SetPointAsDestination(nodeToMove.GetPosition(), NpcRoaming.RoamState.ENTERING_TO_POINT, currentLocationStringParsed[1], 
                                                            () =>
                                                            {
                                                                characterToLeaveControler.StopMovement();
                                                                characterToLeaveControler.LookInTheDirection(nodeToMove.GetNodeDirection());
                                                            }
                                                        );
                                                }
                                            }
                                        }
                                        else
                                        {

                                            // General interior case: NPCLeavingInteriorToExterior
                                            // walks back out through the rooms listed from the
                                            // second-to-last part down to part 3, and the callback
                                            // then plays the door of part 2 as an exit to the
                                            // exterior. With 6 parts the walk starts at part 4.
                                            NPCLeavingInteriorToExterior(characterToLeave, currentLocationStringParsed, currentLocationStringParsed.Length - 2,
                                                    () =>
                                                    {
                                                        characterToLeave.ExitHouseOrInteriorToExterior(m_interiorEntries[Convert.ToInt16(currentLocationStringParsed[2])].GetExitDirection(), 
                                                            () =>
                                                            {
                                                                if (characterPath.Count == 1)
                                                                {//IT HAAPENS ONLY WHEN THE PLAYER OPEN THE DOOR
                                                                    NPCEntersSameScene(characterToLeave, locationToCache);                                       
                                                                }
                                                                else
                                                                {
                                                                    NPCLeavingTheScene(characterToLeave, characterPath[cachedSceneIndex + 1]);
                                                                }
                                                            }
                                                        );

                                                    }
                                            );
                                        }
                                    }
                                }
                                else if (currentLocationStringParsed[1] == "HOUSE")
                                {
                                    // A stopped character in a house is reactivated invisibly at
                                    // the door named by part 2 and plays its exit, then either
                                    // walks on in this scene or leaves.
                                    if (characterToLeaveControler.GetNpcState() == NpcController.NpcState.STOP)
                                    {
                                        characterToLeave.gameObject.SetActive(true);
                                        ResetToFadeCharacterColliderAndAlpha(characterToLeave);

                                        foreach (var nodeToSpawn in m_npcHouseNodes.Where(nodeToSpawn => nodeToSpawn.GetNodeName() == currentLocationStringParsed[2]))
                                        {
                                            characterToLeave.transform.position = nodeToSpawn.GetPosition() - (Vector3)characterToLeave.GetColliderOffset();
                                            characterToLeave.ExitHouseOrInteriorToExterior(IsoVector2.GetOppositeDir(nodeToSpawn.GetNodeDirection()),
                                                                                       () =>
                                                                                       {
                                                                                           if (characterPath.Count == 1)
                                                                                           {
                                                                                               NPCEntersSameScene(characterToLeave, locationToCache);
                                                                                           }
                                                                                           else
                                                                                           {
                                                                                               NPCLeavingTheScene(characterToLeave, characterPath[cachedSceneIndex + 1]);
                                                                                           }
                                                                                       }
                                                                                      );
                                        }
                                    }
                                }
                            }
                            else if(currentLocationStringParsed.Length == 2 && characterToLeaveControler.GetNpcState() == NpcController.NpcState.STOP)
                            {//When NPC leaving outside
                                // Two-part location (a spawn node outside) with the character
                                // stopped. More than one scene to cross means the route continues
                                // past this scene.
                                if (m_currentSceneName == "Poor_d3" && m_nodesToCross > 1 && GetNodeConectionDirection(m_currentSceneName, characterPath[cachedSceneIndex + 1]) == IsoDir.SE) // This is because we need to go to the other half of the scene
                                {
                                    characterToLeaveControler.SetNpcState(NpcController.NpcState.ROAMING);
                                    characterToLeave.SetPointAsDestination(m_interiorEntries[1].GetEnterPosition(), NpcRoaming.RoamState.ENTERING_TO_POINT, currentLocationStringParsed[1],
                                                                    () =>
                                                                    {
                                                                        characterToLeave.EnterHouseOrInterior(m_interiorEntries[1].GetEnterDirection(), m_interiorEntries[1].GetInteriorStringWhenEntering(),
                                                                                                        () =>
                                                                                                        {
                                                                                                            string[] locationStringParsedTemp = {
                                                                                                                "Poor_d3",
                                                                                                                "INTERIOR",
                                                                                                                "0"
                                                                                                            };

                                                                                                            characterToLeaveControler.SetNpcState(NpcController.NpcState.ROAMING);
                                                                                                            characterToLeave.SetCharacterPosition(m_interiorEntries[1].GetExitPosition() - (Vector3)characterToLeave.GetColliderOffset());

                                                                                                            NPCLeavingInteriorToExterior(characterToLeave, locationStringParsedTemp, 3,
                                                                                                                () =>
                                                                                                                {
                                                                                                                    characterToLeave.ExitHouseOrInteriorToExterior(m_interiorEntries[0].GetExitDirection(),
                                                                                                                        () =>
                                                                                                                        {
                                                                                                                            NPCLeavingTheScene(characterToLeave, characterPath[cachedSceneIndex + 1]);
                                                                                                                        }

                                                                                                                    );
                                                                                                                }

                                                                                                            );
                                                                                                        }
                                                                                                    );
                                                                    }
                                                               );
                                }
                                else if (characterPath.Count == 1 && characterToLeave.GetRoamState() != NpcRoaming.RoamState.ENTERING_TO_POINT) // IT HAAPENS ONLY WHEN THE PLAYER OPEN THE DOOR
                                {
                                    // Move within the same scene, skipped while the character is
                                    // already ENTERING_TO_POINT so the walk is not restarted.
                                    characterToLeaveControler.SetNpcState(NpcController.NpcState.ROAMING);
                                    NPCEntersSameScene(characterToLeave, locationToCache);
                                }
                                else if((cachedSceneIndex + 1) < characterPath.Count())
                                {
                                    // Guarded by the route length so that cachedSceneIndex + 1 is
                                    // a valid index.
                                    characterToLeaveControler.SetNpcState(NpcController.NpcState.ROAMING);
                                    NPCLeavingTheScene(characterToLeave, characterPath[cachedSceneIndex + 1]);
                                }
                            }
                            else if(characterPath.Count == 1 && characterToLeave.GetRoamState() != NpcRoaming.RoamState.ENTERING_TO_POINT) // IT HAAPENS ONLY WHEN THE PLAYER OPEN THE DOOR
                            {
                                // Character already moving, not stopped, on a one-scene route: it
                                // is re-targeted unless it is already entering a point.
                                characterToLeaveControler.SetNpcState(NpcController.NpcState.ROAMING);
                                NPCEntersSameScene(characterToLeave, locationToCache);
                            }
                            else if (characterPath.Count != 1 && characterToLeave.GetRoamState() != NpcRoaming.RoamState.ENTERING_TO_POINT)
                            {
                                
                                // Moving character on a longer route: it is sent to the next
                                // scene, through the Poor_d3 doors when that scene lies SE.
                                if (m_currentSceneName == "Poor_d3" && GetNodeConectionDirection(m_currentSceneName, characterPath[cachedSceneIndex + 1]) == IsoDir.SE) // This is because we need to go to the other half of the scene
                                {
                                    characterToLeave.SetPointAsDestination(m_interiorEntries[1].GetEnterPosition(), NpcRoaming.RoamState.ENTERING_TO_POINT, "EXTERIOR",
                                                                    () =>
                                                                    {
                                                                        characterToLeave.EnterHouseOrInterior(m_interiorEntries[1].GetEnterDirection(), m_interiorEntries[1].GetInteriorStringWhenEntering(),
                                                                                                        () =>
                                                                                                        {
                                                                                                            string[] locationStringParsedTemp = {
                                                                                                                "Poor_d3",
                                                                                                                "INTERIOR",
                                                                                                                "0"
                                                                                                            };

                                                                                                            characterToLeaveControler.SetNpcState(NpcController.NpcState.ROAMING);
                                                                                                            characterToLeave.SetCharacterPosition(m_interiorEntries[1].GetExitPosition() - (Vector3)characterToLeave.GetColliderOffset());

                                                                                                            NPCLeavingInteriorToExterior(characterToLeave, locationStringParsedTemp, 3,
                                                                                                                () =>
                                                                                                                {
                                                                                                                    characterToLeave.ExitHouseOrInteriorToExterior(m_interiorEntries[0].GetExitDirection(),
                                                                                                                        () =>
                                                                                                                        {
                                                                                                                            NPCLeavingTheScene(characterToLeave, characterPath[cachedSceneIndex + 1]);
                                                                                                                        }

                                                                                                                    );
                                                                                                                }

                                                                                                            );
                                                                                                        }
                                                                                                    );
                                                                    }
                                                               );
                                }
                                else
                                {
                                    characterToLeaveControler.SetNpcState(NpcController.NpcState.ROAMING);
                                    NPCLeavingTheScene(characterToLeave, characterPath[cachedSceneIndex + 1]);
                                }
                            }
                        }
                    }
                    // Creation for absent characters, independent of the branch above. In the last
                    // scene of a multi-scene route, the character appears at the exit facing the
                    // previous scene and walks to its location.
                    if (m_indexOfTheScene == characterPath.Count - 1 && characterPath.Count != 1 && !IsNpcCharacterInTheScene(npcNameInScene))
                    {// we are in the last node of the character path TRANSITIONING
                        CreateNpcCharacterEnteringInScene(npcNameInScene, m_routineToCheck.hoursAndLocations[m_currentTimetableIndex].location, IsoDir.Zero, GetNodeConectionDirection(m_currentSceneName, characterPath[m_indexOfTheScene - 1]), false);
                    }
                    else if (m_indexOfTheScene != 0 && characterPath.Count >= 3 && !IsNpcCharacterInTheScene(npcNameInScene)) // we are in the middle of the character path TRANSITIONING
                    {
                        // In a middle scene of a route of three or more scenes, the character
                        // appears at the exit facing the previous scene and walks to the exit
                        // facing the next one.
                        CreateNpcCharacterEnteringInScene(npcNameInScene, m_routineToCheck.hoursAndLocations[m_currentTimetableIndex].location, GetNodeConectionDirection(m_currentSceneName, characterPath[m_indexOfTheScene - 1]), GetNodeConectionDirection(m_currentSceneName, characterPath[m_indexOfTheScene + 1]), true);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a character arriving from a neighbouring scene. With isTransitioning it spawns
        /// at an exit facing enterLocation and heads for an exit facing exitLocation. Without it,
        /// it spawns at an exit facing exitLocation and walks to locationString in this scene: a
        /// spawn node, an interior, a house, or roaming for a one-part string. It starts ROAMING
        /// and is instantiated at the node position without the collider offset.
        /// </summary>
        private void CreateNpcCharacterEnteringInScene(string characterName, string locationString = "", IsoDir enterLocation = IsoDir.Zero, 
                                                        IsoDir exitLocation = IsoDir.Zero, bool isTransitioning = false)
        {

            string[] locationStringParsed = locationString.ParseStringWithCustomChar(m_locationSeparator, true);

            AreaNode nodeWhereInstantiating;

            if (isTransitioning)
            {
                // GetExitNodeInDirection returns null for IsoDir.Zero, so the direction used for
                // spawning must be a real neighbour direction.
                nodeWhereInstantiating = GetExitNodeInDirection(enterLocation);
            }
            else
            {
                nodeWhereInstantiating = GetExitNodeInDirection(exitLocation);
            }

            NpcRoaming charInstance = Instantiate(RoamingDataManager.Instance.GetCharacterNpcPrefab(characterName), nodeWhereInstantiating.GetPosition(), Quaternion.identity).GetComponent<NpcRoaming>();

            charInstance.SetAreaRoamManager(this);

            charInstance.SetCenterNodes(m_centerNodes);
            charInstance.SetExitNodes(m_exitNodes);
            charInstance.SetHouseNodes(m_npcHouseNodes);
            charInstance.SetInteriorNodes(m_npcInteriorNodes);

            charInstance.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);

            // Arrivals in Central_e4 fade in: they are set transparent, their colliders are turned
            // back on, and they are tweened to full alpha over 0.7 seconds.
            if (m_currentSceneName == "Central_e4")
            {
                ResetToFadeCharacterColliderAndAlpha(charInstance);
                charInstance.gameObject.SetActive(true);
                foreach (var collider in charInstance.GetComponentsInChildren<Collider2D>())
                {
                    collider.enabled = true;
                }
                foreach (var spriteRender in charInstance.GetComponentsInChildren<SpriteRenderer>())
                {
                    spriteRender.DOFade(1, 0.7f);
                }
            }
            
            if (locationStringParsed != null && locationStringParsed.Length > 1 && !isTransitioning)
            {
                // A kind other than INTERIOR or HOUSE names a spawn node. Each spawn node with
                // that name sets a destination where the character stops and faces the node.
                if(locationStringParsed[1] != "INTERIOR" && locationStringParsed[1] != "HOUSE")
                {
                    foreach (var nodeToSpawn in m_spawnNodes.Where(nodeToSpawn => nodeToSpawn.GetNodeName() == locationStringParsed[1]))
                    {
                        charInstance.SetPointAsDestination(nodeToSpawn.GetPosition(), NpcRoaming.RoamState.ENTERING_TO_POINT, locationStringParsed[1],
                                                            () =>
                                                            {
                                                                charInstance.GetComponent<NpcController>().StopMovement();
                                                                charInstance.GetComponent<NpcController>().LookInTheDirection(nodeToSpawn.GetNodeDirection());
                                                                
                                                            }
                                                       );
                    }
                }
                else if (locationStringParsed[1] == "INTERIOR")
                {
                    // The character walks to the interior door of part 2 and enters it. Part 3 is
                    // then handled as in NPCEntersSameScene: a named node, ROAM, or a WALK chain
                    // from part 4.
                    charInstance.SetPointAsDestination(m_interiorEntries[Convert.ToInt16(locationStringParsed[2])].GetEnterPosition(), NpcRoaming.RoamState.ENTERING_TO_POINT, locationStringParsed[1], 
                        ()=>
                        {
                            charInstance.EnterHouseOrInterior(m_interiorEntries[Convert.ToInt16(locationStringParsed[2])].GetEnterDirection(), m_interiorEntries[Convert.ToInt16(locationStringParsed[2])].GetInteriorStringWhenEntering(),
                                                              () =>
                                                              {
                                                                  if (locationStringParsed[3] != "WALK" && locationStringParsed[3] != "ROAM")
                                                                  {
                                                                      foreach (var nodeToTeleport in m_npcInteriorNodes.Where(nodeToTeleport => nodeToTeleport.GetNodeName() == locationStringParsed[3]))
                                                                      {
                                                                          charInstance.SetCharacterPosition(nodeToTeleport.GetPosition() - (Vector3)charInstance.GetColliderOffset());
                                                                          charInstance.GetComponent<NpcController>().LookInTheDirection(nodeToTeleport.GetNodeDirection());
                                                                      }

                                                                      if (locationStringParsed.Length > 4)
                                                                      {
                                                                          charInstance.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);
                                                                          charInstance.SetRoamState(NpcRoaming.RoamState.ENTERING_TO_INTERIOR);
                                                                      }
                                                                  }
                                                                  else if (locationStringParsed[3] == "ROAM")
                                                                  {
                                                                      
                                                                      charInstance.SetCharacterPosition(m_interiorEntries[Convert.ToInt16(locationStringParsed[2])].GetExitPosition() - (Vector3)charInstance.GetColliderOffset());
                                                                      charInstance.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);
                                                                      charInstance.SetRoamState(NpcRoaming.RoamState.ENTERING_TO_INTERIOR);

                                                                      if (locationStringParsed.Length % 2 == 0)
                                                                      {
                                                                          charInstance.SetInteriorToRoam(Convert.ToInt16(locationStringParsed[locationStringParsed.Length - 2]));
                                                                      }
                                                                      else
                                                                      {
                                                                          charInstance.SetInteriorToRoam(Convert.ToInt16(locationStringParsed[locationStringParsed.Length - 3]));
                                                                      }
                                                                  }
                                                                  else
                                                                  {
                                                                      charInstance.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);
                                                                      charInstance.SetCharacterPosition(m_interiorEntries[Convert.ToInt16(locationStringParsed[2])].GetExitPosition() - (Vector3)charInstance.GetColliderOffset());
                                                                      NPCGoingToAnotherInterior(charInstance, locationStringParsed, 4);
                                                                  }
                                                              }
                                                             );
                        }
                   );
                }
                else if (locationStringParsed[1] == "HOUSE")
                {
                    foreach (var nodeToSpawn in m_npcHouseNodes.Where(nodeToSpawn => nodeToSpawn.GetNodeName() == locationStringParsed[2]))
                    {
                        // Walks to the house door named by part 2 and enters it facing the node's
                        // direction.
                        charInstance.SetPointAsDestination(nodeToSpawn.transform.position, NpcRoaming.RoamState.ENTERING_TO_POINT, locationStringParsed[1],
                                                            () =>
                                                            {
                                                                charInstance.EnterHouseOrInterior(nodeToSpawn.GetNodeDirection(), "EXTERIOR");
                                                            }
                                                        );
                    }

                }
            }
            else if(locationStringParsed != null && locationStringParsed.Length == 1 && !isTransitioning)
            {
                // One-part location: the character roams the scene, and the regular shadow timer
                // restarts as if a shadow had just spawned.
                charInstance.SetRoamState(NpcRoaming.RoamState.ENTER_TO_ROAM);
                m_currTimePassed = 0f;
                m_currTimeToWaitForShadow = UnityEngine.Random.Range(m_minTimeForShadowToAppear, m_maxTimeForShadowToAppear);
            }
            else if (isTransitioning)
            {
                // The exit to head for is chosen anew among the exits facing exitLocation,
                // independent of the spawn node.
                AreaNode exitNode = GetExitNodeInDirection(exitLocation);
                // Leaving SE from Poor_d3 means crossing through entry 1 and then entry 0 before
                // heading for Poor_e3.
                if (m_currentSceneName == "Poor_d3" && exitNode.GetNodeDirection() == IsoDir.SE) // This is because we need to go to the other half of the scene
                {
                    charInstance.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);
                    charInstance.SetPointAsDestination(m_interiorEntries[1].GetEnterPosition(), NpcRoaming.RoamState.ENTERING_TO_POINT, "EXTERIOR",
                                                                        () =>
                                                                        {
                                                                            charInstance.EnterHouseOrInterior(m_interiorEntries[1].GetEnterDirection(), m_interiorEntries[1].GetInteriorStringWhenEntering(),
                                                                                                            () =>
                                                                                                            {
                                                                                                                string[] locationStringParsedTemp = {
                                                                                                                    "Poor_d3",
                                                                                                                    "INTERIOR",
                                                                                                                    "0"
                                                                                                                };

                                                                                                                charInstance.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);
                                                                                                                charInstance.SetCharacterPosition(m_interiorEntries[1].GetExitPosition() - (Vector3)charInstance.GetColliderOffset());

                                                                                                                NPCLeavingInteriorToExterior(charInstance, locationStringParsedTemp, 3,
                                                                                                                    () =>
                                                                                                                    {
                                                                                                                        charInstance.ExitHouseOrInteriorToExterior(m_interiorEntries[0].GetExitDirection(),
                                                                                                                            () =>
                                                                                                                            {
                                                                                                                                NPCLeavingTheScene(charInstance, "Poor_e3");
                                                                                                                            }

                                                                                                                        );
                                                                                                                    }

                                                                                                                );
                                                                                                            }
                                                                                                        );
                                                                        }
                                                                   );
                }
                else if (m_currentSceneName == "Poor_d3" && nodeWhereInstantiating.GetNodeDirection() == IsoDir.SE)
                {// This is because we need to go to the other half of the scene
                    // Arriving from the SE side of Poor_d3 and leaving another way means the
                    // reverse crossing: entry 0, then entry 1, then on to Poor_d2 for NE or
                    // Poor_c3 for NW. Any other direction gets no final destination.
                    charInstance.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);
                        charInstance.SetPointAsDestination(m_interiorEntries[0].GetEnterPosition(), NpcRoaming.RoamState.ENTERING_TO_POINT, "EXTERIOR",
                                                                        () =>
                                                                        {
                                                                            charInstance.EnterHouseOrInterior(m_interiorEntries[0].GetEnterDirection(), m_interiorEntries[0].GetInteriorStringWhenEntering(),
                                                                                                            () =>
                                                                                                            {
                                                                                                                string[] locationStringParsedTemp = {
                                                                                                                    "Poor_d3",
                                                                                                                    "INTERIOR",
                                                                                                                    "1"
                                                                                                                };

                                                                                                                charInstance.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);
                                                                                                                charInstance.SetCharacterPosition(m_interiorEntries[0].GetExitPosition() - (Vector3)charInstance.GetColliderOffset());

                                                                                                                NPCLeavingInteriorToExterior(charInstance, locationStringParsedTemp, 3,
                                                                                                                    () =>
                                                                                                                    {
                                                                                                                        charInstance.ExitHouseOrInteriorToExterior(m_interiorEntries[1].GetExitDirection(),
                                                                                                                            () =>
                                                                                                                            {
                                                                                                                                if (exitNode.GetNodeDirection() == IsoDir.NE)
                                                                                                                                {
                                                                                                                                    NPCLeavingTheScene(charInstance, "Poor_d2");
                                                                                                                                }
                                                                                                                                else if (exitNode.GetNodeDirection() == IsoDir.NW)
                                                                                                                                {
                                                                                                                                    NPCLeavingTheScene(charInstance, "Poor_c3");
                                                                                                                                }
                                                                                                                            }

                                                                                                                        );
                                                                                                                    }

                                                                                                                );
                                                                                                            }
                                                                                                        );
                                                                        }
                                                                   );
                                                                   
                }
                else
                {
                    // Any other transit walks straight to the exit with EXITING_TO_POINT.
                    charInstance.SetPointAsDestination(exitNode.GetPosition(), NpcRoaming.RoamState.EXITING_TO_POINT, "EXTERIOR");
                }
            }


            charInstance.transform.parent = m_npcCharactersHolder.transform;
            m_npcCharacters.Add(charInstance);
        }

        /// <summary>
        /// Finds the character's current leg of travel. The first timetable entry still ahead
        /// becomes the destination and the one before it the origin, and CityPathfinder returns the
        /// scene names between them. It returns null before the first entry or after the last, and
        /// writes m_currentTimetableIndex as a side effect that callers read right after.
        /// </summary>
        private List<string> GetCurrentCharacterPath(string characterName)
        {
            string ActiveRoamData = RoamingDataManager.Instance.GetCharacterActiveRoamData(characterName);
            RoamingNPCDataSO.RoamingNPCData localRoutine = RoamingDataManager.Instance.GetCharacterRoutineData(ActiveRoamData);
            List<string> characterPath = new List<string>();
            m_currentTimetableIndex = CharacterTimeTableIndex(localRoutine, m_currentHour, m_currentMinute);
           
            // Index 0 has no previous location, and an index equal to Count means every entry has
            // passed, so both cases give null.
            if(m_currentTimetableIndex > 0 && m_currentTimetableIndex < localRoutine.hoursAndLocations.Count)
            {
                characterPath = CityPathfinder.Instance.SearchAndReturnPath(m_cityNodesDataSO.CityNodes, localRoutine.hoursAndLocations[m_currentTimetableIndex-1].location, localRoutine.hoursAndLocations[m_currentTimetableIndex].location);
            }
            else
            {
                return null;
            }


            return characterPath;
        }

        /// <summary>
        /// Returns an exit node facing direction, preferring unoccupied ones, or null for
        /// IsoDir.Zero. The scan starts at a random index and wraps around. At least one exit must
        /// face the direction, because only such a node ends the loop.
        /// </summary>
        private AreaNode GetExitNodeInDirection(IsoDir direction)
        {
            AreaNode outNode = null;

            if(direction != IsoDir.Zero)
            {
                int i = 0;

                int currNodeIndex = UnityEngine.Random.Range(0, m_exitNodes.Count-1);
                int nodesTried = 0;

                while (i < 1)
                {
                    if (currNodeIndex >= m_exitNodes.Count)
                    {
                        currNodeIndex = 0;
                    }

                    outNode = m_exitNodes[currNodeIndex];

                    if (m_exitNodes[currNodeIndex].GetNodeDirection() == direction)
                    {
                        // after a whole round with every exit of that direction occupied, the next one of them
                        if (!outNode.IsNodeOccupied || nodesTried >= m_exitNodes.Count)
                        {
                            i++;
                        }
                    }
                    currNodeIndex++;
                    nodesTried++;
                }
                return outNode;
            }
            return outNode;
        }

        /// <summary>
        /// Looks up the city graph entry named currentNode and returns the direction of its
        /// neighbour named nodeToGoTo. It returns IsoDir.Zero for the same scene or when the two
        /// are not neighbours, and GetExitNodeInDirection turns that into null.
        /// </summary>
        private IsoDir GetNodeConectionDirection(string currentNode, string nodeToGoTo)
        {
            IsoDir nodeDirection = IsoDir.Zero;

            if (currentNode != nodeToGoTo)
            {
                foreach(var node in m_cityNodesDataSO.CityNodes.Where(node => node.quadrantName == currentNode))
                {
                    foreach(var currentNeighbour in node.quadrantNeighbours.Where(target => target.name == nodeToGoTo))
                    {
                        nodeDirection = currentNeighbour.direction;
                        return nodeDirection;
                    }
                }
                

                return nodeDirection;
            }

            return nodeDirection;
        }

        /// <summary>
        /// Sends the character to an exit facing locationToGo with EXITING_TO_POINT. That scene
        /// must be a direct neighbour, since a Zero direction gives no exit node.
        /// </summary>
        private void NPCLeavingTheScene(NpcRoaming npcRoaming, string locationToGo)
        {
            npcRoaming.SetPointAsDestination(GetExitNodeInDirection(GetNodeConectionDirection(m_currentSceneName, locationToGo)).GetPosition(), NpcRoaming.RoamState.EXITING_TO_POINT, "EXTERIOR");
        }

        /// <summary>
        /// Walks a character through a chain of interior doors listed from index on. Every part
        /// before the last is a door index: the character walks to it, enters, is placed at that
        /// entry's exit position, and the method recurses with index + 1. The last part is either a
        /// node to walk to and stand at, or ROAM. Example: Scene*INTERIOR*0*WALK*2*Chair (6 parts)
        /// starting at 4 goes through door 2 and then to the node Chair.
        /// </summary>
        private void NPCGoingToAnotherInterior(NpcRoaming npcRoaming, string[] locationStringParsed, int index)
        {
            if (index < locationStringParsed.Length - 1)
            {
                npcRoaming.SetPointAsDestination(m_interiorEntries[Convert.ToInt16(locationStringParsed[index])].GetEnterPosition(), NpcRoaming.RoamState.ENTERING_TO_POINT, locationStringParsed[1],
                                                           () =>
                                                           {
                                                               npcRoaming.EnterHouseOrInterior(m_interiorEntries[Convert.ToInt16(locationStringParsed[index])].GetEnterDirection(), m_interiorEntries[Convert.ToInt16(locationStringParsed[index])].GetInteriorStringWhenEntering(),
                                                                                 () =>
                                                                                 {
                                                                                     Debug.Log("EnterHouse callback");
                                                                                     npcRoaming.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);
                                                                                     npcRoaming.SetCharacterPosition(m_interiorEntries[Convert.ToInt16(locationStringParsed[index])].GetExitPosition() - (Vector3)npcRoaming.GetColliderOffset());
                                                                                     // index is captured by the lambda, so incrementing
                                                                                     // it here before the recursive call moves the chain
                                                                                     // on to the next part.
                                                                                     index++;
                                                                                     NPCGoingToAnotherInterior(npcRoaming, locationStringParsed, index);
                                                                                 }
                                                                                );
                                                           }
                                                       );
            }
            else if (index < locationStringParsed.Length)
            {// This we are at the node where to spawn
                if (locationStringParsed[index] != "ROAM")
                {
                    foreach (var nodeToSpawn in m_npcInteriorNodes.Where(nodeToSpawn => nodeToSpawn.GetNodeName() == locationStringParsed[index]))
                    {
                        npcRoaming.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);
                        npcRoaming.SetPointAsDestination(nodeToSpawn.GetPosition(), NpcRoaming.RoamState.ENTERING_TO_POINT, locationStringParsed[1],
                                                            () =>
                                                            {
                                                                npcRoaming.GetComponent<NpcController>().StopMovement();
                                                                npcRoaming.GetComponent<NpcController>().LookInTheDirection(nodeToSpawn.GetNodeDirection());
                                                                npcRoaming.SetRoamState(NpcRoaming.RoamState.STANDING);
                                                            }
                                                       );
                    }
                }
                else
                {
                    // ROAM at the end: parity picks the interior index, so 6 parts read part 4 and
                    // 5 parts read part 2.
                    if (locationStringParsed.Length % 2 == 0)
                    {
                        npcRoaming.SetInteriorToRoam(Convert.ToInt16(locationStringParsed[locationStringParsed.Length - 2]));
                    }
                    else
                    {
                        npcRoaming.SetInteriorToRoam(Convert.ToInt16(locationStringParsed[locationStringParsed.Length - 3]));
                    }
                    npcRoaming.SetRoamState(NpcRoaming.RoamState.ENTERING_TO_INTERIOR);
                }
            }
            else if (locationStringParsed[3] == "ROAM")
            {
                // Reached when index is already past the end, for example 4 on a four-part
                // location. A ROAM in part 3 then starts interior roaming, with parity choosing
                // the index (4 parts gives part 2).
                if (locationStringParsed.Length % 2 == 0)
                {
                    npcRoaming.SetInteriorToRoam(Convert.ToInt16(locationStringParsed[locationStringParsed.Length - 2]));
                }
                else
                {
                    npcRoaming.SetInteriorToRoam(Convert.ToInt16(locationStringParsed[locationStringParsed.Length - 3]));
                }
                npcRoaming.SetRoamState(NpcRoaming.RoamState.ENTERING_TO_INTERIOR);
            }
        }

        /// <summary>
        /// The reverse walk. From index down to 4, the character goes to each listed entry's exit
        /// position, passes through with the leaving string, and is placed at that entry's enter
        /// position. At index 3 it walks to the exit position of the part 2 entry, is placed at its
        /// enter position, and callback is called. An index below 3 does nothing, and callback is
        /// not called. Callers play the final exit to the exterior inside callback.
        /// </summary>
        private void NPCLeavingInteriorToExterior(NpcRoaming npcRoaming, string[] locationStringParsed, int index, VoidCallback callback = null)
        {
            npcRoaming.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);
            if (index > 3)
            {
                npcRoaming.SetPointAsDestination(m_interiorEntries[Convert.ToInt16(locationStringParsed[index])].GetExitPosition(), NpcRoaming.RoamState.ENTERING_TO_POINT, locationStringParsed[1],
                                () =>
                                {
                                    npcRoaming.EnterHouseOrInterior(m_interiorEntries[Convert.ToInt16(locationStringParsed[index])].GetExitDirection(), m_interiorEntries[Convert.ToInt16(locationStringParsed[index])].GetInteriorStringWhenLeaving(),
                                                                       () =>
                                                                       {
                                                                           npcRoaming.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);
                                                                           npcRoaming.SetCharacterPosition(m_interiorEntries[Convert.ToInt16(locationStringParsed[index])].GetEnterPosition() - (Vector3)npcRoaming.GetColliderOffset());
                                                                           // Decremented before the recursion so the next step
                                                                           // handles the door one level further out.
                                                                           index--;
                                                                           NPCLeavingInteriorToExterior(npcRoaming, locationStringParsed, index, callback);
                                                                       }
                                                                      );
                                }
                           );
            }
            else if (index == 3)
            {
                npcRoaming.SetPointAsDestination(m_interiorEntries[Convert.ToInt16(locationStringParsed[2])].GetExitPosition(), NpcRoaming.RoamState.ENTERING_TO_POINT, locationStringParsed[1],
                        () =>
                        {
                            npcRoaming.SetCharacterPosition(m_interiorEntries[Convert.ToInt16(locationStringParsed[2])].GetEnterPosition() - (Vector3)npcRoaming.GetColliderOffset());
                            if (callback != null)
                            {
                                callback();
                            }
                        }
                   );
            }
        }

        /// <summary>
        /// Sends a character to a location in this scene. For an interior it walks to the door,
        /// enters, then stands at a node or continues. For a house it walks to the door and enters.
        /// For a named spawn node it walks there, stops and stands. A one-part string makes it
        /// roam.
        /// </summary>
        private void NPCEntersSameScene(NpcRoaming npcRoaming, string locationToEnter)
        {
            string[] locationToGoStringParsed = locationToEnter.ParseStringWithCustomChar(m_locationSeparator, true);

            if (locationToGoStringParsed.Length > 1)
            {
                switch (locationToGoStringParsed[1])
                {
                    case "INTERIOR":
                        npcRoaming.SetPointAsDestination(m_interiorEntries[Convert.ToInt16(locationToGoStringParsed[2])].GetEnterPosition(), NpcRoaming.RoamState.ENTERING_TO_POINT, locationToGoStringParsed[1],
                                                            () =>
                                                            {
                                                                npcRoaming.EnterHouseOrInterior(m_interiorEntries[Convert.ToInt16(locationToGoStringParsed[2])].GetEnterDirection(), m_interiorEntries[Convert.ToInt16(locationToGoStringParsed[2])].GetInteriorStringWhenEntering(),
                                                                                                () =>
                                                                                                {

                                                                                                    // ROAM and WALK both continue through
                                                                                                    // NPCGoingToAnotherInterior from part 4. For a
                                                                                                    // four-part ROAM location that index is past the end
                                                                                                    // and falls to its ROAM handling.
                                                                                                    if (locationToGoStringParsed[3] != "WALK" && locationToGoStringParsed[3] != "ROAM")
                                                                                                    {
                                                                                                        foreach (var nodeToTeleport in m_npcInteriorNodes.Where(nodeToTeleport => nodeToTeleport.GetNodeName() == locationToGoStringParsed[3]))
                                                                                                        {
                                                                                                            npcRoaming.SetCharacterPosition(nodeToTeleport.GetPosition() - (Vector3)npcRoaming.GetColliderOffset());
                                                                                                            npcRoaming.SetRoamState(NpcRoaming.RoamState.STANDING);
                                                                                                        }
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        npcRoaming.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);
                                                                                                        npcRoaming.SetCharacterPosition(m_interiorEntries[Convert.ToInt16(locationToGoStringParsed[2])].GetExitPosition() - (Vector3)npcRoaming.GetColliderOffset());
                                                                                                        NPCGoingToAnotherInterior(npcRoaming, locationToGoStringParsed, 4);
                                                                                                    }
                                                                                                }
                                                                                               );
                                                            }
                                                       );
                        break;
                    case "HOUSE":
                        foreach (var nodeToSpawn in m_npcHouseNodes.Where(nodeToSpawn => nodeToSpawn.GetNodeName() == locationToGoStringParsed[2]))
                        {
                            npcRoaming.SetPointAsDestination(nodeToSpawn.GetPosition(), NpcRoaming.RoamState.ENTERING_TO_POINT, locationToGoStringParsed[1],
                                                                () =>
                                                                {
                                                                    npcRoaming.EnterHouseOrInterior(nodeToSpawn.GetNodeDirection(), "EXTERIOR");
                                                                }
                                                          );
                        }
                        break;
                    default:
                        foreach (var nodeToSpawn in m_spawnNodes.Where(nodeToSpawn => nodeToSpawn.GetNodeName() == locationToGoStringParsed[1]))
                        {
                            npcRoaming.SetPointAsDestination(nodeToSpawn.GetPosition(), NpcRoaming.RoamState.ENTERING_TO_POINT, "EXTERIOR",
                                                                () =>
                                                                {
                                                                    npcRoaming.GetComponent<NpcController>().StopMovement();
                                                                    npcRoaming.SetRoamState(NpcRoaming.RoamState.STANDING);
                                                                    npcRoaming.GetComponent<NpcController>().LookInTheDirection(nodeToSpawn.GetNodeDirection());
                                                                }
                                                          );
                        }
                        break;
                }
            }
            else
            {
                npcRoaming.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);
                npcRoaming.SetRoamState(NpcRoaming.RoamState.ENTER_TO_ROAM);
            }
        }

        /// <summary>
        /// Returns the index of the first entry for which IsCurrentTimeSoonerThanCheckTime holds,
        /// meaning the clock has not reached it, or the entry count when none does. Entries must be
        /// ordered by time: entries at 08:00, 12:00 and 18:00 with the clock at 13:00 give 2.
        /// </summary>
        private int CharacterTimeTableIndex(RoamingNPCDataSO.RoamingNPCData routineToCheck, int currentHour, int currentMinute)
        {
            int i = 0;
            for (i = 0; i < routineToCheck.hoursAndLocations.Count; i++)
            {
                if (TimeExtensions.IsCurrentTimeSoonerThanCheckTime(routineToCheck.hoursAndLocations[i].hour, routineToCheck.hoursAndLocations[i].minute))
                {
                    return i;
                }
            }
            return i;
        }

        /// <summary>
        /// Linear search by NpcController name over every created character, active or not.
        /// </summary>
        bool IsNpcCharacterInTheScene(string name)
        {
            foreach (var npcPrefab in m_npcCharacters)
            {
                if (npcPrefab.gameObject.GetComponent<NpcController>().GetNpcName() == name)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first created character with that name, or null.
        /// </summary>
        NpcRoaming GetNpcCharacter(string name)
        {
            foreach (var npcPrefab in m_npcCharacters)
            {
                if (npcPrefab.gameObject.GetComponent<NpcController>().GetNpcName() == name)
                {
                    return npcPrefab;
                }
            }

            return null;
        }

        /// <summary>
        /// True only in EXITING_TO_POINT, the state set for walks towards an exit node.
        /// </summary>
        bool IsNpcCharacterLeavingTheScene(NpcRoaming name)
        {

            if (name.GetRoamState() == NpcRoaming.RoamState.EXITING_TO_POINT)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Deactivates the character but keeps it in m_npcCharacters, so the timetable checks do
        /// not recreate it.
        /// </summary>
        private void MakeCharacterNPCDissapear(string characterName)
        {
            

            if (IsNpcCharacterInTheScene(characterName))
            {
                GetNpcCharacter(characterName).gameObject.SetActive(false);
            }


        }

        /// <summary>
        /// Closes the given entry's interior without its transition.
        /// </summary>
        private void CloseInteriorAndShowExterior(int indexInterior)
        {
            m_interiorEntries[indexInterior].CloseInteriorWithoutTransition();
        }


        /// <summary>
        /// Hides the whole entry object, unlike CloseInteriorAndShowExterior, which only closes the
        /// interior.
        /// </summary>
        private void RemoveTheInterior(int indexInterior)
        {
            m_interiorEntries[indexInterior].gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns null when this manager has no character of that name.
        /// </summary>
        NpcController ReturnNpcController(string characterName)
        {
            NpcController outController = null;

            NpcRoaming charInstance = null;

            charInstance = GetNpcCharacter(characterName);

            if (charInstance != null)
            {
                outController = charInstance.GetComponent<NpcController>();
            }

            return outController;
        }

        /// <summary>
        /// Every teleport helper with that name applies. PLAYER moves the player, and any other
        /// name must belong to a character created here.
        /// </summary>
        private void TeleportNPCFromInteriorToExteriorNode(string characterName, string nodeName)
        {
            foreach (var nodeToSpawn in m_teleportHelpers.Where(nodeToSpawn => nodeToSpawn.GetNodeName() == nodeName))
            {
                if (characterName != "PLAYER")
                {
                    NpcRoaming charInstance = GetNpcCharacter(characterName);
                    charInstance.SetCharacterPosition(nodeToSpawn.GetPosition() - (Vector3)charInstance.GetColliderOffset());
                    charInstance.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.STOP);
                    charInstance.SetInterior("EXTERIOR");
                    foreach (var spriteRenderer in charInstance.GetComponentsInChildren<SpriteRenderer>())
                    {
                        spriteRenderer.sortingLayerName = "Mid-Ground";
                    }
                }
                else
                {
                    // The player also gets exterior footsteps and is flagged as outside through
                    // SetInterior.
                    Transform player = PlayerController.Instance.transform;
                    player.GetComponent<CharacterAudioController>().ChangeStepSoundTo(CharacterAudioController.StepType.EXTERIOR);
                    player.position = nodeToSpawn.GetPosition() - (Vector3)PlayerController.Instance.GetPlayerColliderOffset();
                    PlayerController.Instance.SetInterior(InteriorManager.InteriorToTransition.EXTERIOR,"EXTERIOR");
                }
            }
        }

        /// <summary>
        /// Moves the character to the named helper and stops it. The player version also recentres
        /// the camera, which the interior-to-exterior version does not do.
        /// </summary>
        private void TeleportNPC(string characterName, string nodeName)
        {
            foreach (var nodeToSpawn in m_teleportHelpers.Where(nodeToSpawn => nodeToSpawn.GetNodeName() == nodeName))
            {
                if (characterName != "PLAYER")
                {
                    NpcRoaming charInstance = GetNpcCharacter(characterName);
                    charInstance.SetCharacterPosition(nodeToSpawn.GetPosition() - (Vector3)charInstance.GetColliderOffset());
                    charInstance.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.STOP);


                }
                else
                {
                    Transform player = PlayerController.Instance.transform;
                    player.position = nodeToSpawn.GetPosition() - (Vector3)PlayerController.Instance.GetPlayerColliderOffset();
                    CameraManager.EvMoveCamera(player.position);
                }
            }
        }

        /// <summary>
        /// Always uses entry 0, so the scene needs at least one interior entry for this event.
        /// </summary>
        private void PlacePlayerAtDoor()
        {
            Transform player = PlayerController.Instance.transform;
            player.position = m_interiorEntries[0].GetEnterPosition() - (Vector3)PlayerController.Instance.GetPlayerColliderOffset();
            PlayerController.Instance.SetInterior(InteriorManager.InteriorToTransition.EXTERIOR, "EXTERIOR");
        }

        /// <summary>
        /// Asks the entry given by the first index to activate the interior given by the second.
        /// </summary>
        private void OpenOtherInterior(int interiorToAccess, int interiorToOpen)
        {
            m_interiorEntries[interiorToAccess].ActivateInterior(interiorToOpen);
        }

        /// <summary>
        /// Called each frame unless shadows are suppressed. While below the cap and past the wait,
        /// it activates the first inactive pooled shadow and brings it in at an exit node or out of
        /// a house door, then raises the count and draws a new wait. The timer advances only on
        /// frames when that condition fails. If every pooled shadow is already active, nothing
        /// happens and the check repeats on the next frame.
        /// </summary>
        private void CheckIfSpawnShadow()
        {

            if (m_currentShadowsInScene < m_maxConcurrentShadows && m_currTimePassed > m_currTimeToWaitForShadow)
            {
                // if we aren't at the max amount of shadows and enough time has passed, spawn
                foreach (var shadow in m_npcShadows)
                {
                    if (!shadow.gameObject.activeSelf)
                    {
                        // In Central_e4, shadows fade in over 0.7 seconds instead of appearing at
                        // once.
                        if (m_currentSceneName == "Central_e4")
                        {
                            ResetToFadeCharacterColliderAndAlpha(shadow);
                            shadow.gameObject.SetActive(true);
                            foreach (var collider in shadow.GetComponentsInChildren<Collider2D>())
                            {
                                collider.enabled = true;
                            }
                            foreach (var spriteRender in shadow.GetComponentsInChildren<SpriteRenderer>())
                            {
                                spriteRender.DOFade(1, 0.7f);
                            }
                        }
                        else
                        {
                            shadow.gameObject.SetActive(true);
                        }

                        bool willShadowRoam = false;

                        willShadowRoam = UnityEngine.Random.Range(0, 100) <= m_chanceShadowStaysRoaming;

                        // A roll at or above the house chance brings the shadow in from an exit
                        // node.
                        if (UnityEngine.Random.Range(0, 100) >= m_chanceShadowEnterFromHouse)
                        {
                            ResetToOpaqueCharacterColliderAndAlpha(shadow);

                            int i = 0;
                            AreaNode entryNode = null;

                            // Cyclic scan for an unoccupied exit node, falling back to the start
                            // node when all exits are occupied.
                            int randNodeIndex = UnityEngine.Random.Range(0, m_exitNodes.Count);
                            bool didLoop = false;

                            int currNodeIndex = randNodeIndex;
                            while (i < 1)
                            {
                                
                                if (currNodeIndex >= m_exitNodes.Count)
                                {
                                    currNodeIndex = 0;
                                    didLoop = true;
                                }

                                entryNode = m_exitNodes[currNodeIndex];

                                if (!entryNode.IsNodeOccupied)
                                {
                                    i++;
                                }

                                if (randNodeIndex == currNodeIndex && didLoop) {
                                    break;
                                }
                                currNodeIndex++;
                            }

                            shadow.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);

                            shadow.SetCharacterPosition(entryNode.GetPosition() - (Vector3)shadow.GetColliderOffset());

                            if (willShadowRoam) {
                                shadow.SetRoamState(NpcRoaming.RoamState.ENTER_TO_ROAM);
                            } 
                            else if (m_npcHouseNodes.Count > 0)
                            {
                                // A non-roaming shadow picks a random house door and walks into
                                // it.
                                entryNode = m_npcHouseNodes[UnityEngine.Random.Range(0, m_npcHouseNodes.Count())];

                                shadow.SetPointAsDestination(entryNode.GetPosition(), NpcRoaming.RoamState.ENTERING_TO_POINT, "EXTERIOR",
                                                             () =>
                                                             {
                                                                 shadow.EnterHouseOrInterior(entryNode.GetNodeDirection(), "EXTERIOR");
                                                             }
                                                        );
                            }
                        }
                        else if (m_npcHouseNodes.Count > 0) // Shadow exits to House
                        {
                            // House entrance: the shadow starts transparent at the door and exits
                            // facing away from it.
                            AreaNode entryNode = null;
                            entryNode = m_npcHouseNodes[UnityEngine.Random.Range(0, m_npcHouseNodes.Count())];

                            ResetToFadeCharacterColliderAndAlpha(shadow);

                            shadow.SetCharacterPosition(entryNode.GetPosition() - (Vector3)shadow.GetColliderOffset());

                            shadow.ExitHouseOrInteriorToExterior(IsoVector2.GetOppositeDir(entryNode.GetNodeDirection()),
                                () =>
                                {
                                    if (willShadowRoam)
                                    {
                                        shadow.SetRoamState(NpcRoaming.RoamState.ENTER_TO_ROAM);
                                    }
                                    else
                                    {
                                        int i = 0;

                                        int randNodeIndex = UnityEngine.Random.Range(0, m_exitNodes.Count);
                                        bool didLoop = false;
                                        int currNodeIndex = randNodeIndex;

                                        // The break is tested before reading the node here, so
                                        // with all exits occupied the node before the start is
                                        // used.
                                        while (i < 1)
                                        {

                                            if (currNodeIndex >= m_exitNodes.Count)
                                            {
                                                currNodeIndex = 0;
                                                didLoop = true;
                                            }

                                            if (randNodeIndex == currNodeIndex && didLoop)
                                            {
                                                break;
                                            }

                                            entryNode = m_exitNodes[currNodeIndex];

                                            if (!entryNode.IsNodeOccupied)
                                            {
                                                i++;
                                            }

                                            
                                            currNodeIndex++;
                                        }

                                        shadow.SetPointAsDestination(entryNode.GetPosition(), NpcRoaming.RoamState.EXITING_TO_POINT, "EXTERIOR");
                                    }
                                });
                        }
                        // Counted at activation, before any walk ends.
                        m_currentShadowsInScene += 1;

                        m_currTimePassed = 0f;
                        m_currTimeToWaitForShadow = UnityEngine.Random.Range(m_minTimeForShadowToAppear, m_maxTimeForShadowToAppear);
                        // At most one shadow is activated per frame.
                        break;
                    }
                }
                return;
            }
            m_currTimePassed += Time.deltaTime;
        }

        /// <summary>
        /// Police counterpart of CheckIfSpawnShadow, with the same cap, timer and exit-node scan.
        /// Police shadows always enter at an exit node and roam, never use houses or fades, and
        /// nothing runs unless extra police is active.
        /// </summary>
        private void CheckIfSpawnPoliceShadow()
        {
            

            if (m_isExtraPoliceActivated && m_currentPoliceShadowsInScene < m_maxConcurrentPoliceShadows && m_currPoliceTimePassed > m_currTimeToWaitForPoliceShadow)
            {
                // if we aren't at the max amount of shadows and enough time has passed, spawn
                foreach (var shadow in m_npcPoliceShadows)
                {
                    if (!shadow.gameObject.activeSelf)
                    {
                        shadow.gameObject.SetActive(true);

                        int i = 0;
                        AreaNode entryNode = null;

                        int randNodeIndex = UnityEngine.Random.Range(0, m_exitNodes.Count);
                        bool didLoop = false;

                        int currNodeIndex = randNodeIndex;
                        while (i < 1)
                        {

                            if (currNodeIndex >= m_exitNodes.Count)
                            {
                                currNodeIndex = 0;
                                didLoop = true;
                            }

                            entryNode = m_exitNodes[currNodeIndex];

                            if (!entryNode.IsNodeOccupied)
                            {
                                i++;
                            }

                            if (randNodeIndex == currNodeIndex && didLoop)
                            {
                                break;
                            }
                            currNodeIndex++;
                        }

                        shadow.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);

                        shadow.SetCharacterPosition(entryNode.GetPosition() - (Vector3)shadow.GetColliderOffset());

                        shadow.SetRoamState(NpcRoaming.RoamState.ENTER_TO_ROAM);

                        m_currentPoliceShadowsInScene += 1;

                        m_currPoliceTimePassed = 0f;
                        m_currTimeToWaitForPoliceShadow = UnityEngine.Random.Range(m_minTimeForShadowToAppear, m_maxTimeForShadowToAppear);
                        break;
                    }
                }
                return;
            }
            m_currPoliceTimePassed += Time.deltaTime;
        }
        /// <summary>
        /// Places the initial shadows when the scene starts. The count is an integer Random.Range
        /// that excludes the maximum (min 2 and max 5 give 2, 3 or 4), clamped to the number of
        /// spawn nodes. It walks the spawn nodes cyclically from a random start and puts an
        /// inactive pooled shadow on each nameless node not taken by a character, and placed
        /// shadows roam at once. Police shadows follow with the same scheme when extra police is
        /// active.
        /// </summary>
        private void CreateInSceneShadows()
        {
            int chosenAmountOfShadows = Mathf.Clamp(UnityEngine.Random.Range(m_minShadowsAlreadyInScene, m_maxShadowsAlreadyInScene), 0, m_spawnNodes.Count);
            int i = 0;

            int currNodeIndex = UnityEngine.Random.Range(0, m_spawnNodes.Count-1);
            int nodesTriedSinceLastSpawn = 0;

            while (i < chosenAmountOfShadows)
            {
                // a whole round of nodes without placing a shadow ends the spawning
                if (nodesTriedSinceLastSpawn > m_spawnNodes.Count)
                {
                    break;
                }
                nodesTriedSinceLastSpawn++;

                if(currNodeIndex >= m_spawnNodes.Count)
                {
                    currNodeIndex = 0;
                }

                // Nodes taken by characters are skipped. Once every node is taken, the inner check
                // stops all placement, so the loop ends through the round counter.
                if (!m_indexWhereNpcHaveAlreadySpawned.Contains(currNodeIndex) || m_indexWhereNpcHaveAlreadySpawned.Count >= m_spawnNodes.Count)
                {
                    if(m_indexWhereNpcHaveAlreadySpawned.Count < m_spawnNodes.Count)
                    {
                        // Only nameless nodes get regular shadows, while named nodes are matched
                        // by characters' locations.
                        if (m_spawnNodes[currNodeIndex].IsNodeNameless)
                        {
                            foreach (var shadow in m_npcShadows)
                            {
                                if (!shadow.gameObject.activeSelf)
                                {
                                    shadow.gameObject.SetActive(true);

                                    shadow.SetCharacterPosition(m_spawnNodes[currNodeIndex].GetPosition() - (Vector3)shadow.GetColliderOffset());
                                    shadow.SetRoamState(NpcRoaming.RoamState.ROAMING);

                                    m_currentShadowsInScene += 1;
                                    i++;
                                    // Resetting the counter after a placement allows another full
                                    // round before giving up.
                                    nodesTriedSinceLastSpawn = 0;
                                    break;
                                }
                            }
                        }
                    }
                    
                }
               currNodeIndex++;
            }

            if (m_isExtraPoliceActivated)
            {
                int chosenPoliceAmountOfShadows = Mathf.Clamp(UnityEngine.Random.Range(m_minPoliceShadowsAlreadyInScene, m_maxPoliceShadowsAlreadyInScene), 0, m_spawnNodes.Count);
                currNodeIndex = UnityEngine.Random.Range(0, m_spawnNodes.Count - 1);
                i = 0;
                nodesTriedSinceLastSpawn = 0;

                while (i < chosenPoliceAmountOfShadows)
                {
                    if (nodesTriedSinceLastSpawn > m_spawnNodes.Count)
                    {
                        break;
                    }
                    nodesTriedSinceLastSpawn++;

                    if (currNodeIndex >= m_spawnNodes.Count)
                    {
                        currNodeIndex = 0;
                    }

                    // Police shadows may also use a nameless node even if a character took it, and
                    // they may use free named nodes.
                    if (!m_indexWhereNpcHaveAlreadySpawned.Contains(currNodeIndex) || m_indexWhereNpcHaveAlreadySpawned.Count >= m_spawnNodes.Count || m_spawnNodes[currNodeIndex].IsNodeNameless)
                    {
                        if (m_indexWhereNpcHaveAlreadySpawned.Count < m_spawnNodes.Count)
                        {
                            foreach (var shadow in m_npcPoliceShadows)
                            {
                                if (!shadow.gameObject.activeSelf)
                                {
                                    shadow.gameObject.SetActive(true);

                                    shadow.SetCharacterPosition(m_spawnNodes[currNodeIndex].GetPosition() - (Vector3)shadow.GetColliderOffset());
                                    shadow.SetRoamState(NpcRoaming.RoamState.ROAMING);

                                    m_currentPoliceShadowsInScene += 1;
                                    i++;
                                    nodesTriedSinceLastSpawn = 0;
                                    break;
                                }
                            }
                        }

                    }

                    currNodeIndex++;
                }
            }
            
        }

        /// <summary>
        /// Builds the inactive pools. The regular pool has m_maxConcurrentShadows instances, each
        /// prefab picked by ShadowToInstantiate, and the police pool has
        /// m_maxPoliceShadowsAlreadyInScene instances. Each shadow gets the node lists, the ROAMING
        /// state and a path tag of 1, 2, 3 and so on, is parented under the shadows holder, and
        /// stays deactivated until spawning activates it.
        /// </summary>
        private void PreLoadShadows()
        {

            for (int i = 0; i < m_maxConcurrentShadows; i++)
            {

                NpcRoaming shadowInstance = Instantiate(ShadowToInstantiate(), Vector3.zero, Quaternion.identity).GetComponent<NpcRoaming>();

                shadowInstance.SetAreaRoamManager(this);

                shadowInstance.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);
                shadowInstance.SetCenterNodes(m_centerNodes);
                shadowInstance.SetExitNodes(m_exitNodes);
                shadowInstance.SetHouseNodes(m_npcHouseNodes);
                shadowInstance.SetInteriorNodes(m_npcInteriorNodes);
                shadowInstance.SetPathTag((uint)i + 1);

                shadowInstance.transform.parent = m_npcShadowsHolder.transform;
                shadowInstance.gameObject.SetActive(false);
                m_npcShadows.Add(shadowInstance);
            }

            if (m_isExtraPoliceActivated)
            {
                for (int i = 0; i < m_maxPoliceShadowsAlreadyInScene; i++)
                {

                    NpcRoaming shadowInstance = Instantiate(m_shadowPoliceNpcGameObject, Vector3.zero, Quaternion.identity).GetComponent<NpcRoaming>();

                    shadowInstance.SetAreaRoamManager(this);

                    shadowInstance.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);
                    shadowInstance.SetCenterNodes(m_centerNodes);
                    shadowInstance.SetExitNodes(m_exitNodes);
                    shadowInstance.SetHouseNodes(m_npcHouseNodes);
                    shadowInstance.SetInteriorNodes(m_npcInteriorNodes);
                    shadowInstance.SetPathTag((uint)i + 1);

                    shadowInstance.transform.parent = m_npcShadowsHolder.transform;
                    shadowInstance.gameObject.SetActive(false);
                    m_npcPoliceShadows.Add(shadowInstance);
                }
            }
        }


        /* Function to create the shadow that is gonna spawn in the roaming,  
         * basically will check random based on preference numbers. 
         * Rich Shadow Preference Spawning
         * Central Shadow Preference Spawning
         * Poor Shadow Preference Spawning 
        */
        private GameObject ShadowToInstantiate()
        {

            // Weights are in prefab order rich, central, poor. The index that
            // RandomExtensions.Choose returns selects the prefab below, and any other index falls
            // back to the first prefab.
            float[] bias = { m_chanceRichShadowSpawn, m_chanceCentralShadowSpawn, m_chancePoorShadowSpawn };

            switch (RandomExtensions.Choose(bias))
            {
                case 0:
                    return m_shadowNpcGameObject;
                case 1:
                    return m_shadowCentralNpcGameObject;
                case 2:
                    return m_shadowPoorNpcGameObject;
                default:
                    return m_shadowNpcGameObject;
            }
        }

        /// <summary>
        /// Makes a character fully visible and solid: colliders are turned on, every
        /// SpriteRenderer, including inactive ones, is set to opaque white on Mid-Ground, and
        /// walking speed is set to 2.
        /// </summary>
        private void ResetToOpaqueCharacterColliderAndAlpha(NpcRoaming npcRoaming)
        {
            foreach (var collider in npcRoaming.GetComponentsInChildren<Collider2D>())
            {
                    collider.enabled = true;
            }
            foreach (var spriteRenderer in npcRoaming.GetComponentsInChildren<SpriteRenderer>(true))
            {
                    spriteRenderer.color = new Color(1, 1, 1, 1);
                    spriteRenderer.sortingLayerName = "Mid-Ground";
            }

            npcRoaming.SetMovementSpeed(2);
        }

        /// <summary>
        /// Makes a character invisible and non-solid: colliders are turned off and active
        /// SpriteRenderers become transparent on Mid-Ground. It is used before a character plays a
        /// door exit, and before the Central_e4 fade-ins that start from zero alpha.
        /// </summary>
        private void ResetToFadeCharacterColliderAndAlpha(NpcRoaming npcRoaming)
        {
            foreach (var collider in npcRoaming.GetComponentsInChildren<Collider2D>())
            {
                    collider.enabled = false;
            }
            foreach (var spriteRenderer in npcRoaming.GetComponentsInChildren<SpriteRenderer>())
            {
                    spriteRenderer.color = new Color(1, 1, 1, 0);
                    spriteRenderer.sortingLayerName = "Mid-Ground";
            }
        }

        /// <summary>
        /// In Rich_c1, removes interior entry 0 when the story state and the game day match. It
        /// does so by raising EvRemoveInterior, which every subscribed manager handles with its own
        /// entry 0.
        /// </summary>
        private void CheckIfGilesShopIsOpen()
        {
            if (m_currentSceneName == "Rich_c1")
            {
                // && binds tighter than ||, so this reads as (first story variable completed and
                // day 15 or 16) or (second story variable completed and day 6).
                if (InkManager.Instance.GetVarState("myles_marinero").ToString() == "completado" && (GlobalTime.Instance.GameDay == 15 || GlobalTime.Instance.GameDay == 16)
                     || InkManager.Instance.GetVarState("myles_petardos").ToString() == "completado" && GlobalTime.Instance.GameDay == 6)
                {
                    // Checks this manager's list before raising the event for index 0.
                    if (m_interiorEntries.Count > 0)
                    {
                        EvRemoveInterior(0);
                    }
                }
            }
        }
        #endregion
    }
}
