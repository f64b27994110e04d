/*
 * After a 0.75 second delay, hides every level except the one chosen in SpawnManager. Levels are
 * found as the parents of the inventory's center locations and matched by the name "Level N".
 * Hiding a level switches off its back panel and the tile and socket children of its panels.
 */
using System.Collections;
using UnityEngine;

public class LevelDisableManager : MonoBehaviour
{
    private CharacterInventory inventory;

    // Start is called before the first frame update
    private void Start()
    {
        inventory = GetComponent<CharacterInventory>();
        StartCoroutine(DelayToggleAllLevels());
    }

    IEnumerator DelayToggleAllLevels()
    {
        // Because of this wait, all levels stay visible for the first 0.75 seconds of the scene.
        yield return new WaitForSeconds(.75f);

        foreach(Transform centerLocation in inventory.centerLocations)
        {
            GameObject level = centerLocation.parent.gameObject;

            // With selectedLevel 2, the object named "Level 2" is left alone and every other level
            // is hidden.
            if(level.name != $"Level {SpawnManager.Instance.selectedLevel}")
            {
                ToggleLevel(level, false);
            }
        }
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void ToggleLevel(GameObject level, bool active)
    {
        // The last child of a level is expected to be its back panel; if the name does not match,
        // only a warning is logged and the panels below are still toggled.
        GameObject panelBack = level.transform.GetChild(level.transform.childCount - 1).gameObject;
        if (panelBack == null || panelBack.name != "Panel Back")
        {
            Debug.LogWarning($"Could not find a Panel Back GameObject in level {level}");
        } else
        {
            panelBack.SetActive(active);
        }

        // Children 1 through count-2 are treated as panels, so child 0 and the last child are
        // skipped. Only grandchildren whose names contain "Panel Tile" or "Socket" are switched.
        for (int i = 1; i < level.transform.childCount - 1; i++)
        {
            GameObject panel = level.transform.GetChild(i).gameObject;
            for (int j = 0; j < panel.transform.childCount; j++)
            {
                GameObject child = panel.transform.GetChild(j).gameObject;
                if (child.name.Contains("Panel Tile") || child.name.Contains("Socket"))
                {
                    child.SetActive(active);
                }
            }
        }
    }
}
