/*
 * Holds references and state for a message counter display, with no behavior.
 */
using UnityEngine;
using TMPro;

public class MessageCounter : MonoBehaviour
{
    public GameObject myBacking;
    public TextMeshPro myText;

    public bool isActive;
    public int myCount;

}
