// An electric arc on a thrown object, drawn from the point it was thrown from.
using UnityEngine;

public class ElectricEffect : MonoBehaviour
{
    /// <summary>
    /// Point the arc is drawn from. Nothing in this class reads it.
    /// </summary>
    public Transform transformPointA;
}
