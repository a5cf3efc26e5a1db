/*
 * Draws one cell of the minimap. Process reads eight named wall entries and merges each pair of
 * touching straight walls into a corner. Then, for every wall entry, it shows one randomly chosen
 * wall object if the wall is active, or hides all of that wall's objects if not.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MiniMapTile : MonoBehaviour
{
    public MapPiece myMapPiece;
    public GameObject myImageBacking;
    public Image myBacking;
    public GameObject doorIcon;

    public GameObject myHighlightIcon;

    public int xPos;
    public int yPos;

    public bool hasActivatedWall;

    /// <summary>
    /// One wall side, found by wallDirectionName. allWalls holds interchangeable variants, and only
    /// one is picked when the side is active.
    /// </summary>
    [System.Serializable]
    public class MiniMapWall
    {
        public string wallDirectionName;
        public List<GameObject> allWalls = new List<GameObject>();
        public bool isActive;
    }

    public List<MiniMapWall> allMiniMapWalls = new List<MiniMapWall>();

    [System.Serializable]
    public class MiniMapDisplayTile
    {
        public string tileName;
        public List<GameObject> allDisplayObjs = new List<GameObject>();
        public bool doesRotate;
    }

    public List<MiniMapDisplayTile> allMiniMapDisplayTiles = new List<MiniMapDisplayTile>();

    public GameObject myScroll;
    public TextMeshProUGUI myScrollText;

    public bool isDoorActive;
    public string doorString;

    /// <summary>
    /// Needs entries named left, right, up, down, upleft, upright, downleft and downright. A
    /// missing name makes GetWall return null, and the isActive checks below then throw.
    /// </summary>
    public void Process()
    {
        MiniMapWall mWall_left = GetWall("left");
        MiniMapWall mWall_right = GetWall("right");
        MiniMapWall mWall_up = GetWall("up");
        MiniMapWall mWall_down = GetWall("down");

        MiniMapWall mWall_upleft = GetWall("upleft");
        MiniMapWall mWall_upright = GetWall("upright");
        MiniMapWall mWall_downleft = GetWall("downleft");
        MiniMapWall mWall_downright = GetWall("downright");

        //process wall variables..
        if(mWall_left.isActive && mWall_up.isActive)
        {
            mWall_up.isActive = false;
            mWall_left.isActive = false;
            mWall_upleft.isActive = true;
        }
        // Pairs are tested in order, so a wall that is merged once can't be merged again. With
        // left, up and right all active, left+up becomes upleft and clears up, so right stays a
        // straight wall.
        if(mWall_right.isActive && mWall_up.isActive)
        {
            mWall_up.isActive = false;
            mWall_right.isActive = false;
            mWall_upright.isActive = true;
        }
        if(mWall_left.isActive && mWall_down.isActive)
        {
            mWall_left.isActive = false;
            mWall_down.isActive = false;
            mWall_downleft.isActive = true;
        }
        if(mWall_right.isActive && mWall_down.isActive)
        {
            mWall_right.isActive = false;
            mWall_down.isActive = false;
            mWall_downright.isActive = true;
        }

        foreach (MiniMapWall mWall in allMiniMapWalls)
        {
            if(mWall.isActive)
            {
                // An active wall must have at least one object. This branch only switches the
                // chosen variant on, so the other variants keep their current state.
                mWall.allWalls[Random.Range(0,mWall.allWalls.Count)].SetActive(mWall.isActive);
            }

            else
            {
                foreach (GameObject mWallObj in mWall.allWalls)
                {
                    mWallObj.SetActive(false);
                }
            }
        }

        
    }

    /// <summary>
    /// Linear search by exact name. If names repeat, the last match wins; if none match, it returns
    /// null.
    /// </summary>
    MiniMapWall GetWall(string _name)
    {
        MiniMapWall _targWall = null;

        foreach (MiniMapWall mWall in allMiniMapWalls)
        {
            if(mWall.wallDirectionName == _name)
            {
                _targWall = mWall;
            }
        }

        return(_targWall);
    }
}
