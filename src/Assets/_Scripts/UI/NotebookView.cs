/*
 * Runs the notebook screen: a nine-slot list of mission titles beside up to three description
 * blocks per page for the selected mission, fed by the data list given to SetMissionData. Showing
 * and hiding chain DOTween fades through completion callbacks. The UIAnimComplete callers pass in
 * is kept in animComplete, which HighlightCurrentText also fires, so where it is set or cleared
 * decides when a caller hears that an animation ended. Selection is tracked by
 * m_selectedMissionIndex into the data and m_currentHighlightPosition within the visible slots,
 * and the list scrolls to keep the latter in range.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using FMODUnity;
using Rewired;
using Unwilling.Utils;
using static Unwilling.UI.UIExtensions;
using Unwilling.Input;
using Unwilling.Environment;

namespace Unwilling
{
    namespace UI
    {
        namespace Notebook
        {
            public class NotebookView : MonoBehaviour
            {
                #region public Types
                #endregion
                #region public Fields
                #endregion
                #region public Properties
                #endregion
                #region Private Types
                /// <summary>
                /// Set to SHOWN once the opening sequence reports completion and to HIDDEN at the
                /// end of the closing fades.
                /// </summary>
                private enum NotebookViewState
                {
                    HIDDEN,
                    SHOWN
                }
                #endregion
                #region Private Fields

                /// <summary>
                /// Callback held between an animation start and its completion;
                /// HighlightCurrentText also fires it whenever it is non-null, so it stays live
                /// until replaced.
                /// </summary>
                private UIAnimComplete animComplete;

                [Header("Interface Graphics")]
                [SerializeField] private Image m_bgImage;
                [SerializeField] private Image m_basePageImage;
                [SerializeField] private Image m_UpArrowImg;
                [SerializeField] private Image m_DownArrowImg;
                [SerializeField] private Text m_selectedMissionTitle;
                [SerializeField] private Text m_descriptionPageNumber;
                /// <summary>
                /// Rewired player 0, fetched again on each device change so key labels can be read
                /// from its keyboard maps.
                /// </summary>
                private Rewired.Player m_player;
                


                /// <summary>
                /// Data from SetMissionData, indexed by m_selectedMissionIndex and, offset by the
                /// first visible mission, by slot position; it must be set before the notebook is
                /// shown or navigated.
                /// </summary>
                private List<NotebookModel.NotebookMissionDataView> m_allMissionsData;
                [SerializeField] DocumentScrollText m_documentScrollText;
                [SerializeField] private CanvasGroup m_dividersCanvasGroup;

                [Header("Interface Sounds")]

                [EventRef]
                [SerializeField] private string m_openNotebookInterfaceSound;
                [EventRef]
                [SerializeField] private string m_closeNotebookInterfaceSound;
                [EventRef]
                [SerializeField] private string m_moveMarquerNotebookInterfaceSound;

                private NotebookViewState m_notebookViewState;
                /// <summary>
                /// Absolute index into m_allMissionsData.
                /// </summary>
                private int m_selectedMissionIndex;
                /// <summary>
                /// 1-based description page, written by SetMissionDescriptionText and wrapped by
                /// the page methods.
                /// </summary>
                private int m_selectedPageIndex;
                /// <summary>
                /// Slot 0 to 8 that holds the highlight; the list scrolls instead of letting it
                /// leave that range.
                /// </summary>
                private int m_currentHighlightPosition;

                [Header("Console Buttons")]
                [SerializeField] private List<Image> m_shoulderButtonImages = new List<Image>();
                /// <summary>
                /// Sprite 0 is used for both icons on keyboard, then pairs 1-2, 3-4 and 5-6 for the
                /// Xbox, Sony and Nintendo layouts.
                /// </summary>
                [SerializeField] private List<Sprite> m_buttonControllerSprites = new List<Sprite>();
                [SerializeField] private List<Text> m_buttonKeyboardKeyText = new List<Text>();

                [Header("Notebook logic")]
                [SerializeField] private List<NotebookDescriptions> m_selectedMissionDescription = new List<NotebookDescriptions>();
                /// <summary>
                /// One view per visible slot; indices up to m_missionsPerPage - 1 are used.
                /// </summary>
                [SerializeField] private List<NotebookMission> m_notebookMissions = new List<NotebookMission>();

                /// <summary>
                /// Visible slot count and scroll window size used for the arrow checks.
                /// </summary>
                private int m_missionsPerPage = 9;
                private float m_fadeDuration = 0.7f;
                #endregion
                #region Unity Lifecycle
                /// <summary>
                /// Subscribed in Awake and removed in OnDestroy, so the shoulder icons follow
                /// device changes while this object lives.
                /// </summary>
                private void Awake()
                {
                    InputRewiredManager.EvChangeInterfaceButtons += ChangeShoulderButtons;
                }

                private void Start()
                {
                    // Zeroes all alphas so the fades in ShowNotebookInterface start from
                    // invisible.
                    Init(); 
                }

                private void Update()
                {
                    // Polled every frame, including while the notebook is hidden.
                    CheckButtonUpdates();
                }

                private void OnDestroy()
                {
                    InputRewiredManager.EvChangeInterfaceButtons -= ChangeShoulderButtons;
                }
                #endregion
                #region public Methods
                /// <summary>
                /// Chain: the background fade completes, then slots fade in, then the highlight and
                /// title appear, then descriptions swap to the last page (99 is clamped).
                /// m_currentHighlightPosition is not reset here, so the highlight returns to the
                /// slot it last held.
                /// </summary>
                public void ShowNotebookInterface(UIAnimComplete callback)
                {
                    animComplete = callback;
                    m_selectedMissionIndex = 0;

                    RuntimeManager.PlayOneShot(m_openNotebookInterfaceSound);
                    m_basePageImage.DOFade(1, m_fadeDuration).SetEase(Ease.OutExpo);
                    m_bgImage.DOFade(1, 0.3f).SetEase(Ease.OutExpo).OnComplete(()=> {
                    ShowLateralArrowsAndTitles(0, () => {
                        // Cleared so HighlightCurrentText does not fire the caller's callback
                        // early; it is restored only in the final step.
                        animComplete = null;
                        HighlightCurrentText(m_currentHighlightPosition);
                        m_dividersCanvasGroup.DOFade(1, 0.2f).SetEase(Ease.OutExpo);
                        m_selectedMissionTitle.DOFade(1, 0.2f).SetEase(Ease.OutExpo);
                        // This callback runs as soon as the description hide tweens start, not
                        // after the new text appears, so SHOWN and the caller's callback come
                        // before the descriptions are visible.
                        ShowDescriptionText(0, 99, () => {
                            m_notebookViewState = NotebookViewState.SHOWN;
                            animComplete = callback;
                            animComplete();
                        });
                    });
                });
            
        }

                /// <summary>
                /// Fades slots, highlight, page label and descriptions at once, then the arrows,
                /// page and background after the title fade. The callback is invoked without a null
                /// check, so it must be non-null.
                /// </summary>
                public void HideNotebookInterface(UIAnimComplete callback)
                {
                    animComplete = callback;

                    RuntimeManager.PlayOneShot(m_closeNotebookInterfaceSound);
                    

                    foreach(NotebookMission t_notebookMission in m_notebookMissions)
                    {
                        t_notebookMission.FadeToAlpha(0.0f, m_fadeDuration);
                    }
                    UnhighlightDeselectedText(m_currentHighlightPosition);
                    m_descriptionPageNumber.text = string.Empty;
                    for (int i = 0; i < 3; i++) 
                    {
                        m_selectedMissionDescription[i].HideDescriptionText();
                    }

                    m_dividersCanvasGroup.DOFade(0, 0.4f).SetEase(Ease.OutExpo);
                    m_selectedMissionTitle.DOFade(0, 0.4f).SetEase(Ease.OutExpo).OnComplete(() => {
                    m_UpArrowImg.DOFade(0, 0.4f).SetEase(Ease.OutExpo);
                    m_DownArrowImg.DOFade(0, 0.4f).SetEase(Ease.OutExpo);

                    m_basePageImage.DOFade(0, 0.5f).SetEase(Ease.OutExpo);
                    // Starting at 0.4 s and lasting 0.7 s, the background fade ends after the
                    // other fades started here, so HIDDEN is set last.
                    m_bgImage.DOFade(0, m_fadeDuration).SetEase(Ease.OutExpo).OnComplete(() => {
                        m_notebookViewState = NotebookViewState.HIDDEN;
                        animComplete();
                        animComplete = null;
                    });
                });


                }

                /// <summary>
                /// Fills the slots starting at data index index, but resets the selection to
                /// mission 0 and the highlight to slot 0 regardless.
                /// </summary>
                public void SetMissionData(int index, List<NotebookModel.NotebookMissionDataView> notebookData)
                {
                    m_allMissionsData = notebookData;

                    m_selectedMissionIndex = 0;
                    m_currentHighlightPosition = 0;

                    SetLateralMissionsNames(index);
                }

                /// <summary>
                /// Clears the update icon on the slot being left, then moves one mission down.
                /// Nothing here stops at the last mission, so callers must. The callback fires from
                /// HighlightCurrentText, before the description swap finishes.
                /// </summary>
                public void SelectNextMission(UIAnimComplete callback = null)
                {
                    CheckUpdateIconIsActive(m_currentHighlightPosition);

                    animComplete = callback;
                    m_selectedMissionIndex++;

                    m_currentHighlightPosition++;
                    // Past slot 8 the highlight stays on slot 8 and the window starts at selected
                    // - 8; e.g. selecting mission 9 shows missions 1 to 9.
                    if (m_currentHighlightPosition >= m_missionsPerPage)
                    {
                        m_currentHighlightPosition = m_missionsPerPage - 1;
                        SetLateralMissionsNames(m_selectedMissionIndex - (m_missionsPerPage - 1));
                        // No unhighlight on scroll: slot 8 keeps its highlight and only its
                        // content changes.
                        HighlightCurrentText(m_currentHighlightPosition); 
                    }
                    else
                    {
                        UnhighlightDeselectedText(m_currentHighlightPosition - 1);
                        HighlightCurrentText(m_currentHighlightPosition);
                    }

                    // The default page 99 is clamped, so the new mission opens on its last
                    // description page.
                    ShowDescriptionText(m_selectedMissionIndex);
                }

                /// <summary>
                /// Mirror of SelectNextMission; callers must not move below mission 0.
                /// </summary>
                public void SelectPreviousMission(UIAnimComplete callback = null)
                {                    
                    CheckUpdateIconIsActive(m_currentHighlightPosition);

                    animComplete = callback;
                    m_selectedMissionIndex--;

                    m_currentHighlightPosition--;
                    // Below slot 0 the highlight stays on slot 0 and the window starts at the
                    // selected mission, e.g. moving up from mission 1 in slot 0 shows missions 0
                    // to 8.
                    if (m_currentHighlightPosition < 0)
                    {
                        m_currentHighlightPosition = 0;
                        SetLateralMissionsNames(m_selectedMissionIndex); 
                        HighlightCurrentText(m_currentHighlightPosition); 
                    }
                    else
                    {
                        UnhighlightDeselectedText(m_currentHighlightPosition + 1);
                        HighlightCurrentText(m_currentHighlightPosition);
                    }

                    ShowDescriptionText(m_selectedMissionIndex);
                }

                /// <summary>
                /// Paging only applies with more than three entries. Pages run 1 to ceil(count / 3)
                /// and wrap: with 7 entries there are 3 pages, and next from page 3 goes to 1.
                /// </summary>
                public void SelectNextPage()
                {
                    if (m_allMissionsData[m_selectedMissionIndex].missionDescription.Count > 3)
                    {
                        int i = m_selectedPageIndex;
                        m_selectedPageIndex++;
                        if (m_selectedPageIndex > Mathf.CeilToInt(m_allMissionsData[m_selectedMissionIndex].missionDescription.Count / 3f))
                        {
                            m_selectedPageIndex = 1;
                        }
                        // Redraws only when the page actually changed.
                        if (i != m_selectedPageIndex)
                            ShowDescriptionText(m_selectedMissionIndex, m_selectedPageIndex);
                    }
                }

                /// <summary>
                /// Same bounds as SelectNextPage, wrapping from page 1 to the last page; with 7
                /// entries, previous from 1 goes to 3.
                /// </summary>
                public void SelectPreviousPage()
                {
                    if (m_allMissionsData[m_selectedMissionIndex].missionDescription.Count > 3)
                    {
                        int i = m_selectedPageIndex;
                        m_selectedPageIndex--;
                        if (m_selectedPageIndex < 1)
                        {
                            m_selectedPageIndex = Mathf.CeilToInt(m_allMissionsData[m_selectedMissionIndex].missionDescription.Count / 3f);
                        }
                        if (i != m_selectedPageIndex)
                            ShowDescriptionText(m_selectedMissionIndex, m_selectedPageIndex);
                    }

                }
                #endregion
                #region Private Methods
                private void UnhighlightDeselectedText(int index)
                {
                    m_notebookMissions[index].UnhighlightTitle();
                }

                /// <summary>
                /// Also fires animComplete when set; this is how the selection methods report
                /// completion, synchronously with the highlight.
                /// </summary>
                private void HighlightCurrentText(int index)
                {
                    RuntimeManager.PlayOneShot(m_moveMarquerNotebookInterfaceSound);
                    m_notebookMissions[index].HighlightTitle();
                    if (animComplete != null)
                    {
                        animComplete();
                    }
                }

                /// <summary>
                /// Slot i shows mission i + index, so index is the first visible mission. A slot is
                /// filled while i &lt; Count, which for a scrolled window relies on the selection
                /// methods keeping index + 8 inside the list. The update flag of the first visible
                /// mission is cleared.
                /// </summary>
                private void SetLateralMissionsNames(int index)
                {
                    for (int i = 0; i < m_missionsPerPage; i++)
                    {
                        if (i < m_allMissionsData.Count)
                        {
                            m_notebookMissions[i].SetMissionData(i, m_allMissionsData[i + index]);
                            m_notebookMissions[i].ShowObject();
                        }
                        else
                        {
                            m_notebookMissions[i].HideObject();
                        }
                    }

                    if (m_allMissionsData.Count > 0)
                        m_allMissionsData[index].isMissionUpdated = false;

                    // Down arrow when missions exist past the window: with 12 missions, index 2
                    // gives 11 < 12 and shows it, index 3 gives 12 and hides it.
                    if (index + m_missionsPerPage < m_allMissionsData.Count)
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
                /// Fills title, page label, description blocks and scroll text for one 1-based
                /// page. t_amount ends as the entry count of this page: 3 when entries remain after
                /// it, otherwise the full count, with the loop stopping at 0 or a multiple of 3.
                /// E.g. 7 entries, page 3: t_amount stays 7, entry 6 is written, 6 % 3 == 0 stops
                /// after one block. Blocks past that count keep old text but ShowDescriptionText
                /// does not show them.
                /// </summary>
                private void SetMissionDescriptionText(int indexOfTheMission, int pageToShow)
                {
                    string t_text = string.Empty;

                    if (m_allMissionsData.Count > 0)
                    {
                        m_selectedMissionTitle.text = m_allMissionsData[indexOfTheMission].missionTitle;
                        m_documentScrollText.ChangeTitleTo(m_allMissionsData[indexOfTheMission].missionTitle);

                        float t_amount = m_allMissionsData[indexOfTheMission].missionDescription.Count;


                        if (t_amount - (pageToShow * 3) > 0)
                        {
                            t_amount = 3;
                        }
                        m_selectedPageIndex = pageToShow;
                        // Reads page / ceil(count / 3), e.g. 1 / 3 for 7 entries.
                        m_descriptionPageNumber.text = pageToShow.ToString() + " / " + Mathf.CeilToInt(m_allMissionsData[indexOfTheMission].missionDescription.Count / 3f).ToString();


                        for (int i = 0; i < 3; i++)
                        {
                            m_selectedMissionDescription[i].SetDescriptionText(m_allMissionsData[indexOfTheMission].missionDescription[i + ((pageToShow - 1) * 3)]);
                            // The scroll document gets the same entries joined with line breaks.
                            t_text += " \n " + m_allMissionsData[indexOfTheMission].missionDescription[i + ((pageToShow - 1) * 3)];

                            t_amount--;
                            if (t_amount == 0 || t_amount % 3 == 0)
                                break;
                        }

                        m_allMissionsData[indexOfTheMission].isMissionUpdated = false;
                        m_documentScrollText.ChangeTextTo(t_text);
                    }
            }


                /// <summary>
                /// Fades in slots that have data and hides the rest. Arrows are set in the
                /// completion of the ninth slot's fade, so with fewer than nine missions they keep
                /// their current alpha. The callback runs right after the fades start.
                /// </summary>
                private void ShowLateralArrowsAndTitles(int index=0, UIAnimComplete callback=null)
                {
                    for (int i = 0; i < m_missionsPerPage; i++)
                    {
                        if (i < m_allMissionsData.Count)
                        {
                            if(i == m_missionsPerPage - 1)
                                m_notebookMissions[i].FadeToAlpha(1.0f, 0.2f, () => { 
                                    if (index + m_missionsPerPage < m_allMissionsData.Count)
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
                            else m_notebookMissions[i].FadeToAlpha(1.0f, 0.2f);
                        }
                        else
                        {
                            m_notebookMissions[i].HideObject();
                        }
                    }

                    if (callback != null)
                    {
                        callback();
                    }
                }

                /// <summary>
                /// Hides all three blocks and does the rest in the third block's hide completion:
                /// clamps the page, fills the text, shows as many blocks as the page holds with the
                /// closing divider on the last one, and shows shoulder icons only for missions with
                /// more than three entries. The fill reads m_selectedMissionIndex at that moment,
                /// not indexOfTheMission.
                /// </summary>
                private void ShowDescriptionText(int indexOfTheMission, int pageToShow = 99, UIAnimComplete callback = null)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (i < 2)
                        {
                            m_selectedMissionDescription[i].HideDescriptionText();
                        }
                        else
                        {
                            m_selectedMissionDescription[i].HideDescriptionText(() => {

                                // The 99 default means last page; 7 entries clamps it to 3. With
                                // no data the clamp is skipped and SetMissionDescriptionText does
                                // nothing.
                                if (m_allMissionsData.Count > 0 && pageToShow > Mathf.CeilToInt(m_allMissionsData[indexOfTheMission].missionDescription.Count / 3f))
                                {
                                    pageToShow = Mathf.CeilToInt(m_allMissionsData[indexOfTheMission].missionDescription.Count / 3f);
                                }

                                SetMissionDescriptionText(m_selectedMissionIndex, pageToShow);

                                if (m_allMissionsData.Count > 0)
                                {
                                    float t_amount = m_allMissionsData[indexOfTheMission].missionDescription.Count;


                                    // Same count rule as SetMissionDescriptionText, so the blocks
                                    // shown are the ones just filled.
                                    if (t_amount - (pageToShow * 3) > 0)
                                    {
                                        t_amount = 3;
                                    }

                                    for (int i = 0; i < 3; i++)
                                    {
                                        m_selectedMissionDescription[i].ShowDescriptionText();

                                        t_amount--;
                                        if (t_amount == 0 || t_amount % 3 == 0)
                                        {
                                            m_selectedMissionDescription[i].ShowLastDivider();
                                            break;
                                        }    
                                    }

                                    if (m_allMissionsData[indexOfTheMission].missionDescription.Count > 3)
                                    {
                                        for (int i = 0; i < 2; i++)
                                        {
                                            m_shoulderButtonImages[i].DOFade(1, 0.4f).SetEase(Ease.OutExpo);
                                        }
                                    }
                                    else
                                    {
                                        for (int i = 0; i < 2; i++)
                                        {
                                            m_shoulderButtonImages[i].DOFade(0, 0.4f).SetEase(Ease.OutExpo);
                                        }
                                    }

                                    m_allMissionsData[indexOfTheMission].isMissionUpdated = false;
                                }

                            });
                        }
                    }
                
                    // Runs synchronously, before the hide completion above.
                    if(callback != null)
                    {
                        callback();
                    }
                }

                /// <summary>
                /// Clears a slot's update notification when the selection leaves it; skipped when
                /// there is no data.
                /// </summary>
                private void CheckUpdateIconIsActive(int indexOfPositionInList)
                {
                    if (m_allMissionsData.Count > 0 && m_notebookMissions[indexOfPositionInList].IsNotificationActive())
                    {
                        m_notebookMissions[indexOfPositionInList].DeactivateUpdateIcon();
                    }
                }

                private void ActivateTopArrow(bool isActive)
                {
                    if (isActive)
                    {
                        m_UpArrowImg.DOFade(1, 0.3f).SetEase(Ease.OutExpo);
                    }
                    else
                    {
                        m_UpArrowImg.DOFade(0, 0.3f).SetEase(Ease.OutExpo);
                    }
                }

                private void ActivateBottomArrow(bool isActive)
                {
                    if (isActive)
                    {
                        m_DownArrowImg.DOFade(1, 0.3f).SetEase(Ease.OutExpo);
                    }
                    else
                    {
                        m_DownArrowImg.DOFade(0, 0.3f).SetEase(Ease.OutExpo);
                    }
                }

                /// <summary>
                /// Swaps shoulder icon sprites for the new device. On keyboard both icons share
                /// sprite 0 and labels show the key codes bound to the Left Bumper and Right Bumper
                /// actions on player 0, so both actions need a keyboard button map; on controllers
                /// the labels fade out.
                /// </summary>
                private void ChangeShoulderButtons(InputRewiredManager.InterfaceState interfaceToChange)
                {
                    m_player = ReInput.players.GetPlayer(0);

                    switch (interfaceToChange)
                    {
                        case InputRewiredManager.InterfaceState.KEYBOARD:
                            m_shoulderButtonImages[0].sprite = m_buttonControllerSprites[0];
                            m_shoulderButtonImages[1].sprite = m_buttonControllerSprites[0];

                            m_buttonKeyboardKeyText[0].text = m_player.controllers.maps.GetFirstButtonMapWithAction(ControllerType.Keyboard, "Left Bumper", true).keyCode.ToString();
                            m_buttonKeyboardKeyText[1].text = m_player.controllers.maps.GetFirstButtonMapWithAction(ControllerType.Keyboard, "Right Bumper", true).keyCode.ToString();

                            for (int i = 0; i < m_buttonKeyboardKeyText.Count; i++)
                            {
                                m_buttonKeyboardKeyText[i].DOFade(1, 0.1f);
                            }
                            break;
                        case InputRewiredManager.InterfaceState.XBOX:
                            m_shoulderButtonImages[0].sprite = m_buttonControllerSprites[1];
                            m_shoulderButtonImages[1].sprite = m_buttonControllerSprites[2];

                            for (int i = 0; i < m_buttonKeyboardKeyText.Count; i++)
                            {
                                m_buttonKeyboardKeyText[i].DOFade(0, 0.1f);
                            }
                            break;
                        case InputRewiredManager.InterfaceState.SONY:
                            m_shoulderButtonImages[0].sprite = m_buttonControllerSprites[3];
                            m_shoulderButtonImages[1].sprite = m_buttonControllerSprites[4];

                            for (int i = 0; i < m_buttonKeyboardKeyText.Count; i++)
                            {
                                m_buttonKeyboardKeyText[i].DOFade(0, 0.1f);
                            }
                            break;
                        case InputRewiredManager.InterfaceState.NINTENDO:
                            m_shoulderButtonImages[0].sprite = m_buttonControllerSprites[5];
                            m_shoulderButtonImages[1].sprite = m_buttonControllerSprites[6];

                            for (int i = 0; i < m_buttonKeyboardKeyText.Count; i++)
                            {
                                m_buttonKeyboardKeyText[i].DOFade(0, 0.1f);
                            }
                            break;
                    }
                }

                /// <summary>
                /// Pulses the matching icon to 0.7 scale and back in two 0.15 s yoyo loops. The
                /// IsTweening check ignores presses during a pulse, so a new tween never starts
                /// from a partly shrunk scale and leaves the icon small.
                /// </summary>
                private void CheckButtonUpdates()
                {
                    if (InputRewiredManager.Instance.RIGHT_BUMPER_ButtonDown || InputRewiredManager.Instance.Right_KeyPressed)
                    {
                        if (!DOTween.IsTweening(m_shoulderButtonImages[0].GetComponent<RectTransform>()))
                        {
                            m_shoulderButtonImages[0].GetComponent<RectTransform>().DOScale(new Vector3(0.7f, 0.7f, 0.7f), 0.15f).SetEase(Ease.OutExpo).SetLoops(2, LoopType.Yoyo);
                        }
                    }

                    if (InputRewiredManager.Instance.LEFT_BUMPER_ButtonDown || InputRewiredManager.Instance.Left_KeyPressed)
                    {
                        if (!DOTween.IsTweening(m_shoulderButtonImages[1].GetComponent<RectTransform>()))
                        {
                            m_shoulderButtonImages[1].GetComponent<RectTransform>().DOScale(new Vector3(0.7f, 0.7f, 0.7f), 0.15f).SetEase(Ease.OutExpo).SetLoops(2, LoopType.Yoyo);
                        }
                    }
                }

                /// <summary>
                /// Makes every visual transparent while keeping its colour, and hides the three
                /// description blocks, all slots and the dividers the same way.
                /// </summary>
                private void Init()
                {
                    m_bgImage.color = new Color(m_bgImage.color.r,m_bgImage.color.g,m_bgImage.color.b,0.0f);
                    m_basePageImage.color = new Color(m_basePageImage.color.r, m_basePageImage.color.g, m_basePageImage.color.b, 0.0f);

                    m_selectedMissionTitle.color = new Color(m_selectedMissionTitle.color.r, m_selectedMissionTitle.color.g, m_selectedMissionTitle.color.b, 0.0f);

                    m_UpArrowImg.color = new Color(m_UpArrowImg.color.r, m_UpArrowImg.color.g, m_UpArrowImg.color.b, 0.0f);
                    m_DownArrowImg.color = new Color(m_DownArrowImg.color.r, m_DownArrowImg.color.g, m_DownArrowImg.color.b, 0.0f);
                    m_descriptionPageNumber.text = string.Empty;

                    for (int i = 0; i < 3; i++)
                    {
                        m_selectedMissionDescription[i].HideDescriptionText();
                    }
                    foreach (NotebookMission t_missionView in m_notebookMissions)
                    {
                        t_missionView.SetAlpha(0.0f);
                    }

                    m_dividersCanvasGroup.alpha = 0.0f;
                }
                #endregion
            }
        }
    }
}
