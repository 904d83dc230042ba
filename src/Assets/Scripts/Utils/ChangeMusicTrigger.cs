/*
 * Holds an FMOD event reference chosen in the Inspector and handles 2D trigger entry and exit by
 * checking whether the other collider is tagged Player.
 */
using FMOD.Studio;
using FMODUnity;
using Unwilling.Audio;
using Unwilling.Utils;
using UnityEngine;

public class ChangeMusicTrigger : MonoBehaviour {

    [SerializeField, EventRef]
    private string m_musicToChangeTo;

    private void OnTriggerEnter2D(Collider2D col) {
        if (col.tag == "Player") {
            
        }
    }

    private void OnTriggerExit2D(Collider2D col) {
        if (col.tag == "Player") {

        }
    }

}
