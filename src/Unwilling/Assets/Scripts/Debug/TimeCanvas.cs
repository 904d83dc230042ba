/*
 * Debug overlay that copies values into its text fields every frame. It shows real elapsed minutes
 * and seconds, the in-game hour, minute and day from GlobalTime, and the current Ink knot. It
 * shows or hides its canvas when the time-canvas toggle input fires.
 */
using Unwilling.Ink;
using Unwilling.UDebug;
using Unwilling.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Unwilling.Timer
{

    public class TimeCanvas : MonoBehaviour
    {
        [SerializeField]
        private Text m_minutes;
        [SerializeField]
        private Text m_seconds;
        [SerializeField]
        private Text m_ingameHours;
        [SerializeField]
        private Text m_ingameMinutes;
        [SerializeField]
        private Text m_ingameDay;
        [SerializeField]
        private Text m_curentInkKnot;


        private Canvas m_thisCanvas;
        private void Awake()
        {
            m_thisCanvas = GetComponent<Canvas>();
        }
        private void Update()
        {
            m_minutes.text = GlobalTime.Instance.RealMinutes.ToString();
            m_seconds.text = GlobalTime.Instance.RealSeconds.ToString();
            m_ingameHours.text = GlobalTime.Instance.GameHours.ToString();
            m_ingameMinutes.text = GlobalTime.Instance.GameMinutes.ToString();

            m_ingameDay.text = "Day: " + GlobalTime.Instance.GameDay.ToString();

            // An empty knot string is skipped, so the label keeps showing the last non-empty knot.
            if (!string.IsNullOrEmpty(InkManager.Instance.GetCurrentKnotString()))
            {
                m_curentInkKnot.text = InkManager.Instance.GetCurrentKnotString();
            }

            // Unlike the mission debugger, this toggle is not gated by DebugManager.CanUseDebug.
            if (DebugManager.InputToggleTimeCanvas())
            {
                m_thisCanvas.enabled = !m_thisCanvas.enabled;
            }
        }

    }
}
