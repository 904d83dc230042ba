/*
 * Slides a set of paper images between a hidden and a shown position with DOTween, and reports the
 * end of each slide through an optional callback. Awake places every image at its start anchor and
 * marks the panel hidden. Show and Hide tween each image to the other anchor and flip the state,
 * so a repeated call only logs a warning. Each image's duration is scaled by the same
 * speedRegulation factor. The callback waits for the slowest image instead of tracking every
 * tween.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using Unwilling.Utils;

namespace Unwilling.UI.Dialogue
{
    public class DialoguePanel : MonoBehaviour
    {
        /// <summary>
        /// One animated image and the two anchors it travels between; animDuration is in seconds
        /// before speedRegulation scaling.
        /// </summary>
        [System.Serializable]
        private class ImageData
        {
            public Image paperImg = null;
            public float animDuration = 0f;
            public RectTransform initAnimPos = null;
            public RectTransform endAnimPos = null;
        }

        [SerializeField] private List<ImageData> m_imageData = null;
        
        private enum PanelState
        {
            HIDDEN,
            SHOWN
        };
        /// <summary>
        /// Blocks a second Show or a second Hide; it flips at the start of a slide, before the
        /// tweens finish.
        /// </summary>
        private PanelState m_dialoguePanelState;

        private bool m_isInAnimation = false;

        public bool IsInAnimation { get { return m_isInAnimation; } }

        private void Awake()
        {
            for (int i = 0; i < m_imageData.Count; ++i)
            {
                m_imageData[i].paperImg.rectTransform.position = m_imageData[i].initAnimPos.position;
            }
            m_dialoguePanelState = PanelState.HIDDEN;
        }

        /// <summary>
        /// Editor aid that marks each image's current and start positions with yellow boxes joined
        /// by a line; the end anchor is not drawn.
        /// </summary>
        private void OnDrawGizmos()
        {
            if (m_imageData.Count > 0)
            {
                for (int i = 0; i < m_imageData.Count; ++i)
                {
                    Gizmos.color = Color.yellow;
                    Gizmos.DrawWireCube(m_imageData[i].paperImg.rectTransform.position, Vector3.one * 20);
                    Gizmos.DrawWireCube(m_imageData[i].initAnimPos.position, Vector3.one * 20);
                    Gizmos.DrawLine(m_imageData[i].initAnimPos.position, m_imageData[i].paperImg.rectTransform.position);
                }
            }
        }

        // METHODS
        // Called from: DialoguePanelController::Initialize
        public void Show(float speedRegulation, UIExtensions.UIAnimComplete callback = null)
        {
            if (m_dialoguePanelState == PanelState.HIDDEN)
            {
                m_isInAnimation = true;
                m_dialoguePanelState = PanelState.SHOWN;
                // Longest unscaled duration: for durations 0.4 and 0.8 with speedRegulation 0.5,
                // the tweens run 0.2 and 0.4 seconds and the callback fires after 0.4.
                float highestDuration = 0;
                for (int i = 0; i < m_imageData.Count; ++i)
                {
                    m_imageData[i].paperImg.rectTransform.DOMove(m_imageData[i].endAnimPos.position, m_imageData[i].animDuration * speedRegulation).SetEase(Ease.OutQuad);
                    if( highestDuration < m_imageData[i].animDuration )
                    {
                        highestDuration = m_imageData[i].animDuration;
                    }
                }
                // A separate timed sequence replaces watching each tween, so the callback fires
                // once, after the longest slide.
                DOTween.Sequence()
                    .AppendInterval( highestDuration * speedRegulation )
                    .AppendCallback(() =>
                        {
                            if (callback != null)
                            {
                                callback();
                            }
                            // Cleared after the callback, so code inside the callback still sees
                            // IsInAnimation as true.
                            m_isInAnimation = false;
                        }
                    );
            }
            else
            {
                Debug.LogWarning(gameObject.name + " was already in an SHOWN state when 'Show' was called.");
                // The callback still runs at once, so callers waiting on it carry on even when
                // nothing animates.
                if (callback != null)
                {
                    callback();
                }
            }
        }

        // Called from: DialoguePanelController::Close
        public void Hide(float speedRegulation, UIExtensions.UIAnimComplete callback = null)
        {
            if (m_dialoguePanelState == PanelState.SHOWN)
            {
                m_isInAnimation = true;
                m_dialoguePanelState = PanelState.HIDDEN;
                float highestDuration = 0;
                for (int i = 0; i < m_imageData.Count; ++i)
                {
                    // InQuad mirrors Show's OutQuad: images speed up as they leave instead of
                    // slowing as they arrive.
                    m_imageData[i].paperImg.rectTransform.DOMove(m_imageData[i].initAnimPos.position, m_imageData[i].animDuration * speedRegulation).SetEase(Ease.InQuad);
                    if (highestDuration < m_imageData[i].animDuration)
                    {
                        highestDuration = m_imageData[i].animDuration;
                    }
                }
                DOTween.Sequence()
                    .AppendInterval( highestDuration * speedRegulation)
                    .AppendCallback(() =>
                        {
                            if (callback != null)
                            {
                                callback();
                            }
                            m_isInAnimation = false;
                        }
                    );
            }
            else
            {
                Debug.LogWarning(gameObject.name + " was already in an HIDDEN state when 'Hide' was called.");
                if (callback != null)
                {
                    callback();
                }
            }
        }

    }
}
