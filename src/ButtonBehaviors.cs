/*
 * Handles menu buttons. Scene changes play a click and then run LevelLoader.LoadScene as a
 * coroutine on this object. Hovered buttons are scaled up and back down. On the level select
 * screen, a button can swap a single level preview for an all-levels view, or store its level
 * number in SpawnManager and load the levels scene.
 */
using UnityEngine;

public class ButtonBehaviors : MonoBehaviour
{
    private LevelSelectScript levelSelectScript;

    private LevelLoader levelLoader;

    /// <summary>
    /// OnPointerEnter multiplies by this and OnPointerExit divides by it, so a scale of 1 becomes
    /// 1.1 and returns to 1 when the two calls come in pairs.
    /// </summary>
    private float scaleFactor = 1.1f;

    // Start is called before the first frame update
    public void Start()
    {
        GameObject levelSelect = GameObject.FindGameObjectWithTag("LevelSelect");
        // levelSelectScript stays null on scenes without a "LevelSelect" tagged object, and
        // ToggleAllLevels reads it.
        if (levelSelect)
        {
            levelSelectScript = levelSelect.GetComponent<LevelSelectScript>();
        } else
        {
            levelSelectScript = null;
        }

        GameObject levelLoaderObject = GameObject.FindGameObjectWithTag("LevelLoader");
        levelLoader = levelLoaderObject.GetComponent<LevelLoader>();
    }

    public void SwitchToLevelSelect()
    {
        levelLoader.PlayButtonClick();
        StartCoroutine(levelLoader.LoadScene(LevelLoader.LevelSelect));
    }

    public void ExitGame()
    {
        levelLoader.PlayButtonClick();
        Application.Quit();
    }

    public void SwitchToMainMenu()
    {
        levelLoader.PlayButtonClick();
        StartCoroutine(levelLoader.LoadScene(LevelLoader.MainMenu));
    }

    public void SwitchToOptions()
    {
        levelLoader.PlayButtonClick();
        StartCoroutine(levelLoader.LoadScene(LevelLoader.Options));
    }

    public void OnPointerEnter()
    {
        transform.localScale *= scaleFactor;
    }

    public void OnPointerExit()
    {
        transform.localScale /= scaleFactor;
    }

    public void ToggleAllLevels()
    {
        levelLoader.PlayButtonClick();
        // Both previews are looked up by name under the level select object, for example "Level 3
        // Select Item" when currentLevel is 3.
        GameObject currentLevelPreview = levelSelectScript.gameObject.transform.Find($"Level {levelSelectScript.currentLevel} Select Item").gameObject;
        GameObject allLevelsPreview = levelSelectScript.gameObject.transform.Find("All Levels").gameObject;  

        // Whichever preview is showing is hidden and the other is shown, so repeated presses
        // alternate between the two.
        if (currentLevelPreview.activeInHierarchy)
        {
            currentLevelPreview.SetActive(false);
            allLevelsPreview.SetActive(true);
        } else
        {
            currentLevelPreview.SetActive(true);
            allLevelsPreview.SetActive(false);
        }
    }

    public void GoToSpecificLevel()
    {
        levelLoader.PlayButtonClick();
        // The level number is the second space-separated word of this object's name, so a button
        // named "Level 4" sets selectedLevel to 4.
        string[] objectName = gameObject.name.Split(" ");
        int level = int.Parse(objectName[1]);
        SpawnManager.Instance.selectedLevel = level;
        MusicPlayer.Instance.SwitchToGameMusic();
        StartCoroutine(levelLoader.LoadScene(LevelLoader.Levels));
    }
}
