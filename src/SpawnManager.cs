/*
 * Keeps one persistent object that holds the chosen level number across scene loads. The volume
 * settings are static, so they exist even when no instance does.
 */
using UnityEngine;

public class SpawnManager : MonoBehaviour
{
    public static SpawnManager Instance;
    public int selectedLevel = 1;
    /// <summary>
    /// Static fields keep their values when a duplicate instance is destroyed; every volume slider
    /// and sound player reads them.
    /// </summary>
    public static float soundEffectsVolume = .25f;
    public static float musicVolume = .25f;
    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
        }
    }
    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
