/*
 * Holds the runtime state of every city shop: per-object prices and stock, a per-day price
 * history, and the list of items sold today. It is built from a CommerceDataSO asset on a new game
 * and replaced wholesale when a save loads. LoadShop produces a ShopDataView for the controller,
 * with prices scaled by per-shop, random and story-driven multipliers; SaveData writes the edited
 * quantities back. UpdateNewDayShop restocks shops, moves prices according to yesterday's sales
 * and raises EvResetCommerce. On a fixed in-game interval, Update also removes one unit of stock
 * from a random shop.
 */
namespace Unwilling.UI.Commerce
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using Inventory;
    using Timer;
    using Ink;
    using Character;
    using Utils;
    using Save;
    using ScriptableObjects;
    using Interior;
    using System;

    public class CommerceModel : Singleton<CommerceModel>
    {
        #region Private Variables
        /// <summary>
        /// Source of shop names, owners, sprites and per-object base values. Shop and object
        /// indices here are assumed to match those in m_cityShopsData, because InitNewGame builds
        /// that list in the same order.
        /// </summary>
        [SerializeField] CommerceDataSO m_commerceDataSO;

        private InventoryModel m_inventoryModel;

        [SerializeField] float m_buyModifier = 1.1f;    // Modifier set to buy prices to make them different from sell prices
        [SerializeField] float m_randomIntervalBuyModifier = 60f;
        /// <summary>
        /// Reset in every LoadShop call from an Ink variable, and multiplied into every displayed
        /// price.
        /// </summary>
        private float m_wallace_market_modifier = 1f;
        [SerializeField] float m_targetSecondsUntilRandomBuy = 10000000f; // Total day seconds at which the next random sell happens

        /// <summary>
        /// One entry per shop, each holding one entry per catalogue object in catalogue order.
        /// </summary>
        [SerializeField] List<RuntimeShopData> m_cityShopsData = new List<RuntimeShopData>();
        /// <summary>
        /// Filled by controller purchases and by BuyOneRandomItem, read once per day by
        /// UpdateNewDayShop, then cleared.
        /// </summary>
        [SerializeField] List<RuntimeObjectData> m_objectsSoldDaily = new List<RuntimeObjectData>();
        /// <summary>
        /// Indexed by game day. Each day's entry is derived from the previous day's, and
        /// InitNewGame creates 21 entries.
        /// </summary>
        [SerializeField] List<PriceOfObjectsEveryDay> m_priceForItemsEveryday = new List<PriceOfObjectsEveryDay>();

        #endregion

        #region Public Variables
        public List<RuntimeShopData> CityShopsData
        {
            get => m_cityShopsData;
            set => m_cityShopsData = value;
        }

        public List<RuntimeObjectData> ObjectsSoldDaily
        {
            get => m_objectsSoldDaily;
            set => m_objectsSoldDaily = value;
        }

        public List<PriceOfObjectsEveryDay> PriceForItemsEveryday
        {
            get => m_priceForItemsEveryday;
            set => m_priceForItemsEveryday = value;
        }

        #endregion


        #region Unity Callbacks
        protected CommerceModel() { }
        #endregion
        void Awake()
        {
            Init();
            // Loading a save swaps in the saved lists; a game reset rebuilds everything through
            // Init.
            SaveGameManager.SaveLoaded += LoadDataShopFromSave;
            ResetGame.EvInitGame += Init;
        }

        #region Update Methods

        void Update()
        {
            // Checked every frame. CalculateNextRandomSell runs first, so the target moves forward
            // and the sale fires once per interval rather than on every frame.
            if (GlobalTime.Instance.TotalDaySeconds >= m_targetSecondsUntilRandomBuy)
            {
                // Periodically a random item is going to be bought by a random shop
                CalculateNextRandomSell();
                BuyOneRandomItem();
            }
        }
        #endregion

        #region OnDestroy Methods
        void OnDestroy()
        {
			SaveGameManager.SaveLoaded -= LoadDataShopFromSave;
            ResetGame.EvInitGame -= Init;
        }
		#endregion

		#region Initialization

		private void Init()
        {
            // Initialize the singleton
            m_inventoryModel = InventoryModel.Instance;

            // Initializes new game stuff
            InitNewGame();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Loads a commerce shop and returns its data to render in the view
        /// </summary>
        public ShopDataView LoadShop(string shopName)
        {
            // If no shop name matches, the returned view keeps shopIndex 0 and a null shopObjects
            // list.
            ShopDataView shopView = new ShopDataView();

            // Each recognized value of the Ink variable maps to a fixed multiplier between 0.2 and
            // 2; any other value gives 1.
            switch (InkManager.Instance.GetVarState("wallace_mercado").ToString()) {
                case "subir1":
                    this.m_wallace_market_modifier = 1.2f;
                    break;
                case "subir2":
                    this.m_wallace_market_modifier = 1.5f;
                    break;
                case "subir3":
                    this.m_wallace_market_modifier = 2f;
                    break;
                case "bajar1":
                    this.m_wallace_market_modifier = 0.8f;
                    break;
                case "bajar2":
                    this.m_wallace_market_modifier = 0.5f;
                    break;
                case "bajar3":
                    this.m_wallace_market_modifier = 0.2f;
                    break;
                default:
                    this.m_wallace_market_modifier = 1f;
                    break;
            }

            for (int i = 0; i < m_cityShopsData.Count; i++)
            {
                // Matching ignores case.
                if (m_cityShopsData[i].shopName.ToLower() == shopName.ToLower())
                {
                    shopView.shopIndex = i;
                    shopView.shopName = m_cityShopsData[i].shopName;
                    shopView.shopOwnerFullName = m_cityShopsData[i].shopOwnerFullName;

                    // The shop's position in m_cityShopsData is reused as its index in the asset,
                    // which relies on both lists being in the same order.
                    shopView.shopOwnerImageSprite = m_commerceDataSO.CommerceShopsData[i].characterSprite;

                    shopView.shopObjects = new List<ShopDataView.ShopDataViewObject>();

                    for (int j = 0; j < m_commerceDataSO.CommerceObjData.Count; j++)
                    {
                        // Displayed price is round(base × per-shop object modifier × shop random
                        // modifier × market modifier). Example: base buy 11, object modifier 1,
                        // random modifier 1, market modifier 1.2 gives 13.2, which rounds to 13.
                        shopView.shopObjects.Add(
                            new ShopDataView.ShopDataViewObject(
                                j,
                                m_cityShopsData[i].objectsData[j].objectName,
                                Mathf.RoundToInt(m_cityShopsData[i].objectsData[j].sellValue * m_cityShopsData[i].objectsData[j].sellModifierValue * m_cityShopsData[i].randomPriceModifier * m_wallace_market_modifier),
                                Mathf.RoundToInt(m_cityShopsData[i].objectsData[j].buyValue * m_cityShopsData[i].objectsData[j].buyModifierValue * m_cityShopsData[i].randomPriceModifier * m_wallace_market_modifier),
                                m_inventoryModel.ObjectQuantities[j],
                                m_cityShopsData[i].objectsData[j].initialQuantity,
                                 m_cityShopsData[i].objectsData[j].availableQuantity,
                                m_commerceDataSO.CommerceObjData[j].image));
                    }
                }
            }
            // The view holds copies of quantities and prices; edits to it reach the runtime data
            // only through SaveData.
            return shopView;
        }

        /// <summary>
        /// Runs on new-game setup and, going by the comments, once per day. It restocks every shop,
        /// derives the current day's price list from the previous day and today's sales, clears the
        /// sales, and triggers the controllers' daily reset.
        /// </summary>
        public void UpdateNewDayShop()
        {
            // Initial quantities for each shop;
            if (GlobalTime.Instance.GameDay == 1)
            {
                for (int i = 0; i < m_cityShopsData.Count; i++)
                {
                    for (int j = 0; j < m_cityShopsData[i].objectsData.Count; j++)
                    {
                        // Random.Range with ints excludes the upper bound, so day one stocks 2, 3
                        // or 4 of each object.
                        m_cityShopsData[i].objectsData[j].initialQuantity = UnityEngine.Random.Range(2, 5);
                        m_cityShopsData[i].objectsData[j].availableQuantity = m_cityShopsData[i].objectsData[j].initialQuantity;
                    }
                }
            }
            else
            {
                for (int i = 0; i < m_cityShopsData.Count; i++)
                {
                    // Any price shift from earlier days is discarded and the shop goes back to
                    // neutral pricing.
                    m_cityShopsData[i].randomPriceModifier = 1f;
                    for (int j = 0; j < m_cityShopsData[i].objectsData.Count; j++)
                    {
                        // Restock is initialQuantity / 2 (integer division) plus 1, clamped to
                        // 1..4. Example: initial 3 gives 1 + 1 = 2.
                        m_cityShopsData[i].objectsData[j].availableQuantity += Mathf.Clamp(Mathf.FloorToInt(m_cityShopsData[i].objectsData[j].initialQuantity / 2) + 1, 1, 4);
                        // Brings stock back to 5 or less by removing 0 to 2 units at a time; a
                        // draw of 0 just repeats. Example: 4 + 2 = 6, which then drops to 5 or 4.
                        while (m_cityShopsData[i].objectsData[j].availableQuantity > 5)
                        {
                            m_cityShopsData[i].objectsData[j].availableQuantity -= UnityEngine.Random.Range(0, 3);
                        }
                    }
                }
            }

            // Changing prices
            List<RuntimeObjectData> objectsToCheckPrice = new List<RuntimeObjectData>();

            if (m_priceForItemsEveryday.Count > 0)
            {
                // Copies each entry so that changes to today's list do not alter yesterday's
                // stored entry.
                objectsToCheckPrice = m_priceForItemsEveryday[GlobalTime.Instance.GameDay - 1].objectsToCheckPrice.Select(o => new RuntimeObjectData(o.objectName, o.sellValue, o.buyValue)).ToList();
                if (m_objectsSoldDaily.Count > 0)
                {
                    // Each sale record shifts every price: the sold object rises by 1 and every
                    // other object falls by 0.1. Example: two sales of one item raise it by 2 and
                    // lower each other item by 0.2. Buy price is always recomputed as sell ×
                    // m_buyModifier.
                    for (int i = 0; i < m_objectsSoldDaily.Count; i++)
                    {
                        for (int j = 0; j < m_cityShopsData.Count; j++)
                        {
                            for (int k = 0; k < m_cityShopsData[j].objectsData.Count; k++)
                            {
                                if (m_objectsSoldDaily[i].objectName == m_cityShopsData[j].objectsData[k].objectName)
                                {
                                    m_cityShopsData[j].objectsData[k].sellValue++;
                                }
                                else
                                {
                                    m_cityShopsData[j].objectsData[k].sellValue -= 0.1f;
                                }

                                m_cityShopsData[j].objectsData[k].buyValue = m_cityShopsData[j].objectsData[k].sellValue * m_buyModifier;
                            }
                        }

                        // Applies the same shift to the day's price list, matched by name against
                        // the asset. That list is in catalogue order, so position j is object j.
                        for (int j = 0; j < m_commerceDataSO.CommerceObjData.Count; j++)
                        {
                            if (m_objectsSoldDaily[i].objectName == m_commerceDataSO.CommerceObjData[j].name)
                            {
                                objectsToCheckPrice[j].sellValue++;
                            }
                            else
                            {
                                objectsToCheckPrice[j].sellValue -= 0.1f;
                            }

                            objectsToCheckPrice[j].buyValue = objectsToCheckPrice[j].sellValue * m_buyModifier;
                        }
                    }
                }

                // Read from GameDay - 1 and written to GameDay, so each day's list builds on the
                // previous one.
                m_priceForItemsEveryday[GlobalTime.Instance.GameDay] = new PriceOfObjectsEveryDay(objectsToCheckPrice);
            }

            // Clear the daily objects sold
            m_objectsSoldDaily.Clear();

            // Only fires if a controller has subscribed; CommerceController then resets its daily
            // purchase counter and visual slots.
            if (CommerceController.EvResetCommerce != null)
            {                
                // Resetting the items bought today
                CommerceController.EvResetCommerce.Invoke();
            }
        }

        /// <summary>
        /// Writes a closed shop's quantities back: stock goes to the matching shop by name,
        /// ignoring case, and the player's counts go into the inventory list. objectIndex selects
        /// the slot in both.
        /// </summary>
        public void SaveData(ShopDataView shopToSave)
        {
            List<int> objectQuantities = m_inventoryModel.ObjectQuantities;

            foreach (RuntimeShopData shopToUpdate in m_cityShopsData.Where(shopToUpdate => (shopToUpdate.shopName.ToLower() == shopToSave.shopName.ToLower())))
            {
                for (int i = 0; i < shopToSave.shopObjects.Count; i++)
                {
                    shopToUpdate.objectsData[shopToSave.shopObjects[i].objectIndex].availableQuantity = shopToSave.shopObjects[i].availableQuantity;
                    shopToUpdate.objectsData[shopToSave.shopObjects[i].objectIndex].initialQuantity = shopToSave.shopObjects[i].initialQuantity;
                    objectQuantities[shopToSave.shopObjects[i].objectIndex] = shopToSave.shopObjects[i].inventoryQuantity;
                }
            }

            // The list is assigned back after editing, so any logic in the ObjectQuantities setter
            // runs.
            m_inventoryModel.ObjectQuantities = objectQuantities;
        }

        /// <summary>
        /// Serializable so it can live in the inspector list and be stored in SaveGameData.
        /// </summary>
        [Serializable]
        public class RuntimeShopData
        {
            public string shopName;
            public string shopOwnerFullName;
            public float randomPriceModifier;
            public List<RuntimeObjectShopData> objectsData = new List<RuntimeObjectShopData>();

            [Serializable]
            public class RuntimeObjectShopData
            {
                public string objectName;
                public float sellValue;
                public float buyValue;
                public float sellModifierValue;
                public float buyModifierValue;
                public int initialQuantity;
                public int availableQuantity;

                public RuntimeObjectShopData(string _objectName = "", float _sellAmount = 0f, float _buyAmount = 0f, float _sellModifier = 0f, float _buyModifier = 0f, int _initialQuantity = 0, int _availableQuantity = 0)
                {
                    objectName = _objectName;
                    sellValue = _sellAmount;
                    buyValue = _buyAmount;
                    sellModifierValue = _sellModifier;
                    buyModifierValue = _buyModifier;
                    initialQuantity = _initialQuantity;
                    availableQuantity = _availableQuantity;
                }
            }
        }

        /// <summary>
        /// A snapshot of an object's name and prices. It is used both as a daily sale record and as
        /// one entry in a day's price list.
        /// </summary>
        [Serializable]
        public class RuntimeObjectData
        {
            public string objectName;
            public float sellValue;
            public float buyValue;

            public RuntimeObjectData(string _objectName = "", float _sell = 0f, float _buy = 0f)
            {
                objectName = _objectName;
                sellValue = _sell;
                buyValue = _buy;
            }
        }

        [Serializable]
        public class PriceOfObjectsEveryDay
        {
            public List<RuntimeObjectData> objectsToCheckPrice = new List<RuntimeObjectData>();

            public PriceOfObjectsEveryDay(List<RuntimeObjectData> _objectsToCheckPrice)
            {
                objectsToCheckPrice = _objectsToCheckPrice;
            }
        }

        /// <summary>
        /// A display-ready snapshot of a single shop: the controller edits it during a visit, and
        /// SaveData reads it on close.
        /// </summary>
        public class ShopDataView
        {
            #region Private Variables
            public string shopName = string.Empty;
            public string shopOwnerFullName = string.Empty;
            public int shopIndex;
            public Sprite shopOwnerImageSprite;
            public List<ShopDataViewObject> shopObjects;

            public class ShopDataViewObject
            {
                #region Private Variables
                public int objectIndex;
                public string objectName;
                public float sellValue;
                public float buyValue;
                public int inventoryQuantity;
                public int initialQuantity;
                public int availableQuantity;
                public Sprite image;
                #endregion

                public ShopDataViewObject(int _objectIndex = 0, string _objectName = "", float _sell = 0f, float _buy = 0f, int _inventoryQuantity = 0, int _initialQuantity = 0, int _availableQuantity = 0, Sprite _image = null)
                {
                    objectIndex = _objectIndex;
                    objectName = _objectName;
                    sellValue = _sell;
                    buyValue = _buy;
                    inventoryQuantity = _inventoryQuantity;
                    initialQuantity = _initialQuantity;
                    availableQuantity = _availableQuantity;
                    image = _image;
                }

            }
            #endregion
        }
        #endregion

        #region Private Methods

        private void InitNewGame()
        {
            // Clears all three lists before rebuilding, so a game reset leaves no stale shops,
            // prices or sales.
            m_cityShopsData.Clear();
            m_priceForItemsEveryday.Clear();
            m_objectsSoldDaily.Clear();

            // Creates one runtime shop per asset entry, each with every catalogue object at its
            // base sell value and sell × m_buyModifier as its buy value.
            for (int i = 0; i < m_commerceDataSO.CommerceShopsData.Count; i++)
            {
                RuntimeShopData shopData = new RuntimeShopData();
                shopData.shopName = m_commerceDataSO.CommerceShopsData[i].name;
                shopData.shopOwnerFullName = m_commerceDataSO.CommerceShopsData[i].fullName;
                m_cityShopsData.Add(shopData);

                shopData.randomPriceModifier = 1.0f;

                for (int j = 0; j < m_commerceDataSO.CommerceObjData.Count; j++)
                {
                    shopData.objectsData.Add(new RuntimeShopData.RuntimeObjectShopData(m_commerceDataSO.CommerceObjData[j].name, m_commerceDataSO.CommerceObjData[j].sell, (m_commerceDataSO.CommerceObjData[j].sell * m_buyModifier), m_commerceDataSO.CommerceShopsData[i].commerceShopObjectData[j].sellModifier, m_commerceDataSO.CommerceShopsData[i].commerceShopObjectData[j].buyModifier, m_commerceDataSO.CommerceShopsData[i].commerceShopObjectData[j].initQuantity, m_commerceDataSO.CommerceShopsData[i].commerceShopObjectData[j].availableInit));
                }
            }

            // Seeds 21 day entries with base prices, so UpdateNewDayShop always has a previous day
            // to read and a slot to write.
            for (int i = 0; i < 21; i++)
            {
                List<RuntimeObjectData> objectsToCheckPrice = new List<RuntimeObjectData>();

                for (int j = 0; j < m_commerceDataSO.CommerceObjData.Count; j++)
                {
                    objectsToCheckPrice.Add(new RuntimeObjectData(m_commerceDataSO.CommerceObjData[j].name, m_commerceDataSO.CommerceObjData[j].sell, (m_commerceDataSO.CommerceObjData[j].sell * m_buyModifier)));
                }

                m_priceForItemsEveryday.Add(new PriceOfObjectsEveryDay(objectsToCheckPrice));
            }

            // Initial shop quantities and prices
            UpdateNewDayShop();

            // Setting a random date for the next global buy
            CalculateNextRandomSell();
        }

        /// <summary>
        /// Sets the next background sale 240 in-game minutes ahead. Example: at 30000 total day
        /// seconds the target becomes 30000 + 14400 = 44400.
        /// </summary>
        void CalculateNextRandomSell()
        {
            // CALCULATE THE NEXT SELL INTERVAL
            float totalSeconds = GlobalTime.Instance.TotalDaySeconds;
            // CALCULATE THE MINUTES BETWEEN SELLS
            int randomMinutes = 240;
            // CALCULATE THE SECONDS BETWEEN SELLS (MULTIPLY THE MINUTES BETWEEN SELLS * 60)
            int minutesToSeconds = (randomMinutes * 60);
            // CALCULATE THE TARGET SECONDS TO KNOW WHEN THE NEXT RANDOM SELL WILL HAPPEN (ADD THE MINUTES TO SECONDS (* 60) TO THE CURRENT TOTAL SECONDS)
            m_targetSecondsUntilRandomBuy = (totalSeconds + minutesToSeconds);
        }

        /// <summary>
        /// Simulates an outside customer: picks a shop by the rule below and a random object it has
        /// in stock, removes one unit, and records the sale so prices react the next day.
        /// </summary>
        void BuyOneRandomItem()
        {
            bool acceptShop = true;

            int shop = UnityEngine.Random.Range(0, m_cityShopsData.Count);

            // Draws repeatedly until a shop is found whose linked interior is not the one the
            // player is in. A name not listed in the switch leaves acceptShop true, so the draw
            // repeats.
            do
            {
                shop = UnityEngine.Random.Range(0, m_cityShopsData.Count);
                switch (m_cityShopsData[shop].shopName)
                {
                    case "HARRIET":
                        if (PlayerController.Instance.CurrentInterior != InteriorManager.InteriorToTransition.EXTERIOR)
                            acceptShop = false;
                        break;

                    case "GAIL":
                        if (PlayerController.Instance.CurrentInterior != InteriorManager.InteriorToTransition.GAIL_SHOP)
                            acceptShop = false;
                        break;
                    case "FLORENCE":
                        if (PlayerController.Instance.CurrentInterior != InteriorManager.InteriorToTransition.FLORENCE_SHOP)
                            acceptShop = false;
                        break;
                    case "THOMAS":
                        if (PlayerController.Instance.CurrentInterior != InteriorManager.InteriorToTransition.THOMAS_SHOP)
                            acceptShop = false;
                        break;
                    case "LLOYD":
                        if (PlayerController.Instance.CurrentInterior != InteriorManager.InteriorToTransition.LLOYD_SHOP)
                            acceptShop = false;
                        break;
                }
            } while (acceptShop);

            // Returns when the chosen shop has no stock, which also guarantees the loop below can
            // find an object in stock.
            if (!m_cityShopsData[shop].objectsData.Any(o => o.availableQuantity > 0))
                return;

            int random = UnityEngine.Random.Range(0, m_cityShopsData[shop].objectsData.Count);

            // Check if the object can be bought.
            // If not, get another random object
            bool canBeBought = true;
            // Keeps drawing objects until one has stock above zero.
            do
            {
                random = UnityEngine.Random.Range(0, m_cityShopsData[shop].objectsData.Count);
                // Check
                if (m_cityShopsData[shop].objectsData[random].availableQuantity > 0)
                {
                    canBeBought = false;
                }
            } while (canBeBought);

            m_cityShopsData[shop].objectsData[random].availableQuantity--;
            // The chosen object had stock, so this clamp only enforces a floor of 0.
            m_cityShopsData[shop].objectsData[random].availableQuantity = Mathf.Clamp(m_cityShopsData[shop].objectsData[random].availableQuantity, 0, int.MaxValue);

            m_objectsSoldDaily.Add(new RuntimeObjectData(m_cityShopsData[shop].objectsData[random].objectName, m_cityShopsData[shop].objectsData[random].sellValue, m_cityShopsData[shop].objectsData[random].buyValue));
        }

        /// <summary>
        /// Takes the saved lists by reference in place of the current ones; nothing is rebuilt or
        /// validated.
        /// </summary>
        void LoadDataShopFromSave(SaveGameData saveGameData)
        {
            m_priceForItemsEveryday = saveGameData.PriceOfObjectsEveryDay;
            m_cityShopsData = saveGameData.CityShopsData;
            m_objectsSoldDaily = saveGameData.ObjectsSoldDaily;
        }
		#endregion
	}
}
