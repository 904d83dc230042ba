/*
 * Plays an FMOD event while the Player is inside this trigger, as long as
 * TempDataHolder.InstantiateBridgeMusic is set. Entering creates and starts a new instance, and
 * leaving stops it with a fade-out. SetParam, called by BridgeMusicChangeParam, sets the Bridge
 * parameter to 1 and marks the change. The next exit then clears the flag, so later entries no
 * longer start the music.
 */
using FMOD.Studio;
using FMODUnity;
using Unwilling.Utils;
using UnityEngine;

public class BridgeMusic : MonoBehaviour
{
    [SerializeField, EventRef]
    private string m_bridgeMusic;

    private bool m_paramHasChanged;

    EventInstance m_eventInstance;


    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag == "Player" && TempDataHolder.InstantiateBridgeMusic)
        {
            // A new instance is created on each entry and replaces the previous handle in
            // m_eventInstance.
            m_eventInstance = RuntimeManager.CreateInstance(m_bridgeMusic);
            m_eventInstance.start();
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        if (col.tag == "Player" && TempDataHolder.InstantiateBridgeMusic)
        {
            m_eventInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            if (m_paramHasChanged)
            {
                TempDataHolder.InstantiateBridgeMusic = false;
            }
        }
    }

    public void SetParam()
    {
        m_eventInstance.setParameterValue("Bridge", 1);
        m_paramHasChanged = true;
    }
}
