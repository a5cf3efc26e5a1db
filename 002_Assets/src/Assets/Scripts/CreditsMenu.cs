/*
 * An empty credits menu component with no fields or behaviour.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CreditsMenu : MonoBehaviour
{
}
