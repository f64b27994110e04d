/*
 * Freezes CharacterMovement for as long as the animator is in the attached state: entering the
 * state sets IsFrozen and leaving it clears the flag.
 */
using UnityEngine;

public class FreezePlayer : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        CharacterMovement characterMovement = animator.GetComponent<CharacterMovement>();

        characterMovement.IsFrozen = true;
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        CharacterMovement characterMovement = animator.GetComponent<CharacterMovement>();

        // Clears the flag even if another script, such as the teleport sequence, also set it.
        characterMovement.IsFrozen = false;
    }
}
