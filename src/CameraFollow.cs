/*
 * Keeps the main camera at a fixed offset from the player. The offset is taken from the panel tile
 * that shows the camera nearest the player. Following pauses while CameraMovement is zoomed out or
 * moving, so its coroutines alone place the camera.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public Camera mainCamera;
    public GameObject InitialPanelLevel1;
    public float xOffset; // The X offset from the player position
    public float yOffset; // The Y offset from the player position
    public float zPos;   // The Z position of the camera
    private CharacterInventory inventory;
    private CameraMovement cameraMovement;

    public void CalculatePlayerOffsets(bool start = false)
    {
        Vector3 position;
        if (start)
        {
            // At start, the offset comes from the spawn point of the selected level: level 2 reads
            // startingLocations[1].
            position = inventory.startingLocations[SpawnManager.Instance.selectedLevel - 1].position;
        } else
        {
            position = transform.position;
        }

        Vector3 offset = cameraMovement.CalculateOffsets(position);
        xOffset = offset.x;
        yOffset = offset.y;
        // The camera sits 1.5 units below the panel tile's z value.
        zPos = offset.z - 1.5f;
    }

    void Start()
    {
        inventory = GetComponent<CharacterInventory>();
        cameraMovement = mainCamera.GetComponent<CameraMovement>();
        CalculatePlayerOffsets(true);
    }

    void FixedUpdate()
    {
        if (cameraMovement.isZoomedOut || cameraMovement.isMoving)
        {
            return;
        }

        mainCamera.transform.position = new Vector3(
            transform.position.x + xOffset,
            transform.position.y + yOffset,
            zPos);
    }
}
