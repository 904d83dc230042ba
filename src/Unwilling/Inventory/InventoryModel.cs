using System.Collections.Generic;
using Unwilling.Character;
using Unwilling.Ink;
using Unwilling.Input;
using Unwilling.Utils;
using Unwilling.Save;
using System;
using Ink.Runtime;
using Unwilling.ScriptableObjects;
using UnityEngine;
using Unwilling.UI.Dialogue;

namespace Unwilling.Inventory
{
    /// <summary>
    /// Singleton that holds all inventory state: money, per-item quantities and last prices,
    /// carried object names, and the lists of documents and newspapers with their display data.
    /// </summary>
    public class InventoryModel : Singleton<InventoryModel>
    {
        [SerializeField] CommerceDataSO m_commerceDataSO;
        [SerializeField] InventoryDataSO m_inventoryDataSO;
        int m_money;
        int m_totalOfItemsBoughtToday;
        /// <summary>
        /// Index i matches CommerceObjData[i] in m_commerceDataSO. Init appends one zero per
        /// commerce entry, so this alignment holds only while the serialized list starts empty.
        /// </summary>
        [SerializeField] List<int> m_objectQuantities = new List<int>();
        List<float> m_objectLastPriceBought = new List<float>();
        List<string> m_objectNames = new List<string>();
        List<string> m_documentNames = new List<string>();
        /// <summary>
        /// Kept in step with m_documentNames. Entries are added and removed together in
        /// CheckForInkVariables, and the newest is at index 0.
        /// </summary>
        List<RuntimePapersData> m_documentsData = new List<RuntimePapersData>();
        List<string> m_newspaperNames = new List<string>();
        List<RuntimePapersData> m_newspaperData = new List<RuntimePapersData>();

        [Serializable]
        public class RuntimePapersData
        {
            public string paperVariable;
            public string paperTitle;
            public bool isPaperUpdated;
            
            /// <summary>
            /// The second argument is stored as the title, not as a description.
            /// </summary>
            public RuntimePapersData(string _paperVariable = "", string _paperDescription = "", bool _isPaperUpdated = false)
            {
                paperVariable = _paperVariable;
                paperTitle = _paperDescription;
                isPaperUpdated = _isPaperUpdated;
            }
        }

        #region Properties
        public int Money { get { return m_money; } set { m_money = value; } }
        public int TotalOfItemsBoughtToday { get { return m_totalOfItemsBoughtToday; } set { m_totalOfItemsBoughtToday = value; } }
        public List<int> ObjectQuantities { get { return m_objectQuantities; } set { m_objectQuantities = value; } }
        public List<float> ObjectLastPriceBought { get { return m_objectLastPriceBought; } set { m_objectLastPriceBought = value; } }
        public List<string> ObjectNames { get { return m_objectNames; } set { m_objectNames = value; } }
        public List<string> DocumentNames { get { return m_documentNames; } set { m_documentNames = value; } }
        public List<RuntimePapersData> DocumentsData { get { return m_documentsData; } set { m_documentsData = value; } }
        public List<string> NewspaperNames { get { return m_newspaperNames; } set { m_newspaperNames = value; } }
        public List<RuntimePapersData> NewspaperData { get { return m_newspaperData; } set { m_newspaperData = value; } }
        #endregion

        #region Unity methods
        private void Awake()
        {
            //Se registra para el evento que se invocara cuando se cargue una partida
            SaveGameManager.SaveLoaded += LoadDataFromSave;

            //Se registra tambien al evento de cuando se hace un reset al juego
            ResetGame.EvResetGame += RemoveAllItemVariableListeners;

            //Se registra tambien al callback de cuando se ha reseteado todo el juego
            ResetGame.EvInitGame += SetInkItemVariableListeners;

            //Inicializa los parametros del inventario
            Init();

            // SetInkItemVariableListeners also resets money to 300 and the daily purchase count to
            // 0. After a load, the money value therefore depends on whether SaveLoaded fires
            // before or after this event and EvInitGame.
            InkManager.InkStoryAwaken += SetInkItemVariableListeners;
        }

        private void OnDestroy()
        {
            InkManager.InkStoryAwaken -= SetInkItemVariableListeners;

            //Se desregistra del evento que se invoca cuando se carga una partida
            SaveGameManager.SaveLoaded -= LoadDataFromSave;

            //Se desregistra tambien del evento de cuando se hace un reset al juego
            ResetGame.EvResetGame -= RemoveAllItemVariableListeners;

            //Se desregistra tambien del callback de cuando se ha reseteado todo el juego
            ResetGame.EvInitGame -= SetInkItemVariableListeners;

            //Elimina el Singleton
            base.OnDestroy();
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Adds a inventory object to the inventory object list
        /// </summary>
        /// <param name="objectName"></param>
        public void AddObjectToInventory(string objectName)
        {
            // Duplicates are rejected, so Remove below only ever has one match to delete.
            if(!m_objectNames.Contains(objectName))
            {
                m_objectNames.Add(objectName);
            }
            else
            {
                Debug.LogWarning(gameObject.name + ": Trying to add object that already exists.");
            }
        }

        /// <summary>
        /// Removes an inventory object to the inventory object list
        /// </summary>
        /// <param name="objectName"></param>
        public void RemoveObjectFromInventory(string objectName)
        {
            if (m_objectNames.Contains(objectName))
            {
                m_objectNames.Remove(objectName);
            }
            else
            {
                Debug.LogWarning(gameObject.name + ": Trying to remove object that doesn't exist.");
            }
        }

        /// <summary>
        /// Checks for Ink Story variables, to determine if there are new objects to be
        /// added in the inventory or objects to be removed from it.
        /// </summary>
        public void CheckForInkVariables()
        {
            // Syncs the three name lists to Ink bools named objectName + "_item". For example,
            // LETTER is carried while LETTER_item is true.
            foreach(InventoryDataSO.InventoryObject invObj in m_inventoryDataSO.InventoryObjects)
            {
                // These two have no Ink variable and are skipped, matching the listener setup. The
                // pocket watch added by Init is therefore never removed here.
                if (invObj.objectName == "POCKET_WATCH" || invObj.objectName == "WALLET")
                {
                    continue;
                }

                // Object types not listed in this switch are never added to any list.
                switch (invObj.objectType)
                {
                    case InventoryDataSO.ObjectType.DESCRIPTION:
                    case InventoryDataSO.ObjectType.INTERFACE:
                    case InventoryDataSO.ObjectType.DOCUMENTITEM:

                        // Convert.ToBoolean returns false for a null state. A value that cannot
                        // convert to bool throws.
                        if (Convert.ToBoolean(Singleton<InkManager>.Instance.GetVarState(invObj.objectName + "_item")) && !m_objectNames.Contains(invObj.objectName))
                        {
                            m_objectNames.Add(invObj.objectName);
                        }

                        //Eliminar el documento de la lista en caso de que se haya hablado con cierto
                        //NPC que lo elimine de las pruebas que se tienen para la investigacion
                        if (!Convert.ToBoolean(Singleton<InkManager>.Instance.GetVarState(invObj.objectName + "_item")) && m_objectNames.Contains(invObj.objectName))
                        {
                            m_objectNames.Remove(invObj.objectName);
                        }

                        break;

                    case InventoryDataSO.ObjectType.DOCUMENT:

                        if (Convert.ToBoolean(Singleton<InkManager>.Instance.GetVarState(invObj.objectName + "_item")) && !m_documentNames.Contains(invObj.objectName))
                        {
                            m_documentNames.Add(invObj.objectName);
                            // Inserted at the front so the newest paper lists first, flagged as
                            // updated.
                            m_documentsData.Insert(0, new RuntimePapersData(invObj.objectName, invObj.objectNameInTheUI, true));
                        }

                        //Eliminar el documento de la lista en caso de que se haya hablado con cierto
                        //NPC que lo elimine de las pruebas que se tienen para la investigacion
                        if (!Convert.ToBoolean(Singleton<InkManager>.Instance.GetVarState(invObj.objectName + "_item")) && m_documentNames.Contains(invObj.objectName))
                        {
                            m_documentNames.Remove(invObj.objectName);
                            // RemoveAll by paperVariable keeps the data list matching the names
                            // list.
                            m_documentsData.RemoveAll(p => p.paperVariable == invObj.objectName);
                        }
                        break;

                    case InventoryDataSO.ObjectType.NEWSPAPER:

                        if (Convert.ToBoolean(Singleton<InkManager>.Instance.GetVarState(invObj.objectName + "_item")) && !m_newspaperNames.Contains(invObj.objectName))
                        {
                            m_newspaperNames.Add(invObj.objectName);
                            m_newspaperData.Insert(0, new RuntimePapersData(invObj.objectName, invObj.objectNameInTheUI, true));
                        }

                        //Eliminar el documento de la lista en caso de que se haya hablado con cierto
                        //NPC que lo elimine de las pruebas que se tienen para la investigacion
                        if (!Convert.ToBoolean(Singleton<InkManager>.Instance.GetVarState(invObj.objectName + "_item")) && m_newspaperNames.Contains(invObj.objectName))
                        {
                            m_newspaperNames.Remove(invObj.objectName);
                            m_newspaperData.RemoveAll(p => p.paperVariable == invObj.objectName);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Checks the amount ot the selected item in the inventory
        /// </summary>
        /// <param name="itemIndexToCheck"></param>
        /// <param name="amountToHave"></param>
        /// <returns></returns>
        public bool CheckInventoryAmountOfItem(int itemIndexToCheck, int amountToHave)
        {
            // The index is a commerce index. An index past the end throws
            // ArgumentOutOfRangeException.
            if(m_objectQuantities[itemIndexToCheck] >= amountToHave)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes a certain amount of items from the inventory, in the case
        /// that the item is free only removes from the amount
        /// </summary>
        /// <param name="itemIndexToCheck"></param>
        /// <param name="amountToRemove"></param>
        public void RemoveAmountOfItemsFromInventory(int itemIndexToCheck, int amountToRemove)
        {
            // There is no partial removal. With 2 in stock, asking to remove 3 leaves 2 and only
            // logs a warning.
            if (m_objectQuantities[itemIndexToCheck] >= amountToRemove)
            {
                m_objectQuantities[itemIndexToCheck] -= amountToRemove;
            }
            else
                Debug.LogWarning("You've tried to remove an amount of items that you don't have");
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Builds the starting state: one zero quantity and price per commerce entry, the pocket
        /// watch already carried, and 300 money.
        /// </summary>
        void Init()
        {
            //Prepara una lista del mismo tama e elementos que la lista de items de commerce
            //Todos a 0 en un primer momento.
            for(int i = 0; i < m_commerceDataSO.CommerceObjData.Count; i ++)
            {
                //Rellenamos la lista con todos los elementos del comercio pero
                //vacio.
                m_objectQuantities.Add(0);
                m_objectLastPriceBought.Add(0);
            }

            //Rellenamos la lista de objetos del inventario con el ObjectName del reloj de bolsillo para tenerlo siempre disponible
            m_objectNames.Add("POCKET_WATCH");
            m_money = 300;
        }

        void LoadDataFromSave(SaveGameData saveGameData)
        {
            // These are reference assignments, so the inventory now edits the save object's own
            // lists. TotalOfItemsBoughtToday is not restored and keeps its current value.
            m_money = saveGameData.Money;
            m_objectQuantities = saveGameData.ObjectQuantities;
            m_objectLastPriceBought = saveGameData.ObjectLastPriceBought;
            m_objectNames = saveGameData.ObjectNames;
            m_documentNames = saveGameData.DocumentNames;
            m_newspaperNames = saveGameData.NewspaperNames;
            m_documentsData = saveGameData.DocumentsToSave;
            m_newspaperData = saveGameData.NewspapaersToSave;
        }

        /// <summary>
        /// Prepara los listeners de cada variable de item que hay dentro de la InkStory
        /// </summary>
        void SetInkItemVariableListeners()
        {
            // Runs on every story awake and game init, so money and the daily count restart here
            // each time.
            m_money = 300;
            m_totalOfItemsBoughtToday = 0;

            //Seteamos los que estan dentro de todo el listado de elementos del inventario
            foreach (InventoryDataSO.InventoryObject invObj in m_inventoryDataSO.InventoryObjects)
            {
                //En caso de que no sean los siguientes
                if (invObj.objectName != "POCKET_WATCH" && invObj.objectName != "WALLET")
                {
                    //Se pasa el parametro objectName seguido de _item y eso es el nombre de la variable Ink
                    Singleton<InkManager>.Instance.SetVarListener(invObj.objectName + "_item", InkItemVariableNameHasChanged);
                }
            }
        }

        /// <summary>
        /// Callback that is executed when a InkStory item variable has been changed
        /// In the case that the new value is set to TRUE, we know that a new item 
        /// is obtained, so we should insert it in the inventory list
        /// </summary>
        /// <param name="varName">Name of the variable</param>
        /// <param name="value">New value set in the variable</param>
        void InkItemVariableNameHasChanged(string varName, object value)
        {
            // Replace strips every "_item" in the name, not only the suffix. For example,
            // "KEY_item" becomes "KEY".
            string _realObjName = varName.Replace("_item", string.Empty);

            //Si se ha cambiado el valor de un objeto de la InkStory y es true, y ademas
            //ese elemento no lo tenemos dentro del inventario lo añadimos.
            if (!m_objectNames.Contains(_realObjName) && Convert.ToBoolean(value))
            {
                // Fired before the resync below, so handlers still see the lists as they were.
                DialogueManager.EvItemObtained.Invoke();
                // Rescans every object rather than only the changed variable.
                CheckForInkVariables();
            }
        }

        /// <summary>
        /// Removes all variable listeners of the InkStory items
        /// </summary>
        void RemoveAllItemVariableListeners()
        {
            // Must skip the same two names as SetInkItemVariableListeners so that the set of
            // removed listeners matches the set added.
            foreach (InventoryDataSO.InventoryObject invObj in m_inventoryDataSO.InventoryObjects)
            {
                //En caso de que no sean los siguientes
                if (invObj.objectName != "POCKET_WATCH" && invObj.objectName != "WALLET")
                {
                    Singleton<InkManager>.Instance.RemoveVarListener(invObj.objectName + "_item", InkItemVariableNameHasChanged);
                }
            }
        }
        #endregion
    }

}
