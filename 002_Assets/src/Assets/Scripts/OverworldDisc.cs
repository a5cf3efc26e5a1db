using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds one map disc's names, position and rotation targets, and its location nodes, which
/// Overworld scans in list order.
/// </summary>
public class OverworldDisc : MonoBehaviour
{
    public string discName;
    public string baseName;
    public string translatedName;
    public List<OverworldNode> allLocationNodes = new List<OverworldNode>();
    public GameObject discObject;
    public Vector3 targPos;
    public Vector3 targRot;
    public bool isActive;
    public bool isMini;

}
