/*
 * Drives one mission row in the notebook list. It fills the title, finished stamp and update icon
 * from a NotebookMissionDataView. It highlights the title through a color tween and font size, and
 * fades the row through its CanvasGroup.
 */
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine;
using static Unwilling.UI.UIExtensions;
using Unwilling.Utils;

namespace Unwilling.UI.Notebook
{
  public class NotebookMission : MonoBehaviour
  {
    [SerializeField]
    private Image m_updateIconImage;

    [SerializeField]
    private Image m_finishedMisionImage;

    [SerializeField]
    private Text m_missionText;

    [SerializeField]
    private int m_normalFontSize;

    [SerializeField]
    private int m_highlightFontSize;

    [SerializeField]
    private Color m_normalColorText;

    [SerializeField]
    private Color m_highLightColorText;

    private string m_missionDescription;
    private int m_missionViewIndex;

    private CanvasGroup m_canvasGroup;

    /// <summary>
    /// The CanvasGroup must sit on the same object, because SetAlpha and FadeToAlpha both use it.
    /// </summary>
    void Awake()
    {
      m_canvasGroup = GetComponent<CanvasGroup>();
    }

    public void SetMissionData(int index ,NotebookModel.NotebookMissionDataView missiontData)
    {
      m_missionViewIndex = index;
      m_missionText.text = missiontData.missionTitle;
      if(missiontData.isMissionFinished)
      {
        // The finished image is looked up in the model's mission data by the entry's SOIndex, so
        // that index must be valid for m_missionsData.
        m_finishedMisionImage.sprite = Singleton<NotebookModel>.Instance.MissionDataPropertiesSO.m_missionsData[missiontData.SOIndex].misionFinishedImg;
        m_finishedMisionImage.enabled = true;
      }
      else
      {
        m_finishedMisionImage.enabled = false;
      }

      if (missiontData.isMissionUpdated)
      {
        m_updateIconImage.enabled = true;
      }
      else
      {
        m_updateIconImage.enabled = false;
      }

      // Activates the row, so filling a row also makes it visible.
      ShowObject();
    }

    public void DeactivateUpdateIcon()
    {
      m_updateIconImage.enabled = false;
    }

    /// <summary>
    /// isActiveAndEnabled is also false when the row's object is inactive, so a hidden row reports
    /// no notification even if the icon is enabled.
    /// </summary>
    public bool IsNotificationActive()
    {
      if(m_updateIconImage.isActiveAndEnabled)
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// The color tweens over 0.2 s while the font size changes at once.
    /// </summary>
    public void HighlightTitle()
    {
      m_missionText.DOColor(m_highLightColorText, 0.2f).SetEase(Ease.InOutSine);
      m_missionText.fontSize = m_highlightFontSize;
    }

    public void UnhighlightTitle()
    {
      m_missionText.DOColor(m_normalColorText, 0.2f).SetEase(Ease.InOutSine);
      m_missionText.fontSize = m_normalFontSize;
    }

    /// <summary>
    /// Sets alpha immediately, whereas FadeToAlpha tweens it and calls the optional callback when
    /// the tween ends.
    /// </summary>
    public void SetAlpha(float newAlphaValue)
    {
      m_canvasGroup.alpha = newAlphaValue;
    }

    public void FadeToAlpha(float newAlphaValue, float fadeDuration, UIAnimComplete callback = null)
    {
      m_canvasGroup.DOFade(newAlphaValue, fadeDuration).SetEase(Ease.InOutSine).OnComplete(() =>
      {
        if (callback != null)
        {
          callback();
        }
      });
    }

    public void ShowObject()
    {
      gameObject.SetActive(true);
    }

    public void HideObject()
    {
      gameObject.SetActive(false);
    }
  }
}
