using UnityEngine;
using Unwilling.Utils;
using Unwilling.Character;
using Unwilling.UI;
using System;
using Unwilling.Ink;
using Unwilling.Environment;
using Unwilling.Timer;

public class StartDialogueArea : MonoBehaviour
{
    [SerializeField] private string m_inkVariableToCheck = string.Empty;
    [SerializeField] private string m_inkKnotTarget = string.Empty;

    void OnTriggerEnter2D(Collider2D col)
    {
        // Fires only for the Player tag while the ink variable converts to true, so every entry
        // repeats the dialogue until the variable changes.
        if (col.tag == "Player" && Convert.ToBoolean(Singleton<InkManager>.Instance.GetVarState(m_inkVariableToCheck)))
        {
            // Stop player movement, no matter if it is right or wrong yet
            Singleton<PlayerController>.Instance.StopPlayer();

            // Make a ScriptableObject for conversation
            InteractableScriptObjectClass prefabClass = new InteractableScriptObjectClass();
            prefabClass.ObjectName = m_inkKnotTarget;
            prefabClass.IsImageDocument = false;


            // Start conversation, once it is completed continue moving
            Singleton<UIManager>.Instance.StartInteraction(Singleton<PlayerController>.Instance, prefabClass, () =>
            {
                Singleton<UIManager>.Instance.JustTextHasEnded();
                Singleton<PlayerController>.Instance.EnablePlayerFreeRoam();
                Singleton<GlobalTime>.Instance.SetTimePaused(false);
            });
        }
    }
}
