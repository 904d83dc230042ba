/*
 * Slides and recolours the panels of a save-file menu with DOTween, placing the save slots and a
 * floating "selected" frame to match what the player is doing. SetGamesSavedPrefabsData fills the
 * frame and its neighbouring slots from the save list and records which slots are visible. The
 * animation methods then move exactly those slots. Each public method stores its callback in one
 * shared field and runs it either when a chosen tween ends or at once. Init runs from Start and
 * parks everything off screen, so ShowLoadGameMenuInterface can slide it in from x = -1800.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Unwilling.Input;
using DG.Tweening;
using static Unwilling.UI.UIExtensions;
using Unwilling.Level;
using TMPro;
using UnityEngine.UI;
using Unwilling.DataPersistence;
using Unwilling.Timer;

namespace Unwilling.LoadMenu
{
    /// <summary>
    /// Every caller passes a UIAnimComplete callback, and the completion lambdas read the shared
    /// field only when they fire. A second call made before an earlier tween ends therefore makes
    /// that earlier tween run the newer callback.
    /// </summary>
    public class LoadGameView : MonoBehaviour
    {
        /// <summary>
        /// Panel that slides between x = -1800 (hidden) and x = 0 (shown).
        /// </summary>
        [SerializeField] private RectTransform m_gameContainer = null;
        /// <summary>
        /// Footer slides between x = -400 and 0, and its tween's completion is the signal most show
        /// and hide methods wait on.
        /// </summary>
        [SerializeField] private RectTransform m_footerText = null;

        /// <summary>
        /// Frame that holds the centred save's data; SetGameSaveSelectedData writes into its
        /// children 0 to 3.
        /// </summary>
        [SerializeField] private RectTransform m_gameSaveSelectedPrefab = null;
        /// <summary>
        /// Fixed pool of slot objects, each laid out like the selected frame. Slots at or past the
        /// number of saves are greyed rather than filled.
        /// </summary>
        [SerializeField] private List<RectTransform> m_gamesSavedPrefabs = new List<RectTransform>();

        private List<LoadGameModel.RuntimeSavedFiles> m_gamesSavedDataView;

        [SerializeField] private float m_transitionDuration = 1;
        /// <summary>
        /// One callback slot shared by all methods, overwritten on every call.
        /// </summary>
        private UIAnimComplete uiAnimComplete;
        private UIAnimComplete uiInverseAnimComplete;

        /// <summary>
        /// Kept equal to m_prefabsToShow.Count, since both are reset and grown together in
        /// SetGamesSavedPrefabsData.
        /// </summary>
        private int m_amountOfPrefabsToShow = 0;
        /// <summary>
        /// Neighbour slots (at most one above and one below the centred save) in ascending slot
        /// order; the show, scroll and delete animations move only these.
        /// </summary>
        private List<RectTransform> m_prefabsToShow = new List<RectTransform>();

        /// <summary>
        /// Delete prompt, parked at (700, 110) when hidden and brought in to (130, 110) by
        /// ShowConfirmDeleteInterface.
        /// </summary>
        [SerializeField] private RectTransform m_deleteFilePopup = null;
        [SerializeField] private TextMeshProUGUI m_deleteButtonText = null;
        [SerializeField] private TextMeshProUGUI m_quitButtonText = null;
        /// <summary>
        /// Whether this image is enabled is the only record of which popup button is highlighted.
        /// </summary>
        [SerializeField] private Image m_deleteButtonImg = null;

        [SerializeField] private Color m_defaultColor;
        [SerializeField] private Color m_selectedColor;

        [SerializeField] private Color m_defaultFontColor;
        [SerializeField] private Color m_selectedFontColor;
        /// <summary>
        /// Applied to slots that have no save behind them.
        /// </summary>
        [SerializeField] private Color m_fileNotExistTextColor;

        /// <summary>
        /// Slot index treated as selected when slots are pushed aside or rotated; it must be a
        /// valid index into m_gamesSavedPrefabs.
        /// </summary>
        private int m_selectedPrefabIndex = 0;

        private void Start()
        {
            Init();
        }

        /// <summary>
        /// The callback fires when the footer arrives, not when the slots do, although both tweens
        /// take m_transitionDuration / 1.5.
        /// </summary>
        public void ShowLoadGameMenuInterface(UIAnimComplete callback)
        {
            uiAnimComplete = callback;

            m_gameContainer.DOAnchorPos(Vector2.zero, m_transitionDuration / 1.5f);
            m_footerText.DOAnchorPos(Vector2.zero, m_transitionDuration / 1.5f).SetEase(Ease.OutExpo).OnComplete(() =>
            {
                uiAnimComplete?.Invoke();
            });

            // Keeps the frame's current height and only brings it back to x = 0.
            Vector2 endPos = new Vector2(0, m_gameSaveSelectedPrefab.anchoredPosition.y);

            m_gameSaveSelectedPrefab.DOAnchorPos(endPos, m_transitionDuration / 1.5f)
            .SetEase(Ease.OutBounce);

            for (int i = 0; i < m_amountOfPrefabsToShow; i++)
            {
                // Neighbours stack 110 units apart from the frame's height: i = 0 lands at y + 140
                // and i = 1 at y + 30. This is the same 110 step the scroll methods use.
                m_prefabsToShow[i].DOAnchorPos(new Vector2(0, endPos.y + ((-(i + 1) * 110) + 250)), m_transitionDuration / 1.5f)
                .SetEase(Ease.OutExpo);
            }
        }


        /// <summary>
        /// Reverses the show animation and turns the object off afterwards, so Start-time setup is
        /// not repeated on the next show.
        /// </summary>
        public void HideMenuInterface(UIAnimComplete callback)
        {
            uiAnimComplete = callback;
            m_gameContainer.DOAnchorPos(new Vector2(-1800, 0), m_transitionDuration / 1.5f).SetEase(Ease.InBack);
            m_footerText.DOAnchorPos(new Vector2(-400, 0), m_transitionDuration / 1.5f).SetEase(Ease.InBack).OnComplete(() =>
            {
                uiAnimComplete?.Invoke();
                // Deactivating inside the footer's completion lets every tween started below play
                // to its end first, because they share the same duration.
                gameObject.SetActive(false);
            });

            Vector2 endPos = new Vector2(-1800, m_gameSaveSelectedPrefab.anchoredPosition.y);

            m_gameSaveSelectedPrefab.DOAnchorPos(endPos, m_transitionDuration / 1.5f)
            .SetEase(Ease.InBack);

            foreach (RectTransform prefab in m_gamesSavedPrefabs)
            {
                // The `== 0` test short-circuits, so the index lookup never runs with -1 when no
                // neighbours are shown. Both branches send the slot to x = -1800 at its current
                // height.
                if (m_amountOfPrefabsToShow == 0 || prefab != m_gamesSavedPrefabs[m_amountOfPrefabsToShow - 1])
                {
                    prefab.DOAnchorPos(new Vector2(-1800, prefab.anchoredPosition.y), m_transitionDuration / 1.5f)
                    .SetEase(Ease.InBack);
                }
                else
                {
                    prefab.DOAnchorPos(new Vector2(-1800, prefab.anchoredPosition.y), m_transitionDuration / 1.5f)
                    .SetEase(Ease.InBack);
                }
            }
        }
        /// <summary>
        /// Moves the frame aside to (-380, 0), lifts the selected slot to (0, 80) and brings the
        /// popup to (480, 110). Once the fast footer exit (duration / 4.85) ends, every other slot
        /// leaves the screen.
        /// </summary>
        public void SelectSaveFile(UIAnimComplete callback)
        {
            uiAnimComplete = callback;
            m_footerText.DOAnchorPos(new Vector2(-400, 0), m_transitionDuration / 4.85f)
            .SetEase(Ease.InExpo).OnComplete(() =>
            {
                // The callback runs before the other slots start moving out, so it cannot rely on
                // them already being gone.
                uiAnimComplete?.Invoke();

                // Walks the whole pool rather than m_prefabsToShow, so hidden slots are also
                // pushed to x = -1800.
                for (int i = 0; i < m_gamesSavedPrefabs.Count; i++)
                {
                    if (i == m_selectedPrefabIndex)
                        continue;
                    RectTransform prefab = m_gamesSavedPrefabs[i];
                    prefab.DOAnchorPos(new Vector2(-1800, prefab.anchoredPosition.y), m_transitionDuration / 5f)
                    .SetEase(Ease.InExpo);
                }
            });

            m_gameSaveSelectedPrefab.DOAnchorPos(new Vector2(-380, 0), m_transitionDuration / 5);
            m_gamesSavedPrefabs[m_selectedPrefabIndex].DOAnchorPos(new Vector2(0, 80), m_transitionDuration / 5)
            .SetEase(Ease.InSine);
            m_deleteFilePopup.DOAnchorPos(new Vector2(480, 110), m_transitionDuration / 5)
            .SetEase(Ease.InSine);
        }
        /// <summary>
        /// Undoes SelectSaveFile. The callback fires when the frame is back at the origin, and only
        /// after that do the other slots return to x = 0.
        /// </summary>
        public void UnselectSaveFile(UIAnimComplete callback)
        {
            uiAnimComplete = callback;
            m_footerText.DOAnchorPos(Vector2.zero, m_transitionDuration / 5.35f)
            .SetEase(Ease.OutBack);

            // The frame's tween has no ease set, unlike the footer's OutBack.
            m_gameSaveSelectedPrefab.DOAnchorPos(Vector2.zero, m_transitionDuration / 5.35f).OnComplete(() =>
            {
                uiAnimComplete?.Invoke();

                for (int i = 0; i < m_gamesSavedPrefabs.Count; i++)
                {
                    if (i == m_selectedPrefabIndex)
                        continue;
                    RectTransform prefab = m_gamesSavedPrefabs[i];
                    prefab.DOAnchorPos(new Vector2(0, prefab.anchoredPosition.y), m_transitionDuration / 5.1f)
                    .SetEase(Ease.OutBack);
                }
            });
            m_gamesSavedPrefabs[m_selectedPrefabIndex].DOAnchorPos(new Vector2(0, 0), m_transitionDuration / 5f)
            .SetEase(Ease.OutBack);
            m_deleteFilePopup.DOAnchorPos(new Vector2(1000, 110), m_transitionDuration / 5)
            .SetEase(Ease.InSine);
        }

        /// <summary>
        /// Flips the highlight between the two popup buttons, using the delete image's enabled flag
        /// as state, then calls back at once. DeleteOrNotDelete performs the same flip.
        /// </summary>
        public void ChangeHighlightOption(UIAnimComplete callback)
        {
            uiAnimComplete = callback;
            // Enabled image means delete is highlighted. Disabling it gives the selected font
            // colour to the delete text and the default colour to quit; the other branch does the
            // reverse.
            if (m_deleteButtonImg.enabled == true)
            {
                m_deleteButtonImg.enabled = false;
                m_deleteButtonText.color = m_selectedFontColor;
                m_quitButtonText.color = m_defaultFontColor;
            }
            else
            {
                m_deleteButtonImg.enabled = true;
                m_deleteButtonText.color = m_defaultFontColor;
                m_quitButtonText.color = m_selectedFontColor;
            }
            uiAnimComplete?.Invoke();
        }

        /// <summary>
        /// Pulls the popup in to (130, 110) and returns the non-selected slots to x = 0. It then
        /// moves the selected slot to (0, 0) and, once it arrives, on to (350, 0).
        /// </summary>
        public void ShowConfirmDeleteInterface(UIAnimComplete callback)
        {
            uiAnimComplete = callback;

            for (int i = 0; i < m_gamesSavedPrefabs.Count; i++)
            {
                if (i == m_selectedPrefabIndex)
                    continue;
                RectTransform prefab = m_gamesSavedPrefabs[i];
                prefab.DOAnchorPos(new Vector2(0, prefab.anchoredPosition.y), m_transitionDuration / 5.1f)
                .SetEase(Ease.OutBack);
            }

            m_gamesSavedPrefabs[m_selectedPrefabIndex].DOAnchorPos(new Vector2(0, 0), m_transitionDuration / 5.1f)
            .SetEase(Ease.OutBack).OnComplete(() =>
            {
                // The callback is invoked right after this second tween starts, so it runs while
                // the slot is still travelling to x = 350.
                m_gamesSavedPrefabs[m_selectedPrefabIndex].DOAnchorPos(new Vector2(350, 0), m_transitionDuration)
            .SetEase(Ease.OutBack);
                uiAnimComplete?.Invoke();
            });

            // Uses the full duration, unlike the fifth-length slot tweens above.
            m_deleteFilePopup.DOAnchorPos(new Vector2(130, 110), m_transitionDuration)
            .SetEase(Ease.OutExpo);
        }

        /// <summary>
        /// Sends the popup back to its Init position (700, 110) and the selected slot back to (0,
        /// 0). The remaining slots are restored and the callback fired only after that slot
        /// arrives.
        /// </summary>
        public void HideConfirmDeleteInterface(UIAnimComplete callback)
        {
            uiAnimComplete = callback;
            m_gamesSavedPrefabs[m_selectedPrefabIndex].DOAnchorPos(new Vector2(0, 0), m_transitionDuration)
            .SetEase(Ease.InBack).OnComplete(() =>
            {
                // Bounded by the number of shown neighbours but indexes the whole pool, so it
                // touches slots 0 to m_amountOfPrefabsToShow - 1 of m_gamesSavedPrefabs.
                for (int i = 0; i < m_amountOfPrefabsToShow; i++)
                {
                    if (i == m_selectedPrefabIndex)
                        continue;
                    RectTransform prefab = m_gamesSavedPrefabs[i];
                    prefab.DOAnchorPos(new Vector2(0, prefab.anchoredPosition.y), m_transitionDuration / 5f)
                    .SetEase(Ease.InBack);
                }
                uiAnimComplete?.Invoke();
            });

            m_deleteFilePopup.DOAnchorPos(new Vector2(700, 110), m_transitionDuration / 2.5f)
            .SetEase(Ease.InBack);
        }

        /// <summary>
        /// Same highlight toggle as ChangeHighlightOption, state-driven by
        /// m_deleteButtonImg.enabled.
        /// </summary>
        public void DeleteOrNotDelete(UIAnimComplete callback)
        {
            uiAnimComplete = callback;

            if (m_deleteButtonImg.enabled == true)
            {
                m_deleteButtonImg.enabled = false;
                m_deleteButtonText.color = m_selectedFontColor;
                m_quitButtonText.color = m_defaultFontColor;
            }
            else
            {
                m_deleteButtonImg.enabled = true;
                m_deleteButtonText.color = m_defaultFontColor;
                m_quitButtonText.color = m_selectedFontColor;
            }
            uiAnimComplete?.Invoke();
        }

        /// <summary>
        /// Each RectTransform passed must carry the matching component: an Image for the icon and a
        /// TextMeshProUGUI for each text. GetComponent otherwise yields null and the colour
        /// assignment throws.
        /// </summary>
        public void ChangeTextColorFileNotFound(RectTransform icon, RectTransform textLocation,
        RectTransform textDay, RectTransform textHour, RectTransform textDate)
        {
            icon.GetComponent<Image>().color = m_fileNotExistTextColor;
            textLocation.GetComponent<TextMeshProUGUI>().color = m_fileNotExistTextColor;
            textDay.GetComponent<TextMeshProUGUI>().color = m_fileNotExistTextColor;
            textHour.GetComponent<TextMeshProUGUI>().color = m_fileNotExistTextColor;
            textDate.GetComponent<TextMeshProUGUI>().color = m_fileNotExistTextColor;
        }

        /// <summary>
        /// Paints one slot in selected colours: background with m_selectedColor, icon and all four
        /// texts with m_selectedFontColor. ChangeColorToDefault below is its exact counterpart.
        /// </summary>
        public void ChangeColorToSelected(RectTransform background, RectTransform icon, RectTransform textLocation,
        RectTransform textDay, RectTransform textHour, RectTransform textDate)
        {
            background.GetComponent<Image>().color = m_selectedColor;
            icon.GetComponent<Image>().color = m_selectedFontColor;
            textLocation.GetComponent<TextMeshProUGUI>().color = m_selectedFontColor;
            textDay.GetComponent<TextMeshProUGUI>().color = m_selectedFontColor;
            textHour.GetComponent<TextMeshProUGUI>().color = m_selectedFontColor;
            textDate.GetComponent<TextMeshProUGUI>().color = m_selectedFontColor;
        }

        public void ChangeColorToDefault(RectTransform background, RectTransform icon, RectTransform textLocation,
        RectTransform textDay, RectTransform textHour, RectTransform textDate)
        {
            background.GetComponent<Image>().color = m_defaultColor;
            icon.GetComponent<Image>().color = m_defaultFontColor;
            textLocation.GetComponent<TextMeshProUGUI>().color = m_defaultFontColor;
            textDay.GetComponent<TextMeshProUGUI>().color = m_defaultFontColor;
            textHour.GetComponent<TextMeshProUGUI>().color = m_defaultFontColor;
            textDate.GetComponent<TextMeshProUGUI>().color = m_defaultFontColor;
        }

        /// <summary>
        /// Scrolls by moving the frame and every shown neighbour up one 110-unit row, then invokes
        /// the callback without waiting for the tweens.
        /// </summary>
        public void SelectNextFile(UIAnimComplete callback)
        {
            uiAnimComplete = callback;

            // The target is taken from the current anchored position, so a call made mid-tween
            // adds 110 to wherever the object is at that moment.
            m_gameSaveSelectedPrefab.DOAnchorPos(m_gameSaveSelectedPrefab.anchoredPosition + new Vector2(0f, 110f),
            m_transitionDuration / 5f).SetEase(Ease.OutExpo);

            for (int i = 0; i < m_amountOfPrefabsToShow; i++)
            {
                m_prefabsToShow[i].DOAnchorPos(m_prefabsToShow[i].anchoredPosition + new Vector2(0f, 110), m_transitionDuration / 5f)
                .SetEase(Ease.OutExpo);
            }
            uiAnimComplete?.Invoke();
        }

        /// <summary>
        /// Mirror of SelectNextFile: everything moves down 110 units and the callback fires
        /// immediately.
        /// </summary>
        public void SelectPreviousFile(UIAnimComplete callback)
        {
            uiAnimComplete = callback;

            m_gameSaveSelectedPrefab.DOAnchorPos(m_gameSaveSelectedPrefab.anchoredPosition - new Vector2(0f, 110f),
            m_transitionDuration / 5f).SetEase(Ease.OutExpo);

            for (int i = 0; i < m_amountOfPrefabsToShow; i++)
            {
                m_prefabsToShow[i].DOAnchorPos(m_prefabsToShow[i].anchoredPosition - new Vector2(0f, 110), m_transitionDuration / 5f)
                .SetEase(Ease.OutExpo);
            }
            uiAnimComplete?.Invoke();
        }

        /// <summary>
        /// Writes one save into the frame. Child k's second child holds field k: 0 location, 1 day,
        /// 2 time, 3 date. indexToSelect must be within saveData.
        /// </summary>
        public void SetGameSaveSelectedData(int indexToSelect, List<LoadGameModel.RuntimeSavedFiles> saveData)
        {
            m_gameSaveSelectedPrefab.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text =
            saveData[indexToSelect].location;
            m_gameSaveSelectedPrefab.GetChild(1).GetChild(1).GetComponent<TextMeshProUGUI>().text =
            saveData[indexToSelect].day;
            // Hours and minutes are turned into display text by the GlobalTime singleton, which
            // must exist when this runs.
            m_gameSaveSelectedPrefab.GetChild(2).GetChild(1).GetComponent<TextMeshProUGUI>().text =
            Singleton<GlobalTime>.Instance.GetCustomGameTimeText(saveData[indexToSelect].hours, saveData[indexToSelect].minutes);
            m_gameSaveSelectedPrefab.GetChild(3).GetChild(1).GetComponent<TextMeshProUGUI>().text =
            saveData[indexToSelect].date;
        }
        /// <summary>
        /// Rebuilds the frame and the visible-neighbour list around gameAtTheCenterIndex. Only
        /// slots whose index is exactly one away from the centre are activated and filled, so at
        /// most two neighbours are shown.
        /// </summary>
        public void SetGamesSavedPrefabsData(int gameAtTheCenterIndex, List<LoadGameModel.RuntimeSavedFiles> saveData)
        {
            SetGameSaveSelectedData(gameAtTheCenterIndex, saveData);

            // Cleared before the loop so the show, scroll and delete methods never see neighbours
            // from an earlier centre.
            m_amountOfPrefabsToShow = 0;
            m_prefabsToShow.Clear();

            for (int i = 0; i < m_gamesSavedPrefabs.Count; i++)
            {
                // Slots backed by a save are first deactivated and only reactivated when they turn
                // out to be neighbours.
                if (i < saveData.Count)
                {
                    // Example with 5 saves and centre 2: slots 0, 2 and 4 stay off, and slots 1
                    // and 3 end up active and listed in that order.
                    m_gamesSavedPrefabs[i].gameObject.SetActive(false);
                    if (i == gameAtTheCenterIndex)
                        continue;
                    // These two tests drop slots more than one step from the centre; the centre
                    // itself was skipped just above.
                    if (gameAtTheCenterIndex - 1 > i)
                        continue;
                    if (gameAtTheCenterIndex + 1 < i)
                        continue;

                    m_amountOfPrefabsToShow++;
                    m_prefabsToShow.Add(m_gamesSavedPrefabs[i]);

                    m_gamesSavedPrefabs[i].gameObject.SetActive(true);

                    // Slot i equals centre + 1 here, so saveData[gameAtTheCenterIndex + 1] is
                    // simply the save at slot i.
                    if ((gameAtTheCenterIndex < i && (gameAtTheCenterIndex + 1) == i))
                    {
                        m_gamesSavedPrefabs[i].GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text =
                        saveData[gameAtTheCenterIndex + 1].location;
                        m_gamesSavedPrefabs[i].GetChild(1).GetChild(1).GetComponent<TextMeshProUGUI>().text =
                        saveData[gameAtTheCenterIndex + 1].day;
                        m_gamesSavedPrefabs[i].GetChild(2).GetChild(1).GetComponent<TextMeshProUGUI>().text =
                        Singleton<GlobalTime>.Instance.GetCustomGameTimeText(saveData[gameAtTheCenterIndex + 1].hours,
                        saveData[gameAtTheCenterIndex + 1].minutes);
                        m_gamesSavedPrefabs[i].GetChild(3).GetChild(1).GetComponent<TextMeshProUGUI>().text =
                        saveData[gameAtTheCenterIndex + 1].date;

                        // If the neighbour below is the last save, the loop stops. With 5 saves
                        // and centre 3, slot 4 is filled and then the loop breaks, so slots after
                        // it are neither greyed nor deactivated.
                        if (gameAtTheCenterIndex + 1 == saveData.Count - 1)
                            break;
                    }
                    else if ((gameAtTheCenterIndex > i) && (gameAtTheCenterIndex - 1 == i))
                    {
                        m_gamesSavedPrefabs[i].GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text =
                        saveData[gameAtTheCenterIndex - 1].location;
                        m_gamesSavedPrefabs[i].GetChild(1).GetChild(1).GetComponent<TextMeshProUGUI>().text =
                        saveData[gameAtTheCenterIndex - 1].day;
                        m_gamesSavedPrefabs[i].GetChild(2).GetChild(1).GetComponent<TextMeshProUGUI>().text =
                        Singleton<GlobalTime>.Instance.GetCustomGameTimeText(saveData[gameAtTheCenterIndex - 1].hours,
                        saveData[gameAtTheCenterIndex - 1].minutes);
                        m_gamesSavedPrefabs[i].GetChild(3).GetChild(1).GetComponent<TextMeshProUGUI>().text =
                        saveData[gameAtTheCenterIndex - 1].date;

                        if (gameAtTheCenterIndex == 0)
                            break;
                    }
                }
                else
                {
                    // Slots beyond the save count get the not-found colour; the icon passed is
                    // child 0 itself, whose Image is tinted. These slots are neither switched off
                    // nor added to m_prefabsToShow here.
                    ChangeTextColorFileNotFound(m_gamesSavedPrefabs[i].GetChild(0).GetComponent<RectTransform>(),
                    m_gamesSavedPrefabs[i].GetChild(0).GetChild(1).GetComponent<RectTransform>(),
                    m_gamesSavedPrefabs[i].GetChild(1).GetChild(1).GetComponent<RectTransform>(),
                    m_gamesSavedPrefabs[i].GetChild(2).GetChild(1).GetComponent<RectTransform>(),
                    m_gamesSavedPrefabs[i].GetChild(3).GetChild(1).GetComponent<RectTransform>());
                }
            }
        }

        /// <summary>
        /// Slides the frame and each shown neighbour 2000 units left over 2.25 times the duration.
        /// When the last neighbour's tween ends, the callback runs and the layout is reset. With no
        /// neighbours shown there is no such tween, so neither happens; DeleteOnlySavedFile waits
        /// on the frame's own tween instead.
        /// </summary>
        public void DeleteTheSaveFile(UIAnimComplete callback)
        {
            uiAnimComplete = callback;

            m_gameSaveSelectedPrefab.DOAnchorPos(m_gameSaveSelectedPrefab.anchoredPosition +
             new Vector2(-2000f, 0), m_transitionDuration * 2.25f)
            .SetEase(Ease.InExpo);

            for (int i = 0; i < m_amountOfPrefabsToShow; i++)
            {
                // Copies the loop value because a C# for-loop variable is shared by all
                // iterations; a lambda capturing i would read its final value.
                int prefabIndex = i;
                m_prefabsToShow[i].DOAnchorPos(m_prefabsToShow[i].anchoredPosition +
                 new Vector2(-2000f, 0), m_transitionDuration * 2.25f)
                .SetEase(Ease.InExpo).OnComplete(() =>
                {
                    if (prefabIndex == m_amountOfPrefabsToShow - 1)
                    {
                        uiAnimComplete?.Invoke();
                        ReturnElementsToStart();
                    }
                });

                // Compares a position in m_prefabsToShow with a slot index, and spins slot i 180°
                // about its local Y axis over 1.85 times the duration.
                if (i == m_selectedPrefabIndex)
                {
                    m_gamesSavedPrefabs[i].DORotate(new Vector3(0f, 180f, 0f), m_transitionDuration * 1.85f, RotateMode.LocalAxisAdd);
                }
            }
        }


        /// <summary>
        /// Sends only the frame 2000 units left, then runs the callback and resets the layout when
        /// it arrives.
        /// </summary>
        public void DeleteOnlySavedFile(UIAnimComplete callback)
        {
            uiAnimComplete = callback;
            m_gameSaveSelectedPrefab.DOAnchorPos(m_gameSaveSelectedPrefab.anchoredPosition +
             new Vector2(-2000f, 0), m_transitionDuration * 2.25f)
            .SetEase(Ease.InExpo).OnComplete(() =>
            {
                uiAnimComplete?.Invoke();
                ReturnElementsToStart();
            });
        }

        /// <summary>
        /// Puts the frame back at the origin and every slot back at x = 0 at its current height,
        /// all with zero rotation. These are 0.01-second tweens, so the positions are reached a
        /// moment after the call, not during it.
        /// </summary>
        private void ReturnElementsToStart()
        {
            // Also undoes any Y-axis spin left by DeleteTheSaveFile.
            m_gameSaveSelectedPrefab.DOAnchorPos(Vector2.zero, 0.01f);
            m_gameSaveSelectedPrefab.DORotate(new Vector3(0f, 0f, 0f), 0.01f);

            for (int i = 0; i < m_gamesSavedPrefabs.Count; i++)
            {
                m_gamesSavedPrefabs[i].DOAnchorPos(new Vector2(0, m_gamesSavedPrefabs[i].anchoredPosition.y), 0.01f);
                m_gamesSavedPrefabs[i].DORotate(new Vector3(0f, 0f, 0f), 0.01f);
            }
        }

        /// <summary>
        /// Places everything in its hidden state with 0.001-second tweens, then makes sure the
        /// object is active.
        /// </summary>
        private void Init()
        {
            foreach (RectTransform prefab in m_gamesSavedPrefabs)
            {
                // Only x changes; each slot keeps the height set in the scene, which the later
                // layout tweens build on.
                prefab.DOAnchorPos(new Vector2(-1800, prefab.anchoredPosition.y), 0.001f);
            }

            m_gameContainer.DOAnchorPos(new Vector2(-1800, 0), 0.001f);
            m_deleteFilePopup.DOAnchorPos(new Vector2(700, 110), 0.001f);
            gameObject.SetActive(true);
        }
    }
}
