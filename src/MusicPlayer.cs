/*
 * Plays background music from one persistent object. The first instance survives scene loads and
 * later copies destroy themselves. It picks menu or game music by the scene it starts in. Its
 * volume follows the shared music setting every frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MusicPlayer : MonoBehaviour
{
    public static MusicPlayer Instance; // Singleton instance
    private AudioSource audioSource;
    public AudioClip mainMenuMusic;
    public AudioClip gameMusic;

    private void Awake()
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

    private void Start()
    {
        // Keeps the music object, and so the playing track, across scene loads.
        DontDestroyOnLoad(gameObject);
        audioSource = GetComponent<AudioSource>();
        // Only the scene named by LevelLoader.Levels starts with game music; every other scene
        // starts with menu music.
        if (SceneManager.GetActiveScene().name != LevelLoader.Levels)
        {
            SwitchToMainMenuMusic();
        }
        else
        {
            SwitchToGameMusic();
        }
    }

    private void Update()
    {
        // The volume follows the slider only while a SpawnManager exists; otherwise it keeps its
        // last value.
        if (SpawnManager.Instance)
        {
            audioSource.volume = SpawnManager.musicVolume;
        }
    }

    public void SwitchToMainMenuMusic()
    {
        audioSource.Stop();
        audioSource.resource = mainMenuMusic;
        audioSource.Play();
    }

    public void SwitchToGameMusic()
    {
        audioSource.Stop();
        audioSource.resource = gameMusic;
        audioSource.Play();
    }
}
