/*
 * Builds the debug overlays: a disabled time canvas with the clock texts, an FPS counter and a
 * time-speed readout, and a disabled mission canvas with a dropdown of missions and a load button.
 * The DebugManager is created first with a flag read from the environment and is later handed to
 * the mission debugger. The dropdown's options and its first shown name both come from the
 * MissionsDebugDataSO asset loaded here.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Unwilling.ScriptableObjects;
using Unwilling.Timer;
using Unwilling.UDebug;
using Unwilling.Utils;

namespace Unwilling.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The debug overlays, hidden until their keys (F1: the clock, with the frame rate and the time's speed; F2:
        /// the mission loader) show them. The DebugManager allows them only in a development run: UNWILLING_DEBUG=1.
        /// </summary>
        static partial void BuildDebug(Persistent scene)
        {
            DebugManager debug = Build.Add<DebugManager>("DebugManager");
            // The variable must equal "1" exactly; if it is unset or has any other value, the flag
            // is false.
            Build.Set(debug, "m_canUseDebug", System.Environment.GetEnvironmentVariable("UNWILLING_DEBUG") == "1");

            Canvas timeCanvas = Build.Add<Canvas>("Time_Canvas");
            timeCanvas.enabled = false;
            TimeCanvas time = timeCanvas.gameObject.AddComponent<TimeCanvas>();
            // Each text object is named by its field minus the "m_" prefix, so m_minutes gives
            // minutes and m_curentInkKnot gives curentInkKnot.
            foreach (string field in new[] { "m_minutes", "m_seconds", "m_ingameHours", "m_ingameMinutes", "m_ingameDay", "m_curentInkKnot" })
            {
                Build.Set(time, field, Build.Text(field.Substring(2), timeCanvas.transform));
            }

            FPSCounter fps = Build.Add<FPSCounter>("FPS_Counter", timeCanvas.transform);
            // These field names have no "m_" prefix, so they are used whole as the object names.
            foreach (string field in new[] { "currentFPStext", "avgFPStext", "minFPStext", "maxFPStext" })
            {
                Build.Set(fps, field, Build.Text(field, fps.transform));
            }
            Build.Set(fps, "highFpsColor", Color.green);
            Build.Set(fps, "midFpsColor", Color.yellow);
            Build.Set(fps, "lowFpsColor", Color.red);
            // F3 is the single key in this list.
            Build.Set(fps, "resetValuesKey", new List<KeyCode> { KeyCode.F3 });

            TimeSpeedCanvas speed = Build.Add<TimeSpeedCanvas>("Time_Speed", timeCanvas.transform);
            Build.Set(speed, "m_timeSpeedText", Build.Text("Time_Speed_Text", speed.transform));

            Canvas missionCanvas = Build.Add<Canvas>("Mission_Debugger");
            missionCanvas.enabled = false;
            MissionDebugger missions = missionCanvas.gameObject.AddComponent<MissionDebugger>();
            MissionsDebugDataSO data = Assets.Load<MissionsDebugDataSO>("Mission_Debug_Data");
            Dropdown dropdown = Build.Rect("Missions", missionCanvas.transform).gameObject.AddComponent<Dropdown>();
            // Options follow the order of MissionDataDebug, so option index i names mission i.
            dropdown.AddOptions(data.MissionDataDebug.Select(m => m.MissionName).ToList());
            // The listener ignores the new index and passes the dropdown itself.
            dropdown.onValueChanged.AddListener(_ => missions.SetMissionToActivate(dropdown));
            // Reading index 0 requires MissionDataDebug to have at least one entry; an empty list
            // throws here.
            Text chosen = Build.Text("Chosen", dropdown.transform, data.MissionDataDebug[0].MissionName);
            // Mission_To_Load is a child of Chosen and starts with the same text, the first
            // mission's name.
            Build.Set(missions, "m_missionToLoadText", Build.Text("Mission_To_Load", chosen.transform, chosen.text));
            Button load = Build.Rect("Load", missionCanvas.transform).gameObject.AddComponent<Button>();
            Build.Text("Load_Text", load.transform, "Load");
            load.onClick.AddListener(missions.LoadMission);
            Build.Set(missions, "m_missionDebugDataSO", data);
            Build.Set(missions, "m_debugManager", debug);
        }
    }
}
