/*
 * Opens and closes a wall made of tilemap tiles, one tile every 0.08 seconds, moving this object
 * along as it goes. BreakWall clears matching tiles along direction until a different tile appears
 * or the linked button says to stop. It counts the cleared tiles in tilesBroken. RegenWall walks
 * back the same number of cells and restores the tile recorded at Start. Reopening within 0.5
 * seconds of a finished break regenerates the wall instead.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Tilemaps;

public class WallBreak : MonoBehaviour
{
    private float cooldown = 0.5f;
    /// <summary>
    /// -1 makes the first BreakWall pass the cooldown check, since Time.time minus -1 is at least
    /// 1.
    /// </summary>
    private float lastTimeClosed = -1;
    public bool isBroken = false;
    public bool buttonDirection = true;
    public Vector2Int direction = Vector2Int.zero;
    /// <summary>
    /// Number of tiles cleared and not yet restored; RegenWall counts it back down to 0.
    /// </summary>
    private int tilesBroken;
    /// <summary>
    /// The tile under this object at Start; RegenWall paints it back.
    /// </summary>
    private Tile wallTile;
    public Tilemap tilemap;
    public ButtonPressable button;
    BoxCollider wallCollider;
    void Start()
    {
        Vector3Int currentWallPos = tilemap.WorldToCell(gameObject.transform.position);
        wallTile = tilemap.GetTile<Tile>(currentWallPos);
    }

    /// <summary>
    /// True means movement should stop. With buttonDirection true, a break stops once the button is
    /// released; with it false, a break stops while the button is pressed.
    /// </summary>
    private bool EvalButtonPress()
    {
        if (buttonDirection)
        {
            return !button.isPressed;
        }
        else
        {
            return button.isPressed;
        }

    }
    public IEnumerator BreakWall(bool playSound = true)
    {
        if  (isBroken == true)
            yield break;
        

        // A break within 0.5 seconds of the last finished one runs RegenWall instead, with sound.
        if (Time.time - lastTimeClosed < cooldown)
        {
            yield return RegenWall(true);
            yield break;
        }
        // Turns off the first BoxCollider found on this object or its children while the wall is
        // open.
        wallCollider = GetComponentInChildren<BoxCollider>();
        wallCollider.enabled = false;

        if (CharacterSounds.Instance && playSound)
        {
            CharacterSounds.Instance.PlayWallClose();
        }

        Vector3Int startPos = tilemap.WorldToCell(gameObject.transform.position);
        Tile firstTile = tilemap.GetTile<Tile>(startPos);
        Vector3Int nextWallPosition = startPos;
        while (true)
        {
            Tile thisTile = tilemap.GetTile<Tile>(nextWallPosition);
            // Stops at the first cell that differs from the starting tile, and only then marks the
            // wall fully broken; a stop from the button leaves isBroken false.
            if (thisTile != firstTile || ((button) && EvalButtonPress()))
            {
                if (thisTile != firstTile)
                    isBroken = true;
                break;
            }
            // Clears the cell before moving on, so the next loop reads the next cell in direction.
            tilemap.SetTile(nextWallPosition, null);
            tilesBroken++;
            nextWallPosition.x += direction.x;
            nextWallPosition.y += direction.y;

            Vector3 nextTilePos = tilemap.CellToWorld(nextWallPosition);
            Vector3 currentTilePos = gameObject.transform.position;

            // Moves this object to the next cell on the axis in use, which is y whenever
            // direction.y is non-zero, so the next pass reads the tile under it.
            float moveAmount = 0;
            if (direction.y != 0)
            {
                moveAmount = nextTilePos.y - currentTilePos.y;        
                gameObject.transform.Translate(new Vector3(0, moveAmount, 0));
            }
            else if (direction.x != 0)
            {
                moveAmount = nextTilePos.x - currentTilePos.x;
                gameObject.transform.Translate(new Vector3(moveAmount, 0, 0));
            }
            yield return new WaitForSeconds(0.08f);
        }
        // Set only when the loop ends; the cooldown check above measures from here.
        lastTimeClosed = Time.time;
    }

    public IEnumerator RegenWall(bool playSound = true)
    {

        wallCollider = GetComponentInChildren<BoxCollider>();
        // The collider is turned back on at once, before any tile is restored.
        wallCollider.enabled = true;

        if (CharacterSounds.Instance && playSound)
        {
            CharacterSounds.Instance.PlayWallOpen();
        }

        Vector3Int startPos = tilemap.WorldToCell(gameObject.transform.position);
        Vector3Int nextWallPosition = startPos;
        // Example: with 3 tiles broken and direction (0,1), it restores the cells 1, 2 and 3 below
        // the object's cell, one every 0.08 seconds, unless the button stops it first.
        while (tilesBroken > 0)
        {
            if (isBroken)
                isBroken = false;

            // Stops when the button check returns false, the opposite of BreakWall's stop
            // condition. The tiles not yet restored stay counted in tilesBroken.
            if ((button) && !EvalButtonPress())
            {
                break;
            }
            // Steps back against direction first, because after a break the object sits one cell
            // past the last cleared tile.
            nextWallPosition.x -= direction.x;
            nextWallPosition.y -= direction.y;
            tilemap.SetTile(nextWallPosition, wallTile);
            tilesBroken--;

            Vector3 nextTilePos = tilemap.CellToWorld(nextWallPosition);
            Vector3 currentTilePos = gameObject.transform.position;
            float moveAmount = 0;
            if (direction.y != 0)
            {
                moveAmount = nextTilePos.y - currentTilePos.y;
                gameObject.transform.Translate(new Vector3(0, moveAmount, 0));
            }
            else if (direction.x != 0)
            {
                // A tile restored along the x axis gets a -90° rotation about z; vertical walls
                // keep the default matrix.
                Matrix4x4 transformMatrix = Matrix4x4.Rotate(Quaternion.Euler(0f, 0f, -90f));
                tilemap.SetTransformMatrix(nextWallPosition, transformMatrix);
                moveAmount = nextTilePos.x - currentTilePos.x;
                gameObject.transform.Translate(new Vector3(moveAmount, 0, 0));
            }
            yield return new WaitForSeconds(0.08f);
        }
    }
}
