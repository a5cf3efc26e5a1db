// The backing behind a world word's letter, showing that letter.
using TMPro;
using UnityEngine;

public class WorldWordBacking : MonoBehaviour
{
    /// <summary>
    /// This class never sets the text; it only holds the reference.
    /// </summary>
    public TextMeshPro myText;
}
