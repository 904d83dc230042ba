/*
 * Drives the warehouse screen that lists the items the player holds. ShowWarehouse pauses time,
 * collects the inventory slots with a positive quantity, loads shop data and money into
 * WarehouseView, and enables input once the show animation ends. Each frame, outside pause, input
 * in the CHECKING state moves the selection through that list or closes the screen. HideWarehouse
 * writes the money back to Ink and runs the callback given by UIManager after the hide animation.
 */
using System.Collections.Generic;
using UnityEngine;
using Unwilling.UI;
using Unwilling.UI.Commerce;
using Unwilling.Input;
using Unwilling.Ink;
using Unwilling.Inventory;
using Unwilling.Utils;
using Unwilling.UI.Pause;
using Unwilling.Timer;
using Unwilling.Save;

namespace Unwilling.UI.Warehouse {
    public class WarehouseController : MonoBehaviour
    {
        [SerializeField] WarehouseView m_warehouseView;
        UIExtensions.UIAnimComplete warehouseClosedCallback;

        private CommerceModel.ShopDataView m_shopDataView;

        private int m_playerMoney;

        // To manage the inputs
        enum WarehouseState
        {
            HIDDEN,
            IN_TRANSITION,
            CHECKING,
        }
        /// <summary>
        /// HIDDEN and IN_TRANSITION ignore input; only CHECKING with m_allowInput set reads it.
        /// </summary>
        WarehouseState m_warehouseState;
        /// <summary>
        /// Index into m_indexOfItemsBought, kept between 0 and Count minus one by MoveUp and
        /// MoveDown.
        /// </summary>
        private int m_selectedObjIndex;
        public int SelectedObjectIndex
        {
            get { return m_selectedObjIndex; }
        }

        bool m_allowInput;

        // ITEMS
        private int m_totalOfItemsBoughtToday;

        [SerializeField] private int m_amountOfItemsAllowedToBuy = 10;

        private List<int> m_indexOfItemsBought = new List<int>();

        // Generic Methods

        void Update()
        {
            // To make it efective
            if (UIManager.Instance.State != UIManager.UIState.PAUSE)
            {
                UpdateWarehouseState();
            }
        }

        public void ShowWarehouse(UIExtensions.UIAnimComplete callback = null)
        {
            GlobalTime.Instance.SetTimePaused(true);
            // Rebuilt on every open from the slots with a positive quantity. For example,
            // quantities 0,3,0,1 give the list 1,3, so selection index 1 refers to slot 3.
            m_indexOfItemsBought.Clear();

            for (int i = 0; i < InventoryModel.Instance.ObjectQuantities.Count; i++)
            {
                if (InventoryModel.Instance.ObjectQuantities[i] > 0) {
                    m_indexOfItemsBought.Add(i);
                }
            }

            warehouseClosedCallback = callback;

            // Change the state to in transition so the player can't interact until the invetory is displayd
            m_warehouseState = WarehouseState.IN_TRANSITION;

            m_selectedObjIndex = 0;

            // Loads shop data under a fixed shop key; the view receives it together with the slot
            // list.
            m_shopDataView = CommerceModel.Instance.LoadShop("HARRIET");
            m_playerMoney = InventoryModel.Instance.Money;

            m_totalOfItemsBoughtToday = InventoryModel.Instance.TotalOfItemsBoughtToday;

            m_warehouseView.SetWarehouseObjectsAndData(m_shopDataView, m_indexOfItemsBought);
            m_warehouseView.UpdatePlayerMoney(m_playerMoney);

            m_warehouseView.ShowWarehouseInterface(() =>
            {
                m_warehouseState = WarehouseState.CHECKING;
                m_allowInput = true;
            }
            );
        }

        // Methods specifics for this window
        void HideWarehouse()
        {
            // Avoid any input inside the transitions
            m_warehouseState = WarehouseState.IN_TRANSITION;
            m_allowInput = false;

            // Writes the money cached when the screen opened into the Ink variable "dinero".
            InkManager.Instance.SetVarState("dinero", m_playerMoney);

            PauseController.EvCloseGame.Invoke();

            m_warehouseView.HideWarehouseInterface(() =>
            {
                m_warehouseView.ResetItemsBought();
                m_warehouseState = WarehouseState.HIDDEN;
                if (warehouseClosedCallback != null)
                {
                    warehouseClosedCallback();
                }
            }
            );
        }

        void UpdateWarehouseState()
        {
            switch (m_warehouseState)
            {
                case WarehouseState.HIDDEN:
                    break;
                case WarehouseState.IN_TRANSITION:
                    break;
                case WarehouseState.CHECKING:
                    // if we have allow the inputs we can perform the actions
                    if (m_allowInput)
                    {
                        CheckForInput();
                    }
                    break;
            }
        }

        void CheckForInput()
        {

            // The else-if chain handles one action per frame, with Down taking priority over Up
            // and Up over B. The Down key calls MoveUp, which raises the index, and the Up key
            // lowers it.
            if (InputRewiredManager.Instance.Down_KeyPressed)
            {
                MoveUp();
            }
            else if (InputRewiredManager.Instance.Up_KeyPressed)
            {
                MoveDown();
            }
            else if (InputRewiredManager.Instance.B_ButtonPressed)
            {
                Exit();
            }

        }

        void MoveUp()
        {
            // Guards the upper end; with an empty list, Count minus one is -1, so no move happens.
            // Input stays off until the view's selection animation calls AllowInput, so no new
            // move starts mid-animation.
            if (m_selectedObjIndex < m_indexOfItemsBought.Count - 1) // IF WE CAN GO DOWN
            {
                m_selectedObjIndex++;
                m_allowInput = false;

                m_warehouseView.SelectObjectAtIndex(m_selectedObjIndex , AllowInput);
            }
        }

        void MoveDown()
        {
            if (m_selectedObjIndex > 0) // IF WE CAN GO UP
            {
                m_selectedObjIndex--;
                m_allowInput = false;

                m_warehouseView.SelectObjectAtIndex(m_selectedObjIndex, AllowInput);
            }
        }

        void Exit()
        {
            HideWarehouse();
        }

        // Input Callbacks

        void AllowInput()
        {
            m_allowInput = true;
        }

        /// <summary>
        /// Replays the saved count of today's purchases as visual feedback, starting from the
        /// current running total. With a total of 2 and 3 saved, feedback is shown for 2, 3 and 4,
        /// and the total ends at 5.
        /// </summary>
        private void LoadItemsBought(SaveGameData saveGameData)
        {
            for (int i = 0; i < saveGameData.AmountOfItemsBoughtToday; i++)
            {
                m_warehouseView.UpdateItemBoughtVisualFeedback(m_totalOfItemsBoughtToday);

                m_totalOfItemsBoughtToday++;
            }
        }
    }
}
