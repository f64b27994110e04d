/*
 * Holds parallel lists of tree position, width and height scale, rotation and prefab as serialized
 * data; the component does no work at runtime.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class TreeInstanceComponent : MonoBehaviour
{
    public List<Vector3> position = new List<Vector3>();
    public List<float> widthScale = new List<float>();
    public List<float> heightScale = new List<float>();
    public List<float> rotation = new List<float>();
    public List<GameObject> Prefab = new List<GameObject>();

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

}
