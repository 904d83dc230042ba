/*
 * On any key press, fades the seal in over 0.4 s while scaling it to 1 with an overshoot. After a
 * one-second hold, it fades the seal out and scales it to 1.6472 in 0.1 s.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class SealPassport : MonoBehaviour
{

    private RectTransform m_rectSeal;
    private Image m_sealImage;



    // Use this for initialization
    void Start()
    {
        m_rectSeal = GetComponent<RectTransform>();
        m_sealImage = GetComponent<Image>();
        // Starts transparent, so the seal stays hidden until the first key press.
        m_sealImage.color = new Color(1, 1, 1, 0);
    }

    private void Update()
    {
        if (Input.anyKeyDown)
        {
            AnimateSeal();
        }
    }

    private void AnimateSeal()
    {
        m_sealImage.DOFade(1, 0.4f).SetEase(Ease.InOutSine).OnComplete(() => 
        {
            DOTween.Sequence().AppendInterval(1).AppendCallback(() => 
            {
                m_sealImage.DOFade(0, 0.1f);
                m_rectSeal.DOScale(1.6472f, 0.1f);
            });
        });

        m_rectSeal.DOScale(1, 0.4f).SetEase(Ease.OutBack, 1);


    }


}
