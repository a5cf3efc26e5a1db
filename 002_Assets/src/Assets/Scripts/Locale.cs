using System.Collections.Generic;
using UnityEngine;

/**
 * Represents a group within a Locale in which two or more locales can pass into and out of each other via text action
 * */
public class Locale : MonoBehaviour
{
    /// <summary>
    /// Serializable so each group's target and pass-through lists can be edited in the Inspector.
    /// </summary>
    [System.Serializable]
    public class LocaleGroup
    {
        public Location targetLocation;
        public List<Location> passThroughLocations = new List<Location>();
    }

    public List<LocaleGroup> allLocales = new List<LocaleGroup>();
}
