/*
 * Spins its object by rotationPerSecond degrees per second on each axis, scaled by frame time.
 */
using UnityEngine;

public class ObjectRotator : MonoBehaviour
{
    [SerializeField] private Vector3 rotationPerSecond;

    void Update()
    {
        transform.Rotate(rotationPerSecond * Time.deltaTime);
    }
}
