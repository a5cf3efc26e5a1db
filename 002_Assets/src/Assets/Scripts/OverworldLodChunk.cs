/*
 * Turns on one level-of-detail object for a chunk, chosen by the red channel of a height colour.
 * Start turns off every LOD object, so a level that SetupLOD turns on stays visible only if
 * SetupLOD runs after Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class OverworldLodChunk : MonoBehaviour
{
    [System.Serializable]
    public class LodLookup
    {
        public string lodName;
        public GameObject lodObj;
        public float rVal;
    }
    public List<LodLookup> allLodLooksups = new List<LodLookup>();

    public int myLod;

    public Color savedHeightLookup;

    private void Start()
    {
        foreach (LodLookup tempLookup in allLodLooksups)
        {
            tempLookup.lodObj.SetActive(false);
        }
    }

    public void ShowVisuals(bool _doesShow)
    {
        allLodLooksups[myLod].lodObj.SetActive(_doesShow);


    }

    public void SetupLOD(Color _height)
    {
        int tempCount = 0;
        savedHeightLookup = _height;
        foreach (LodLookup tempLookup in allLodLooksups)
        {
            // Exact float comparison: a red value of 0.5 gives 127.5 and matches only an rVal of
            // 127.5. With no match, myLod keeps its earlier value.
            if(savedHeightLookup.r*255 == tempLookup.rVal)
            {
                myLod = tempCount;
                break;
            }

            tempCount++;
        }

        allLodLooksups[myLod].lodObj.SetActive(true);
    }

}
