using UnityEngine;

public class WhenEndEventAnimation : StateMachineBehaviour
{
    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The Animator's GameObject must carry a CharacterObject, or GetComponent returns null and
        // this throws.
        animator.gameObject.GetComponent<CharacterObject>().WhenEndEventAnimationFunc();
    }
}
