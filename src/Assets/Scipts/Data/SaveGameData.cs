/*
 * Holds the state that is saved and loaded as one serializable object of public fields: player
 * identity and options, money and inventory lists, shop prices, notebook and document data, game
 * time and interlude state, and where the player stands in the world and the story. Every field
 * has a default, and every list starts empty rather than null, so a new instance can be filled or
 * read without null checks.
 */
using System.Collections.Generic;
using Unwilling.Inventory;
using Unwilling.UI.Commerce;
using Unwilling.UI.Notebook;
using Unwilling.Interlude;
using Unwilling.Missions;
using Unwilling.Interior;
using Unwilling.Character;

namespace Unwilling.Save
{
	/// <summary>
	/// The attribute lets serializers that honor System.Serializable, such as Unity's, write and
	/// read these public fields.
	/// </summary>
	[System.Serializable]
	public class SaveGameData
    {
		//Player data
		public string PlayerName = string.Empty;
		public string ProNoun = string.Empty;
		public bool PlayerCanSaveAnywhere = false;
		public bool IsPlayerGenderMale = false;

		//General data/settings
		public int			Money = 0;
		/// <summary>
		/// Object quantities, last bought prices and names are three separate lists, and nothing
		/// here links them, so code that reads them by position must keep their order and lengths
		/// matched.
		/// </summary>
		public List<int>	ObjectQuantities = new List<int>();
		public List<float>	ObjectLastPriceBought = new List<float>();
		public List<string> ObjectNames = new List<string>();
		public List<string> DocumentNames = new List<string>();

		public List<string> NewspaperNames = new List<string>();
		public List<string> NotesToRead = new List<string>();
		public List<InventoryModel.RuntimePapersData> DocumentsToSave = new List<InventoryModel.RuntimePapersData>();
		public List<InventoryModel.RuntimePapersData> NewspapaersToSave = new List<InventoryModel.RuntimePapersData>();
        public List<NotebookModel.RuntimeNotebookData> NotebookData = new List<NotebookModel.RuntimeNotebookData>();
		public int AmountOfItemsBoughtToday = 0;
        public List<int> MapPlacesUnlocked = new List<int>();
		public List<CommerceModel.PriceOfObjectsEveryDay> PriceOfObjectsEveryDay = new List<CommerceModel.PriceOfObjectsEveryDay>();
		public List<CommerceModel.RuntimeShopData> CityShopsData = new List<CommerceModel.RuntimeShopData>();
		public List<CommerceModel.RuntimeObjectData> ObjectsSoldDaily = new List<CommerceModel.RuntimeObjectData>();

		public float SessionTime = 0f;
		public int GameDay = 0;
		public float DayTime = 0f;
		public float ChanceForAnInterludeToSpawn = 0f;
		public bool HasInterludeBeenSeen = false;
		public List<InterludeManager.RuntimeInterludes> InterludesRuntimeData = new List<InterludeManager.RuntimeInterludes>();
		public List<InterludeManager.RuntimeInterludes> ActiveInterludes = new List<InterludeManager.RuntimeInterludes>();

		public bool PlayerHasLeftHouse = false;
		public bool IsSleepingAtHome = false;
		/// <summary>
		/// Only X and Y of the player position are stored; there is no Z field.
		/// </summary>
		public float CurrentPlayerPostionX = 0;
		public float CurrentPlayerPostionY = 0;
		public string StoryState = string.Empty; //this is the pointers json data
		public int IndexOfNextDanaPoisonMessage = 0;
		public float SecondsPassedUntilNextMessageDanaPain = 0f;
		public bool IsInTheMiddleOfADream = false;
		public List<MissionDataManager.MissionData> MissionsToDeactivateAtTheEndOfTheDayData = new List<MissionDataManager.MissionData>();
		public List<int> ActiveShadowsInInterior = new List<int>();
		public string CurrentSceneQuadrant = string.Empty;
		/// <summary>
		/// Defaults to EXTERIOR, so a save that never sets it puts the player outside.
		/// </summary>
		public InteriorManager.InteriorToTransition CurrentInterior = InteriorManager.InteriorToTransition.EXTERIOR;
	}
}
