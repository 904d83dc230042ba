/*
 * On Start, restarts the Animator's current layer-0 state at a random normalized time between 0
 * and 1, so copies sharing one animation play out of phase.
 */
using UnityEngine;

namespace Unwilling.Environment
{
    public class StartAnimRandomFrame : MonoBehaviour
    {
        void Start()
        {
            Animator seagullAnimator = GetComponent<Animator>();
            AnimatorStateInfo stateInfo = seagullAnimator.GetCurrentAnimatorStateInfo(0);
            float randomTime = Random.Range(0.0f, 1.0f);
            seagullAnimator.Play(stateInfo.fullPathHash, 0, randomTime);
        }
    }
}
