/*
 * Plays the PlayableDirector on this GameObject each time this component becomes enabled.
 */
using UnityEngine;
using UnityEngine.Playables;

public class ActivatePlayableDirector : MonoBehaviour
{
    void OnEnable()
    {
        GetComponent<PlayableDirector>().Play();
    }
}
