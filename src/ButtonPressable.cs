/*
 * Turns a floor button into a switch for two sets of walls. One set breaks while the button is
 * pressed and the other breaks while it is released; every change regenerates the opposite set. A
 * player or "Object" tagged body sets the state through collisions, and the button's tile is
 * swapped to match. While the camera is zoomed out, a guide line is drawn from the button to each
 * wall it controls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class ButtonPressable : MonoBehaviour
{
    public List<WallBreak> wallsThatBreakWhenPressed = new List<WallBreak>();
    public List<WallBreak> wallsThatBreakWhenUnpressed = new List<WallBreak>();

    public bool isPressed = false;
    public GameObject guideLinePrefab;
    public Tilemap tilemap;
    public TileBase pressedButton;
    public TileBase unpressedButton;

    private List<GameObject> linesDrawn = new List<GameObject>();
    private List<WallBreak> totalWalls = new List<WallBreak>();

    private CameraMovement cameraMovement;
    private int bodiesOnButton = 0;

    void Start()
    {
        cameraMovement = Camera.main.GetComponent<CameraMovement>();
        // Each wall is told which button owns it. Walls in the unpressed list also get
        // buttonDirection set to false, and all walls are gathered into totalWalls for drawing
        // guide lines.
        foreach (WallBreak pressedWall in wallsThatBreakWhenPressed)
        {
            pressedWall.button = this;
            totalWalls.Add(pressedWall);
        }
        foreach (WallBreak unpressedWall in wallsThatBreakWhenUnpressed)
        {
            unpressedWall.button = this;
            unpressedWall.buttonDirection = false;
            totalWalls.Add(unpressedWall);
        }
        // The walls for the starting state break at once, so a button placed as pressed begins
        // with its pressed walls open.
        if (isPressed)
        {
            BreakAllWalls(wallsThatBreakWhenPressed);
        }
        else
        {
            BreakAllWalls(wallsThatBreakWhenUnpressed);
        }
    }

    private void BreakAllWalls(List<WallBreak> walls)
    {
        foreach (WallBreak wall in walls)
        {
            StartCoroutine(wall.BreakWall(true));
        }
    }

    private void RegenAllWalls(List<WallBreak> walls)
    {
        foreach(WallBreak wall in walls)
        {
            StartCoroutine(wall.RegenWall(true));
        }
    }

    private void Update()
    {
        // The line count serves as the drawn flag. Lines are destroyed once when the camera leaves
        // the zoomed-out view and are created once, one per wall, when it enters.
        if (!cameraMovement.isZoomedOut && linesDrawn.Count != 0)
        {
            foreach (GameObject line in linesDrawn)
            {
                Destroy(line);
            }
            linesDrawn.Clear();
        }
        if(cameraMovement.isZoomedOut && linesDrawn.Count == 0) {
            foreach (WallBreak wall in totalWalls)
            {
                GameObject guideLine = Instantiate(guideLinePrefab);
                GuideLineScript guideLineScript = guideLine.GetComponent<GuideLineScript>();
                guideLineScript.linkedObject1 = gameObject;
                guideLineScript.linkedObject2 = wall.gameObject;
                guideLineScript.UpdatePoints();
                linesDrawn.Add(guideLine);
            }
        }

    }

    /// <summary>
    /// Only a player or "Object" tagged body can press the button, and a second body arriving while
    /// it is already pressed changes nothing.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player") || collision.gameObject.CompareTag("Object")) bodiesOnButton++;
        // Check if the collider is the player and the button is not pressed
        if ((!collision.gameObject.CompareTag("Player") && !collision.gameObject.CompareTag("Object")) || isPressed)
        {
            return;
        }

        CharacterSounds.Instance.PlayButtonPress();
        isPressed = true;
        BreakAllWalls(wallsThatBreakWhenPressed);
        RegenAllWalls(wallsThatBreakWhenUnpressed);

        Vector3 pos = gameObject.transform.position;
        // The world point is raised 0.04 units before WorldToCell, so the tile that is replaced is
        // the one in the cell just above the button's pivot.
        pos.y += .04f;
        Vector3Int tilemapPosition = tilemap.WorldToCell(pos);
        tilemap.SetTile(tilemapPosition, pressedButton);
    }

    void OnCollisionExit(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player") || collision.gameObject.CompareTag("Object")) bodiesOnButton--;
        // Check if the collider is the player and the button is pressed
        if ((!collision.gameObject.CompareTag("Player") && !collision.gameObject.CompareTag("Object")) || !isPressed || bodiesOnButton > 0)
        {
            // The button is released only when the last player or object leaves it.
            return;
        }

        isPressed = false;
        BreakAllWalls(wallsThatBreakWhenUnpressed);
        RegenAllWalls(wallsThatBreakWhenPressed);

        Vector3 pos = gameObject.transform.position;
        pos.y += .04f;
        Vector3Int tilemapPosition = tilemap.WorldToCell(pos);
        tilemap.SetTile(tilemapPosition, unpressedButton);
    }
}
