/*
 * Drives level mechanics in a running scene: pressure buttons, levers, lasers, lava, death and
 * restart, gems and gates, the exit, tilemap collider building and key popups. Each test builds a
 * level with Levels, which returns the player object and can take a callback that adds or rewires
 * objects first. It then advances time with Host.Step (frames) or Host.Run (seconds), moves bodies
 * with Put and sends keys with Press or Hold. Results are read from component fields, tiles,
 * animator states compared by Hash, and the sound names collected in Heard. The two helpers read
 * the Walls tilemap, so WallAt(6) and WallAt(9) report whether a wall stands in that column.
 */
using StandIn;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;
using static World;

public class MechanicsTests
{
    /// <summary>
    /// Looked up by name on every use, so it always points at the Walls tilemap of the scene that
    /// is loaded now.
    /// </summary>
    static Tilemap Walls => Find<Tilemap>("Walls");
    /// <summary>
    /// Only row 1 of the column is checked; a null tile there counts as the wall being open.
    /// </summary>
    static bool WallAt(int column) => Walls.GetTile(new Vector3Int(column, 1, 0)) != null;

    [Fact]
    public void AButtonOpensItsWallsWhilePressedByThePlayerOrAnObject()
    {
        // Two separate Tile objects, so Assert.Same can tell which of them the button wrote into
        // cell (1, 0).
        Tile pressed = new Tile(), unpressed = new Tile();
        ButtonPressable button = null;
        var player = Levels(1, () =>
        {
            // The button sits at x 1, and its 1 x 0.1 x 1 collider is the thin plate that bodies
            // stand on.
            button = Scenes.Make("Button", null, 1, 0.05f, 0.9f).AddComponent<ButtonPressable>();
            button.gameObject.AddComponent<BoxCollider>().size = new Vector3(1, 0.1f, 1);
            (button.tilemap, button.pressedButton, button.unpressedButton) = (Walls, pressed, unpressed);
            // Pressing opens the level's existing Wall in column 6, while the wall made in column
            // 9 is tied to the unpressed state.
            button.wallsThatBreakWhenPressed.Add(Find<WallBreak>("Wall"));
            button.wallsThatBreakWhenUnpressed.Add(Scenes.Wall(Walls, 9));
        });
        // Before anything presses the plate, column 9 is open and only closes once the button is
        // pressed.
        Host.Step(10);
        Assert.False(WallAt(9));
        // No body is moved before this, so whatever presses the button here has arrived on its own
        // within the 1.2 s.
        Host.Run(1.2f);
        Assert.True(button.isPressed);
        Assert.Same(pressed, Walls.GetTile(new Vector3Int(1, 0, 0)));
        Assert.False(WallAt(6));
        Assert.True(WallAt(9));
        Assert.Contains("buttonPress", Heard);

        Put(player, 3, 0.5f);
        Host.Step(3);
        // Three frames after the player steps off, column 6 is only partly back: row 2 has a tile
        // and row 0 is still empty, so the wall refills over time.
        Assert.NotNull(Walls.GetTile(new Vector3Int(6, 2, 0)));
        Assert.Null(Walls.GetTile(new Vector3Int(6, 0, 0)));
        Host.Run(0.5f);
        Assert.False(button.isPressed);
        Assert.Same(unpressed, Walls.GetTile(new Vector3Int(1, 0, 0)));
        Assert.True(WallAt(6));
        Assert.False(WallAt(9));

        // A box tagged Untagged at x 0.75 leaves the button up, and only the one tagged Object
        // presses it.
        Box("Untagged", 0.75f, 0.5f);
        Host.Run(0.5f);
        Assert.False(button.isPressed);
        var box = Box("Object", 1.3f, 0.5f);
        Host.Run(0.5f);
        Assert.True(button.isPressed);
        // The button stays pressed while one of two bodies is still on it.
        Put(player, 0.7f, 0.5f);
        // The player steps on and off again while the box stays, and the button must not release
        // until the box is moved to x 4.5.
        Host.Step(3);
        Put(player, 3, 0.5f);
        Host.Step(3);
        Assert.True(button.isPressed);
        Put(box, 4.5f, 0.5f);
        Host.Step(3);
        Assert.False(button.isPressed);
    }

    [Fact]
    public void ALeverSwitchesItsWallsFromInsideItsTriggerAfterItsCooldown()
    {
        // Uses the default level, and the lever is looked up only after 1.1 s, once the level has
        // settled.
        var player = Levels();
        Host.Run(1.1f);
        var lever = Find<Lever>("Lever");
        // Pressing E away from the lever leaves its state at left.
        Press(KeyCode.E);
        Assert.Equal("left", lever.state);

        // At x 4.5 the player is inside the lever's trigger, so the next E press is taken.
        Put(player, 4.5f, 0.5f);
        Host.Step(2);
        Press(KeyCode.E);
        Assert.Equal("right", lever.state);
        Assert.Equal(Hash("leverSwitchRight"), State(lever));
        Assert.Contains("leverPull", Heard);
        Host.Run(0.5f);
        Assert.False(WallAt(6));
        // A second press 0.5 s after the switch is ignored, but one about 1 s after it switches
        // back to left.
        Press(KeyCode.E);
        Assert.Equal("right", lever.state);
        Host.Run(0.5f);
        Press(KeyCode.E);
        Assert.Equal("left", lever.state);
        Host.Run(0.5f);
        Assert.True(WallAt(6));
    }

    [Fact]
    public void ALaserBeamEndsAtWhatItHitsKillsThePlayerAndFollowsItsLever()
    {
        LaserCollision laser = null;
        // The setup callback makes the laser at x 3 and keeps it for the checks below.
        var player = Levels(1, () => laser = Laser(3));
        Host.Run(1.1f);
        // The second line point is local to the beam and 2.5 below its start, while the end effect
        // sits at world (3, 0, 0.9), where the beam stops.
        Assert.Equal(new Vector3(0, -2.5f, 0.001f), laser.lineRenderer.points[1]);
        Assert.Equal(new Vector3(3, 0, 0.9f), laser.endVFX.transform.position);

        // Standing at x 3 puts the player in the beam, and the only sound is a single death.
        Put(player, 3, 0.5f);
        Host.Step(2);
        Assert.True(Inventory.isDead);
        Assert.Equal(Hash("PlayerDeath"), State(player.transform));
        Assert.Equal(new[] { "death" }, Heard);

        // Setting the linked lever's state field directly, without E, is enough, and after one
        // frame the beam is hidden, its end particles stop and laserClose follows death.
        laser.leverControl.state = "right";
        Host.Step();
        Assert.False(laser.lineRenderer.gameObject.activeInHierarchy);
        Assert.False(laser.endVFX.GetComponentInChildren<ParticleSystem>().isPlaying);
        Assert.Equal(new[] { "death", "laserClose" }, Heard);
    }

    [Fact]
    public void LavaKillsThePlayerOnce()
    {
        var lava = new Tile();
        var player = Levels(1, () =>
        {
            // The lava tile is handed to the Floor builder before the level runs and placed at
            // cell (3, -1), under where the player stands at x 3.5.
            Find<TilemapTo3DColliders>("Floor").lavaTile = lava;
            Find<Tilemap>("Floor").SetTile(new Vector3Int(3, -1, 0), lava);
        });
        Host.Run(1.1f);
        Put(player, 3.5f, 0.5f);
        Host.Step(2);
        Assert.True(Inventory.isDead);
        Assert.Equal(Hash("PlayerDeath"), State(player.transform));
        // The player steps off the lava and back on, and Heard still holds one death only.
        Put(player, 1, 0.5f);
        Host.Step(2);
        Put(player, 3.5f, 0.5f);
        Host.Step(2);
        Assert.Equal(new[] { "death" }, Heard);
    }

    [Fact]
    public void WhenTheDeathIsOverTheLevelStartsAgain()
    {
        var player = Levels();
        Host.Run(1.1f);
        // currentLevel is set to 2 before the death animation plays, so the restart has to use
        // level 2.
        Inventory.currentLevel = 2;
        player.GetComponent<Animator>().Play(Hash("PlayerDeath"));
        // 1.05 s into the death the old player is inactive and SpawnManager already holds level 2.
        Host.Run(1.05f);
        Assert.False(player.activeInHierarchy);
        Assert.Equal(2, SpawnManager.Instance.selectedLevel);
        Host.Run(1.1f);
        // Player is read again here, and x 41 is the level 2 start that the exit test also
        // expects.
        Assert.Equal(41, Player.transform.position.x);
    }

    [Fact]
    public void AGemOpensTheGateOfTheCurrentLevelOnly()
    {
        GateGemScript otherGate = null;
        var player = Levels(1, () =>
        {
            // A second gate under Level 2's World at x 51.5 that needs no gems, so only the gem's
            // level can keep it closed.
            otherGate = Scenes.Make("Gate", GameObject.Find("Level 2").transform.Find("World"), 51.5f, 1.5f, 0.9f).AddComponent<GateGemScript>();
            (otherGate.characterInventory, otherGate.gemsRequired) = (Inventory, 0);
        });
        Host.Run(1.1f);
        var gate = GameObject.Find("Gate");
        Put(player, 8.5f, 0.5f);
        // From x 8.5, holding D for 20 frames walks the player into the gem.
        Hold(20, KeyCode.D);
        Assert.Equal(1, Inventory.gemsHeld);
        Assert.Null(GameObject.Find("Gem"));
        Assert.Equal(new[] { "gemPickUp", "gateOpen" }, Heard);
        var open = GameObject.Find("Gate Open(Clone)");
        // The open gate clone takes the closed gate's parent and position, and the closed gate is
        // turned off.
        Assert.Equal((gate.transform.parent, gate.transform.position), (open.transform.parent, open.transform.position));
        Assert.False(gate.activeInHierarchy);
        Assert.True(otherGate.gameObject.activeInHierarchy);
    }

    [Fact]
    public void TheExitTakesThePlayerToTheNextLevelAndPastTheLastOneShowsTheWin()
    {
        var player = Levels();
        Host.Run(1.1f);
        Put(player, 13.5f, 0.5f);
        // One gem is set directly so the exit accepts the E press.
        Inventory.gemsHeld = 1;
        Host.Step(2);
        Press(KeyCode.E);
        // During the teleport animation CharacterMovement is off, so the player can't walk.
        Assert.Equal(Hash("PlayerTeleportV1"), State(player.transform));
        Assert.False(player.GetComponent<CharacterMovement>().enabled);
        Host.Run(0.8f);
        // After 0.8 s the player is in level 2 at (41, 1, 0.9) with the gem count back at 0, and
        // Level 2's Panel Back is showing.
        Assert.Equal((2, 0), (Inventory.currentLevel, Inventory.gemsHeld));
        Assert.Equal(new Vector3(41, 1, 0.9f), player.transform.position);
        Assert.True(GameObject.Find("Level 2").transform.Find("Panel Back").gameObject.activeInHierarchy);
        // After 5.6 s more, movement is back, Level 1's panel is hidden and the camera has reached
        // x 41, z 3.5.
        Host.Run(5.6f);
        Assert.True(player.GetComponent<CharacterMovement>().enabled);
        Assert.False(GameObject.Find("Level 1").transform.Find("Panel Back").gameObject.activeInHierarchy);
        Assert.Equal((41f, 3.5f), (Camera.main.transform.position.x, Camera.main.transform.position.z));

        // x 53.5 is the level 2 exit, and leaving the last level shows YouWon and sets
        // Time.timeScale to 0.
        Put(player, 53.5f, 0.5f);
        Host.Step(2);
        Press(KeyCode.E);
        Host.Run(0.8f);
        Assert.True(GameObject.Find("YouWon").transform.GetChild(0).gameObject.activeInHierarchy);
        Assert.Equal(0f, Time.timeScale);
        Host.Step(3);
        Assert.Equal(3, Inventory.currentLevel);
    }

    [Fact]
    public void TilemapTilesBecomeColliders()
    {
        // Reset instead of Levels, so the builder only sees the hand-made map below.
        Reset();
        var map = Scenes.Make("Map").AddComponent<Tilemap>();
        Tile ground = new Tile(), banned = new Tile(), field = new Tile(), oneWay = new Tile(), lava = new Tile();
        // Row 0 holds ground at 0, a banned tile at 1, a forcefield at 2, one-way tiles at 3 to 5,
        // nothing at 6 and lava at 7.
        foreach (var (x, tile) in new[] { (0, ground), (1, banned), (2, field), (3, oneWay), (4, oneWay), (5, oneWay), (7, lava) })
            map.SetTile(new Vector3Int(x, 0, 0), tile);
        // The player starts at (4, 3), above the one-way tiles.
        var player = Scenes.Make("Player", null, 4, 3);
        var builder = map.gameObject.AddComponent<TilemapTo3DColliders>();
        (builder.tilemap, builder.player, builder.parentForColliders) = (map, player.transform, Scenes.Make("Colliders").transform);
        (builder.bannedTiles, builder.forcefieldTile, builder.oneWayPlatforms, builder.lavaTile) = (new TileBase[] { banned }, field, new TileBase[] { oneWay }, lava);
        Host.Step(2);

        var cube = GameObject.Find("Collider_0_0");
        // A ground cell becomes a 1 x 1 x 0.2 cube on layer 3 at the cell's centre, (0.5, 0.5) for
        // cell (0, 0), at z 0.9, with no renderer, under Colliders.
        Assert.Equal((3, new Vector3(0.5f, 0.5f, 0.9f), new Vector3(1, 1, 0.2f)), (cube.layer, cube.transform.position, cube.transform.localScale));
        Assert.Null(cube.GetComponent<MeshRenderer>());
        Assert.Equal("Colliders", cube.transform.parent.name);
        Assert.Null(GameObject.Find("Collider_1_0"));
        // The banned cell gets no collider, and the forcefield cell is put on layer 6.
        Assert.Equal(6, GameObject.Find("Collider_2_0").layer);
        var platform = GameObject.Find("Collider_3_0");
        // The three one-way cells merge into one collider named after cell 3: centre x (3 + 6) / 2
        // = 4.5, width 3, and no Collider_4_0 exists.
        Assert.Equal((4.5f, 3f), (platform.transform.position.x, platform.transform.localScale.x));
        Assert.Null(GameObject.Find("Collider_4_0"));
        // The platform carries a second BoxCollider that is a trigger, next to the solid one.
        Assert.True(platform.GetComponents<BoxCollider>()[1].isTrigger);
        Assert.True(platform.GetComponent<BoxCollider>().enabled);
        // With the player at (4, 0), in the platform's row, the solid collider is off after one
        // frame; at y 3 above it, it was on.
        Put(player, 4, 0);
        Host.Step();
        Assert.False(platform.GetComponent<BoxCollider>().enabled);
        var lavaCube = GameObject.Find("Collider_7_0");
        // The lava cell also gets layer 6 but carries DeathByLava.
        Assert.Equal(6, lavaCube.layer);
        Assert.NotNull(lavaCube.GetComponent<DeathByLava>());

        // A builder with no tilemap logs this error on the next frame.
        Scenes.Make("Empty").AddComponent<TilemapTo3DColliders>();
        Assert.Contains("Tilemap is not assigned.", Errors(() => Host.Step()));
    }

    [Fact]
    public void AKeyPopupShowsWhileThePlayerIsInsideAliveAndItIsVisible()
    {
        var player = Levels();
        Host.Run(1.1f);
        // The exit of level 1 at x 13.5 carries the KeyPopup checked here.
        var exit = GameObject.Find("Exit");
        Put(player, 13.5f, 0.5f);
        Host.Step(2);
        Transform key = exit.transform.Find("E Key(Clone)");
        // The E Key clone is a child of the exit, 1 above it and 0.01 toward the camera on z.
        Assert.Equal(exit.transform.position + new Vector3(0, 1, -0.01f), key.position);
        Put(player, 3, 0.5f);
        Host.Step(2);
        Assert.Null(exit.transform.Find("E Key(Clone)"));

        Put(player, 13.5f, 0.5f);
        Host.Step(2);
        // With isVisible false the popup goes away while the player is still inside.
        exit.GetComponent<KeyPopup>().isVisible = false;
        Host.Step(2);
        Assert.Null(exit.transform.Find("E Key(Clone)"));
        exit.GetComponent<KeyPopup>().isVisible = true;
        // Being dead hides the popup too, even with isVisible set back to true.
        Inventory.isDead = true;
        Host.Step(2);
        Assert.Null(exit.transform.Find("E Key(Clone)"));
    }
}
