/*
 * Teleports the player between linked doors. Entering a trigger tagged "Position Checker Tag"
 * records it as currentDoor, and pressing E starts TeleportSequence if any component on the door
 * has a public GameObject field named linkedObject. The sequence freezes movement, makes the body
 * kinematic and plays the teleport animations on the player and on the door's CubeOfMeatBind.
 * After a wait it moves the player, and any object inside the door, beside the destination, offset
 * by the destination's orientation string. After teleportFreezeDuration it releases the player.
 * Linked fields are read by reflection, matched by name and exact type.
 */
using System.Collections;
using UnityEngine;

public class CharacterTeleport : MonoBehaviour
{
    [Header("Teleport Settings")]
    public float teleportFreezeDuration = 1f;
    /// <summary>
    /// offsetXNeg is used when the destination's orientation is "right"; offsetXPos is used for any
    /// other value, including a missing one.
    /// </summary>
    public Vector3 offsetXPos = new Vector3(0.08f, 0.05f, 0f);
    public Vector3 offsetXNeg = new Vector3(-0.08f, 0.05f, 0f);

    /// <summary>
    /// The first wait is duration divided by speed: 0.233 / 0.31 ≈ 0.75 s.
    /// </summary>
    private float tpAnimationDuration = 0.233f;
    private float tpAnimationSpeed = 0.31f;

    private GameObject currentDoor;
    private bool canTeleport;
    private CharacterMovement movement;
    private CharacterAnimationController animationController;
    private CameraFollow cameraFollow;

    private void Start()
    {
        movement = GetComponent<CharacterMovement>();
        animationController = GetComponent<CharacterAnimationController>();
        cameraFollow = GetComponent<CameraFollow>();
    }

    private void Update()
    {
        // The sequence keeps IsFrozen set for its whole length, so this check stops a second press
        // from starting an overlapping sequence.
        if (canTeleport && Input.GetKeyDown(KeyCode.E) && !movement.IsFrozen)
        {
            if (FindLinkedField<GameObject>(currentDoor, "linkedObject") != null)
            {
                StartCoroutine(TeleportSequence());
            }
        }
    }

    private IEnumerator TeleportSequence()
    {

        Rigidbody rb = GetComponent<Rigidbody>();
        CubeOfMeatBind cubeOfMeat = currentDoor.GetComponent<CubeOfMeatBind>();
        movement.IsFrozen = true;

        rb.linearVelocity = Vector3.zero;
        rb.isKinematic = true;

        animationController.PlayTeleport();
        cubeOfMeat.PlayObjectInsideTeleportAnimation();

        yield return new WaitForSeconds(tpAnimationDuration / tpAnimationSpeed);

        GameObject destination = FindLinkedField<GameObject>(currentDoor, "linkedObject");
        string orientation = FindLinkedField<string>(destination, "orientation");

        if (destination != null)
        {
            // Keeps the player's own z so the character stays on its depth plane.
            Vector3 originalPos = new Vector3(destination.transform.position.x, destination.transform.position.y, this.transform.position.z);
            transform.position = originalPos + (orientation == "right" ? offsetXNeg : offsetXPos);
            cameraFollow.CalculatePlayerOffsets(false);
            if (cubeOfMeat.objectInside)
            {
                // The carried object goes twice the offset away: with orientation "right" that is
                // x −0.16 and y +0.10 from the destination.
                cubeOfMeat.objectInside.transform.position = originalPos + (orientation == "right" ? offsetXNeg + offsetXNeg : offsetXPos + offsetXPos);
                cubeOfMeat.SetobjectInsideAppearTrigger();
            }
            int terminalStateHash = Animator.StringToHash("Base Layer.terminalSuccess");
            cubeOfMeat.terminalAnimator.Play(terminalStateHash);
            animationController.PlayAppear();
        }
        else
        {
            Debug.LogWarning("Teleport failed: no linked object found.");
        }

        yield return new WaitForSeconds(teleportFreezeDuration);

        movement.IsFrozen = false;
        // isKinematic is cleared before StopMovement, because StopMovement skips kinematic bodies
        // and would otherwise not zero the velocity.
        rb.isKinematic = false;
        movement.StopMovement();
        movement.IsFrozen = false;
    }

    /// <summary>
    /// Scans the components in order and returns the value of the first public instance field with
    /// this name whose declared type equals T exactly. Returns default (null for reference types)
    /// when source is null or nothing matches.
    /// </summary>
    private T FindLinkedField<T>(GameObject source, string fieldName)
    {
        if (source == null) return default;

        foreach (var component in source.GetComponents<Component>())
        {
            var fieldInfo = component.GetType().GetField(fieldName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            if (fieldInfo != null && fieldInfo.FieldType == typeof(T))
            {
                return (T)fieldInfo.GetValue(component);
            }
        }

        return default;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Position Checker Tag"))
        {
            canTeleport = true;
            currentDoor = other.gameObject;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Only the recorded door clears the state, so leaving an older overlapping door does not
        // drop a newer one.
        if (other.CompareTag("Position Checker Tag") && other.gameObject == currentDoor)
        {
            canTeleport = false;
            currentDoor = null;
        }
    }
}
