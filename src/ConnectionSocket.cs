/*
 * Marks an object as a cable end that can be dragged. Clicking it first breaks any link it has,
 * then starts a new drag from it through ConnectionManager.
 */
using UnityEngine;

public class ConnectionSocket : MonoBehaviour
{
    public bool isDuplex;
    public bool isInput;
    /// <summary>
    /// -1 means no panel is assigned, which lets this socket link with sockets on any panel.
    /// </summary>
    public int panelBelongsTo = -1;
    public ConnectionLine connectedLine;
    public ParticleSystem particleSystem;
    public ConnectionSocket connectedTo;
    public GameObject linkedObject;

    private void Start()
    {
        // The particle system is fetched from this object at start, replacing any value set in the
        // inspector.
        particleSystem = GetComponent<ParticleSystem>();
    }

    private void OnMouseDown()
    {
        CharacterSounds.Instance.PlaySocket();
        if (connectedLine != null)
        {
            ConnectionManager.Instance.BreakConnection(this);
        }

        ConnectionManager.Instance.StartDragFrom(this);
    }
}
