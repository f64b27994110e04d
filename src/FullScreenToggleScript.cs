/*
 * Keeps a UI Toggle in step with the window's full-screen state and flips that state on request.
 */
using UnityEngine;
using UnityEngine.UI;

public class FullScreenToggleScript : MonoBehaviour
{
    Toggle toggle;

    void Start()
    {
        toggle = GetComponent<Toggle>();        
    }

    void Update()
    {
        // Runs every frame, so the toggle also follows full-screen changes made outside this
        // script.
        toggle.isOn = Screen.fullScreen;
    }

    public void ToggleFullScreen()
    {
        Screen.fullScreen = !Screen.fullScreen;
    }
}
