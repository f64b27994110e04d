/*
 * A two-state lever toggled by E while the player is inside its trigger, with a one-second
 * cooldown. Each pull plays the switch animation and flips state between "left" and "right". If
 * controllsWall is set, it then breaks the walls listed for the new state and regenerates the
 * walls listed for the other. Start applies the initial state's breaks. LaserCollision reads state
 * directly.
 */
using UnityEngine;

public class Lever : MonoBehaviour
{
    /// <summary>
    /// Only "left" and "right" are meaningful. With any other value Start breaks nothing, and the
    /// first pull switches to "left".
    /// </summary>
    public string state = "left";
    public bool controllsWall;
    public WallBreak[] wallsThatBreakWhenLeft;
    public WallBreak[] wallsThatBreakWhenRight;

    private Animator animator;
    private bool playerInside;
    private int SwitchRightHash, SwitchLeftHash;
    private float cooldown = 0;

    void Start()
    {
        animator = GetComponent<Animator>();
        SwitchRightHash = Animator.StringToHash("Base Layer.leverSwitchRight");
        SwitchLeftHash = Animator.StringToHash("Base Layer.leverSwitchLeft");
        if (state == "right" && controllsWall)
        {
            // Start only breaks walls and does not regenerate the other set.
            BreakAllWalls(wallsThatBreakWhenRight);
        }
        if (state == "left" && controllsWall)
        {
            BreakAllWalls(wallsThatBreakWhenLeft);
        }
    }

    void Update()
    {

        // The countdown keeps going below zero, and any value at or below zero allows a pull.
        cooldown -= Time.deltaTime;

        if (Input.GetKeyDown(KeyCode.E))
        {
            // The cooldown has already been reduced above, so returning here skips only the pull.
            if (!playerInside) return;

            if (cooldown > 0) return;

            CharacterSounds.Instance.PlayLeverPull();
            if (state == "left")
            {
                animator.Play(SwitchRightHash);
                this.state = "right";
                if (controllsWall)
                {
                    BreakAllWalls(wallsThatBreakWhenRight);
                    RegenAllWalls(wallsThatBreakWhenLeft);
                }
            } else
            {   
                animator.Play(SwitchLeftHash);
                this.state = "left";
                if (controllsWall)
                {
                    BreakAllWalls(wallsThatBreakWhenLeft);
                    RegenAllWalls(wallsThatBreakWhenRight);
                }
            }

            // Blocks the next pull for one second of game time.
            cooldown = 1.0f;
        }
    }

    void BreakAllWalls(WallBreak[] wallsToBreak,bool playSound=true)
    {
        foreach (WallBreak wall in wallsToBreak)
        {
            // The coroutines run on the lever, so they stop if the lever's object is deactivated.
            StartCoroutine(wall.BreakWall(playSound));
        }
    }

    void RegenAllWalls(WallBreak[] wallsToRegen, bool playSound = true)
    {
        foreach (WallBreak wall in wallsToRegen)
        {
            StartCoroutine(wall.RegenWall(playSound));
        }
    }


    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }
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
