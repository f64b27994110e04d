/*
 * Lets the player drag a panel with the mouse while the camera is zoomed out. The panel stays
 * within a box around a center point. After each accepted move it asks the player's CameraFollow
 * to recompute offsets, redraws the lines of its connected sockets, and refreshes every guide line
 * that has both ends linked.
 */
using UnityEngine;

public class MoveablePanel : MonoBehaviour
{
    public GameObject player;
    public float maxXDist = 2.5f;
    public float maxYDist = 1f;
    public Transform centerPosition;
    CameraMovement cameraMovement;
    CameraFollow cameraFollow;
    void Start()
    {
        cameraMovement = Camera.main.GetComponent<CameraMovement>();
        cameraFollow = player.GetComponent<CameraFollow>();
    }

    private void Update()
    {
        
    }

    private void OnMouseDrag()
    {
        // Dragging does nothing unless the main camera is zoomed out.
        if (!cameraMovement.isZoomedOut)
        {
            return;
        }

        // ScreenToWorldPoint needs the depth from the camera to the panel, so the mouse point
        // lands on the panel's plane.
        float distance_to_screen = Mathf.Abs(Camera.main.transform.position.z - transform.position.z);
        Vector3 mouse_pos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, distance_to_screen);
        Vector3 novoPosicao = Camera.main.ScreenToWorldPoint(mouse_pos);
        novoPosicao.z = transform.position.z;

        float XDist = Mathf.Abs(centerPosition.transform.position.x - novoPosicao.x);
        float YDist = Mathf.Abs(centerPosition.transform.position.y - novoPosicao.y);

        // A move that would leave the box is dropped, not clamped. Example: with center x = 0 and
        // maxXDist 2.5, a mouse at x = 3 leaves the panel where it was.
        if (XDist > maxXDist || YDist > maxYDist)
        {
            return;
        }
        transform.position = novoPosicao;
        cameraFollow.CalculatePlayerOffsets(false);

        // Includes sockets on this panel and on its children; each connected line runs from the
        // socket it is attached to up to this socket.
        ConnectionSocket[] childScripts = GetComponentsInChildren<ConnectionSocket>();
        foreach (var childObj in childScripts)
        {
            if (childObj.connectedTo != null)
            {
                childObj.connectedLine.UpdateStartPos(childObj.connectedTo.transform.position);
                childObj.connectedLine.UpdateEndPoint(childObj.transform.position);
            }
        }

        // Guide lines with an unlinked end are skipped.
        GameObject[] objs = GameObject.FindGameObjectsWithTag("GuideLine");
        foreach(GameObject obj in objs)
        {
            GuideLineScript script = obj.GetComponent<GuideLineScript>();
            if (script.linkedObject1 == null || script.linkedObject2 == null)
            {
                continue;
            }

            script.UpdatePoints();
        }
    }
}
