/*
 * When the animator leaves the state this behaviour is attached to, records the player's current
 * level in SpawnManager and deactivates the player. If an object tagged "LevelLoader" exists, it
 * then starts that loader's LoadScene coroutine.
 */
using UnityEngine;

public class DisablePlayer : StateMachineBehaviour
{ 
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        GameObject target = animator.gameObject;
        CharacterInventory characterInventory = target.GetComponent<CharacterInventory>();
        SpawnManager.Instance.selectedLevel = characterInventory.currentLevel;
        // currentLevel is 1-based, so level n uses index n − 1.
        var spawnPoint = characterInventory.startingLocations[characterInventory.currentLevel-1];

        target.SetActive(false);

        GameObject loader = GameObject.FindGameObjectWithTag("LevelLoader");

        if(loader == null)
        {
            return;
        }
        LevelLoader levelLoader = loader.GetComponent<LevelLoader>();
        // The coroutine is started on the loader because a StateMachineBehaviour cannot run
        // coroutines and the player object is now inactive.
        levelLoader.StartCoroutine(levelLoader.LoadScene(LevelLoader.Levels));
        
    }

}
