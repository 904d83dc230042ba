/*
 * A location marker on the map. Highlighting tweens the token to 1.625 scale and fades its two
 * back glows and front shine to full over 0.2 seconds; unhighlighting returns the scale to 1 and
 * those alphas to 0. The token object also acts as a notification flag, cleared by
 * DeactivateUpdateIcon and read by IsNotificationActive.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using static Unwilling.UI.UIExtensions;

namespace Unwilling.UI.Map
{
    public class MapPosition : MonoBehaviour
    {
        #region Instance Properties

        [SerializeField] private RectTransform m_positionTokenImage;
        [SerializeField] private Image m_backGlowOne;
        [SerializeField] private Image m_backGlowTwo;
        [SerializeField] private Image m_frontTokenShine;

        private RectTransform m_ownRectTransform;
        private CanvasGroup m_canvasGroup;

        #endregion Instance Properties

        #region Unity Methods

        /// <summary>
        /// Requires a CanvasGroup and a RectTransform on the same object.
        /// </summary>
        private void Awake()
        {
            m_canvasGroup = GetComponent<CanvasGroup>();
            m_ownRectTransform = GetComponent<RectTransform>();
        }

        #endregion Unity Methods

        #region Map Position Methods

        public void DeactivateUpdateIcon()
        {
            m_positionTokenImage.gameObject.SetActive(false);
        }

        /// <summary>
        /// Uses activeInHierarchy, so it also returns false when the token itself is enabled but a
        /// parent object is inactive.
        /// </summary>
        public bool IsNotificationActive()
        {
            if (m_positionTokenImage.gameObject.activeInHierarchy)
            {
                return true;
            }

            return false;
        }

        public void HighlightLocation()
        {
            m_positionTokenImage.DOScale(1.625f, 0.2f).SetEase(Ease.InOutSine);
            m_backGlowOne.DOFade(1, 0.2f).SetEase(Ease.InOutSine);
            m_backGlowTwo.DOFade(1, 0.2f).SetEase(Ease.InOutSine);
            m_frontTokenShine.DOFade(1, 0.2f).SetEase(Ease.InOutSine);
        }

        public void UnhighlightLocation()
        {
            m_positionTokenImage.DOScale(1, 0.2f).SetEase(Ease.InOutSine);
            m_backGlowOne.DOFade(0, 0.2f).SetEase(Ease.InOutSine);
            m_backGlowTwo.DOFade(0, 0.2f).SetEase(Ease.InOutSine);
            m_frontTokenShine.DOFade(0, 0.2f).SetEase(Ease.InOutSine);
        }

        /// <summary>
        /// Returns the local position shifted 265 units left on x, with z dropped. For example, a
        /// local position of (400, 120, 5) gives (135, 120, 0), since the Vector2 converts
        /// implicitly to a Vector3.
        /// </summary>
        public Vector3 GetVector2Position()
        {
            float x = m_ownRectTransform.localPosition.x;
            float y = m_ownRectTransform.localPosition.y;
            
            return new Vector2(x-265, y);
        }

        public void SetAlpha(float newAlphaValue)
        {
            m_canvasGroup.alpha = newAlphaValue;
        }

        /// <summary>
        /// The optional callback runs only once the fade tween completes.
        /// </summary>
        public void FadeToAlpha(float newAlphaValue, float fadeDuration, UIAnimComplete callback = null)
        {
            m_canvasGroup.DOFade(newAlphaValue, fadeDuration).SetEase(Ease.InOutSine).OnComplete(() =>
            {
                if (callback != null)
                    callback();
            });
        }

        #endregion Map Position Methods
    }
}
