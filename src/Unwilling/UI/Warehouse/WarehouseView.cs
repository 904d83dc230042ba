/*
 * A list index i maps to page i / m_objectsPerPage and row i % m_objectsPerPage, and every method
 * goes through that mapping. SetWarehouseObjectsAndData fills every slot and hides the unused
 * ones. The show and hide methods fade their parts in sequence and run the callback at the end.
 * m_selectedObjIndex is shared by them: showing resets it to 0, SelectObjectAtIndex changes it,
 * and hiding fades the page it points to. The bought-today boxes are driven only by Animator
 * triggers.
 */
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;
using Unwilling.Inventory;
using Unwilling.UI.Commerce;
using static Unwilling.UI.UIExtensions;

namespace Unwilling.UI.Warehouse
{
    /// <summary>
    /// The warehouse: a read-only list of the goods that the player owns (each with its quantity and the last
    /// price paid), in pages of five, with the selection, the player's money and the things bought today.
    /// </summary>
    public class WarehouseView : MonoBehaviour
    {
        #region Variables

        [Header("Base Images")]
        [SerializeField] private Image m_bgImage;
        [SerializeField] private Image m_basePageImage;
        [SerializeField] private Image m_selectedObjHighlightImg;
        /// <summary>
        /// One entry per row; MoveHighlightToIndex takes the highlight's y from the entry at the
        /// row index.
        /// </summary>
        [SerializeField] private List<RectTransform> m_selectionPositions = new List<RectTransform>();

        [Header("Pages")]
        [SerializeField] private List<CommercePage> m_warehousePages = new List<CommercePage>();

        [Header("Things bought today")]
        [SerializeField] private CanvasGroup m_thingsBoughtTodayCanvasGroup;
        /// <summary>
        /// UpdateItemBoughtVisualFeedback triggers the box at its given index; ResetItemsBought
        /// resets only as many boxes as items bought today.
        /// </summary>
        [SerializeField] private List<Animator> m_animatorBoxesThingsBought = new List<Animator>();

        [Header("Money Text")]
        [SerializeField] private CanvasGroup m_moneyValueTextCanvasGroup;
        [SerializeField] private Text m_moneyValueText;

        [Header("Sounds")]
        [EventRef]
        [SerializeField] private string m_openWarehouseInterfaceSound;

        [EventRef]
        [SerializeField] private string m_closeWarehouseInterfaceSound;

        [EventRef]
        [SerializeField] private string m_flipPageSound;

        [EventRef]
        [SerializeField] private string m_moveSound;

        /// <summary>
        /// Page size: list index 7 is page 1, row 2.
        /// </summary>
        private int m_objectsPerPage = 5;
        private float m_fadeDuration = 0.7f;
        private float m_pageFadeDuration = 0.2f;

        /// <summary>
        /// An index over the whole list, not a row within a page.
        /// </summary>
        private int m_selectedObjIndex;

        #endregion

        private void Start()
        {
            // Only alpha is zeroed, so each image keeps its colour.
            m_bgImage.color = new Color(m_bgImage.color.r, m_bgImage.color.g, m_bgImage.color.b, 0f);
            m_basePageImage.color = new Color(m_basePageImage.color.r, m_basePageImage.color.g, m_basePageImage.color.b, 0f);
            m_selectedObjHighlightImg.color = new Color(m_selectedObjHighlightImg.color.r, m_selectedObjHighlightImg.color.g, m_selectedObjHighlightImg.color.b, 0f);

            foreach (CommercePage page in m_warehousePages)
            {
                // All pages start hidden; showing fades in one page at a time.
                page.SetAlpha(0f);
            }

            m_moneyValueTextCanvasGroup.alpha = 0f;
            m_thingsBoughtTodayCanvasGroup.alpha = 0f;
        }

        #region Public Functions

        /// <summary>
        /// Fills the pages with the owned goods: indexes into the shop's objects (the inventory's order).
        /// </summary>
        public void SetWarehouseObjectsAndData(CommerceModel.ShopDataView shopData, List<int> itemsIndexes)
        {
            // Covers every slot of every page, so rows from a previous fill are hidden. With 3
            // pages and 7 items, slots 0 to 6 are filled and 7 to 14 hidden; items past the last
            // slot get none.
            for (int i = 0; i < m_warehousePages.Count * m_objectsPerPage; i++)
            {
                if (i < itemsIndexes.Count)
                {
                    // itemsIndexes[i] picks the shop object and is also handed to the page.
                    m_warehousePages[GetPageAtIndex(i)].SetObjectInventoryDataAtIndex(GetElementIndex(i), shopData.shopObjects[itemsIndexes[i]], itemsIndexes[i]);
                }
                else
                {
                    m_warehousePages[GetPageAtIndex(i)].HideObjectDataAtIndex(GetElementIndex(i));
                }
            }
        }

        public void UpdatePlayerMoney(int money)
        {
            // With money 120 the text reads "120 £".
            m_moneyValueText.text = $"{money} £";
        }

        public void ShowWarehouseInterface(UIAnimComplete callback)
        {
            // Each showing starts at the first row, with the highlight placed before it fades in.
            m_selectedObjIndex = 0;
            MoveHighlightToIndex(0);

            RuntimeManager.PlayOneShot(m_openWarehouseInterfaceSound);

            m_basePageImage.DOFade(1f, m_fadeDuration).SetEase(Ease.InOutSine);
            m_bgImage.DOFade(1f, 0.3f).SetEase(Ease.InOutSine).OnComplete(() =>
            {
                // Only page 0 fades in, the page of the reset selection.
                m_warehousePages[0].FadeToAlpha(1f, m_fadeDuration);
                m_moneyValueTextCanvasGroup.DOFade(1f, m_fadeDuration).SetEase(Ease.InOutSine);
                m_thingsBoughtTodayCanvasGroup.DOFade(1f, m_fadeDuration).SetEase(Ease.InOutSine);

                m_selectedObjHighlightImg.DOFade(1f, m_fadeDuration).SetEase(Ease.InOutSine).OnComplete(() =>
                {
                    callback?.Invoke();
                });
            });
        }

        public void HideWarehouseInterface(UIAnimComplete callback)
        {
            RuntimeManager.PlayOneShot(m_closeWarehouseInterfaceSound);

            // Fades the selected row's page, the only one shown.
            m_warehousePages[GetPageAtIndex(m_selectedObjIndex)].FadeToAlpha(0f, m_fadeDuration);
            m_moneyValueTextCanvasGroup.DOFade(0f, m_fadeDuration).SetEase(Ease.InOutSine);
            m_thingsBoughtTodayCanvasGroup.DOFade(0f, m_fadeDuration).SetEase(Ease.InOutSine);

            // The base page and background fade only after the highlight is gone; the callback
            // follows the background fade.
            m_selectedObjHighlightImg.DOFade(0f, 0.3f).SetEase(Ease.InOutSine).OnComplete(() =>
            {
                m_basePageImage.DOFade(0f, 0.5f).SetEase(Ease.InOutSine);
                m_bgImage.DOFade(0f, m_fadeDuration).SetEase(Ease.InOutSine).OnComplete(() =>
                {
                    callback?.Invoke();
                });
            });
        }

        /// <summary>
        /// Moves the selection to the row of the list; on another page, that page is shown first.
        /// </summary>
        public void SelectObjectAtIndex(int index, UIAnimComplete callback = null)
        {
            // The old page is taken before the index is overwritten.
            int previousPage = GetPageAtIndex(m_selectedObjIndex);
            m_selectedObjIndex = index;

            // Within one page, such as 2 to 4, the highlight jumps and the callback runs at once.
            if (previousPage == GetPageAtIndex(index))
            {
                RuntimeManager.PlayOneShot(m_moveSound);
                MoveHighlightToIndex(index);
                callback?.Invoke();
                return;
            }

            RuntimeManager.PlayOneShot(m_flipPageSound);
            // Across pages, such as 4 to 5, page 0 fades out, the highlight moves while hidden,
            // then page 1 fades in and its completion runs the callback.
            m_selectedObjHighlightImg.DOFade(0f, m_pageFadeDuration);
            m_warehousePages[previousPage].FadeToAlpha(0f, m_pageFadeDuration, () =>
            {
                MoveHighlightToIndex(index);
                m_selectedObjHighlightImg.DOFade(1f, m_pageFadeDuration);
                m_warehousePages[GetPageAtIndex(index)].FadeToAlpha(1f, m_pageFadeDuration, callback);
            });
        }

        public void UpdateItemBoughtVisualFeedback(int index)
        {
            m_animatorBoxesThingsBought[index].SetTrigger("BuyItem");
        }

        public void ResetItemsBought()
        {
            // Runs downward from min(bought, boxes) - 1; with 7 bought and 5 boxes, boxes 4 to 0.
            for (int i = Mathf.Min(InventoryModel.Instance.TotalOfItemsBoughtToday, m_animatorBoxesThingsBought.Count) - 1; i >= 0; i--)
            {
                m_animatorBoxesThingsBought[i].SetTrigger("SetIdle");
            }
        }

        #endregion

        #region Private Functions

        private void MoveHighlightToIndex(int index)
        {
            Transform highlight = m_selectedObjHighlightImg.transform;
            // Only y changes; the highlight keeps its x and z.
            highlight.position = new Vector3(highlight.position.x, m_selectionPositions[GetElementIndex(index)].position.y, highlight.position.z);
            // The page also moves its price highlight to the same row.
            m_warehousePages[GetPageAtIndex(index)].MoveHighlightPrice(GetElementIndex(index));
        }

        private int GetPageAtIndex(int index)
        {
            return index / m_objectsPerPage;
        }

        private int GetElementIndex(int index)
        {
            return index % m_objectsPerPage;
        }

        #endregion
    }
}
