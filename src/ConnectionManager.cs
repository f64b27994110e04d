/*
 * Runs cable dragging as a single shared instance. A socket click starts a line that follows the
 * mouse. On mouse release, a raycast either snaps the line to a valid socket or discards it.
 * Linking records both sockets' line and partner and tells both linked CubeOfMeatBind objects
 * about the new link. Breaking a link resets both ends, restarts their particles and returns each
 * bind to its unlinked state.
 */
using UnityEngine;

public class ConnectionManager : MonoBehaviour
{
    public static ConnectionManager Instance;
    public GameObject connectionPrefab;
    private ConnectionSocket startSocket;
    private ConnectionLine activeLine;

    private void Awake()
    {
        Instance = this;
    }

    public void StartDragFrom(ConnectionSocket socket)
    {
        startSocket = socket;

        GameObject lineObj = Instantiate(connectionPrefab);
        activeLine = lineObj.GetComponent<ConnectionLine>();

        activeLine.Init(socket.transform.position);
        // Stopping the socket's particles marks it as in use. Its particles are restarted if the
        // drag ends without a connection.
        startSocket.particleSystem.Stop();
    }

    private void Update()
    {
        if (activeLine != null)
        {
            Vector3 mouseWorldPos = GetMouseWorldPosition();
            activeLine.UpdateEndPoint(mouseWorldPos);

            // The end point follows the mouse every frame until the left button is released.
            // startSocket and activeLine are only used while a drag is in progress.
            if (Input.GetMouseButtonUp(0))
            {
                TrySnapOrDestroy();
            }
        }
    }

    private void TrySnapOrDestroy()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit))
        {
            ConnectionSocket targetSocket = hit.collider.GetComponent<ConnectionSocket>();
            if (targetSocket != null)
            {
                // A link needs all four checks: compatible polarity (either side duplex, or one
                // input and one output), two different sockets, a target that is not already
                // connected, and different panels unless either panel number is -1. For example,
                // an input on panel 1 to an output on panel 2 connects, while the same pair both
                // on panel 1 is refused.
                bool onlyDuplexOrOpposingPolaritiy = targetSocket.isDuplex || startSocket.isDuplex || (targetSocket.isInput != startSocket.isInput);
                bool differentPanelsIfAssigned = targetSocket.panelBelongsTo == -1 || startSocket.panelBelongsTo == -1 || (targetSocket.panelBelongsTo != -1 && startSocket.panelBelongsTo != -1 && targetSocket.panelBelongsTo != startSocket.panelBelongsTo);
                if (onlyDuplexOrOpposingPolaritiy && targetSocket != startSocket && targetSocket.connectedLine == null && differentPanelsIfAssigned)
                { 
                    CharacterSounds.Instance.PlaySocket();
                    activeLine.UpdateEndPoint(targetSocket.transform.position);

                    // Stop the particle effect.
                    targetSocket.particleSystem.Stop();

                    // Mark sockets as connected.
                    startSocket.connectedLine = activeLine;
                    startSocket.connectedTo = targetSocket;
                    targetSocket.connectedLine = activeLine;
                    targetSocket.connectedTo = startSocket;

                    // Update the linked CubeOfMeatBind for visual indication
                    CubeOfMeatBind targetBind = targetSocket.linkedObject.GetComponent<CubeOfMeatBind>();
                    // Each bind is given the socket on the other end, so its linkedObject becomes
                    // the partner's object.
                    targetBind.UpdateLink(startSocket);
                    startSocket.linkedObject.GetComponent<CubeOfMeatBind>().UpdateLink(targetSocket);

                    // Clear references so new connections can be created.
                    activeLine = null;
                    startSocket = null;
                    return;
                }
            }
        }

        // If no valid target was found, destroy the line.
        startSocket.particleSystem.Play();
        // Any miss, whether no hit, no socket, or a failed rule, ends here: the start socket's
        // particles run again and the line is destroyed.
        activeLine.DestroyLine();
        activeLine = null;
        startSocket = null;
    }

    public void BreakConnection(ConnectionSocket socket)
    {
        if (socket.connectedLine != null)
        {
            socket.connectedLine.DestroyLine();
            if (socket.connectedTo != null)
            {
                socket.connectedTo.particleSystem.Play();

                socket.connectedTo.connectedLine = null;
                socket.connectedTo.connectedTo = null;

                // Each bind gets back its own socket, whose linkedObject is the bind's own object.
                // UpdateLink therefore takes its unlinked branch and clears the link.
                socket.connectedTo.linkedObject.GetComponent<CubeOfMeatBind>().UpdateLink(socket.connectedTo);
            }

            socket.particleSystem.Play();

            socket.connectedLine = null;
            socket.connectedTo = null;

            socket.linkedObject.GetComponent<CubeOfMeatBind>().UpdateLink(socket);
        }
    }

    private Vector3 GetMouseWorldPosition()
    {
        Vector3 mousePos = Input.mousePosition;
        // The depth is the distance from the camera to the start socket along z, so the mouse
        // point lands in the socket's plane.
        float distanceFromCamera = Mathf.Abs(Camera.main.transform.position.z - startSocket.transform.position.z);
        mousePos.z = distanceFromCamera;
        return Camera.main.ScreenToWorldPoint(mousePos);            
    }
}
