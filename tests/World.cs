// Test helper: the engine stand-in reset with the example's settings and scenes, and short ways
// to step frames with keys held and to read what happened.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class World
{
    public static void Reset()
    {
        // Host is reset before the scenes are set up, and volumes are set last.
        Host.Reset();
        Scenes.Setup();
        SpawnManager.musicVolume = SpawnManager.soundEffectsVolume = .25f;
    }

    // The "Levels" scene at the given level, after its first frame.
    public static GameObject Levels(int level = 1, Action build = null)
    {
        Reset();
        Host.Load(LevelLoader.Levels);
        // The level and any extra objects are set before the first Step, so the scene's first
        // frame already sees them.
        SpawnManager.Instance.selectedLevel = level;
        build?.Invoke();
        Host.Step();
        return Player;
    }

    public static GameObject Player => GameObject.FindGameObjectWithTag("Player");
    public static CharacterInventory Inventory => Player.GetComponent<CharacterInventory>();
    public static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
    /// <summary>
    /// Names of clips played on the character's audio source, in the order they were played.
    /// </summary>
    public static List<string> Heard => Sounds(CharacterSounds.Instance.audioSource);
    public static List<string> Sounds(AudioSource source) => source.played.Select(s => s.name).ToList();
    /// <summary>
    /// Layer 0's full path hash. Compare it with Hash, which hashes the same "Base Layer." path
    /// form.
    /// </summary>
    public static int State(Component c) => c.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).fullPathHash;
    public static int Hash(string state) => Animator.StringToHash("Base Layer." + state);

    public static void Hold(int frames, params KeyCode[] keys)
    {
        // Keys stay down for the given frames. Then one extra frame with no keys lets code see the
        // release, so Press takes two frames.
        Host.Hold(keys);
        Host.Step(frames);
        Host.Hold();
        Host.Step();
    }

    public static void Press(KeyCode key) => Hold(1, key);

    /// <summary>
    /// Only x and y change, and z is kept.
    /// </summary>
    public static void Put(GameObject target, float x, float y) => target.transform.position = new Vector3(x, y, target.transform.position.z);

    /// <summary>
    /// Looks up a non-public instance field on the object's runtime type by name.
    /// </summary>
    public static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);

    // A laser pointing down, switched by the lever.
    public static LaserCollision Laser(float x)
    {
        // The lever is found by name, so a "Lever" object must already be in the scene.
        var laser = Scenes.Make("Laser", null, x, 2.5f, 0.9f).AddComponent<LaserCollision>();
        // The Beam line renderer sits under a Gun child of the laser.
        laser.lineRenderer = Scenes.Make("Beam", Scenes.Make("Gun", laser.transform).transform).AddComponent<LineRenderer>();
        laser.endVFX = Scenes.Make("End");
        Scenes.Make("Sparks", laser.endVFX.transform).AddComponent<ParticleSystem>();
        (laser.orientation, laser.leverControl) = ("down", Find<Lever>("Lever"));
        return laser;
    }

    // A body on the "Object" layer.
    public static GameObject Box(string tag, float x, float y)
    {
        var box = Scenes.Make("Box", null, x, y, 0.9f, tag);
        box.layer = LayerMask.NameToLayer("Object");
        box.AddComponent<Rigidbody>();
        box.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
        box.AddComponent<Animator>();
        return box;
    }

    // What Debug.LogError writes while the action runs.
    public static string Errors(Action action)
    {
        var errors = new StringWriter();
        TextWriter console = Console.Error;
        Console.SetError(errors);
        // Console.Error is restored even if the action throws.
        try { action(); }
        finally { Console.SetError(console); }
        return errors.ToString();
    }

    // The pixel under which the main camera sees a world point.
    public static void Mouse(Vector3 world, bool held)
    {
        Vector3 camera = Camera.main.transform.position;
        // World units per pixel at the point's depth, using a 60° vertical view. With screenHeight
        // 600 and depth 10, 0.577/300*10 is about 0.019, so 1 unit right of the camera lands about
        // 52 pixels right of centre.
        float perPixel = MathF.Tan(MathF.PI / 6) / (Host.screenHeight / 2) * (world.z - camera.z);
        Host.Mouse((world.x - camera.x) / perPixel + Host.screenWidth / 2, (world.y - camera.y) / perPixel + Host.screenHeight / 2, held);
        Host.Step();
    }
}
