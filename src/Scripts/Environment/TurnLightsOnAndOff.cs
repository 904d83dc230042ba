/*
 * Fades the sprites of a place on at its opening time and off at its closing time, using that game
 * day's row of a timetable asset. Start decides whether the place is still to open, is open or has
 * closed. Update then checks about once a second and advances the state from open to close to
 * finished. One list of lights goes to full alpha and the other to 0.6, and both fade to zero at
 * closing.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Unwilling.ScriptableObjects;
using Unwilling.Timer;
using Unwilling.Utils;

namespace Unwilling.Environment
{
    public class TurnLightsOnAndOff : MonoBehaviour
    {
        [SerializeField] private InteriorTimetableDataSO m_timetableOfThePlace;
        [SerializeField] private List<SpriteRenderer> m_lightsToTurnOnAndOffEntirely = new List<SpriteRenderer>();
        [SerializeField] private List<SpriteRenderer> m_lightsToTurnOnAndOffHalf = new List<SpriteRenderer>();
        /// <summary>
        /// Start sets at most one of the three flags. TurnLightsOn moves the state from opening to
        /// closing, and TurnLightsOff sets the closed flag, which ends the checks.
        /// </summary>
        private bool m_willShopOpen, m_willShopClose;
        private bool m_hasShopClosed;
        private float m_timerToCheck;

        private void Start() {
            CheckLightsAreOnOrOff();
        }

        private void Update() {
            // The timer counts up only while it is below one second; reaching it triggers one
            // check and a reset. Once closed, no further checks occur.
            if (!m_hasShopClosed && m_timerToCheck >= 1f) {
                m_timerToCheck = 0f;
                // GameDay counts from one, so day 1 reads row 0 of DailyTimeTable.
                if (m_willShopOpen && TimeExtensions.IsCurrentTimeAMinuteEarlierThanCurrentTime(m_timetableOfThePlace.DailyTimeTable[Singleton<GlobalTime>.Instance.GameDay - 1].openingHour, m_timetableOfThePlace.DailyTimeTable[Singleton<GlobalTime>.Instance.GameDay - 1].openingMinute)) {
                    this.TurnLightsOn();
                }
                else if (m_willShopClose && TimeExtensions.IsCurrentTimeAMinuteEarlierThanCurrentTime(m_timetableOfThePlace.DailyTimeTable[Singleton<GlobalTime>.Instance.GameDay - 1].closingHour, m_timetableOfThePlace.DailyTimeTable[Singleton<GlobalTime>.Instance.GameDay - 1].closingMinute)) {
                    this.TurnLightsOff();
                }
            }
            else {
                m_timerToCheck += Time.deltaTime;
            }
        }

        private void CheckLightsAreOnOrOff() {
            // Opening is tested first. A time before opening therefore only marks the lights to
            // come on and leaves their alpha as the scene set it.
            if (TimeExtensions.IsCurrentTimeSoonerThanCheckTime(m_timetableOfThePlace.DailyTimeTable[Singleton<GlobalTime>.Instance.GameDay - 1].openingHour, m_timetableOfThePlace.DailyTimeTable[Singleton<GlobalTime>.Instance.GameDay - 1].openingMinute)) {
                m_willShopOpen = true;
            }
            else if (TimeExtensions.IsCurrentTimeSoonerThanCheckTime(m_timetableOfThePlace.DailyTimeTable[Singleton<GlobalTime>.Instance.GameDay - 1].closingHour, m_timetableOfThePlace.DailyTimeTable[Singleton<GlobalTime>.Instance.GameDay - 1].closingMinute)
                    && TimeExtensions.IsCurrentTimeLaterThanCheckTime(m_timetableOfThePlace.DailyTimeTable[Singleton<GlobalTime>.Instance.GameDay - 1].openingHour, m_timetableOfThePlace.DailyTimeTable[Singleton<GlobalTime>.Instance.GameDay - 1].openingMinute)) {
                m_willShopClose = true;
            }
            else if (TimeExtensions.IsCurrentTimeLaterThanCheckTime(m_timetableOfThePlace.DailyTimeTable[Singleton<GlobalTime>.Instance.GameDay - 1].closingHour, m_timetableOfThePlace.DailyTimeTable[Singleton<GlobalTime>.Instance.GameDay - 1].closingMinute)) {
                m_hasShopClosed = true;
            }

            // Only the open state sets alpha right away, and it uses the same targets the fade-in
            // uses, so loading mid-day matches a completed fade.
            if (m_willShopClose) {
                foreach (SpriteRenderer item in m_lightsToTurnOnAndOffEntirely) {
                    item.color = new Color(item.color.r, item.color.g, item.color.b, 1);
                }
                foreach (SpriteRenderer item in m_lightsToTurnOnAndOffHalf) {
                    item.color = new Color(item.color.r, item.color.g, item.color.b, 0.6f);
                }
            }
        }

        private void TurnLightsOn() {
            m_willShopOpen = false;
            m_willShopClose = true;
            foreach (SpriteRenderer item in m_lightsToTurnOnAndOffEntirely) {
                // Each tween fades only the alpha over two seconds and keeps the sprite's colour.
                item.DOFade(1f, 2f).SetEase(Ease.InOutSine);
            }
            foreach (SpriteRenderer item in m_lightsToTurnOnAndOffHalf) {
                item.DOFade(0.6f, 2f).SetEase(Ease.InOutSine);
            }
        }

        private void TurnLightsOff() {
            m_willShopClose = false;
            m_hasShopClosed = true;
            foreach (SpriteRenderer item in m_lightsToTurnOnAndOffEntirely) {
                item.DOFade(0f, 2f).SetEase(Ease.InOutSine);
            }
            foreach (SpriteRenderer item in m_lightsToTurnOnAndOffHalf) {
                item.DOFade(0f, 2f).SetEase(Ease.InOutSine);
            }            
        }
    }
}
