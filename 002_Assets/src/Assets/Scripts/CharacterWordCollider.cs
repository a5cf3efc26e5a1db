/*
 * Holds a CharacterHUD link and an adjective flag for other code to read.
 */
using UnityEngine;

public class CharacterWordCollider : MonoBehaviour
{
    public CharacterHUD parentCharHUD;
    public bool isAdjective;
}
