/*
 * Starts the level scene from a button: it plays the click, runs the loader's transition coroutine
 * and switches to game music.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadLevelOnClick : MonoBehaviour
{
    public void OnClick()
    {
        GameObject levelLoaderObj = GameObject.FindGameObjectWithTag("LevelLoader");
        if (levelLoaderObj == null)
        {
            Debug.LogError("Level loader not found!");
            return;
        }
        LevelLoader levelLoader = levelLoaderObj.GetComponent<LevelLoader>();

        levelLoader.PlayButtonClick();
        // The coroutine runs on this component, not on the loader, and loads the scene after the
        // transition time.
        StartCoroutine(levelLoader.LoadScene(LevelLoader.Levels));

        // The music changes right away, while the transition is still playing.
        MusicPlayer.Instance.SwitchToGameMusic();
    }
}
