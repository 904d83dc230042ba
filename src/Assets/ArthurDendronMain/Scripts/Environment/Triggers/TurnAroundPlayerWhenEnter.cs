using UnityEngine;
using Unwilling.Utils;
using Unwilling.Character;
using Unwilling.UI;
using Unwilling.Isometric;
using Unwilling.Environment;
using Unwilling.Timer;

public class TurnAroundPlayerWhenEnter : MonoBehaviour
{
    [SerializeField] private IsoVector2.IsoDir m_movePlayerInDir;
    [SerializeField] private string inkKnotTarget = string.Empty;

    void OnTriggerEnter2D(Collider2D col)
    {
        // Any Player-tagged entry fires, with no ink check, so re-entering repeats the dialogue.
        if (col.tag == "Player")
        {
            // Stop player movement, no matter if it is right or wrong yet
            Singleton<PlayerController>.Instance.StopPlayer();

            // Make a ScriptableObject for conversation
            InteractableScriptObjectClass prefabClass = new InteractableScriptObjectClass();
            prefabClass.ObjectName = inkKnotTarget;
            prefabClass.IsImageDocument = false;


            // Start conversation, once it is completed continue moving
            Singleton<UIManager>.Instance.StartInteraction(Singleton<PlayerController>.Instance, prefabClass, () =>
            {
                Singleton<UIManager>.Instance.JustTextHasEnded();
                // After the dialogue the player is moved a distance of 1.5 in the serialized iso
                // direction, rather than being given free roam back.
                Singleton<PlayerController>.Instance.MovePlayerDistInDir(1.5f, IsoVector2.GetVectorFromDirection(m_movePlayerInDir), null);
                Singleton<GlobalTime>.Instance.SetTimePaused(false);
            });

        }
    }
}
