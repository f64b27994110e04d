/*
 * Wraps the player's Animator. It caches full-path hashes of the base-layer states, plays them by
 * hash and reports whether the current state is a teleport or appear.
 */
using UnityEngine;

public class CharacterAnimationController : MonoBehaviour
{
    public GameObject PlayerSprite;
    private Animator animator;
    private SpriteRenderer spriteRenderer;
    private int runHash;
    private int idleHash;
    private int jumpHash;
    private int fallHash;
    private int teleportHash;
    private int appearHash;

    void Start()
    {
        animator = GetComponent<Animator>();
        spriteRenderer = PlayerSprite.GetComponent<SpriteRenderer>();

        // Full paths such as "Base Layer.PlayerJump" are hashed here, so they must match the layer
        // and state names in the Animator exactly.
        runHash      = Animator.StringToHash("Base Layer.Run_Animation");
        idleHash     = Animator.StringToHash("Base Layer.idle-Animation");
        jumpHash     = Animator.StringToHash("Base Layer.PlayerJump");
        fallHash     = Animator.StringToHash("Base Layer.PlayerFall");
        teleportHash = Animator.StringToHash("Base Layer.PlayerTeleportV1");
        appearHash   = Animator.StringToHash("Base Layer.PlayerAppear");
    }

    public int GetCurrentState()
    {
        // Only layer 0 is inspected, and the value returned is the full-path hash, the same form
        // as the cached hashes.
        return animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
    }

    public Animator GetAnimator()
    {
        return animator;
    }

    public bool isSpawningOrDespawning()
    {
        // True while either the appear or the teleport state is playing.
        return GetCurrentState() == appearHash || GetCurrentState() == teleportHash;
    }

    public void flipSprite(bool facingLeft)
    {
        spriteRenderer.flipX = facingLeft;
    }

    public void PlayRun()
    {
        animator.Play(runHash);
    }

    public void PlayIdle()
    {
        animator.Play(idleHash);
    }

    public void PlayJump()
    {
        animator.Play(jumpHash);
    }

    public void PlayFall()
    {
        animator.Play(fallHash);
    }

    public void PlayTeleport()
    {
        CharacterSounds.Instance.PlayTeleportOut();
        animator.Play(teleportHash);
    }

    public void PlayAppear()
    {
        animator.Play(appearHash);
    }
}
