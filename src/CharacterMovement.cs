/*
 * Moves a Rigidbody character from keyboard input. Update turns the Space key into jump flags, and
 * FixedUpdate turns A/D and those flags into velocity and animation calls. A grounded jump sets
 * the upward velocity to jumpForce, and holding Space keeps raising it with elapsed jump time
 * until maxJumpTime runs out. Both updates stop the body and skip input while IsFrozen or the
 * inventory's isDead flag is set, and FixedUpdate also does so during the spawn or despawn
 * animation. Start must find the ground check, animation controller and inventory on the same
 * object before the first Update reads them.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class CharacterMovement : MonoBehaviour
{
    [Header("Movement Settings")]
    public float speed = 5000f;
    public float jumpForce = 1f;
    public float maxJumpTime = 0.2f;
    /// <summary>
    /// Extra upward speed per second of held jump: with the defaults, after 0.1 s held, the
    /// vertical velocity is 1 + 0.1 × 1 = 1.1.
    /// </summary>
    public float jumpMultiplier = 1f;

    private Rigidbody rb;
    private bool jumpKeyPressed;
    private bool isJumping;
    private float jumpTime;
    private CharacterGroundCheck groundCheck;
    private CharacterAnimationController animationController;
    private CharacterInventory characterInventory;
    private bool isFrozen;

    public bool IsFrozen
    {
        get => isFrozen;
        set => isFrozen = value;
    }

    private void Start()
    {
        rb = GetComponent<Rigidbody>();
        groundCheck = GetComponent<CharacterGroundCheck>();
        animationController = GetComponent<CharacterAnimationController>();
        characterInventory = GetComponent<CharacterInventory>();
    }

    private void Update()
    {
        if (IsFrozen || characterInventory.isDead)
        {
            StopMovement();
            // Space released while frozen ends the jump as its release would.
            if (!Input.GetKey(KeyCode.Space)) { jumpKeyPressed = false; isJumping = false; jumpTime = 0f; }
            return;
        }

        HandleJumpInput();
    }

    private void FixedUpdate()
    {
        if (IsFrozen || characterInventory.isDead || animationController.isSpawningOrDespawning())
        {
            StopMovement();
            return;
        }

        bool isGrounded = groundCheck.IsGrounded;
        HandleHorizontalMovement(isGrounded);
        HandleJumpPhysics(isGrounded);
    }

    private void HandleJumpInput()
    {
        if (Input.GetKey(KeyCode.Space))
        {
            // GetKey is true on every frame Space is held, so the jump sound repeats each grounded
            // frame while the key stays down.
            if(groundCheck.IsGrounded)
            {
                CharacterSounds.Instance.PlayJump();
            }            
            jumpKeyPressed = true;
        }

        if (Input.GetKeyUp(KeyCode.Space))
        {
            jumpKeyPressed = false;
            isJumping = false;
            jumpTime = 0f;
        }
    }

    private void HandleHorizontalMovement(bool isGrounded)
    {
        float moveInput = 0f;

        // A is checked first, so holding both A and D moves left.
        if (Input.GetKey(KeyCode.A))
        {
            moveInput = -1f;
        }
        else if (Input.GetKey(KeyCode.D))
        {
            moveInput = 1f;
        }
        else
        {
            moveInput = 0f;
        }

        if (moveInput != 0f)
        {
            animationController.flipSprite(moveInput < 0f);
            // Holding Space suppresses the run animation so it does not replace the jump or fall
            // animation.
            if (!jumpKeyPressed)
            {
                animationController.PlayRun();
            }

            // Only x is replaced; y and z are kept so gravity and the jump velocity keep acting.
            rb.linearVelocity = new Vector3(speed * moveInput * Time.fixedDeltaTime, rb.linearVelocity.y, rb.linearVelocity.z);
        }
        else
        {
            // While isJumping is set, neither idle nor fall is played, so the jump animation lasts
            // until HandleJumpPhysics ends the hold.
            if (isGrounded && !isJumping)
            {
                animationController.PlayIdle();
            }
            else if (!isGrounded && !isJumping)
            {
                animationController.PlayFall();
            }

            rb.linearVelocity = new Vector3(0, rb.linearVelocity.y, rb.linearVelocity.z);
        }
    }

    private void HandleJumpPhysics(bool isGrounded)
    {
        // Launch needs !isJumping. Because the hold phase clears isJumping while jumpKeyPressed
        // stays true, landing with Space still held launches again.
        if (jumpKeyPressed && isGrounded && !isJumping)
        {
            isJumping = true;
            animationController.PlayJump();
            rb.linearVelocity = new Vector3(rb.linearVelocity.x, jumpForce, rb.linearVelocity.z);
            groundCheck.startForceNotGrounded();
        }
        else if (jumpKeyPressed && !isGrounded && isJumping)
        {
            // jumpTime grows by one fixed step per physics tick: with 0.02 s steps, ten ticks
            // reach the 0.2 s default limit.
            if (jumpTime < maxJumpTime)
            {
                jumpTime += Time.fixedDeltaTime;
                rb.linearVelocity = new Vector3(
                    rb.linearVelocity.x,
                    jumpForce + jumpTime * jumpMultiplier,
                    rb.linearVelocity.z
                );
            }
            else
            {
                // Ends the hold phase. jumpKeyPressed stays set until Space is released.
                animationController.PlayFall();
                isJumping = false;
                jumpTime = 0f;
            }
        }
    }

    /// <summary>
    /// Kinematic bodies are left alone, as during the teleport sequence, which makes the body
    /// kinematic while it moves the player.
    /// </summary>
    public void StopMovement()
{
    if (!rb.isKinematic)
    {
        rb.linearVelocity = Vector3.zero;
    }
}
}
