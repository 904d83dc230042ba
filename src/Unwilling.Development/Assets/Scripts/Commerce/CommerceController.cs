/*
 * Runs one shop visit from opening to closing and commits the result. ShowCommerce copies the
 * shop's data from CommerceModel, and the player's money and daily purchase count from
 * InventoryModel, into local fields. Each unpaused frame, Update polls input only while the state
 * is BUYING or SELLING and m_allowInput is set. Every view animation clears m_allowInput first and
 * restores it in its completion callback. Purchases and sales change only the local copies until
 * HideCommerce writes them back to the model, the inventory and the Ink variable. Day-reset and
 * save-load events rebuild the daily purchase counter.
 */
namespace Unwilling.UI.Commerce
{
    using FMODUnity;
    using Timer;
    using Ink;
    using Inventory;
    using Input;
    using static Unwilling.UI.UIExtensions;
    using UnityEngine;
    using Save;
    using Utils;

    public class CommerceController : MonoBehaviour
    {
        /// <summary>
        /// Invoked by CommerceModel.UpdateNewDayShop at the start of each day so that every
        /// listening controller clears its daily purchase counter.
        /// </summary>
        public static System.Action EvResetCommerce;
        #region Private Variables
        /// <summary>
        /// Stored by ShowCommerce and invoked only after the hide animation completes, so the
        /// caller resumes once the interface is gone.
        /// </summary>
        UIExtensions.UIAnimComplete commerceClosedCallback;

        [SerializeField]
        private CommerceModel m_commerceModel;
        [SerializeField]
        private CommerceView m_commerceView;
        [SerializeField]
        private int m_amountOfItemsAllowedToBuy = 10;

        [FMODUnity.EventRef]
        [SerializeField]
        private string m_buyObjectSound;
        [FMODUnity.EventRef]
        [SerializeField]
        private string m_sellObjectSound;

        /// <summary>
        /// Working copy of the open shop, built by CommerceModel.LoadShop; quantities change here
        /// and are persisted only by SaveData in HideCommerce.
        /// </summary>
        private CommerceModel.ShopDataView m_shopDataView = null;

        /// <summary>
        /// Local balance for the visit, written back to InventoryModel and the Ink variable when
        /// the shop closes.
        /// </summary>
        private int m_playerMoney;

        /// <summary>
        /// Gates input: UpdateCommerceState ignores HIDDEN and IN_TRANSITION, so no input is read
        /// while an animation runs.
        /// </summary>
        private CommerceState m_commerceState = CommerceState.HIDDEN;
        /// <summary>
        /// Holds the mode the player was in before pressing X; the SwitchMode callback flips it.
        /// </summary>
        private CommerceState m_previousCommerceState;

        /// <summary>
        /// Index into m_shopDataView.shopObjects, kept between 0 and Count - 1 by MoveUp and
        /// MoveDown.
        /// </summary>
        private int m_selectedObjIndex;

        private enum CommerceState
        {
            HIDDEN,
            IN_TRANSITION,
            BUYING,
            SELLING,
        }

        /// <summary>
        /// Cleared before each view animation and set again by that animation's callback, so
        /// presses during the animation are dropped.
        /// </summary>
        private bool m_allowInput;

        /// <summary>
        /// Number of purchases made today; its value before an increment doubles as the slot index
        /// passed to UpdateItemBoughtVisualFeedback.
        /// </summary>
        private int m_totalOfItemsBoughtToday;
        #endregion

        #region Public Variables
        public int SelectedObjectIndex => m_selectedObjIndex;
        #endregion

        #region Unity Callbacks

        /// <summary>
        /// Subscribing in Awake rather than OnEnable keeps the handlers attached while the object
        /// is disabled; OnDestroy removes the same three.
        /// </summary>
        private void Awake()
        {
            EvResetCommerce += ResetItemsBought;
            ResetGame.EvInitGame += ResetItemsBought;

            SaveGameManager.SaveLoaded += LoadItemsBought;
        }

        #region Update Methods
        private void Update()
        {
            // Input is not polled while the UI is paused, but the shop stays in its current state.
            if (UIManager.Instance.State != UIManager.UIState.PAUSE)
            {
                UpdateCommerceState();
            }
        }
        #endregion

        #region Destroy Methods

        private void OnDestroy()
        {
            EvResetCommerce -= ResetItemsBought;
            ResetGame.EvInitGame -= ResetItemsBought;

            SaveGameManager.SaveLoaded -= LoadItemsBought;
        }
		#endregion

		#endregion

		#region Public Methods

		/// <summary>
		/// Shows the commerce UI
		/// </summary>
		public void ShowCommerce(string shopName, UIExtensions.UIAnimComplete callback = null)
        {
            // A null callback is allowed; HideCommerce invokes it with ?.Invoke.
            commerceClosedCallback = callback;
            // Change state to transition
            m_commerceState = CommerceState.IN_TRANSITION;

            // Set selected object index
            m_selectedObjIndex = 0;

            // Initialize shop data with shopIndex
            m_shopDataView = m_commerceModel.LoadShop(shopName);
            // Money and purchase count are copied, not referenced, so nothing reaches
            // InventoryModel until HideCommerce.
            m_playerMoney = InventoryModel.Instance.Money;

            m_totalOfItemsBoughtToday = InventoryModel.Instance.TotalOfItemsBoughtToday;

            // Init objects in screen
            m_commerceView.SetShopObjectsAndData(m_shopDataView);

            // Update player money and player data
            m_commerceView.UpdatePlayerMoney(m_playerMoney);

            // Animate commerce interface in
            m_commerceView.ShowCommerceInterface(() => { m_commerceState = CommerceState.BUYING; m_allowInput = true;});
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Hides the commerce UI
        /// </summary>
        private void HideCommerce()
        {
            // Change state to transition
            m_commerceState = CommerceState.IN_TRANSITION;
            m_allowInput = false;

            // Whilst animating the shop sign out, save the data
            m_commerceModel.SaveData(m_shopDataView);

            // Commits the visit: shop and inventory quantities through SaveData, then money and
            // purchase count, then mirrors money into the Ink variable so dialogue sees the new
            // balance.
            InventoryModel.Instance.Money = m_playerMoney;
            InventoryModel.Instance.TotalOfItemsBoughtToday = m_totalOfItemsBoughtToday;

            InkManager.Instance.SetVarState("dinero", m_playerMoney);

            // The state stays IN_TRANSITION during the hide animation, so no input is read until
            // it becomes HIDDEN.
            m_commerceView.HideCommerceInterface(() => { m_commerceState = CommerceState.HIDDEN; commerceClosedCallback?.Invoke(); });
        }

        /// <summary>
        /// Update the state of the commerce UI
        /// </summary>
        private void UpdateCommerceState()
        {
            switch (m_commerceState)
            {
                case CommerceState.HIDDEN:
                    break;

                case CommerceState.IN_TRANSITION:
                    break;

                // BUYING has no body and falls through to SELLING, so both modes share the same
                // input polling.
                case CommerceState.BUYING:

                case CommerceState.SELLING:
                    if (m_allowInput)
                    {
                        CheckForInput();
                    }
                    break;
            }
        }

        /// <summary>
        /// Check for user input and acts accordingly.
        /// Up: 					move to different objects
        /// A button:				select, buy or sell an object
        /// X button: 				change from buying to selling and viceversa
        /// B button:				exits the commerce interface
        /// </summary>
        private void CheckForInput()
        {
            // The if/else chain handles only one button per frame, in this priority order. Down
            // advances the index and Up moves it back.
            if (InputRewiredManager.Instance.Down_KeyPressed)
            {
                MoveUp();	// Shows next objetc forward in the list
            }
            else if (InputRewiredManager.Instance.Up_KeyPressed)
            {
                MoveDown(); // Shows previous objetc forward in the list
            }
            else if (InputRewiredManager.Instance.A_ButtonPressed)
            {
                switch (m_commerceState)
                {
                    case CommerceState.SELLING:
                        SellSelected();	// Sells this object
                        break;

                    case CommerceState.BUYING:
                        BuySelected();	// Buys this object
                        break;
                }
            }
            else if (InputRewiredManager.Instance.X_ButtonPressed)
            {
                // Saved before entering IN_TRANSITION so the SwitchMode callback knows which mode
                // to flip to. Entering IN_TRANSITION also stops input polling until the animation
                // ends.
                m_previousCommerceState = m_commerceState;
                m_commerceState = CommerceState.IN_TRANSITION;
                SwitchCommerceState();
                // Makes the interface slide out of the screen
                // Changes the current commerce state from BUYING to SELLING and viceversa
                // Makes the interface slide in the screen updating the headlines and the shown information
            }
            else if (InputRewiredManager.Instance.B_ButtonPressed)
            {
                Exit();	// Exits the commerce interface
            }
        }

        private void MoveUp()
        {
            // At the last item the press is ignored and input stays enabled, because no animation
            // starts.
            if (m_selectedObjIndex < m_shopDataView.shopObjects.Count - 1)
            {
                m_selectedObjIndex++;
                // Input is re-enabled by AllowInput when the view finishes selecting the object.
                m_allowInput = false;

                m_commerceView.SelectObjectAtIndex(m_selectedObjIndex, AllowInput);
            }
        }

        private void MoveDown()
        {
            if (m_selectedObjIndex > 0)
            {
                m_selectedObjIndex--;
                m_allowInput = false;

                m_commerceView.SelectObjectAtIndex(m_selectedObjIndex, AllowInput);
            }
        }

        private void BuySelected()
        {
            // All three checks must pass: the shop has stock, the player can afford the displayed
            // price, and the daily cap has not been reached. Otherwise the press does nothing.
            if (m_shopDataView.shopObjects[m_selectedObjIndex].availableQuantity > 0
                    && m_playerMoney >= m_shopDataView.shopObjects[m_selectedObjIndex].buyValue
                    && m_totalOfItemsBoughtToday < m_amountOfItemsAllowedToBuy)
            {
                // buyValue was already rounded by LoadShop, so the cast drops nothing. Example: 50
                // money minus a price of 13 leaves 37.
                m_playerMoney -= (int)m_shopDataView.shopObjects[m_selectedObjIndex].buyValue;

                // Recorded as a sale at the shop's modified prices; UpdateNewDayShop uses these
                // records to raise the item's price the next day.
                m_commerceModel.ObjectsSoldDaily.Add(new CommerceModel.RuntimeObjectData(m_shopDataView.shopObjects[m_selectedObjIndex].objectName, m_shopDataView.shopObjects[m_selectedObjIndex].sellValue, m_shopDataView.shopObjects[m_selectedObjIndex].buyValue));

                m_shopDataView.shopObjects[m_selectedObjIndex].availableQuantity--;
                m_shopDataView.shopObjects[m_selectedObjIndex].inventoryQuantity++;

                // The selected index equals the object's catalogue index because LoadShop builds
                // shopObjects in catalogue order.
                InventoryModel.Instance.ObjectLastPriceBought[m_selectedObjIndex] = m_shopDataView.shopObjects[m_selectedObjIndex].buyValue;

                m_commerceView.BuySellInteractionFeedback(m_selectedObjIndex, false);
                m_commerceView.UpdateObjectValuesAtIndex(m_shopDataView, m_selectedObjIndex);
                m_commerceView.UpdatePlayerMoney(m_playerMoney);

                // Passed before the increment, so the first purchase of the day fills slot 0, the
                // second fills slot 1, and so on.
                m_commerceView.UpdateItemBoughtVisualFeedback(m_totalOfItemsBoughtToday);

                m_totalOfItemsBoughtToday++;

                FMODUnity.RuntimeManager.PlayOneShot (m_buyObjectSound);
            }
        }

        private void SellSelected()
        {
            // Selling needs only a unit in the player's inventory. It does not count toward the
            // daily purchase cap, and the unit goes back into the shop's stock.
            if(m_shopDataView.shopObjects[m_selectedObjIndex].inventoryQuantity > 0)
            {
                m_playerMoney += (int)m_shopDataView.shopObjects[m_selectedObjIndex].sellValue;

                m_shopDataView.shopObjects[m_selectedObjIndex].inventoryQuantity--;
                m_shopDataView.shopObjects[m_selectedObjIndex].availableQuantity++;

                m_commerceView.BuySellInteractionFeedback(m_selectedObjIndex, true);
                m_commerceView.UpdateObjectValuesAtIndex(m_shopDataView, m_selectedObjIndex);
                m_commerceView.UpdatePlayerMoney(m_playerMoney);

                FMODUnity.RuntimeManager.PlayOneShot (m_sellObjectSound);
            }
        }

        private void SwitchCommerceState()
        {
            m_allowInput = false;

            // The mode flips only in the animation's completion callback. Any state other than
            // BUYING or SELLING leaves m_commerceState at IN_TRANSITION.
            m_commerceView.SwitchMode(() =>
            {
                switch (m_previousCommerceState)
                {
                    case CommerceState.BUYING:
                        m_commerceState = CommerceState.SELLING;
                        break;

                    case CommerceState.SELLING:
                        m_commerceState = CommerceState.BUYING;
                        break;
                }
                AllowInput();
            });
        }

        private void Exit()
        {
            HideCommerce();
        }

        private void AllowInput()
        {
            m_allowInput = true;
        }

        /// <summary>
        /// Clears the visual slots, the inventory counter and the local counter together, so a shop
        /// opened later starts the day at 0.
        /// </summary>
        private void ResetItemsBought()
        {
            m_commerceView.ResetItemsBought();
            InventoryModel.Instance.TotalOfItemsBoughtToday = 0;

            m_totalOfItemsBoughtToday = 0;
        }

        private void LoadItemsBought(SaveGameData saveGameData)
        {
            // Replays one visual slot per saved purchase, starting from the current counter.
            // Example: a save with 3 purchases and a counter of 0 fills slots 0, 1 and 2 and
            // leaves the counter at 3.
            for (int i = 0; i < saveGameData.AmountOfItemsBoughtToday; i++)
            {
                m_commerceView.UpdateItemBoughtVisualFeedback(m_totalOfItemsBoughtToday);
                m_totalOfItemsBoughtToday++;
            }

            InventoryModel.Instance.TotalOfItemsBoughtToday = m_totalOfItemsBoughtToday;
        }
        #endregion
    }
}
