/*
 * Plays the game's one-shot sound effects through a single AudioSource, reachable from other
 * scripts through a static instance. Callers ask for a sound by calling the matching Play method.
 * The jump sound is rate-limited by a cooldown. Gate, wall and laser sounds stay silent during the
 * first second after this component starts, so state changes made while a scene is loading make no
 * noise. Volume is copied from the shared sound-effects setting once, when the component starts.
 */
using UnityEngine;

public class CharacterSounds : MonoBehaviour
{
    /// <summary>
    /// Set in Start by the first copy to run; any later copy destroys its own GameObject, so
    /// callers always reach the first one.
    /// </summary>
    public static CharacterSounds Instance; // Singleton instance
    public AudioSource audioSource;
    public AudioClip jumpSound;
    public AudioClip deathSound;
    public AudioClip gateOpenSound;
    public AudioClip gemPickUpSound;
    public AudioClip buttonPressSound;
    public AudioClip wallOpenSound;
    public AudioClip wallCloseSound;
    public AudioClip laserOpenSound;
    public AudioClip laserCloseSound;
    public AudioClip socketSound;
    public AudioClip teleportInSound;
    public AudioClip teleportOutSound;
    public AudioClip leverPullSound;
    public AudioClip optionClickSound;
    /// <summary>
    /// Time.time when this component started; the gate, wall and laser methods measure their
    /// one-second quiet window from it.
    /// </summary>
    private float startTime;
    /// <summary>
    /// Starts at 0, so a jump requested within the first 0.17 seconds of game time is also skipped.
    /// </summary>
    private float lastPlayedJump;
    public float jumpSoundCooldown = 0.17f;

    private void Start()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            Instance = this;
        }

        startTime = Time.time;
        audioSource = GetComponent<AudioSource>();
        // This class sets the volume only here, so a slider change made after Start does not
        // affect this source.
        audioSource.volume = SpawnManager.soundEffectsVolume;
    }

    public void PlayJump()
    {
        // Example: a jump played at 2.00 s and another requested at 2.10 s gives 0.10, which is
        // under 0.17, so the second one is dropped.
        if (Time.time - lastPlayedJump > jumpSoundCooldown)
        {
            audioSource.PlayOneShot(jumpSound);
            lastPlayedJump = Time.time;
        }
    }

    public void PlayDeath()
    {
        audioSource.PlayOneShot(deathSound);
    }

    public void PlayGateOpen()
    {
        // Requests in the first second after Start return without playing; the wall and laser
        // methods below use the same check.
        if (Time.time - startTime < 1)
        {
            return;
        }
        audioSource.PlayOneShot(gateOpenSound);
    }

    public void PlayGemPickUp()
    {
        audioSource.PlayOneShot(gemPickUpSound);
    }

    public void PlayButtonPress()
    {
        audioSource.PlayOneShot(buttonPressSound);
    }

    public void PlayWallOpen()
    {
        if (Time.time - startTime < 1)
        {
            return;
        }

        audioSource.PlayOneShot(wallOpenSound);
    }

    public void PlayWallClose()
    {
        if (Time.time - startTime < 1)
        {
            return;
        }
        audioSource.PlayOneShot(wallCloseSound);
    }

    public void PlayLaserOpen()
    {
        if (Time.time - startTime < 1)
        {
            return;
        }
        audioSource.PlayOneShot(laserOpenSound);
    }

    public void PlayLaserClose()
    {
        if (Time.time - startTime < 1)
        {
            return;
        }
        audioSource.PlayOneShot(laserCloseSound);
    }

    public void PlaySocket()
    {
        audioSource.PlayOneShot(socketSound);
    }

    public void PlayTeleportIn()
    {
        audioSource.PlayOneShot(teleportInSound);
    }

    public void PlayTeleportOut()
    {
        audioSource.PlayOneShot(teleportOutSound);
    }

    public void PlayLeverPull()
    {
        audioSource.PlayOneShot(leverPullSound);
    }

    public void PlayOptionClick()
    {
        audioSource.PlayOneShot(optionClickSound);
    }
}
