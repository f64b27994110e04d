/*
 * Handles a level exit. Pressing E while the player is inside and the camera is still runs
 * PrepareTeleport. That coroutine returns the camera from zoom-out, plays the teleport animation,
 * disables the player's movement, camera and animation components and sets hasPressedE. Once the
 * spawn/despawn animation is over, Update starts TeleportNextLevel. That coroutine advances the
 * level and shows the win screen after the last level. Otherwise it enables the next level, places
 * the player at its start, pans the camera, restores the player and disables the previous level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnOutPlayer : MonoBehaviour
{

    bool playerInside, hasPressedE;
    GameObject player;
    CameraMovement cameraMovement;
    CharacterMovement characterMovement;
    SpriteRenderer spriteRenderer;
    CharacterInventory characterInventory;
    CharacterGroundCheck characterGroundCheck;
    CameraFollow cameraFollow;
    CharacterAnimationController characterAnimController;
    LevelDisableManager levelDisableManager;


    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        cameraMovement = Camera.main.GetComponent<CameraMovement>();

    }

    // Update is called once per frame
    void Update()
    {
        // TeleportNextLevel clears hasPressedE before its first yield, so it starts only once per
        // press.
        if (hasPressedE)
        {
            GetComponent<KeyPopup>().isVisible = false;
            if(!characterAnimController.isSpawningOrDespawning())
            {
                StartCoroutine(TeleportNextLevel());
            }
            
        }

        // E is read even when the player is outside, but PrepareTeleport then exits at once.
        if (Input.GetKeyDown(KeyCode.E) && !hasPressedE && !cameraMovement.isMoving)
        {
            StartCoroutine(PrepareTeleport());
        }
    }

    IEnumerator TeleportNextLevel()
    {
        characterInventory.gemsHeld = 0;
        // currentLevel is 1-based: going from level 2 to 3 uses index 1 for the old level and
        // index 2 for the new one.
        characterInventory.currentLevel += 1;
        if(characterInventory.currentLevel> characterInventory.startingLocations.Count)
        {
            // Past the last starting location, shows the first child of "YouWon" and stops game
            // time.
            GameObject.Find("YouWon").transform.GetChild(0).gameObject.SetActive(true);
            Time.timeScale = 0;
            hasPressedE = false;
            yield break;
        }
        GameObject lastLevel = characterInventory.centerLocations[characterInventory.currentLevel-2].parent.gameObject;

        GameObject nextLevel = characterInventory.centerLocations[characterInventory.currentLevel-1].parent.gameObject;
        levelDisableManager.ToggleLevel(nextLevel,true);
        Vector3 spawnPoint = characterInventory.startingLocations[characterInventory.currentLevel-1].position;
        spawnPoint.z = player.transform.position.z;

        player.transform.position = spawnPoint;
        // FreezeAll holds the player in place during the camera pan.
        player.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        cameraFollow.CalculatePlayerOffsets(false);
        hasPressedE = false;
        spriteRenderer.enabled = false;

        // The camera target is the spawn point plus the follow offsets, at the follow camera's z.
        spawnPoint.x += cameraFollow.xOffset;
        spawnPoint.y += cameraFollow.yOffset;

        spawnPoint.z = cameraFollow.zPos;

        cameraMovement.enabled = true;
        cameraMovement.isMoving = true;
        // Yielding the IEnumerator runs MoveOverTime as a nested coroutine. isMoving blocks new E
        // presses and laser kills during the 5 s pan.
        yield return cameraMovement.MoveOverTime(spawnPoint,5.0f);
        cameraMovement.isMoving = false;

        spriteRenderer.enabled = true;
        characterAnimController.enabled = true;
        characterAnimController.PlayAppear();
        yield return new WaitForSeconds(0.5f);
        // Releases position on x and y only: rotation stays frozen on all axes and z stays fixed.
        player.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionZ;

        characterGroundCheck.enabled = true;
        cameraFollow.enabled = true; characterMovement.enabled = true;
        // The previous level is disabled last, after the player is active in the new one.
        levelDisableManager.ToggleLevel(lastLevel,false);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!other.gameObject.CompareTag("Player"))
        {
            return;
        }

        playerInside = true;
        player = other.gameObject;
        characterMovement = player.GetComponent<CharacterMovement>();
        // The sprite is searched in children, as it may sit below the player object.
        spriteRenderer = player.GetComponentInChildren<SpriteRenderer>();
        characterInventory = player.GetComponent<CharacterInventory>();
        characterGroundCheck = player.GetComponent<CharacterGroundCheck>();
        cameraFollow = player.GetComponent<CameraFollow>();
        characterAnimController = player.GetComponent<CharacterAnimationController>();
        levelDisableManager = player.GetComponent<LevelDisableManager>();
    }

    private void OnTriggerExit(Collider other)
    {
        if (!other.gameObject.CompareTag("Player"))
        {
            return;
        }
        playerInside = false;
    }

    IEnumerator PrepareTeleport()
    {
        if (!playerInside)
        {
            yield break;
        }

        if (cameraMovement.isZoomedOut)
            yield return cameraMovement.GoBackToPlayerPosition();
        characterAnimController.PlayTeleport();
        hasPressedE = true;
        characterMovement.enabled = false;
        cameraMovement.enabled = false;
        cameraFollow.enabled = false;
        characterAnimController.enabled = false;
        characterGroundCheck.enabled = false;

    }
}
