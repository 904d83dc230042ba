/*
 * Lists inventory items, each with an internal name, a display name, an image and a type.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Unwilling.ScriptableObjects
{
    [CreateAssetMenu(fileName = "Inventory Data", menuName = "Data (Scrip.Obj.)/Inventory", order = 8)]
    public class InventoryDataSO : ScriptableObject
    {
        [System.Serializable]
        public class InventoryObject
        {
            public string objectName;
            public string objectNameInTheUI;
            public Sprite objectImg;
            public ObjectType objectType;
        }

        /// <summary>
        /// The values are fixed because Unity stores enums as integers; renumbering them would
        /// change the type of items already saved in assets.
        /// </summary>
        public enum ObjectType { DESCRIPTION = 0, DOCUMENT = 1, NEWSPAPER = 2,
								INTERFACE = 3, DOCUMENTITEM = 4 }

        [SerializeField]
        private List<InventoryObject> m_inventoryObjects = new List<InventoryObject>();
        public List<InventoryObject> InventoryObjects => m_inventoryObjects;


    }
}
