/*
 * Enables the platform's collider only while the player's position is more than 0.1 above the
 * platform's. A player at y 1.05 over a platform at 1.0 gives 0.95, which is not above 1.0, so the
 * collider stays off.
 */
using UnityEngine;

public class OneWayPlatform3D : MonoBehaviour
{
    public Collider platformCollider;
    public Transform player;

    const float hitboxSize = .1f;
    void Update()
    {
        if (player.position.y - hitboxSize > transform.position.y) platformCollider.enabled = true;
        else platformCollider.enabled = false;
    }
}
