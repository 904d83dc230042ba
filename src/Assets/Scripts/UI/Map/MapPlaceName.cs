/*
 * One place label on the map list. SetPlaceData sets its localization key and activates the
 * object. Highlight changes swap the font size at once while tweening the color over 0.2 seconds.
 * Visibility goes through the CanvasGroup fetched in Awake.
 */
using Polyglot;
using static Unwilling.UI.UIExtensions;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Unwilling.UI.Map
{
    public class MapPlaceName : MonoBehaviour
    {
        #region Instance Properties

        [SerializeField] private Text m_placeText;
        [SerializeField] private LocalizedText m_localizedPlaceText;
        [SerializeField] private int m_normalFontSize;
        [SerializeField] private int m_highlightFontSize;
        [SerializeField] private Color m_normalColorText;
        [SerializeField] private Color m_highLightColorText;

        private string m_missionDescription;

        private CanvasGroup m_canvasGroup;

        #endregion Instance Properties

        #region Unity Methods

        /// <summary>
        /// Requires a CanvasGroup on the same object; SetAlpha and FadeToAlpha both depend on it.
        /// </summary>
        private void Awake()
        {
            m_canvasGroup = GetComponent<CanvasGroup>();
        }

        #endregion Unity Methods

        #region Place Name Methods

        public void SetPlaceData(MapModel.MapPlacesDataView mapDataView)
        {
            // namePlace is used as the localization key, so the shown text comes from the
            // localized entry for that key.
            m_localizedPlaceText.Key = mapDataView.namePlace;
            ShowObject();
        }

        public void HighlightTitle()
        {
            m_placeText.DOColor(m_highLightColorText, 0.2f).SetEase(Ease.InOutSine);
            m_placeText.fontSize = m_highlightFontSize;
        }

        public void UnhighlightTitle()
        {
            m_placeText.DOColor( m_normalColorText, 0.2f).SetEase(Ease.InOutSine);
            m_placeText.fontSize = m_normalFontSize;
        }

        public void SetAlpha(float newAlphaValue)
        {
            m_canvasGroup.alpha = newAlphaValue;
        }

        /// <summary>
        /// Tweens the group alpha with an InOutSine ease; the optional callback runs only when the
        /// tween completes.
        /// </summary>
        public void FadeToAlpha(float newAlphaValue, float fadeDuration, UIAnimComplete callback = null)
        {
            m_canvasGroup.DOFade(newAlphaValue, fadeDuration).SetEase(Ease.InOutSine).OnComplete(() =>
            {
                if (callback != null)
                    callback();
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

        #endregion Place Name Methods
    }
}
