/*
 * Makes a portrait blink by fading the closed-eyes Image in and then back out each time the timer
 * passes 7 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using Unwilling.Utils;
using DG.Tweening;

public class CharacterBlink : MonoBehaviour
{

    [SerializeField]
    private Image m_portraitEyesOpen;

    [SerializeField]
    private Image m_portraitEyesClosed;

    [SerializeField]
    private bool mode;

    private float timer = 0;
    void Start()
    {
    }

    void Update()
    {
        // The timer resets only once it exceeds 7, so blinks come roughly every 7 seconds plus a
        // frame.
        if (timer > 7)
        {
            timer = 0;
            BlinkEyes();
        }
        else
        {
            timer += Time.deltaTime;
        }
    }

    void BlinkEyes()
    {
        // With mode true the blink is quick: fade in over 0.07 s, hold 0.03 s, then fade out over
        // 0.18 s. Otherwise the steps take 0.3 s, 0.05 s and 0.3 s.
        if (mode)
        {
            m_portraitEyesClosed.DOFade(1, 0.07f).OnComplete(() =>
            {
                DOTween.Sequence().AppendInterval(0.03f).AppendCallback(() =>
                {
                    m_portraitEyesClosed.DOFade(0, 0.18f);
                });
            });
        }
        else
        {
            m_portraitEyesClosed.DOFade(1, 0.3f).OnComplete(() =>
            {
                DOTween.Sequence().AppendInterval(0.05f).AppendCallback(() =>
                {
                    m_portraitEyesClosed.DOFade(0, 0.3f);
                });
            });
        }

    }
}
