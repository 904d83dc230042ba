/*
 * Shows a block of document text over a background, fades it in and out with DOTween, and scrolls
 * it vertically with up/down input while it is shown. Scroll speed and smoothing are read from a
 * ScriptableObject in Awake, and Start computes the scroll limits and makes every graphic
 * transparent. The state becomes SHOWN only when the background fade-in completes, so Update
 * ignores input during the fade, while hiding stops scrolling at once. The limits are recomputed
 * whenever the text changes or is shown, because they depend on the text's preferred height and
 * the screen width.
 */
using DG.Tweening;
using Unwilling.Input;
using Unwilling.ScriptableObjects;
using Unwilling.UI;
using Unwilling.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Unwilling.Environment
{
    public class DocumentScrollText : MonoBehaviour
    {
        [SerializeField]
        DocumentScrollTextSO m_documentScrollTextRef = null;

        [SerializeField]
        RectTransform m_textHolder = null;

        [SerializeField]
        Image m_bgImage = null;

        [SerializeField]
        Text m_titleText = null;

        [SerializeField]
        Text m_docText = null;

        float m_minScrollPos = 0f;
        float m_maxScrollPos = 0f;

        float m_scrollSpeed = 0f;
        float m_scrollSmoothTime = 0f;

        Vector3 m_targetScrollPos;
        Vector3 m_currentScrollVelocity;

        float m_fadeDuration = 0.7f;

        float m_scaleFactorScreenRes = 0f;

        enum ScrollTextState
        {
            HIDDEN = 0,
            SHOWN
        }

        ScrollTextState m_scrollTextState = ScrollTextState.HIDDEN;

        void Awake()
        {
            InitValues();
        }

        void Start()
        {
            RelocateText();
            Hide();
        }

        void Update()
        {
            if (m_scrollTextState == ScrollTextState.SHOWN)
            {
                UpdateScrollPosition();
            }
        }

        public void ChangeTextTo(string newText)
        {
            m_docText.text = newText;
            RelocateText();
        }

        public void ChangeTitleTo(string newText)
        {
            // The title is optional, so every use of it is null-checked.
            if (m_titleText != null)
            {
                m_titleText.text = newText;
            }
        }

        public void ShowScrollText(UIExtensions.UIAnimComplete callback = null)
        {
            RelocateText();

            // Only the background fade's completion enables scrolling and fires the callback; the
            // text fades in parallel with the same duration.
            m_bgImage.DOFade(0.8f, m_fadeDuration).OnComplete(() =>
            {
                m_scrollTextState = ScrollTextState.SHOWN;

                if (callback != null)
                {
                    callback();
                }
            });
            m_docText.DOFade(1f, m_fadeDuration);

            if (m_titleText != null)
            {
                m_titleText.DOFade(1f, m_fadeDuration);
            }
        }

        public void HideScrollText(UIExtensions.UIAnimComplete callback = null)
        {
            // Set before the fade starts, so scrolling input stops immediately.
            m_scrollTextState = ScrollTextState.HIDDEN;

            m_bgImage.DOFade(0f, m_fadeDuration).OnComplete(() =>
            {
                if (callback != null)
                {
                    callback();
                }
            });
            m_docText.DOFade(0f, m_fadeDuration);

            if (m_titleText != null)
            {
                m_titleText.DOFade(0f, m_fadeDuration);
            }
        }

        void RelocateText()
        {
            // Rect sizes are converted to screen distances against a 1920-wide reference, e.g. 960
            // px wide gives 0.5.
            m_scaleFactorScreenRes = Screen.width / 1920f;
            // The minimum puts the text's top edge on the holder's top edge and the maximum puts
            // its bottom on the holder's bottom, e.g. holder height 400, text 1000, holder y 500,
            // factor 1 gives min 200 and max 800.
            m_minScrollPos = m_scaleFactorScreenRes * (m_textHolder.rect.height / 2f) + m_textHolder.position.y - m_scaleFactorScreenRes * (m_docText.preferredHeight / 2f);
            m_maxScrollPos = m_scaleFactorScreenRes * (-m_textHolder.rect.height / 2f) + m_textHolder.position.y + m_scaleFactorScreenRes * (m_docText.preferredHeight / 2f);

            // Text that fits inside the holder is centred instead of being aligned to the top.
            if (m_docText.preferredHeight < m_textHolder.rect.height)
            {
                m_docText.rectTransform.localPosition = Vector3.zero;
            }
            else
            {
                m_docText.rectTransform.position = new Vector2(m_docText.rectTransform.position.x, m_minScrollPos);
            }


            // Resetting the target stops SmoothDamp from pulling the text back toward a position
            // left over from earlier text.
            m_targetScrollPos = m_docText.rectTransform.position;
        }

        void UpdateScrollPosition()
        {
            float verticalSpeed = m_scrollSpeed * m_scaleFactorScreenRes;

            // Down raises the text toward the maximum, revealing lower lines; the bound check uses
            // the current position, not the target.
            if (InputRewiredManager.Instance.Down_KeyDown && m_docText.rectTransform.position.y <= m_maxScrollPos)
            {
                m_targetScrollPos = new Vector3(m_targetScrollPos.x, Mathf.Clamp(m_targetScrollPos.y + verticalSpeed, m_minScrollPos, m_maxScrollPos), m_targetScrollPos.z);
            }
            else if (InputRewiredManager.Instance.Up_KeyDown && m_docText.rectTransform.position.y >= m_minScrollPos)
            {
                m_targetScrollPos = new Vector3(m_targetScrollPos.x, Mathf.Clamp(m_targetScrollPos.y - verticalSpeed, m_minScrollPos, m_maxScrollPos), m_targetScrollPos.z);
            }

            // Only y is eased toward the target, and the velocity field carries SmoothDamp's state
            // between frames.
            Vector3 smoothedPosition = Vector3.SmoothDamp(m_docText.rectTransform.position, new Vector2(m_docText.rectTransform.position.x, m_targetScrollPos.y), ref m_currentScrollVelocity, m_scrollSmoothTime);
            m_docText.rectTransform.position = smoothedPosition;
        }

        void Hide()
        {
            // Sets alpha to zero instantly, without tweening.
            m_bgImage.color = new Color(m_bgImage.color.r, m_bgImage.color.g, m_bgImage.color.b, 0f);
            m_docText.color = new Color(m_docText.color.r, m_docText.color.g, m_docText.color.b, 0f);

            if (m_titleText != null)
            {
                m_titleText.color = new Color(m_titleText.color.r, m_titleText.color.g, m_titleText.color.b, 0f);
            }
        }

        void InitValues()
        {
            // Runs in Awake, so the values are set before Start and Update.
            m_scrollSpeed = m_documentScrollTextRef.ScrollSpeed;
            m_scrollSmoothTime = m_documentScrollTextRef.ScrollSmoothTime;
        }
    }
}
