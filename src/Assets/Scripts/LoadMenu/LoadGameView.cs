/*
 * Animates the load-game menu's list of save files with DOTween, reusing a fixed pool of row
 * prefabs so that save n is drawn by pool row n modulo the pool size. Outside code first binds
 * save data with SetGamesSavedPrefabsData, then drives showing, scrolling, option selection and
 * deletion, and each step reports its end through a UIAnimComplete callback. The selected save
 * index and the file count are shared state that most methods read, and the move methods place
 * rows on anchor transforms according to how far each save is from the selection. Deleting
 * reorders both pool lists so the modulo mapping still holds once later saves shift down by one. A
 * second canvas group shows a two-option delete confirmation whose emphasis follows a flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using static Unwilling.UI.UIExtensions;

namespace Unwilling.LoadMenu {
    /// <summary>
    /// Rows are looked up as m_saveFilesPrefabsPool[index % Count] with the matching
    /// m_saveFilesPrefabsScript entry at the same position, so each insert or removal in one list
    /// is mirrored in the other to keep the pair aligned.
    /// </summary>
    public class LoadGameView : MonoBehaviour {
        #region Private Variables
        /// <summary>
        /// Completion callback stored by ShowLoadGameMenuInterface and HideMenuInterface so their
        /// tween chains can invoke it when they finish; HideMenuInterface sets it to null after
        /// calling it.
        /// </summary>
        UIAnimComplete           animComplete;
        /// <summary>
        /// Faded in on show and out on hide; Init sets it to alpha 0, so the menu stays invisible
        /// until ShowLoadGameMenuInterface runs.
        /// </summary>
        [SerializeField]
        CanvasGroup              m_baseFolderCanvasGroup;
        /// <summary>
        /// Follows the selection: UpdateSliderPosition tweens its value to selected index / (file
        /// count − 1), so 0 is the first save and 1 the last.
        /// </summary>
        [SerializeField]
        Scrollbar                m_scrollbarFiles;

        /// <summary>
        /// Seconds for the canvas-group fade-ins; the confirm arrows and texts use the shorter
        /// m_changeOptionDuration instead.
        /// </summary>
        float                    m_fadeDuration = 0.6f;
        /// <summary>
        /// Seconds that each row move and the slider tween take. Several methods also wait exactly
        /// this long in a DOTween sequence before firing their callback, so the callbacks stay in
        /// step with the moves when this changes.
        /// </summary>
        float                    m_fileMovmenetSpeed = 0.4f;
        /// <summary>
        /// Number of saves currently listed. It is assigned only in SetGamesSavedPrefabsData and
        /// decremented only in MovePrefabsToInitialPositions, and it bounds the loops that decide
        /// which rows may move.
        /// </summary>
        int                      m_amountOfFiles = 0;

        /// <summary>
        /// Parallel lists: entry k of the transform pool and entry k of the script list are the
        /// same row. Index 6 is used directly, so the pool needs at least seven rows.
        /// </summary>
        [Header("Save Files Variables")]
        [SerializeField]
        List<RectTransform>      m_saveFilesPrefabsPool = new List<RectTransform>();
        [SerializeField]
        List<LoadGameIndividualFile> m_saveFilesPrefabsScript = new List<LoadGameIndividualFile>();
        /// <summary>
        /// Anchor transforms whose world positions rows are tweened to. Indices 0 to 4 are the
        /// visible rows, with 2 the selected one; 5 takes the save three past the selection, 6 the
        /// save three before it (and every row on hide), and 7 is where a chosen save moves to show
        /// its options, so at least eight anchors are needed.
        /// </summary>
        [SerializeField]
        List<RectTransform>      m_animationPositions = new List<RectTransform>();

        /// <summary>
        /// Delete-confirmation widgets indexed per option: entry 0 is emphasised while
        /// m_isGoingToDelete is false and entry 1 while it is true. The arrow lists are indexed
        /// alongside the text list, so the left and right arrow lists need equal length, each at
        /// least as long as m_deleteGameTexts, and there must be at least two texts.
        /// </summary>
        [Header("Confirm delete game screen")]
        [SerializeField]
        CanvasGroup              m_deleteGameCanvasGroup;
        [SerializeField]
        List<RectTransform>      m_deleteGameTexts = new List<RectTransform>();
        [SerializeField]
        List<RectTransform>      m_rightArrowsRect = new List<RectTransform>();
        [SerializeField]
        List<RectTransform>      m_leftArrowsRect = new List<RectTransform>();
        [SerializeField]
        List<Image>              m_rightArrowsImage = new List<Image>();
        [SerializeField]
        List<Image>              m_leftArrowsImage = new List<Image>();
        /// <summary>
        /// Seconds for each confirm-screen emphasis change and for the confirm screen's fade-out.
        /// </summary>
        [SerializeField]
        float                    m_changeOptionDuration = 0.25f;
        /// <summary>
        /// Which confirm option is emphasised; reset to false on every show so option 0 starts
        /// highlighted, and flipped by DeleteOrNotDelete.
        /// </summary>
        bool                     m_isGoingToDelete;

        /// <summary>
        /// Set to SHOWN once the show animation has finished.
        /// </summary>
        LoadGameViewState        m_loadGameViewState;
        /// <summary>
        /// Index into the full list of saves, not into the pool; rows are found with %
        /// m_saveFilesPrefabsPool.Count, so values at or above the pool size wrap around onto the
        /// reused rows.
        /// </summary>
        int                      m_selectedGameIndex = 0;
        #endregion
        /// <summary>
        /// Runs Init once when Unity starts the component, hiding both canvas groups and the arrows
        /// before any show call.
        /// </summary>
        void Start() {
            Init();
        }

        /// <summary>
        /// Starts each showing from the first save with the delete choice reset. The fade and the
        /// row moves run in parallel, and the callback fires from ShowGamesSaved's timer rather
        /// than from the fade, so with the defaults it runs after 0.4 s while the 0.6 s fade is
        /// still going.
        /// </summary>
        public void ShowLoadGameMenuInterface(UIAnimComplete callback) {
            this.animComplete = callback;
            m_selectedGameIndex = 0;
            m_isGoingToDelete = false;
            m_baseFolderCanvasGroup.DOFade(1, m_fadeDuration).SetEase(Ease.InQuad);
            // Reads m_amountOfFiles, so SetGamesSavedPrefabsData has to run before this for the
            // scrollbar and ShowGamesSaved to see the current count.
            UpdateSliderPosition(0);
            ShowGamesSaved(()=> {
                m_loadGameViewState = LoadGameViewState.SHOWN;
                animComplete();
            });

        }

        /// <summary>
        /// Sends every row to anchor 6. Only row 0's tween is chained, and it takes 0.3 s instead
        /// of m_fileMovmenetSpeed, so with the default 0.4 s the canvas fade begins while the other
        /// rows are still moving; the callback fires after that 0.4 s fade.
        /// </summary>
        public void HideMenuInterface(UIAnimComplete callback) {
            this.animComplete = callback;
            UnhighlightFile(m_selectedGameIndex);
            for (int i = 0; i < m_saveFilesPrefabsPool.Count; i ++) {
                if (i == 0) {
                    m_saveFilesPrefabsPool[i].DOMove(m_animationPositions[6].position, 0.3f).SetEase(Ease.InQuad).OnComplete(()=> {
                        m_baseFolderCanvasGroup.DOFade(0,0.4f).SetEase(Ease.InQuad).OnComplete(()=> {
                            animComplete();
                            // The stored delegate is dropped after it runs, so it does not outlive
                            // this hide.
                            animComplete = null;
                        });
                    });
                    
                } else {
                    m_saveFilesPrefabsPool[i].DOMove(m_animationPositions[6].position, m_fileMovmenetSpeed).SetEase(Ease.InQuad);
                }
            }
        }

        #region GAME SAVES MANIPULATION METHODS
        /// <summary>
        /// Binds save data to rows. When index is below pool size − 3 (below 4 with seven rows),
        /// rows 0 onward get saves 0 onward, up to the smaller of file count and pool size.
        /// Otherwise only saves index − 2 to index + 3 are bound, each to row i % Count: with seven
        /// rows and index 5, saves 3 to 8 go to rows 3, 4, 5, 6, 0, 1, skipping any save at or past
        /// the file count.
        /// </summary>
        public void SetGamesSavedPrefabsData(int index, List<LoadGameModel.RuntimeSavedFiles> savedGamesData) {
            m_amountOfFiles = savedGamesData.Count;
            if(index < m_saveFilesPrefabsPool.Count - 3) {
                for(int i = 0; i < m_saveFilesPrefabsPool.Count; i++) {
                    if(i < m_amountOfFiles) {
                        m_saveFilesPrefabsScript[i].SetSaveData(savedGamesData[i]);
                    }
                }
                // At index 0 the second and third rows get the 200 and 116 values that
                // ShowGamesSaved gives to the rows one and two away from the selection.
                if(index == 0) {
                    if (m_amountOfFiles > 1 ) {
                        m_saveFilesPrefabsScript[1].ChangeColor(200);
                    }
                    
                    if (m_amountOfFiles > 2) {
                        m_saveFilesPrefabsScript[2].ChangeColor(116);
                    }  
                }
            } else {
                for (int i = index - 2; i < index + 4; i++) {
                    if (i < m_amountOfFiles) {
                        m_saveFilesPrefabsScript[i % m_saveFilesPrefabsPool.Count].SetSaveData(savedGamesData[i]);
                    }
                }
            }
         }


        /// <summary>
        /// Advances the selection, clamped to the last save so a press past the end keeps the last
        /// save selected. The row just before the new index is unhighlighted before the new one is
        /// highlighted, then MoveFilesUp slides the window.
        /// </summary>
        public void SelectNextFile(UIAnimComplete callback = null) {
            m_selectedGameIndex ++;
            if(m_selectedGameIndex >= m_amountOfFiles) {
                m_selectedGameIndex = m_amountOfFiles - 1;
            }
            UnhighlightFile(m_selectedGameIndex - 1);
            HighlightFile();
            MoveFilesUp(m_selectedGameIndex, callback);
        }


        /// <summary>
        /// Steps the selection back, clamped at 0. The row just after the new index is
        /// unhighlighted, the new one highlighted, and MoveFilesDown slides the window.
        /// </summary>
        public void SelectPreviousFile(UIAnimComplete callback = null) {
            m_selectedGameIndex --;
            if (m_selectedGameIndex <0) {
                m_selectedGameIndex = 0;
            }
            UnhighlightFile(m_selectedGameIndex + 1);
            HighlightFile();
            MoveFilesDown(m_selectedGameIndex, callback);
        }

        /// <summary>
        /// Moves the selected row to anchor 7 with an overshooting OutBack ease, and only once it
        /// arrives asks the row to show its options; the callback waits for both.
        /// </summary>
        public void SelectSaveFile(UIAnimComplete callback = null) {
            m_saveFilesPrefabsPool[m_selectedGameIndex % m_saveFilesPrefabsPool.Count].DOMove(m_animationPositions[7].position, 0.4f).SetEase(Ease.OutBack).OnComplete(()=> {
                m_saveFilesPrefabsScript[m_selectedGameIndex % m_saveFilesPrefabsPool.Count].ShowOptions(()=> {
                    if(callback != null) {
                        callback();
                    }
                });
            });
        }

        /// <summary>
        /// Reverse of SelectSaveFile: the options hide first, then the row returns to anchor 2, the
        /// selected-row spot, and only after that does the callback run.
        /// </summary>
        public void UnselectSaveFile(UIAnimComplete callback =null) {
            m_saveFilesPrefabsScript[m_selectedGameIndex % m_saveFilesPrefabsPool.Count].HideOptions(()=> {
                m_saveFilesPrefabsPool[m_selectedGameIndex % m_saveFilesPrefabsPool.Count].DOMove(m_animationPositions[2].position, 0.4f).SetEase(Ease.OutBack).OnComplete(()=> {
                    if(callback != null) {
                        callback();
                    }
                });
            });
        }

        /// <summary>
        /// Hands the option switch to the selected row; the callback fires when that row reports
        /// that it has finished.
        /// </summary>
        public void ChangeHighlightOption(UIAnimComplete callback = null) {
            m_saveFilesPrefabsScript[m_selectedGameIndex % m_saveFilesPrefabsPool.Count].HighlightOTherOption(()=> {
                if(callback != null) {
                    callback();
                }
            });
            
        }

        /// <summary>
        /// Opens the confirmation with option 0 emphasised: its arrows fade in and scale to ±1, the
        /// left arrow mirrored by its negative X scale, and its text grows to 1.3. The callback is
        /// tied to the left arrow's 0.25 s scale, so it fires before the 0.6 s canvas fade
        /// completes.
        /// </summary>
        public void ShowConfirmDeleteInterface(UIAnimComplete callback) {
            m_isGoingToDelete = false;
            m_deleteGameCanvasGroup.DOFade(1, m_fadeDuration).SetEase(Ease.InQuad);
            m_rightArrowsImage[0].DOFade(1, m_changeOptionDuration).SetEase(Ease.InQuad);
            m_leftArrowsImage[0].DOFade(1, m_changeOptionDuration).SetEase(Ease.InQuad);

            m_rightArrowsRect[0].DOScaleX(1, m_changeOptionDuration).SetEase(Ease.InQuad);
            m_leftArrowsRect[0].DOScaleX(-1, m_changeOptionDuration).SetEase(Ease.InQuad).OnComplete(()=> {
                if(callback != null) {
                    callback();
                }
            });

            m_deleteGameTexts[0].DOScale(1.3f, m_changeOptionDuration).SetEase(Ease.InQuad);
        }

        /// <summary>
        /// Returns every arrow to the idle look that DeleteOrNotDelete gives the option that is not
        /// emphasised (alpha 0, ±0.825 X scale) and both texts to scale 1. The callback waits for
        /// the canvas fade, which uses m_changeOptionDuration here rather than m_fadeDuration.
        /// </summary>
        public void HideConfirmDeleteInterface(UIAnimComplete callback) {
            for(int i = 0; i < m_rightArrowsImage.Count; i ++) {
                m_rightArrowsImage[i].DOFade(0, m_changeOptionDuration).SetEase(Ease.InQuad);
                m_leftArrowsImage[i].DOFade(0, m_changeOptionDuration).SetEase(Ease.InQuad);
                m_rightArrowsRect[i].DOScaleX(0.825f, m_changeOptionDuration).SetEase(Ease.InQuad);
                m_leftArrowsRect[i].DOScaleX(-0.825f, m_changeOptionDuration).SetEase(Ease.InQuad);
            }

            m_deleteGameTexts[0].DOScale(1, m_changeOptionDuration).SetEase(Ease.InQuad);
            m_deleteGameTexts[1].DOScale(1, m_changeOptionDuration).SetEase(Ease.InQuad);
            m_deleteGameCanvasGroup.DOFade(0, m_changeOptionDuration).SetEase(Ease.InQuad).OnComplete(()=> {
                if(callback != null) {
                    callback();
                }
            });
        }

        /// <summary>
        /// Flips the emphasis between the two options. The option chosen by the flag (1 when
        /// deleting, 0 otherwise) scales to 1.3 with its arrows at ±1 and opaque, and every other
        /// option goes back to scale 1 with its arrows at ±0.825 and transparent.
        /// </summary>
        public void DeleteOrNotDelete(UIAnimComplete callback) {
            m_isGoingToDelete =  !m_isGoingToDelete;
            for(int i = 0; i < m_deleteGameTexts.Count; i ++) {
                if(m_isGoingToDelete && i == 1 || !m_isGoingToDelete && i == 0) {
                    m_deleteGameTexts[i].DOScale(1.3f, m_changeOptionDuration).SetEase(Ease.InQuad);
                    m_rightArrowsRect[i].DOScaleX(1, m_changeOptionDuration).SetEase(Ease.InQuad);
                    m_rightArrowsImage[i].DOFade(1, m_changeOptionDuration).SetEase(Ease.InQuad);

                    m_leftArrowsRect[i].DOScaleX(-1, m_changeOptionDuration).SetEase(Ease.InQuad);
                    m_leftArrowsImage[i].DOFade(1, m_changeOptionDuration).SetEase(Ease.InQuad);
                } else {
                    m_deleteGameTexts[i].DOScale(1, m_changeOptionDuration).SetEase(Ease.InQuad);
                    m_rightArrowsRect[i].DOScaleX(0.825f, m_changeOptionDuration).SetEase(Ease.InQuad);
                    m_rightArrowsImage[i].DOFade(0, m_changeOptionDuration).SetEase(Ease.InQuad);

                    m_leftArrowsRect[i].DOScaleX(-0.825f, m_changeOptionDuration).SetEase(Ease.InQuad);
                    m_leftArrowsImage[i].DOFade(0, m_changeOptionDuration).SetEase(Ease.InQuad);
                }
                // The callback runs synchronously on the last loop pass, right after the tweens
                // start rather than when they finish; with an empty text list it is not called at
                // all.
                if(i == (m_deleteGameTexts.Count - 1) && callback != null) {
                    callback();
                }
            }           
        }


        /// <summary>
        /// Deletes the selected save's row in stages: the row hides its options, plays its delete,
        /// then the two row lists are reordered and MovePrefabsToInitialPositions animates the rows
        /// into place. Removing a save shifts every later save down by one index, so the reorder
        /// moves rows around until the % Count lookup still finds the right row for each shifted
        /// save.
        /// </summary>
        public void DeleteTheSaveFile(UIAnimComplete callback) {
            m_saveFilesPrefabsScript[m_selectedGameIndex % m_saveFilesPrefabsPool.Count].HideOptions(() => { 
                m_saveFilesPrefabsScript[m_selectedGameIndex % m_saveFilesPrefabsPool.Count].DeleteFile(()=> {
                    // The index still points at the deleted save here, so its row is unhighlighted
                    // before the lists change.
                    UnhighlightFile(m_selectedGameIndex);

                    // The row to delete and its successor are captured before any RemoveAt,
                    // because each removal shifts the positions these expressions rely on.
                    RectTransform fileToRemove = m_saveFilesPrefabsPool[m_selectedGameIndex % m_saveFilesPrefabsPool.Count];
                    LoadGameIndividualFile fileScriptToRemove = m_saveFilesPrefabsScript[m_selectedGameIndex % m_saveFilesPrefabsPool.Count];
                    RectTransform recFileToRemain = m_saveFilesPrefabsPool[(m_selectedGameIndex + 1) % m_saveFilesPrefabsPool.Count];
                    LoadGameIndividualFile fileScriptToRemain = m_saveFilesPrefabsScript[(m_selectedGameIndex + 1) % m_saveFilesPrefabsPool.Count];

                    // These branches use the same tests as MovePrefabsToInitialPositions, which
                    // picks the animation for the reordered lists. This first case covers a
                    // selection among the first three saves that is not the last save.
                    if(m_selectedGameIndex < 3 && m_selectedGameIndex != m_amountOfFiles - 1) {
                        // With rows A to G and index 1, B is removed and appended, giving A, C, D,
                        // E, F, G, B: C now sits at position 1 for the save that moved into index
                        // 1, and B lands at position 6, which MovePrefabsToInitialPositions parks.
                        m_saveFilesPrefabsPool.RemoveAt(m_selectedGameIndex);
                        m_saveFilesPrefabsPool.Insert(m_saveFilesPrefabsPool.Count, fileToRemove);

                        m_saveFilesPrefabsScript.RemoveAt(m_selectedGameIndex);
                        m_saveFilesPrefabsScript.Insert(m_saveFilesPrefabsScript.Count, fileScriptToRemove);
                    } else if(m_selectedGameIndex <= m_amountOfFiles - 3) {
                        // When the selection falls on row 3 or 4, the deleted row and the row four
                        // positions on are both taken out, then the deleted row goes back four
                        // positions on and the other row two positions on. For index 3 with rows A
                        // to G, D and A are removed, D is reinserted at 0 and A at 5, giving D, B,
                        // C, E, F, A, G.
                        if((m_selectedGameIndex % m_saveFilesPrefabsPool.Count == 4 || m_selectedGameIndex % m_saveFilesPrefabsPool.Count == 3 )) {
                            RectTransform recFileToSkip = m_saveFilesPrefabsPool[(m_selectedGameIndex + 4) % m_saveFilesPrefabsPool.Count];
                            LoadGameIndividualFile fileScriptToSkip = m_saveFilesPrefabsScript[(m_selectedGameIndex + 4) % m_saveFilesPrefabsPool.Count];

                            m_saveFilesPrefabsPool.RemoveAt(m_selectedGameIndex % m_saveFilesPrefabsPool.Count);
                            m_saveFilesPrefabsScript.RemoveAt(m_selectedGameIndex % m_saveFilesPrefabsScript.Count);
                            m_saveFilesPrefabsPool.RemoveAt((m_selectedGameIndex + 4) % (m_saveFilesPrefabsPool.Count + 1));
                            m_saveFilesPrefabsScript.RemoveAt((m_selectedGameIndex + 4)% (m_saveFilesPrefabsScript.Count + 1));

                            m_saveFilesPrefabsPool.Insert((m_selectedGameIndex + 4) % (m_saveFilesPrefabsPool.Count + 2), fileToRemove);
                            m_saveFilesPrefabsScript.Insert((m_selectedGameIndex + 4) % (m_saveFilesPrefabsScript.Count + 2), fileScriptToRemove);
                            
                            m_saveFilesPrefabsPool.Insert((m_selectedGameIndex + 2) % (m_saveFilesPrefabsPool.Count + 1), recFileToSkip);
                            m_saveFilesPrefabsScript.Insert((m_selectedGameIndex + 2) % (m_saveFilesPrefabsScript.Count + 1), fileScriptToSkip);
                        } else if(m_selectedGameIndex == 5) {
                            RectTransform recFileToSkip = m_saveFilesPrefabsPool[(m_selectedGameIndex + 2) % m_saveFilesPrefabsPool.Count];
                            LoadGameIndividualFile fileScriptToSkip = m_saveFilesPrefabsScript[(m_selectedGameIndex + 2) % m_saveFilesPrefabsPool.Count];

                            m_saveFilesPrefabsPool.RemoveAt(m_selectedGameIndex % m_saveFilesPrefabsPool.Count);
                            m_saveFilesPrefabsScript.RemoveAt(m_selectedGameIndex % m_saveFilesPrefabsScript.Count);
                            m_saveFilesPrefabsPool.RemoveAt((m_selectedGameIndex + 2) % (m_saveFilesPrefabsPool.Count + 1));
                            m_saveFilesPrefabsScript.RemoveAt((m_selectedGameIndex + 2) % (m_saveFilesPrefabsScript.Count + 1));

                            m_saveFilesPrefabsPool.Insert((m_selectedGameIndex + 4) % (m_saveFilesPrefabsPool.Count + 2), fileToRemove);
                            m_saveFilesPrefabsScript.Insert((m_selectedGameIndex + 4) % (m_saveFilesPrefabsScript.Count + 2), fileScriptToRemove);

                            m_saveFilesPrefabsPool.Insert((m_selectedGameIndex + 1) % (m_saveFilesPrefabsPool.Count + 1), recFileToSkip);
                            m_saveFilesPrefabsScript.Insert((m_selectedGameIndex + 1) % (m_saveFilesPrefabsScript.Count + 1), fileScriptToSkip);
                        }
                        else if (m_selectedGameIndex == 6) {
                            // Index 6 does the same with the row one position on, which goes back
                            // in at the selection's own position: rows A to G become B, C, D, G,
                            // E, F, A.
                            RectTransform recFileToSkip = m_saveFilesPrefabsPool[(m_selectedGameIndex + 1) % m_saveFilesPrefabsPool.Count];
                            LoadGameIndividualFile fileScriptToSkip = m_saveFilesPrefabsScript[(m_selectedGameIndex + 1) % m_saveFilesPrefabsPool.Count];

                            m_saveFilesPrefabsPool.RemoveAt(m_selectedGameIndex % m_saveFilesPrefabsPool.Count);
                            m_saveFilesPrefabsScript.RemoveAt(m_selectedGameIndex % m_saveFilesPrefabsScript.Count);
                            m_saveFilesPrefabsPool.RemoveAt((m_selectedGameIndex + 1) % (m_saveFilesPrefabsPool.Count + 1));
                            m_saveFilesPrefabsScript.RemoveAt((m_selectedGameIndex + 1) % (m_saveFilesPrefabsScript.Count + 1));

                            m_saveFilesPrefabsPool.Insert((m_selectedGameIndex + 4) % (m_saveFilesPrefabsPool.Count + 2), fileToRemove);
                            m_saveFilesPrefabsScript.Insert((m_selectedGameIndex + 4) % (m_saveFilesPrefabsScript.Count + 2), fileScriptToRemove);

                            m_saveFilesPrefabsPool.Insert((m_selectedGameIndex) % (m_saveFilesPrefabsPool.Count + 1), recFileToSkip);
                            m_saveFilesPrefabsScript.Insert((m_selectedGameIndex) % (m_saveFilesPrefabsScript.Count + 1), fileScriptToSkip);
                        } else {
                            // Any other index only moves the deleted row four positions further
                            // on, wrapped by the pool size: for index 7 with rows A to G, A leaves
                            // position 0 and goes back in at 4, giving B, C, D, E, A, F, G.
                            m_saveFilesPrefabsPool.RemoveAt(m_selectedGameIndex % m_saveFilesPrefabsPool.Count);
                            m_saveFilesPrefabsScript.RemoveAt(m_selectedGameIndex % m_saveFilesPrefabsScript.Count);
                            m_saveFilesPrefabsPool.Insert((m_selectedGameIndex + 4) % (m_saveFilesPrefabsPool.Count + 1), fileToRemove);
                            m_saveFilesPrefabsScript.Insert((m_selectedGameIndex + 4) % (m_saveFilesPrefabsScript.Count + 1), fileScriptToRemove);
                        }
                        
                    } else if(m_selectedGameIndex <= m_amountOfFiles - 2) {
                        // Exactly one save follows the selection here. Past index 5 the deleted
                        // row moves two positions on, wrapped; otherwise it swaps places with the
                        // next row.
                        if(m_selectedGameIndex > 5) {
                            Debug.Log("Remove at: " + (m_selectedGameIndex % m_saveFilesPrefabsPool.Count) + " m_selectedGameIndex " + m_selectedGameIndex + " m_saveFilesPrefabsPool " + m_saveFilesPrefabsPool.Count);
                            m_saveFilesPrefabsPool.RemoveAt(m_selectedGameIndex % m_saveFilesPrefabsPool.Count);
                            m_saveFilesPrefabsScript.RemoveAt(m_selectedGameIndex % m_saveFilesPrefabsScript.Count);

                            Debug.Log("Insert at: " + ((m_selectedGameIndex + 2) % (m_saveFilesPrefabsPool.Count + 1)) + " m_saveFilesPrefabsPool " + m_saveFilesPrefabsPool.Count);
                            m_saveFilesPrefabsPool.Insert((m_selectedGameIndex + 2) % (m_saveFilesPrefabsPool.Count + 1), fileToRemove);
                            m_saveFilesPrefabsScript.Insert((m_selectedGameIndex + 2) % (m_saveFilesPrefabsScript.Count + 1), fileScriptToRemove);
                        } else {
                            
                            // Reached for indices 3 to 5, because lower ones take the first case;
                            // for index 4, rows A to G become A, B, C, D, F, E, G.
                            m_saveFilesPrefabsPool.RemoveAt(m_selectedGameIndex);
                            m_saveFilesPrefabsPool.Insert(m_selectedGameIndex + 1, fileToRemove);

                            m_saveFilesPrefabsScript.RemoveAt(m_selectedGameIndex);
                            m_saveFilesPrefabsScript.Insert(m_selectedGameIndex + 1, fileScriptToRemove);
                        }
                        
                        // With exactly eight saves, the row now after the selection is taken out
                        // again and recFileToRemain, the successor captured before any change,
                        // goes back in at the selection's position.
                        if(m_amountOfFiles == 8) {
                            m_saveFilesPrefabsPool.RemoveAt((m_selectedGameIndex + 1) % m_saveFilesPrefabsPool.Count);
                            m_saveFilesPrefabsScript.RemoveAt((m_selectedGameIndex + 1) % m_saveFilesPrefabsScript.Count);

                            m_saveFilesPrefabsPool.Insert((m_selectedGameIndex), recFileToRemain);
                            m_saveFilesPrefabsScript.Insert((m_selectedGameIndex), fileScriptToRemain);
                        }

                    }
                    else if (m_selectedGameIndex == m_amountOfFiles - 1) {
                        // Last save deleted: its row is removed and goes back in at row (file
                        // count − 5) when that is above 2, otherwise at the end. MoveFilesDown's
                        // first branch uses the same test to choose which row it parks at anchor
                        // 5.
                        m_saveFilesPrefabsPool.RemoveAt(m_selectedGameIndex  % m_saveFilesPrefabsPool.Count);
                        m_saveFilesPrefabsScript.RemoveAt(m_selectedGameIndex % m_saveFilesPrefabsScript.Count);
                       
                        if(m_amountOfFiles - 5 > 2) {
                            m_saveFilesPrefabsPool.Insert((m_amountOfFiles - 5) % (m_saveFilesPrefabsPool.Count + 1), fileToRemove);
                            m_saveFilesPrefabsScript.Insert((m_amountOfFiles - 5) % (m_saveFilesPrefabsScript.Count + 1), fileScriptToRemove);
                        } else {
                            m_saveFilesPrefabsPool.Insert((m_saveFilesPrefabsPool.Count), fileToRemove);
                            m_saveFilesPrefabsScript.Insert((m_saveFilesPrefabsScript.Count), fileScriptToRemove);
                        }              
                    }

                    // The callback runs before the highlight, so a listener sees the new selection
                    // index, possibly lowered by the move methods, before its row is highlighted.
                    MovePrefabsToInitialPositions(()=> {
                        if(callback != null) {
                            callback();
                        }
                        HighlightFile();
                    });
                });
            });
        }

        /// <summary>
        /// Removes a save without moving any rows: the selected row is unhighlighted, hides its
        /// options and plays its delete. The index is used directly, not modulo the pool size, so
        /// it has to be below the pool size.
        /// </summary>
        public void DeleteOnlySavedFile(UIAnimComplete callback) {
            UnhighlightFile(m_selectedGameIndex);

            m_saveFilesPrefabsScript[m_selectedGameIndex].HideOptions(() => {
                m_saveFilesPrefabsScript[m_selectedGameIndex].DeleteFile(() => {
                    if(callback != null) {
                        callback();
                    }
                });
            });
        }
        #endregion

        #region INDIVIDUAL METHODS
        /// <summary>
        /// Every row is first moved to the end of its parent's children in pool order, so later
        /// pool rows draw over earlier ones. Up to four saves then fly to anchors 2 to 5, with the
        /// ChangeColor value stepping 255, 200, 116 by distance from the selection, and 255 again
        /// for the row parked at anchor 5.
        /// </summary>
        void ShowGamesSaved(UIAnimComplete callback = null) {
            for (int i = 0; i < m_saveFilesPrefabsPool.Count; i ++) {
                m_saveFilesPrefabsPool[i].SetAsLastSibling();
            }
            for (int i = 0; i < 4 ; i ++) {
                if (i < m_amountOfFiles) {
                    m_saveFilesPrefabsPool[i].DOMove(m_animationPositions[i + 2].position, m_fileMovmenetSpeed).SetEase(Ease.InQuad);
                    if(i + 2 == 3) {
                        m_saveFilesPrefabsScript[i].ChangeColor(200);
                    } else if(i + 2 == 4) {
                        m_saveFilesPrefabsScript[i].ChangeColor(116);
                    } else {
                        m_saveFilesPrefabsScript[i].ChangeColor(255);
                    }
                }
                
                // The finish is scheduled on the last save or on the fourth row, whichever comes
                // first. With zero saves no row moves, but the i == 3 pass still schedules it, so
                // the show callback still fires and HighlightFile runs on row 0.
                if(i == m_amountOfFiles - 1 || i == 3) {
                    // A sequence holding only an interval serves as a timer of the move's length,
                    // since the moves themselves have no completion callback.
                    DOTween.Sequence().AppendInterval(m_fileMovmenetSpeed).AppendCallback(()=> {
                        HighlightFile();
                        if(callback != null) {
                            callback();
                        }
                    });
                    break;
                }
            }
        }

        /// <summary>
        /// Highlights the selected save's row, found with % Count.
        /// </summary>
        void HighlightFile() {
            m_saveFilesPrefabsScript[m_selectedGameIndex % m_saveFilesPrefabsPool.Count].HighlightFile();
        }

        /// <summary>
        /// Unhighlights the row of any save index; callers pass the neighbour of the selection, and
        /// the modulo wraps it into the pool.
        /// </summary>
        void UnhighlightFile(int fileIndex) {
            m_saveFilesPrefabsScript[fileIndex % m_saveFilesPrefabsPool.Count].UnhilightFile();
        }

        /// <summary>
        /// Slides the window forward to currentIndex. Below index 3, rows map straight by pool
        /// position to anchor 2 − currentIndex + i; from 3 on, saves currentIndex − 2 to
        /// currentIndex + 2 fill anchors 0 to 4. For example, currentIndex 4 with seven rows puts
        /// rows 2 to 6 on anchors 0 to 4, row 1 on anchor 6 and row 0 on anchor 5.
        /// </summary>
        void MoveFilesUp(int currentIndex, UIAnimComplete callback = null) {
            UpdateSliderPosition(currentIndex);
            // Index 0 is reached with a single save, where SelectNextFile clamps, or after
            // deleting save 0. Rows go to anchor 2 + i, limited to anchor count − 4 rows (four
            // with eight anchors); a lone save just goes to anchor 2.
            if (currentIndex == 0) {
                for (int i = 0; i < m_saveFilesPrefabsPool.Count; i++) {
                    if(i < m_amountOfFiles && m_amountOfFiles != 1 && i < m_animationPositions.Count - 4) {
                        m_saveFilesPrefabsPool[i].DOMove(m_animationPositions[2 - currentIndex + i].position, m_fileMovmenetSpeed).SetEase(Ease.InQuad);
                        // The tint follows the distance from anchor 2: 255 at 2, 200 at 1 or 3,
                        // 116 at 0 or 4; anchor 5 falls through to the 255 default.
                        if(2 - currentIndex + i == 1 || 2 - currentIndex + i == 3) {
                            m_saveFilesPrefabsScript[i].ChangeColor(200);
                        } else if (2 - currentIndex + i == 0 || 2 - currentIndex + i == 4) {
                            m_saveFilesPrefabsScript[i].ChangeColor(116);
                        } else {
                            m_saveFilesPrefabsScript[i].ChangeColor(255);
                        }
                    } else if(m_amountOfFiles == 1 && i == 0) {
                        m_saveFilesPrefabsPool[i].DOMove(m_animationPositions[2].position, m_fileMovmenetSpeed).SetEase(Ease.InQuad);
                        m_saveFilesPrefabsScript[i].ChangeColor(255);
                    }
                }
                DOTween.Sequence().AppendInterval(m_fileMovmenetSpeed).AppendCallback(()=> {
                    if(callback != null) {
                        callback();
                    }
                });
            } else if (currentIndex < 3) {
                // Indices 1 and 2 shift rows up by currentIndex anchors and move up to anchor
                // count − 2 rows, so the row reaching anchor 6 moves too: for index 1 rows 0 to 5
                // go to anchors 1 to 6, and for index 2 to anchors 0 to 5.
                for (int i = 0; i < m_saveFilesPrefabsPool.Count; i++) {
                    if (i < m_amountOfFiles && m_amountOfFiles != 1 && i < m_animationPositions.Count - 2) {
                        m_saveFilesPrefabsPool[i].DOMove(m_animationPositions[2 - currentIndex + i].position, m_fileMovmenetSpeed).SetEase(Ease.InQuad);
                        if (2 - currentIndex + i == 0 || 2 - currentIndex + i == 4) {
                            m_saveFilesPrefabsScript[i].ChangeColor(116);
                        } else if (2 - currentIndex + i == 1 || 2 - currentIndex + i == 3) {
                            m_saveFilesPrefabsScript[i].ChangeColor(200);
                        } else {
                            m_saveFilesPrefabsScript[i].ChangeColor(255);
                        }
                    }
                }
                DOTween.Sequence().AppendInterval(m_fileMovmenetSpeed).AppendCallback(()=> {
                    if(callback != null) {
                        callback();
                    }
                });
            }
            else {
                // From index 3 the loop covers the five visible saves, and the bound i < file
                // count − currentIndex + 2 stops at the last existing save. The equality tests
                // reduce to i: 116 at i 0 and 4, 200 at 1 and 3, 255 at 2.
                for (int i = 0; i < 5; i ++) {
                    if (i < m_amountOfFiles - currentIndex + 2) {
                        m_saveFilesPrefabsPool[(currentIndex + i - 2) % m_saveFilesPrefabsPool.Count].DOMove(m_animationPositions[i].position, m_fileMovmenetSpeed).SetEase(Ease.InQuad);
                        if (currentIndex - 2 == currentIndex + i - 2 || currentIndex + 2 == currentIndex + i - 2) {
                            m_saveFilesPrefabsScript[(currentIndex + i - 2) % m_saveFilesPrefabsPool.Count].ChangeColor(116);
                        } else if (currentIndex - 1 == currentIndex + i - 2 || currentIndex + 1 == currentIndex + i - 2) {
                            m_saveFilesPrefabsScript[(currentIndex + i - 2) % m_saveFilesPrefabsPool.Count].ChangeColor(200);
                        } else {
                            m_saveFilesPrefabsScript[(currentIndex + i - 2) % m_saveFilesPrefabsPool.Count].ChangeColor(255);
                        }
                    }
                }
                // The save three before the selection leaves for anchor 6 and is sent to the back
                // of the draw order; the save three after arrives at anchor 5, is brought to the
                // front, and only its move carries the callback.
                m_saveFilesPrefabsScript[(currentIndex - 3) % m_saveFilesPrefabsPool.Count].ChangeColor(116);
                m_saveFilesPrefabsPool[(currentIndex - 3) % m_saveFilesPrefabsPool.Count].DOMove(m_animationPositions[6].position, m_fileMovmenetSpeed).SetEase(Ease.InQuad).OnComplete(()=> {
                    m_saveFilesPrefabsPool[(currentIndex - 3) % m_saveFilesPrefabsPool.Count].SetAsFirstSibling();
                    m_saveFilesPrefabsScript[(currentIndex - 3) % m_saveFilesPrefabsPool.Count].SetToIdle();
                });

                m_saveFilesPrefabsScript[(currentIndex + 3) % m_saveFilesPrefabsPool.Count].ChangeColor(116);
                m_saveFilesPrefabsPool[(currentIndex + 3) % m_saveFilesPrefabsPool.Count].DOMove(m_animationPositions[5].position, m_fileMovmenetSpeed).SetEase(Ease.InQuad).OnComplete(()=> {
                    m_saveFilesPrefabsPool[(currentIndex + 3) % m_saveFilesPrefabsPool.Count].SetAsLastSibling();
                    m_saveFilesPrefabsScript[(currentIndex + 3) % m_saveFilesPrefabsPool.Count].SetToIdle();
                    if(callback != null) {
                        callback();
                    }
                });

            }
        }

        /// <summary>
        /// Slides the window backward, and also lays out the rows after the last save is deleted.
        /// </summary>
        void MoveFilesDown(int currentIndex, UIAnimComplete callback = null ) {
            UpdateSliderPosition(currentIndex);
            // Last-save branch, used when a single save is selected or after the last save is
            // deleted. The three saves before currentIndex fill anchors 0 to 2 with 116, 200, 255,
            // so the save right before the deleted one becomes the centre; negative indices are
            // skipped when fewer than three precede it.
            if(currentIndex == m_amountOfFiles -1) {

                for (int i = 0; i < 3; i ++) {
                    if((currentIndex + i  - 3) < 0) {
                        continue;
                    } 
                    m_saveFilesPrefabsPool[(currentIndex + i - 3) % m_saveFilesPrefabsPool.Count].DOMove(m_animationPositions[i].position, m_fileMovmenetSpeed).SetEase(Ease.InQuad);
                    m_saveFilesPrefabsPool[(currentIndex + i - 3) % m_saveFilesPrefabsPool.Count].SetAsLastSibling();
                    
                    if (currentIndex - 3 == currentIndex + i - 3 ) {
                        m_saveFilesPrefabsScript[(currentIndex + i - 3) % m_saveFilesPrefabsPool.Count].ChangeColor(116);
                    } else if(currentIndex - 2 == currentIndex + i - 3) {
                        m_saveFilesPrefabsScript[(currentIndex + i - 3) % m_saveFilesPrefabsPool.Count].ChangeColor(200);
                    } else {
                        m_saveFilesPrefabsScript[(currentIndex + i - 3) % m_saveFilesPrefabsPool.Count].ChangeColor(255);
                    }

                }
                // One row is parked at anchor 5 behind the others: row (file count − 5) when that
                // is above 2, otherwise the last pool row, the same positions DeleteTheSaveFile
                // uses when it reinserts a deleted last save.
                if ( m_amountOfFiles - 5 > 2) {
                    m_saveFilesPrefabsPool[(m_amountOfFiles - 5) % m_saveFilesPrefabsPool.Count].DOMove(m_animationPositions[5].position, m_fileMovmenetSpeed).SetEase(Ease.InQuad).OnComplete(()=> {
                        m_saveFilesPrefabsPool[(m_amountOfFiles - 5) % m_saveFilesPrefabsPool.Count].SetAsFirstSibling();
                        m_saveFilesPrefabsScript[(m_amountOfFiles - 5)% m_saveFilesPrefabsPool.Count].SetToIdle();
                    });
                } else {
                    m_saveFilesPrefabsPool[(m_saveFilesPrefabsPool.Count - 1)].DOMove(m_animationPositions[5].position, m_fileMovmenetSpeed).SetEase(Ease.InQuad).OnComplete(()=> {
                        m_saveFilesPrefabsPool[(m_saveFilesPrefabsPool.Count -1)].SetAsFirstSibling();
                        m_saveFilesPrefabsScript[(m_saveFilesPrefabsPool.Count -1)].SetToIdle();
                    });
                }
                

                // While the index is below pool size − 2, the last save's row is parked at anchor
                // 5 as well.
                if (currentIndex < m_saveFilesPrefabsPool.Count - 2) {
                    m_saveFilesPrefabsPool[(m_amountOfFiles - 1) % m_saveFilesPrefabsPool.Count].DOMove(m_animationPositions[5].position, m_fileMovmenetSpeed).SetEase(Ease.InQuad).OnComplete(()=> {
                        m_saveFilesPrefabsPool[(m_amountOfFiles - 1) % m_saveFilesPrefabsPool.Count].SetAsFirstSibling();
                        m_saveFilesPrefabsScript[(m_amountOfFiles -1) % m_saveFilesPrefabsPool.Count].SetToIdle();
                    });
                }

                // The selection steps back one save, never below 0, before the callback timer
                // ends, so the caller's later HighlightFile lands on the new centre.
                if (m_selectedGameIndex > 0) {
                    m_selectedGameIndex -= 1;
                }
                DOTween.Sequence().AppendInterval(m_fileMovmenetSpeed).AppendCallback(()=> {
                    if(callback != null) {
                        callback();
                    }
                });
            }
            else if(currentIndex < 3) {
                // Near the top rows map straight by pool position: at index 0 up to four rows go
                // to anchors 2 to 5, otherwise up to six go to anchor 2 − currentIndex + i. At
                // index 2, row 0 is sent to the back of the draw order so it is drawn behind the
                // others.
                for (int i = 0; i < m_saveFilesPrefabsPool.Count; i++) {
                    if (i < m_amountOfFiles && m_amountOfFiles != 1 && i < m_animationPositions.Count -1) {
                        if(currentIndex == 2) {
                            m_saveFilesPrefabsPool[0].SetAsFirstSibling();
                        }
                        if (currentIndex == 0 && i < 4) {
                            m_saveFilesPrefabsPool[i].DOMove(m_animationPositions[2 + i].position, m_fileMovmenetSpeed).SetEase(Ease.InQuad);
                        } else if (currentIndex != 0 && i < 6){
                            m_saveFilesPrefabsPool[i].DOMove(m_animationPositions[2 - currentIndex + i].position, m_fileMovmenetSpeed).SetEase(Ease.InQuad);
                        }
                        
                    } 

                    // The tint is applied to every pool row, including rows past the file count
                    // that were not moved.
                    if (2 - currentIndex + i == 1 || 2 - currentIndex + i == 3) {
                        m_saveFilesPrefabsScript[i].ChangeColor(200);
                    } else if (2 - currentIndex + i == 0 || 2 - currentIndex + i == 4) {
                        m_saveFilesPrefabsScript[i].ChangeColor(116);
                    } else {
                        m_saveFilesPrefabsScript[i].ChangeColor(255);
                    }
                    

                }
                DOTween.Sequence().AppendInterval(m_fileMovmenetSpeed).AppendCallback(()=> {
                    if(callback != null) {
                        callback();
                    }
                });
                
            }
            else {
                // Same five-save window as MoveFilesUp, but each moved row is brought to the front
                // once it arrives.
                for (int i = 0; i < 5; i++) {
                    if (i + currentIndex - 2 < m_amountOfFiles) {
                        // Copied into a local because the lambda would otherwise capture the loop
                        // variable i, which is shared across iterations, and read its final value
                        // after the loop.
                        int movedFileIndex = (currentIndex + i - 2) % m_saveFilesPrefabsPool.Count;
                        m_saveFilesPrefabsPool[(currentIndex + i - 2) % m_saveFilesPrefabsPool.Count].DOMove(m_animationPositions[i].position, m_fileMovmenetSpeed).SetEase(Ease.InQuad).OnComplete(()=> {
                            m_saveFilesPrefabsPool[movedFileIndex].SetAsLastSibling();
                        });
                       
                        if (currentIndex - 2 == currentIndex + i - 2 || currentIndex + 2 == currentIndex + i - 2) {
                            m_saveFilesPrefabsScript[(currentIndex + i - 2) % m_saveFilesPrefabsPool.Count].ChangeColor(116);
                        } else if (currentIndex - 1 == currentIndex + i - 2 || currentIndex + 1 == currentIndex + i - 2) {
                            m_saveFilesPrefabsScript[(currentIndex + i - 2) % m_saveFilesPrefabsPool.Count].ChangeColor(200);
                        } else {
                            m_saveFilesPrefabsScript[(currentIndex + i - 2) % m_saveFilesPrefabsPool.Count].ChangeColor(255);
                        }
                    }
                }
                

                // Parked rows: the save three after goes to anchor 5 and the save three before to
                // anchor 6 at the back of the draw order; the callback hangs on that second move.
                m_saveFilesPrefabsScript[(currentIndex + 3) % m_saveFilesPrefabsPool.Count].ChangeColor(116);
                m_saveFilesPrefabsPool[(currentIndex + 3) % m_saveFilesPrefabsPool.Count].DOMove(m_animationPositions[5].position, m_fileMovmenetSpeed).SetEase(Ease.InQuad).OnComplete(()=> {
                    m_saveFilesPrefabsPool[(currentIndex + 3) % m_saveFilesPrefabsPool.Count].SetAsLastSibling();
                    m_saveFilesPrefabsScript[(currentIndex + 3) % m_saveFilesPrefabsPool.Count].SetToIdle();
                });

                m_saveFilesPrefabsScript[(currentIndex - 3) % m_saveFilesPrefabsPool.Count].ChangeColor(116);
                m_saveFilesPrefabsPool[(currentIndex - 3) % m_saveFilesPrefabsPool.Count].DOMove(m_animationPositions[6].position, m_fileMovmenetSpeed).SetEase(Ease.InQuad).OnComplete(()=> {
                    m_saveFilesPrefabsPool[(currentIndex - 3) % m_saveFilesPrefabsPool.Count].SetAsFirstSibling();
                    m_saveFilesPrefabsScript[(currentIndex - 3) % m_saveFilesPrefabsPool.Count].SetToIdle();
                    
                   
                    if(callback != null) {
                        callback();
                    }
                });
            }
        }

        /// <summary>
        /// Picks the post-delete animation with the same tests DeleteTheSaveFile used to reorder
        /// the lists, on the file count from before the delete: first three saves but not the last,
        /// second to last, last, or in between.
        /// </summary>
        void MovePrefabsToInitialPositions(UIAnimComplete callback) {
            if (m_selectedGameIndex < 3 && m_selectedGameIndex != m_amountOfFiles -1) {
                
                // Only this branch lowers the count here, so MoveFilesUp lays out one save fewer
                // while the selection index stays put and now names the save that moved up into
                // it.
                m_amountOfFiles --;
                MoveFilesUp(m_selectedGameIndex, callback);

                // After the first-case reorder the deleted row sits at position 6, so it is parked
                // at anchor 6 and set idle.
                m_saveFilesPrefabsPool[6].DOMove(m_animationPositions[6].position, m_fileMovmenetSpeed).SetEase(Ease.InQuad).OnComplete(()=> {
                    m_saveFilesPrefabsPool[6].SetAsLastSibling();
                    m_saveFilesPrefabsScript[6].SetToIdle();
                });
                

            } else if(m_selectedGameIndex == m_amountOfFiles - 2) {
                
                MoveFilesDownWhenDeleting(m_selectedGameIndex, callback);


            }else if(m_selectedGameIndex == m_amountOfFiles - 1) {
                MoveFilesDown(m_selectedGameIndex, callback);
            }
            else {
                MoveFilesWhenDeletingBetween(m_selectedGameIndex, ()=> {
                    if (callback != null) {
                        callback();
                    }
                });
            }
            
        }

        /// <summary>
        /// Animation for deleting the second-to-last save. It is reached only with currentIndex of
        /// 3 or more, because lower indices take the first branch of MovePrefabsToInitialPositions,
        /// so currentIndex − 3 is never negative. The three saves before the deleted one fill
        /// anchors 0 to 2, which leaves the save before it in the centre.
        /// </summary>
        void MoveFilesDownWhenDeleting(int currentIndex, UIAnimComplete callback = null) {
            for (int i = 0; i < 3; i++) {
                m_saveFilesPrefabsPool[(currentIndex + i - 3) % m_saveFilesPrefabsPool.Count].DOMove(m_animationPositions[i].position, m_fileMovmenetSpeed).SetEase(Ease.InQuad);
                if (currentIndex - 3 == currentIndex + i - 3) {
                    m_saveFilesPrefabsScript[(currentIndex + i - 3) % m_saveFilesPrefabsPool.Count].ChangeColor(116);
                    m_saveFilesPrefabsPool[(currentIndex + i - 3) % m_saveFilesPrefabsPool.Count].SetAsFirstSibling();
                } else if (currentIndex - 2 == currentIndex + i - 3) {
                    m_saveFilesPrefabsScript[(currentIndex + i - 3) % m_saveFilesPrefabsPool.Count].ChangeColor(200);
                } else {
                    m_saveFilesPrefabsScript[(currentIndex + i - 3) % m_saveFilesPrefabsPool.Count].ChangeColor(255);
                }
            }
            // Up to index 6 the row one after the deleted index is parked at anchor 6; past it the
            // row two after is parked instead, and the callback waits for that move.
            if (currentIndex <= 6) {
                m_saveFilesPrefabsScript[(currentIndex + 1) % m_saveFilesPrefabsPool.Count].ChangeColor(116);
                m_saveFilesPrefabsPool[(currentIndex + 1) % m_saveFilesPrefabsPool.Count].DOMove(m_animationPositions[6].position, m_fileMovmenetSpeed).SetEase(Ease.InQuad).OnComplete(()=> {
                    m_saveFilesPrefabsScript[(currentIndex + 1) % m_saveFilesPrefabsPool.Count].SetToIdle();
                    m_saveFilesPrefabsPool[(currentIndex + 2) % m_saveFilesPrefabsPool.Count].SetAsFirstSibling();
                    if (callback != null) {
                        callback();
                    }
                });
                
            } else {
                m_saveFilesPrefabsScript[(currentIndex + 2) % m_saveFilesPrefabsPool.Count].ChangeColor(116);
                m_saveFilesPrefabsPool[(currentIndex + 2) % m_saveFilesPrefabsPool.Count].DOMove(m_animationPositions[6].position, m_fileMovmenetSpeed).SetEase(Ease.InQuad).OnComplete(()=> {
                    m_saveFilesPrefabsScript[(currentIndex + 2) % m_saveFilesPrefabsPool.Count].SetToIdle();
                    m_saveFilesPrefabsPool[(currentIndex + 2) % m_saveFilesPrefabsPool.Count].SetAsFirstSibling();
                    if (callback != null) {
                        callback();
                    }
                });
            }
            // The selection moves back synchronously, before the tweens finish, so the later
            // HighlightFile lands on the save before the deleted one.
            m_selectedGameIndex -= 1;
        }

         /// <summary>
         /// Animation for deleting a save that has at least two saves after it, at index 3 or more.
         /// Rows for saves currentIndex − 2 to currentIndex + 3 go to anchors 0 to 5, except anchor
         /// 4 when exactly three saves started at currentIndex. The row three before goes to anchor
         /// 6, and the callback waits for that move.
         /// </summary>
         void MoveFilesWhenDeletingBetween(int currentIndex, UIAnimComplete callback = null) {
            for(int i = 0; i < 6; i ++) {
                if (m_amountOfFiles - currentIndex == 3 && i == 4) {
                    continue;
                }
                m_saveFilesPrefabsPool[(currentIndex - 2 + i) % m_saveFilesPrefabsPool.Count].DOMove(m_animationPositions[i].position, m_fileMovmenetSpeed).SetEase(Ease.InQuad);
            }
            m_saveFilesPrefabsPool[(currentIndex - 3)  % m_saveFilesPrefabsPool.Count].DOMove(m_animationPositions[6].position, m_fileMovmenetSpeed).SetEase(Ease.InQuad).OnComplete(()=> {
                m_saveFilesPrefabsPool[(currentIndex + 3) % m_saveFilesPrefabsPool.Count].SetAsLastSibling();
                m_saveFilesPrefabsScript[(currentIndex - 3) % m_saveFilesPrefabsPool.Count].SetToIdle();
                m_saveFilesPrefabsScript[(currentIndex + 3) % m_saveFilesPrefabsPool.Count].SetToIdle();
                if(callback != null) {
                    callback();
                }
            });

            // Tints follow the distance from the centred index: 255 at it, 200 one away, 116 two
            // away.
            m_saveFilesPrefabsScript[(currentIndex - 2) % m_saveFilesPrefabsPool.Count].ChangeColor(116);
            m_saveFilesPrefabsScript[(currentIndex + 2) % m_saveFilesPrefabsPool.Count].ChangeColor(116);
            m_saveFilesPrefabsScript[(currentIndex + 1) % m_saveFilesPrefabsPool.Count].ChangeColor(200);
            m_saveFilesPrefabsScript[(currentIndex - 1) % m_saveFilesPrefabsPool.Count].ChangeColor(200);
            m_saveFilesPrefabsScript[currentIndex % m_saveFilesPrefabsPool.Count].ChangeColor(255);

            // Each SetAsLastSibling call places a row above the previous one, so the rows end up
            // drawn in save order with currentIndex + 2 on top.
            m_saveFilesPrefabsPool[(currentIndex - 3) % m_saveFilesPrefabsPool.Count].SetAsLastSibling();
            m_saveFilesPrefabsPool[(currentIndex - 2) % m_saveFilesPrefabsPool.Count].SetAsLastSibling();
            m_saveFilesPrefabsPool[(currentIndex - 1) % m_saveFilesPrefabsPool.Count].SetAsLastSibling();
            m_saveFilesPrefabsPool[currentIndex % m_saveFilesPrefabsPool.Count].SetAsLastSibling();
            m_saveFilesPrefabsPool[(currentIndex + 1) % m_saveFilesPrefabsPool.Count].SetAsLastSibling();
            m_saveFilesPrefabsPool[(currentIndex + 2) % m_saveFilesPrefabsPool.Count].SetAsLastSibling();
        }

        /// <summary>
        /// Tweens the scrollbar to currentIndex / (file count − 1) over m_fileMovmenetSpeed; for
        /// example, index 2 of 5 saves gives 0.5. A single save would divide by zero, so the value
        /// is set straight to 0 instead.
        /// </summary>
        void UpdateSliderPosition(float currentIndex) {
            if(m_amountOfFiles == 1) {
                m_scrollbarFiles.value = 0;
            } else {
                DOTween.To(()=> m_scrollbarFiles.value, x=> m_scrollbarFiles.value = x,currentIndex/(m_amountOfFiles - 1), m_fileMovmenetSpeed);
            }
        }
        
        /// <summary>
        /// Hides both canvas groups and makes every arrow transparent while keeping its RGB, so the
        /// later DOFade calls only need to raise the alpha.
        /// </summary>
        void Init() {
            m_baseFolderCanvasGroup.alpha = 0;
            m_deleteGameCanvasGroup.alpha = 0;
            for (int i = 0;  i < m_rightArrowsImage.Count;  i ++) {
                m_rightArrowsImage[i].color = new Color(m_rightArrowsImage[i].color.r, m_rightArrowsImage[i].color.g, m_rightArrowsImage[i].color.b, 0);
                m_leftArrowsImage[i].color = new Color(m_leftArrowsImage[i].color.r, m_leftArrowsImage[i].color.g, m_leftArrowsImage[i].color.b, 0);
            }
        }
        #endregion

        #region HELPER ENUMERATORS
        /// <summary>
        /// Values stored in m_loadGameViewState.
        /// </summary>
        enum LoadGameViewState {HIDDEN, SHOWN};
        #endregion
    }
}
