/*
 * Holds a reference to the Camera on the same GameObject, fetched in Awake and fetched again on
 * demand.
 */
using UnityEngine;

public class FreebieCameraHookupScript : MonoBehaviour
{
    private Camera securityCamera;

    public Camera SecurityCamera
    {
        get
        {
            // Fetches the camera again if the getter runs before Awake or after the camera
            // component has been destroyed.
            if (securityCamera == null)
            {
                GetCameraReference();
            }

            return securityCamera;
        }
    }

    void Awake()
    {
        GetCameraReference();
    }

    void GetCameraReference()
    {
        securityCamera = GetComponent<Camera>();
    }
}
