/*
 * Tracks whether this box is linked to another through a cable and which "Object" layer body sits
 * inside its trigger. It plays the terminal's connected or not-connected state to match. Animation
 * events use the tracked body to play its teleport animation and then fire its finish trigger.
 */
using UnityEngine;

public class CubeOfMeatBind : MonoBehaviour
{
    public GameObject objectInside;
    public GameObject linkedObject;
    public Animator terminalAnimator;
    public string orientation;

    private KeyPopup terminalPopup;
    private int ConnectedStateHash    = Animator.StringToHash("Base Layer.terminalIdle");
    private int NotConnectedStateHash = Animator.StringToHash("Base Layer.terminalNotConnected");

    void Start()
    {
        terminalPopup = terminalAnimator.gameObject.GetComponent<KeyPopup>();
    }

    void Update()
    {
        if (terminalPopup)
        {
            // The terminal's key popup is shown only while a link exists.
            terminalPopup.isVisible = linkedObject != null;
        }
    }


    //called from animation event
    public void PlayObjectInsideTeleportAnimation()
    {
        if (objectInside == null)
        {
            return;
        }

        objectInside.GetComponent<Animator>().Play(
            Animator.StringToHash("Base Layer.BoxTeleport")
        );
    }

    //called from animation event
    public void SetobjectInsideAppearTrigger()
    {
        if (objectInside == null)
        {
            return;
        }

        objectInside.GetComponent<Animator>().SetTrigger("FinishedTeleport");
    }

    public void UpdateLink(ConnectionSocket newSocket)
    {
        // A socket belonging to another object links to that object. Passing a socket whose
        // linkedObject is this object clears the link, which is how ConnectionManager unlinks.
        if (newSocket.linkedObject != gameObject)
        {
            linkedObject = newSocket.linkedObject;
            terminalAnimator.Play(ConnectedStateHash);
        } else
        {
            linkedObject = null;
            terminalAnimator.Play(NotConnectedStateHash);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Object"))
        {
            // Only the latest body to enter is kept, and any "Object" layer body leaving clears
            // it.
            objectInside = other.gameObject;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Object"))
        {
            objectInside = null;
        }
    }
}
