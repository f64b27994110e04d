/*
 * Runs scene changes behind a transition animation and plays the menu click sound. On start it
 * sets its volume and hides a tagged player until the opening transition has finished.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelLoader : MonoBehaviour
{
    /// <summary>
    /// Scene names passed to SceneManager.LoadScene; other scripts load scenes through these
    /// fields.
    /// </summary>
    public static string MainMenu = "Main Menu";
    public static string LevelSelect = "Level Select";
    public static string Levels = "Levels";
    public static string Options = "Options";

    public Animator transition;
    public float transitionTime = 1f;
    AudioSource audioSource;
    public AudioClip buttonClickSound;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        audioSource.volume = SpawnManager.soundEffectsVolume;
        StartCoroutine(TryDelayPlayer());
    }

    void Update()
    {
        
    }

    /// <summary>
    /// A coroutine, so callers must run it with StartCoroutine. The scene loads only after the
    /// "Start" trigger has had transitionTime seconds to animate.
    /// </summary>
    public IEnumerator LoadScene(string name)
    {
        transition.SetTrigger("Start");
        
        yield return new WaitForSeconds(transitionTime);

        SceneManager.LoadScene(name);
    }

    /// <summary>
    /// Turns off the player's animator and its first child SpriteRenderer for transitionTime
    /// seconds, then turns them back on. Scenes without a "Player" tag skip this step.
    /// </summary>
    IEnumerator TryDelayPlayer()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        
        if (player == null)
        {
            yield break;
        }
        
        Animator playerAnimator = player.GetComponent<Animator>();
        SpriteRenderer spriteRenderer = player.GetComponentInChildren<SpriteRenderer>();
        playerAnimator.enabled = false;
        spriteRenderer.enabled = false;

        yield return new WaitForSeconds(transitionTime);
        spriteRenderer.enabled = true;
        playerAnimator.enabled = true;
    }

    public void PlayButtonClick()
    {
        audioSource.PlayOneShot(buttonClickSound);
    }
}
