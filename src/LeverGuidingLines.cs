/*
 * Draws guide lines while the main camera is zoomed out, one from this lever to every wall in both
 * of its wall arrays. It creates the lines once when zoom-out begins and destroys them when the
 * camera zooms back in.
 */
using System.Collections.Generic;
using UnityEngine;

public class LeverGuidingLines : MonoBehaviour
{
    private Lever leverScript;
    private WallBreak[] wallBreaks;
    private List<GameObject> linesDrawn = new List<GameObject>();
    CameraMovement cameraMovement;
    public GameObject guideLinePrefab;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        cameraMovement = Camera.main.GetComponent<CameraMovement>();
        leverScript = GetComponent<Lever>();
        // Combined array with the left walls first and the right ones after them: 2 left and 3
        // right give length 5, with the right walls from index 2.
        wallBreaks = new WallBreak[leverScript.wallsThatBreakWhenLeft.Length + leverScript.wallsThatBreakWhenRight.Length];
        leverScript.wallsThatBreakWhenLeft.CopyTo(wallBreaks,0);
        leverScript.wallsThatBreakWhenRight.CopyTo(wallBreaks, leverScript.wallsThatBreakWhenLeft.Length);

    }

    // Update is called once per frame
    void Update()
    {
        // Runs before the creation branch, so a zoom-in removes the lines in the same frame.
        if (!cameraMovement.isZoomedOut && linesDrawn.Count != 0)
        {
            foreach (GameObject line in linesDrawn)
            {
                Destroy(line);
            }
            linesDrawn.Clear();
        }
        // Lines are created only when none exist, so they are not rebuilt every frame.
        if (cameraMovement.isZoomedOut && linesDrawn.Count == 0)
        {
            foreach (WallBreak wallbreak in wallBreaks)
            {
                GameObject guideLine = Instantiate(guideLinePrefab);
                GuideLineScript guideLineScript = guideLine.GetComponent<GuideLineScript>();
                guideLineScript.linkedObject1 = this.gameObject;
                // Every entry in both wall arrays must be assigned, since its gameObject is read
                // here.
                guideLineScript.linkedObject2 = wallbreak.gameObject;
                // The line's points are set once here and not updated afterwards.
                guideLineScript.UpdatePoints();
                linesDrawn.Add(guideLine);
            }
        }
    }
}
