// A backdrop's water, shown at its low or its high level.
using UnityEngine;

public class WorldWater : MonoBehaviour
{
    /// <summary>
    /// Nothing in this class switches between the two levels; both are serialized references.
    /// </summary>
    public GameObject lowWaterContainer;
    public GameObject HighWaterContainer;
}
