/*
 * Holds a map node's grid and world coordinates, start position, position ID, visual mesh and wall
 * objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class OverworldMapNode : MonoBehaviour
{
    
    public GameObject myVisualMesh;
    public int xPos;
    public int yPos;
    public Vector3 startPos;
    public int worldXPos;
    public int worldYPos;
    public int myPosID;
    public List<GameObject> allWalls = new List<GameObject>();

}
