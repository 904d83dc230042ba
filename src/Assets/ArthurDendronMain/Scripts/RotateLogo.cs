/*
 * Spins the background logo around Z, one full turn per 100 seconds at constant speed, restarting
 * forever.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class RotateLogo : MonoBehaviour
{
    [SerializeField] private RectTransform m_bgLogo;
    [SerializeField] private Canvas m_canvas;
    bool isLogoOn;

    [SerializeField] List<Image> m_logoImages = new List<Image>();

    private void OnEnable()
    {
        isLogoOn = true;
    }

    // Use this for initialization
    void Start()
    {

        // FastBeyond360 makes the -360 target a real full turn rather than no change.
        m_bgLogo.DORotate(new Vector3(0, 0, -360), 100f, RotateMode.FastBeyond360)
            .SetEase(Ease.Linear)
            .SetLoops(-1, LoopType.Restart);

    }

    // Update is called once per frame
    void Update()
    {
    }
}
