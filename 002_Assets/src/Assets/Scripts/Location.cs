/*
 * Holds a location's name, its prefab, and quest pool names for day and night.
 */
using System.Collections.Generic;
using UnityEngine;

public class Location : MonoBehaviour
{
    public string locationName;
    public GameObject locationPrefab;

    public List<string> dayQuestPools = new List<string>();
    public List<string> nightQuestPools = new List<string>();
}
