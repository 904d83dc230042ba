using UnityEngine;

public class OnExitBehaviour : StateMachineBehaviour
{
	// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
			if(
			animator.GetCurrentAnimatorClipInfo(0)[0].clip.name != "arthur_sit_down_back_lat" &&
			animator.GetCurrentAnimatorClipInfo(0)[0].clip.name != "arthur_sit_down_front_lat" &&
			animator.GetNextAnimatorClipInfo(0)[0].clip.name != "arthur_sit_down_back_lat" &&
			animator.GetNextAnimatorClipInfo(0)[0].clip.name != "arthur_sit_down_front_lat"&&
			animator.GetCurrentAnimatorClipInfo(0)[0].clip.name != "femhur_sit_down_back_lat" &&
			animator.GetCurrentAnimatorClipInfo(0)[0].clip.name != "femhur_sit_down_front_lat" &&
			animator.GetNextAnimatorClipInfo(0)[0].clip.name != "femhur_sit_down_back_lat" &&
			animator.GetNextAnimatorClipInfo(0)[0].clip.name != "femhur_sit_down_front_lat"
			)
			{
				animator.Play(0,0, stateInfo.normalizedTime);
			}
    }
}
