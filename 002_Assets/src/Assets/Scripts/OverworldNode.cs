// A location on an overworld map disc: its names, reveal state, the map it warps to, and its connector lines.
using System.Collections.Generic;
using UnityEngine;

public class OverworldNode : MonoBehaviour
{
    public string myBaseName;
    public string myLocationName;
    public string locationNameNormal;
    public string locationNameHeader;
    public string mapLoadName;
    public Vector3 mapWarpLocation;
    public bool loadOnMapStarPos;
    public bool isStartNode;
    public bool isEditorOnly;
    public bool isHidden;
    public bool hasRevealed;
    public bool allowsDemoWarping;
    public List<OverworldConnector> allConnectors = new List<OverworldConnector>();
    public Vector3 targetScale = Vector3.one;
    public Color textColor = Color.black;

    void Update()
    {
        transform.localScale = Vector3.Lerp(transform.localScale, targetScale, Time.deltaTime * 10);
    }
}
