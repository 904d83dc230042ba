/*
 * Sizes a shop page's RectTransform so that it is revealed or covered in step with a
 * CommercePageFlip animation, and fills the page's item rows. The page moves between MASK_UP,
 * EXPANDED and MASK_DOWN. StartMaskAnimUp or StartMaskAnimDown picks the target state and the
 * pivot edge. Update then calls AnimMask every frame until EndMaskAnim snaps the height and
 * returns to IDLE. The Set methods jump straight to a state without animating. The row methods
 * forward item data, highlights and feedback tweens to CommerceObject entries by index.
 */
using System.Collections.Generic;
using Unwilling.Inventory;
using Unwilling.Utils;
using UnityEngine;
using DG.Tweening;

namespace Unwilling.UI.Commerce
{
    public class CommercePage : MonoBehaviour
    {
        /// <summary>
        /// MASK_UP and MASK_DOWN both mean height 0. They differ in the pivot edge used: y 1 for
        /// the top and y 0 for the bottom.
        /// </summary>
        private enum PageState
        {
            MASK_UP,
            EXPANDED,
            MASK_DOWN
        }

        /// <summary>
        /// IDLE is the default value, so Update does nothing until a StartMaskAnim call changes
        /// this state.
        /// </summary>
        private enum PageAnimState
        {
            IDLE,
            ANIMATED_UP,
            ANIMATED_DOWN
        }

        #region Private Vars
        /// <summary>
        /// Every row method indexes this list directly, so an index past its count throws.
        /// </summary>
        [SerializeField]
        private List<CommerceObject> m_commerceObjects = new List<CommerceObject>();
        /// <summary>
        /// This list may be shorter than the row list; each use is guarded by index &lt;= Count -
        /// 1, and rows without a divider are simply skipped.
        /// </summary>
        [SerializeField]
        private List<GameObject> m_dividers = new List<GameObject>();
        [SerializeField]
        private List<GameObject> m_verticalDividers = new List<GameObject>();
        [SerializeField]
        private CommercePageFlip m_commercePageFlip;

        private RectTransform m_rectTransform;
        /// <summary>
        /// This value is read once in Awake from the layout height. It becomes the full height that
        /// EXPANDED restores and that AnimMask subtracts from.
        /// </summary>
        private float m_rectTransExpandedHeight;
        private CanvasGroup m_canvasGroup;

        private float m_currentHeight;
        /// <summary>
        /// Holds the world position recorded by SetMaskDown and restored by CustomSetMaskDown. It
        /// stays Vector3.zero until SetMaskDown has run.
        /// </summary>
        private Vector3 m_startposition;
        /// <summary>
        /// These values are indexed by CommercePageFlip.MaskYPos, so only indices 0 and 1 are
        /// valid.
        /// </summary>
        private List<float> m_flipPageMaskHeights = new List<float>() { 139f, 493f };

        /// <summary>
        /// The page starts as MASK_DOWN, so the first animated move has to be StartMaskAnimUp
        /// toward EXPANDED.
        /// </summary>
        private PageState m_pageState = PageState.MASK_DOWN;
        private PageState m_targetpageState;
        private PageAnimState m_pageAnimState;
        #endregion

        #region Unity Callbacks
        private void Awake()
        {
            this.m_rectTransform = this.GetComponent<RectTransform>();
            // The height must already be laid out at full size when Awake runs. Later resizes,
            // including this class's own SetHeight calls, never update it.
            this.m_rectTransExpandedHeight = this.m_rectTransform.rect.height;
            this.m_canvasGroup = this.GetComponent<CanvasGroup>();
        }

        private void Update()
        {
            // AnimMask runs every frame from Start until EndMaskAnim, and reads the flip's current
            // mask index each time.
            if (this.m_pageAnimState != PageAnimState.IDLE)
                AnimMask();
        }
        #endregion

        #region Public Functions
        public void StartMaskAnimDown()
        {
            // The anim state is set before the switch, so it is set even in the logged case.
            this.m_pageAnimState = PageAnimState.ANIMATED_DOWN;

            switch (this.m_pageState)
            {
                case PageState.MASK_UP:
                    // Revealing from MASK_UP uses the top pivot, so the height set in AnimMask is
                    // applied about the top edge.
                    this.m_rectTransform.SetPivot(new Vector2(this.m_rectTransform.pivot.x, 1));
                    this.m_targetpageState = PageState.EXPANDED;
                    break;
                case PageState.EXPANDED:
                    // Collapsing toward MASK_DOWN switches to the bottom pivot.
                    this.m_rectTransform.SetPivot(new Vector2(this.m_rectTransform.pivot.x, 0));
                    this.m_targetpageState = PageState.MASK_DOWN;
                    break;
                case PageState.MASK_DOWN:
                    Debug.LogError("Mask was already DOWN when StartMaskAnimDown() was called");
                    break;
            }            
        }

        public void StartMaskAnimUp(UIExtensions.UIAnimComplete callback = null)
        {
            this.m_pageAnimState = PageAnimState.ANIMATED_UP;

            switch (this.m_pageState)
            {
                case PageState.MASK_UP:
                    Debug.LogError("Mask was already UP when StartMaskAnimUp() was called");
                    break;
                case PageState.EXPANDED:
                    this.m_rectTransform.SetPivot(new Vector2(this.m_rectTransform.pivot.x, 1));
                    this.m_targetpageState = PageState.MASK_UP;
                    break;
                case PageState.MASK_DOWN:
                    this.m_rectTransform.SetPivot(new Vector2(this.m_rectTransform.pivot.x, 0));
                    this.m_targetpageState = PageState.EXPANDED;
                    break;
            }
        }

        public void EndMaskAnim()
        {
            // The switch uses the target state, not the current state, so the page ends at exactly
            // 0 or the full expanded height, whatever the last AnimMask frame set.
            switch (this.m_targetpageState)
            {
                case PageState.MASK_UP:
                    this.m_rectTransform.SetHeight(0);
                    this.m_pageState = PageState.MASK_UP;
                    break;
                case PageState.EXPANDED:
                    this.m_rectTransform.SetHeight(this.m_rectTransExpandedHeight);
                    this.m_pageState = PageState.EXPANDED;
                    break;
                case PageState.MASK_DOWN:
                    this.m_rectTransform.SetHeight(0);
                    this.m_pageState = PageState.MASK_DOWN;
                    break;
            }

            // Returning to IDLE stops Update from calling AnimMask.
            this.m_pageAnimState = PageAnimState.IDLE;
        }

        public void SetMaskUp()
        {
            this.m_pageState = PageState.MASK_UP;
            this.m_rectTransform.SetPivot(new Vector2(this.m_rectTransform.pivot.x, 1));
            // m_currentHeight is reset along with the rect, so the next AnimMask frame starts from
            // consistent values.
            this.m_currentHeight = 0;
            this.m_rectTransform.SetHeight(0);
        }

        public void SetCustomMaskUp()
        {
            this.m_pageState = PageState.MASK_UP;
            this.m_rectTransform.SetPivot(new Vector2(this.m_rectTransform.pivot.x, 1));
            this.m_currentHeight = 0;
            this.m_rectTransform.SetHeight(0);

            // Only a negative local y is shifted, and it moves up by one expanded height. For
            // example, y -300 with a height of 500 becomes 200.
            if (this.m_rectTransform.localPosition.y < 0)
            {
                this.m_rectTransform.localPosition = new Vector2(this.m_rectTransform.localPosition.x, this.m_rectTransform.localPosition.y +
                                                                 this.m_rectTransExpandedHeight);
            }
        }

        public void SetMaskDown()
        {
            this.m_pageState = PageState.MASK_DOWN;
            this.m_rectTransform.SetPivot(new Vector2(this.m_rectTransform.pivot.x, 0));
            this.m_currentHeight = 0;
            this.m_rectTransform.SetHeight(0);
            // The world position is captured after the pivot and height change, so
            // CustomSetMaskDown can return the page to this exact spot.
            this.m_startposition = this.m_rectTransform.position;
        }

        public void CustomSetMaskDown()
        {
            this.m_pageState = PageState.MASK_DOWN;
            this.m_rectTransform.SetPivot(new Vector2(this.m_rectTransform.pivot.x, 0));
            this.m_currentHeight = 0;
            this.m_rectTransform.SetHeight(0);
            // This restores the position saved by the last SetMaskDown call, or Vector3.zero if
            // none was made.
            this.m_rectTransform.position = this.m_startposition;
        }

        public void SetMaskExpanded()
        {
            this.m_pageState = PageState.EXPANDED;
            this.m_currentHeight = this.m_rectTransExpandedHeight;
            this.m_rectTransform.SetHeight(this.m_rectTransExpandedHeight);
            // The top pivot is applied after the full height is set, which leaves the page ready
            // for StartMaskAnimUp toward MASK_UP.
            this.m_rectTransform.SetPivot(new Vector2(this.m_rectTransform.pivot.x, 1));
        }

        public void SetObjectBuyDataAtIndex(int index, CommerceModel.ShopDataView.ShopDataViewObject objectData)
        {
            this.m_commerceObjects[index].ObjectImage = objectData.image;
            // The item name is turned into a localization key by adding a fixed prefix.
            // CommerceObject.NameText sets the key on LocalizedText.
            this.m_commerceObjects[index].NameText = "GAME_COMMERCE_ITEM_" + objectData.objectName;
            // Buy rows show the shop's available quantity and buy price. Values under two
            // characters are zero-padded, so 7 is shown as "07".
            this.m_commerceObjects[index].QuantityText = objectData.availableQuantity.ToString();
            this.m_commerceObjects[index].BuyValueText = objectData.buyValue.ToString();

            this.m_commerceObjects[index].ShowObject();

            // The divider with the same index is shown only when one exists.
            if (index <= m_dividers.Count - 1)
                this.m_dividers[index].SetActive(true);
        }

        public void SetObjectSellDataAtIndex(int index, CommerceModel.ShopDataView.ShopDataViewObject objectData)
        {
            this.m_commerceObjects[index].ObjectImage = objectData.image;
            this.m_commerceObjects[index].NameText = "GAME_COMMERCE_ITEM_" + objectData.objectName;
            // Sell rows reuse the buy price field, showing the inventory quantity and the sell
            // value there.
            this.m_commerceObjects[index].QuantityText = objectData.inventoryQuantity.ToString();
            this.m_commerceObjects[index].BuyValueText = objectData.sellValue.ToString();

            this.m_commerceObjects[index].ShowObject();

            if (index <= m_dividers.Count - 1)
                this.m_dividers[index].SetActive(true);
        }

        public void SetObjectInventoryDataAtIndex(int index, CommerceModel.ShopDataView.ShopDataViewObject objectData, int indexOfThePrice)
        {
            this.m_commerceObjects[index].ObjectImage = objectData.image;
            this.m_commerceObjects[index].NameText = "GAME_COMMERCE_ITEM_" + objectData.objectName;
            this.m_commerceObjects[index].QuantityText = objectData.inventoryQuantity.ToString();
            // The price comes from InventoryModel.ObjectLastPriceBought at indexOfThePrice, which
            // is separate from the row index.
            this.m_commerceObjects[index].BuyValueText = Singleton<InventoryModel>.Instance.ObjectLastPriceBought[indexOfThePrice].ToString();            

            this.m_commerceObjects[index].ShowObject();

            if (index <= m_dividers.Count - 1)
                this.m_dividers[index].SetActive(true);
        }

        public void HideObjectDataAtIndex(int index)
        {
            this.m_commerceObjects[index].HideObject();

            if (index <= m_dividers.Count - 1)
                this.m_dividers[index].SetActive(false);
        }

        public void MoveHighlightPrice(int index)
        {
            // Exactly one row keeps its highlight at full alpha. An index outside the list turns
            // off every highlight.
            for (int i = 0; i < m_commerceObjects.Count; ++i)
            {
                if (index == i)
                    this.m_commerceObjects[i].AcitvateHighlight();
                else
                    this.m_commerceObjects[i].DeactivateHighlight();
            }
        }

        public void ShowHighLight(int index)
        {
            // This starts the highlight from alpha 0 and fades it in over 0.5 seconds.
            this.m_commerceObjects[index].HighlightPrice();
        }

        public void HideHighlight(int index)
        {
            // The highlight image is disabled only when the tween started by UnhiglightPrice
            // completes.
            this.m_commerceObjects[index].UnhiglightPrice();
        }

        public void SetAlpha(float newAlphaValue)
        {
            this.m_canvasGroup.alpha = newAlphaValue;
        }

        public void FadeToAlpha(float newAlphaValue, float fadeDuration, UIExtensions.UIAnimComplete callback = null)
        {
            // The fade is applied to the CanvasGroup, so it covers the whole page. The callback is
            // optional and is checked for null before it runs.
            this.m_canvasGroup.DOFade(newAlphaValue, fadeDuration).SetEase(Ease.InOutSine).OnComplete(() =>
            {
                if (callback != null)
                    callback();
            });
        }

        /// <summary>
        /// Visual feedbacks the animations.
        /// </summary>
        public void BuySellVisualFeedbackAnimations(int index)
        {
            this.m_commerceObjects[index].ActivateVisualFeedback();
        }
        #endregion

        #region Private Methods
        private void AnimMask()
        {
            // A value of -1 means EndMaskAnim has finished, and while it holds, the height is left
            // unchanged.
            if (this.m_commercePageFlip.MaskYPos != -1)
            {
                switch (this.m_pageAnimState)
                {
                    case PageAnimState.ANIMATED_DOWN:
                        switch (this.m_targetpageState)
                        {
                            case PageState.EXPANDED:
                                // Moving down to EXPANDED shrinks what is hidden by the list
                                // value. For example, with an expanded height of 600 and MaskYPos
                                // 1, the height becomes 600 - 493 = 107.
                                this.m_currentHeight = this.m_rectTransExpandedHeight - this.m_flipPageMaskHeights[this.m_commercePageFlip.MaskYPos];
                                break;
                            case PageState.MASK_DOWN:
                                // Collapsing to MASK_DOWN uses the list value itself, for example
                                // 139 at MaskYPos 0.
                                this.m_currentHeight = this.m_flipPageMaskHeights[this.m_commercePageFlip.MaskYPos];
                                break;
                        }
                        break;
                    case PageAnimState.ANIMATED_UP:
                        switch (this.m_targetpageState)
                        {
                            case PageState.MASK_UP:
                                // Moving up to MASK_UP mirrors the downward reveal: the full
                                // height minus the current list value.
                                this.m_currentHeight = this.m_rectTransExpandedHeight - this.m_flipPageMaskHeights[this.m_commercePageFlip.MaskYPos];
                                break;
                            case PageState.EXPANDED:
                                this.m_currentHeight = this.m_flipPageMaskHeights[this.m_commercePageFlip.MaskYPos];
                                break;
                        }
                        break;
                }

                // The height is applied about the pivot chosen by the StartMaskAnim call that
                // began this animation.
                this.m_rectTransform.SetHeight(this.m_currentHeight);
            }
        }
        #endregion
    }
}
