/*
 * Builds the scene of objects that stay loaded for the session. PersistentGameObjects creates a
 * Persistent holder with the UI canvas and the shared data assets, then names the dialogue
 * portraits. It then runs the builders in a fixed order, each reading from and filling that
 * holder: the managers, the UIManager, player, dialogue, pause, HUD, new day, screens and debug,
 * and last the fade. Story joins the .ink files into one story text per language for the
 * InkManager.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Unwilling.Audio;
using Unwilling.Character;
using Unwilling.Environment;
using Unwilling.Hud;
using Unwilling.Ink;
using Unwilling.Input;
using Unwilling.Interlude;
using Unwilling.Missions;
using Unwilling.Pathfinder;
using Unwilling.Roaming;
using Unwilling.Save;
using Unwilling.Scenes;
using Unwilling.ScriptableObjects;
using Unwilling.Transitions;
using Unwilling.UI;
using Unwilling.UI.Commerce;
using Unwilling.UI.Ending;
using Unwilling.UI.Map;
using Unwilling.UI.Notebook;
using Unwilling.UI.Pause;
using Unwilling.Inventory;

namespace Unwilling.Example
{
    /// <summary>What the parts of PersistentGameObjects share while they are built.</summary>
    public sealed class Persistent
    {
        /// <summary>
        /// The UI canvas; the fade image is parented to it.
        /// </summary>
        public Transform Canvas;
        public UIManager UIManager;
        public TextMaskDataSO TextMask;
        public DialogueViewDataSO DialogueViewData;
        public MissionsDataSO Missions;
        public CommerceDataSO Commerce;
        public InventoryDataSO Inventory;
        /// <summary>
        /// Not assigned in PersistentGameObjects itself, so it starts out null there.
        /// </summary>
        public PlayerController Player;
    }

    public static partial class Scenes
    {
        /// <summary>
        /// The objects that stay loaded for the whole session: the managers, the player, the interfaces, the fade.
        /// </summary>
        [Scene("PersistentGameObjects")]
        private static void PersistentGameObjects()
        {
            Persistent scene = new Persistent
            {
                Canvas = Build.Add<Canvas>("UI_Canvas").transform,
                TextMask = ScriptableObject.CreateInstance<TextMaskDataSO>(),
                DialogueViewData = Assets.Load<DialogueViewDataSO>("Dialogue_View_Data"),
                Missions = Assets.Load<MissionsDataSO>("Missions_Data"),
                Commerce = Assets.Load<CommerceDataSO>("Commerce_Data"),
                Inventory = Assets.Load<InventoryDataSO>("Inventory_Data")
            };
            // Runs before any builder, so the portrait sprites are already on the dialogue data
            // when BuildDialogue receives it.
            NameSprites(scene.DialogueViewData);

            BuildManagers(scene);
            // Set after BuildManagers and before BuildPlayer, so only the builders from
            // BuildPlayer onward can read it from the holder.
            scene.UIManager = Build.Add<UIManager>("UIManager");
            BuildPlayer(scene);
            BuildDialogue(scene);
            BuildPause(scene);
            BuildHud(scene);
            BuildNewDay(scene);
            BuildScreens(scene);
            BuildDebug(scene);

            // Created after every builder, so among the canvas children built before it, it comes
            // last and draws over them.
            Image fade = Build.Image("Fade", scene.Canvas, "black");
            fade.color = Color.black;
            fade.gameObject.AddComponent<FadeTransition>();
        }

        static partial void BuildScreens(Persistent scene);

        static partial void BuildDebug(Persistent scene);

        /// <summary>
        /// The managers that keep the game's state, each with its data. (GameSceneManager is not here: InitScript
        /// makes it, on its own object kept across loads, before this scene loads; a second one would load every
        /// scene of a saved game twice.)
        /// </summary>
        private static void BuildManagers(Persistent scene)
        {
            Build.Add<InputRewiredManager>("InputRewiredManager");
            Build.Add<ResetGame>("ResetGame");
            Build.Add<SaveGameManager>("SaveGameManager");
            Build.Add<TimedEventsManager>("TimedEventsManager");
            Build.Add<AudioController>("AudioController");
            Build.Add<DailyNotesManager>("DailyNotesManager");
            Build.Add<EndingManager>("EndingManager");
            Build.Add<CityPathfinder>("CityPathfinder");
            Build.Add<ObjectDataManager>("ObjectDataManager");
            Build.Add<TheaterBurns>("TheaterBurns");

            // Built inactive and switched on only after all eight story fields are filled, so the
            // manager's Awake sees every story.
            InkManager ink = Build.Object("InkManager", null, false).AddComponent<InkManager>();
            // languages[i] pairs with fields[i]. Index 0, null, is the master story with no
            // translation; each other entry takes its language's translated files.
            string[] languages = { null, "Spanish", "French", "Italian", "Greek", "Chinese", "Korean", "Japanese" };
            string[] fields = { "m_masterInkAsset", "m_masterInkAsset_ES", "m_masterInkAsset_FR", "m_masterInkAsset_IT", "m_masterInkAsset_GR", "m_masterInkAsset_CH", "m_masterInkAsset_KR", "m_masterInkAsset_JP" };
            for (int i = 0; i < fields.Length; i++)
            {
                Build.Set(ink, fields[i], Story(languages[i]));
            }
            ink.gameObject.SetActive(true);

            InkDataManager inkData = Build.Add<InkDataManager>("InkDataManager");
            // FromJsonOverwrite sets the serialized fields named in Ink_Data.json and leaves the
            // others unchanged; a missing file makes ReadAllText throw.
            JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(Assets.Folder, "Ink_Data.json")), inkData);

            // The A* graph that each city scene's AreaRoamManager loads its own cached graph into
            Build.Add<AstarPath>("AstarPath");
            RoamingDataManager roaming = Build.Add<RoamingDataManager>("RoamingDataManager");
            PrefabsNPCDataSO npcPrefabs = Assets.Load<PrefabsNPCDataSO>("Prefabs_NPC_Data");
            NpcPrefabs(npcPrefabs);
            Build.Set(roaming, "m_NPCPrefabsDataSO", npcPrefabs);
            Build.Set(roaming, "m_NPCRoamingDataSO", Assets.Load<RoamingNPCDataSO>("Roaming_NPC_Data"));
            // This runs after the two data assets are set, so a field of the same name in
            // Roaming_Data.json would replace them.
            JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(Assets.Folder, "Roaming_Data.json")), roaming);

            Build.Set(Build.Add<MissionDataManager>("MissionDataManager"), "m_missionDataSO", scene.Missions);
            Build.Set(Build.Add<NotebookModel>("NotebookModel"), "m_missionsDataSO", scene.Missions);

            InventoryModel inventory = Build.Add<InventoryModel>("InventoryModel");
            Build.Set(inventory, "m_commerceDataSO", scene.Commerce);
            Build.Set(inventory, "m_inventoryDataSO", scene.Inventory);
            Build.Set(Build.Add<CommerceModel>("CommerceModel"), "m_commerceDataSO", scene.Commerce);

            CityNodesDataSO cityNodes = Assets.Load<CityNodesDataSO>("City_Nodes_Data");
            MapTeleportDataSO map = Assets.Load<MapTeleportDataSO>("Map_Data");
            // The city nodes are set on the map data before MapModel receives it.
            Build.Set(map, "m_cityNodesDataSO", cityNodes);
            Build.Set(Build.Add<MapModel>("MapModel"), "m_mapTeleportDataSO", map);

            Build.Set(Build.Add<ShadowInteriorManager>("ShadowInteriorManager"), "m_shadowGroupsSO", Assets.Load<InteriorShadowGroupsSO>("Interior_Shadow_Groups"));
            Build.Set(Build.Add<InterludeManager>("InterludeManager"), "m_interludeDataSO", Assets.Load<InterludeDataSO>("Interlude_Data"));

            DanaPainManager danaPain = Build.Add<DanaPainManager>("DanaPainManager");
            // Three thresholds, in in-game minutes: 60, 120 and 180.
            Build.Set(danaPain, "m_minutesIngameUntilPainStarts", new List<float> { 60f, 120f, 180f });
        }

        /// <summary>
        /// The story: every .ink file of src/Data/Story, as the ink compiler joins a story's includes. A language's
        /// story takes, for each file, its translation in the language's folder (src/Data/Story/Spanish...) if it has one.
        /// </summary>
        public static TextAsset Story(string language = null)
        {
            // GetFiles reads only the .ink files directly in this folder; language subfolders are
            // not searched.
            string folder = Path.Combine(Assets.Folder, "Story");
            // For Spanish and a file a.ink, it uses Story/Spanish/a.ink when that file exists,
            // else the master a.ink; with no language, every file stays the master.
            string Translated(string file) => language != null && File.Exists(Path.Combine(folder, language, Path.GetFileName(file))) ? Path.Combine(folder, language, Path.GetFileName(file)) : file;
            // Files are sorted by ordinal name, so the order is the same on every system. They are
            // joined with a newline, and an empty folder gives an empty story.
            string text = string.Join("\n", Directory.GetFiles(folder, "*.ink").OrderBy(f => f, System.StringComparer.Ordinal).Select(f => File.ReadAllText(Translated(f))));
            // Named Master, or Master_ plus the language, e.g. Master_Spanish.
            return new TextAsset(text) { name = language == null ? "Master" : "Master_" + language };
        }

        /// <summary>The portraits of the dialogue data, known by their character's name.</summary>
        private static void NameSprites(DialogueViewDataSO data)
        {
            foreach (DialogueViewDataSO.CharacterData character in data.CharData)
            {
                // The name is lowercased with the invariant culture, so a character named Dana
                // gets portrait_dana and portrait_dana_eyes_closed.
                character.charPortraitSprite = Build.Sprite("portrait_" + character.charName.ToLowerInvariant());
                character.charPortraitClosedEyesSprite = Build.Sprite("portrait_" + character.charName.ToLowerInvariant() + "_eyes_closed");
            }
        }
    }
}
