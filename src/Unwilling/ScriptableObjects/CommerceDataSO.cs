/*
 * Defines trade data in two lists. The first is a catalogue of objects, each with a name, an image
 * and base sell and buy prices. The second is a list of shops, each with a name, a full name, a
 * character sprite and a list of stock entries. A stock entry carries sell and buy modifiers and
 * starting counts but no name or index of its own. Nothing in this file ties a stock entry to a
 * catalogue object.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Unwilling.ScriptableObjects
{
    [CreateAssetMenu(fileName = "Commerce_Data", menuName = "Data (Scrip.Obj.)/Commerce Data", order = 5)]
    public class CommerceDataSO : ScriptableObject
    {
        [System.Serializable]
        public class CommerceObjectData
        {
            public string name;
            public Sprite image;
            public float sell;
            public float buy;

            public CommerceObjectData(string _name = "", Sprite _image = null, float _sell = 0, float _buy = 0)
            {
                name = _name;
                image = _image;
                sell = _sell;
                buy = _buy;
            }
        }

        [System.Serializable]
        public class CommerceShopData
        {
            public string name;
            public string fullName;
            public Sprite characterSprite;
            /// <summary>
            /// The 1 sets only the initial capacity; the list starts empty.
            /// </summary>
            public List<CommerceShopObjectData> commerceShopObjectData = new List<CommerceShopObjectData>(1);
            
            public CommerceShopData(string _name = "")
            {
                name = _name;
            }
        }

        [System.Serializable]
        public class CommerceShopObjectData
        {
            public float sellModifier;
            public float buyModifier;
            public int availableInit;
            public int initQuantity;

            /// <summary>
            /// By default both modifiers are 1.0 and both counts are 1.
            /// </summary>
            public CommerceShopObjectData(float _sellModifier = 1.0f, float _buyModifier = 1.0f, int _availableInit = 1, int _initQuantity = 1)
            {
                sellModifier = _sellModifier;
                buyModifier = _buyModifier;
                availableInit = _availableInit;
                initQuantity = _initQuantity;
            }
        }

        [SerializeField]
        public List<CommerceObjectData> m_commerceObjectData = new List<CommerceObjectData>(1);
        [SerializeField]
        public List<CommerceShopData> m_commerceShopsData = new List<CommerceShopData>(1);

        public List<CommerceObjectData> CommerceObjData => m_commerceObjectData;
        public List<CommerceShopData> CommerceShopsData => m_commerceShopsData;
    }
}
