// A spirit held in a collection container, with the world audio it hums.
using UnityEngine;

public class Spirit : MonoBehaviour
{
    /// <summary>
    /// Public, so Unity serializes it; nothing in this class plays it.
    /// </summary>
    public WorldAudio myWorldAudio;
}
