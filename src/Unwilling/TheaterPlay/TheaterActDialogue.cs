using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using Unwilling.Character;
using Unwilling.UI;

namespace Unwilling.TheaterPlay
{
    /// <summary>
    /// The dialogue clip at the top of the play's timelines: when the director's time on an act passes the clip, the
    /// timeline waits while the act's conversation runs (the player beside the attendant, through the UIManager as
    /// the director's own conversations), and goes on when it ends; the player stays in his seat.
    /// </summary>
    public class TheaterActDialogue : MonoBehaviour
    {
        [SerializeField] private PlayableDirector m_director;
        [SerializeField] private List<NpcController> m_attendantNPC = new List<NpcController>();

        [Header("Timeline")]
        [SerializeField] private List<string> m_acts = new List<string>();
        [SerializeField] private List<string> m_actKnots = new List<string>();
        [SerializeField] private float m_clipStart;

        private PlayableAsset m_actStarted;

        private void Update()
        {
            if (m_director.state != PlayState.Playing || m_director.playableAsset == m_actStarted || m_director.time < m_clipStart)
            {
                return;
            }
            m_actStarted = m_director.playableAsset;
            int act = m_acts.IndexOf(m_actStarted.name);
            if (act < 0)
            {
                return;
            }
            m_director.Pause();
            PlayerController.Instance.StopPlayer();
            UIManager.Instance.StartConversation(PlayerController.Instance, m_attendantNPC, m_actKnots[act], false, false, delegate
            {
                UIManager.Instance.ConversationInCinematicHasEnded();
                PlayerController.Instance.StopPlayer();
                m_director.Resume();
            });
        }
    }
}
