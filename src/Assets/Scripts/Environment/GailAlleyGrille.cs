/*
 * Fades two sprite renderers in and out by the game clock and mirrors the lit state into the Ink
 * variable "gail_seguir_iluminado". Start sets the initial state with a 0.1 s fade. Update then
 * polls GlobalTime every frame, and m_isActive decides which transition is tested, so each fade
 * and Ink write happens once per change rather than every frame.
 */
using UnityEngine;
using DG.Tweening;
using Unwilling.Utils;
using Unwilling.Timer;
using Unwilling.Ink;

namespace Unwilling.Environment
{
    public class GailAlleyGrille : MonoBehaviour
    {
        [SerializeField] //Gail Alley grille on state
        SpriteRenderer m_windowOn;
        [SerializeField] //Gail alley light on state
        SpriteRenderer m_lightOn;

        /// <summary>
        /// True while the sprites are lit; Update uses it to test only for the opposite transition.
        /// </summary>
        bool m_isActive;

        void Start()
        {
            CheckIfIsActive();
        }

        void Update()
        {
            if (m_isActive)
            {
                CheckIfItHasToDeActivate();
            }
            else
            {
                CheckIfItHasToActivate();
            }
        }
        void OnDestroy()
        {

        }

        void CheckIfIsActive()
        {
            // Lit only on days 8 through 14 during hour 23; for example, day 10 at hour 23 lights
            // the sprites, but day 15 at hour 23 does not.
            if(Singleton<GlobalTime>.Instance.GameDay >= 8 && Singleton<GlobalTime>.Instance.GameDay < 15 && Singleton<GlobalTime>.Instance.GameHours == 23)
            {
                //Encender los spoites
                m_windowOn.DOFade(1, 0.1f);
                m_lightOn.DOFade(1, 0.1f);
                Singleton<InkManager>.Instance.SetVarState("gail_seguir_iluminado", true);
                m_isActive = true;
            }
            else
            {
                // The Ink variable is written false without touching sprite alpha, so the sprites
                // keep whatever alpha they start with.
                Singleton<InkManager>.Instance.SetVarState("gail_seguir_iluminado", false);
            }
        }

        void CheckIfItHasToActivate()
        {
            if (Singleton<GlobalTime>.Instance.GameDay >= 8 && Singleton<GlobalTime>.Instance.GameDay < 15 && Singleton<GlobalTime>.Instance.GameHours == 23)
            {
                //Encender los spoites
                m_windowOn.DOFade(1, 1).SetEase(Ease.Linear);
                m_lightOn.DOFade(1, 1).SetEase(Ease.Linear);
                Singleton<InkManager>.Instance.SetVarState("gail_seguir_iluminado", true);
                m_isActive = true;
            }
        }
        void CheckIfItHasToDeActivate()
        {
            // Example: on day 10, once the hour drops below 23 the sprites fade out over one
            // second and the Ink variable returns to false.
            if (Singleton<GlobalTime>.Instance.GameDay >= 8 && Singleton<GlobalTime>.Instance.GameDay < 16 && Singleton<GlobalTime>.Instance.GameHours < 23)
            {
                //Apagar los spoites
                m_windowOn.DOFade(0, 1).SetEase(Ease.Linear);
                m_lightOn.DOFade(0, 1).SetEase(Ease.Linear);
               Singleton<InkManager>.Instance.SetVarState("gail_seguir_iluminado", false);
                m_isActive = false;
            }
        }
    }
}
