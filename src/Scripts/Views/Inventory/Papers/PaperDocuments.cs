/*
 * Shows one entry in the papers list: a localized title, an update icon, and tweens for its own
 * highlight and opacity. SetPaperData fills and activates the entry. Highlight and unhighlight
 * tween the title colour over 0.2 seconds while switching the font size at once. Opacity changes
 * go through a CanvasGroup cached in Awake, so SetAlpha and FadeToAlpha need Awake to have run.
 */
using UnityEngine;
using UnityEngine.UI;
using Polyglot;
using DG.Tweening;
using Unwilling.Utils;
using static Unwilling.UI.UIExtensions;

namespace Unwilling.Inventory.Papers
{
	public class PaperDocuments : MonoBehaviour
	{
        [SerializeField]
        Image m_updateIconImage;

        [SerializeField]
        Text m_paperText;

        [SerializeField]
        LocalizedText m_localizedPaperTextKey;

        [SerializeField]
        int m_normalFontSize;

        [SerializeField]
        int m_highlightFontSize;

        [SerializeField]
        Color m_normalColorText;

        [SerializeField]
        Color m_highLightColorText;

        string m_missionDescription;

        int m_paperViewIndex;

        CanvasGroup m_canvasGroup;

        private void Awake()
        {
            // Requires a CanvasGroup on the same GameObject; SetAlpha and FadeToAlpha use this
            // cached one.
            m_canvasGroup = GetComponent<CanvasGroup>();
        }

        public void SetPaperData(int index, InventoryModel.RuntimePapersData paperData)
        {
            
            m_paperViewIndex = index;
            // The title is set as a localization key, not as literal text.
            m_localizedPaperTextKey.Key = paperData.paperTitle;
                
            // The icon follows isPaperUpdated each time data is set, so a reused entry drops an
            // icon left from earlier data.
            if(paperData.isPaperUpdated)
            {
                m_updateIconImage.enabled = true;
            }
            else
            {
                m_updateIconImage.enabled = false;
            }

            ShowObject();
        }


        public void DeactivateUpdateIcon()
        {
            m_updateIconImage.enabled = false;
        }
        public bool IsNotificationActive()
        {
            // isActiveAndEnabled is also false when this GameObject or a parent is inactive, so a
            // hidden entry reports no notification even if the icon image is enabled.
            if(m_updateIconImage.isActiveAndEnabled)
            {
                return true;
            }
            
            return false;
        }
        public void HighlightTitle()
        {  
            /// Change color, size and animate current paper title
            m_paperText.DOColor(m_highLightColorText, 0.2f).SetEase(Ease.OutExpo);
            // The size changes at once while the colour tweens; UnhighlightTitle uses the same 0.2
            // second colour tween.
            m_paperText.fontSize = m_highlightFontSize;
        }
        public void UnhighlightTitle(UIAnimComplete callback = null)
        {   
            /// Change color, size and animate previous paper title
            m_paperText.fontSize = m_normalFontSize;
            // The callback waits for the colour tween to end.
            m_paperText.DOColor(m_normalColorText, 0.2f).SetEase(Ease.OutExpo).OnComplete(() => 
            {
                if (callback != null)
                {
                    callback();
                }
            });
        }

        public void SetAlpha(float newAlphaValue)
        {
            m_canvasGroup.alpha = newAlphaValue;
        }

        public void FadeToAlpha(float newAlphaValue, float fadeDuration, UIAnimComplete callback = null)
        {
            m_canvasGroup.DOFade(newAlphaValue, fadeDuration).SetEase(Ease.OutExpo)
            .OnComplete(() => 
            {
                if (callback != null)
                {
                    /// Call animation complete callback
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
