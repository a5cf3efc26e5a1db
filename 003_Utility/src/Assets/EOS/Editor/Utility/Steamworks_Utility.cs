/*
 * Returns a fixed Steamworks version string through a static method.
 */
using UnityEngine;

public class Steamworks_Utility : MonoBehaviour {

	/// <summary>
	/// Static, so callers need no component instance.
	/// </summary>
	public static string GetSteamworksVersion() {
		return "1.57";
	}
}
