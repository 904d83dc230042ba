/*
 * Runs the end of the bridge intro as a forward-only state machine polled from Update. When an ink
 * variable reaches the configured value while the UI is in its zero-valued state, the player is
 * stopped. After a first delay, every NpcController is transformed from shadow and moved down.
 * After a second delay, a closing text plays, and its callback stops the music and changes scene.
 * Separately, each TransitionManager activation increments an ink counter.
 */
using UnityEngine;
using Unwilling.Utils;
using Unwilling.Environment;
using Unwilling.Character;
using Unwilling.UI;
using Unwilling.Ink;
using Unwilling.Transitions;
using Unwilling.Audio;

namespace Unwilling
{
    public class IntroBridgeManager : MonoBehaviour
    {


        /// <summary>Name of the ink var that checks if all shadows have been talked</summary>
        [SerializeField] private string m_inkVarToCheck;
        /// <summary>The needed value to consider ink var have changed state</summary>
        [SerializeField] private int m_inkVariableDesiredValue;

        // Delaying values
        [Space(5)] [SerializeField] private float m_delaySinceSpeakingWithAllShadows = 2.5f;
        [SerializeField] private float m_delaySinceTransformingShadows = 3;


        // Timing
        private float m_currentTimeWaited = 0;


        // State controlling
        private IntroBridgeState m_introBridgeState;

        private enum IntroBridgeState
        {
            CHECK_SPEAK,
            WAIT_TO_TRANSFORM,
            WAIT_TO_END,
            ENDING
        }

        // Use this for initialization
        void Start()
        {
            // Subscribed here and removed in OnDestroy, so a destroyed manager stops incrementing
            // the counter.
            TransitionManager.TransitionActivated += IncreaseBridgeCounterVar;
        }

        // Update is called once per frame
        void Update()
        {
            switch (m_introBridgeState)
            {
                case IntroBridgeState.CHECK_SPEAK:
                    CheckShadowsSpokenTo();
                    break;

                case IntroBridgeState.WAIT_TO_TRANSFORM:
                    WaitForTransform();
                    break;

                case IntroBridgeState.WAIT_TO_END:
                    WaitToEnd();
                    break;

                case IntroBridgeState.ENDING:
                    break;
                default:
                    break;
            }

            // Called again after the switch, but it has no effect outside CHECK_SPEAK because its
            // condition also checks the state.
            CheckShadowsSpokenTo();
        }

        private void OnDestroy()
        {
            TransitionManager.TransitionActivated -= IncreaseBridgeCounterVar;
        }

        private void CheckShadowsSpokenTo()
        {
            // The ink value is cast to int, so the variable must hold an int.
            if ((int)Singleton<InkManager>.Instance.GetVarState(m_inkVarToCheck) == m_inkVariableDesiredValue && m_introBridgeState == IntroBridgeState.CHECK_SPEAK && Singleton<UIManager>.Instance.State == default(UIManager.UIState))
            {
                Singleton<PlayerController>.Instance.StopPlayer();
                m_introBridgeState = IntroBridgeState.WAIT_TO_TRANSFORM;
            }
        }

        private void WaitForTransform()
        {

            // Wait before transforming shadows
            if (m_currentTimeWaited > m_delaySinceSpeakingWithAllShadows)
            {
                m_introBridgeState = IntroBridgeState.WAIT_TO_END;
                m_currentTimeWaited = 0;

                foreach (var item in Object.FindObjectsOfType<NpcController>())
                {
                    item.TransformateFromShadow(null);
                    item.transform.position = new Vector3(item.transform.position.x, item.transform.position.y - 0.2f, item.transform.position.z);

                    var childTransforms = item.GetComponentsInChildren<Transform>();
                    foreach (var child in childTransforms)
                    {
                        // Matched by exact name, so any descendant named Char_Proj_Shadow gets
                        // local y -0.72.
                        if (child.name == "Char_Proj_Shadow")
                        {
                            child.localPosition = new Vector3(child.localPosition.x, -0.72f, child.localPosition.z);
                        }
                    }

                }
            }
            else
            {
                m_currentTimeWaited += Time.deltaTime;
            }
        }

        private void WaitToEnd()
        {
            if(m_currentTimeWaited >= m_delaySinceTransformingShadows)
            {
                m_introBridgeState = IntroBridgeState.ENDING;
                m_currentTimeWaited = 0;

                // Music stop, scene change and UI cleanup all wait until the Final_Intro_Node text
                // finishes.
                Singleton<UIManager>.Instance.StartJustText("Final_Intro_Node", () =>
                {
                    Singleton<AudioController>.Instance.StopMusic();
                    TransitionManager.ChangeSceneWithAnim("Rich_a3");
                    Singleton<UIManager>.Instance.JustTextHasEnded();
                });
            }
            else
            {
                m_currentTimeWaited += Time.deltaTime;
            }
        }

        private void IncreaseBridgeCounterVar()
        {
            // Read-modify-write of the ink counter, which must hold an int for the cast.
            Singleton<InkManager>.Instance.SetVarState<int>("PASADAS_DE_PUENTE", (int)Singleton<InkManager>.Instance.GetVarState("PASADAS_DE_PUENTE") + 1);
        }
    }
}
