using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using static Unwilling.UI.UIExtensions;

namespace Unwilling.Transitions
{
    /// <summary>
    /// Static fades on one Image. m_image comes from the last instance to run Awake, so an instance
    /// must be awake before any static call.
    /// </summary>
    public class FadeTransition : MonoBehaviour
    {
        private static Image m_image;
        private static float m_fadeDuration = 1f;
        
        private void Awake() {
            // This is needed because image alpha is set to 0 at the scene where transitions are active
            m_image = GetComponent<Image>();
            // The image starts opaque, so each scene opens black until a fade from black runs.
            m_image.color = new Color(m_image.color.r, m_image.color.g, m_image.color.b, 1f);
        }
        
        /// <summary>
        /// Fades the Canvas to black and changes scene
        /// </summary>
        public static void FadeToBlack(UIAnimComplete callbackAnimComplete = null) {
            // The scene changes only once the fade reaches full black.
            m_image.DOFade(1f, m_fadeDuration).OnComplete(TransitionManager.ChangeScene);
        }
        
        /// <summary>
        /// Fades the Canvas to black and do a callback on fade complete
        /// </summary>
        /// <param name="callbackAnimComplete">Callback when animation completes</param>
        public static void FadeToBlackCallback(UIAnimComplete callbackAnimComplete) {
            m_image.DOFade(1f, m_fadeDuration).OnComplete(delegate {
                // A null callback is allowed; the fade still runs.
                if (callbackAnimComplete != null) {
                    callbackAnimComplete.Invoke();
                }
            });
        }
        
        /// <summary>
        /// Fades out from black
        /// </summary>
        public static void FadeFromBlack() {
            m_image.DOFade(0f, m_fadeDuration);
        }
        
        /// <summary>
        /// Fades out from black and do a callback on fade complete
        /// </summary>
        /// <param name="callbackAnimComplete">Callback when animation completes</param>
        public static void FadeFromBlackCallback(UIAnimComplete callbackAnimComplete) {
            m_image.DOFade(0f, m_fadeDuration).OnComplete(delegate {
                if (callbackAnimComplete != null) {
                    callbackAnimComplete.Invoke();
                }
            });
        }

        public static void CutToBlack() {
            // A 0.05-second fade, near instant, with no callback.
            m_image.DOFade(1f, 0.05f);
        }
    }
}
