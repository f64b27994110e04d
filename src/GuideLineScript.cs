/*
 * Sets the two points of a LineRenderer between two linked objects, shifting each by the camera's
 * CalculateOffsets. The guide-line spawners call it once, right after linking.
 */
using UnityEngine;

public class GuideLineScript : MonoBehaviour
{
    public GameObject linkedObject1;
    public GameObject linkedObject2;

    LineRenderer lineRenderer;
    CameraMovement cameraMovement;

    private void Awake()
    {
        lineRenderer = GetComponent<LineRenderer>();
        cameraMovement = Camera.main.GetComponent<CameraMovement>();
    }

    public void UpdatePoints()
    {
        // Leaves the line unchanged if either end is unassigned.
        if (linkedObject1 == null || linkedObject2 == null) return;

        Vector3 offset1 = cameraMovement.CalculateOffsets(linkedObject1.transform.position);
        Vector3 offset2 = cameraMovement.CalculateOffsets(linkedObject2.transform.position);

        Vector3 pos1 = linkedObject1.transform.position + offset1;
        // The z is replaced by the offset's z rather than added, so both ends sit at the depth the
        // camera offset gives.
        pos1.z = offset1.z;

        Vector3 pos2 = linkedObject2.transform.position + offset2;
        pos2.z = offset2.z;

        lineRenderer.SetPosition(0, pos1);
        lineRenderer.SetPosition(1, pos2);
    }


}
