/*
 * Data-only component holding a color, base text, active flag and game manager.
 */
using UnityEngine;

public class SpellLetterDisplay : MonoBehaviour
{
    public Color myColor;
    public GameManager myGameManager;
    public string myBaseText;
    
    public bool isActive;
    
    
}
