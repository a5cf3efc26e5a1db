// The makers' on-screen performance panel, shown and hidden from the debug menu.
using UnityEngine;

public class AGGamePerfStats : MonoBehaviour
{
}
