/*
 * Handles the pause menu buttons: resume, main menu, retry and quit. Each one plays the button
 * sound and sets Time.timeScale back to 1. It also grows and shrinks the button on hover.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseMenuManager : MonoBehaviour
{
    PauseGame pauseGame;
    CharacterInventory characterInventory;
    float scaleFactor;
    void Start()
    {
        // Hover scale factor: entering multiplies by 1.12 and exiting divides by 1.12.
        scaleFactor = 1.12f;

        GameObject player = GameObject.FindGameObjectWithTag("Player");
        // Only logs here; the GetComponent calls below still run with the missing player.
        if (!player)
        {
            Debug.Log("ResumeGame script couldn't find player in scene!");
        }
        pauseGame = player.GetComponent<PauseGame>();
        characterInventory = player.GetComponent<CharacterInventory>();
    }

    public void ResumeGame()
    {
        CharacterSounds.Instance.PlayButtonPress();
        // Destroys the menu instance that PauseGame keeps, so the next Escape press sees no menu
        // and pauses again.
        Destroy(pauseGame.PauseMenuObject);
        Time.timeScale = 1f;
    }

    public void SwitchToMainMenu()
    {
        CharacterSounds.Instance.PlayButtonPress();
        // timeScale is global and carries over into the next scene, so it is reset before loading.
        Time.timeScale = 1f;
        MusicPlayer.Instance.SwitchToMainMenuMusic();
        SceneManager.LoadScene(LevelLoader.MainMenu);
    }

    public void Retry()
    {
        CharacterSounds.Instance.PlayButtonPress();
        Time.timeScale = 1;
        // Retry sets the chosen level to the inventory's current level, then reloads the levels
        // scene.
        SpawnManager.Instance.selectedLevel = characterInventory.currentLevel;
        LevelLoader levelLoader = GameObject.FindGameObjectWithTag("LevelLoader").GetComponent<LevelLoader>();
        SceneManager.LoadScene(LevelLoader.Levels);
    }

    public void Quit()
    {
        CharacterSounds.Instance.PlayButtonPress();
        Time.timeScale = 1f;
        Application.Quit();
    }

    public void OnPointerEnter()
    {
        // Scaling relative to the current size means two enters without an exit compound, for
        // example 1.12 × 1.12 ≈ 1.25.
        transform.localScale = transform.localScale * scaleFactor;   
    }
    public void OnPointerExit()
    {
        transform.localScale = transform.localScale / scaleFactor;   
    }
    
}
