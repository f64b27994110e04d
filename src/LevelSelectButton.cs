/*
 * Handles the left and right arrows on the level-select screen. A swipe plays the outgoing card's
 * animation, then destroys that card after a short wait. It then steps
 * LevelSelectScript.currentLevel with wrap-around, writes the matching chapter level into
 * SpawnManager, and spawns the new card with the opposite entry animation. A shared cooldown
 * blocks repeated presses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelSelectButton : MonoBehaviour
{
    /// <summary>
    /// Counts down every frame and may go negative; a swipe is allowed once it is 0 or below.
    /// </summary>
    float cooldown = 0;
    float waitTime = 0.2f;
    float cooldownTime = 0.5f;
    public GameObject levelSelectParent;
    LevelSelectScript levelSelectScript;
    Animator levelSelectAnimator;
    LevelLoader levelLoader;

    void Start()
    {
        levelLoader = GameObject.FindGameObjectWithTag("LevelLoader").GetComponent<LevelLoader>();
        levelSelectScript = levelSelectParent.GetComponent<LevelSelectScript>();
    }

    void Update()
    {
        cooldown -= Time.deltaTime;
    }
    
    void TryGetAnimator()
    {
        // Looks through the direct children only; if more than one child has the tag, the last one
        // wins.
        foreach(Transform child in levelSelectParent.transform)
        {
            if (child.CompareTag("LevelSelectItem"))
            {
                levelSelectAnimator = child.GetComponent<Animator>();
            } 
        }
    }

    public void SwipeLeft()
    {
        if (cooldown > 0)
        {
            return;
        }

        // The cooldown starts before the animator check, so a press that finds no card still
        // blocks the next press for 0.5 seconds.
        cooldown = cooldownTime;
        

        TryGetAnimator();
        if (levelSelectAnimator == null)
        {
            return;
        }

        levelLoader.PlayButtonClick();
        levelSelectAnimator.Play(Animator.StringToHash("Base Layer.SwipeLeftStart"));
        StartCoroutine(WaitThenDestroy("left"));
    }

    public void SwipeRight()
    {
        if (cooldown > 0)
        {
            return;
        }

        cooldown = cooldownTime;
        


        TryGetAnimator();
        if (levelSelectAnimator == null)
        {
            return;
        }
        
        levelLoader.PlayButtonClick();
        levelSelectAnimator.Play(Animator.StringToHash("Base Layer.SwipeRightStart"));
        StartCoroutine(WaitThenDestroy("right"));
    }

    IEnumerator WaitThenDestroy(string direction)
    {
        // Gives the swipe-out animation 0.2 seconds before the card is removed.
        yield return new WaitForSeconds(waitTime);
        Destroy(levelSelectAnimator.gameObject);

        // Wraps within 1..levelPrefabs.Length. With 3 prefabs, going left from 1 gives 0, which
        // becomes 3; going right from 3 gives 4, which becomes 1.
        levelSelectScript.currentLevel += direction == "left" ? -1 : 1;
        if (levelSelectScript.currentLevel <= 0)
        {
            levelSelectScript.currentLevel = levelSelectScript.levelPrefabs.Length;
        }
        else if (levelSelectScript.currentLevel > levelSelectScript.levelPrefabs.Length)
        {
            levelSelectScript.currentLevel = 1;
        }
        FindAndConfigSpawnManager(levelSelectScript.currentLevel);

        // currentLevel is one-based, so the prefab index is currentLevel - 1.
        GameObject newObj = Instantiate(levelSelectScript.levelPrefabs[levelSelectScript.currentLevel - 1]);
        newObj.name = $"Level {levelSelectScript.currentLevel} Select Item";
        newObj.transform.SetParent(levelSelectParent.transform, false);

        // A card leaving to the left is replaced by one entering from the right, so "left" plays
        // "SwipeRightEnd".
        string opposite = direction == "left" ? "Right" : "Left";
        newObj.GetComponent<Animator>().Play(Animator.StringToHash("Base Layer.Swipe" + opposite + "End"));
    }

    void FindAndConfigSpawnManager(int level)
    {
        if (SpawnManager.Instance == null)
        {
            Debug.LogError("Spawn Manager not found!");
            return;
        }

        // chapterLevels maps the one-based card position to the level number used when the level
        // loads, so it must have at least as many entries as levelPrefabs.
        SpawnManager.Instance.selectedLevel = levelSelectScript.chapterLevels[level - 1];
    }
}
