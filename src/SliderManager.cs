/*
 * Links a volume slider to the shared static volume settings. It loads the current value on start
 * and writes the value back when the slider changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderManager : MonoBehaviour
{
    public Slider slider;
    public string name;

    private void Start()
    {
        // Any name other than "music" is treated as the sound-effects slider.
        if (name == "music")
        {
            slider.value = SpawnManager.musicVolume;
        }
        else
        {
            slider.value = SpawnManager.soundEffectsVolume;
        }
        
    }

    public void UpdateSoundFXVolume()
    {
        SpawnManager.soundEffectsVolume = slider.value;
    }

    public void UpdateMusicVolume()
    {
        SpawnManager.musicVolume = slider.value;
    }
}
