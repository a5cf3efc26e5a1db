// The spell node shown on a party member's HUD.
using UnityEngine;

/// <summary>
/// Has no members, so nothing in this class runs or holds state.
/// </summary>
public class SpellNounObject : MonoBehaviour
{
}
