/*
 * Shows a key prompt while the player is inside this trigger. Update creates one prefab instance
 * when the player is inside, the prompt is visible and the player is alive. It destroys the
 * instance as soon as any of those conditions fails. Entering the trigger caches the player's
 * inventory, and addCollider can supply the trigger at startup.
 */
using UnityEngine;

public class KeyPopup : MonoBehaviour
{
    public GameObject key;
    public bool isVisible = true;
    public bool addCollider;
    public float xOffset, yOffset;

    bool createdPopup;
    bool playerInside;
    GameObject popup;
    CharacterInventory characterInventory;
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        if (addCollider)
        {
            var collider = gameObject.AddComponent<BoxCollider>();
            collider.isTrigger = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(createdPopup)
        {
            // A popup exists only after the player entered, so characterInventory is already set
            // here.
            if(!isVisible || !playerInside || characterInventory.isDead)
            {
                Destroy(popup.gameObject);
                createdPopup = false;
            }
        } else
        {
            // playerInside is tested before isDead, so the inventory is never read before the
            // player has entered once.
            if(!createdPopup && playerInside && isVisible && !characterInventory.isDead)
            {
                GameObject newPopup = Instantiate(key);
                // Parented so the prompt moves with this object.
                newPopup.transform.SetParent(transform);
                newPopup.transform.position = this.transform.position;
                // Placed at the configured x/y offset and 0.01 toward negative z.
                newPopup.transform.position += new Vector3(xOffset, yOffset, -0.01f);
                createdPopup = true;
                popup = newPopup;
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }

        characterInventory = other.gameObject.GetComponent<CharacterInventory>();

        playerInside = true;
        
    }

    private void OnTriggerExit(Collider other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }
        playerInside = false;
    }
}
