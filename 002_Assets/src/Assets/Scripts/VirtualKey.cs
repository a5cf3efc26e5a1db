/*
 * Animates one key of a 3D virtual keyboard and turns on walls along its edges. Each frame the key
 * mesh eases toward targetPos plus activePos plus additionalPos. isActive raises the key 0.4 along
 * z, and Push moves targetPos to 0.7 for 0.03 seconds to show a press. ProcessWalls turns on
 * blocker walls chosen by positionType.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class VirtualKey : MonoBehaviour
{
    public string myChar;

    public GameObject myMesh;
    public GameObject mySubMesh;
    public VirtualKeyboard myVirtualKeyboard;    
    public TextMeshPro myText;

    public Vector3 targetPos;
    public Vector3 basePos;

    public bool isEnter;

    public GameObject reCenterNode;

    public bool isScattering;
    public Vector3 scatterPos;

    public bool isActive;
    public Vector3 activePos;

    public Renderer myRend;
    public float activeGlow;

    public Vector3 additionalPos;

    public int xPos;
    public int yPos;


    public string positionType;


    public List<GameObject> allBlockerWalls = new List<GameObject>();

    public GameObject myMinijoyMount;


    private void Update()
    {
        // activePos is refreshed after this lerp, so a change to isActive moves the key starting
        // on the next frame.
        myMesh.transform.localPosition = Vector3.Lerp(myMesh.transform.localPosition, targetPos + activePos + additionalPos, Time.deltaTime * 22);

        if (isActive)
        {
            activePos = new Vector3(0, 0, 0.4f);
            activeGlow = 1;
        }
        else
        {
            activePos = Vector3.zero;
            activeGlow = 0.2f;
        }
    }
    public void Push()
    {
        StartCoroutine("PushDelayed");
    }
    private IEnumerator PushDelayed()
    {
        targetPos = new Vector3(0, 0, 0.7f);

        yield return new WaitForSeconds(0.03f);

        targetPos = new Vector3(0, 0, 0f);
    }

    /// <summary>
    /// Wall indices as used here are 0 top, 1 bottom, 2 left, 3 right and 4 the cap; "rightcap"
    /// needs five entries in allBlockerWalls. Any other positionType turns on no walls, and walls
    /// are only ever turned on here, never off.
    /// </summary>
    public void ProcessWalls()
    {
        if (positionType == "top")
            allBlockerWalls[0].SetActive(true);
        if (positionType == "bottom")
            allBlockerWalls[1].SetActive(true);
        if (positionType == "topleft")
        {
            allBlockerWalls[0].SetActive(true);
            allBlockerWalls[2].SetActive(true);
        }
        if (positionType == "topright")
        {
            allBlockerWalls[0].SetActive(true);
            allBlockerWalls[3].SetActive(true);
        }
        if (positionType == "bottomleft")
        {
            allBlockerWalls[1].SetActive(true);
            allBlockerWalls[2].SetActive(true);
        }
        if (positionType == "bottomright")
        {
            allBlockerWalls[1].SetActive(true);
            allBlockerWalls[3].SetActive(true);
        }
        if (positionType == "middleleft")
            allBlockerWalls[2].SetActive(true);
        if (positionType == "middleright")
            allBlockerWalls[3].SetActive(true);

        if (positionType == "rightcap")
        {
            allBlockerWalls[4].SetActive(true);
            allBlockerWalls[3].SetActive(true);
        }
    }
}
