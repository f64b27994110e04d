/*
 * The start: runs the game as the engine would, from the main menu, at 60 frames a second of game
 * time. Each line of standard input is a command: the keys held and for how many frames ("D 30",
 * "Space+D 10", "E", "- 60" for no key), or "click NAME" for a button of the scene. After each one
 * a line tells the active scene, the player's position, level, gems, whether it lives, the main
 * camera's position, "paused" while time stands still, and the sounds played meanwhile. Quit ends it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;

var heard = new List<string>();
var counted = new Dictionary<AudioSource, int>();

// The game's sound sources: the level loader, the character sounds and the music player.
void Listen()
{
    var sources = new[] { GameObject.FindGameObjectWithTag("LevelLoader")?.GetComponent<AudioSource>(), CharacterSounds.Instance?.audioSource, MusicPlayer.Instance?.GetComponent<AudioSource>() };
    foreach (var source in sources.Where(s => s != null))
    {
        counted.TryGetValue(source, out int count);
        heard.AddRange(source.played.Skip(count).Select(sound => sound.name));
        counted[source] = source.played.Count;
    }
}

// Frames stepped one by one, with the sounds heard in each.
void Frames(int count)
{
    for (int i = 0; i < count; i++)
    {
        Host.Step();
        Listen();
    }
}

Scenes.Setup();
Host.Load(LevelLoader.MainMenu);
Host.Step();
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    if (words[0] == "click")
    {
        // A click comes in a frame after its button has started; the frame of the click follows,
        // then one in which what it loaded starts.
        Frames(1);
        string name = string.Join(" ", words.Skip(1));
        GameObject button = GameObject.Find(name);
        if (button != null && Scenes.onClick.TryGetValue(name, out var handler)) handler(button);
        else Console.WriteLine($"no button {name}");
        Listen();
        Frames(2);
    }
    else
    {
        Host.Hold(words[0] == "-" ? new KeyCode[0] : words[0].Split('+').Select(Enum.Parse<KeyCode>).ToArray());
        Frames(words.Length > 1 ? int.Parse(words[1]) : 1);
    }

    GameObject player = GameObject.FindGameObjectWithTag("Player");
    string state = "no player";
    if (player != null)
    {
        var inventory = player.GetComponent<CharacterInventory>();
        state = $"player {player.transform.position} level {inventory.currentLevel} gems {inventory.gemsHeld} {(inventory.isDead ? "dead" : "alive")}";
    }
    if (Camera.main != null) state += $"; camera {Camera.main.transform.position}";
    if (Time.timeScale == 0) state += "; paused";
    Console.WriteLine($"{SceneManager.GetActiveScene().name}: {state}; sounds: {string.Join(", ", heard)}");
    heard.Clear();
    if (Application.quitRequested) break; // a built game ends here
}
