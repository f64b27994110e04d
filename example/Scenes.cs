/*
 * The host's part: builds in code the objects of the scenes the game loads, as Unity would load
 * them from its scene files (none are written here), with the project's layer names and the
 * player's animator states. Only data and wiring: the game's logic stays in src/.
 */
using System;
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using UnityEngine.Tilemaps;

public static class Scenes
{
    public static readonly Tile groundTile = new Tile { name = "ground" }, wallTile = new Tile { name = "wall" };
    public const string Idle = "Base Layer.idle-Animation";

    // The buttons of the scenes and the handler each one has, as Unity's Button would call it.
    public static readonly Dictionary<string, Action<GameObject>> onClick = new Dictionary<string, Action<GameObject>>
    {
        ["Play"] = button => button.GetComponent<LoadLevelOnClick>().OnClick(),
        ["Resume"] = button => button.GetComponent<PauseMenuManager>().ResumeGame(),
        ["Main Menu"] = button => button.GetComponent<PauseMenuManager>().SwitchToMainMenu(),
        ["Retry"] = button => button.GetComponent<PauseMenuManager>().Retry(),
        ["Quit"] = button => button.GetComponent<PauseMenuManager>().Quit(),
    };

    // The project's settings.
    public static void Setup()
    {
        Host.layers[3] = "Ground";
        Host.layers[6] = "Logic";
        Host.layers[7] = "Object";
        Host.scenes[LevelLoader.MainMenu] = MainMenu;
        Host.scenes[LevelLoader.Levels] = Levels;
    }

    public static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, string tag = "Untagged")
    {
        var made = new GameObject(name) { tag = tag };
        made.transform.SetParent(parent);
        made.transform.position = new Vector3(x, y, z);
        return made;
    }

    // What every scene holds: the level loader, the music player and the spawn manager.
    static void Common()
    {
        var loader = Make("LevelLoader", tag: "LevelLoader");
        loader.AddComponent<AudioSource>();
        var levelLoader = loader.AddComponent<LevelLoader>();
        levelLoader.transition = Make("Crossfade", loader.transform).AddComponent<Animator>();
        levelLoader.buttonClickSound = new AudioClip { name = "buttonClick" };

        var music = Make("MusicPlayer");
        music.AddComponent<AudioSource>();
        var musicPlayer = music.AddComponent<MusicPlayer>();
        musicPlayer.mainMenuMusic = new AudioClip { name = "mainMenuMusic" };
        musicPlayer.gameMusic = new AudioClip { name = "gameMusic" };

        Make("SpawnManager").AddComponent<SpawnManager>();
    }

    public static void MainMenu()
    {
        Common();
        Make("Play").AddComponent<LoadLevelOnClick>();
    }

    public static void Levels()
    {
        Common();
        var sounds = Make("CharacterSounds");
        sounds.AddComponent<AudioSource>();
        var characterSounds = sounds.AddComponent<CharacterSounds>();
        foreach (var field in typeof(CharacterSounds).GetFields())
            if (field.FieldType == typeof(AudioClip)) field.SetValue(characterSounds, new AudioClip { name = field.Name.Replace("Sound", "") });

        var camera = Make("Main Camera", tag: "MainCamera");
        var player = Player(camera.AddComponent<Camera>());
        camera.AddComponent<CameraMovement>().player = player;
        Make("You Won", Make("YouWon").transform).SetActive(false);

        for (int n = 1; n <= 2; n++) Level(n, player);
    }

    public static GameObject Player(Camera mainCamera)
    {
        var player = Make("Player", x: 1, y: 1, z: 0.9f, tag: "Player");
        player.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ;
        var capsule = player.AddComponent<CapsuleCollider>();
        capsule.radius = 0.25f;
        capsule.height = 1;
        var animator = player.AddComponent<Animator>();
        Host.State(animator, "Base Layer.PlayerTeleportV1", 0.75f, Idle);
        Host.State(animator, "Base Layer.PlayerAppear", 0.5f, Idle, new PlaySoundWhenPlayerSpawns(), new FreezePlayer());
        Host.State(animator, "Base Layer.PlayerDeath", 1f, Idle, new DisablePlayer());
        var sprite = Make("Sprite", player.transform, 1, 1, 0.9f);
        sprite.AddComponent<SpriteRenderer>();

        var movement = player.AddComponent<CharacterMovement>();
        movement.speed = 250;
        movement.jumpForce = 4;
        player.AddComponent<CharacterGroundCheck>();
        player.AddComponent<CharacterAnimationController>().PlayerSprite = sprite;
        player.AddComponent<CharacterInventory>();
        player.AddComponent<CameraFollow>().mainCamera = mainCamera;
        player.AddComponent<CharacterTeleport>();
        player.AddComponent<LevelDisableManager>();
        var pauseMenu = Host.Prefab("Pause Menu");
        foreach (var button in new[] { "Resume", "Main Menu", "Retry", "Quit" })
            Make(button, pauseMenu.transform).AddComponent<PauseMenuManager>();
        player.AddComponent<PauseGame>().PauseMenuCanvasPrefab = pauseMenu;
        return player;
    }

    // Level n lies 40 units right of the one before: its panel and centre 20 units above the
    // floor, which is sixteen ground tiles under y = 0, with the exit at its right end. The things
    // in it stand under its "World" child, between the panel and the last child, "Panel Back".
    static void Level(int n, GameObject player)
    {
        float x = (n - 1) * 40;
        Transform level = Make($"Level {n}", x: x).transform;
        var center = Make("Center", level, x + 8, 24, 5);
        var texture = new RenderTexture { name = $"Panel {n}" };
        var panel = Make("Panel", level, x + 8, 24, 5);
        Make("Panel Tile", panel.transform, x + 8, 24, 5, "PanelTile").AddComponent<MeshRenderer>().material = new Material { mainTexture = texture };
        Transform world = Make("World", level, x).transform;
        Make("Panel Camera", world, x + 8, 4, -10, "Camera").AddComponent<Camera>().targetTexture = texture;
        var start = Make("Start", world, x + 1, 1);

        var floor = Make("Floor", world, x).AddComponent<Tilemap>();
        for (int i = 0; i < 16; i++) floor.SetTile(new Vector3Int(i, -1, 0), groundTile);
        var colliders = floor.gameObject.AddComponent<TilemapTo3DColliders>();
        colliders.tilemap = floor;
        colliders.player = player.transform;

        var exit = Make("Exit", world, x + 13.5f, 0.5f, 0.9f);
        exit.AddComponent<SpawnOutPlayer>();
        var popup = exit.AddComponent<KeyPopup>();
        popup.key = Host.Prefab("E Key");
        popup.addCollider = true;
        popup.yOffset = 1;

        var inventory = player.GetComponent<CharacterInventory>();
        if (n == 1) LeverGemAndGate(world, inventory);
        Make("Panel Back", level, x + 8, 24, 5.1f);
        inventory.centerLocations.Add(center.transform);
        inventory.startingLocations.Add(start.transform);
        inventory.startingPanels.Add(panel.transform);
    }

    // A wall of three tiles in the column, which breaks upward.
    public static WallBreak Wall(Tilemap walls, int column)
    {
        for (int i = 0; i < 3; i++) walls.SetTile(new Vector3Int(column, i, 0), wallTile);
        var wall = Make("Wall", walls.transform.parent, walls.transform.position.x + column + 0.5f, 0.5f, 0.9f).AddComponent<WallBreak>();
        wall.tilemap = walls;
        wall.direction = new Vector2Int(0, 1);
        var wallCollider = wall.gameObject.AddComponent<BoxCollider>();
        wallCollider.size = new Vector3(1, 3, 1);
        wallCollider.center = new Vector3(0, 1, 0);
        return wall;
    }

    // A lever that opens a wall, a gem and a gate that needs it.
    static void LeverGemAndGate(Transform world, CharacterInventory inventory)
    {
        var wall = Wall(Make("Walls", world).AddComponent<Tilemap>(), 6);

        var lever = Make("Lever", world, 4.5f, 0.5f, 0.9f);
        lever.AddComponent<BoxCollider>().isTrigger = true;
        lever.AddComponent<Animator>();
        var leverScript = lever.AddComponent<Lever>();
        leverScript.controllsWall = true;
        leverScript.wallsThatBreakWhenRight = new[] { wall };

        var gem = Make("Gem", world, 9.5f, 0.5f, 0.9f);
        gem.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
        gem.AddComponent<GemCollectible>().characterInventory = inventory;

        var gate = Make("Gate", world, 11.5f, 1.5f, 0.9f);
        gate.AddComponent<BoxCollider>().size = new Vector3(1, 3, 1);
        var gateScript = gate.AddComponent<GateGemScript>();
        gateScript.characterInventory = inventory;
        gateScript.gemsRequired = 1;
        gateScript.gateOpen = Host.Prefab("Gate Open");
    }
}
