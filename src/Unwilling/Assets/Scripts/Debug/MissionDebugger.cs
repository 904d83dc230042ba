/*
 * Debug panel that jumps the game to a chosen mission setup. SetMissionToActivate copies a
 * dropdown selection into a label. LoadMission later looks that label's text up in the mission
 * debug data asset. For a match it rewrites the day, hour, Ink variables and player state, then
 * changes scene to the mission's quadrant. Update shows or hides the canvas, but only while the
 * debug manager allows debug use.
 */
using UnityEngine;
using UnityEngine.UI;
using Unwilling.Character;
using Unwilling.Ink;
using Unwilling.Missions;
using Unwilling.ScriptableObjects;
using Unwilling.Timer;
using Unwilling.Transitions;
using Unwilling.Utils;
using System;

namespace Unwilling.UDebug
{
    public class MissionDebugger : MonoBehaviour
    {

        [SerializeField]
        private Text m_missionToLoadText;
        [SerializeField]
        private MissionsDebugDataSO m_missionDebugDataSO;
        [SerializeField]
        private DebugManager m_debugManager;

        /// <summary>
        /// Cached in Awake so Update can flip its enabled flag. The panel hides without disabling
        /// this component, so the component keeps listening for the toggle input.
        /// </summary>
        private Canvas m_thisCanvas;

        private void Awake()
        {
            m_thisCanvas = GetComponent<Canvas>();
        }

        private void Update()
        {
            if (m_debugManager.CanUseDebug)
            {
                if (DebugManager.InputToggleMissionDebugger())
                    m_thisCanvas.enabled = !m_thisCanvas.enabled;
            }
        }


        public void SetMissionToActivate(Dropdown myDropdown)
        {
            m_missionToLoadText.text = myDropdown.options[myDropdown.value].text;

            // The same option text is also written to the Text on the label's parent, so that
            // parent must carry a Text component.
            m_missionToLoadText.transform.parent.GetComponent<Text>().text = myDropdown.options[myDropdown.value].text;
        }

        public void LoadMission()
        {
            // Every entry whose name matches the label is applied, in order. With no match nothing
            // changes and no scene load happens.
            foreach (var mission in m_missionDebugDataSO.MissionDataDebug)
            {


                if (mission.MissionName == m_missionToLoadText.text)
                {
                    //Deactivate Completed Missions
                    MissionDataManager.Instance.DeactivateCompletedMissions();

                    //Change Days to
                    GlobalTime.Instance.DebugAdvanceDay(mission.dayToChange);
                    // Runs after the day advance and before the hour and Ink variables are set.
                    InkManager.Instance.NewIngameDay();

                    //Change Hour
                    GlobalTime.Instance.SetHourAndMinutes(mission.hourToChange, mission.minutesToChange);

                    //Change Ink Vars
                    for (int j = 0; j < mission.inkVariablesToChange.Length; j++)
                    {
                        switch (mission.typeOfInkVariable[j])
                        {
                            case MissionsDebugDataSO.InkVariableType.STRING:
                                InkManager.Instance.SetVarState<string>(mission.inkVariablesToChange[j], mission.inkValuesVariableChange[j]);
                                break;

                            case MissionsDebugDataSO.InkVariableType.BOOL:
                                // Convert.ToBoolean on a string accepts only "True" or "False" in
                                // any letter case, with surrounding spaces allowed. Anything else,
                                // such as "1", throws FormatException.
                                InkManager.Instance.SetVarState<bool>(mission.inkVariablesToChange[j], Convert.ToBoolean(mission.inkValuesVariableChange[j]));
                                break;

                            case MissionsDebugDataSO.InkVariableType.NUMBER:
                                // Convert.ToInt32 parses the string as a decimal integer, so "12"
                                // becomes 12 and "1.5" throws.
                                InkManager.Instance.SetVarState<int>(mission.inkVariablesToChange[j], Convert.ToInt32(mission.inkValuesVariableChange[j]));
                                break;
                        }
                    }

                    Transform playerTrans = PlayerController.Instance.transform;
                    // Player sprites left on the MG_Interior sorting layer are moved back to
                    // Mid-Ground, and footsteps are switched to the exterior sound before the
                    // scene change.
                    SpriteRenderer[] sprites = playerTrans.GetComponentsInChildren<SpriteRenderer>();

                    foreach (var sprite in sprites)
                    {
                        if (sprite.sortingLayerName == "MG_Interior")
                        {
                            sprite.sortingLayerName = "Mid-Ground";
                        }
                    }

                    playerTrans.GetComponent<CharacterAudioController>().ChangeStepSoundTo(CharacterAudioController.StepType.EXTERIOR);

                    PlayerController.Instance.ResetVariables();

                    //Game flow on top - Enable transition if needed and change the Scene
                    TempDataHolder.TransitionActivated = true;
                    TempDataHolder.ReactivateCamera = true;
                    TempDataHolder.PlayerPosOffsetTransition = 0f;

                    TransitionManager.ChangeSceneWithAnim(mission.QuadrantToTeleport);
                }
            }
        }
    }
}
