/*
 * Opens a window scene: fades in its sprites and fog, switches to its event music and turns on its
 * parallax layers. It closes again when the B button is pressed. The last sprite's fade-in sets
 * the OPEN state, and Update checks for B only while OPEN. CloseWindow undoes each step and runs
 * the stored callback once the last sprite has faded out.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using Unwilling.Audio;
using Unwilling.Input;
using Unwilling.UI;
using Unwilling.Utils;

namespace Unwilling.Environment
{
    public class WindowView : MonoBehaviour
    {
        public enum WindowState
        {
            OPEN,
            CLOSE
        }

        private WindowState m_windowState = WindowState.CLOSE;

        [SerializeField]
        private List<SpriteRenderer> m_spritesToShow = new List<SpriteRenderer>();

        [SerializeField]
        private List<SpriteRenderer> m_fogToShow = new List<SpriteRenderer>();

        [SerializeField]
        private List<WindowParallax> m_windowsParallax = new List<WindowParallax>();

        /// <summary>
        /// Set by ShowWindow and called after the close fade; a later ShowWindow call replaces it.
        /// </summary>
        private UIExtensions.UIAnimComplete windowClosedCallback;

        /// <summary>
        /// FMOD event path passed to the AudioController when the window opens.
        /// </summary>
        [FMODUnity.EventRef]
        [SerializeField]
        private string m_windowOpenedMusic;

        void Start()
        {

        }

        void Update()
        {
            UpdateWindowState();
        }

        public void ShowWindow(UIExtensions.UIAnimComplete callback = null)
        {
            windowClosedCallback = callback;

            Singleton<AudioController>.Instance.ChangeMusicTo(m_windowOpenedMusic, AudioController.MusicState.EVENTMUSIC);
            for (int i = 0; i < m_spritesToShow.Count; i++)
            {
                // Only the last sprite's tween sets OPEN, so B is ignored until the fade-in ends;
                // with an empty list the window never becomes OPEN.
                if (i == m_spritesToShow.Count - 1)
                {
                    m_spritesToShow[i].DOFade(1f, 0.4f).SetEase(Ease.InOutSine).OnComplete(
                    () =>
                    {
                        m_windowState = WindowState.OPEN;
                    });
                }
                else
                {
                    m_spritesToShow[i].DOFade(1f, 0.4f).SetEase(Ease.InOutSine);
                }
            }
            if (m_fogToShow.Count > 0)
            {
                for (int i = 0; i < m_fogToShow.Count; i++)
                {
                    // Fog fades only to 0.6 alpha, so it stays partly see-through.
                    m_fogToShow[i].DOFade(0.6f, 0.4f).SetEase(Ease.InOutSine);
                }
            }
            if (m_windowsParallax.Count > 0)
            {
                for (int i = 0; i < m_windowsParallax.Count; i++)
                {
                    m_windowsParallax[i].ActivateParallax();
                }
            }
        }
        private void CloseWindow()
        {
            Singleton<AudioController>.Instance.ReturnToMainMusic();

            // Switching to CLOSE before the fades start means further B presses during the
            // 0.4-second fade-out do not call CloseWindow again.
            m_windowState = WindowState.CLOSE;
            for (int i = 0; i < m_spritesToShow.Count; i++)
            {
                if (i == m_spritesToShow.Count - 1)
                {
                    // The callback waits for the last sprite's fade-out; with no sprites it is
                    // never called.
                    m_spritesToShow[i].DOFade(0f, 0.4f).SetEase(Ease.InOutSine).OnComplete(
                    () =>
                    {
                        if(windowClosedCallback != null)
                            windowClosedCallback();
                    });
                }
                else
                {
                    m_spritesToShow[i].DOFade(0f, 0.4f).SetEase(Ease.InOutSine);
                }
            }
            if (m_fogToShow.Count > 0)
            {
                for (int i = 0; i < m_fogToShow.Count; i++)
                {
                    m_fogToShow[i].DOFade(0f, 0.4f).SetEase(Ease.InOutSine);
                }
            }
            if (m_windowsParallax.Count > 0)
            {
                for (int i = 0; i < m_windowsParallax.Count; i++)
                {
                    m_windowsParallax[i].DeactivateParallax();
                }
            }
        }

        private void UpdateWindowState()
        {
            switch (m_windowState)
            {
                case WindowState.CLOSE:
                    break;
                case WindowState.OPEN:
                    if (Singleton<InputRewiredManager>.Instance.B_ButtonPressed)
                    {
                        CloseWindow();
                    }
                    break;
                default:
                    break;
            }
        }

    }
}
