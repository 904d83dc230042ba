/*
 * Drives the shop screen: it fills paged buy and sell lists from a shop data snapshot, fades the
 * whole screen in and out, flips between pages and between buy and sell mode, and moves a tag and
 * a highlight onto the selected slot. Selection is tracked as one flat slot index, which is split
 * into a page and a slot on that page by dividing by five objects per page. Every page method here
 * relies on that split. The animation methods chain DOTween and page-flip completions and hand
 * control back through a UIAnimComplete callback kept in a shared field, so the last method to
 * store a callback decides which one a pending completion runs. Init, called from Start, hides
 * every element and places the page masks before the screen is shown. The button glyphs follow an
 * input-device event that is attached in Awake and removed in OnDestroy.
 */
using DG.Tweening;
using FMODUnity;
using Polyglot;
using Rewired;
using System;
using System.Collections.Generic;
using static Unwilling.UI.UIExtensions;
using UnityEngine;
using UnityEngine.UI;
using Unwilling.Character;
using Unwilling.Save;

namespace Unwilling.UI.Commerce
{
    public class CommerceView : MonoBehaviour
    {
        [Header("Base Images")]
        [SerializeField] private Image m_bgImage;
        [SerializeField] private Image m_basePageImage;
        /// <summary>
        /// Highlight bar behind the selected row; it is moved to the same vertical anchor as the
        /// buy/sell tag and faded with it during page and mode changes.
        /// </summary>
        [SerializeField] private Image m_selectectObjHighlightImg;

        [Header("Buy Sell Tag")]
        [SerializeField] private CanvasGroup m_buySellTagCanvasGroup;
        [SerializeField] private Image m_buySellTagImage;
        [SerializeField] private LocalizedText m_buySellTagText;
        /// <summary>
        /// Vertical anchors, one per slot on a page, indexed by the slot number (0 to
        /// m_objectsPerPage - 1), so at least five entries are needed; the same anchors serve every
        /// page.
        /// </summary>
        [SerializeField] private List<RectTransform> m_buySellTagPositions = new List<RectTransform>();

        /// <summary>
        /// Pool of floating price texts reused in turn by BuySellInteractionFeedback, so several
        /// can be animating at once.
        /// </summary>
        [SerializeField] private List<CommerceFloatingText> m_prefabsFloatingText = new List<CommerceFloatingText>();

        [Header("Things bought today")]
        [SerializeField] private CanvasGroup m_thingsBoughtTodayCanvasGroup;
        /// <summary>
        /// One animator per purchase box, indexed by the count of items bought today.
        /// </summary>
        [SerializeField] private List<Animator> m_animatorBoxesThingsBought = new List<Animator>();

        [Header("Buttons")]
        [SerializeField] private List<Sprite> m_keyboardButton = new List<Sprite>();
        [SerializeField] private List<Sprite> m_xboxButtons = new List<Sprite>();
        [SerializeField] private List<Sprite> m_sonyButtons = new List<Sprite>();
        [SerializeField] private List<Sprite> m_switchButtons = new List<Sprite>();
        /// <summary>
        /// The two on-screen button images; entry 0 and entry 1 take sprite 0 and sprite 1 of
        /// whichever device list is active.
        /// </summary>
        [SerializeField] private List<Image> m_interfaceButtons = new List<Image>();

        [Header("Title Fields")]
        [SerializeField] private CanvasGroup m_shopOwnerInfoCanvasGroup;
        [SerializeField] private Image m_ownerShopImage;
        [SerializeField] private Text m_shopOwnerNameText;
        [SerializeField] private LocalizedText m_switchToSellText;
        /// <summary>
        /// Entry 0 is used when the saved player is male and entry 1 otherwise, when sell mode
        /// shows the player as the owner.
        /// </summary>
        [SerializeField] private Sprite[] m_playerGenderShopImage;

        [Header("Money Text")]
        [SerializeField] private CanvasGroup m_moneyValueTextCanvasGroup;
        [SerializeField] private Text m_moneyValueText;

        [Header("Pages")]
        [SerializeField] private List<CommercePage> m_commercePages = new List<CommercePage>();
        /// <summary>
        /// Parallel to m_commercePages: sell page N shows the same objects as buy page N, so both
        /// lists are indexed with the same page number.
        /// </summary>
        [SerializeField] private List<CommercePage> m_commerceSellingPages = new List<CommercePage>();

        [SerializeField] private CommercePageFlip m_commercePageFlip;
        [SerializeField] private Animator m_pageFlip;

        [SerializeField] private Text m_inputBuyKeyText;
        [SerializeField] private Text m_inputSwitchToBuyKeyText;

        private Player m_player;
        private UIAnimComplete animComplete;

        /// <summary>
        /// Slots per page and the divisor for the flat-index split; the total capacity is page
        /// count times this value, for example 2 pages give 10 slots.
        /// </summary>
        private int m_objectsPerPage = 5;

        [Header("Sounds")]
        [EventRef]
        [SerializeField] private string m_openCommerceInterfaceSound;

        [EventRef]
        [SerializeField] private string m_closeCommerceInterfaceSound;

        [EventRef]
        [SerializeField] private string m_flipPageSound;

        [EventRef]
        [SerializeField] private string m_moveSound;

        private CommerceViewState m_commerceViewState;
        private CommerceViewMode m_commerceViewMode;

        private CommerceModel.ShopDataView m_currentShopData;

        /// <summary>
        /// Flat index across all pages, for example 7 means page 1, slot 2.
        /// </summary>
        private int m_selectedObjIndex;
        /// <summary>
        /// Page currently shown; it changes by exactly one in NextPage and PreviousPage, so it
        /// stays in step with m_selectedObjIndex only when a selection moves at most one page at a
        /// time.
        /// </summary>
        private int m_selectedPageIndex;

        private float m_fadeDuration = 0.7f;

        /// <summary>
        /// Next pool entry to use in m_prefabsFloatingText; it wraps to 0 after the last entry.
        /// </summary>
        private int m_currentFloatingPrefabToInstantiate = 0;

        #region Unity Callback Methods

        private void Awake()
        {
            // Attached here, but m_player is assigned in Init from Start, so the keyboard branch
            // of the handler needs Start to have run first.
            Input.InputRewiredManager.EvChangeInterfaceButtons += ChangeCommerceButtons;

        }

        private void Start()
        {
            // Sets up masks and hides every element so the screen starts invisible until
            // ShowCommerceInterface.
            Init();
        }

        private void OnDestroy()
        {
            Input.InputRewiredManager.EvChangeInterfaceButtons -= ChangeCommerceButtons;

        }

        #endregion

        #region Callback Public Methods

        /// <summary>
        /// Fills every slot of both page lists from one shop data snapshot; shop objects fill slots
        /// in order and slots past the object count are hidden. With 2 pages (10 slots) and 7
        /// objects, slots 0 to 6 get data and 7 to 9 are hidden on both lists. Objects beyond the
        /// slot capacity are not shown.
        /// </summary>
        public void SetShopObjectsAndData(CommerceModel.ShopDataView shopData)
        {
            // Kept so SwitchMode can restore the owner name and image when leaving sell mode.
            m_currentShopData = shopData;

            m_shopOwnerNameText.text = shopData.shopOwnerFullName;
            m_ownerShopImage.sprite = shopData.shopOwnerImageSprite;

            //Sets the buy items (the ones the player will buy)
            for(int i = 0; i < (m_commercePages.Count * m_objectsPerPage); i++)
            {
                if (i < shopData.shopObjects.Count)
                {
                    m_commercePages[GetPageAtIndex(i)].SetObjectBuyDataAtIndex(GetElementIndex(i), shopData.shopObjects[i]);
                } else
                {
                    m_commercePages[GetPageAtIndex(i)].HideObjectDataAtIndex(GetElementIndex(i));
                }
                
            }

            //Sets the sell items (the ones the player will sell)
            for(int i = 0; i < (m_commerceSellingPages.Count * m_objectsPerPage); i++)
            {
                if (i < shopData.shopObjects.Count)
                {
                    // The sell list is filled from the same shopObjects list as the buy list, with
                    // the sell variant of the data.
                    m_commerceSellingPages[GetPageAtIndex(i)].SetObjectSellDataAtIndex(GetElementIndex(i), shopData.shopObjects[i]);
                } else
                {
                    m_commerceSellingPages[GetPageAtIndex(i)].HideObjectDataAtIndex(GetElementIndex(i));
                }
            }
        }

        /// <summary>
        /// Refreshes one slot after a trade on both the buy and the sell page, since both show the
        /// same object; index must be below shopObjects.Count and within the page capacity.
        /// </summary>
        public void UpdateObjectValuesAtIndex(CommerceModel.ShopDataView shopData, int index)
        {
            m_currentShopData = shopData;

            m_commercePages[GetPageAtIndex(index)].SetObjectBuyDataAtIndex(GetElementIndex(index), shopData.shopObjects[index]);
            m_commerceSellingPages[GetPageAtIndex(index)].SetObjectSellDataAtIndex(GetElementIndex(index), shopData.shopObjects[index]);
        }

        /// <summary>
        /// Plays the trade feedback on the given flat index: a pulse on the highlight, tag and
        /// money text, the per-slot page animation, and a floating text from the pool.
        /// </summary>
        public void BuySellInteractionFeedback(int index, bool isSelling = false)
        {
            //Only do the highlight colour anim if its not playing
            if(!DOTween.IsTweening(m_moneyValueText))
            {
                // Two Yoyo loops of 0.12s go to the colour and back, about 0.24s in all, ending at
                // the starting colour; the scale pulses below use the same pattern.
                m_selectectObjHighlightImg.DOColor(new Color((148f / 255f), (65f / 255f), (46f / 255f)), 0.12f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);
                m_buySellTagCanvasGroup.GetComponent<RectTransform>().DOScale(new Vector3(1.2f, 1.2f, 1f), 0.12f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);

                // Both lists get the slot animation whatever the current mode, as both pages hold
                // the same object at this slot.
                m_commercePages[GetPageAtIndex(index)].BuySellVisualFeedbackAnimations(GetElementIndex(index));
                m_commerceSellingPages[GetPageAtIndex(index)].BuySellVisualFeedbackAnimations(GetElementIndex(index));

                //Buying actions tend to have a more orange color while selling a more green color
                if(isSelling)
                {
                    m_moneyValueText.DOColor(new Color((93f / 255f), (151f / 255f), (36f / 255f)), 0.12f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);
                } else
                {
                    m_moneyValueText.DOColor(new Color((143f / 255f), (57f / 255f), (41f / 255f)), 0.12f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);
                }
                
                m_moneyValueText.GetComponent<RectTransform>().DOScale(new Vector3(1.2f, 1.2f, 1f), 0.12f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);
            }


            // The floating text starts 15 units below the anchor of the traded slot; only the slot
            // number matters, so slot 2 of any page uses anchor 2.
            m_prefabsFloatingText[m_currentFloatingPrefabToInstantiate].MovePrefab(m_buySellTagPositions[GetElementIndex(index)].position.y - 15f);
            m_prefabsFloatingText[m_currentFloatingPrefabToInstantiate].StartAnimation();
            
            m_currentFloatingPrefabToInstantiate += 1;
            if(m_currentFloatingPrefabToInstantiate >= m_prefabsFloatingText.Count)
            {
                m_currentFloatingPrefabToInstantiate = 0; 
            }

        }

        /// <summary>
        /// Fires the purchase animation on one box; index must be below the number of box
        /// animators.
        /// </summary>
        public void UpdateItemBoughtVisualFeedback(int index)
        {
            m_animatorBoxesThingsBought[index].SetTrigger("BuyItem");

        }

        /// <summary>
        /// Returns the first TotalOfItemsBoughtToday boxes to idle, last one first; with a count of
        /// 3 it triggers boxes 2, 1 and 0, and a count of 0 triggers none. The count must not
        /// exceed the number of box animators.
        /// </summary>
        public void ResetItemsBought()
        {
            for (int i = Inventory.InventoryModel.Instance.TotalOfItemsBoughtToday - 1; i >= 0; i--)
            {
                if (i >= 0)
                {
                    m_animatorBoxesThingsBought[i].SetTrigger("SetIdle");
                }
            }
        }

        public void UpdatePlayerMoney(int money)
        {
            // Shows the amount followed by a pound sign, with no thousands separator or decimals.
            m_moneyValueText.text = $"{money} £";
        }

        /// <summary>
        /// Opens in buy mode on slot 0 and returns through the callback once the last fade ends.
        /// The callback is called without a null check, so it must not be null. It is read from the
        /// shared field when the fade finishes, so a later call that stores a callback first
        /// changes which one runs.
        /// </summary>
        public void ShowCommerceInterface(UIAnimComplete callback)
        {
            animComplete = callback;

            m_switchToSellText.Key = "GAME_UI_COMMERCE_BUTTON_TO_SELL";
            m_buySellTagText.Key = "GAME_INVENTORY_BUY";

            // Only the Y is taken from the slot-0 anchor; X and Z stay as placed in the scene.
            m_buySellTagImage.transform.position = new Vector3(m_buySellTagImage.transform.position.x, m_buySellTagPositions[0].position.y, m_buySellTagImage.transform.position.z);
            m_selectectObjHighlightImg.transform.position = new Vector3(m_selectectObjHighlightImg.transform.position.x, m_buySellTagPositions[0].position.y, m_selectectObjHighlightImg.transform.position.z);

            m_selectedObjIndex = 0;
            m_selectedPageIndex = 0;
            // Selection and mode are reset here, but the page masks are not; HideCommerceInterface
            // resets them on close, and Init does it on first use.
            m_commerceViewMode = CommerceViewMode.BUY;

            RuntimeManager.PlayOneShot(m_openCommerceInterfaceSound);

            //Fades background, basepage and each page, object and prices for the shop elements
            m_basePageImage.DOFade(1f, m_fadeDuration).SetEase(Ease.InOutSine);

            // The background fades in over 0.3s first, and only then do pages and panels fade over
            // 0.7s, so the content appears on an opaque background.
            m_bgImage.DOFade(1f, 0.3f).SetEase(Ease.InOutSine).OnComplete(() =>
            {
                //BuyPages
                foreach (CommercePage page in m_commercePages)
                {
                    page.FadeToAlpha(1f, m_fadeDuration);
                }

                //SellPages
                foreach (CommercePage page in m_commerceSellingPages)
                {
                    page.FadeToAlpha(1f, m_fadeDuration);
                }

                m_buySellTagCanvasGroup.DOFade(1f, m_fadeDuration).SetEase(Ease.InOutSine);
                m_moneyValueTextCanvasGroup.DOFade(1f, m_fadeDuration).SetEase(Ease.InOutSine);
                m_thingsBoughtTodayCanvasGroup.DOFade(1f, m_fadeDuration).SetEase(Ease.InOutSine);
                m_shopOwnerInfoCanvasGroup.DOFade(1f, m_fadeDuration).SetEase(Ease.InOutSine);

                //Reset commerce page highlight
                m_commercePages[0].ShowHighLight(0);

                //Shows the selecter highlight and the page highlight
                m_selectectObjHighlightImg.DOFade(1f, m_fadeDuration).SetEase(Ease.InOutSine).OnComplete(() =>
                {
                    // State becomes SHOWN only after the highlight fade completes, which is about
                    // 1.0s after the call.
                    m_commerceViewState = CommerceViewState.SHOWN;
                    animComplete();
                });

            });
        }

        /// <summary>
        /// Closes the screen in reverse order: content fades out, then after the 0.3s highlight
        /// fade the base page and background fade out. Masks and the page highlight are reset
        /// before the callback. As in ShowCommerceInterface, the callback must not be null.
        /// </summary>
        public void HideCommerceInterface(UIAnimComplete callback)
        {
            animComplete = callback;

            RuntimeManager.PlayOneShot(m_closeCommerceInterfaceSound);

            //BuyPages
            foreach (CommercePage page in m_commercePages)
            {
                page.FadeToAlpha(0f, m_fadeDuration);
            }

            //SellPages
            foreach (CommercePage page in m_commerceSellingPages)
            {
                page.FadeToAlpha(0f, m_fadeDuration);
            }

            m_buySellTagCanvasGroup.DOFade(0f, m_fadeDuration).SetEase(Ease.InOutSine);
            m_moneyValueTextCanvasGroup.DOFade(0f, m_fadeDuration).SetEase(Ease.InOutSine);
            m_thingsBoughtTodayCanvasGroup.DOFade(0f, m_fadeDuration).SetEase(Ease.InOutSine);
            m_shopOwnerInfoCanvasGroup.DOFade(0f, m_fadeDuration).SetEase(Ease.InOutSine);

            // Clears the highlight of the current selection on the list of the active mode, so
            // reopening does not show a stale highlight.
            switch (m_commerceViewMode)
            {
                case CommerceViewMode.BUY:
                    m_commercePages[GetPageAtIndex(m_selectedObjIndex)].HideHighlight(GetElementIndex(m_selectedObjIndex));
                    break;
                case CommerceViewMode.SELL:
                    m_commerceSellingPages[GetPageAtIndex(m_selectedObjIndex)].HideHighlight(GetElementIndex(m_selectedObjIndex));
                    break;
            }

            //Hides the selecter highlight
            m_selectectObjHighlightImg.DOFade(0f, 0.3f).SetEase(Ease.InOutSine).OnComplete(() =>
            {
                m_basePageImage.DOFade(0f, 0.5f).SetEase(Ease.InOutSine);

                //Reset commerce page highlight
                m_commercePages[0].ShowHighLight(0);

                m_bgImage.DOFade(0f, m_fadeDuration).SetEase(Ease.InOutSine).OnComplete(() =>
                {
                    // The masks are reset before the callback so the screen is ready for the next
                    // open.
                    ResetCommerceInterface();
                    m_commerceViewState = CommerceViewState.HIDDEN;
                    animComplete();
                });
            });
        }

        /// <summary>
        /// Toggles between buy and sell by flipping from the current page of one list to the same
        /// page of the other, so the selected slot is kept. m_commerceViewMode changes only inside
        /// the flip completion, so calls made during the flip still act on the old mode. The
        /// optional callback runs at the end of the completion.
        /// </summary>
        public void SwitchMode(UIAnimComplete callback = null)
        {
            // The tag, highlight and owner panel are hidden for the flip and faded back in inside
            // the completion.
            m_buySellTagCanvasGroup.DOFade(0f, 0.1f);
            m_selectectObjHighlightImg.DOFade(0f, 0.1f);
            m_shopOwnerInfoCanvasGroup.DOFade(0f, 0.1f).SetEase(Ease.InOutSine);

            switch (m_commerceViewMode)
            {
                //Switch from buy to sell mode
                case CommerceViewMode.BUY:

                    foreach(CommercePage page in m_commercePages)
                    {
                        page.FadeToAlpha(0f, 0.2f);
                    }

                    m_commercePages[m_selectedPageIndex].HideHighlight(GetElementIndex(m_selectedObjIndex));

                    // The flip gets the outgoing and incoming pages' EndMaskAnim before their mask
                    // animations are started below.
                    m_commercePageFlip.FlipUp(m_commercePages[m_selectedPageIndex].EndMaskAnim, m_commerceSellingPages[m_selectedPageIndex].EndMaskAnim, () =>
                    {
                        //Shop Owner changes to player
                        m_shopOwnerNameText.text = PlayerController.Instance.GetPlayerName();

                        // In sell mode the owner panel shows the player; the portrait follows the
                        // saved gender flag, with index 0 for male and index 1 otherwise.
                        if (SaveGameManager.Instance.IsPlayerMale)
                        {
                            m_ownerShopImage.sprite = m_playerGenderShopImage[0];
                        } else
                        {
                            m_ownerShopImage.sprite = m_playerGenderShopImage[1];
                        }

                        m_switchToSellText.Key = "GAME_UI_COMMERCE_BUTTON_TO_BUY";
                        m_buySellTagText.Key = "GAME_INVENTORY_SELL";

                        m_commerceViewMode = CommerceViewMode.SELL;

                        foreach (CommercePage page in m_commercePages)
                        {
                            page.FadeToAlpha(1f, 0.1f);
                        }

                        foreach (CommercePage page in m_commerceSellingPages)
                        {
                            page.FadeToAlpha(1f, 0.1f);
                        }

                        m_buySellTagCanvasGroup.DOFade(1f, 0.1f);
                        m_selectectObjHighlightImg.DOFade(1f, 0.1f);
                        m_shopOwnerInfoCanvasGroup.DOFade(1f, 0.1f).SetEase(Ease.InOutSine);

                        //Changes the masks up and down to the correct and reveal the higlight again
                        if (m_selectedPageIndex == 0)
                        {
                            m_commerceSellingPages[1].CustomSetMaskDown();
                            m_commercePages[1].SetCustomMaskUp();
                        }
                        else
                        {
                            m_commerceSellingPages[0].SetCustomMaskUp();
                            m_commercePages[0].SetMaskUp();
                        }

                        m_commerceSellingPages[m_selectedPageIndex].ShowHighLight(GetElementIndex(m_selectedObjIndex));

                        if(callback != null)
                        {
                            callback();
                        }

                    });

                    // The mask animations start after the flip is set up.
                    m_commercePages[m_selectedPageIndex].StartMaskAnimUp();
                    m_commerceSellingPages[m_selectedPageIndex].StartMaskAnimUp();
                    break;
                //Switch from sell to buy mode
                case CommerceViewMode.SELL:

                    foreach (CommercePage page in m_commerceSellingPages)
                    {
                        page.FadeToAlpha(0f, 0.2f);
                    }

                    m_commerceSellingPages[m_selectedPageIndex].HideHighlight(GetElementIndex(m_selectedObjIndex));

                    // Mirror of the buy-to-sell case: flips down from the sell page to the buy
                    // page with the same index and restores the shop owner from m_currentShopData.
                    m_commercePageFlip.FlipDown(m_commerceSellingPages[m_selectedPageIndex].EndMaskAnim, m_commercePages[m_selectedPageIndex].EndMaskAnim, () =>
                    {
                        //Back to shop owner title
                        m_shopOwnerNameText.text = m_currentShopData.shopOwnerFullName;
                        m_ownerShopImage.sprite = m_currentShopData.shopOwnerImageSprite;

                        m_switchToSellText.Key = "GAME_UI_COMMERCE_BUTTON_TO_SELL";
                        m_buySellTagText.Key = "GAME_INVENTORY_BUY";

                        m_commerceViewMode = CommerceViewMode.BUY;

                        foreach (CommercePage page in m_commercePages)
                        {
                            page.FadeToAlpha(1f, 0.1f);
                        }

                        foreach (CommercePage page in m_commerceSellingPages)
                        {
                            page.FadeToAlpha(1f, 0.1f);
                        }

                        m_buySellTagCanvasGroup.DOFade(1f, 0.1f);
                        m_selectectObjHighlightImg.DOFade(1f, 0.1f);
                        m_shopOwnerInfoCanvasGroup.DOFade(1f, 0.1f).SetEase(Ease.InOutSine);

                        m_commercePages[m_selectedPageIndex].ShowHighLight(GetElementIndex(m_selectedObjIndex));

                        // Same two-page layout as above: sets the masks of the pages not shown for
                        // the buy view.
                        if (m_selectedPageIndex == 0)
                        {
                            m_commercePages[1].CustomSetMaskDown();
                            m_commerceSellingPages[1].CustomSetMaskDown();
                        }
                        else
                        {
                            m_commercePages[0].SetMaskUp();
                            m_commerceSellingPages[0].CustomSetMaskDown();
                        }

                        if(callback != null)
                        {
                            callback();
                        }
                    });

                    m_commerceSellingPages[m_selectedPageIndex].StartMaskAnimDown();
                    m_commercePages[m_selectedPageIndex].StartMaskAnimDown();
                    break;
            }
        }

        /// <summary>
        /// Moves the selection to a flat index and stores the callback, which MoveBuySellTagToIndex
        /// calls at the end. A change of page flips one page forward or back, and the tag moves
        /// once the flip completes. Otherwise the tag moves at once. Only one page is flipped per
        /// call, so moving from index 4 to 5 works, but jumping from page 0 to page 2 leaves
        /// m_selectedPageIndex at 1.
        /// </summary>
        public void SelectObjectAtIndex(int index, UIAnimComplete callback = null)
        {
            animComplete = callback;

            // m_selectedObjIndex is updated before NextPage or PreviousPage, because their
            // completions move the tag to it.
            if (GetPageAtIndex(m_selectedObjIndex) < GetPageAtIndex(index))
            {
                m_selectedObjIndex = index;
                NextPage();
            }
            else if (GetPageAtIndex(m_selectedObjIndex) > GetPageAtIndex(index))
            {
                m_selectedObjIndex = index;
                PreviousPage();
            }
            else
            {
                m_selectedObjIndex = index;
                MoveBuySellTagToIndex(index);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Flips forward one page in the list of the current mode; the tag and highlight are hidden
        /// during the flip and shown again on the new slot when it completes.
        /// </summary>
        private void NextPage()
        {
            RuntimeManager.PlayOneShot(m_flipPageSound);

            m_buySellTagCanvasGroup.DOFade(0f, 0.1f);
            m_selectectObjHighlightImg.DOFade(0f, 0.1f);

            switch (m_commerceViewMode)
            {
                case CommerceViewMode.BUY:

                    m_commercePageFlip.FlipUp(m_commercePages[m_selectedPageIndex].EndMaskAnim, m_commercePages[m_selectedPageIndex + 1].EndMaskAnim, () =>
                    {
                        // The completion runs with m_selectedPageIndex already raised at the end
                        // of this method, so -1 names the page being left. Slot 4 is its last
                        // slot, the one a single forward step comes from.
                        m_commercePages[m_selectedPageIndex - 1].HideHighlight(4);

                        MoveBuySellTagToIndex(m_selectedObjIndex);

                        m_buySellTagCanvasGroup.DOFade(1f, 0.1f);
                        m_selectectObjHighlightImg.DOFade(1f, 0.1f);
                    });

                    m_commercePages[m_selectedPageIndex].StartMaskAnimUp();
                    m_commercePages[m_selectedPageIndex + 1].StartMaskAnimUp();
                    break;
                case CommerceViewMode.SELL:

                    // Same flip as the buy case, applied to the sell pages.
                    m_commercePageFlip.FlipUp(m_commerceSellingPages[m_selectedPageIndex].EndMaskAnim, m_commerceSellingPages[m_selectedPageIndex + 1].EndMaskAnim, () =>
                    {
                        m_commerceSellingPages[m_selectedPageIndex - 1].HideHighlight(4);

                        MoveBuySellTagToIndex(m_selectedObjIndex);

                        m_buySellTagCanvasGroup.DOFade(1f, 0.1f);
                        m_selectectObjHighlightImg.DOFade(1f, 0.1f);
                    });

                    m_commerceSellingPages[m_selectedPageIndex].StartMaskAnimUp();
                    m_commerceSellingPages[m_selectedPageIndex + 1].StartMaskAnimUp();
                    break;
            }

            // Raised right after the flip is set up, not in the completion; the completion's page
            // arithmetic depends on this.
            m_selectedPageIndex += 1;
        }

        /// <summary>
        /// Flips back one page; mirror of NextPage.
        /// </summary>
        private void PreviousPage()
        {
            RuntimeManager.PlayOneShot(m_flipPageSound);

            m_buySellTagCanvasGroup.DOFade(0f, 0.1f);
            m_selectectObjHighlightImg.DOFade(0f, 0.1f);

            switch (m_commerceViewMode)
            {
                case CommerceViewMode.BUY:

                    m_commercePageFlip.FlipDown(m_commercePages[m_selectedPageIndex].EndMaskAnim, m_commercePages[m_selectedPageIndex - 1].EndMaskAnim, () =>
                    {
                        // The index is already lowered at the end of this method, so +1 is the
                        // page being left. Slot 0 is its first slot, where a single backward step
                        // starts.
                        m_commercePages[m_selectedPageIndex + 1].HideHighlight(0);

                        MoveBuySellTagToIndex(m_selectedObjIndex);

                        m_buySellTagCanvasGroup.DOFade(1f, 0.1f);
                        m_selectectObjHighlightImg.DOFade(1f, 0.1f);
                    });

                    m_commercePages[m_selectedPageIndex].StartMaskAnimDown();
                    m_commercePages[m_selectedPageIndex - 1].StartMaskAnimDown();
                    break;
                case CommerceViewMode.SELL:
                    m_commercePageFlip.FlipDown(m_commerceSellingPages[m_selectedPageIndex].EndMaskAnim, m_commerceSellingPages[m_selectedPageIndex - 1].EndMaskAnim, () =>
                    {
                        m_commerceSellingPages[m_selectedPageIndex + 1].HideHighlight(0);

                        MoveBuySellTagToIndex(m_selectedObjIndex);

                        m_buySellTagCanvasGroup.DOFade(1f, 0.1f);
                        m_selectectObjHighlightImg.DOFade(1f, 0.1f);
                    });

                    m_commerceSellingPages[m_selectedPageIndex].StartMaskAnimDown();
                    m_commerceSellingPages[m_selectedPageIndex - 1].StartMaskAnimDown();
                    break;
            }

            // Lowered right after the flip is set up, as in NextPage.
            m_selectedPageIndex -= 1;
        }

        /// <summary>
        /// Puts the tag and highlight at the slot's anchor, moves the price highlight on the page
        /// of the active mode, then calls the stored callback if there is one. That call is the end
        /// point for every SelectObjectAtIndex path.
        /// </summary>
        private void MoveBuySellTagToIndex(int index)
        {
            RuntimeManager.PlayOneShot(m_moveSound);

            // Only the Y changes; the anchor is picked by slot number, so index 7 uses anchor 2.
            m_buySellTagImage.transform.position = new Vector3(m_buySellTagImage.transform.position.x, m_buySellTagPositions[GetElementIndex(index)].position.y, m_buySellTagImage.transform.position.z);
            m_selectectObjHighlightImg.transform.position = new Vector3(m_selectectObjHighlightImg.transform.position.x, m_buySellTagPositions[GetElementIndex(index)].position.y, m_selectectObjHighlightImg.transform.position.z);

            switch (m_commerceViewMode)
            {
                case CommerceViewMode.BUY:
                    m_commercePages[GetPageAtIndex(index)].MoveHighlightPrice(GetElementIndex(index));
                    break;
                case CommerceViewMode.SELL:
                    m_commerceSellingPages[GetPageAtIndex(index)].MoveHighlightPrice(GetElementIndex(index));
                    break;    
            }

            if (animComplete != null)
            {
                animComplete();
            }
        }

        /// <summary>
        /// Integer division, for example index 7 / 5 = page 1. A negative index gives page 0
        /// because C# division truncates toward zero.
        /// </summary>
        private int GetPageAtIndex(int index)
        {
            return (int)index / m_objectsPerPage;
        }

        private int GetElementIndex(int index)
        {
            // Slot on its page, for example 7 % 5 = 2. A negative index gives a negative slot,
            // such as -1 % 5 = -1.
            return index % m_objectsPerPage;
        }

        /// <summary>
        /// Returns the masks to the opening layout, with the first buy page expanded and every
        /// other buy and sell page down, so the next open starts on buy page 0.
        /// </summary>
        private void ResetCommerceInterface()
        {
            m_commercePages[0].SetMaskExpanded();

            for (int i = 1; i < m_commercePages.Count; i++)
            {
                m_commercePages[i].CustomSetMaskDown();
            }

            for (int i = 0; i < m_commerceSellingPages.Count; i++)
            {
                m_commerceSellingPages[i].CustomSetMaskDown();
            }
        }

        /// <summary>
        /// Swaps the two button glyphs for the active input device. For keyboard it also writes the
        /// key bound to the interact and notebook actions from Rewired player 0 and fades those
        /// texts in. For a gamepad the texts fade out and only the glyph is shown.
        /// </summary>
        private void ChangeCommerceButtons(Input.InputRewiredManager.InterfaceState interfaceToChange)
        {
            switch (interfaceToChange)
            {
                case Input.InputRewiredManager.InterfaceState.KEYBOARD:
                    m_interfaceButtons[0].sprite = m_keyboardButton[0];
                    m_interfaceButtons[1].sprite = m_keyboardButton[1];

                    // The first keyboard map entry for the action supplies the key code; this
                    // needs m_player, set in Init.
                    m_inputBuyKeyText.text = m_player.controllers.maps.GetFirstButtonMapWithAction(ControllerType.Keyboard, "Interact Button", true).keyCode.ToString();
                    m_inputSwitchToBuyKeyText.text = m_player.controllers.maps.GetFirstButtonMapWithAction(ControllerType.Keyboard, "Notebook Button", true).keyCode.ToString();

                    m_inputBuyKeyText.DOFade(1f, 0.1f);

                    m_inputSwitchToBuyKeyText.DOFade(1f, 0.1f);

                    break;
                case Input.InputRewiredManager.InterfaceState.XBOX:
                    m_interfaceButtons[0].sprite = m_xboxButtons[0];
                    m_interfaceButtons[1].sprite = m_xboxButtons[1];

                    m_inputBuyKeyText.DOFade(0f, 0.1f);

                    m_inputSwitchToBuyKeyText.DOFade(0f, 0.1f);
                    break;
                case Input.InputRewiredManager.InterfaceState.SONY:
                    m_interfaceButtons[0].sprite = m_sonyButtons[0];
                    m_interfaceButtons[1].sprite = m_sonyButtons[1];

                    m_inputBuyKeyText.DOFade(0f, 0.1f);

                    m_inputSwitchToBuyKeyText.DOFade(0f, 0.1f);
                    break;
                case Input.InputRewiredManager.InterfaceState.NINTENDO:
                    m_interfaceButtons[0].sprite = m_switchButtons[0];
                    m_interfaceButtons[1].sprite = m_switchButtons[1];

                    m_inputBuyKeyText.DOFade(0f, 0.1f);

                    m_inputSwitchToBuyKeyText.DOFade(0f, 0.1f);
                    break;
            }
        }

        /// <summary>
        /// Gets Rewired player 0 for the key labels, sets the starting mask layout, and makes every
        /// image, page and panel transparent while keeping its colour. ShowCommerceInterface then
        /// only needs to fade alpha up to 1.
        /// </summary>
        private void Init()
        {
            //Init Variables
            m_player = ReInput.players.GetPlayer(0);

            // Init uses SetMaskDown, while ResetCommerceInterface uses CustomSetMaskDown for the
            // same pages.
            m_commercePages[0].SetMaskExpanded();

            for (int i = 1; i < m_commercePages.Count; i++)
            {
                m_commercePages[i].SetMaskDown();
            }

            for (int i = 0; i < m_commerceSellingPages.Count; i++)
            {
                m_commerceSellingPages[i].SetMaskDown();
            }

            // Only alpha is zeroed, so the colours set in the editor come back when the fades
            // raise alpha to 1.
            m_bgImage.color = new Color(m_bgImage.color.r, m_bgImage.color.g, m_bgImage.color.b, 0f);
            m_basePageImage.color = new Color(m_basePageImage.color.r, m_basePageImage.color.g, m_basePageImage.color.b, 0f);
            m_selectectObjHighlightImg.color = new Color(m_selectectObjHighlightImg.color.r, m_selectectObjHighlightImg.color.g, m_selectectObjHighlightImg.color.b, 0f);

            foreach (CommercePage page in m_commercePages)
            {
                page.SetAlpha(0f);
            }

            foreach (CommercePage page in m_commerceSellingPages)
            {
                page.SetAlpha(0f);
            }

            m_moneyValueTextCanvasGroup.alpha = 0f;
            m_shopOwnerInfoCanvasGroup.alpha = 0f;
            m_buySellTagCanvasGroup.alpha = 0f;
            m_thingsBoughtTodayCanvasGroup.alpha = 0f;
            
        }

        #endregion

        #region Enums

        /// <summary>
        /// BUY shows m_commercePages and SELL shows m_commerceSellingPages; the mode decides which
        /// list the highlight and tag methods act on.
        /// </summary>
        private enum CommerceViewMode { BUY, SELL}
        /// <summary>
        /// Set at the end of the show and hide sequences.
        /// </summary>
        private enum CommerceViewState { HIDDEN, SHOWN}

        #endregion

    }
}
