/*
 * Decides in each physics step whether the player stands on ground. It sweeps a capsule the size
 * of its collider 0.05 units downward against a layer mask. Calling startForceNotGrounded
 * overrides the check to report not grounded for 0.1 seconds.
 */
using UnityEngine;

[RequireComponent(typeof(CapsuleCollider))]
public class CharacterGroundCheck : MonoBehaviour
{
    public bool IsGrounded { get; private set; }
    
    [SerializeField]
    private LayerMask groundLayer = (1 << 3) | (1 << 7) | (1 << 11);

    public bool forceNotGrounded = false;
    private float lastTimeForcedNotGrounded = 0f;
    private const float forceDuration = 0.1f;  

    private CapsuleCollider capsuleCollider;

    void Start()
    {
        capsuleCollider = GetComponent<CapsuleCollider>();
    }

    void FixedUpdate()
    {
        // After startForceNotGrounded, IsGrounded stays false until 0.1 seconds have passed. The
        // flag is then cleared and the cast resumes.
        if(forceNotGrounded && Time.time - lastTimeForcedNotGrounded < forceDuration)
        {
            IsGrounded = false;
        } else
        {
            forceNotGrounded = false;
            // The radius scales with the larger of x and z, and the height with y. p1 and p2 are
            // the centers of the end spheres: with radius 0.5, height 2 and scale 1, they sit 0.5
            // units above and below the center.
            float radius      = capsuleCollider.radius * Mathf.Max(transform.localScale.x, transform.localScale.z);
            float height      = capsuleCollider.height * transform.localScale.y;

            Vector3 worldCenter = transform.position + capsuleCollider.center;

            Vector3 p1 = worldCenter + Vector3.up   * (height / 2f - radius);
            Vector3 p2 = worldCenter - Vector3.up   * (height / 2f - radius);

            float castDistance = 0.05f;
            RaycastHit hit;
            // The swept radius is 0.01 smaller than the collider's, and only hits within 0.05
            // units below it count.
            IsGrounded = Physics.CapsuleCast(p1, p2, radius - .01f, Vector3.down, out hit, castDistance, groundLayer);
        }       
    }

    void OnDrawGizmos()
    {
        // The collider is fetched in Start, so no gizmo is drawn before play begins.
        if (capsuleCollider == null) 
            return;

        float radius = capsuleCollider.radius * Mathf.Max(transform.localScale.x, transform.localScale.z);
        float height = capsuleCollider.height * transform.localScale.y;

        Vector3 worldCenter = transform.position + capsuleCollider.center;

        Vector3 p1 = worldCenter + Vector3.up * (height / 2f - radius);
        Vector3 p2 = worldCenter - Vector3.up * (height / 2f - radius);

        Gizmos.color = Color.cyan;
        Gizmos.DrawLine(p1, p2);
        Gizmos.DrawWireSphere(p1, radius);
        Gizmos.DrawWireSphere(p2, radius);
    }

    public void startForceNotGrounded()
    {
        forceNotGrounded =  true;
        lastTimeForcedNotGrounded = Time.time;
    }
}
