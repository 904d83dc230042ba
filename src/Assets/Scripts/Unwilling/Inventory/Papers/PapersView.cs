namespace Unwilling.Inventory.Papers
{
    using DG.Tweening;
    using System;
    using System.Collections.Generic;
    using Unwilling;
    using Unwilling.Input;
    using Unwilling.ScriptableObjects;
    using static Unwilling.UI.UIExtensions;
    using Unwilling.Utils;
    using UnityEngine;
    using UnityEngine.UI;

    public class PapersView : MonoBehaviour
    {
        private UIAnimComplete animComplete;
        [SerializeField]
        private InventoryDataSO m_inventoryDataSO;
        [SerializeField]
        private List<PaperDocuments> m_papersDocument = new List<PaperDocuments>();
        [SerializeField]
        private Image m_bgImage;
        [SerializeField]
        private Image m_baseFolderImage;
        [SerializeField]
        private CanvasGroup m_baseDocumentsImage;
        [SerializeField]
        private CanvasGroup m_baseDocumenCanvasGroup;
        [SerializeField]
        private CanvasGroup m_baseNewspaperCanvasGroup;
        [SerializeField]
        private Text m_paperBackgroundDocumentTitle;
        [SerializeField]
        private Text m_paperDocumentTitle;
        [SerializeField]
        private Text m_paperNewspaperTitle;
        [SerializeField]
        private Image m_UpArrowImg;
        [SerializeField]
        private Image m_DownArrowImg;
        [SerializeField]
        private Image m_selectectObjHighlightImg;
        [Header("Different Controller Buttons")]
        [SerializeField]
        private List<Image> m_shoulderButtonsImage = new List<Image>();
        [SerializeField]
        private List<Sprite> m_rightShoulderSprites = new List<Sprite>();
        [SerializeField]
        private List<Sprite> m_leftShoulderSprites = new List<Sprite>();
        [SerializeField]
        private List<Text> m_buttonKeyboardKeyText = new List<Text>();
        private List<InventoryModel.RuntimePapersData> m_papersData;
        /// <summary>
        /// Number of name slots on one page; the scrolling and arrow rules depend on it.
        /// </summary>
        private int m_docNamesPerPage = 9;
        private int m_selectedPaperIndex;
        private int m_currentHighlightPosition;
        /// <summary>
        /// Half of this, 0.35 s, is used for the slot fades and the base swap.
        /// </summary>
        private float m_fadeDuration = 0.7f;
        [SerializeField]
        private CanvasGroup m_dividersCanvasGroup;
        private PapersViewState m_notebookViewState;
        private enum PapersViewState
        {
            HIDDEN = 0,
            SHOWN = 1,
        };
        private InputRewiredManager.InterfaceState m_interfaceControllersButtonState;
        private Rewired.Player m_player;

        /// <summary>
        /// The event is static, so it is unsubscribed in OnDestroy to stop calls into a destroyed
        /// view.
        /// </summary>
        private void Awake()
        {
            // Subscribe to Events
            InputRewiredManager.EvChangeInterfaceButtons += ChangeShoulderButtons;
        }

        private void Start()
        {
            Init();
        }

        private void Update()
        {
            CheckButtonUpdates();
        }

        private void OnDestroy()
        {
            //Unsubscribe to Events
            InputRewiredManager.EvChangeInterfaceButtons -= ChangeShoulderButtons;
        }

        /// <summary>
        /// This function makes the IN animation of the papers. Also the first time the player interacts
        /// Also called by <see cref=" InventoryModelHandler"/>.ShowInventory Function
        /// </summary>
        public void ShowPapersInterface(UIAnimComplete callback)
        {
            // Cleared so the highlight at the end of the show chain does not re-run a callback
            // left by an earlier select or hide.
            this.animComplete = null;
            this.m_selectedPaperIndex = 0;

            // Fade the folder and the paper
            this.m_baseFolderImage.DOFade(1f, this.m_fadeDuration).SetEase(Ease.InOutQuad);
            this.m_baseDocumentsImage.DOFade(1f, this.m_fadeDuration).SetEase(Ease.InOutQuad);

            // Fade the documents
            this.m_baseDocumenCanvasGroup.DOFade(1f, this.m_fadeDuration).SetEase(Ease.InOutQuad);
            this.m_baseNewspaperCanvasGroup.DOFade(1f, this.m_fadeDuration).SetEase(Ease.InOutQuad);
            // Sibling index 4 sets this base's place in the parent's draw order. SwapPapersMode
            // gives the same index to whichever base is active.
            this.m_baseDocumenCanvasGroup.gameObject.GetComponent<RectTransform>().SetSiblingIndex(4);

            this.m_bgImage.DOFade(1f, 0.3f).SetEase(Ease.InOutQuad).OnComplete(() =>
            {
                // Fade Paper Document Info Text
                this.m_paperDocumentTitle.DOFade(1f, 0.2f).SetEase(Ease.InOutQuad);
                this.m_paperNewspaperTitle.DOFade(1f, 0.2f).SetEase(Ease.InOutQuad);
                this.m_paperBackgroundDocumentTitle.DOFade(1f, 0.2f).SetEase(Ease.InOutQuad);

                // Relies on SetPapersData having run first, since m_papersData is read here and in
                // the callback.
                ShowDocumentNames(0, () =>
                   {
                       if (this.m_papersData.Count > 0)
                       {
                           HighlightCurrentText(this.m_currentHighlightPosition);
                       }

                       this.m_dividersCanvasGroup.DOFade(1f, 0.2f).SetEase(Ease.InOutQuad);

                       // The key texts appear only in keyboard mode. A later input change is
                       // handled by ChangeShoulderButtons.
                       if (this.m_interfaceControllersButtonState == InputRewiredManager.InterfaceState.KEYBOARD)
                       {
                           this.m_buttonKeyboardKeyText[0].DOFade(1f, 0.1f);
                           this.m_buttonKeyboardKeyText[1].DOFade(1f, 0.1f);
                       }

                       this.m_selectectObjHighlightImg.DOFade(1f, 0.2f).SetEase(Ease.InOutQuad).OnComplete(() =>
                       {
                           // SHOWN is set only once the highlight has faded in. Until then,
                           // ChangeShoulderButtons does not fade the keyboard key texts.
                           this.m_notebookViewState = PapersViewState.SHOWN;
                           callback();
                       });
                   });
            });
        }

        /// <summary>
        /// This function makes the OUT animation of the papers
        /// Also called by <see cref=" InventoryModelHandler"/>.HideInventory Function
        /// </summary>
        public void HidePapersInterface(UIAnimComplete callback)
        {
            // Stored so it fires once the background has faded out, and cleared after so a later
            // highlight does not fire it again.
            this.animComplete = callback;
            foreach (PaperDocuments paper in this.m_papersDocument)
            {
                // Fade the base of the Paper
                paper.FadeToAlpha(0f, this.m_fadeDuration);
            }

            // Uses the current slot, which is always 0 to 8.
            UnhighlightDeselectedText(this.m_currentHighlightPosition);

            this.m_selectectObjHighlightImg.DOFade(0f, 0.1f).SetEase(Ease.InOutQuad);

            // Fade Paper Document Info Text
            this.m_paperDocumentTitle.DOFade(0f, 0.2f).SetEase(Ease.InOutQuad);
            this.m_paperBackgroundDocumentTitle.DOFade(0f, 0.2f).SetEase(Ease.InOutQuad);
            this.m_paperNewspaperTitle.DOFade(0f, 0.2f).SetEase(Ease.InOutQuad).OnComplete(() =>
            {
                // Fade the documents
                this.m_baseDocumenCanvasGroup.DOFade(0f, 0.5f).SetEase(Ease.InOutQuad);
                this.m_baseNewspaperCanvasGroup.DOFade(0f, 0.5f).SetEase(Ease.InOutQuad);

                // Fade the folder and the paper
                this.m_baseFolderImage.DOFade(0f, 0.5f).SetEase(Ease.InOutQuad);
                this.m_baseDocumentsImage.DOFade(0f, 0.5f).SetEase(Ease.InOutQuad);

                this.m_dividersCanvasGroup.DOFade(0f, 0.4f).SetEase(Ease.InOutQuad);
                this.m_bgImage.DOFade(0f, m_fadeDuration).SetEase(Ease.InOutQuad).OnComplete(() =>
                {
                    this.m_notebookViewState = PapersViewState.HIDDEN;

                    if (animComplete != null)
                    {
                        animComplete();
                    }

                    animComplete = null;
                });
            });
        }

        /// <summary>
        /// Function used when the player interact with an NPC.
        /// Function that sets 2 parameters
        /// papersToSwap containing the runtime data of the papers which
        /// its title must be swapped into Dialogue titles.
        /// </summary>
        /// <param name="papersToSwap">List with the papers data</param>
        public void SwapPapersMode(List<InventoryModel.RuntimePapersData> papersToSwap, bool isSwapingToNewspaper = false, UIAnimComplete callback = null)
        {
            // Must run before the position is reset, because it unhighlights the slot that is
            // currently highlighted.
            UnhighlightDeselectedText(this.m_currentHighlightPosition);
            this.m_selectectObjHighlightImg.DOFade(0f, this.m_fadeDuration / 2);
            this.m_currentHighlightPosition = 0;
            this.m_selectedPaperIndex = 0;

            foreach (PaperDocuments paper in this.m_papersDocument)
            {
                // Fade the different documents
                paper.FadeToAlpha(0f, 0.2f);
            }

            if (isSwapingToNewspaper)
            {
                // The newspaper base is moved to sibling index 4 only after the documents base has
                // faded out, so the reorder is not seen mid-fade.
                this.m_baseDocumenCanvasGroup.DOFade(0f, this.m_fadeDuration / 2).SetEase(Ease.InOutQuad).OnComplete(() =>
                {
                    // Swap Base from table to newsletter
                    this.m_baseNewspaperCanvasGroup.gameObject.GetComponent<RectTransform>().SetSiblingIndex(4);
                });
            }
            else
            {
                // Fade the BASE of the paper
                this.m_baseDocumenCanvasGroup.DOFade(1f, this.m_fadeDuration / 2).SetEase(Ease.InOutQuad);
                this.m_baseDocumenCanvasGroup.gameObject.GetComponent<RectTransform>().SetSiblingIndex(4);
            }

            // Paper list data swap to appear
            DOTween.Sequence()
                .AppendInterval(0.2f)
                .AppendCallback(() =>
                {
                    SetPapersData(0, papersToSwap);

                    DOTween.Sequence()
                        .AppendInterval(0.15f)
                        .AppendCallback(() =>
                        {
                            ShowDocumentNames(0, () =>
                            {
                                // Cleared before highlighting so HighlightCurrentText does not run
                                // a stored callback; only the callback passed in is invoked below.
                                this.animComplete = null;

                                // Avoids error when the list is empty
                                if (papersToSwap.Count > 0)
                                {
                                    HighlightCurrentText(this.m_currentHighlightPosition);
                                }

                                this.m_notebookViewState = PapersViewState.SHOWN;

                                if (callback != null)
                                {
                                    callback();
                                }
                            });
                        });
                });
        }

        /// <summary>
        /// Function that sets the data which contains the Initial List
        /// </summary>
        /// <param name="index">Index of the list</param>
        /// <param name="documentData">Runtime list of the papers</param>
        public void SetPapersData(int index, List<InventoryModel.RuntimePapersData> documentData)
        {
            // The list is kept by reference, so flags cleared here are cleared in the caller's
            // list. Selection restarts at the top of the list.
            this.m_papersData = documentData;
            this.m_selectedPaperIndex = 0;
            this.m_currentHighlightPosition = 0;

            // An empty list leaves the slots untouched; ShowDocumentNames hides them afterwards.
            if (documentData.Count > 0)
            {
                SetListPapersNames(index);
            }
        }

        /// <summary>
        /// Function to be called when the player select the next paper UI element
        /// This function also checks if it needs to swap next names and show or not the Up or Down Arrows
        /// </summary>
        public void SelectNextPaper(UIAnimComplete callback = null)
        {
            // Clears the notification of the slot being left, before the position changes.
            CheckUpdateIconIsActive(this.m_currentHighlightPosition);

            this.m_selectedPaperIndex++;
            this.m_currentHighlightPosition++;
            animComplete = callback;

            // At the bottom slot the selection stays in the last slot and the page scrolls
            // instead, so the selected paper is always the last one shown. Example: selecting
            // paper 9 starts the page at 9 - 8 = 1, showing papers 1 to 9 with paper 9 in slot 8.
            // There is no upper bound check here, so callers must stop at the last paper.
            if (this.m_currentHighlightPosition >= this.m_docNamesPerPage)
            {
                this.m_currentHighlightPosition = this.m_docNamesPerPage - 1;
                SetListPapersNames(this.m_selectedPaperIndex - (this.m_docNamesPerPage - 1));
                HighlightCurrentText(this.m_currentHighlightPosition);
            }
            else
            {
                // The new slot is highlighted only after the old slot's unhighlight has finished.
                UnhighlightDeselectedText(this.m_currentHighlightPosition - 1, () =>
                {
                    HighlightCurrentText(this.m_currentHighlightPosition);
                });
            }
        }

        /// <summary>
        /// Function to be called when the player select the previous paper UI element
        /// This function also checks if it needs to swap previous names and show or not the Up or Down Arrows
        /// </summary>
        public void SelectPreviousPaper(UIAnimComplete callback = null)
        {
            CheckUpdateIconIsActive(this.m_currentHighlightPosition);

            animComplete = callback;
            this.m_selectedPaperIndex--;
            this.m_currentHighlightPosition--;

            // Moving above the first slot scrolls the page up so that it starts at the selected
            // paper. Example: with the page at 1 and slot 0 selected, the paper index becomes 0
            // and the page starts at 0.
            if (this.m_currentHighlightPosition < 0)
            {
                this.m_currentHighlightPosition = 0;
                SetListPapersNames(this.m_selectedPaperIndex);
                HighlightCurrentText(this.m_currentHighlightPosition);
            }
            else
            {
                UnhighlightDeselectedText(this.m_currentHighlightPosition + 1, () =>
                {
                    HighlightCurrentText(this.m_currentHighlightPosition);
                });
            }
        }

        /// <summary>
        /// Function that sets the list with its data of its respective list previously received
        /// </summary>
        /// <param name="index">Value of the current index, type of paper</param>
        private void SetListPapersNames(int index)
        {
            // Slot i shows paper i + index. Callers keep index at most Count minus the visible
            // slots, so i + index stays within the list. m_papersDocument must hold at least
            // m_docNamesPerPage entries.
            for (int i = 0; i < this.m_docNamesPerPage; i++)
            {
                if (i < this.m_papersData.Count)
                {
                    this.m_papersDocument[i].SetPaperData(i + index, this.m_papersData[i + index]);
                    this.m_papersDocument[i].ShowObject();
                }
                else
                {
                    this.m_papersDocument[i].HideObject();
                }
            }

            if (this.m_papersData.Count > 0)
            {
                // Only the first paper of the page has its update flag cleared here.
                this.m_papersData[index].isPaperUpdated = false;
            }

            // Controlls arrows status
            if (index + this.m_docNamesPerPage < this.m_papersData.Count)
            {
                ActivateBottomArrow(true);
            }
            else
            {
                ActivateBottomArrow(false);
            }

            if (index > 0)
            {
                ActivateTopArrow(true);
            }
            else
            {
                ActivateTopArrow(false);
            }
        }

        /// <summary>
        /// Function that Fades In all the documents in the current list
        /// </summary>
        /// <param name="index">current type of the list</param>
        private void ShowDocumentNames(int index = 0, UIAnimComplete callback = null)
        {
            for (int i = 0; i < this.m_docNamesPerPage; i++)
            {
                if (i < this.m_papersData.Count && this.m_papersData.Count > 0)
                {
                    // Arrows are refreshed only from the ninth slot's fade callback. With fewer
                    // than nine papers they keep the state SetListPapersNames gave them.
                    if (i == this.m_docNamesPerPage - 1)
                    {
                        this.m_papersDocument[i].FadeToAlpha(1f, this.m_fadeDuration / 2, () =>
                        {
                            // Controlls arrows status
                            if (index + this.m_docNamesPerPage < this.m_papersData.Count)
                            {
                                ActivateBottomArrow(true);
                            }
                            else
                            {
                                ActivateBottomArrow(false);
                            }

                            if (index > 0)
                            {
                                ActivateTopArrow(true);
                            }
                            else
                            {
                                ActivateTopArrow(false);
                            }
                        });
                    }
                    else
                    {
                        this.m_papersDocument[i].FadeToAlpha(1f, this.m_fadeDuration / 2);
                    }
                }
                else
                {
                    this.m_papersDocument[i].HideObject(); //Hide Paper Base if its not used
                }
            }

            // Runs as soon as the fades start, not when they end, so the highlight appears while
            // the names are still fading in.
            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Function that Fades out the passed index of the list (Not used index, but previous index)
        /// </summary>
        /// <param name="index">Index of the list</param>
        private void UnhighlightDeselectedText(int index, UIAnimComplete callback = null)
        {
            this.m_selectectObjHighlightImg.DOFade(0f, 0.1f);
            this.m_papersDocument[index].UnhighlightTitle(() =>
            {
                if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// Function that Highlights the current index of the list
        /// </summary>
        /// <param name="index">Index of the list</param>
        private void HighlightCurrentText(int index)
        {
            // Moves the highlight bar onto the slot's height and keeps its own x and z.
            this.m_selectectObjHighlightImg.transform.position = new Vector3(this.m_selectectObjHighlightImg.transform.position.x, this.m_papersDocument[index].transform.position.y, this.m_selectectObjHighlightImg.transform.position.z);
            this.m_selectectObjHighlightImg.DOFade(1f, 0.1f);
            this.m_papersDocument[index].HighlightTitle();
            // Uses the paper index, not the slot, so the flag is cleared on the paper under the
            // highlight.
            this.m_papersData[this.m_selectedPaperIndex].isPaperUpdated = false; //Notification UI element is hidden when highlighted

            // This fires on every highlight and is not cleared here. A callback stored by
            // SelectNextPaper or SelectPreviousPaper fires again on each later highlight until it
            // is replaced or cleared.
            if (animComplete != null)
            {
                animComplete();
            }
        }

        /// <summary>
        /// Function that hides or Show the top arrow in the list view
        /// </summary>
        /// <param name="isActive">State to be shown, true or false</param>
        private void ActivateTopArrow(bool isActive)
        {
            if (isActive)
            {
                this.m_UpArrowImg.DOFade(1f, 0.3f).SetEase(Ease.InOutQuad);
            }
            else
            {
                this.m_UpArrowImg.DOFade(0f, 0.3f).SetEase(Ease.InOutQuad);
            }
        }

        /// <summary>
        /// Function that hides or Show the bottom arrow in the list view
        /// </summary>
        /// <param name="isActive">State to be shown, true or false</param>
        private void ActivateBottomArrow(bool isActive)
        {
            if (isActive)
            {
                this.m_DownArrowImg.DOFade(1f, 0.3f).SetEase(Ease.InOutQuad);
            }
            else
            {
                this.m_DownArrowImg.DOFade(0f, 0.3f).SetEase(Ease.InOutQuad);
            }
        }

        /// <summary>
        /// Function that checks if the current selected paper has the possibility of contain the Notification,
        /// if it exists, the notification disappears.
        /// </summary>
        /// <param name="indexOfPositionInList">Index of the UI papers in the list</param>
        private void CheckUpdateIconIsActive(int indexOfPositionInList)
        {
            // The count check covers an empty list. The slot index must be 0 to 8.
            if (this.m_papersData.Count > 0 && this.m_papersDocument[indexOfPositionInList].IsNotificationActive())
            {
                this.m_papersDocument[indexOfPositionInList].DeactivateUpdateIcon();
            }
        }

        /// <summary>
        /// Function that change the shoulders buttons, need the passed parameter.
        /// </summary>
        /// <param name="interfaceToChange">Passed parameter from the InputRewiredManager</param>
        private void ChangeShoulderButtons(InputRewiredManager.InterfaceState interfaceToChange)
        {
            // Fetches player 0 on every input change before reading its keyboard maps.
            this.m_player = Rewired.ReInput.players.GetPlayer(0);

            this.m_interfaceControllersButtonState = interfaceToChange;

            switch (interfaceToChange)
            {
                case InputRewiredManager.InterfaceState.KEYBOARD:
                    // Sprite lists are indexed 0 keyboard, 1 Xbox, 2 Sony, 3 Nintendo. Image 0 is
                    // the right shoulder and image 1 the left.
                    this.m_shoulderButtonsImage[0].sprite = this.m_rightShoulderSprites[0];
                    this.m_shoulderButtonsImage[1].sprite = this.m_leftShoulderSprites[0];
                    // The action names must match the names defined in Rewired, or no key is
                    // found.
                    this.m_buttonKeyboardKeyText[0].text = this.m_player.controllers.maps.GetFirstButtonMapWithAction(Rewired.ControllerType.Keyboard, "Right Bumper", true).keyCode.ToString();
                    this.m_buttonKeyboardKeyText[1].text = this.m_player.controllers.maps.GetFirstButtonMapWithAction(Rewired.ControllerType.Keyboard, "Left Bumper", true).keyCode.ToString();
                    // Fades the key texts in only while the view is shown; otherwise
                    // ShowPapersInterface fades them in when it opens.
                    if (this.m_notebookViewState == PapersViewState.SHOWN)
                    {
                        this.m_buttonKeyboardKeyText[0].DOFade(1f, 0.1f);
                        this.m_buttonKeyboardKeyText[1].DOFade(1f, 0.1f);
                    }
                    break;
                case InputRewiredManager.InterfaceState.XBOX:
                    this.m_shoulderButtonsImage[0].sprite = this.m_rightShoulderSprites[1];
                    this.m_shoulderButtonsImage[1].sprite = this.m_leftShoulderSprites[1];
                    // Gamepads use sprites only, so the keyboard key texts are hidden.
                    this.m_buttonKeyboardKeyText[0].DOFade(0f, 0.1f);
                    this.m_buttonKeyboardKeyText[1].DOFade(0f, 0.1f);
                    break;
                case InputRewiredManager.InterfaceState.SONY:
                    this.m_shoulderButtonsImage[0].sprite = this.m_rightShoulderSprites[2];
                    this.m_shoulderButtonsImage[1].sprite = this.m_leftShoulderSprites[2];
                    this.m_buttonKeyboardKeyText[0].DOFade(0f, 0.1f);
                    this.m_buttonKeyboardKeyText[1].DOFade(0f, 0.1f);
                    break;
                case InputRewiredManager.InterfaceState.NINTENDO:
                    this.m_shoulderButtonsImage[0].sprite = this.m_rightShoulderSprites[3];
                    this.m_shoulderButtonsImage[1].sprite = this.m_leftShoulderSprites[3];
                    this.m_buttonKeyboardKeyText[0].DOFade(0f, 0.1f);
                    this.m_buttonKeyboardKeyText[1].DOFade(0f, 0.1f);
                    break;
            }
        }

        /// <summary>
        /// Function where the different shoulder buttons are checked, scaling them down while pressed
        /// </summary>
        private void CheckButtonUpdates()
        {
            // Shrinks each shoulder prompt to 0.8 while held and restores it on release. This runs
            // every frame, even while the view is hidden.
            if (Singleton<InputRewiredManager>.Instance.RIGHT_BUMPER_ButtonDown)
            {
                this.m_shoulderButtonsImage[0].gameObject.GetComponent<RectTransform>().localScale = new Vector3(0.8f, 0.8f, 0.8f);
            }

            if (Singleton<InputRewiredManager>.Instance.RIGHT_BUMPER_ButtonUp)
            {
                this.m_shoulderButtonsImage[0].gameObject.GetComponent<RectTransform>().localScale = Vector3.one;
            }

            if (Singleton<InputRewiredManager>.Instance.LEFT_BUMPER_ButtonDown)
            {
                this.m_shoulderButtonsImage[1].gameObject.GetComponent<RectTransform>().localScale = new Vector3(0.8f, 0.8f, 0.8f);
            }

            if (Singleton<InputRewiredManager>.Instance.LEFT_BUMPER_ButtonUp)
            {
                this.m_shoulderButtonsImage[1].gameObject.GetComponent<RectTransform>().localScale = Vector3.one;
            }
        }

        /// <summary>
        /// Function that initializes the papers view
        /// </summary>
        private void Init()
        {
            // Hide Everything on Start
            this.m_bgImage.color = new Color(this.m_bgImage.color.r, this.m_bgImage.color.g, this.m_bgImage.color.b, 0f);
            // Only alpha is zeroed; each element keeps its colour for the later fades.
            this.m_baseFolderImage.color = new Color(this.m_baseFolderImage.color.r, this.m_baseFolderImage.color.g, this.m_baseFolderImage.color.b, 0f);
            this.m_paperDocumentTitle.color = new Color(this.m_paperDocumentTitle.color.r, this.m_paperDocumentTitle.color.g, this.m_paperDocumentTitle.color.b, 0f);
            this.m_paperNewspaperTitle.color = new Color(this.m_paperNewspaperTitle.color.r, this.m_paperNewspaperTitle.color.g, this.m_paperNewspaperTitle.color.b, 0f);
            this.m_UpArrowImg.color = new Color(this.m_UpArrowImg.color.r, this.m_UpArrowImg.color.g, this.m_UpArrowImg.color.b, 0f);
            this.m_DownArrowImg.color = new Color(this.m_DownArrowImg.color.r, this.m_DownArrowImg.color.g, this.m_DownArrowImg.color.b, 0f);
            this.m_selectectObjHighlightImg.color = new Color(this.m_selectectObjHighlightImg.color.r, this.m_selectectObjHighlightImg.color.g, this.m_selectectObjHighlightImg.color.b, 0f);

            // Slots start fully transparent so ShowDocumentNames can fade them in.
            foreach (PaperDocuments paper in this.m_papersDocument)
            {
                paper.SetAlpha(0f);
            }

            // Fade the documents
            this.m_baseDocumenCanvasGroup.alpha = 0f;
            this.m_baseNewspaperCanvasGroup.alpha = 0f;
            this.m_baseDocumentsImage.alpha = 0f;
            this.m_dividersCanvasGroup.alpha = 0f;
        }
    }
}
