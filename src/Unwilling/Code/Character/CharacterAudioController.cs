/*
 * Plays footstep sounds through FMOD while the Rigidbody2D moves faster than 0.3 units per second.
 * One sound plays as soon as movement starts, then another each time more than 0.5 s of frame time
 * builds up. ChangeStepSoundTo switches between the exterior and interior event paths
 * PlayStepSound uses.
 */
using FMODUnity;
using UnityEngine;

namespace Unwilling.Character {
	public class CharacterAudioController : MonoBehaviour {
		public enum StepType { EXTERIOR, INTERIOR }
		
		[EventRef] [SerializeField] private string m_steppingSoundNameExt;
		[EventRef] [SerializeField] private string m_steppingSoundNameInt;

		private float m_stepSoundTimeInterval = 0.5f;
		private float m_currTimePassed = 0f;
		private bool m_firstStep = true;

		private StepType m_stepType = StepType.EXTERIOR;

		private Transform m_trans;
		private Rigidbody2D m_rBody2D;


		private void Awake () {
			m_trans = transform;
			m_rBody2D = GetComponent<Rigidbody2D>();
		}

		private void Update () {
			// Dropping to 0.3 or below resets both the timer and the first-step flag, so the next
			// start plays a step immediately.
			if (m_rBody2D.velocity.magnitude > 0.3f) {
				if (m_firstStep) {
					PlayStepSound();
					m_firstStep = false;
				}

				m_currTimePassed += Time.deltaTime;
				if (m_currTimePassed > m_stepSoundTimeInterval) {
					m_currTimePassed = 0f;
					PlayStepSound();
				}
			} else {
				m_firstStep = true;
				m_currTimePassed = 0f;
			}
		}

		public void PlayStepSound () {
			switch (m_stepType) {
				case StepType.EXTERIOR:
					RuntimeManager.PlayOneShot(m_steppingSoundNameExt, m_trans.position);
					break;
				case StepType.INTERIOR:
					RuntimeManager.PlayOneShot(m_steppingSoundNameInt, m_trans.position);
					break;
			}
		}

		public void ChangeStepSoundTo(StepType stepType) {
			m_stepType = stepType;
		}
	}
}
