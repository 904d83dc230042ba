/*
 * Turns the two hands of a clock face every frame to match the global game time. UpdateNeedles
 * reads GameHours and GameMinutes from the GlobalTime singleton. It sets each needle's local z
 * rotation from a piecewise dial mapping, and its local y scale from an ellipse radius, so the
 * hands seem to lie on a tilted face.
 */
using UnityEngine;
using Unwilling.Timer;
using Unwilling.Utils;

namespace Unwilling.Environment
{
    public class TownHallClock : MonoBehaviour
    {
        [SerializeField]
        private Transform m_needleMinutes;
        [SerializeField]
        private Transform m_needleHours;
        /// <summary>
        /// When true, minutes 0–15 and 31–45 (and the matching three-hour spans) cover 60 degrees
        /// each and the other two quarters cover 120; when false it is the reverse.
        /// </summary>
        [SerializeField]
        private bool m_isClockInverted = false;

        /// <summary>
        /// Semi-axes of the ellipses the needle lengths follow: at 0 or 180 degrees the scale
        /// equals the mayor value, at 90 or 270 it equals the minor value.
        /// </summary>
        private float mayorRadiusHour = 0.915f;
        private float minorRadiusHour = 0.622f;
        private float mayorRadiusMinute = 0.8f;
        private float minorRadiusMinute = 0.6186982f;

        void Update()
        {
            if (gameObject.activeInHierarchy)
            {
                UpdateNeedles();
            }
        }

        private void UpdateNeedles()
        {
            // Only the z angle and the y scale are replaced; the other components are read back
            // unchanged. The hour hand uses whole hours only, so it jumps once per hour.
            m_needleHours.localEulerAngles = new Vector3(m_needleHours.localEulerAngles.x, m_needleHours.localEulerAngles.y, GetRotationFromHour(Singleton<GlobalTime>.Instance.GameHours));
            // The scale uses a uniform 30 degrees per hour shifted by 33 degrees, not the
            // piecewise rotation angle; minutes below use 6 degrees each and a shift of -33.
            m_needleHours.localScale = new Vector3(m_needleHours.localScale.x, GetScaleFromHour(Singleton<GlobalTime>.Instance.GameHours, 33), m_needleHours.localScale.z);
           
           
            m_needleMinutes.localEulerAngles = new Vector3(m_needleMinutes.localEulerAngles.x, m_needleMinutes.localEulerAngles.y, GetRotationFromMinute(Singleton<GlobalTime>.Instance.GameMinutes));
            m_needleMinutes.localScale = new Vector3(m_needleMinutes.localScale.x, GetScaleFromMinutes(Singleton<GlobalTime>.Instance.GameMinutes, -33), m_needleMinutes.localScale.z);
        }
        /// <summary>
        /// Integer arithmetic gives whole degrees: non-inverted minute 7 gives 7*120/15 = 56, and
        /// minute 20 gives 120 + 5*60/15 = 140. Minutes outside 0–59 give 0. Negating makes the
        /// hand turn clockwise, because positive z rotation in Unity is counterclockwise.
        /// </summary>
        private float GetRotationFromMinute(int minute)
        {
            float deg = 0f;
            if (m_isClockInverted)
            {
                if (minute >= 0 && minute <= 15)
                {
                    deg = minute * 60 / 15;
                }
                else if (minute >= 16 && minute <= 30)
                {
                    deg = 60 + ((minute - 15) * 120 / 15);
                }
                else if (minute >= 31 && minute <= 45)
                {
                    deg = 180 + ((minute - 30) * 60 / 15);
                }
                else if (minute >= 46 && minute <= 59)
                {
                    deg = 240 + ((minute - 45) * 120 / 15);
                }
            }
            else
            {
                if (minute >= 0 && minute <= 15)
                {
                    deg = minute * 120 / 15;
                }
                else if (minute >= 16 && minute <= 30)
                {
                    deg = 120 + ((minute - 15) * 60 / 15);
                }
                else if (minute >= 31 && minute <= 45)
                {
                    deg = 180 + ((minute - 30) * 120 / 15);
                }
                else if (minute >= 46 && minute <= 59)
                {
                    deg = 300 + ((minute - 45) * 60 / 15);
                }
            }
            return -deg;
        }

        /// <summary>
        /// hour % 3 is the step inside each three-hour quarter, so 1 and 13 land on the same angle.
        /// Non-inverted hour 4 gives 1*20 + 120 = 140, and hour 7 gives 1*40 + 180 = 220. Hours 0
        /// and 12 give 0.
        /// </summary>
        private float GetRotationFromHour(int hour)
        {
            float deg = 0f;
            if (m_isClockInverted)
            {
                if ((hour >= 0 && hour <= 2) || (hour >= 12 && hour <= 14))
                {
                    if (hour == 0) { hour = 24; }
                    deg = hour % 3 * 20;
                }
                else if ((hour >= 3 && hour <= 5) || (hour >= 15 && hour <= 17))
                {
                    deg = hour % 3 * 40 + 60;
                }
                else if ((hour >= 6 && hour <= 8) || (hour >= 18 && hour <= 20))
                {
                    deg = hour % 3 * 20 + 180;
                }
                else if ((hour >= 9 && hour <= 11) || (hour >= 21 && hour <= 23))
                {
                    deg = hour % 3 * 40 + 240;
                }
            }
            else
            {
                if ((hour >= 0 && hour <= 2) || (hour >= 12 && hour <= 14))
                {
                    if (hour == 0) { hour = 24; }
                    deg = hour % 3 * 40;
                }
                else if ((hour >= 3 && hour <= 5) || (hour >= 15 && hour <= 17))
                {
                    deg = hour % 3 * 20 + 120;
                }
                else if ((hour >= 6 && hour <= 8) || (hour >= 18 && hour <= 20))
                {
                    deg = hour % 3 * 40 + 180;
                }
                else if ((hour >= 9 && hour <= 11) || (hour >= 21 && hour <= 23))
                {
                    deg = hour % 3 * 20 + 300;
                }
            }
            return -deg;
        }
        /// <summary>
        /// Polar radius of the ellipse, ab / sqrt((b cos t)^2 + (a sin t)^2), used directly as the
        /// y scale; for hour 0 the angle is -33 degrees and the result is about 0.79.
        /// </summary>
        private float GetScaleFromHour(int hour, int deviation)
        {
            float deg = -30 * hour - deviation;
            float radians = deg * Mathf.Deg2Rad;
            float divisorHour = Mathf.Sqrt((Mathf.Pow(minorRadiusHour * Mathf.Cos(radians), 2f) + Mathf.Pow(mayorRadiusHour * Mathf.Sin(radians), 2f)));
            return ((mayorRadiusHour * minorRadiusHour) / divisorHour);
        }
        /// <summary>
        /// Same formula with the minute axes; minute 0 gives +33 degrees and about 0.73, the
        /// formula being unchanged by the sign of the angle.
        /// </summary>
        private float GetScaleFromMinutes(int minute, int deviation)
        {
            float deg = -6 * minute - deviation;
            float radians = deg * Mathf.Deg2Rad;
            float divisorMinute = Mathf.Sqrt((Mathf.Pow(minorRadiusMinute * Mathf.Cos(radians), 2f) + Mathf.Pow(mayorRadiusMinute * Mathf.Sin(radians), 2f)));
            return ((mayorRadiusMinute * minorRadiusMinute) / divisorMinute);
        }
    }
}
