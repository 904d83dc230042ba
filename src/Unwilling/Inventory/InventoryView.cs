/*
 * Shows the inventory inside an animated coat: a watch element plus item boxes, filled from
 * item-name strings looked up in InventoryDataSO. Top and bottom shine images fade in to hint that
 * the list continues above or below. topLeftCornerIndex is the offset of the first box, so box i
 * shows objectList[i + topLeftCornerIndex], and an entry "POCKET_WATCH" is shown by the watch
 * instead of a box. Init builds m_inventoryElements as the watch followed by the boxes, so element
 * 0 is the watch and element k + 1 is box k; SelectObjectAtIndex relies on that order.
 */
using System.Collections.Generic;
using UnityEngine;
using Unwilling.ScriptableObjects;
using UnityEngine.UI;
using System;
using static Unwilling.UI.UIExtensions;
using System.Linq;
using DG.Tweening;

namespace Unwilling.Inventory
{
    public class InventoryView : MonoBehaviour
    {
        [SerializeField] private List<InventoryBox> m_boxes = new List<InventoryBox>();
        [SerializeField] private List<InventoryButton> m_buttons = new List<InventoryButton>();

        [SerializeField] private InventoryDataSO m_inventoryDataSO = null;
        [SerializeField] private Image m_bgImage = null;

        [SerializeField] private InventoryCoat m_coat = null;
        [SerializeField] private InventoryWatch m_watch = null;

        [SerializeField] private Image m_UpperShineImg = null;
        [SerializeField] private Image m_BottomShineImg = null;

        private List<InventoryElement> m_inventoryElements = new List<InventoryElement>();

        private enum InventoryViewState
        {
            HIDDEN,
            SHOWN
        }
        private InventoryViewState m_inventoryViewState;

        UIAnimComplete animComplete;

        /// <summary>
        /// Index into m_inventoryElements of the highlighted element, where 0 is the watch.
        /// </summary>
        private int m_selectedObjIndex = 0;

        private int m_objectsPerRow = 3;
        private int m_objectsPerColumn = 3;

        private float m_fadeDuration = 0.7f;

        private void Start()
        {
            Init();
        }

        /// <summary>
        /// Sets the Images and TMP text of the Item Boxes depending on the list given of strings referencing the name of the InventoryObjSO in m_inventoryDataSO
        /// </summary>
        public void SetInventoryObjects(List<string> objectList, int topLeftCornerIndex)
        {
            // This serves to show the position of the Inventory in the case of the Watch replacing the first gear
            for (int i = 0; i < m_boxes.Count; i++)
            {

                // When box 0 would show the pocket watch, that box is left untouched here.
                if (i == 0 && i + topLeftCornerIndex < objectList.Count && objectList[i + topLeftCornerIndex] == "POCKET_WATCH")
                    continue;
                if (i + topLeftCornerIndex < objectList.Count)
                {
                    // First throws if no InventoryObject has this name, so every string in
                    // objectList must exist in m_inventoryDataSO.
                    InventoryDataSO.InventoryObject inventoryObj = m_inventoryDataSO.InventoryObjects.First(obj => obj.objectName == objectList[i + topLeftCornerIndex]);
                    m_boxes[i].SetObjectImg(inventoryObj.objectImg);
                    m_boxes[i].SetObjectText(inventoryObj.objectNameInTheUI);
                }
                else
                {
                    m_boxes[i].SetObjectImg(null);
                    m_boxes[i].SetObjectText(null);
                }
            }
        }

        /// <summary>
        /// Does what SetInventoryObjects does, but also switches boxes, the watch and the shines on
        /// or off. A box whose item is the pocket watch is hidden and the watch is shown in its
        /// place.
        /// </summary>
        public void UpdateBoxesInterface(List<string> objectList, int topLeftCornerIndex)
        {

            for (int i = 0; i < m_boxes.Count; i++)
            {
                if (i + topLeftCornerIndex < objectList.Count && objectList[i + topLeftCornerIndex] == "POCKET_WATCH")
                {
                    m_watch.gameObject.SetActive(true);
                    m_boxes[i].gameObject.SetActive(false);
                }
                else
                {
                    // True only for box 0 when the list is scrolled (topLeftCornerIndex is not 0)
                    // and box 0's item is not the watch. The watch is then hidden and box 0 takes
                    // its place.
                    if (i == 0 && i + topLeftCornerIndex < objectList.Count && i + topLeftCornerIndex != 0)
                    {
                        m_watch.gameObject.SetActive(false);
                        m_boxes[i].gameObject.SetActive(true);
                    }

                    // Within the range of indices
                    if (i + topLeftCornerIndex < objectList.Count)
                    {
                        InventoryDataSO.InventoryObject inventoryObj = m_inventoryDataSO.InventoryObjects.First(obj => obj.objectName == objectList[i + topLeftCornerIndex]);

                        m_boxes[i].gameObject.SetActive(true);
                        m_boxes[i].SetObjectImg(inventoryObj.objectImg);
                        m_boxes[i].SetObjectText(inventoryObj.objectNameInTheUI);
                    }
                    // Not within the range of indices
                    else
                    {
                        m_boxes[i].SetObjectImg(null);
                        m_boxes[i].SetObjectText(null);
                        m_boxes[i].gameObject.SetActive(false);
                    }

                    // Set activated or de-activated the UIShine in the Inventory
                    if (topLeftCornerIndex != 0)
                    {
                        ActivateUpperShine(true);
                    }
                    else if (topLeftCornerIndex == 0)
                    {
                        ActivateUpperShine(false);
                    }

                    // Example: with 12 items, index 0 gives 12 - 0 - 9 = 3, so the bottom shine is
                    // on; index 3 gives 0, so it is off.
                    if ((objectList.Count - topLeftCornerIndex) - 9 > 0)
                    {
                        ActivateBottomShine(true);
                    }
                    else
                    {
                        ActivateBottomShine(false);
                    }
                }
            }
        }

        /// <summary>
        /// Animations of the fade in for the inventory
        /// </summary>
        public void ShowInventoryInterface(int boxesToSetActive, int totalAmountOfItems, UIAnimComplete callback)
        {
            animComplete = callback;
            m_coat.gameObject.SetActive(true);

            m_coat.OpenCoat(() =>
            {
                m_watch.gameObject.SetActive(true);

                // Starts at 1 because slot 0 is taken by the watch, which is activated above.
                for (int i = 1; i < boxesToSetActive; i++)
                {
                    m_boxes[i].gameObject.SetActive(true);
                }

                foreach (InventoryButton button in m_buttons)
                {
                    button.gameObject.SetActive(true);
                }

                ActivateUpperShine(false);

                if (totalAmountOfItems - 9 > 0)
                {

                    ActivateBottomShine(true);
                }
                else
                {
                    ActivateBottomShine(false);
                }

                animComplete.Invoke();
            });

        }

        /// <summary>
        /// Animations of the fade out for the inventory
        /// </summary>
        public void HideInventoryInterface(UIAnimComplete callback)
        {
            animComplete = callback;

            m_watch.gameObject.SetActive(false);
            ActivateBottomShine(false);
            ActivateUpperShine(false);

            foreach (InventoryBox box in m_boxes)
            {
                box.SetInactive();
                box.gameObject.SetActive(false);
            }

            m_coat.CloseCoat(
                () =>
                {
                    animComplete.Invoke();
                    m_coat.gameObject.SetActive(false);
                },
                () =>
                {
                    foreach (InventoryButton button in m_buttons)
                    {
                        button.gameObject.SetActive(false);
                    }
                });
        }

        /// <summary>
        /// Selected the object to show at the index passed
        /// </summary>
        public void SelectObjectAtIndex(int index, UIAnimComplete callback = null)
        {

            // If the index is 1 and the watch is active, we have to put 2 instead, for the second gear
            if (m_watch.gameObject.activeInHierarchy && index == 1)
            {
                m_inventoryElements[m_selectedObjIndex].SetInactive();
                m_inventoryElements[index + 1].SetActive();

                m_selectedObjIndex = index + 1;
            }
            else if (m_watch.gameObject.activeInHierarchy && index == 0)
            {
                m_inventoryElements[m_selectedObjIndex].SetInactive();
                m_inventoryElements[0].SetActive();

                m_selectedObjIndex = 0;

            }
            else
            {
                m_inventoryElements[m_selectedObjIndex].SetInactive();
                m_inventoryElements[index + 1].SetActive();
                m_selectedObjIndex = index + 1;
            }

            callback?.Invoke();
        }

        /// <summary>
        /// The watch is added before the boxes, which fixes the element order SelectObjectAtIndex
        /// depends on. The background and shine images start at alpha 0, and everything starts
        /// inactive until ShowInventoryInterface runs.
        /// </summary>
        private void Init()
        {
            m_inventoryElements.Clear();
            m_inventoryElements.Add(m_watch);
            foreach (InventoryBox box in m_boxes)
            {
                m_inventoryElements.Add(box);
            }
            m_bgImage.color = new Color(1, 1, 1, 0);
            m_UpperShineImg.color = new Color(1, 1, 1, 0);
            m_BottomShineImg.color = new Color(1, 1, 1, 0);

            m_coat.gameObject.SetActive(false);
            m_watch.gameObject.SetActive(false);
            foreach (InventoryBox box in m_boxes)
            {
                box.SetInactive();
                box.gameObject.SetActive(false);
            }
            foreach (InventoryButton button in m_buttons)
            {
                button.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Fades to alpha 0.5 or 0 over 0.3 s. ActivateBottomShine does the same for the bottom
        /// image.
        /// </summary>
        private void ActivateUpperShine(bool isActive)
        {
            if (isActive)
            {
                m_UpperShineImg.DOFade(0.5f, 0.3f).SetEase(Ease.InOutSine);
            }
            else
            {
                m_UpperShineImg.DOFade(0, 0.3f).SetEase(Ease.InOutSine);
            }
        }

        private void ActivateBottomShine(bool isActive)
        {
            if (isActive)
            {
                m_BottomShineImg.DOFade(0.5f, 0.3f).SetEase(Ease.InOutSine);
            }
            else
            {
                m_BottomShineImg.DOFade(0, 0.3f).SetEase(Ease.InOutSine);
            }
        }
    }
}
