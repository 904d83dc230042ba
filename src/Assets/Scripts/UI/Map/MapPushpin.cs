/*
 * Animates a map pushpin being lifted and set down. Start records the pin's resting world
 * position, which LowerPushpin returns to, and shrinks the shadow to its lowered size.
 * RaisePushpin lifts the pin to the y of a target transform and clears m_isPinSet. LowerPushpin
 * sets it again once the downward move ends, and LateUpdate tracks screen resizes only while it is
 * set.
 */
using static Unwilling.UI.UIExtensions;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Unwilling.UI.Map
{
    public class MapPushpin : MonoBehaviour
    {
        #region Instance Properties

        [SerializeField] private CanvasGroup m_canvasGroup;
        [SerializeField] private Image m_pushpinImage;
        [SerializeField] private Image m_pushpinShadowImage;
        [SerializeField] private Image m_pushpinMarkImage;
        [SerializeField] private RectTransform m_pushpinMovementPosition;
        [SerializeField] private RectTransform m_pushpinRectTransform;
        private Vector3 m_initPosition;
        private Vector2 resolution;
        /// <summary>
        /// True only after a lowering move has finished; raising clears it, so resize tracking
        /// pauses while the pin is up or still coming down.
        /// </summary>
        private bool m_isPinSet;

        #endregion Instance Properties

        #region Unity Methods
        private void Start()
        {
            m_initPosition = m_pushpinRectTransform.position;
            m_pushpinShadowImage.GetComponent<RectTransform>().DOScale(new Vector3(0.6f, 0.6f, 1f), 0.2f)
                .SetEase(Ease.InOutSine);
            resolution = new Vector2(Screen.width, Screen.height);
        }

        private void LateUpdate()
        {
            if (m_isPinSet)
            {
                // On a resolution change, the pin's current position becomes the new resting
                // point, so the next lower returns to where the pin sits after the resize.
                if (resolution.x != Screen.width || resolution.y != Screen.height)
                {
                    m_initPosition = m_pushpinRectTransform.position;

                    resolution.x = Screen.width;
                    resolution.y = Screen.height;
                }
            }
        }
        #endregion Unity Methods

        #region UI Methods

        public void RaisePushpin()
        {
            // Over 0.5 seconds the pin rises to the target y at full scale, while in 0.3 seconds
            // the mark fades out and the shadow fades to 0.25.
            m_pushpinRectTransform.DOMoveY(m_pushpinMovementPosition.position.y, 0.5f)
                .SetEase(Ease.InOutSine);
            m_pushpinRectTransform.DOScale(Vector3.one, 0.5f)
                .SetEase(Ease.InOutSine);
            m_pushpinMarkImage.DOFade(0f, 0.3f)
                .SetEase(Ease.InOutSine);
            m_pushpinShadowImage.DOFade(0.25f, 0.3f)
                .SetEase(Ease.InOutSine);
            m_isPinSet = false;
        }

        public void LowerPushpin()
        {
            // Lowering reverses the raise in 0.2 seconds, scaling back to 0.6 and moving y back to
            // the recorded resting point.
            m_pushpinRectTransform.DOScale(new Vector3(0.6f, 0.6f, 1f), 0.2f)
                .SetEase(Ease.InOutSine);
            m_pushpinRectTransform.DOMoveY(m_initPosition.y, 0.2f)
                .SetEase(Ease.InOutSine).OnComplete(() => m_isPinSet = true);
            // The mark starts fading in at 0.18 seconds and reaches full alpha at 0.28, just after
            // the 0.2-second drop and shadow fade end.
            DOTween.Sequence()
                .AppendInterval(0.18f)
                .AppendCallback(() =>
            {
                m_pushpinMarkImage.DOFade(1f, 0.1f)
                    .SetEase(Ease.InOutSine);
            });
            m_pushpinShadowImage.DOFade(1f, 0.2f)
                .SetEase(Ease.InOutSine);
        }

        public void SetAlpha(float newAlphaValue)
        {
            m_canvasGroup.alpha = newAlphaValue;
        }

        public void FadeToAlpha(float newAlphaValue, float fadeDuration, UIAnimComplete callback = null)
        {
            m_canvasGroup.DOFade(newAlphaValue, fadeDuration).SetEase(Ease.InOutSine).OnComplete(() =>
            {
                if (callback != null)
                    callback();
            });
        }

        public void ResetPosition()
        {
            // Moves the CanvasGroup's object to fixed local coordinates, independent of
            // m_initPosition.
            m_canvasGroup.GetComponent<RectTransform>().localPosition = new Vector3(-459f, -1704f, 0f);
        }
        #endregion UI Methods
    }
}
