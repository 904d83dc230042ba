/*
 * Sets the player up inside an interior when the object starts. It centres and attaches the
 * camera, shows the interior, and picks ambient audio and the player's interior setting by the
 * interior object's name. It then moves the player onto the interior sorting layer, switches
 * footsteps, turns them toward isometric NW and stops them; OnDestroy stops the ambient sound by
 * the saved name.
 */
using UnityEngine;
using Unwilling.Audio;
using Unwilling.Camera;
using Unwilling.Character;
using Unwilling.Interior;
using Unwilling.Isometric;
using Unwilling.Utils;

namespace Unwilling.Missions
{
    public class AbdulHutScene : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer m_betweenSprite;

        [SerializeField] private GameObject m_interior;
        private Transform m_playerTrans;
        private string m_interiorName;
        private string m_interiorSortingLayerName = "MG_Interior";

        // Use this for initialization
        void Start()
        {
            m_playerTrans = Singleton<PlayerController>.Instance.transform;
            // Only x and y follow the player; the camera keeps its own z.
            UnityEngine.Camera.main.transform.position = new Vector3(m_playerTrans.position.x, m_playerTrans.position.y, UnityEngine.Camera.main.transform.position.z);

            UnityEngine.Camera.main.GetComponent<CameraManager>().StartPlayerFollow(m_playerTrans);

            m_betweenSprite.color = Color.white;
            m_interior.SetActive(true);
            m_interiorName = m_interior.name;

            // Only these two names get audio or an interior setting; any other interior is shown
            // with neither.
            switch (m_interior.name)
            {
                case ("Interior_Abdul_Hut"):
                    Singleton<AudioController>.Instance.CreateUncontrolledEvent("event:/SFX/Props/Missions/abdul/abdulhouse");
                    Singleton<PlayerController>.Instance.SetInterior(InteriorManager.InteriorToTransition.SECRET_HOSPITAL_ROOM, m_interior.name);
                    break;
                case ("Interior_Hospital_Room"):
                    Singleton<PlayerController>.Instance.SetInterior(InteriorManager.InteriorToTransition.HOSPITAL, m_interior.name);
                    break;
            }

            foreach (SpriteRenderer sprite in m_playerTrans.GetComponentsInChildren<SpriteRenderer>())
            {
                // Only sprites on Mid-Ground move, so sprites on other layers keep their order.
                if (sprite.sortingLayerName == "Mid-Ground")
                {
                    sprite.sortingLayerName = m_interiorSortingLayerName;
                }
            }

            m_playerTrans.GetComponent<CharacterAudioController>().ChangeStepSoundTo(CharacterAudioController.StepType.INTERIOR);
            // The look target is one unit along NW, about (-0.866, 0.5), from the collider's
            // offset point.
            Singleton<PlayerController>.Instance.GetComponent<CharacterAnimationController>().LookAt(m_playerTrans.position + (Vector3)IsoVector2.NW + (Vector3)m_playerTrans.GetComponent<Collider2D>().offset);
            Singleton<PlayerController>.Instance.StopPlayer();
        }

        void OnDestroy()
        {
            // Uses the name captured in Start; if Start never ran it is null and no case matches.
            switch (m_interiorName)
            {
                case ("Interior_Abdul_Hut"):
                    Singleton<AudioController>.Instance.StopEventWithName("event:/SFX/Props/Missions/abdul/abdulhouse");
                    break;
                case ("Interior_Hospital_Room"):

                    break;
            }
        }
    }
}
