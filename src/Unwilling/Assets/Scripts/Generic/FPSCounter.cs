/*
 * Debug frame-rate readout. After a 2-second wait it computes the current rate every frame. Every
 * 0.2 seconds it shows that rate and a rolling average. It also tracks the lowest and highest
 * rates seen and colours each value against two thresholds. Holding every key in resetValuesKey at
 * once clears the min and max.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Unwilling.UDebug;

namespace Unwilling.Utils
{
    public class FPSCounter : MonoBehaviour
    {
        [SerializeField]
        private Text currentFPStext;
        [SerializeField]
        private Text avgFPStext;
        [SerializeField]
        private Text minFPStext;
        [SerializeField]
        private Text maxFPStext;

        [SerializeField]
        private int highFPSThreshold = 60;
        [SerializeField]
        private int midFPSThreshold = 30;

        [SerializeField]
        private Color highFpsColor;
        [SerializeField]
        private Color midFpsColor;
        [SerializeField]
        private Color lowFpsColor;

        /// <summary>
        /// All listed keys must be held in the same frame; with an empty list the reset runs every
        /// frame.
        /// </summary>
        [SerializeField]
        private List<KeyCode> resetValuesKey = new List<KeyCode>();

        /// <summary>
        /// Display interval in seconds; the 30-slot average buffer therefore spans about 6 seconds
        /// of samples.
        /// </summary>
        private float time = 0.2f;
        private float currTime;

        /// <summary>
        /// Starts at infinity so the first measured frame becomes the minimum.
        /// </summary>
        private float minFPS = float.PositiveInfinity;
        private float maxFPS;

        private float timeToWaitForLoad = 2f;
        private bool waitForLoad;

        /// <summary>
        /// Ring buffer of displayed samples; avgFPSCounter is the next slot and wraps to 0 after
        /// 29.
        /// </summary>
        private float[] avgFPS = new float[30];
        private int avgFPSCounter = 0;

        private void Awake()
        {

        }

        private void Update()
        {
            CheckIfResetValues();
            CheckIfToggle();
            UpdateFpsValues();
        }

        private void CheckIfResetValues()
        {
            bool alreadyPressed = true;

            foreach (var key in resetValuesKey)
            {
                if (!UnityEngine.Input.GetKey(key))
                {
                    alreadyPressed = false;
                }
            }

            if (alreadyPressed)
            {
                minFPS = float.PositiveInfinity;
                minFPStext.text = string.Empty;

                maxFPS = 0f;
                maxFPStext.text = string.Empty;
            }
        }

        private void CheckIfToggle()
        {

            if (DebugManager.InputToggleTimeCanvas())
            {
            }
        }

        private void UpdateFpsValues()
        {
            // Until waitForLoad is set, frames only add to currTime, so nothing is measured during
            // the first 2 seconds.
            if (waitForLoad)
            {
                currTime += Time.deltaTime;

                // Rounded to a whole number. A 0.016 s frame gives 1 / 0.016 = 62.5, which rounds
                // to 62 because Mathf.RoundToInt rounds halves to even.
                float fps = Mathf.RoundToInt(1f / Time.deltaTime);

                if (currTime > time)
                {
                    currentFPStext.text = fps.ToString();
                    SetTextColor(currentFPStext, fps);
                    currTime = 0f;

                    avgFPS[avgFPSCounter] = fps;
                    avgFPSCounter += 1;

                    if (avgFPSCounter >= avgFPS.Length)
                        avgFPSCounter = 0;

                    float fpsSum = 0f;
                    int fpsCountZero = 0;
                    for (int i = 0; i < avgFPS.Length; i++)
                    {
                        fpsSum += avgFPS[i];

                        // Slots still at 0 are unfilled and left out of the divisor. After samples
                        // 60, 58 and 62, the sum is 180 over 30 - 27 = 3 slots, giving 60.
                        if (Mathf.Approximately(avgFPS[i], 0f))
                            fpsCountZero += 1;
                    }

                    fpsSum = Mathf.RoundToInt(fpsSum / (avgFPS.Length - fpsCountZero));
                    avgFPStext.text = "[" + fpsSum + "]";

                    SetTextColor(avgFPStext, fpsSum);
                }

                //Set Min & Max values
                if (fps < minFPS)
                {
                    // Min and max are checked every frame, not every 0.2 seconds. Because the max
                    // check is an else-if, a frame that lowers the minimum is not tested against
                    // the maximum, so the first measured frame sets only the minimum.
                    minFPS = fps;
                    minFPStext.text = minFPS.ToString();

                    SetTextColor(minFPStext, minFPS);
                }
                else if (fps > maxFPS)
                {
                    maxFPS = fps;
                    maxFPStext.text = maxFPS.ToString();

                    SetTextColor(maxFPStext, maxFPS);
                }
            }
            else
            {
                currTime += Time.deltaTime;

                if (currTime > timeToWaitForLoad)
                {
                    waitForLoad = true;
                    currTime = 0f;
                }
            }
        }

        private void SetTextColor(Text text, float fps)
        {
            // Both comparisons are strict: with thresholds 60 and 30, 61 is high, 60 is mid, and
            // 30 is low.
            if (fps > highFPSThreshold)
                text.color = highFpsColor;
            else if (fps > midFPSThreshold)
                text.color = midFpsColor;
            else
                text.color = lowFpsColor;
        }
    }
}
