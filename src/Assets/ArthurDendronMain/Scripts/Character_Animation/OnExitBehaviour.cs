/*
 * On leaving any state this behaviour is attached to, plays layer 0 at the exiting state's
 * normalized time, unless the current or next clip on layer 0 is one of the listed sit-down clips.
 */
using UnityEngine;

public class OnExitBehaviour : StateMachineBehaviour
{
	// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
			AnimatorClipInfo[] nextClips = animator.GetNextAnimatorClipInfo(0);
			string nextName = nextClips.Length > 0 ? nextClips[0].clip.name : "";
			if(
			animator.GetCurrentAnimatorClipInfo(0)[0].clip.name != "arthur_sit_down_back_lat" &&
			animator.GetCurrentAnimatorClipInfo(0)[0].clip.name != "arthur_sit_down_front_lat" &&
			nextName != "arthur_sit_down_back_lat" &&
			nextName != "arthur_sit_down_front_lat"&&
			animator.GetCurrentAnimatorClipInfo(0)[0].clip.name != "femhur_sit_down_back_lat" &&
			animator.GetCurrentAnimatorClipInfo(0)[0].clip.name != "femhur_sit_down_front_lat" &&
			nextName != "femhur_sit_down_back_lat" &&
			nextName != "femhur_sit_down_front_lat"
			)
			{
				// A state hash of 0 keeps the current state and only sets its playback time.
				animator.Play(0,0, stateInfo.normalizedTime);
			}
    }
}
