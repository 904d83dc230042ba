/*
 * Fades a mission description and its dividers. ShowDescriptionText fades the text and top divider
 * in over 0.4 s and calls back when the divider finishes. The lower divider appears separately
 * through ShowLastDivider, and HideDescriptionText fades all three out over 0.1 s.
 */
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine;
using static Unwilling.UI.UIExtensions;

namespace Unwilling.UI.Notebook
{
  public class NotebookDescriptions : MonoBehaviour
  {
    private UIAnimComplete animComplete;

    [SerializeField]
    private Text m_missionDescriptionText;

    [SerializeField]
    private Image m_dividerImage;

    [SerializeField]
    private Image m_belowDivider;

    public void SetDescriptionText(string myText)
    {
      m_missionDescriptionText.text = myText;
    }

    public void ShowDescriptionText(UIAnimComplete callback = null)
    {
      animComplete = callback;
      m_missionDescriptionText.DOFade(1, 0.4f).SetEase(Ease.InOutSine);

      m_dividerImage.DOFade(1, 0.4f).SetEase(Ease.InOutSine).OnComplete(() =>
      {
        if(animComplete != null)
        {
          animComplete();
        }
      });
    }

    public void HideDescriptionText(UIAnimComplete callback = null)
    {
      // Any running fades on the three targets are killed first so a show still in progress stops
      // raising alpha. Killed tweens do not run OnComplete and animComplete is replaced, so a
      // pending show callback is dropped.
      DOTween.Kill(m_missionDescriptionText);
      DOTween.Kill(m_dividerImage);
      DOTween.Kill(m_belowDivider);

      animComplete = callback;
      m_dividerImage.DOFade(0, 0.1f).SetEase(Ease.InOutSine);
      m_belowDivider.DOFade(0, 0.1f).SetEase(Ease.InOutSine);
      m_missionDescriptionText.DOFade(0, 0.1f).SetEase(Ease.InOutSine).OnComplete(() =>
      {
        if (animComplete != null)
        {
          animComplete();
        }
      });
    }

    public void ShowLastDivider()
    {
      m_belowDivider.DOFade(1, 0.4f).SetEase(Ease.InOutSine);
    }
  }
}
