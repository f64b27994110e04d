/*
 * Holds the player's level state and lists of per-level spawn, panel and center transforms,
 * indexed by level minus one. At start it places the player at the selected level's spawn point.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterInventory : MonoBehaviour
{
    public bool isDead = false;
    public int gemsHeld;
    public int currentLevel = 1;
    public List<Transform> startingLocations;
    public List<Transform> startingPanels;
    public List<Transform> centerLocations;

    void Start()
    {
        if (SpawnManager.Instance != null)
        {
            currentLevel = SpawnManager.Instance.selectedLevel;
        }
        // Level 3 reads startingLocations[2]. The player keeps its own z, so only x and y move.
        // Without a SpawnManager, level 1 is used.
        Vector3 startingLocation = startingLocations[currentLevel - 1].position;
        startingLocation.z = transform.position.z;
        transform.position = startingLocation;        
    }
}
