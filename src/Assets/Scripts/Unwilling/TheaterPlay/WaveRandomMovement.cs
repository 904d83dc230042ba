/*
 * Bobs the object up and down forever with a sine-eased yo-yo tween. Each wave starts after a
 * random delay of 0 to 0.5 s, so the waves move out of phase.
 */
using System;
using DG.Tweening;
using UnityEngine;
namespace Unwilling.TheaterPlay
{
    public class WaveRandomMovement : MonoBehaviour
    {
        private Transform m_waveTransform;
        [SerializeField] private float m_heightWaveMoves;
        [SerializeField] private float m_durationWaveMoves;
        private float randomStartNumber;

        void Start()
        {
            m_waveTransform = GetComponent<Transform>();
            randomStartNumber = UnityEngine.Random.Range(0f, 0.5f);
            DOTween.Sequence().AppendInterval(randomStartNumber).AppendCallback(delegate 
            {
                // The height is measured from the position when the callback runs. A loop count of
                // -1 repeats forever, and SetUpdate with true makes the tween ignore
                // Time.timeScale.
                m_waveTransform.DOMoveY(m_waveTransform.position.y + m_heightWaveMoves, m_durationWaveMoves).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo).SetUpdate(UpdateType.Normal,true);
            });
            
        }

        
    }
    
}
