/*
 * Drives level 1's zoomed-out overview: guide lines, the draggable panel, cables between sockets
 * and teleporting terminals. Level builds the shared setup, Drag presses the mouse on a socket,
 * moves it and releases it, and Overview presses F and waits 1.1 s for the zoom. Sockets are found
 * by the name Socket plus a letter, and Away is a point on the sockets' z plane, above their row,
 * where no socket sits.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;
using static World;

public class OverviewTests
{
    static ConnectionSocket Socket(string name) => Find<ConnectionSocket>("Socket " + name);
    static Vector3 Away => new Vector3(8, 27, 4.9f);

    // Level 1, settled, with guide lines from the lever, a button and a laser; two terminals, the first at
    // the player's start side of the wall; sockets A to F on its moveable panel.
    static GameObject Level()
    {
        var player = Levels(1, () =>
        {
            Transform world = GameObject.Find("World").transform, panel = GameObject.Find("Panel").transform;
            // One guide line prefab serves the lever, button and laser, and its tag lets the tests
            // find every copy.
            var guide = Host.Prefab("Guide Line");
            guide.tag = "GuideLine";
            guide.AddComponent<LineRenderer>();
            guide.AddComponent<GuideLineScript>();
            Find<Lever>("Lever").gameObject.AddComponent<LeverGuidingLines>().guideLinePrefab = guide;
            // The button stands at x 5 and opens the same Wall the lever does.
            var button = Scenes.Make("Button", world, 5, 0.05f, 0.9f).AddComponent<ButtonPressable>();
            (button.tilemap, button.guideLinePrefab) = (Find<Tilemap>("Walls"), guide);
            button.wallsThatBreakWhenPressed.Add(Find<WallBreak>("Wall"));
            Laser(10.5f).gameObject.AddComponent<LaserGuidingLines>().guideLinePrefab = guide;

            var cable = Host.Prefab("Cable");
            cable.AddComponent<ConnectionLine>();
            Scenes.Make("Connections").AddComponent<ConnectionManager>().connectionPrefab = cable;
            // Terminal 1 at x 3 faces left and Terminal 2 at x 8 faces right; each has a trigger
            // collider and a key popup.
            var terminals = new[] { (3f, "left"), (8f, "right") }.Select((t, i) =>
            {
                var terminal = Scenes.Make($"Terminal {i + 1}", world, t.Item1, 0.5f, 0.9f, "Position Checker Tag");
                terminal.AddComponent<BoxCollider>().isTrigger = true;
                terminal.AddComponent<KeyPopup>().key = Host.Prefab("Key");
                var bind = terminal.AddComponent<CubeOfMeatBind>();
                (bind.terminalAnimator, bind.orientation) = (terminal.AddComponent<Animator>(), t.Item2);
                return terminal;
            }).ToArray();

            // The panel's 4 x 4 collider is what the mouse grabs to drag it.
            panel.gameObject.AddComponent<BoxCollider>().size = new Vector3(4, 4, 0.1f);
            var moveable = panel.gameObject.AddComponent<MoveablePanel>();
            (moveable.player, moveable.centerPosition) = (Player, GameObject.Find("Center").transform);
            // name, terminal, input, panel, duplex
            foreach (var (name, terminal, input, number, duplex) in new[] {
                ("A", 0, true, 1, false), ("B", 1, false, 2, false), ("C", 1, true, 2, false),
                ("D", 0, true, 1, true), ("E", 1, false, 1, false), ("F", 0, true, -1, false) })
            {
                // Sockets sit one apart from x 5 for A to x 10 for F, at y 25 and z 4.9 under the
                // panel.
                var socket = Scenes.Make("Socket " + name, panel, name[0] - 'A' + 5f, 25, 4.9f);
                socket.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.1f);
                socket.AddComponent<ParticleSystem>();
                var script = socket.AddComponent<ConnectionSocket>();
                (script.linkedObject, script.isInput, script.panelBelongsTo, script.isDuplex) = (terminals[terminal], input, number, duplex);
            }
        });
        Host.Run(1.1f);
        return player;
    }

    static void Drag(ConnectionSocket from, Vector3 to)
    {
        // The button stays held during the move, and the release happens at the target point.
        Mouse(from.transform.position, true);
        Mouse(to, true);
        Mouse(to, false);
    }

    static void Overview()
    {
        Press(KeyCode.F);
        Host.Run(1.1f);
    }

    [Fact]
    public void GuideLinesJoinButtonsLeversAndLasersToWhatTheyControlWhileZoomedOut()
    {
        Level();
        Overview();
        var lines = GameObject.FindGameObjectsWithTag("GuideLine").Select(g => g.GetComponent<GuideLineScript>()).ToList();
        // Lines come in the order lever, button, laser: two join a control to Wall and the laser's
        // joins it to Lever.
        Assert.Equal(new[] { "Lever", "Button", "Laser" }, lines.Select(l => l.linkedObject1.name));
        Assert.Equal(new[] { "Wall", "Wall", "Lever" }, lines.Select(l => l.linkedObject2.name));
        var points = lines[0].GetComponent<LineRenderer>().points;
        // The lever line runs from x 4.5 to 6.5 at y 20.5, z 5.
        Assert.Equal(new[] { new Vector3(4.5f, 20.5f, 5), new Vector3(6.5f, 20.5f, 5) }, points);

        // Pressing F a second time leaves the overview and removes every guide line.
        Press(KeyCode.F);
        Host.Run(1.1f);
        Assert.Empty(GameObject.FindGameObjectsWithTag("GuideLine"));
    }

    [Fact]
    public void WhileZoomedOutAPanelIsDraggedWithinItsLimits()
    {
        var player = Level();
        var panel = GameObject.Find("Panel").transform;
        // Before the overview, dragging from (8, 24) to (9, 24.5) leaves the panel at (8, 24, 5);
        // the cable from A to B is used later.
        Drag(Socket("A"), Socket("B").transform.position);
        Mouse(new Vector3(8, 24, 5), true);
        Mouse(new Vector3(9, 24.5f, 5), true);
        Mouse(new Vector3(9, 24.5f, 5), false);
        Assert.Equal(new Vector3(8, 24, 5), panel.position);

        Overview();
        Mouse(new Vector3(8, 24, 5), true);
        Mouse(new Vector3(9, 24.5f, 5), true);
        // In the overview the panel follows the first 1-unit move but ends at x 9, not 11, held
        // there by its limit.
        Mouse(new Vector3(11, 24.5f, 5), true);
        Mouse(new Vector3(11, 24.5f, 5), false);
        Assert.Equal(9, panel.position.x, 3);
        Assert.Equal(24.5f, panel.position.y, 3);
        var follow = player.GetComponent<CameraFollow>();
        // The camera offsets end at 1 and 20.5 after the panel move.
        Assert.Equal(1, follow.xOffset, 3);
        Assert.Equal(20.5f, follow.yOffset, 3);
        // The cable end follows socket B, and the lever line start moves 1 along with the panel,
        // from 4.5 to 5.5.
        Vector3 end = Socket("B").connectedLine.GetComponent<LineRenderer>().points[1];
        Assert.Equal(Socket("B").transform.position.x, end.x, 4);
        Vector3 leverLine = GameObject.FindGameObjectWithTag("GuideLine").GetComponent<LineRenderer>().points[0];
        Assert.Equal(5.5f, leverLine.x, 3);
    }

    [Fact]
    public void ACableDraggedBetweenSocketsLinksTheirTerminals()
    {
        Level();
        var (a, b) = (Socket("A"), Socket("B"));
        var (first, second) = (Find<CubeOfMeatBind>("Terminal 1"), Find<CubeOfMeatBind>("Terminal 2"));
        Mouse(a.transform.position, true);
        // Pressing on A plays the socket sound and stops A's particles.
        Assert.Equal(new[] { "socket" }, Heard);
        Assert.False(a.particleSystem.isPlaying);
        Mouse(Away, true);
        // While dragging, the cable end follows the mouse to x 8.
        Assert.Equal(8, GameObject.Find("Cable(Clone)").GetComponent<LineRenderer>().points[1].x, 3);
        Mouse(b.transform.position, false);
        // Releasing on B links both sockets to each other through one shared line, and their
        // terminals to each other.
        Assert.Same(b, a.connectedTo);
        Assert.Same(a, b.connectedTo);
        Assert.Same(a.connectedLine, b.connectedLine);
        Assert.False(b.particleSystem.isPlaying);
        Assert.Equal((second.gameObject, first.gameObject), (first.linkedObject, second.linkedObject));
        Assert.Equal(Hash("terminalIdle"), State(second));

        // Pressing on A again picks up the cable: B and the terminals are unlinked and B's
        // particles start again.
        Mouse(a.transform.position, true);
        Assert.Null(b.connectedTo);
        Assert.Null(first.linkedObject);
        Assert.Equal(Hash("terminalNotConnected"), State(second));
        Assert.True(b.particleSystem.isPlaying);
        // Releasing on empty space destroys the cable and A's particles start again.
        Mouse(Away, false);
        Assert.Null(GameObject.Find("Cable(Clone)"));
        Assert.True(a.particleSystem.isPlaying);
    }

    [Fact]
    public void TheLinkRules()
    {
        Level();
        bool Links(string from, string to)
        {
            Drag(Socket(from), Socket(to).transform.position);
            bool linked = Socket(from).connectedTo == Socket(to);
            // A successful link is dragged off again, so each check starts with both sockets free.
            if (linked) Drag(Socket(from), Away);
            return linked;
        }
        Assert.True(Links("A", "B"));
        // A and C are both inputs and don't link, while D, which differs from A only by being
        // duplex, does link to C.
        Assert.False(Links("A", "C"));
        Assert.True(Links("D", "C"));
        Assert.False(Links("A", "A"));
        // A and E differ from A and B only in E's panel matching A's, and they don't link; F, with
        // panel -1, does link to E.
        Assert.False(Links("A", "E"));
        Assert.True(Links("F", "E"));
        // B is already taken by A, so F can't link to it.
        Drag(Socket("A"), Socket("B").transform.position);
        Assert.False(Links("F", "B"));
    }

    [Fact]
    public void ELinkedTerminalTeleportsThePlayerAndTheBodyInside()
    {
        var player = Level();
        var (first, second) = (Find<CubeOfMeatBind>("Terminal 1"), Find<CubeOfMeatBind>("Terminal 2"));
        var box = Box("Object", 2.7f, 0.5f);
        Put(player, 3.3f, 0.5f);
        Host.Step(2);
        // Without a cable, E does nothing and the first terminal shows no key popup.
        Press(KeyCode.E);
        Host.Run(1);
        Assert.Equal(3.3f, player.transform.position.x);
        Assert.Null(first.transform.Find("Key(Clone)"));

        Drag(Socket("A"), Socket("B").transform.position);
        Host.Step();
        Assert.NotNull(first.transform.Find("Key(Clone)"));
        Press(KeyCode.E);
        // The teleport freezes the player, makes its body kinematic and starts the teleport
        // animations of both the player and the box beside it.
        Assert.True(player.GetComponent<CharacterMovement>().IsFrozen && player.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(Hash("PlayerTeleportV1"), State(player.transform));
        Assert.Equal(Hash("BoxTeleport"), State(box.transform));
        Host.Run(0.8f);
        // At the right-facing terminal the player lands 0.08 to its left and the box 0.16 to its
        // left, both 0.05 up for the player.
        Assert.Equal(second.transform.position + new Vector3(-0.08f, 0.05f, 0), player.transform.position);
        Assert.Equal(second.transform.position.x - 0.16f, box.transform.position.x, 4);
        Assert.Equal(new[] { "FinishedTeleport" }, box.GetComponent<Animator>().triggers);
        // The first terminal shows terminalSuccess and the box gets FinishedTeleport.
        Assert.Equal(Hash("terminalSuccess"), State(first));
        Assert.Equal(Hash("PlayerAppear"), State(player.transform));
        Host.Run(1);
        // A second later the player can move again and is no longer kinematic.
        Assert.False(player.GetComponent<CharacterMovement>().IsFrozen || player.GetComponent<Rigidbody>().isKinematic);
        Press(KeyCode.E);
        Host.Run(0.8f);
        // Going back to the left-facing first terminal, the player lands 0.08 to its right.
        Assert.Equal(first.transform.position + new Vector3(0.08f, 0.05f, 0), player.transform.position);

        // Walking from a door into one that overlaps it, and out of the first, keeps the second.
        Host.Run(1);
        Put(second.gameObject, 4, 0.5f);
        Put(player, 3.5f, 0.5f);
        Host.Step(2);
        Put(player, 4.3f, 0.5f);
        Host.Step(2);
        // This press uses the second terminal, so the player arrives at the first one.
        Press(KeyCode.E);
        Host.Run(0.8f);
        Assert.Equal(first.transform.position + new Vector3(0.08f, 0.05f, 0), player.transform.position);
    }
}
