using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static World;

public class MenuTests
{
    /// <summary>
    /// The loader's AudioSource is where button clicks and swipe sounds are recorded, and where the
    /// effects volume is checked after a level loads.
    /// </summary>
    static AudioSource Loader => GameObject.FindGameObjectWithTag("LevelLoader").GetComponent<AudioSource>();
    static AudioSource Music => MusicPlayer.Instance.GetComponent<AudioSource>();

    /// <summary>
    /// Reset, load, make and step run in that order, so the new component has had a step before the
    /// test calls it; name is the object's name, and "Level 2" picks level 2 in the level button
    /// test.
    /// </summary>
    static T MainMenu<T>(string name = "Button") where T : Component, new()
    {
        Reset();
        Host.Load(LevelLoader.MainMenu);
        var made = Scenes.Make(name).AddComponent<T>();
        Host.Step();
        return made;
    }

    [Fact]
    public void MenuButtonsClickThenLoadTheirSceneAfterTheTransition()
    {
        var button = MainMenu<ButtonBehaviors>();
        button.SwitchToOptions();
        Assert.Equal(new[] { "buttonClick" }, Sounds(Loader));
        Assert.Equal(new[] { "Start" }, Find<LevelLoader>("LevelLoader").transition.triggers);
        // The click starts the transition at once, but the scene changes only between 0.9 and 1.1
        // seconds after it.
        Host.Run(0.9f);
        Assert.Equal(LevelLoader.MainMenu, SceneManager.GetActiveScene().name);
        Host.Run(0.2f);
        Assert.Equal(LevelLoader.Options, SceneManager.GetActiveScene().name);

        MainMenu<ButtonBehaviors>().ExitGame();
        Assert.True(Application.quitRequested);
        // The reset inside MainMenu drops the earlier click, so the exit's click is the only one
        // recorded.
        Assert.Equal(new[] { "buttonClick" }, Sounds(Loader));
    }

    [Fact]
    public void HoveredButtonsGrowAndShrinkBack()
    {
        Levels();
        var button = Scenes.Make("Button").AddComponent<ButtonBehaviors>();
        var pauseButton = Scenes.Make("Resume").AddComponent<PauseMenuManager>();
        Host.Step();
        button.OnPointerEnter();
        pauseButton.OnPointerEnter();
        // Hovering scales the menu button to 1.1 and the pause button to 1.12; leaving brings both
        // back to 1.
        Assert.Equal(1.1f, button.transform.localScale.x, 4);
        Assert.Equal(1.12f, pauseButton.transform.localScale.y, 4);
        button.OnPointerExit();
        pauseButton.OnPointerExit();
        Assert.Equal(1f, button.transform.localScale.x, 4);
        Assert.Equal(1f, pauseButton.transform.localScale.y, 4);
    }

    // A level select screen with three previews; the first one is shown.
    static LevelSelectButton LevelSelect()
    {
        var levelSelect = Scenes.Make("Level Select", tag: "LevelSelect").AddComponent<LevelSelectScript>();
        // Three prefabs named Preview 1 to 3, each tagged and given an Animator whose state the
        // tests read through State.
        levelSelect.levelPrefabs = Enumerable.Range(1, 3).Select(n => Host.Prefab($"Preview {n}")).ToArray();
        foreach (var preview in levelSelect.levelPrefabs)
        {
            preview.tag = "LevelSelectItem";
            preview.AddComponent<Animator>();
        }
        // Preview n selects level chapterLevels[n-1]: preview 1 gives level 1 and preview 3 gives
        // level 7, as the carousel test checks.
        levelSelect.chapterLevels = new[] { 1, 4, 7 };
        // This copy of the first preview stands as the one on screen; each later preview appears
        // as "Level n Select Item" under the level select.
        var shown = Object.Instantiate(levelSelect.levelPrefabs[0]);
        shown.name = "Level 1 Select Item";
        shown.transform.SetParent(levelSelect.transform);
        // The inactive "All Levels" child is what ToggleAllLevels shows in place of the preview.
        Scenes.Make("All Levels", levelSelect.transform).SetActive(false);
        var button = Scenes.Make("Swipe").AddComponent<LevelSelectButton>();
        button.levelSelectParent = levelSelect.gameObject;
        return button;
    }

    [Fact]
    public void TheCarouselSwipesToTheNextPreviewAndSelectsItsLevel()
    {
        Reset();
        Host.Load(LevelLoader.MainMenu);
        // Set to 5 before the first step; after the step it is 1, the level of the first preview.
        SpawnManager.Instance.selectedLevel = 5;
        var button = LevelSelect();
        // The parent sits at y = 2, and the preview that comes in takes that height, as checked
        // below.
        button.levelSelectParent.transform.position = new Vector3(0, 2, 0);
        Host.Step();
        Assert.Equal(1, SpawnManager.Instance.selectedLevel);

        var old = GameObject.Find("Level 1 Select Item");
        // The right swipe comes while the left one is still running and is ignored: the old
        // preview shows SwipeLeftStart and only one sound is recorded.
        button.SwipeLeft();
        button.SwipeRight();
        Assert.Equal(Hash("SwipeLeftStart"), State(old.transform));
        Assert.Single(Sounds(Loader));
        Host.Run(0.25f);
        Assert.True(old == null);
        // Swiping left from preview 1 wraps to preview 3, which selects level 7 and enters
        // SwipeRightEnd.
        Assert.Equal(3, button.levelSelectParent.GetComponent<LevelSelectScript>().currentLevel);
        Assert.Equal(7, SpawnManager.Instance.selectedLevel);
        var item = GameObject.Find("Level 3 Select Item");
        Assert.Equal(button.levelSelectParent.transform, item.transform.parent);
        Assert.Equal(2f, item.transform.position.y);
        Assert.Equal(Hash("SwipeRightEnd"), State(item.transform));

        // The other way goes up, from the last back to the first.
        Host.Run(0.5f);
        button.SwipeRight();
        Host.Run(0.25f);
        Assert.Equal(1, SpawnManager.Instance.selectedLevel);
        Assert.NotNull(GameObject.Find("Level 1 Select Item"));
    }

    [Fact]
    public void TheCarouselWithoutPreviewOrSpawnManager()
    {
        Reset();
        Host.Load(LevelLoader.MainMenu);
        // With no SpawnManager, the swipe logs an error but still brings in preview 2.
        Object.Destroy(SpawnManager.Instance.gameObject);
        var button = LevelSelect();
        Host.Step();
        Assert.Contains("Spawn Manager not found!", Errors(() => { button.SwipeRight(); Host.Run(0.25f); }));
        Assert.NotNull(GameObject.Find("Level 2 Select Item"));

        // With the shown preview destroyed, the next swipe stays on level 2, and only one sound is
        // recorded across both swipes.
        Object.Destroy(GameObject.Find("Level 2 Select Item"));
        Host.Run(0.5f);
        button.SwipeRight();
        Host.Run(0.25f);
        Assert.Single(Sounds(Loader));
        Assert.Equal(2, button.levelSelectParent.GetComponent<LevelSelectScript>().currentLevel);
    }

    [Fact]
    public void AllLevelsViewAlternatesWithThePreview()
    {
        Reset();
        Host.Load(LevelLoader.MainMenu);
        LevelSelect();
        var button = Scenes.Make("All").AddComponent<ButtonBehaviors>();
        Host.Step();
        // The preview and "All Levels" are siblings under the level select, and each toggle makes
        // only one of them active.
        GameObject preview = GameObject.Find("Level 1 Select Item"), all = preview.transform.parent.Find("All Levels").gameObject;
        button.ToggleAllLevels();
        Assert.False(preview.activeInHierarchy);
        Assert.True(all.activeInHierarchy);
        button.ToggleAllLevels();
        Assert.True(preview.activeInHierarchy);
        Assert.False(all.activeInHierarchy);
    }

    [Fact]
    public void ALevelButtonStartsItsLevelWithGameMusic()
    {
        // The click selects level 2 and switches to game music at once; the Levels scene and
        // Inventory.currentLevel follow after the transition.
        MainMenu<ButtonBehaviors>("Level 2").GoToSpecificLevel();
        Assert.Equal(2, SpawnManager.Instance.selectedLevel);
        Assert.Equal("gameMusic", Music.resource.name);
        Host.Run(1.1f);
        Assert.Equal(LevelLoader.Levels, SceneManager.GetActiveScene().name);
        Assert.Equal(2, Inventory.currentLevel);
    }

    [Fact]
    public void PlayLoadsTheLevelsOnlyWithALevelLoader()
    {
        MainMenu<LoadLevelOnClick>().OnClick();
        Assert.Equal(new[] { "buttonClick" }, Sounds(Loader));
        Assert.Equal("gameMusic", Music.resource.name);
        Host.Run(1.1f);
        Assert.Equal(LevelLoader.Levels, SceneManager.GetActiveScene().name);

        var play = MainMenu<LoadLevelOnClick>();
        // Without a LevelLoader-tagged object, Play logs an error, stays on the main menu and
        // keeps the main menu music, so the music switch also depends on the loader.
        Object.Destroy(GameObject.FindGameObjectWithTag("LevelLoader"));
        Host.Step();
        Assert.Contains("Level loader not found!", Errors(play.OnClick));
        Host.Run(1.1f);
        Assert.Equal(LevelLoader.MainMenu, SceneManager.GetActiveScene().name);
        Assert.Equal("mainMenuMusic", Music.resource.name);
    }

    [Fact]
    public void OptionsStoreVolumesThatTheSoundSourcesUse()
    {
        Reset();
        Host.Load(LevelLoader.MainMenu);
        var music = Scenes.Make("Music").AddComponent<SliderManager>();
        music.name = "music";
        music.slider = music.gameObject.AddComponent<Slider>();
        var effects = Scenes.Make("Effects").AddComponent<SliderManager>();
        effects.slider = effects.gameObject.AddComponent<Slider>();
        var fullScreen = Scenes.Make("Full Screen");
        fullScreen.AddComponent<Toggle>();
        fullScreen.AddComponent<FullScreenToggleScript>();
        // The static music volume set before the step is what the music slider shows; the effects
        // slider starts at .25 without being set here.
        SpawnManager.musicVolume = .3f;
        Host.Step();
        Assert.Equal(.3f, music.slider.value);
        Assert.Equal(.25f, effects.slider.value);

        music.slider.value = .8f;
        music.UpdateMusicVolume();
        effects.slider.value = .6f;
        effects.UpdateSoundFXVolume();
        fullScreen.GetComponent<FullScreenToggleScript>().ToggleFullScreen();
        Host.Step();
        Assert.Equal(.8f, Music.volume);
        Assert.True(fullScreen.GetComponent<Toggle>().isOn);
        Screen.fullScreen = false;

        // The effects volume chosen in the menu reaches both the loader's source and the character
        // sounds in the Levels scene two steps after the load.
        SceneManager.LoadScene(LevelLoader.Levels);
        Host.Step(2);
        Assert.Equal(.6f, Loader.volume);
        Assert.Equal(.6f, CharacterSounds.Instance.audioSource.volume);
    }

    [Fact]
    public void MusicAndSpawnManagerOutliveSceneLoadsAndStaySingle()
    {
        MainMenu<ButtonBehaviors>();
        MusicPlayer music = MusicPlayer.Instance;
        SpawnManager spawnManager = SpawnManager.Instance;
        Assert.Equal(new[] { "mainMenuMusic" }, Sounds(Music));

        SceneManager.LoadScene(LevelLoader.Levels);
        Host.Step(2);
        Assert.Same(music, MusicPlayer.Instance);
        Assert.Same(spawnManager, SpawnManager.Instance);
        // A Unity object converts to false once destroyed, so this checks that both survived the
        // load, not only that the references match.
        Assert.True(music && spawnManager);
        Assert.Equal(new[] { "mainMenuMusic" }, Sounds(Music));
        music.SwitchToGameMusic();
        Assert.Equal("gameMusic", Music.resource.name);
        // SwitchToGameMusic starts a second sound on the same source instead of restarting the
        // player, while the load itself played nothing new.
        Assert.Equal(new[] { "mainMenuMusic", "gameMusic" }, Sounds(Music));

        Levels();
        Assert.Equal(new[] { "gameMusic" }, Sounds(Music));
    }
}
