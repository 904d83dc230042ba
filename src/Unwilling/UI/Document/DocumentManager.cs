/*
 * ShowDocument resets the state, fades the background in, and only in that fade's completion loads
 * pages, music and the first page's text. The document image then fades in, and its completion
 * sets IMAGE, which is when Update starts reading input. m_docState works as an input lock: it is
 * set to IDLE before every fade and put back in the fade's completion callback. Update reads no
 * input while the UIManager is paused or on the frame after, then passes control to
 * UpdateDocState. HideDocument stops the music, fades out, restores the free-roam HUD and runs the
 * stored callback.
 */
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;
using Unwilling.Audio;
using Unwilling.Character;
using Unwilling.Environment;
using Unwilling.Hud;
using Unwilling.Ink;
using Unwilling.Input;
using Unwilling.ScriptableObjects;
using Unwilling.Utils;
using static Unwilling.UI.UIExtensions;

namespace Unwilling.UI.Document
{
    /// <summary>
    /// Shows an image document (a letter, a poster...) page by page: its sprites from the DocumentDataSO (the
    /// player's gender picks the variant), its music, and each page's text from the Ink knot
    /// "documentName_PAGEn" (n from 0). Left/Right turn the pages, Y shows or hides the text, A or B close it.
    /// The first document that the player reads shows the document help (PlayerPrefs "DocumentTutorial").
    /// </summary>
    public class DocumentManager : MonoBehaviour
    {
        private const string DocumentTutorialKey = "DocumentTutorial";

        /// <summary>
        /// Set by ShowDocument and run when HideDocument's background fade ends; a new ShowDocument
        /// replaces it.
        /// </summary>
        private UIAnimComplete m_docClosedCallback;

        #region Variables

        [SerializeField]
        private Image m_docImage;

        [SerializeField]
        private Image m_bgImage;

        [SerializeField]
        private DocumentScrollText m_documentScrollText;

        [SerializeField]
        private DocumentDataSO m_documentData;

        [SerializeField]
        [EventRef]
        private string m_openDocumentInterfaceSound;

        [SerializeField]
        [EventRef]
        private string m_closeDocumentInterfaceSound;

        [SerializeField]
        [EventRef]
        private string m_movePageSound;

        private float m_fadeDuration = 0.7f;
        /// <summary>
        /// A page turn takes two such halves, 0.4 s in total.
        /// </summary>
        private float m_pageFadeDuration = 0.2f;

        /// <summary>
        /// While IDLE, UpdateDocState reads no input; fades keep it there until their completion.
        /// </summary>
        private DocumentState m_docState = DocumentState.IDLE;
        private List<Sprite> m_pages = new List<Sprite>();
        /// <summary>
        /// Zero-based index into m_pages, also the n of the knot "documentName_PAGEn".
        /// </summary>
        private int m_currentDocumentPage;
        private string m_currentDocumentName = string.Empty;
        private string m_currentDocumentMusic = string.Empty;
        /// <summary>
        /// Stays set during the pause so that one more frame is skipped after it ends.
        /// </summary>
        private bool m_wasPaused;

        #endregion

        private void Awake()
        {
            // The background keeps its colour with zero alpha; the document image gets transparent
            // white so sprites show untinted once faded in.
            m_bgImage.color = new Color(m_bgImage.color.r, m_bgImage.color.g, m_bgImage.color.b, 0f);
            m_docImage.color = new Color(1f, 1f, 1f, 0f);
        }

        private void Update()
        {
            // The key that closes the help or the pause is not read here too
            if (Singleton<UIManager>.Instance.State == UIManager.UIState.PAUSE)
            {
                m_wasPaused = true;
                return;
            }
            // Cleared here, so exactly one frame is skipped and the next frame reads input.
            if (m_wasPaused)
            {
                m_wasPaused = false;
                return;
            }
            UpdateDocState();
        }

        #region Public Functions

        public void ShowDocument(string documentName, UIAnimComplete callback = null)
        {
            m_docClosedCallback = callback;
            // No input is read until the image has faded in.
            m_docState = DocumentState.IDLE;
            m_currentDocumentName = documentName;
            m_currentDocumentPage = 0;

            // The flag is written at once, so only the first call ever sees 0, even if that
            // document turns out not to exist.
            bool showHelp = PlayerPrefs.GetInt(DocumentTutorialKey, 0) == 0;
            if (showHelp)
            {
                PlayerPrefs.SetInt(DocumentTutorialKey, 1);
            }

            RuntimeManager.PlayOneShot(m_openDocumentInterfaceSound);

            m_bgImage.DOFade(1f, 0.3f).SetEase(Ease.InOutSine).OnComplete(() =>
            {
                // An unknown name closes the document at once, which also runs the caller's
                // callback.
                if (!m_documentData.DocData.Exists(x => x.documentName == documentName))
                {
                    Debug.LogError("No document with '" + documentName + "' name has been found in the Data " + m_documentData.DocData.Count + ".");
                    HideDocument();
                    return;
                }

                m_pages = m_documentData.GetDocumentSpriteListFromName(documentName);
                m_currentDocumentMusic = m_documentData.GetDocumentMusicFromName(documentName);
                Singleton<AudioController>.Instance.CreateUncontrolledEvent(m_currentDocumentMusic);

                // With no sprites, CheckPageInput can't turn pages, since Count - 1 is -1.
                m_docImage.sprite = m_pages.Count > 0 ? m_pages[0] : null;
                m_documentScrollText.ChangeTextTo(GetPageText());

                HudButtons.EvShowHud();
                HudButtons.EvSetDocumentHud();

                m_docImage.DOFade(1f, m_fadeDuration).OnComplete(() =>
                {
                    // Input starts only once the image is fully visible; the help, if due, shows
                    // at that moment.
                    m_docState = DocumentState.IMAGE;
                    if (showHelp)
                    {
                        Singleton<UIManager>.Instance.ShowDocumentHelp(Singleton<PlayerController>.Instance);
                    }
                });
            });
        }

        #endregion

        #region Private Functions

        private void UpdateDocState()
        {
            switch (m_docState)
            {
                case DocumentState.IDLE:
                    break;
                case DocumentState.IMAGE:
                    // Y is checked first, so Y with A held opens the text. A closes only from
                    // IMAGE; in DESCRIPTION, B and Y both hide the text.
                    if (InputRewiredManager.Instance.Y_ButtonPressed)
                    {
                        ShowDescription();
                    }
                    else if (InputRewiredManager.Instance.A_ButtonPressed || InputRewiredManager.Instance.B_ButtonPressed)
                    {
                        HideDocument();
                    }
                    else
                    {
                        CheckPageInput();
                    }
                    break;
                case DocumentState.DESCRIPTION:
                    if (InputRewiredManager.Instance.B_ButtonPressed || InputRewiredManager.Instance.Y_ButtonPressed)
                    {
                        HideDescription();
                    }
                    else
                    {
                        CheckPageInput();
                    }
                    break;
            }
        }

        private void CheckPageInput()
        {
            // Keeps the page within 0..Count-1; with 3 pages, Right on page 2 does nothing. Right
            // wins if both are held.
            if (InputRewiredManager.Instance.Right_KeyPressed && m_currentDocumentPage < m_pages.Count - 1)
            {
                ChangePage(m_currentDocumentPage + 1);
            }
            else if (InputRewiredManager.Instance.Left_KeyPressed && m_currentDocumentPage > 0)
            {
                ChangePage(m_currentDocumentPage - 1);
            }
        }

        private void ChangePage(int page)
        {
            // The current state is restored after the fade, so the text panel's state survives a
            // page turn.
            DocumentState state = m_docState;
            m_docState = DocumentState.IDLE;
            m_currentDocumentPage = page;
            RuntimeManager.PlayOneShot(m_movePageSound);

            // The text changes at once, while the sprite swaps at the faded-out midpoint.
            m_documentScrollText.ChangeTextTo(GetPageText());
            m_docImage.DOFade(0f, m_pageFadeDuration).OnComplete(() =>
            {
                // Uses the captured page, not the field.
                m_docImage.sprite = m_pages[page];
                m_docImage.DOFade(1f, m_pageFadeDuration).OnComplete(() =>
                {
                    m_docState = state;
                });
            });
        }

        private void ShowDescription()
        {
            m_docState = DocumentState.IDLE;
            m_documentScrollText.ShowScrollText(() =>
            {
                // DESCRIPTION is set only after the scroll text has fully shown.
                m_docState = DocumentState.DESCRIPTION;
            });
        }

        private void HideDescription()
        {
            m_docState = DocumentState.IDLE;
            m_documentScrollText.HideScrollText(() =>
            {
                m_docState = DocumentState.IMAGE;
            });
        }

        private void HideDocument()
        {
            // The state stays IDLE until the next ShowDocument.
            m_docState = DocumentState.IDLE;
            RuntimeManager.PlayOneShot(m_closeDocumentInterfaceSound);

            // Clearing the name means the music is stopped at most once per showing.
            if (!string.IsNullOrEmpty(m_currentDocumentMusic))
            {
                Singleton<AudioController>.Instance.StopEventWithName(m_currentDocumentMusic);
                m_currentDocumentMusic = string.Empty;
            }

            // The image fade has no callback; completion is tied to the background fade of the
            // same length.
            m_docImage.DOFade(0f, m_fadeDuration);
            m_bgImage.DOFade(0f, m_fadeDuration).OnComplete(() =>
            {
                HudButtons.EvSetFreeRoamHud();
                m_docClosedCallback?.Invoke();
            });
        }

        /// <summary>
        /// The current page's text: the lines of its Ink knot, empty when the story has none.
        /// </summary>
        private string GetPageText()
        {
            // Page 2 of a document named X reads the knot "X_PAGE2".
            string pageText = Singleton<InkManager>.Instance.GetFirstStringFromKnot(m_currentDocumentName + "_PAGE" + m_currentDocumentPage);
            // Both null and the literal string "null" give empty text; any other text is trimmed.
            return pageText == null || pageText == "null" ? string.Empty : pageText.Trim();
        }

        #endregion

        private enum DocumentState { IDLE, IMAGE, DESCRIPTION }
    }
}
