/*
 * Draws a two-point line for a cable, pinned at a start point and stretched to a moving end. Every
 * point is pushed 0.05 units along z. Init must run before the update methods, because it is where
 * the LineRenderer is fetched.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class ConnectionLine : MonoBehaviour
{
    private LineRenderer lineRenderer;
    private Vector3 startPos;
    private float zOffset = .05f;

    public void Init(Vector3 startWorldPos)
    {
        lineRenderer = GetComponent<LineRenderer>();
        // Both points start at the socket, so the line has zero length until an end point is
        // given.
        lineRenderer.positionCount = 2;

        startPos = startWorldPos;
        startPos.z += zOffset;

        // Initially place both points at the start.
        lineRenderer.SetPosition(0, startPos);
        lineRenderer.SetPosition(1, startPos);
    }

    public void UpdateStartPos(Vector3 startWorldPos)
    {
        startPos = startWorldPos;
        startPos.z += zOffset;

        lineRenderer.SetPosition(0, startPos);
    }

    public void UpdateEndPoint(Vector3 endWorldPos)
    {
        endWorldPos.z += zOffset;
        // Ensure start point remains fixed.
        lineRenderer.SetPosition(0, startPos);
        // The start is written again from the stored value each time, so the end point moving
        // cannot shift it.
        lineRenderer.SetPosition(1, endWorldPos);
    }

    public void DestroyLine()
    {
        Destroy(gameObject);
    }
}
