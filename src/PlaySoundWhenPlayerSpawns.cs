/*
 * Plays the teleport-in sound when the animator enters the state this behaviour is attached to, if
 * the sound player exists.
 */
using UnityEngine;

public class PlaySoundWhenPlayerSpawns : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!CharacterSounds.Instance)
            return;

        CharacterSounds.Instance.PlayTeleportIn();
    }
}
