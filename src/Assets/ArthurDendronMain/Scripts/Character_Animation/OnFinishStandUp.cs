using UnityEngine;

public class OnFinishStandUp : StateMachineBehaviour {

	// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// Toggles rather than sets the flip, so each exit mirrors the sprite again.
		animator.GetComponent<SpriteRenderer>().flipX = !animator.GetComponent<SpriteRenderer>().flipX;
	}
}
