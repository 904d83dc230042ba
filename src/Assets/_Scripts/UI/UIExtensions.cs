/*
 * Shared UI helpers: the completion delegate and frame-wait states used by text effects, plus
 * extensions adjusting a RectTransform's pivot or height and an Image's alpha.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Unwilling.UI
{
    public static class UIExtensions
    {
        public delegate void UIAnimComplete();

        /// <summary>
        /// TextMask uses IDLE, CHANGE_TO_WAIT_FOR_1_FRAME and WAITED.
        /// </summary>
        public enum WaitForOneFrame
        {
            IDLE, CHANGE_TO_WAIT_FOR_2_FRAMES, CHANGE_TO_WAIT_FOR_1_FRAME, WAITED
        };

        /// <summary>
        /// Moves the pivot while shifting localPosition so the rect stays put, ignoring rotation
        /// and scale. Size 100x50 going from (0.5,0.5) to (0,0) subtracts (50,25).
        /// </summary>
        public static void SetPivot(this RectTransform rectTransform, Vector2 pivot)
        {
            if (rectTransform == null) return;

            Vector2 size = rectTransform.rect.size;
            Vector2 deltaPivot = rectTransform.pivot - pivot;
            Vector3 deltaPosition = new Vector3(deltaPivot.x * size.x, deltaPivot.y * size.y);
            rectTransform.pivot = pivot;
            rectTransform.localPosition -= deltaPosition;
        }

        public static void SetHeight(this RectTransform rectTransform, float height)
        {
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height);
        }

        public static void SetAlpha(this Image image, float alpha)
        {
            image.color = new Color(image.color.r, image.color.g, image.color.b, alpha);
        }
    }
}
