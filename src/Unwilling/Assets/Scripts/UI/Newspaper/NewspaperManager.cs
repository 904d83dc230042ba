/*
 * Shows a multi-page document over the scene. ShowNewspaper fades in a backdrop, finds the named
 * entry in m_documentData and picks each page's sprite; some names switch to alternative sprites
 * based on the player flag or Ink variables. It then fades the pages in and loads the current
 * page's Ink text into the scroll panel. Update runs a small NewspaperState machine that reads
 * input only in IMAGE or DESCRIPTION and ignores it in IDLE during transitions. Page turns fire
 * Animator triggers and register AnimationFinished with NewspaperObject; a press during a running
 * turn is buffered and replayed when that callback arrives.
 */
using DG.Tweening;
using FMODUnity;
using System.Collections.Generic;
using Unwilling.Environment;
using Unwilling.Input;
using Unwilling.Ink;
using Unwilling.Save;
using Unwilling.ScriptableObjects;
using Unwilling.UI.Commerce;
using Unwilling.Utils;
using UnityEngine;
using UnityEngine.UI;
using static Unwilling.UI.UIExtensions;

namespace Unwilling.UI.Newspaper
{
  public class NewspaperManager : MonoBehaviour
  {
    /// <summary>
    /// Callback passed to ShowNewspaper, may be null; HideDocument invokes it only after the
    /// backdrop has faded out.
    /// </summary>
    private UIAnimComplete newsClosedCallback;

    [SerializeField]
    private Image m_docImage;

    [SerializeField]
    private Image m_bgImage;

    [SerializeField]
    private NewspaperObject m_newspaperObject;

    /// <summary>
    /// Page images indexed by page number; ShowNewspaper writes index j for each sprite, so this
    /// list must hold at least as many entries as the longest document's sprite list.
    /// </summary>
    [SerializeField]
    private List<Image> m_newspaperPagesImages = new List<Image>();

    [SerializeField]
    private Animator m_newspaperAnimator;

    [SerializeField]
    private DocumentScrollText m_documentScrollText;

    [SerializeField]
    private DocumentDataSO m_documentData;

    /// <summary>
    /// Price texts faded together with the pages; ShowNewspaper writes only to odd indices 1, 3,
    /// ... 19, so ten items need at least 20 entries.
    /// </summary>
    [SerializeField]
    private List<Text> m_itemsPrices = new List<Text>();

    /// <summary>
    /// Ten localized labels whose keys are set to "GAME_COMMERCE_ITEM_" followed by each priced
    /// item's objectName.
    /// </summary>
    [SerializeField]
    private List<Polyglot.LocalizedText> m_itemNames = new List<Polyglot.LocalizedText>();

    [SerializeField]
    [EventRef]
    private string m_openDocumentInterfaceSound;

    [SerializeField]
    [EventRef]
    private string m_closeDocumentInterfaceSound;

    [SerializeField]
    [EventRef]
    private string m_movePageSound;

    private float m_movementSpeed = 0.5f;

    /// <summary>
    /// Gates UpdateDocState: IDLE ignores input, IMAGE handles description, close and page keys,
    /// and DESCRIPTION handles closing the text panel and page keys.
    /// </summary>
    private NewspaperState m_docState;

    /// <summary>
    /// Zero-based page on screen, also used in the Ink knot name, e.g. page 1 of "journal_dia_2"
    /// reads knot "journal_dia_2_PAGE1".
    /// </summary>
    private int m_currentDocumentPage = 0;

    /// <summary>
    /// Sprite count of the open document; turns are allowed only when it is above 1, and the
    /// page-change methods use it to tell a two-page cycle from a three-page one.
    /// </summary>
    private int m_currentDocumentImagesAmount = 0;

    /// <summary>
    /// At most one pending "right" or "left" press captured while a turn animates; empty means
    /// nothing is queued.
    /// </summary>
    private string m_keyToBuffer = string.Empty;

    private string m_currentDocumentName = string.Empty;

    /// <summary>
    /// True from the start of a page turn until AnimationFinished runs.
    /// </summary>
    private bool m_isAnimationRuning = false;

    private float m_fadeDuration = 0.7f;

    private void Awake()
    {
      Init();
    }

    private void Update()
    {
      UpdateDocState();
    }

    /// <summary>
    /// Page and animation flag are reset before the fade so every document opens on page 0. Lookup
    /// and setup run only after the 0.3 s backdrop fade, and m_docState becomes IMAGE only when the
    /// last page's fade completes.
    /// </summary>
    public void ShowNewspaper(string docName, UIAnimComplete callback = null)
    {
      newsClosedCallback = callback;
      m_currentDocumentPage = 0;
      m_isAnimationRuning = false;
      RuntimeManager.PlayOneShot(m_openDocumentInterfaceSound);

      m_bgImage.DOFade(1f, 0.3f).SetEase(Ease.InOutSine).OnComplete(() =>
      {
        for (int i = 0; i < m_documentData.DocData.Count; i++)
        {
          if (m_documentData.DocData[i].documentName == docName)
          {
            DocumentDataSO.DocumentData docData = m_documentData.DocData[i];
            // Page count comes from the main sprite list; the alternative list is read with the
            // same j, so for names that use it it must be at least as long.
            m_currentDocumentImagesAmount = docData.multipleDocumentSprites.Count;
            m_currentDocumentName = docName;

            for (int j = 0; j < docData.multipleDocumentSprites.Count; j++)
            {
              // Per-name sprite choice: "journal_dia_1" uses the alternative sprites when
              // IsPlayerMale is true and leaves the image unchanged if that list is empty. The
              // other listed names compare Ink variables as strings, e.g. "journal_dia_5" shows
              // the main sprite only when "myles_distraer" equals "completado". Unlisted names
              // always take the main sprite.
              switch(m_currentDocumentName)
              {
                case "journal_dia_1":
                  if (!Singleton<SaveGameManager>.Instance.IsPlayerMale)
                  {
                    m_newspaperPagesImages[j].sprite = docData.multipleDocumentSprites[j];
                  }
                  else
                  {
                    if (docData.alternativeMultipleDocumentSprites.Count > 0)
                    {
                      m_newspaperPagesImages[j].sprite = docData.alternativeMultipleDocumentSprites[j];
                    }
                  }
                  break;
                case "journal_dia_2":
                  // The condition here is the reverse of the later cases: the main sprite is used
                  // for any value of "dana_bienvenida_progreso" except "blank".
                  if (Singleton<InkManager>.Instance.GetVarState("dana_bienvenida_progreso").ToString() != "blank")
                    m_newspaperPagesImages[j].sprite = docData.multipleDocumentSprites[j];
                  else
                    m_newspaperPagesImages[j].sprite = docData.alternativeMultipleDocumentSprites[j];
                  break;
                case "journal_dia_5":
                  if (Singleton<InkManager>.Instance.GetVarState("myles_distraer").ToString() == "completado")
                  {
                    m_newspaperPagesImages[j].sprite = docData.multipleDocumentSprites[j];
                  }
                  else
                  {
                    m_newspaperPagesImages[j].sprite = docData.alternativeMultipleDocumentSprites[j];
                  }
                  break;
                case "journal_dia_6":
                  if (Singleton<InkManager>.Instance.GetVarState("myles_petardos").ToString() == "completado")
                  {
                    m_newspaperPagesImages[j].sprite = docData.multipleDocumentSprites[j];
                  }
                  else
                  {
                    m_newspaperPagesImages[j].sprite = docData.alternativeMultipleDocumentSprites[j];
                  }
                  break;
                case "union_dia_6":
                  if (Singleton<InkManager>.Instance.GetVarState("myles_petardos").ToString() == "completado")
                  {
                    m_newspaperPagesImages[j].sprite = docData.multipleDocumentSprites[j];
                  }
                  else
                  {
                    m_newspaperPagesImages[j].sprite = docData.alternativeMultipleDocumentSprites[j];
                  }
                  break;
                default:
                  m_newspaperPagesImages[j].sprite = docData.multipleDocumentSprites[j];
                  break;
              }

              // Only the last page's fade carries the completion that enables input, so a one-page
              // document switches state after its single fade.
              if (j == docData.multipleDocumentSprites.Count - 1)
              {
                m_newspaperPagesImages[j].DOFade(1f, m_fadeDuration).OnComplete(() => {
                  m_docState = NewspaperState.IMAGE;
                });
              }
              else
              {
                m_newspaperPagesImages[j].DOFade(1f, m_fadeDuration);               
              }
              
              // The price table is filled only when the document has a third page, i.e. when j
              // reaches 2.
              if (j == 2)
              {
                // The document name's last character selects the day index into
                // PriceForItemsEveryday. TryParse yields 0 when it is not a digit, so
                // "journal_dia_6" reads index 6 while a name ending in a letter reads index 0.
                var docSpriteNum = short.Parse("0");
                short.TryParse(docName[docName.Length - 1].ToString(), out docSpriteNum);

                for (int k = 0; k < m_itemsPrices.Count; k++)
                {
                  m_itemsPrices[k].DOFade(1f, m_fadeDuration);
                }

                // Assumes the day's objectsToCheckPrice has at least ten entries. Item k's price
                // goes to text 2k+1, e.g. item 3 to index 7, rounded to a whole number by "F0"
                // with " £" appended.
                for (int k = 0; k < 10; k++)
                {
                  var bubleName = "GAME_COMMERCE_ITEM_";
                  var itemItemName = Singleton<CommerceModel>.Instance.PriceForItemsEveryday[docSpriteNum].objectsToCheckPrice[k].objectName;
                  m_itemNames[k].Key = bubleName + itemItemName;

                  m_itemsPrices[k * 2 + 1].text = Singleton<CommerceModel>.Instance.PriceForItemsEveryday[docSpriteNum].objectsToCheckPrice[k].buyValue.ToString("F0") + " £";
                }
              }
            }

            // Loads the Ink text for page 0; only one trailing newline is stripped before the text
            // reaches the scroll panel.
            Singleton<InkManager>.Instance.GoToKnot(docName + "_PAGE" + m_currentDocumentPage.ToString());

            string docScrollText = Singleton<InkManager>.Instance.GetNextStoryText();
            if (docScrollText.EndsWith("\n"))
            {
              docScrollText = docScrollText.Remove(docScrollText.Length - 1);
            }

            m_documentScrollText.ChangeTextTo(docScrollText);

            // Switches the HUD to its document layout; HideDocument restores the free-roam layout.
            Hud.HudButtons.EvShowHud();
            Hud.HudButtons.EvSetDocumentHud();

            // Returning skips the error log below, which runs only when no entry matched; in that
            // case m_docState is left as it was.
            return;
          }
        }
        Debug.LogError("No document with '" + docName + "' name has been found in the Data " + m_documentData.DocData.Count + ".");
      });
    }

    /// <summary>
    /// Called through the NewspaperObject callback when a turn animation ends. Clearing the flag
    /// first lets a buffered press start the next turn at once. The buffer is emptied after that
    /// replay, so at most one queued press is ever kept.
    /// </summary>
    public void AnimationFinished()
    {
      m_isAnimationRuning = false;

      if (m_keyToBuffer != string.Empty)
      {
        switch (m_keyToBuffer)
        {
          case "right":
            ChangeNextPage();
            break;
          case "left":
            ChangePreviousPage();
            break;
          default:
            break;
        }
        m_keyToBuffer = string.Empty;
      }
    }

    /// <summary>
    /// IDLE is set first so no input is read during the fade-out. The backdrop fades over 0.7 s,
    /// slower than the 0.3 s fade-in. The close trigger, free-roam HUD and callback wait for that
    /// fade to complete.
    /// </summary>
    private void HideDocument()
    {
      m_docState = NewspaperState.IDLE;
      RuntimeManager.PlayOneShot(m_closeDocumentInterfaceSound);

      for(int i = 0; i < m_newspaperPagesImages.Count; i++)
      {
          m_newspaperPagesImages[i].DOFade(0f, m_fadeDuration);
      }

      for(int k = 0; k < m_itemsPrices.Count; k++)
      {
          m_itemsPrices[k].DOFade(0f, m_fadeDuration);
      }

      m_bgImage.DOFade(0f, m_fadeDuration).OnComplete(() =>
      {
        m_newspaperAnimator.SetTrigger("CloseNewspaper");
        Hud.HudButtons.EvSetFreeRoamHud();

        if (newsClosedCallback != null)
        {
          newsClosedCallback();
        }
      });
    }

    /// <summary>
    /// Runs every frame. The branches are exclusive, so at most one action per frame, and Y is
    /// checked before A/B close. Right and left stay within page 0 and the last page, so with 3
    /// pages right works only from pages 0 and 1.
    /// </summary>
    private void UpdateDocState()
    {
      switch (m_docState)
      {
        case NewspaperState.IDLE:
          break;
        case NewspaperState.IMAGE:
          if (InputRewiredManager.Instance.Y_ButtonPressed)
          {
            ShowDescription();
          }
          else if (InputRewiredManager.Instance.A_ButtonPressed || InputRewiredManager.Instance.B_ButtonPressed)
          {
            HideDocument();
          }
          else if (InputRewiredManager.Instance.Right_KeyPressed && m_currentDocumentImagesAmount > 1 && m_currentDocumentPage < m_currentDocumentImagesAmount - 1)
          {
            ChangeNextPage();
          }
          else if (InputRewiredManager.Instance.Left_KeyPressed && m_currentDocumentImagesAmount > 1 && m_currentDocumentPage > 0)
          {
            ChangePreviousPage();
          }
          break;
        case NewspaperState.DESCRIPTION:
          // In DESCRIPTION, Y closes the panel just as B does; A has no effect here.
          if (InputRewiredManager.Instance.B_ButtonPressed || InputRewiredManager.Instance.Y_ButtonPressed)
          {
            HideDescription();
          }
          else if (InputRewiredManager.Instance.Right_KeyPressed && m_currentDocumentImagesAmount > 1 && m_currentDocumentPage < m_currentDocumentImagesAmount - 1)
          {
            ChangeNextPage();
          }
          else if (InputRewiredManager.Instance.Left_KeyPressed && m_currentDocumentImagesAmount > 1 && m_currentDocumentPage > 0)
          {
            ChangePreviousPage();
          }
          break;
      }  
    }

    /// <summary>
    /// IDLE while the scroll panel animates, so UpdateDocState reacts to nothing until the panel
    /// calls back and sets DESCRIPTION.
    /// </summary>
    private void ShowDescription()
    {
      m_docState = NewspaperState.IDLE;
      m_documentScrollText.ShowScrollText(() =>
      {
        m_docState = NewspaperState.DESCRIPTION;
      });
    }

    private void HideDescription()
    {
      m_docState = NewspaperState.IDLE;
      m_documentScrollText.HideScrollText(() =>
      {
        m_docState = NewspaperState.IMAGE;
      });
    }

    /// <summary>
    /// While a turn is running, the press is buffered only if the buffer is empty, instead of
    /// starting a second animation. Otherwise the page before the change is passed to
    /// NewspaperObject so it knows which animation end to wait for.
    /// </summary>
    private void ChangeNextPage()
    {
      if (!m_isAnimationRuning)
      {
        m_isAnimationRuning = true;
        RuntimeManager.PlayOneShot(m_movePageSound);

        m_newspaperObject.SetCallbackAnimation("right", m_currentDocumentPage, () =>
        {
          AnimationFinished();
        });

        // Forward mapping: with 3 pages it goes 0→1 (OpenNewspaper), 1→2 (OpenSecondPage) and 2→0
        // (OpenFirstPage). With 2 pages it goes 0→1 and 1→0, both using OpenNewspaper.
        switch (m_currentDocumentPage)
        {
          case 0:
            m_newspaperAnimator.SetTrigger("OpenNewspaper");
            m_currentDocumentPage = m_currentDocumentPage + 1;
            break;
          case 1:
            if (m_currentDocumentImagesAmount == 2)
            {
              m_newspaperAnimator.SetTrigger("OpenNewspaper");
              m_currentDocumentPage = 0;
            }
            else
            {
              m_newspaperAnimator.SetTrigger("OpenSecondPage");
              m_currentDocumentPage = m_currentDocumentPage + 1;
            }
            break;
          case 2:
            m_newspaperAnimator.SetTrigger("OpenFirstPage");
            m_currentDocumentPage = 0;
            break;
          default: break;
        }

        // Text for the new page is loaded immediately, while the turn animation is still playing.
        Singleton<InkManager>.Instance.GoToKnot(m_currentDocumentName + "_PAGE" + m_currentDocumentPage.ToString());

        string docScrollText = Singleton<InkManager>.Instance.GetNextStoryText();
        if (docScrollText.EndsWith("\n"))
        {
          docScrollText = docScrollText.Remove(docScrollText.Length - 1);
        }

        m_documentScrollText.ChangeTextTo(docScrollText);
      }
      else if (m_isAnimationRuning && m_keyToBuffer == string.Empty)
      {
        m_keyToBuffer = "right";
      }
    }

    private void ChangePreviousPage()
    {
      
      if (!m_isAnimationRuning)
      {
        m_isAnimationRuning = true;
        RuntimeManager.PlayOneShot(m_movePageSound);

        m_newspaperObject.SetCallbackAnimation("left", m_currentDocumentPage, () =>
        {
          AnimationFinished();
        });

        // Backward mapping: with 3 pages it goes 0→2 (OpenLastPage), 1→0 (OpenNewspaper) and 2→1
        // (OpenSecondPage). With 2 pages it goes 0→1 and 1→0, both using OpenNewspaper.
        switch (m_currentDocumentPage)
        {
          case 0:
            if (m_currentDocumentImagesAmount == 2)
            {
              m_newspaperAnimator.SetTrigger("OpenNewspaper");
              m_currentDocumentPage = 1;
            }
            else
            {
              m_newspaperAnimator.SetTrigger("OpenLastPage");
              m_currentDocumentPage = 2;
            }
            break;
          case 1:
            m_newspaperAnimator.SetTrigger("OpenNewspaper");
            m_currentDocumentPage = m_currentDocumentPage - 1;
            break;
          case 2:
            m_newspaperAnimator.SetTrigger("OpenSecondPage");
            m_currentDocumentPage = m_currentDocumentPage - 1;
            break;
          default: break;
        }

        Singleton<InkManager>.Instance.GoToKnot(m_currentDocumentName + "_PAGE" + m_currentDocumentPage.ToString());

        string docScrollText = Singleton<InkManager>.Instance.GetNextStoryText();
        if (docScrollText.EndsWith("\n"))
        {
          docScrollText = docScrollText.Remove(docScrollText.Length - 1);
        }

        m_documentScrollText.ChangeTextTo(docScrollText);
      }
      else if (m_isAnimationRuning && m_keyToBuffer == string.Empty)
      {
        m_keyToBuffer = "left";
      }
    }

    /// <summary>
    /// Called from Awake. Makes the pages and backdrop transparent white and the price texts
    /// transparent with their own RGB, so the DOFade(1f) calls in ShowNewspaper reveal them.
    /// </summary>
    private void Init()
    {
      for (int i = 0; i < m_newspaperPagesImages.Count; i++)
      {
        m_newspaperPagesImages[i].color = new Color(1f, 1f, 1f, 0f);
      }

      for (int i = 0; i < m_itemsPrices.Count; i++)
      {
        m_itemsPrices[i].color = new Color(m_itemsPrices[i].color.r, m_itemsPrices[i].color.g, m_itemsPrices[i].color.b, 0f);
      }

      m_bgImage.color = new Color(1f, 1f, 1f, 0f);
    }

    private enum NewspaperState { IDLE, IMAGE, DESCRIPTION }
  }
}
