/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;


public class TurnBasedPip : MonoBehaviour
{
    
}
