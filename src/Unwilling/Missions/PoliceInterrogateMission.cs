/*
 * When the player is flagged to spawn in bed and either of two Ink story variables holds a given
 * value, Start puts the scene into the police station office state. It snaps the camera to the
 * player and makes it follow them. It shows the interior and disables the exterior collider. It
 * moves the player's sprites onto the interior sorting layer and switches to indoor step sounds.
 * It then turns the player north-west, registers the office interior, stops the player and clears
 * the spawn flag.
 */
using UnityEngine;
using Unwilling.Interior;
using Unwilling.Camera;
using Unwilling.Character;
using Unwilling.Ink;
using Unwilling.Utils;

namespace Unwilling.Missions
{
    public class PoliceInterrogateMission : MonoBehaviour
    {
        [SerializeField] SpriteRenderer m_betweenSprite;
        [SerializeField] Collider2D m_exteriorCol;
        [SerializeField] GameObject m_interior;
        private string m_interiorSortingLayerName = "MG_Interior";

        private Transform m_playerTrans;

        private void Start()
        {
            // Because && binds tighter than ||, the bed flag must be set alongside either variable
            // match.
            if (TempDataHolder.InstantiateInBedPlayer && Singleton<InkManager>.Instance.GetVarState("august_interrogatorio_progreso").ToString() == "progreso" ||TempDataHolder.InstantiateInBedPlayer && Singleton<InkManager>.Instance.GetVarState("semana_sangre_progreso").ToString() == "detener")
            {
                Transform playerTrans = Singleton<PlayerController>.Instance.transform;
                // The camera's own z is kept so it stays at its rendering depth.
                UnityEngine.Camera.main.transform.position = new Vector3(playerTrans.position.x, playerTrans.position.y, UnityEngine.Camera.main.transform.position.z);
                UnityEngine.Camera.main.GetComponent<CameraManager>().StartPlayerFollow(playerTrans);
                UnityEngine.Camera.main.GetComponent<CameraManager>().ClampPosToBounds = false;
                m_betweenSprite.color = Color.white;
                m_interior.SetActive(true);
                m_exteriorCol.enabled = false;
                m_playerTrans = Singleton<PlayerController>.Instance.transform;

                SpriteRenderer[] renderers = m_playerTrans.GetComponentsInChildren<SpriteRenderer>();

                foreach (SpriteRenderer r in renderers)
                {
                    // Only "Mid-Ground" renderers move; sprites on other layers keep theirs.
                    if (r.sortingLayerName == "Mid-Ground")
                    {
                        r.sortingLayerName = m_interiorSortingLayerName;
                    }
                }
                m_playerTrans.GetComponent<CharacterAudioController>().ChangeStepSoundTo(CharacterAudioController.StepType.INTERIOR);

                // The look target is the collider's centre pushed one isometric north-west step.
                Singleton<PlayerController>.Instance.GetComponent<CharacterAnimationController>().LookAt(m_playerTrans.position + (Vector3)Isometric.IsoVector2.NW + (Vector3)m_playerTrans.GetComponent<Collider2D>().offset);
                Singleton<PlayerController>.Instance.SetInterior(InteriorManager.InteriorToTransition.POLICE_STATION, "Interior_Police_Station_Office");
                Singleton<PlayerController>.Instance.StopPlayer();
                // Clearing the flag stops this setup from running again on a later scene start.
                TempDataHolder.InstantiateInBedPlayer = false;
            }
        }
    }
}
