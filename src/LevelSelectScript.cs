/*
 * Holds the level-select cards and their level numbers, and resets the chosen level to 1 when the
 * screen opens.
 */
using UnityEngine;

public class LevelSelectScript : MonoBehaviour
{
    /// <summary>
    /// One-based position of the card on show; LevelSelectButton changes it and wraps it.
    /// </summary>
    public int currentLevel = 1;

    [SerializeField]
    public GameObject[] levelPrefabs;
    [SerializeField]
    public int[] chapterLevels;
    void Start()
    {
        if (SpawnManager.Instance == null)
        {
            return;
        }
        SpawnManager.Instance.selectedLevel = 1;
    }
}
