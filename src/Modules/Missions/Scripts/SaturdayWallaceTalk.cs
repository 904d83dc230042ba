/*
 * On scene start, puts the player straight into an interior office if a bed-spawn flag is set and
 * two InkManager story variables hold given values. It sets up the camera, shows the interior
 * objects, turns off the exterior collider, and moves the player's sprites onto the interior
 * layer. It also switches step sounds and facing, registers the interior with PlayerController,
 * and stops the player. The flag is cleared at the end, so this setup is not run again from the
 * same flag.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Unwilling.Character;
using Unwilling.Utils;
using Unwilling.Ink;
using Unwilling.Scenes;
using Unwilling.UI;
using DG.Tweening;
using Unwilling.Transitions;
using Unwilling.Timer;
using Unwilling.Environment;
using Unwilling.Interior;
using UnityEngine.Video;
using static Unwilling.UI.UIExtensions;
using Unwilling.Camera;
using Unwilling.Audio;
using Unwilling.Isometric;

namespace Unwilling.Missions
{
    public class SaturdayWallaceTalk : MonoBehaviour
    {
        #region Editor variables
        [SerializeField]
        SpriteRenderer m_betweenSprite = null;
        [SerializeField]
        Collider2D m_exteriorCol = null;
        [SerializeField]
        GameObject m_interior = null;
        #endregion

        #region Script variables
        Transform m_playerTrans;
        string m_interiorSortingLayerName = "MG_Interior";
        #endregion

        private void Start()
        {
            // All three checks must pass: the bed-spawn flag, and two story variables compared as
            // strings. Otherwise Start does nothing.
            if (TempDataHolder.InstantiateInBedPlayer && Singleton<InkManager>.Instance.GetVarState("sabado_rico_progreso").ToString() == "inicio" && Singleton<InkManager>.Instance.GetVarState("sabado").ToString() == "rico")
            {
                Transform playerTrans = Singleton<PlayerController>.Instance.transform;
                // Puts the camera on the player's X and Y but keeps the camera's own Z, then
                // follows the player with bounds clamping turned off.
                UnityEngine.Camera.main.transform.position = new Vector3(playerTrans.position.x, playerTrans.position.y, UnityEngine.Camera.main.transform.position.z);
                UnityEngine.Camera.main.GetComponent<CameraManager>().StartPlayerFollow(playerTrans);
                UnityEngine.Camera.main.GetComponent<CameraManager>().ClampPosToBounds = false;

                m_betweenSprite.color = Color.white;

                m_interior.SetActive(true);
                m_exteriorCol.enabled = false;

                m_playerTrans = Singleton<PlayerController>.Instance.transform;
                // Player sprites on the Mid-Ground layer move to the interior layer so they draw
                // with the interior objects; sprites on other layers are left as they are.
                foreach (SpriteRenderer spriteRend in m_playerTrans.GetComponentsInChildren<SpriteRenderer>())
                {
                    if (spriteRend.sortingLayerName == "Mid-Ground")
                    {
                        spriteRend.sortingLayerName = m_interiorSortingLayerName;
                    }
                }
                m_playerTrans.GetComponent<CharacterAudioController>().ChangeStepSoundTo(CharacterAudioController.StepType.INTERIOR);

                // Faces the player north-west of its collider centre: the target is the player
                // position plus the IsoVector2.NW step plus the collider offset.
                Singleton<PlayerController>.Instance.GetComponent<CharacterAnimationController>().LookAt((Vector2)(m_playerTrans.position + (Vector3)IsoVector2.NW + (Vector3)m_playerTrans.GetComponent<Collider2D>().offset));

                Singleton<PlayerController>.Instance.SetInterior(InteriorManager.InteriorToTransition.TOWNHALL, "Interior_Townhall_Wallace_Office");
                Singleton<PlayerController>.Instance.StopPlayer();
                // Clearing the flag means a later Start sees it as false unless other code sets it
                // again.
                TempDataHolder.InstantiateInBedPlayer = false;
            }
        }
    }
}
