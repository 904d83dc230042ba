/*
 * Sets this object's AudioSource volume once at Start to master volume times music volume. For
 * example, 0.8 × 0.5 gives 0.4.
 */
using UnityEngine;
using Unwilling.Settings;
using Unwilling.Utils;

public class InitVideoAudio : MonoBehaviour {
    AudioSource m_audioSource;
    // Use this for initialization
    void Start () {
        m_audioSource = GetComponent<AudioSource>();
        m_audioSource.volume = Singleton<SettingsManager>.Instance.MasterVolume * Singleton<SettingsManager>.Instance.MusicVolume;
    }
}
