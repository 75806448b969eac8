/*
 * Each time the animator enters this state, it sets the RandomIdle integer parameter to a random
 * value from 0 to numberOfStates minus one.
 */
using UnityEngine;

public class RandomIdleSMB : StateMachineBehaviour {

    public int numberOfStates = 7;
    
    private readonly int randomIdleHash = Animator.StringToHash("RandomIdle");

 
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
       
        animator.SetInteger(randomIdleHash, Random.Range(0, numberOfStates));
        
    }
}
