// Stand-in for Steamworks.NET and its SteamManager: Steam is not running here, so nothing initializes (the start's --steam says it runs);
// SteamUserStats keeps the achievements set and not cleared since, and logs each one set and cleared.
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public static class SteamUserStats
    {
        public static HashSet<string> allAchieved = new HashSet<string>();

        public static bool RequestCurrentStats()
        {
            return SteamManager.Initialized;
        }

        public static bool SetAchievement(string _name)
        {
            allAchieved.Add(_name);
            Debug.Log("Steam: achievement set: " + _name);
            return true;
        }

        public static bool ClearAchievement(string _name)
        {
            allAchieved.Remove(_name);
            Debug.Log("Steam: achievement cleared: " + _name);
            return true;
        }

        public static bool StoreStats()
        {
            return SteamManager.Initialized;
        }
    }

    public static class SteamUtils
    {
        public static bool IsSteamRunningOnSteamDeck()
        {
            return false;
        }
    }
}

public class SteamManager : MonoBehaviour
{
    public static bool Initialized;
}
