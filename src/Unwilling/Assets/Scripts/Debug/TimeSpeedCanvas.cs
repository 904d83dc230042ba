/*
 * Shows the current time scale as a multiplier, so 0.5 becomes "x0.5". The text is cleared at
 * normal speed (1) and when paused (0).
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeSpeedCanvas : MonoBehaviour
{

    [SerializeField]
    private Text m_timeSpeedText;

    private void Update()
    {
        if (Time.timeScale != 1f && Time.timeScale > 0f)
        {
            m_timeSpeedText.text = "x" + Time.timeScale.ToString();
        }
        else
        {
            m_timeSpeedText.text = string.Empty;
        }
    }
}
