using UnityEngine;
using Unwilling.Character;
using Unwilling.Environment;
using Unwilling.Interior;
using Unwilling.Missions;
using Unwilling.ScriptableObjects;

namespace Unwilling.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The police station of August's quarter: the policeman at its door, who takes a report (and goes, once he
        /// has it: PoliceMissionDemo), and its office, where Harriet is held once arrested (a mission object of the
        /// bloody week, semana_sangre, shown while the story has her "detener") and where the police bring the player
        /// as a witness (PoliceInterrogateMission).
        /// </summary>
        public static void PoliceStation(Quadrant quadrant, MissionObjectsManager missionObjects)
        {
            Venue station = BuildVenue(quadrant, "Police_Station", "Interior_Police_Station_Office", InteriorManager.InteriorToTransition.POLICE_STATION,
                new Vector2(4f, 6f), None<InteriorTimetableDataSO>());
            NpcController harriet = MissionNpc(missionObjects, "HARRIET_UNDER_ARREST", "HARRIET", new Vector2(5f, 6.5f));
            Build.Set(harriet.GetComponent<NpcRoaming>(), "m_currentInterior", station.Interior.name);
            MissionObject arrested = harriet.GetComponent<MissionObject>();
            Build.Set(arrested, "m_additionalInkVariableName", "semana_sangre");
            Build.Set(arrested, "m_additionalInkVariableState", "detener");
            Build.Set(arrested, "m_inkVariableActivates", true);

            NpcController policeman = StoryNpc("POLICEMAN", quadrant.Root, new Vector2(5.6f, 2.2f), "POLICIA_COMISARIA", true);
            PoliceMissionDemo report = Build.Add<PoliceMissionDemo>("PoliceMissionDemo", station.Manager.transform.parent);
            Build.Set(report, "m_policiaNpcGameObject", policeman.gameObject);
            Build.Set(report, "m_talkedWithPoliciaVariable", "policia_comisaria_hablado");

            PoliceInterrogateMission witness = Build.Add<PoliceInterrogateMission>("PoliceInterrogateMission", quadrant.Root);
            Build.Set(witness, "m_betweenSprite", station.Between);
            Build.Set(witness, "m_exteriorCol", station.Exterior);
            Build.Set(witness, "m_interior", station.Interior);

            // The scene's camera looks at the station, where the police bring the player (in the frame that loads it
            // the camera of the scene left is still the main one); the quadrant stands where Harriet's arrest puts him
            // in the office, at (123.76, 109.55)
            quadrant.Camera.transform.position = new Vector3(4f, 6f, -10f);
            Vector3 offset = new Vector2(123.76f, 109.55f) - new Vector2(3.5f, 5.8f);
            quadrant.Root.position += offset;
            quadrant.Camera.transform.position += offset;
        }
    }
}
