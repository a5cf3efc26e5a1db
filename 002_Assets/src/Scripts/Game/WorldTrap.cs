// A trap placed on a map piece.
using UnityEngine;

/// <summary>
/// Has no members, so nothing in this class runs or holds state.
/// </summary>
public class WorldTrap : MonoBehaviour
{
}
