/*
 * A singleton with three inspector-set music phrase strings, a list of in-game minute thresholds,
 * an index and a seconds counter. Start and Update are empty, so none of these values is read or
 * changed here.
 */
using System.Collections.Generic;
using UnityEngine;
using Unwilling.Utils;

namespace Unwilling.Audio {
    public class AudioSinglePhrases : Singleton<AudioSinglePhrases> {
        [SerializeField]
        string m_musicPhrase1;
        [SerializeField]
        string m_musicPhrase2;
        [SerializeField]
        string m_musicPhrase3;
        int m_indexOfRecursiveAdvise;

        float m_secondsPassed;
        [SerializeField]
        List<float> m_minutesIngameUntilPainStarts = new List<float>();

        protected AudioSinglePhrases() { }

        // Use this for initialization
        void Start() {

        }

        // Update is called once per frame
        void Update() {

        }
    }
}
