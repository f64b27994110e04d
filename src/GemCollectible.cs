/*
 * On the first collision with the Player, plays the pickup sound, adds one gem to the inventory
 * and destroys this object.
 */
using UnityEngine;

public class GemCollectible : MonoBehaviour
{
    public CharacterInventory characterInventory;
    bool hasBeenCollected = false;

    private void OnCollisionEnter(Collision collision)
    {
        if (!collision.gameObject.CompareTag("Player")) return;
        // Destroy takes effect at the end of the frame, so this flag stops a second collision in
        // the same frame from counting twice.
        if (hasBeenCollected) return;
        CharacterSounds.Instance.PlayGemPickUp();

        characterInventory.gemsHeld += 1;

        hasBeenCollected = true;

        Object.Destroy(gameObject);
    }
}
