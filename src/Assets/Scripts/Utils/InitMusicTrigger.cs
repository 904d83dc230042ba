/*
 * On the first Player entry while TempDataHolder.InstantiateInitMusic is set, clears the flag so
 * this fires only once. It then switches AudioController to this event in the RICHMUSIC state and
 * sets the event's Day parameter to GlobalTime's current game day.
 */
using FMOD.Studio;
using FMODUnity;
using Unwilling.Audio;
using Unwilling.Timer;
using Unwilling.Utils;
using UnityEngine;

public class InitMusicTrigger : MonoBehaviour {

    [SerializeField, EventRef]
    private string m_initMusic;

    private void OnTriggerEnter2D(Collider2D col) {
        if (col.tag == "Player" && TempDataHolder.InstantiateInitMusic) {
            TempDataHolder.InstantiateInitMusic = false;
            AudioController.Instance.ChangeMusicTo(m_initMusic, AudioController.MusicState.RICHMUSIC);
            AudioController.Instance.SetMusicParamWithName(m_initMusic, "Day", GlobalTime.Instance.GameDay);
        }
    }

}
