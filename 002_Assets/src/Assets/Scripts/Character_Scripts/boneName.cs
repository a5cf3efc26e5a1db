/*
 * Stores a text name on a GameObject, "bits" unless set otherwise.
 */
using UnityEngine;

public class boneName : MonoBehaviour
{
    public string textName = "bits";
}
