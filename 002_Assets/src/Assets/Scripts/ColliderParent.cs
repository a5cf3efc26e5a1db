/*
 * On start, tags every direct child as FloorBlocker and hides its renderer.
 */
using UnityEngine;

public class ColliderParent : MonoBehaviour
{
    void Start()
    {
        foreach(Transform t in transform)
        {
            t.tag = "FloorBlocker";
            t.GetComponent<Renderer>().enabled = false;
        }
    }
}
