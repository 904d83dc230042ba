/*
 * Animated backdrop for the inventory: a CanvasGroup fades while an upper and a lower container
 * slide between inspector-set closed and opened positions. OpenCoat starts the tweens and calls
 * its callback at once. CloseCoat calls both callbacks only when the upper container's slide ends,
 * after reactivating the IntroTransitionController object. m_state holds the last direction asked
 * for, and GetFormerValues tweens back to that state.
 */
using DG.Tweening;
using UnityEngine;
using Unwilling.Inventory;
using static Unwilling.UI.UIExtensions;

public class InventoryCoat : MonoBehaviour
{
    [SerializeField] private CanvasGroup m_coat = null;

    [SerializeField] private RectTransform m_upContainer = null;
    [SerializeField] private RectTransform m_downContainer = null;

    [SerializeField] private Vector2 m_upContainerClosedPosition = Vector2.zero;
    [SerializeField] private Vector2 m_upContainerOpenedPosition = Vector2.zero;

    [SerializeField] private Vector2 m_downContainerClosedPosition = Vector2.zero;
    [SerializeField] private Vector2 m_downContainerOpenedPosition = Vector2.zero;
    public enum CoatState
    {
        OPENED,
        CLOSED
    }

    /// <summary>
    /// Set when OpenCoat is called and only when CloseCoat's slide completes, so during a close it
    /// still reads OPENED.
    /// </summary>
    public CoatState m_state = CoatState.CLOSED;

    private float m_speed = 0.08f;
    private Ease m_ease = Ease.OutSine;

    private UIAnimComplete uiAnimComplete;
    private UIAnimComplete uiInverseAnimComplete;
    /// <summary>
    /// Slide length in seconds; fades take a quarter of it, 0.375 s.
    /// </summary>
    private float m_duration = 1.5f;
    private void Start()
    {
        Init();
    }

    /// <summary>
    /// Hides the coat at once with a near-zero fade, snaps both containers closed and deactivates
    /// the object.
    /// </summary>
    public void Init()
    {
        m_coat.DOFade(0, 0.0001f);

        m_upContainer.anchoredPosition = m_upContainerClosedPosition;
        m_downContainer.anchoredPosition = m_downContainerClosedPosition;

        gameObject.SetActive(false);
    }

    public void OpenCoat(UIAnimComplete callback)
    {
        uiAnimComplete = callback;
        // Fades to 0.8 alpha, not 1, while the containers take the full 1.5 s to open.
        m_coat.DOFade(0.8f, m_duration / 4).SetEase(Ease.OutSine);
        m_upContainer.DOAnchorPos(m_upContainerOpenedPosition, m_duration).SetEase(Ease.OutSine);
        m_downContainer.DOAnchorPos(m_downContainerOpenedPosition, m_duration).SetEase(Ease.OutSine);

        m_state = CoatState.OPENED;

        uiAnimComplete?.Invoke();
    }

    public void CloseCoat(UIAnimComplete callback, UIAnimComplete inverseCallback)
    {
        uiAnimComplete = callback;
        uiInverseAnimComplete = inverseCallback;

        m_coat.DOFade(0, m_duration / 4).SetEase(Ease.InSine);
        // Snapping is on, so positions round to whole units. When the slide ends: the state is
        // set, IntroTransitionController's object is reactivated, and then callback and
        // inverseCallback run, in that order.
        m_upContainer.DOAnchorPos(m_upContainerClosedPosition, m_duration, true).SetEase(Ease.OutSine)
            .OnComplete(() =>
            {
                m_state = CoatState.CLOSED;
                IntroTransitionController.Instance.gameObject.SetActive(true);
                uiAnimComplete?.Invoke();
                uiInverseAnimComplete?.Invoke();
            });
        m_downContainer.DOAnchorPos(m_downContainerClosedPosition, m_duration, true).SetEase(Ease.OutSine);
    }

    /// <summary>
    /// Tweens the alpha and both containers back to the values for m_state, taking m_duration /
    /// 1.3333, about 1.125 s, for the slide.
    /// </summary>
    public void GetFormerValues()
    {
        if (m_state == CoatState.CLOSED)
        {
            m_coat.DOFade(0, m_duration / 4);
            m_upContainer.DOAnchorPos(m_upContainerClosedPosition, m_duration / 1.3333f);
            m_downContainer.DOAnchorPos(m_downContainerClosedPosition, m_duration / 1.3333f);

        }
        else if (m_state == CoatState.OPENED)
        {
            m_coat.DOFade(0.8f, m_duration / 4);
            m_upContainer.DOAnchorPos(m_upContainerOpenedPosition, m_duration / 1.3333f);
            m_downContainer.DOAnchorPos(m_downContainerOpenedPosition, m_duration / 1.3333f);
        }
    }

}
