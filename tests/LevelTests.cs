/*
 * Plays the game's levels through the StandIn host and checks what happens over time. Each test
 * builds its scene with Levels from World, then moves time forward with Host.Run for a span or
 * Host.Step for a count of steps. Keys go in through Host.Hold, Hold and Press. The asserts then
 * check positions, velocities, animator states, which objects are active, and the names collected
 * in Heard.
 */
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static World;

public class LevelTests
{
    /// <summary>
    /// Reads Camera.main again on every use, so each assert sees where the camera is at that
    /// moment.
    /// </summary>
    static Vector3 CameraAt => Camera.main.transform.position;

    [Fact]
    public void ALevelStartsAtItsSpawnWithOtherLevelsHiddenAndTheCameraOnItsPanel()
    {
        // Levels(2) starts on the second level, and the spawn point, the level number and the
        // hidden player are all checked before any time passes.
        var player = Levels(2);
        Assert.Equal(new Vector3(41, 1, 0.9f), player.transform.position);
        Assert.Equal(2, Inventory.currentLevel);
        Assert.False(player.GetComponent<Animator>().enabled || player.GetComponentInChildren<SpriteRenderer>().enabled);
        GameObject level1Back = GameObject.Find("Level 1").transform.Find("Panel Back").gameObject;
        // Level 1's back panel is still shown at 0.7 seconds and is gone 0.1 later, while Level
        // 2's stays; Level 1's panel tile is hidden by then.
        Host.Run(0.7f);
        Assert.True(level1Back.activeInHierarchy);
        Host.Run(0.1f);
        Assert.False(level1Back.activeInHierarchy);
        Assert.False(GameObject.Find("Level 1").transform.Find("Panel").Find("Panel Tile").gameObject.activeInHierarchy);
        Assert.True(GameObject.Find("Level 2").transform.Find("Panel Back").gameObject.activeInHierarchy);
        // The animator and sprite are on again by 1.1 seconds in all, which is why the other tests
        // run 1.1 before giving any input.
        Host.Run(0.3f);
        Assert.True(player.GetComponent<Animator>().enabled && player.GetComponentInChildren<SpriteRenderer>().enabled);

        var follow = player.GetComponent<CameraFollow>();
        Assert.Equal((0f, 20f, 3.5f), (follow.xOffset, follow.yOffset, follow.zPos));
        Assert.Equal(player.transform.position.x, CameraAt.x, 4);
        Assert.Equal(player.transform.position.y + 20, CameraAt.y, 4);
        Assert.Equal(3.5f, CameraAt.z);
    }

    [Fact]
    public void ThePlayerRunsBothWaysAndIdlesOnTheGround()
    {
        var player = Levels();
        Host.Run(1.1f);
        var body = player.GetComponent<Rigidbody>();
        var sprite = player.GetComponentInChildren<SpriteRenderer>();
        Assert.Equal(Hash("idle-Animation"), State(player.transform));

        // Thirty steps of D give a velocity of 5 to the right. Starting from the x of 1 that the
        // frozen test shows, the player reaches 3.5 to one decimal, about 2.5 units covered.
        Host.Hold(KeyCode.D);
        Host.Step(30);
        Assert.Equal(5f, body.linearVelocity.x, 4);
        Assert.False(sprite.flipX);
        Assert.Equal(Hash("Run_Animation"), State(player.transform));
        Assert.Equal(3.5f, player.transform.position.x, 1);
        // Three steps are enough to reverse to -5 and flip the sprite. Two steps after letting go,
        // the speed is exactly 0 and the idle state is back.
        Host.Hold(KeyCode.A);
        Host.Step(3);
        Assert.Equal(-5f, body.linearVelocity.x, 4);
        Assert.True(sprite.flipX);
        Host.Hold();
        Host.Step(2);
        Assert.Equal(0f, body.linearVelocity.x);
        Assert.Equal(Hash("idle-Animation"), State(player.transform));
    }

    [Fact]
    public void JumpsStartOnlyOnTheGroundAndGrowWhileSpaceIsHeld()
    {
        var player = Levels();
        Host.Run(1.1f);
        var body = player.GetComponent<Rigidbody>();
        float floor = player.transform.position.y;
        // Space on the ground puts one "jump" in Heard, and the upward velocity keeps growing
        // while Space stays held.
        Host.Hold(KeyCode.Space);
        Host.Step(3);
        Assert.Equal(new[] { "jump" }, Heard);
        Assert.Equal(Hash("PlayerJump"), State(player.transform));
        float early = body.linearVelocity.y;
        Host.Step(6);
        Assert.True(body.linearVelocity.y > early);

        // After 12 steps off the key the player is falling. Space in the air then only lowers the
        // velocity further and adds nothing to Heard, so no second jump starts.
        Host.Hold();
        Host.Step(12);
        float falling = body.linearVelocity.y;
        Host.Hold(KeyCode.Space);
        Host.Step(3);
        Assert.True(body.linearVelocity.y < falling);
        Assert.Single(Heard);
        Host.Hold();
        // A second with no input lets the player land back at the starting height, to three
        // decimals.
        Host.Run(1);
        Assert.Equal(floor, player.transform.position.y, 3);
    }

    [Fact]
    public void AFrozenOrDeadPlayerStandsStill()
    {
        var player = Levels();
        Host.Run(1.1f);
        player.GetComponent<CharacterMovement>().IsFrozen = true;
        // Twenty steps of D and Space while frozen, then twenty more while dead, leave x at its
        // start of 1 and Heard empty.
        Hold(20, KeyCode.D, KeyCode.Space);
        player.GetComponent<CharacterMovement>().IsFrozen = false;
        Inventory.isDead = true;
        Hold(20, KeyCode.D, KeyCode.Space);
        Assert.Equal(1f, player.transform.position.x, 3);
        Assert.Empty(Heard);
    }

    [Fact]
    public void FShowsTheOverviewWithThePlayerFrozenAndComesBack()
    {
        var player = Levels();
        Host.Run(1.1f);
        // Two presses half a second apart still end in the overview at (8, 24, 2), and it holds
        // there while D is held, with the player not moving.
        Press(KeyCode.F);
        Host.Run(0.5f);
        Press(KeyCode.F);
        Host.Run(0.6f);
        Assert.Equal(new Vector3(8, 24, 2), CameraAt);
        var overview = Camera.main.GetComponent<CameraMovement>();
        Assert.True(overview.isZoomedOut);
        Hold(30, KeyCode.D);
        Assert.Equal(1f, player.transform.position.x, 3);
        Assert.Equal(new Vector3(8, 24, 2), CameraAt);

        // A third press brings the camera back over the player at x 1, after which D moves the
        // player again.
        Press(KeyCode.F);
        Host.Run(1.1f);
        Assert.False(overview.isZoomedOut);
        Assert.Equal(new Vector3(1, player.transform.position.y + 20, 3.5f), CameraAt);
        Hold(30, KeyCode.D);
        Assert.True(player.transform.position.x > 3);
    }

    [Fact]
    public void EscapePausesAndThePauseMenuButtonsWork()
    {
        Levels();
        Press(KeyCode.Escape);
        Assert.NotNull(GameObject.Find("Pause Menu(Clone)"));
        Assert.Equal(0f, Time.timeScale);
        Press(KeyCode.Escape);
        Assert.Null(GameObject.Find("Pause Menu(Clone)"));
        Assert.Equal(1f, Time.timeScale);

        // Resume needs one step to remove the menu. Its button press is the only name in Heard, so
        // the Escape presses added none.
        Press(KeyCode.Escape);
        Find<PauseMenuManager>("Resume").ResumeGame();
        Host.Step();
        Assert.Null(GameObject.Find("Pause Menu(Clone)"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(new[] { "buttonPress" }, Heard);

        Press(KeyCode.Escape);
        // Retry, with currentLevel set to 2, restarts within two steps with time running and the
        // level number kept.
        Find<PauseMenuManager>("Quit").Quit();
        Assert.True(Application.quitRequested);
        Inventory.currentLevel = 2;
        Find<PauseMenuManager>("Retry").Retry();
        Host.Step(2);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(2, Inventory.currentLevel);

        Press(KeyCode.Escape);
        // Main Menu switches the active scene and the music player's clip to the main menu's.
        Find<PauseMenuManager>("Main Menu").SwitchToMainMenu();
        Host.Step();
        Assert.Equal(LevelLoader.MainMenu, SceneManager.GetActiveScene().name);
        Assert.Equal("mainMenuMusic", MusicPlayer.Instance.GetComponent<AudioSource>().resource.name);
    }

    [Fact]
    public void SmallBehaviours()
    {
        var player = Levels();
        Host.Run(1.1f);
        // The material's texture changes as steps pass: the second texture after 4 steps, the
        // third after 7, and back to the first after 10.
        var line = Scenes.Make("Line").AddComponent<LineRenderer>();
        line.material = new Material();
        var animate = line.gameObject.AddComponent<LineAnimate>();
        Texture[] textures = { new Texture(), new Texture(), new Texture() };
        Set(animate, "textures", textures);
        Host.Step(4);
        Assert.Same(textures[1], line.material.mainTexture);
        Host.Step(3);
        Assert.Same(textures[2], line.material.mainTexture);
        Host.Step(3);
        Assert.Same(textures[0], line.material.mainTexture);

        var rotator = Scenes.Make("Fan").AddComponent<ObjectRotator>();
        // At 90 degrees a second about z, one second turns Vector3.right into up, so its y is 1
        // within 0.001.
        Set(rotator, "rotationPerSecond", new Vector3(0, 0, 90));
        Host.Run(1);
        Assert.InRange(rotator.transform.TransformDirection(Vector3.right).y, 0.999f, 1.001f);

        var security = Scenes.Make("Security").AddComponent<Camera>();
        Assert.Same(security, security.gameObject.AddComponent<FreebieCameraHookupScript>().SecurityCamera);

        // PlayAppear freezes the player and is heard as teleportIn; 0.6 seconds later the player
        // can move again.
        player.GetComponent<CharacterAnimationController>().PlayAppear();
        Assert.True(player.GetComponent<CharacterMovement>().IsFrozen);
        Assert.Equal(new[] { "teleportIn" }, Heard);
        Host.Run(0.6f);
        Assert.False(player.GetComponent<CharacterMovement>().IsFrozen);
    }
}
