using System.Collections.Generic;
using UnityEngine;

public class LevelFile : MonoBehaviour
{
    public LevelNode startNode; //store the start node so it can be re-drawn when looking up
    public string levelName;
    public string displayLevelName;
    public string biome; // string name of the biome (Forest, Snowy, etc)
    public string backdrop; // What the backdrop of the level is
    public string dangerLetter;
    public string dangerLetterName;
    public int startDir;
    public int compassOffset; // The rotational offset of the compass
    public int myXTotal;
    public int myYTotal;
    public string myStartCryptScript; //The startScript used when loading a new scene
    public Texture2D myRendTex; //The background available in the Big Text display
    public bool allowsFishing; //Does this scene allow fishing
    public bool allowsBugs;
    public bool blocksWarping;
    public string musicName;
    public float roofHeight; //How tall the ceiling is in terms of meters
    public float floorHeight; //How low the floor is in terms of meters
    public List<LevelNode> allLevelNodes = new List<LevelNode>();
}
