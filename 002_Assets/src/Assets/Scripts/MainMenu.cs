using AG.Audio;
using AG.World;
using Steamworks;
using UnityEngine;

public class MainMenu : MonoBehaviour
{
}
