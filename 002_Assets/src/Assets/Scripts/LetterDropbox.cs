using UnityEngine;
using AG.World;
using AG;

public class LetterDropbox : MonoBehaviour
{
    
}
