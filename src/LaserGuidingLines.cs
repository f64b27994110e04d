/*
 * Draws guide lines while the main camera is zoomed out, one from this laser to each of its
 * assigned lever and button. The lines are created once when zoom-out begins and destroyed when
 * the camera zooms back in. The targets are gathered in Start from the LaserCollision on the same
 * object.
 */
using System.Collections.Generic;
using UnityEngine;

public class LaserGuidingLines : MonoBehaviour
{
    public GameObject guideLinePrefab;

    private List<GameObject> gameObjects = new List<GameObject>();
    private List<GameObject> linesDrawn = new List<GameObject>();

    CameraMovement cameraMovement;
    LaserCollision laserCollision;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        cameraMovement = Camera.main.GetComponent<CameraMovement>();
        laserCollision = GetComponent<LaserCollision>();
        Lever controller = laserCollision.leverControl;
        ButtonPressable buttonControl = laserCollision.buttonControl;

        if (controller)
        {
            // Stores the lever's object as a guide-line target.
            gameObjects.Add(controller.gameObject);
        }

        if (buttonControl)
        {
            // Stores the button's object as a guide-line target.
            gameObjects.Add(buttonControl.gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The destroy branch runs first, so a zoom-in clears the lines in the same frame it is
        // seen.
        if (!cameraMovement.isZoomedOut && linesDrawn.Count != 0)
        {
            foreach (GameObject line in linesDrawn)
            {
                Destroy(line);
            }
            linesDrawn.Clear();
        }
        // The Count == 0 test stops the lines from being rebuilt each frame. With no targets the
        // list stays empty, so this runs on every zoomed-out frame but creates nothing.
        if (cameraMovement.isZoomedOut && linesDrawn.Count == 0)
        {
            foreach (GameObject obj in gameObjects)
            {
                GameObject guideLine = Instantiate(guideLinePrefab);
                GuideLineScript guideLineScript = guideLine.GetComponent<GuideLineScript>();
                guideLineScript.linkedObject1 = this.gameObject;
                guideLineScript.linkedObject2 = obj;
                // Points are set only here, once per line, and are not refreshed while the line
                // exists.
                guideLineScript.UpdatePoints();
                linesDrawn.Add(guideLine);
            }
        }

    }

    
}
