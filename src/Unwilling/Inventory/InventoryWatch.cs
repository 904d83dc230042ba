/*
 * The watch element of the inventory. It switches a highlight image on selection, and each frame
 * while active it turns its needles to match GlobalTime's game clock. A negative z angle turns a
 * needle clockwise: 6 degrees per minute and 30 per hour, so 3:15 puts both needles at -90.
 */
using UnityEngine;
using Unwilling.Timer;
using Unwilling.Utils;

namespace Unwilling.Inventory
{
    public class InventoryWatch : InventoryElement
    {
        [SerializeField] private GameObject m_watchSelectedImg = null;

        [SerializeField] private RectTransform PARENTMINUTES = null;
        [SerializeField] private GameObject MINUTES = null;

        [SerializeField] private RectTransform m_needleMinutes = null;
        [SerializeField] private RectTransform m_needleHours = null;
        // This is 6°
        // This means that the next will be 6 * 2, 6 * 3, 6 * 4 ... and 6 * 59 obviously

        private void Update()
        {
            if (gameObject.activeInHierarchy)
                UpdateNeedles();
        }

        public override void SetActive()
        {
            m_watchSelectedImg.gameObject.SetActive(true);
        }
        public override void SetInactive()
        {
            m_watchSelectedImg.gameObject.SetActive(false);
        }

        private void UpdateNeedles()
        {
            m_needleMinutes.localEulerAngles = new Vector3(m_needleMinutes.localEulerAngles.x, m_needleMinutes.localEulerAngles.y, GetRotationFromMinute(Singleton<GlobalTime>.Instance.GameMinutes));
            // The hour needle takes the minute needle's x and y angles and only the hour count, so
            // it jumps once per hour: 3:59 is still -90. Hour 15 gives -450, the same orientation
            // as -90.
            m_needleHours.localEulerAngles = new Vector3(m_needleMinutes.localEulerAngles.x, m_needleMinutes.localEulerAngles.y, GetRotationFromHour(Singleton<GlobalTime>.Instance.GameHours));
        }
        private float GetRotationFromMinute(int minute)
        {
            return -6 * minute;
        }
        private float GetRotationFromHour(int hour)
        {
            return -30 * hour;
        }
    }
}
