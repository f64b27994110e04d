/*
 * Drives a switchable laser beam. Each frame, a lever or a button turns the beam object on or off,
 * plays the matching open or close sound and starts or stops the end-point particles. Each physics
 * step while the beam is active, it casts a ray along one local axis, stretches the line renderer
 * to the hit point, moves the end effect there and plays the death of a player it hits while the
 * camera is still. Start must run first so the beam object and the particle list exist.
 */
using System.Collections.Generic;
using UnityEngine;

public class LaserCollision : MonoBehaviour
{
    public LineRenderer lineRenderer;
    public Lever leverControl;
    public ButtonPressable buttonControl;
    public string orientation;
    public GameObject endVFX;
    /// <summary>
    /// Maximum ray length; when nothing is hit within it, the line's end point keeps its last
    /// value.
    /// </summary>
    private const int infLaser = 100;

    private GameObject laserGunLine;
    private List<ParticleSystem> particles = new List<ParticleSystem>();

    void Start()
    {
        // The beam is the first child of the first child, so the hierarchy must keep that shape.
        laserGunLine = gameObject.transform.GetChild(0).transform.GetChild(0).gameObject;
        FillList();
    }

    /// <summary>
    /// Collects the direct children of endVFX that carry a ParticleSystem; FixedUpdate uses
    /// particles[0], so at least one is required.
    /// </summary>
    void FillList()
    {
        for(var i = 0; i < endVFX.transform.childCount; i++)
        {
            ParticleSystem particleSystem =  endVFX.transform.GetChild(i).GetComponent<ParticleSystem>();
            if (particleSystem)
            {
                particles.Add(particleSystem);
            }
        }
    }

    void Update()
    {
        // The activeInHierarchy checks make the sound and particles fire once per change, not
        // every frame; other lever states leave the beam as it is.
        if (leverControl != null) //leaver control on off for Pull Lever Level
        {
            if (leverControl.state == "right")
            {
                if (laserGunLine.activeInHierarchy)
                {
                    CharacterSounds.Instance.PlayLaserClose();
                    StopParticles();
                    laserGunLine.SetActive(false);
                }
            } 
            else if(leverControl.state == "left")
            {
                if (!laserGunLine.activeInHierarchy)
                {
                    CharacterSounds.Instance.PlayLaserOpen();
                    StartParticles();
                    laserGunLine.SetActive(true);
                }
            }

        }

        // If both a lever and a button are assigned, both blocks run each frame and the button's
        // choice is applied last.
        if (buttonControl != null) //button control on off for Button Room
        {
            if (buttonControl.isPressed)
            {
                if (laserGunLine.activeInHierarchy)
                {
                    CharacterSounds.Instance.PlayLaserClose();
                    StopParticles();
                    laserGunLine.SetActive(false);
                }
            }
            else if (!buttonControl.isPressed)
            {
                if (!laserGunLine.activeInHierarchy)
                {
                    CharacterSounds.Instance.PlayLaserOpen();
                    laserGunLine.SetActive(true);
                    StartParticles();
                }
            }

        }
        
    }

    void StartParticles()
    {
        for(var i = 0; i < particles.Count; i++)
        {
            if (!particles[i].isPlaying)
            {
                particles[i].Play();
            }
        }
    }

    void StopParticles()
    {
        for (var i = 0; i < particles.Count; i++)
        {
            if (particles[i].isPlaying)
            {
                particles[i].Stop();
            }
        }
    }

    void FixedUpdate()
    {
        if (!laserGunLine.activeInHierarchy) return;

        Vector3 lineRPosition = Vector3.zero;
        lineRPosition.z = 0.001f;
        lineRenderer.SetPosition(0, lineRPosition);
        // An unrecognised orientation yields a zero direction.
        Vector3 direction = orientation switch
        {
            "down" => transform.TransformDirection(Vector3.down),
            "up" => transform.TransformDirection(Vector3.up),
            "left" => transform.TransformDirection(Vector3.left),
            "right" => transform.TransformDirection(Vector3.right),
            _ => transform.TransformDirection(Vector3.zero)
        };
        // Faces the first particle system back toward the emitter.
        particles[0].transform.rotation = Quaternion.LookRotation(-direction, Vector3.up);


        RaycastHit hit;

        if (Physics.Raycast(transform.position, direction, out hit, infLaser))
        {
            // Divides the world offset by the scale, so a hit 3 units to the right with an x scale
            // of 2 gives a local x of 1.5; rotation is not applied here.
            float xposOfObj = (hit.point.x - transform.position.x) / transform.localScale.x;
            float yposOfObj = (hit.point.y - transform.position.y) / transform.localScale.y;
            Vector3 posOfObj = new Vector3(xposOfObj, yposOfObj, 0.001f);
            lineRenderer.SetPosition(1, posOfObj);

            endVFX.transform.position = hit.point;

            if (hit.collider.gameObject.CompareTag("Player"))
            {
                CharacterInventory characterInventory = hit.collider.gameObject.GetComponent<CharacterInventory>();

                // Skips an already dead player and any hit while the main camera is moving.
                if (characterInventory.isDead) return;
                if (Camera.main.GetComponent<CameraMovement>().isMoving)
                {
                    return;
                }
                CharacterSounds.Instance.PlayDeath();
                GameObject target = hit.collider.gameObject;
                Animator animator = target.GetComponent<Animator>();
                if (animator == null) { return; }

                // Once isDead is set below, later steps return early at the check above, so the
                // death plays only once.
                int animationToBePlayed = Animator.StringToHash("Base Layer.PlayerDeath");
                animator.Play(animationToBePlayed);
                characterInventory.isDead = true;
            }
        }
    }
}
