/*
 * Declares a MonoBehaviour whose class body is empty.
 */
using Steamworks;
using UnityEngine;

public class MainMenu : MonoBehaviour
{
}
