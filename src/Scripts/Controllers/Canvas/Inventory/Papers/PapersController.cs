/*
 * Runs the papers inventory screen. It pauses game time and asks the view to open. Once the view
 * reports the opening done, each unpaused frame it reads controller input to move through the
 * document or newspaper list, switch lists, open the selected paper or close. The shared state is
 * the mode, the selected index into the shown list, and an input gate: each animated step clears
 * the gate and the view's completion callback sets it again. Opening a paper hides the screen,
 * starts an interaction for it, and reopens this screen when that interaction ends.
 */
using System.Linq;
using FMODUnity;
using UnityEngine;
using Unwilling.ScriptableObjects;
using Unwilling.Environment;
using Unwilling.Input;
using Unwilling.Utils;
using Unwilling.UI;
using Unwilling.Character;
using DG.Tweening;
using static Unwilling.UI.UIExtensions;
using Unwilling.UI.Pause;
using Unwilling.Timer;

namespace Unwilling.Inventory.Papers
{
	public class PapersController : MonoBehaviour
	{
        /// <summary>Callback ended when the animation ends</summary>
        UIAnimComplete inventoryPapersClosedCallback;

    	/// <summary>
    	/// Inventory catalogue searched by objectName to turn the selected list entry's
    	/// paperVariable into the object handed to the interaction.
    	/// </summary>
    	[SerializeField] InventoryDataSO m_inventoryDataSO;


        [SerializeField]
        InventoryModel m_inventoryModel;

        [SerializeField]
        PapersView m_papersView;

        [EventRef]
        [SerializeField]
        string m_openPapersInterfaceSound;

        [EventRef]
        [SerializeField]
        string m_closePapersInterfaceSound;

        [EventRef]
        [SerializeField]
        string m_swapPapersOrDocuments;

        [EventRef]
        [SerializeField]
        string m_moveSound;

        [EventRef]
        [SerializeField]
        string m_openDocumentSound;

        /// <summary>Has the index for the selected object</summary>
        int m_selectedObjIndex;

        /// <summary>
        /// Available inventory paper state
        /// </summary>
        enum InventoryPaperState { HIDDEN = 0, IN_TRANSITION, DOCUMENT, NEWSPAPER };
        /// <summary>
        /// IN_TRANSITION is set whenever the view animates between states, and Update reads no
        /// input in HIDDEN or IN_TRANSITION; DOCUMENT and NEWSPAPER also decide which list
        /// m_selectedObjIndex points into.
        /// </summary>
        InventoryPaperState m_inventoryPaperState;

        /// <summary>True if it allows input and false if it doesn't</summary>
        bool m_allowInput;

        #region Unity Methods

        void Update()
        {   
            // While the UI manager is in its PAUSE state the whole state machine is skipped, so no
            // papers input is read that frame.
            if(Singleton<UIManager>.Instance.State != UIManager.UIState.PAUSE)
            {
                UpdatePapersInventoryState();
            }
        }

        #endregion

        #region Public Methods

		/// <summary>Shows the Papers inventory</summary>
        public void ShowPapersInventory(UIAnimComplete callback = null)
		{
            // Game time stays paused from here until the completion callback in
            // HidePapersInventory unpauses it.
            Singleton<GlobalTime>.Instance.SetTimePaused(true);
            /// Saves the callback animation
            inventoryPapersClosedCallback = callback;

            /// Changes the state
            m_inventoryPaperState = InventoryPaperState.IN_TRANSITION;

            /// Fmod Sound
            RuntimeManager.PlayOneShot(m_openPapersInterfaceSound);

            /// Selects the first paper on all lists
            m_selectedObjIndex = 0;

            /// Shows the view
            m_papersView.SetPapersData(0, m_inventoryModel.DocumentsData);

            // Input is enabled only inside the view's completion callback; until then the state is
            // IN_TRANSITION and Update ignores input. The screen always opens on the documents
            // list at index 0.
            m_papersView.ShowPapersInterface(() =>
            {
                m_inventoryPaperState = InventoryPaperState.DOCUMENT;
                m_allowInput = true;
            });
            
        }

        /// <summary>
        /// callUIManager false keeps the callback stored by ShowPapersInventory from running;
        /// callbackAnimComplete, when given, runs after it.
        /// </summary>
        void HidePapersInventory(bool callUIManager = true, UIAnimComplete callbackAnimComplete = null)
        {
            /// Changes the state
            m_inventoryPaperState = InventoryPaperState.IN_TRANSITION;
            // Input is cut at once so no button press is handled while the hide animation plays.
            m_allowInput = false;

            /// Fmod Sound
            RuntimeManager.PlayOneShot(m_closePapersInterfaceSound);

            PauseController.EvCloseGame();

            /// Hide the view 
            m_papersView.HidePapersInterface(()=> 
            {
                // Inside the completion, time resumes and the state becomes HIDDEN before the
                // stored callback and then the extra callback run, so both see the screen already
                // hidden.
                Singleton<GlobalTime>.Instance.SetTimePaused(false);
                m_inventoryPaperState = InventoryPaperState.HIDDEN;
                if(callUIManager && inventoryPapersClosedCallback != null)
                {
                    inventoryPapersClosedCallback();
                }
                if(callbackAnimComplete != null)
                {
                    callbackAnimComplete();
                }
            });

        }

        void UpdatePapersInventoryState()
        {   
            switch (m_inventoryPaperState)
            {
                case InventoryPaperState.HIDDEN:
                    /// Does nothing
                    break;
                
                case InventoryPaperState.IN_TRANSITION:
                    /// Waits for transition to end
                    break;
                
                // Both list modes share one path; the input gate is false while a selection or
                // swap animation is running.
                case InventoryPaperState.DOCUMENT:
                case InventoryPaperState.NEWSPAPER:
                    /// Allow input
                    if(m_allowInput)
                    {
                        CheckForInput();
                    }
                    break;
            }
        }
        #endregion

        #region Private Methods

        void CheckForInput()
        {
            
            // The else-if chain handles at most one button per frame, in this priority order. The
            // Down input calls MoveUp and the Up input calls MoveDown: MoveUp advances the index
            // toward the end of the list and MoveDown steps back toward 0.
            if (Singleton<InputRewiredManager>.Instance.Down_KeyPressed)
            {
                MoveUp();
            }
            else if (Singleton<InputRewiredManager>.Instance.Up_KeyPressed)
            {
                MoveDown();
            }
            else if(Singleton<InputRewiredManager>.Instance.A_ButtonPressed)
            {
                OpenPaper();
            }
            else if(Singleton<InputRewiredManager>.Instance.RIGHT_BUMPER_ButtonPressed ||
                    Singleton<InputRewiredManager>.Instance.LEFT_BUMPER_ButtonPressed)
            {
                SwapBewteeenNewspapersOrDocuments();
            }
            else if(Singleton<InputRewiredManager>.Instance.X_ButtonPressed || Singleton<InputRewiredManager>.Instance.Y_ButtonPressed)
            {
                // Do nothing
            }
            else if(Singleton<InputRewiredManager>.Instance.B_ButtonPressed)
            {
                // B closes with default arguments, so the callback given to ShowPapersInventory is
                // invoked once hidden. X and Y are caught by the branch above, so pressing either
                // together with B in one frame does nothing.
                Close();
            }
        }

        void MoveUp()
        {
            // The move sound plays even when the index is already at the end and nothing moves.
            RuntimeManager.PlayOneShot(m_moveSound);
            
            switch (m_inventoryPaperState)
            {
                case InventoryPaperState.DOCUMENT:
                    // The upper bound is the last index of the current list: with 3 documents the
                    // index stops at 2. An empty list gives a bound of -1, so nothing moves.
                    if (m_selectedObjIndex < m_inventoryModel.DocumentsData.Count - 1)
                    {
                        m_selectedObjIndex++;
                        // Input stays off until the view calls AllowInput after its selection
                        // animation.
                        m_allowInput = false;
                        m_papersView.SelectNextPaper(AllowInput);
                    }
                    break;
                case InventoryPaperState.NEWSPAPER:
                    if (m_selectedObjIndex < m_inventoryModel.NewspaperData.Count - 1)
                    {
                        m_selectedObjIndex++;
                        m_allowInput = false;
                        m_papersView.SelectNextPaper(AllowInput);
                    }
                    break;
            }
        }

        void MoveDown()
        {
            RuntimeManager.PlayOneShot(m_moveSound);
            // MoveDown ignores the mode, because both lists share the lower bound 0.
            if (m_selectedObjIndex > 0)
            {
                m_selectedObjIndex--;
                m_allowInput = false;
                m_papersView.SelectPreviousPaper(AllowInput);
            }
        }

        void SwapBewteeenNewspapersOrDocuments()
        {   
            // Each swap restarts the selection at the top of the new list.
            m_selectedObjIndex = 0;
            RuntimeManager.PlayOneShot(m_swapPapersOrDocuments);
            m_allowInput = false;
            // IN_TRANSITION stops input handling until the view finishes; its completion sets the
            // new mode and re-enables input. The flag passed to the view is true on the way to
            // newspapers and false on the way back to documents.
            switch (m_inventoryPaperState)
            {
                case InventoryPaperState.DOCUMENT:
                    /// Changes the state
                    m_inventoryPaperState = InventoryPaperState.IN_TRANSITION;
                    m_papersView.SwapPapersMode(m_inventoryModel.NewspaperData, true, () =>
                    {   
                        m_inventoryPaperState = InventoryPaperState.NEWSPAPER;
                        m_allowInput = true;
                    });
                    break;
                case InventoryPaperState.NEWSPAPER:
                    /// Changes the state
                    m_inventoryPaperState = InventoryPaperState.IN_TRANSITION;
                    m_papersView.SwapPapersMode(m_inventoryModel.DocumentsData, false, () =>
                    {
                        m_inventoryPaperState = InventoryPaperState.DOCUMENT;
                        m_allowInput = true;
                    });
                    break;

            }
            
        }

        void OpenPaper()
        {
            // The open sound plays before the empty-newspaper check, so it also plays when nothing
            // opens.
            RuntimeManager.PlayOneShot(m_openDocumentSound);
            // Starting value only; the lookup below replaces it in both list modes.
            InventoryDataSO.InventoryObject paperToOpen = m_inventoryDataSO.InventoryObjects[0];

            InteractableScriptObjectClass interactableObject = new InteractableScriptObjectClass();

            // An empty newspaper list has no entry at the selected index to open, so the call ends
            // here.
            if((m_inventoryPaperState == InventoryPaperState.NEWSPAPER) && (m_inventoryModel.NewspaperData.Count == 0))
            {
                return;
            }

            switch (m_inventoryPaperState)
            {
                case InventoryPaperState.DOCUMENT:
                    // First needs an inventory object whose objectName matches the selected
                    // entry's paperVariable, and throws InvalidOperationException if none does.
                    paperToOpen = m_inventoryDataSO.InventoryObjects.First(x => x.objectName == m_inventoryModel.DocumentsData[m_selectedObjIndex].paperVariable);
                    break;
                case InventoryPaperState.NEWSPAPER:
                    paperToOpen = m_inventoryDataSO.InventoryObjects.First(x => x.objectName == m_inventoryModel.NewspaperData[m_selectedObjIndex].paperVariable);
                    // Newspapers get this extra flag on top of the IsImageDocument flag set below
                    // for both kinds.
                    interactableObject.IsNewspaperDocument = true;
                    break;
            }

            interactableObject.ObjectName = paperToOpen.objectName;
            interactableObject.IsImageDocument = true;
            

            // Passing false keeps the stored close callback from firing, since the screen is only
            // hidden for the interaction; the interaction's completion asks UIManager to show the
            // papers inventory again.
            HidePapersInventory(false, () => 
            {
                Singleton<UIManager>.Instance.StartInteraction(Singleton<PlayerController>.Instance, interactableObject, () => 
                {
                    Singleton<UIManager>.Instance.ShowPapersInventory(Singleton<PlayerController>.Instance);
                });

                // The DocumentTutorial preference defaults to 0, so help appears one second after
                // the first paper is opened. Setting it to 1 stops it showing again, also in later
                // sessions, since PlayerPrefs persist.
                if(PlayerPrefs.GetInt("DocumentTutorial", 0) == 0)
                {
                    DOTween.Sequence().AppendInterval(1).AppendCallback(()=>
                    {
                        Singleton<UIManager>.Instance.ShowDocumentHelp(Singleton<PlayerController>.Instance);
                        PlayerPrefs.SetInt("DocumentTutorial", 1);
                    });
                    
                }

            });

            

        }

        /// <summary>
        /// Passed to the view as the completion callback that reopens the input gate after a
        /// selection animation.
        /// </summary>
        void AllowInput()
        {
            m_allowInput = true;
        }
    
        void Close()
        {
            HidePapersInventory();
        }
        #endregion
    }
}
