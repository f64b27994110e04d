/*
 * Moves the main camera between following the player and a zoomed-out overview of the current
 * level. F toggles between them, with a one second cooldown. Both moves go through MoveOverTime,
 * and the player stays frozen while the overview is shown. Helper methods pair the camera nearest
 * a point with the panel tile that displays that camera's render texture. CameraFollow uses this
 * pairing to compute its follow offsets.
 */
using System.Collections;
using UnityEngine;

public class CameraMovement : MonoBehaviour
{
    public bool isMoving = false;
    public bool isZoomedOut = false;

    public GameObject player;
    public float zOffset = -3f;

    private CharacterMovement movement;
    private CharacterInventory inventory;
    private CameraFollow cameraFollow;

    private Vector3 initialPosition;
    private float totalCooldown = 1f;
    /// <summary>
    /// Set to totalCooldown on each accepted press and reduced by the frame time on frames that
    /// reach the end of Update, so it keeps falling below zero while F is unused.
    /// </summary>
    private float cooldown = 0f;

    void Start()
    {
        initialPosition = transform.position;
        movement = player.GetComponent<CharacterMovement>();
        inventory = player.GetComponent<CharacterInventory>();
        cameraFollow = player.GetComponent<CameraFollow>();
    }

    void Update()
    {
        if (isZoomedOut)
        {
            // MoveOverTime unfreezes the player at the end of the zoom-out. Refreezing every frame
            // here keeps the player still for the whole overview.
            movement.IsFrozen = true;
        }
        if (Input.GetKeyDown(KeyCode.F))
        {
            if (cooldown > 0)
            {
                return;
            }

            // The cooldown starts before the isMoving check, so a press during a move still uses
            // up the cooldown.
            cooldown = totalCooldown;

            if (!isZoomedOut)
            {
                if (isMoving)
                {
                    return;
                }
                StartCoroutine(GoToCenterPosition());
            } else
            {
                if (isMoving)
                {
                    return;
                }
                StartCoroutine(GoBackToPlayerPosition());
            }           
        }

        cooldown -= Time.deltaTime;
    }

    public GameObject FindCameraPanelTile(GameObject closestCamera)
    {
        // A panel tile matches when its material's main texture is the camera's target texture.
        // The first match wins, and null is returned when no tile matches.
        GameObject[] panelTiles = GameObject.FindGameObjectsWithTag("PanelTile");

        foreach (GameObject panelTile in panelTiles)
        {
            Material material = panelTile.GetComponent<Renderer>().material;
            RenderTexture targetTexture = closestCamera.GetComponent<Camera>().targetTexture;

            if (material.mainTexture == targetTexture)
            {
                return panelTile;
            }
        }
        return null;
    }

    public GameObject FindClosestCamera(Vector3 position)
    {
        float closestDistance = float.PositiveInfinity;
        GameObject closestObject = null;
        GameObject[] objectsWithTag = GameObject.FindGameObjectsWithTag("Camera");

        foreach (GameObject obj in objectsWithTag)
        {
            // Only x and y are compared, so cameras placed at different depths are ranked by their
            // planar distance. The first of several equally close cameras is kept, and null is
            // returned when none are tagged.
            Vector3 flatObjPos = new Vector3(obj.transform.position.x, obj.transform.position.y, 0);
            Vector3 flatPos = new Vector3(position.x, position.y, 0);
            float distance = Vector3.Distance(flatObjPos, flatPos);

            if (distance < closestDistance)
            {
                closestDistance = distance;
                closestObject = obj;
            }
        }
        return closestObject;
    }

    public GameObject FindObjectPanelTile(Vector3 position)
    {
        GameObject closestCamera = FindClosestCamera(position);
        return FindCameraPanelTile(closestCamera);
    }


    /// <summary>
    /// Returns the step from the nearest camera to its panel tile in x and y, plus the tile's z.
    /// For example, a camera at (2,0,-10) and a tile at (10,0,5) give (8,0,5).
    /// </summary>
    public Vector3 CalculateOffsets(Vector3 position)
    {
        GameObject closestCamera = FindClosestCamera(position);
        GameObject panelTile = FindCameraPanelTile(closestCamera);

        Vector3 panelTilePosition = panelTile.transform.position;
        float xOffset = panelTilePosition.x - closestCamera.transform.position.x;
        float yOffset = panelTilePosition.y - closestCamera.transform.position.y;
        float zPos = panelTilePosition.z;

        return new Vector3(xOffset, yOffset, zPos);
    }

    public IEnumerator MoveOverTime(Vector3 targetPosition, float totalTime, CharacterMovement movement = null)
    {
        if(movement)
        {
            movement.IsFrozen = true;
        }

        Vector3 startPosition = transform.position;
        float elapsedTime = 0;

        while (elapsedTime < totalTime)
        {
            // The interpolation factor runs from 0 toward 1 over totalTime. Because the loop can
            // stop short of 1, the position is set exactly to the target afterwards.
            transform.position = Vector3.Lerp(startPosition, targetPosition, (elapsedTime / totalTime));
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        transform.position = targetPosition;
        if (movement)
        {
            movement.IsFrozen = false;
        }
    }

    public IEnumerator GoBackToPlayerPosition()
    {
        isMoving = true;
        // The return target is the player position plus CameraFollow's offsets, at the depth saved
        // just before the zoom-out.
        Vector3 pos = new Vector3(
            player.transform.position.x + cameraFollow.xOffset,
            player.transform.position.y + cameraFollow.yOffset,
            initialPosition.z);
        yield return MoveOverTime(pos, 1f, movement);
        isMoving = false;
        // isZoomedOut is cleared only after the move ends, so CameraFollow does not take over the
        // camera partway through.
        isZoomedOut = false;
    }

    public IEnumerator GoToCenterPosition()
    {
        initialPosition = transform.position;
        isMoving = true;
        
        // The overview point is the current level's center location (level 1 uses index 0), moved
        // back by zOffset, which is -3 by default.
        Vector3 position = inventory.centerLocations[inventory.currentLevel - 1].position;
        position.z += zOffset;
        yield return MoveOverTime(position, 1f, movement);
        
        isZoomedOut = true;
        isMoving = false;
    }
}
