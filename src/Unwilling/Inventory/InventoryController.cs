using UnityEngine;
using System.Linq;
using Unwilling.Character;
using Unwilling.Ink;
using Unwilling.Input;
using Unwilling.Utils;
using Unwilling.UI;
using static Unwilling.UI.UIExtensions;
using Unwilling.Environment;
using FMODUnity;
using Unwilling.ScriptableObjects;
using Unwilling.UI.Pause;
using Unwilling.Timer;

namespace Unwilling.Inventory
{
    /// <summary>
    /// Controls the Inventory UI of the game
    /// </summary>
    public class InventoryController : MonoBehaviour
    {
        #region Private enum
        enum InventoryState
        {
            HIDDEN,
            IN_TRANSITION,
            SELECTING
        }
        #endregion

        UIAnimComplete inventoryClosedCallback;

        [SerializeField] InventoryDataSO m_inventoryDataSO;
        #region Inspector variables
        [SerializeField] InventoryModel m_inventoryModel;
        [SerializeField] InventoryView m_inventoryView;

        [EventRef, SerializeField] string m_openInventoryInterfaceSound;
        [EventRef, SerializeField] string m_closeInventoryInterfaceSound;
        [EventRef, SerializeField] string m_moveSound;
        [EventRef, SerializeField] string m_useSound;
        #endregion

        #region Private variables
        /// <summary>
        /// The current state of the inventory
        /// </summary>
        private InventoryState m_inventoryState;

        /// <summary>
        /// The current index of the selected inventory object
        /// </summary>
        private int m_selectedObjIndex;

        /// <summary>
        /// The index of the inventory item that should be on the top left corner
        /// </summary>
        private int m_currentTopLeftCornerItemIndex;

        private bool m_allowInput;
        #endregion

        #region Properties
        /// <summary>
        /// The index is relative to the visible 3x3 window; the model item is at this index plus
        /// the top-left index.
        /// </summary>
        public int SelectedObjectIndex { get { return m_selectedObjIndex; } }
        #endregion

        #region Unity methods
        private void Update()
        {
            // Input is not read while the UI is paused, so the inventory keeps its state until
            // pause ends.
            if (Singleton<UIManager>.Instance.State != UIManager.UIState.PAUSE)
                UpdateInventoryState();
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Shows the inventory interface
        /// </summary>
        public void ShowInventory(UIAnimComplete callback = null)
        {
            // Current game time is written to Ink before time is paused.
            Singleton<InkManager>.Instance.SetVarState("tiempo_horas", Singleton<GlobalTime>.Instance.GameHours);
            Singleton<InkManager>.Instance.SetVarState("tiempo_minutos", Singleton<GlobalTime>.Instance.GameMinutes);
            Singleton<GlobalTime>.Instance.SetTimePaused(true);
            inventoryClosedCallback = callback;
            m_inventoryState = InventoryState.IN_TRANSITION;

            //Comprobar que objetos hay en las variables Ink
            m_inventoryModel.CheckForInkVariables();

            //Sound!
            RuntimeManager.PlayOneShot(m_openInventoryInterfaceSound);

            //Coger el primer elemento del inventario siempre a primera hora (que no este bloqueado)
            m_selectedObjIndex = 0;
            // Every open starts scrolled to the top with the first slot selected.
            m_currentTopLeftCornerItemIndex = 0;
            m_inventoryView.SetInventoryObjects(m_inventoryModel.ObjectNames, m_currentTopLeftCornerItemIndex);

            // The view shows at most 9 slots (3 rows of 3); the full count is passed as well.
            int maxItemsOnInventory = m_inventoryModel.ObjectNames.Count;

            //Limitar en caso tengar mas de 9 elementos
            if (maxItemsOnInventory > 9)
                maxItemsOnInventory = 9;

            // Input is accepted only once the open animation has completed.
            m_inventoryView.ShowInventoryInterface(maxItemsOnInventory, m_inventoryModel.ObjectNames.Count, () =>
            {
                m_inventoryState = InventoryState.SELECTING;

                //Makes a movement to select the index 0.
                MoveToSelectedIndex();

                m_allowInput = true;
            });
        }

        /// <summary>
        /// Hides the inventory interface
        /// </summary>
        void HideInventory(bool callUIManager = true, UIAnimComplete callbackAnimComplete = null)
        {
            m_inventoryState = InventoryState.IN_TRANSITION;
            // Input stops at once, but time is unpaused and the state returns to HIDDEN only after
            // the hide animation.
            m_allowInput = false;

            //Sound!
            RuntimeManager.PlayOneShot(m_closeInventoryInterfaceSound);

            PauseController.EvCloseGame();

            m_inventoryView.HideInventoryInterface(() =>
            {
                Singleton<GlobalTime>.Instance.SetTimePaused(false);

                m_inventoryState = InventoryState.HIDDEN;
                // When callUIManager is false the stored open callback is skipped; UseSelected
                // relies on this to start an interaction instead.
                if (callUIManager && inventoryClosedCallback != null)
                    inventoryClosedCallback();

                if (callbackAnimComplete != null)
                    callbackAnimComplete();
            });
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Checks for input actions and changes the inventory state accordingly
        /// </summary>
        private void UpdateInventoryState()
        {
            switch (m_inventoryState)
            {
                case InventoryState.HIDDEN:

                    break;

                case InventoryState.IN_TRANSITION:

                    break;

                case InventoryState.SELECTING:
                    if(m_allowInput)
                        CheckForInput();
                    break;
            }
        }

        /// <summary>
        /// Check for input movements on the inventory menu
        /// </summary>
        void CheckForInput()
        {

            if (Singleton<InputRewiredManager>.Instance.Down_KeyPressed)
            {
                MoveDown();
            }

            else if (Singleton<InputRewiredManager>.Instance.Up_KeyPressed)
            {
                MoveUp();
            }

            else if(Singleton<InputRewiredManager>.Instance.Left_KeyPressed)
            {
                MoveLeft();
            }

            else if(Singleton<InputRewiredManager>.Instance.Right_KeyPressed)
            {
                MoveRight();
            }

            else if(Singleton<InputRewiredManager>.Instance.A_ButtonPressed)
            {
                //Use
                UseSelected();
            }

            else if(Singleton<InputRewiredManager>.Instance.X_ButtonPressed)
            {
                //Close
                Close();
            }
            else if (Singleton<InputRewiredManager>.Instance.Y_ButtonPressed)
            {
                //Close
                Close();
            }
            else if (Singleton<InputRewiredManager>.Instance.B_ButtonPressed)
            {
                //Close
                Close();
            }
        }

        /// <summary>
        /// Moves the selector on the upper row of objects
        /// </summary>
        void MoveUp()
        {
            //In case we're in the first top row index make the selector go up to the limit boundaries
            if (m_selectedObjIndex - 3 >= 0 || (m_currentTopLeftCornerItemIndex > 0 && (m_selectedObjIndex - 3) < 0))
            {
                // The condition holds when not on the first visible row, or when rows are scrolled
                // off above. Example: index 1 with top-left 3 becomes -2, which
                // MoveToSelectedIndex turns into index 1 with top-left 0.
                m_selectedObjIndex -= 3;
                MoveToSelectedIndex();
            }
        }

        /// <summary>
        /// Moves the selector on the lower row of objects,
        /// </summary>
        void MoveDown()
        {
            // Moves straight down when the item below exists; otherwise the branches below drop to
            // the nearest item in the next row. Example: with 7 items at index 5, 8 and 7 are out
            // of range, so it moves by 1 to 6.
            if (m_selectedObjIndex + m_currentTopLeftCornerItemIndex + 3 < m_inventoryModel.ObjectNames.Count)
            {
                m_selectedObjIndex += 3;
                MoveToSelectedIndex();
            }

            //We limit this for the lower row. If we only have 2 items in the bottom row,
            //the selector will only find an index 2 values above not 3 (0,1). We need to limit this boundary.
            else if ((m_selectedObjIndex + m_currentTopLeftCornerItemIndex + 2) < m_inventoryModel.ObjectNames.Count &&
                 m_selectedObjIndex / 3 < (m_selectedObjIndex + 2) / 3)
            {
                // The row test keeps the move from staying in the same row; from index 3, +2 gives
                // 5, still row 1, so it is refused.
                m_selectedObjIndex += 2;
                MoveToSelectedIndex();
            }
            //We limit this for the lower row. If we only have 1 items in the bottom row,
            //the selector will only find an index 1 values above not 3 (0). We need to limit this boundary.
            else if ((m_selectedObjIndex + m_currentTopLeftCornerItemIndex + 1) < m_inventoryModel.ObjectNames.Count &&
                m_selectedObjIndex / 3 < (m_selectedObjIndex + 1) / 3)
            {
                m_selectedObjIndex += 1;
                MoveToSelectedIndex();
            }
        }

        /// <summary>
        /// Moves the selector to the right
        /// </summary>
        void MoveRight()
        {
            // Moving right past the last column continues into the next row; index 8 becomes 9,
            // which scrolls the view down.
            if (m_selectedObjIndex + m_currentTopLeftCornerItemIndex + 1 < m_inventoryModel.ObjectNames.Count)
            {
                m_selectedObjIndex += 1;
                MoveToSelectedIndex();
            }
        }

        /// <summary>
        /// Moves the selector to the left
        /// </summary>
        void MoveLeft()
        {
            //In case we're in the first index make the selector go up to the limit boundaries
            if (m_selectedObjIndex - 1 >= 0 || (m_currentTopLeftCornerItemIndex > 0 && (m_selectedObjIndex - 1) < 0))
            {
                // The same wrap in reverse: index 0 with rows above becomes -1, which scrolls up
                // to index 2.
                m_selectedObjIndex -= 1;
                MoveToSelectedIndex();
            }
        }

        /// <summary>
        /// Moves the selector to the index specified
        /// </summary>
        void MoveToSelectedIndex()
        {
            //Sound!
            RuntimeManager.PlayOneShot(m_moveSound);

            //If we moved the top row to the lower one
            if (m_selectedObjIndex >= 9)
            {
                // Scrolls down one row. Example: index 10 adds 3 to the top-left index and becomes
                // 10 % 3 + 6 = 7.
                m_currentTopLeftCornerItemIndex += 3;
                m_selectedObjIndex = (m_selectedObjIndex % 3) + 6;
                m_inventoryView.UpdateBoxesInterface(m_inventoryModel.ObjectNames, m_currentTopLeftCornerItemIndex);
            }
            //If we moved the lower row to the top one
            else if (m_currentTopLeftCornerItemIndex > 0 && m_selectedObjIndex < 0)
            {
                // Scrolls up one row; for example, -2 becomes 1.
                m_currentTopLeftCornerItemIndex -= 3;
                m_selectedObjIndex += 3;
                m_inventoryView.UpdateBoxesInterface(m_inventoryModel.ObjectNames, m_currentTopLeftCornerItemIndex);
            }

            m_inventoryView.SelectObjectAtIndex(m_selectedObjIndex, null);
        }

        /// <summary>
        /// Uses the currently selected item,
        /// may be almost any type of item in the inventory
        /// </summary>
        void UseSelected()
        {
            //Sound!
            RuntimeManager.PlayOneShot(m_useSound);

            // The model name is looked up by absolute position: window index plus top-left index.
            InventoryDataSO.InventoryObject selectedObj = m_inventoryDataSO.InventoryObjects.First(x => x.objectName == m_inventoryModel.ObjectNames[m_selectedObjIndex + m_currentTopLeftCornerItemIndex]);

            InteractableScriptObjectClass interactableObject = new InteractableScriptObjectClass{ObjectName = selectedObj.objectName};
            
            switch(selectedObj.objectType)
            {
                // Types not listed keep the defaults of InteractableScriptObjectClass.
                case InventoryDataSO.ObjectType.DESCRIPTION:
                    interactableObject.IsImageDocument = false;
                    break;
                case InventoryDataSO.ObjectType.DOCUMENT:
                case InventoryDataSO.ObjectType.DOCUMENTITEM:
                    interactableObject.IsImageDocument = true;
                    break;
                case InventoryDataSO.ObjectType.INTERFACE:
                    interactableObject.IsInterface = true;
                    break;
            }

            // With no documents and no newspapers, the document archive does nothing and the
            // inventory stays open.
            if (interactableObject.ObjectName == "main_archivo_documentos" && m_inventoryModel.DocumentNames.Count == 0 && m_inventoryModel.NewspaperNames.Count == 0)
                return;

            // Hidden without calling the stored close callback; the interaction starts only after
            // the hide animation.
            HideInventory(false, () =>
            {
                Singleton<UIManager>.Instance.StartInteraction(Singleton<PlayerController>.Instance, interactableObject);
            });
        }

        /// <summary>
        /// Closes the inventory
        /// </summary>
        void Close()
        {
            HideInventory();
        }

        void AllowInput()
        {
            m_allowInput = true;
        }
        #endregion
    }
}
