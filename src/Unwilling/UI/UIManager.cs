/*
 * Central switchboard for the game's interface. It records which UI mode is active in m_uiState,
 * hides the HUD, and hands each request to the matching dialogue, document, newspaper, window or
 * inventory-style controller along with a completion callback. The callbacks ending in HasEnded or
 * HasClosed run when a panel finishes. Most of them first call FreeInvolvedActors, which reads the
 * still-current state to decide which HUD and player movement to restore, and only then set the
 * state to OFF and ask TimedEventsManager to check events. Pause and help screens save the current
 * state in m_previousState so it can be restored when they close. Per-interface counters record
 * how many times each panel has been opened until ResetinterfaceVariables zeroes them.
 */
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using Unwilling.Ink;
using Unwilling.Character;
using Unwilling.Environment;
using Unwilling.Save;
using Unwilling.Timer;
using Unwilling.Utils;
using Unwilling.Hud;
using Unwilling.UI.Dialogue;
using Unwilling.UI.Document;
using Unwilling.UI.Commerce;
using Unwilling.UI.Warehouse;
using Unwilling.UI.Newspaper;
using Unwilling.UI.Pause;
using Unwilling.Inventory;
using Unwilling.UI.Notebook;
using Unwilling.UI.Map;
using Unwilling.Inventory.Papers;

namespace Unwilling.UI {
    /// <summary>
    /// Single shared instance reached through Instance. Other systems read State to decide whether
    /// to act, as WarehouseController.Update does before handling input.
    /// </summary>
    public class UIManager : Singleton<UIManager> {
        // Macro States for the HUD
        public enum UIState {
            /// <summary>
            /// OFF means no panel is open. Every closing path returns here except PauseHasClosed
            /// and the ShowDocumentHelp callback, which restore a saved state instead.
            /// </summary>
            OFF,
            HUD,
            DIALOGUE,
            DESCRIPTION,
            JUST_TEXT,
            DOCUMENT,
            INVENTORY,
            COMMERCE,
            NOTEBOOK,
            MAP,
            PAPERS,
            NEWSPAPER,
            PAUSE,
            WINDOW,
            WAREHOUSE,
            CREDITS
        }


        /// <summary>
        /// Panel controllers assigned in the Inspector. Each Show or Start method forwards to one
        /// of them and passes a callback from this class unless the caller supplies its own.
        /// </summary>
        [SerializeField] private DialogueManager m_dialogueManager;
        [SerializeField] private DocumentManager m_documentManager;
        [SerializeField] private NewspaperManager m_newspaperManager;
        [SerializeField] private CommerceController m_commerceController;
        [SerializeField] private InventoryController m_inventoryController;
        [SerializeField] private NotebookController m_notebookController;
        [SerializeField] private MapController m_mapController;
        [SerializeField] private PapersController m_papersController;
        [SerializeField] private WarehouseController m_warehouseController;
        [SerializeField] private PauseController m_pauseController;

        // The current state 
        [SerializeField] UIState m_uiState;

        // Player Controller
        PlayerController m_playerController;

        // To save the npcs if a conversation is open
        private List<NpcController> m_npcControllers;

        // to save the previous state, only necesay for pause
        private UIState m_previousState;

        // Public Properties
        public UIState State { 
            get {return m_uiState; }
        }

        public UIState PreviousState { 
            get {return m_previousState; }
        }

        /// <summary>
        /// Open counters grow by one each time their panel is opened and are only set back to zero
        /// by ResetinterfaceVariables. OpenDocument counts both image documents and newspapers, and
        /// OpenDescription also counts just-text and the empty-warehouse message.
        /// </summary>
        public int OpenConversation { 
            get {return m_openConversation; }
        }

        public int OpenDescription { 
            get {return m_openDescription; }
        }

        public int OpenDocument { 
            get {return m_openDocument; }
        }

        public int OpenInventory { 
            get {return m_openInventory; }
        }

        public int OpenCommerce { 
            get {return m_openCommerce; }
        }

        public int OpenNotebook { 
            get {return m_openNotebook; }
        }

        public int OpenMap { 
            get {return m_openMap; }
        }

        public int OpenPapersInterface { 
            get {return m_openPapersInterface; }
        }

         public int OpenPause { 
            get {return m_openPause; }
        }
         public int OpenWarehouse { 
            get {return m_openWarehouse; }
        }

        private int m_openConversation;
        private int m_openDescription;
        private int m_openDocument;
        private int m_openInventory;
        private int m_openCommerce;
        private int m_openNotebook;
        private int m_openMap;
        private int m_openPapersInterface;
        private int m_openPause;
        private int m_openWarehouse;

        protected UIManager() {
        }


        /// <summary>
        /// Puts the UI in DIALOGUE and keeps the player and NPC list so FreeInvolvedActors can
        /// later resume those NPCs. Without customCallback, the dialogue manager calls
        /// ConversationHasEnded when it finishes. A custom callback replaces it, and then nothing
        /// in this class frees the actors unless that callback does.
        /// </summary>
        public void StartConversation(PlayerController playerController, List<NpcController> npcControllers
        , string customConversationKnot = null, bool overhearConversation = false,
        bool allowInstantExit = true, UIExtensions.UIAnimComplete customCallback = null)
        {
            m_uiState = UIState.DIALOGUE;
            m_openConversation++;
            
            HudButtons.EvHideHud.Invoke();

            m_playerController = playerController;
            m_npcControllers = npcControllers;

            m_dialogueManager.StartDialogue(playerController, npcControllers, customConversationKnot, 
            overhearConversation, customCallback != null ? customCallback : ConversationHasEnded, allowInstantExit);
        }

        /// <summary>
        /// Routes one interaction by the object's flags, checked in this order: interface, image
        /// document, newspaper, window, and anything else as a text description. Time is paused for
        /// documents, newspapers and windows and resumed by their closing callbacks, while
        /// descriptions leave the clock running.
        /// </summary>
        public void StartInteraction(PlayerController playerController, InteractableObject interactableObject,
        UIExtensions.UIAnimComplete customCallback = null)
        {
            m_playerController = playerController;
            HudButtons.EvHideHud.Invoke();

            if(interactableObject.IsInterface) {
                // One specific object name opens the papers interface, and every other interface
                // object is treated as the warehouse. The papers and warehouse paths use their own
                // closing callbacks and ignore customCallback.
                if(interactableObject.ObjectName == "main_archivo_documentos"){
                    ShowPapersInventory(m_playerController);
                } else {
                    var hasAnything = false;
                    // Scans every inventory slot for a positive quantity. For example, quantities
                    // 0,0,2 make hasAnything true, while all zeros or an empty list leave it
                    // false, so the empty-warehouse description is shown instead of the warehouse.
                    for (int i = 0; i < InventoryModel.Instance.ObjectQuantities.Count; i++)
                    {
                        if (InventoryModel.Instance.ObjectQuantities[i] > 0)
                        {
                            hasAnything = true;
                        }
                    }
                    
                    if(hasAnything){
                        ShowWarehouseInventory(m_playerController);
                    } else {
                        m_openDescription++;
                        m_uiState = UIState.DESCRIPTION;
                        HudButtons.EvHideHud.Invoke();

                            // Shows the "warehouse_empty" description knot as a message, using the
                            // same DESCRIPTION state and callback as an ordinary description.
                            m_dialogueManager.StartDescription(playerController, "warehouse_empty",
                            customCallback != null ? customCallback : DescriptionHasEnded);
                    }
                }
            } else if (interactableObject.IsImageDocument && !interactableObject.IsNewspaperDocument) {
                // The newspaper test is excluded from the branch above, so an object flagged as
                // both image document and newspaper lands here, in the newspaper branch.
                GlobalTime.Instance.SetTimePaused(true);

                m_openDocument++;
                m_uiState = UIState.DOCUMENT;

                m_documentManager.ShowDocument(interactableObject.ObjectName, 
                customCallback != null ? customCallback : DocumentInteractionHasEnded);
            } else if(interactableObject.IsNewspaperDocument){
                GlobalTime.Instance.SetTimePaused(true);

                m_openDocument++;
                // Newspapers share the document counter but use the NEWSPAPER state, so
                // FreeInvolvedActors takes its newspaper branch on close.
                m_uiState = UIState.NEWSPAPER;

                m_newspaperManager.ShowNewspaper(interactableObject.ObjectName, 
                customCallback != null ? customCallback : NewspaperInteractionHasEnded);
            } else if (interactableObject.IsWindow) {
                GlobalTime.Instance.SetTimePaused(true);
                // Windows increment no open counter. The WINDOW state makes FreeInvolvedActors
                // switch to the interior HUD when the window closes.
                m_uiState = UIState.WINDOW;
                HudButtons.EvHideHud.Invoke();
                interactableObject.WindowToOpen.ShowWindow(
                customCallback != null ? customCallback : WindowHasClosed);
            } else {
                // For plain objects, the object name itself is passed to the dialogue manager as
                // the description knot.
                m_uiState = UIState.DESCRIPTION;
                m_openDescription++;
                HudButtons.EvHideHud.Invoke();

                m_dialogueManager.StartDescription(playerController, interactableObject.ObjectName,
                customCallback != null ? customCallback : DescriptionHasEnded);
            }
        }

        /// <summary>
        /// Same routing as the overload above, but for InteractableScriptObjectClass. The two
        /// bodies match branch for branch, so a change to one usually belongs in the other as well.
        /// </summary>
        public void StartInteraction(PlayerController playerController, InteractableScriptObjectClass interactableObject,
        UIExtensions.UIAnimComplete customCallback = null)
        {
            m_playerController = playerController;
            HudButtons.EvHideHud.Invoke();

            if(interactableObject.IsInterface) {
                if(interactableObject.ObjectName == "main_archivo_documentos"){
                    ShowPapersInventory(m_playerController);
                } else {
                    var hasAnything = false;
                    for (int i = 0; i < InventoryModel.Instance.ObjectQuantities.Count; i++)
                    {
                        if (InventoryModel.Instance.ObjectQuantities[i] > 0)
                        {
                            hasAnything = true;
                        }
                    }
                    
                    if(hasAnything){
                        ShowWarehouseInventory(m_playerController);
                    } else {
                        m_openDescription++;
                        m_uiState = UIState.DESCRIPTION;
                        HudButtons.EvHideHud.Invoke();

                            m_dialogueManager.StartDescription(playerController, "warehouse_empty",
                            customCallback != null ? customCallback : DescriptionHasEnded);
                    }
                }
            } else if (interactableObject.IsImageDocument && !interactableObject.IsNewspaperDocument) {
                GlobalTime.Instance.SetTimePaused(true);

                m_openDocument++;
                m_uiState = UIState.DOCUMENT;

                m_documentManager.ShowDocument(interactableObject.ObjectName, 
                customCallback != null ? customCallback : DocumentInteractionHasEnded);
            } else if(interactableObject.IsNewspaperDocument){
                GlobalTime.Instance.SetTimePaused(true);

                m_openDocument++;
                m_uiState = UIState.NEWSPAPER;

                m_newspaperManager.ShowNewspaper(interactableObject.ObjectName, 
                customCallback != null ? customCallback : NewspaperInteractionHasEnded);
            } else if (interactableObject.IsWindow) {
                GlobalTime.Instance.SetTimePaused(true);
                m_uiState = UIState.WINDOW;
                HudButtons.EvHideHud.Invoke();
                interactableObject.WindowToOpen.ShowWindow(
                customCallback != null ? customCallback : WindowHasClosed);
            } else {
                m_uiState = UIState.DESCRIPTION;
                m_openDescription++;
                HudButtons.EvHideHud.Invoke();

                m_dialogueManager.StartDescription(playerController, interactableObject.ObjectName,
                customCallback != null ? customCallback : DescriptionHasEnded);
            }
        }

        public void StartJustText(string textKnot = null, UIExtensions.UIAnimComplete customCallback = null)
        {
            // Text with no speaker runs in the JUST_TEXT state but is counted in
            // m_openDescription. With the default callback, FreeInvolvedActors restores the
            // free-roam HUD and movement, and JustTextHasEnded then sets the state to OFF.
            m_uiState = UIState.JUST_TEXT;
            m_openDescription++;

            HudButtons.EvHideHud.Invoke();

            m_dialogueManager.StartJustText(textKnot,
            customCallback != null ? customCallback : JustTextHasEnded);
        }

        public void ShowDocumentFromDialogue(string docName, UIExtensions.UIAnimComplete callback = null) {
            // Opens a document on top of a running dialogue without touching m_uiState or the
            // counters, so the state stays as it was. The callback is forwarded as given and
            // defaults to null.
            m_documentManager.ShowDocument(docName, callback);
        }

        public void ShowCommerceFromDialogue(string shopName, UIExtensions.UIAnimComplete callback = null) {
            // Increments the commerce counter but leaves m_uiState unchanged, so the surrounding
            // state stays in force while the shop is open.
            m_openCommerce++;

            m_commerceController.ShowCommerce(shopName, callback);
        }

        public void ShowMapFromJustText() {
            // Only switches the state to MAP; it opens no panel and increments no counter.
            m_uiState = UIState.MAP;
        }

        /// <summary>
        /// Inventory, papers, warehouse, notebook and map follow one pattern: set the state, bump
        /// the counter, keep the player, hide the HUD, then open the panel with this class's
        /// closing callback. That callback later resumes time unless the game day is 21.
        /// </summary>
        public void ShowInventory(PlayerController playerController) {
            m_uiState = UIState.INVENTORY;
            m_openInventory++;

            m_playerController = playerController;
            HudButtons.EvHideHud.Invoke();

            m_inventoryController.ShowInventory(InventoryHasClosed);
        }

        public void ShowPapersInventory(PlayerController playerController) {
            m_uiState = UIState.PAPERS;
            m_openPapersInterface++;

            m_playerController = playerController;
            HudButtons.EvHideHud.Invoke();

            m_papersController.ShowPapersInventory(PaperInventoryHasCLosed);
        }

        public void ShowWarehouseInventory(PlayerController playerController) {
            m_uiState = UIState.WAREHOUSE;
            m_openWarehouse++;

            m_playerController = playerController;
            HudButtons.EvHideHud.Invoke();

            m_warehouseController.ShowWarehouse(WarehouseInventoryHasCLosed);
        }

        public void ShowNotebook(PlayerController playerController) {
            m_uiState = UIState.NOTEBOOK;
            m_openNotebook++;

            m_playerController = playerController;
            HudButtons.EvHideHud.Invoke();

            m_notebookController.ShowNotebook(NotebookHasClosed);
        }

        public void ShowMap(PlayerController playerController) {
            m_uiState = UIState.MAP;
            m_openMap++;

            m_playerController = playerController;
            HudButtons.EvHideHud.Invoke();

            m_mapController.ShowMap(MapHasClosed);
        }

        public void ShowPause(PlayerController playerController)
        {   
            // Save the previous state because when the player exit, he has to retor to the previous state.
            // For example, they we open the notebook and press the pause button, we want tore-open the notebook
            m_previousState = m_uiState;

            // The pause counter grows on every ShowPause. ShowHelp and ShowDocumentHelp reuse the
            // PAUSE state without counting.
            m_uiState = UIState.PAUSE;
            m_openPause++;

            m_playerController = playerController;

            m_pauseController.ShowPause(PauseHasClosed);
        }

        public void ShowHelp(PlayerController playerController)
        {
            // Treats help as opened from free roam: the saved state is forced to OFF. The inline
            // callback, not PauseHasClosed, re-enables movement, clears the state, unpauses time
            // and checks timed events.
            m_previousState = UIState.OFF;
            m_uiState = UIState.PAUSE;
            m_playerController = playerController;
            m_pauseController.ShowHelpInterface(() => {
                PlayerController.Instance.EnablePlayerFreeRoam();
                m_uiState = UIState.OFF;
                GlobalTime.Instance.SetTimePaused(false);
                TimedEventsManager.Instance.CheckEvents();
            });
        }

        public void ShowDocumentHelp(PlayerController playerController)
        {   
            // Saves the current state and restores exactly that state when the help closes,
            // without touching the HUD, the player or the clock, so the panel underneath carries
            // on as before.
            m_previousState = m_uiState;
            m_uiState = UIState.PAUSE;
            m_playerController = playerController;
            m_pauseController.ShowDocumentHelpInterface(() => {
                m_uiState = m_previousState;
            });
        }

        public void ShowCredits()
        {   
            // Credits are entered as if from free roam. CreditsAreOver then records CREDITS as the
            // previous state and returns to OFF, and neither method touches the HUD or the player.
            m_previousState = UIState.OFF;

            m_uiState = UIState.CREDITS;
        }

        public void CreditsAreOver(){
            m_previousState = UIState.CREDITS;

            m_uiState = UIState.OFF;
        }

        // Auxiliar Function to execute the animation of a npc any time during the game
        public void TriggerNpcShadowTransformation(NpcController npc, NpcController.VoidCallback callback = null) {
            npc.TransformateFromShadow(callback);
        }

        // AFTERMATH of the showing/hiding of the interfaces

        public void JustTextHasEnded() {
            // FreeInvolvedActors must run before the state is set to OFF, because it chooses what
            // to restore from the current state. If OFF were already set, it would only re-enable
            // movement and the HUD would stay hidden.
            FreeInvolvedActors();
            m_uiState = UIState.OFF;
            TimedEventsManager.Instance.CheckEvents();
        }

        public void ConversationHasEnded() {
            // In DIALOGUE, FreeInvolvedActors shows the HUD, frees the player and resumes every
            // NPC saved by StartConversation.
            FreeInvolvedActors();
            m_uiState = UIState.OFF;
            TimedEventsManager.Instance.CheckEvents();
        }
        
        public void ConversationInCinematicHasEnded() {
            // Ends a conversation without FreeInvolvedActors. The HUD, player and NPCs are left as
            // they are; only the state is cleared and timed events are checked.
            m_uiState = UIState.OFF;
            TimedEventsManager.Instance.CheckEvents();
        }

        public void ResetinterfaceVariables()
        {
            // Zeroes all ten open counters. Nothing else in this class resets them.
            m_openConversation = 0;
            m_openDescription = 0;
            m_openDocument = 0;
            m_openInventory = 0;
            m_openCommerce = 0;
            m_openNotebook = 0;
            m_openMap = 0;
            m_openPapersInterface = 0;
            m_openPause = 0;
            m_openWarehouse = 0;
        }

        private void DocumentInteractionHasEnded() {
            // On game day 21 time stays paused after closing; on every other day it resumes. The
            // DOCUMENT branch of FreeInvolvedActors also checks timed events and sends
            // EvStartGame, so on this path events are checked both there and below.
            FreeInvolvedActors();
            m_uiState = UIState.OFF;
            if(GlobalTime.Instance.GameDay != 21) {
                // Re enable hte time of the game
                GlobalTime.Instance.SetTimePaused(false);
            }
            TimedEventsManager.Instance.CheckEvents();
        }

        private void NewspaperInteractionHasEnded() {
            // Same sequence as DocumentInteractionHasEnded, reached from the NEWSPAPER state.
            FreeInvolvedActors();
            m_uiState = UIState.OFF;
            if(GlobalTime.Instance.GameDay != 21) {
                // Re enable hte time of the game
                GlobalTime.Instance.SetTimePaused(false);
            }
            TimedEventsManager.Instance.CheckEvents();
        }

        private void WindowHasClosed() {
            // The WINDOW branch of FreeInvolvedActors restores the interior HUD rather than the
            // free-roam HUD.
            FreeInvolvedActors();
            m_uiState = UIState.OFF;
            if(GlobalTime.Instance.GameDay != 21) {
                // Re enable hte time of the game
                GlobalTime.Instance.SetTimePaused(false);
            }
            TimedEventsManager.Instance.CheckEvents();
        }

        private void DescriptionHasEnded() {
            // Leaves time untouched, matching StartInteraction, which does not pause it for
            // descriptions, including the empty-warehouse message.
            FreeInvolvedActors();
            m_uiState = UIState.OFF;
            TimedEventsManager.Instance.CheckEvents();
        }

        private void InventoryHasClosed() {
            // The inventory-style panels also get EvStartGame from FreeInvolvedActors, and the
            // day-21 check keeps time paused on that day.
            FreeInvolvedActors();
            m_uiState = UIState.OFF;
            if(GlobalTime.Instance.GameDay != 21) {
                // Re enable hte time of the game
                GlobalTime.Instance.SetTimePaused(false);
            }
            TimedEventsManager.Instance.CheckEvents();
        }

        private void PaperInventoryHasCLosed() {
            FreeInvolvedActors();
            m_uiState = UIState.OFF;
            if(GlobalTime.Instance.GameDay != 21) {
                // Re enable hte time of the game
                GlobalTime.Instance.SetTimePaused(false);
            }
            TimedEventsManager.Instance.CheckEvents();
        }

         private void WarehouseInventoryHasCLosed() {
            // Passed to WarehouseController.ShowWarehouse, which calls it after its hide animation
            // has finished.
            FreeInvolvedActors();
            m_uiState = UIState.OFF;
            if(GlobalTime.Instance.GameDay != 21) {
                // Re enable hte time of the game
                GlobalTime.Instance.SetTimePaused(false);
            }
            TimedEventsManager.Instance.CheckEvents();
        }

        private void NotebookHasClosed() {
            FreeInvolvedActors();
            m_uiState = UIState.OFF;
            if(GlobalTime.Instance.GameDay != 21) {
                // Re enable hte time of the game
                GlobalTime.Instance.SetTimePaused(false);
            }
            TimedEventsManager.Instance.CheckEvents();
        }

        private void MapHasClosed() {
            FreeInvolvedActors();
            m_uiState = UIState.OFF;
            if(GlobalTime.Instance.GameDay != 21) {
                // Re enable hte time of the game
                GlobalTime.Instance.SetTimePaused(false);
            }
            TimedEventsManager.Instance.CheckEvents();
        }

        private void PauseHasClosed() {
            // Restores the state saved by ShowPause and leaves time and timed events as they are.
            // For example, a pause opened over NOTEBOOK returns the state to NOTEBOOK, so the
            // notebook's own closing callback still handles the final close.
            if(m_previousState == UIState.OFF){
                FreeInvolvedActors();
            }
            m_uiState = m_previousState;
        }

        private void FreeInvolvedActors() {
            // Undoes what the opening call locked, chosen from the state still in m_uiState, so
            // callers must run it before setting OFF. Most panel branches restore the free-roam
            // HUD and player movement; some also clear the state, check timed events or send
            // EvStartGame.
            switch (m_uiState) {
                case UIState.DIALOGUE:
                    HudButtons.EvShowHud.Invoke();
                    PlayerController.Instance.EnablePlayerFreeRoam();
                    // Iterates the list kept by StartConversation, so this branch depends on that
                    // method having run first.
                    foreach (var npc in m_npcControllers)
                    {
                        npc.ResumeMovement();
                    }
                    break;
                case UIState.DESCRIPTION:
                    HudButtons.EvSetFreeRoamHud.Invoke();
                    PlayerController.Instance.EnablePlayerFreeRoam();
                    // The description, document and newspaper branches clear the state themselves,
                    // and their callers set OFF again afterwards.
                    m_uiState = UIState.OFF;
                    break;
                case UIState.DOCUMENT:
                    HudButtons.EvSetFreeRoamHud.Invoke();
                    PlayerController.Instance.EnablePlayerFreeRoam();
                    m_uiState = UIState.OFF;
                    TimedEventsManager.Instance.CheckEvents();
                    // EvStartGame is sent for documents, newspapers and the inventory-style
                    // panels, but not for dialogue, descriptions, just-text or windows.
                    PauseController.EvStartGame.Invoke();
                    break;
                case UIState.NEWSPAPER:
                    HudButtons.EvSetFreeRoamHud.Invoke();
                    PlayerController.Instance.EnablePlayerFreeRoam();
                    m_uiState = UIState.OFF;
                    TimedEventsManager.Instance.CheckEvents();
                    PauseController.EvStartGame.Invoke();
                    break;
                case UIState.JUST_TEXT:
                    HudButtons.EvSetFreeRoamHud.Invoke();
                    PlayerController.Instance.EnablePlayerFreeRoam();

                    break;
                case UIState.INVENTORY:
                    HudButtons.EvSetFreeRoamHud.Invoke();
                    PlayerController.Instance.EnablePlayerFreeRoam();
                    PauseController.EvStartGame.Invoke();
                    break;
                case UIState.NOTEBOOK:
                    HudButtons.EvSetFreeRoamHud.Invoke();
                    PlayerController.Instance.EnablePlayerFreeRoam();
                    PauseController.EvStartGame.Invoke();
                    break;
                case UIState.MAP:
                    HudButtons.EvSetFreeRoamHud.Invoke();
                    PlayerController.Instance.EnablePlayerFreeRoam();
                    PauseController.EvStartGame.Invoke();
                    break;
                case UIState.PAPERS:
                    HudButtons.EvSetFreeRoamHud.Invoke();
                    PlayerController.Instance.EnablePlayerFreeRoam();
                    PauseController.EvStartGame.Invoke();
                    break;
                case UIState.WAREHOUSE:
                    HudButtons.EvSetFreeRoamHud.Invoke();
                    PlayerController.Instance.EnablePlayerFreeRoam();
                    PauseController.EvStartGame.Invoke();
                    break;
                case UIState.WINDOW:
                    // Windows switch to the interior HUD instead of the free-roam HUD.
                    HudButtons.EvSetInteriorHud.Invoke();
                    PlayerController.Instance.EnablePlayerFreeRoam();
                    break;
                // In the case when the panel is closed like Occupation, the UIState is Off
                // her we enable the movement when the panel appers and close
                case UIState.OFF:
                    PlayerController.Instance.EnablePlayerFreeRoam();
                    break;
                // Pause and credits change nothing here.
                case UIState.PAUSE:
                    break;
                case UIState.CREDITS:
                    break;
                // HUD and COMMERCE are the only states without a case, and they just log a
                // message.
                default:
                    Debug.Log("DUDE This case it's not setup, Add it in the UIState " + m_uiState);
                    break;
            }
        }

    }
}
