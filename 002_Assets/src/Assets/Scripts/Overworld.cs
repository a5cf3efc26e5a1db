/*
 * Drives the overworld map, a set of discs that each hold location nodes, with one disc and one
 * node selected at a time. LoadNamesAndLinks fills node names from the save manager's warp lists,
 * and RevealLocation and RevealLocationText mark nodes as discovered and then save. MoveLocation
 * moves the selection across discs and heights, skipping nodes that are hidden or not yet
 * revealed; ShowAll opens or closes the map and reruns MoveLocation so node scales match the
 * selection. CastLocation chooses a revealed node and SpawnWarp places a warp in front of the
 * camera; WarpToLocation then runs DelayedWarp, which loads the target map over about 2.4 seconds
 * of timed effect changes.
 */
using Rewired;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static SaveManager;

public class Overworld : MonoBehaviour
{
    public GameManager myGameManager;
    /// <summary>
    /// Discs in index order; MoveLocation keeps the selected index between 1 and Count - 1, so the
    /// disc at index 0 is never selected.
    /// </summary>
    public List<OverworldDisc> allDiscs = new List<OverworldDisc>();
    public List<GameObject> allNextIcons = new List<GameObject>();
    /// <summary>
    /// Filled once in Start from every Texture2D under the MapFiles resources folder; SpawnWarp
    /// matches these by name against a node's mapLoadName.
    /// </summary>
    public List<Texture> allWarpLookThrough = new List<Texture>();
    public List<WarpObject> allWarps = new List<WarpObject>();

    [Header("Discs")]
    public OverworldDisc currentDisc;
    public OverworldNode currentDetailNode;


    [Header("Variables")]
    public GameObject nodeConnectorPrefab;
    public GameObject overworldTextPrefab;
    public GameObject overworldCanvasContainer;
    /// <summary>
    /// Index into allDiscs for currentDisc; it changes only in MoveLocation, which clamps it after
    /// any disc switch.
    /// </summary>
    int currDisc;
    public bool isActive;
    public bool isDetail;
    public Vector3 activeRot;
    public Vector3 inactiveRot;
    public Vector3 detailRot;
    public float topTextOffsetLerp;
    public float activeRotational;
    public float inactiveRotational;
    float locationTextScale;
    float cmOffset;
    public bool allowSwapping;
    /// <summary>
    /// Position in currentDisc.allLocationNodes of the highlighted node, which MoveLocation also
    /// stores as currentDetailNode.
    /// </summary>
    public int currentHeightOnMap;

    [Header("Warps")]
    public GameObject parentContainer;
    public GameObject warpPrefab;
    public WarpObject currentWarp;
    public GameObject nextMapIcon;
    public GameObject leftArrow;
    public GameObject rightArrow;
    public MiniJoypad leftArrowJoy;
    public MiniJoypad rightArrowJoy;
    public bool allowForceWarp;

    private void Start()
    {
        isActive = false;
        LoadLookThroughs();
        ShowAll(false);
    }
    /// <summary>
    /// Each connector and next-icon object is collected before the lists are cleared and destroyed
    /// afterwards, so no list is left holding an object that is being destroyed.
    /// </summary>
    public void LoadNamesAndLinks()
    {

        List<GameObject> allObjectsToDestroy = new List<GameObject>();

        foreach (OverworldDisc tempDisc in allDiscs)
        {
            foreach (OverworldNode tempLocation in tempDisc.allLocationNodes)
            {
                foreach (OverworldConnector tempThrough in tempLocation.allConnectors)
                {
                    allObjectsToDestroy.Add(tempThrough.gameObject);
                }
            }
        }

        foreach (GameObject tempIcon in allNextIcons)
        {
            allObjectsToDestroy.Add(tempIcon);
        }

        foreach (OverworldDisc tempDisc in allDiscs)
        {
            foreach (OverworldNode tempLocation in tempDisc.allLocationNodes)
            {
                tempLocation.allConnectors.Clear();
            }
        }

        allNextIcons.Clear();

        foreach (GameObject tempObj in allObjectsToDestroy)
        {
            Destroy(tempObj);
        }

        foreach (OverworldDisc tempDisc in allDiscs)
        {
            foreach (OverworldNode tempNode in tempDisc.allLocationNodes)
            {
                // All warp lists are scanned without stopping, so if two entries share a base name
                // the last one sets the node's names.
                foreach (SaveManager.WarpList tempList in myGameManager.mySaveManager.allWarpLists)
                {
                    //Assign Name
                    if (tempList.baseWarpName == tempNode.myBaseName)
                    {
                        tempNode.myLocationName = tempList.warpName;
                        tempNode.locationNameNormal = tempList.locationText;
                        tempNode.locationNameHeader = tempList.locationHeaderText;
                    }
                }

                // If several nodes are marked as start nodes, the last one found becomes
                // currentDetailNode.
                if (tempNode.isStartNode)
                {
                    currentDetailNode = tempNode;
                }

                if (tempNode.isEditorOnly)
                {
                    tempNode.gameObject.SetActive(false);
                }
            }
        }

        ShowAll(false);
    }
    /// <summary>
    /// A break leaves only the inner loop, so every disc is still scanned and the last disc
    /// containing a node with this name decides the result. A hidden match, or no match at all,
    /// gives false.
    /// </summary>
    public bool hasRevealedLocation(string _mapName)
    {
        bool doesReveal = false;
        foreach (OverworldDisc tempDisc in allDiscs)
        {
            foreach (OverworldNode tempLocation in tempDisc.allLocationNodes)
            {
                if (_mapName == tempLocation.myBaseName)
                {

                    if (tempLocation.isHidden == false)
                    {
                        if (tempLocation.hasRevealed)
                        {
                            doesReveal = true;
                            break;
                        }
                        else
                        {
                            doesReveal = false;
                            break;
                        }
                    }

                    doesReveal = false;
                    break;
                }
            }
        }
        return doesReveal;
    }

    /// <summary>
    /// Returns an empty string when no node has this base name; as in hasRevealedLocation, a match
    /// on a later disc replaces an earlier one.
    /// </summary>
    public string ReturnLocationTranslatedName(string _mapName)
    {
        string locationTranslatedName = "";
        foreach (OverworldDisc tempDisc in allDiscs)
        {
            foreach (OverworldNode tempLocation in tempDisc.allLocationNodes)
            {
                if (_mapName == tempLocation.myBaseName)
                {
                    locationTranslatedName = tempLocation.myLocationName;
                    break;
                }
            }
        }

        return locationTranslatedName;
    }

    /// <summary>
    /// tempVisualOffset stays 0, so the node at index _currentHeightOnMap is checked. An index past
    /// the end, or a hidden node, gives false.
    /// </summary>
    public bool CheckLocationForReveal(int _currentHeightOnMap)
    {
        bool hasRev = false;
        int tempCount = 0;
        int tempVisualOffset = 0;

        foreach (OverworldNode tempLocation in currentDisc.allLocationNodes)
        {
            if (tempCount == _currentHeightOnMap + tempVisualOffset)
            {
                if (tempLocation.isHidden == false)
                {
                    hasRev = tempLocation.hasRevealed;
                    break;
                }
            }

            tempCount++;
        }

        return hasRev;
    }

    /// <summary>
    /// _direction is "left", "right", "up", "down" or "snap"; any other string, such as the ""
    /// passed by ShowAll, leaves disc and height unchanged and only reapplies the highlight scales.
    /// Example: with currDisc 2, "left" checks disc 1, and if that disc has a revealed visible node
    /// the selection moves to disc 1 and searches downward from height 0, because targHeight is
    /// still 0 for a disc switch.
    /// </summary>
    public void MoveLocation(string _direction, int _snapID)
    {
        bool adjustHeight = false;
        int targHeight = 0;

        int tempCurrDisc = currDisc;
        bool doDiscSwitch = false;

        if (_direction == "left")
        {
            tempCurrDisc -= 1;
            doDiscSwitch = true;
        }
        if (_direction == "right")
        {
            tempCurrDisc += 1;
            doDiscSwitch = true;
        }
        if (_direction == "up")
        {
            targHeight = currentHeightOnMap - 1;
            adjustHeight = true;
        }
        if (_direction == "down")
        {
            targHeight = currentHeightOnMap + 1;
            adjustHeight = true;
        }
        if (_direction == "snap")
        {
            currentHeightOnMap = _snapID;
            targHeight = currentHeightOnMap;
            adjustHeight = true;
        }

        bool hasCollided = false;
        if (doDiscSwitch)
        {
            // A switch happens only when the target disc has at least one revealed, visible node;
            // an index outside allDiscs finds no disc and returns false.
            hasCollided = DetectIfMapReveals(tempCurrDisc);

            myGameManager.myAudioManager.PlayPoolAudio("uiMapPaperPool");
        }
        if (hasCollided)
        {
            currDisc = tempCurrDisc;
            _direction = "down";
            adjustHeight = true;
            myGameManager.myAudioManager.PlayPoolAudio("uiMapPaperPool");
        }

        // Clamping comes after the switch, so a switch to disc 0 is raised to 1 here.
        if (currDisc > allDiscs.Count - 1)
        {
            currDisc = allDiscs.Count - 1;
        }
        if (currDisc < 1)
        {
            currDisc = 1;
        }

        currentDisc = allDiscs[currDisc];

        int tempCount = 0;
        bool hasNearest = false;
        int nearestID = currentHeightOnMap;

        if (adjustHeight)
        {
            // Picks the first revealed, visible node at or below targHeight. If none is found,
            // nearestID keeps the old height, which can be past the end of a smaller disc, and
            // then no node is highlighted.
            if (_direction == "down")
            {
                for (int i = targHeight; i < currentDisc.allLocationNodes.Count; ++i)
                {
                    if (CheckLocationForReveal(i) == true)
                    {
                        nearestID = i;
                        // Arrows are collapsed to zero scale here; Update grows them back to 0.15
                        // while the map is active.
                        leftArrow.transform.localScale = Vector3.zero;
                        rightArrow.transform.localScale = Vector3.zero;

                        break;
                    }
                }
            }
            if (_direction == "up")
            {
                // Searches toward index 0 for the nearest revealed, visible node above the current
                // one; if none is found, the height stays where it was.
                for (int i = targHeight; i > -1; --i)
                {
                    if (CheckLocationForReveal(i) == true)
                    {
                        nearestID = i;
                        break;
                    }
                }
            }

            currentHeightOnMap = nearestID;
        }

        //Set all the nodes to the correct scales and colours
        if (hasNearest == false)
        {
            foreach (OverworldNode tempLocation in currentDisc.allLocationNodes)
            {
                // The selected node is drawn at 1.3 and every other node on the disc at 0.65, so a
                // node's 0.7 scale set by ShowAll is replaced on the current disc.
                if (tempCount == currentHeightOnMap)
                {
                    tempLocation.targetScale = Vector3.one * 1.3f;
                    tempLocation.textColor = Color.black;
                    currentDetailNode = tempLocation;
                }
                else
                {
                    tempLocation.targetScale = Vector3.one * 0.65f;
                    tempLocation.textColor = Color.black;
                }
                tempCount++;
            }
        }

        UpdateLeftRightUI();
    }


    /// <summary>
    /// Each arrow shows only while the map is active and the neighbouring disc has a revealed,
    /// visible node; indexes outside allDiscs hide that arrow.
    /// </summary>
    void UpdateLeftRightUI()
    {
        bool doLeftReveal = DetectIfMapReveals(currDisc-1);
        bool doRightReveal = DetectIfMapReveals(currDisc + 1);

        if (isActive)
        {
            leftArrow.SetActive(doLeftReveal);
            rightArrow.SetActive(doRightReveal);
        }
        else
        {
            leftArrow.SetActive(false);
            rightArrow.SetActive(false);
        }
    }

    bool DetectIfMapReveals(int _targDisc)
    {
        bool doesReveal = false;

        int tempDisk = 0;
        foreach (OverworldDisc tempDisc in allDiscs)
        {
            if(_targDisc == tempDisk)
            {
                foreach (OverworldNode tempLocation in tempDisc.allLocationNodes)
                {
                    if (tempLocation.hasRevealed == true && tempLocation.isHidden == false)
                    {
                        doesReveal = true;
                        break;
                    }
                }
            }
            tempDisk++;
        }

        return doesReveal;
    }

    void LoadLookThroughs()
    {
        Texture2D[] tempTex = Resources.LoadAll<Texture2D>("MapFiles") as Texture2D[];
        for (int i = 0; i < tempTex.Length; i++)
        {
            allWarpLookThrough.Add(tempTex[i]);
        }
    }

    /// <summary>
    /// Names are compared without regard to case, and the node must already be revealed. In demo
    /// mode the node must also allow demo warping. The map closes only if a warp was spawned.
    /// </summary>
    public void CastLocation(string _castLocation)
    {
        isActive = false;

        bool isRevealed = false;

        foreach (OverworldDisc tempDisc in allDiscs)
        {
            foreach (OverworldNode tempLocation in tempDisc.allLocationNodes)
            {
                if (tempLocation.myBaseName.ToLower() == _castLocation.ToLower())
                {
                    if (tempLocation.hasRevealed == true)
                    {
                        if((myGameManager.myTestBot.isInDemoMode == true && tempLocation.allowsDemoWarping == true) || myGameManager.myTestBot.isInDemoMode == false)
                        {
                            isRevealed = true;
                            SpawnWarp(tempLocation, myGameManager.myCurrentMapPiece, myGameManager.lookDirection);
                            break;
                        }
                    }
                }
            }
        }
        if (isRevealed)
        {
            ShowAll(false);
        }
    }

    /// <summary>
    /// Only the first matching node is changed, because hasReveal blocks matches on later discs. A
    /// node that is already revealed and hidden can be revealed again here to change its hidden
    /// state. The game saves only when a node changed.
    /// </summary>
    public void RevealLocation(string _locationName, bool _doesShowTitle, bool _isHidden)
    {
        bool hasReveal = false;
        foreach (OverworldDisc tempDisc in allDiscs)
        {
            foreach (OverworldNode tempLocation in tempDisc.allLocationNodes)
            {
                if (tempLocation.myBaseName.ToLower() == _locationName.ToLower())
                {
                    if (hasReveal == false)
                    {
                        if (tempLocation.hasRevealed == false || (tempLocation.hasRevealed == true && tempLocation.isHidden == true))
                        {
                            tempLocation.isHidden = _isHidden;

                            tempLocation.hasRevealed = true;

                            if (_doesShowTitle)
                            {
                                // A title reveal always adds the collectable, but the location
                                // text is shown only when the node ends up visible.
                                myGameManager.myInventory.AddCollectable(tempLocation.myBaseName.ToLower());
                                if (tempLocation.isHidden == false)
                                {
                                    RevealLocationText(_locationName);
                                }
                            }

                            hasReveal = true;

                            break;
                        }
                    }
                }
            }
        }

        if (hasReveal)
        {
            myGameManager.mySaveManager.SaveGameplay();
        }
    }

    /// <summary>
    /// The location text is looked up and shown for the first matching node on each disc. A save
    /// follows when the matched node is hidden or not yet revealed, and does not follow when it is
    /// revealed and visible.
    /// </summary>
    public void RevealLocationText(string _locationName)
    {
        bool hasReveal = false;
        foreach (OverworldDisc tempDisc in allDiscs)
        {
            foreach (OverworldNode tempLocation in tempDisc.allLocationNodes)
            {
                if (tempLocation.myBaseName.ToLower() == _locationName.ToLower())
                {
                    string tempMapNameT = myGameManager.mySaveManager.ReturnLookup("word", tempLocation.locationNameNormal);
                    string tempMapNameH = myGameManager.mySaveManager.ReturnLookup("word", tempLocation.locationNameHeader);
                    myGameManager.myTextManager.ShowNewLocationText(tempMapNameT, tempMapNameH, false);

                    if (tempLocation.hasRevealed == true)
                    {
                        if (tempLocation.isHidden == true)
                        {
                            hasReveal = true;
                            break;
                        }

                        break;
                    }

                    hasReveal = true;

                    break;
                }
            }
        }

        if (hasReveal)
        {
            myGameManager.mySaveManager.SaveGameplay();
        }
    }


    /// <summary>
    /// _show true turns on all discs, all connectors and a 0.7 node scale; false keeps only
    /// currentDisc active and hides every connector. Both paths set isDetail, reset
    /// activeRotational to -10 and mirror _show into block1234.
    /// </summary>
    public void ShowAll(bool _show)
    {

        activeRotational = -10;

        myGameManager.block1234 = _show;

        leftArrow.SetActive(false);
        rightArrow.SetActive(false);

        foreach (OverworldDisc tempDisc in allDiscs)
        {
            if (_show)
            {
                tempDisc.gameObject.SetActive(true);
            }
            else
            {
                if (tempDisc == currentDisc)
                {
                    tempDisc.gameObject.SetActive(true);
                }
                else
                {
                    tempDisc.gameObject.SetActive(false);
                }
            }

            foreach (OverworldNode tempNode in tempDisc.allLocationNodes)
            {
                foreach (OverworldConnector tempLine in tempNode.allConnectors)
                {
                    tempLine.gameObject.SetActive(false);
                }
            }
        }
        isDetail = true;

        if (_show)
        {
            leftArrow.transform.localScale = Vector3.zero;
            rightArrow.transform.localScale = Vector3.zero;
            myGameManager.myToolTip.SetTooltipState("map");
            myGameManager.myAudioManager.PlayPoolAudio("uiMapPaperPool");
            foreach (OverworldDisc tempDisc in allDiscs)
            {
                foreach (OverworldNode tempNode in tempDisc.allLocationNodes)
                {
                    foreach (OverworldConnector tempLine in tempNode.allConnectors)
                    {
                        tempLine.gameObject.SetActive(true);
                    }

                    tempNode.targetScale = Vector3.one * 0.7f;
                }

            }
        }

        // An empty direction moves nothing; this call only reapplies the current disc's highlight
        // scales and refreshes the arrows.
        MoveLocation("", 0);
        UpdateLeftRightUI();

    }

    private void Update()
    {
        if (isActive == true)
        {
            // Lerping with Time.deltaTime times a constant gives a frame-rate-dependent ease
            // toward the target and never quite reaches it.
            activeRotational += Time.deltaTime * 8;
            leftArrow.transform.localScale = Vector3.Lerp(leftArrow.transform.localScale, Vector3.one * 0.15f, Time.deltaTime * 12);
            rightArrow.transform.localScale = Vector3.Lerp(rightArrow.transform.localScale, Vector3.one * 0.15f, Time.deltaTime * 12);

            parentContainer.transform.localScale = Vector3.Lerp(parentContainer.transform.localScale, Vector3.one, Time.deltaTime * 3);
            parentContainer.transform.localPosition = Vector3.Lerp(parentContainer.transform.localPosition, new Vector3(0, 0, 0), Time.deltaTime * 5);
        }
        else
        {
            // The text offset is 5 while the crypt master, an enemy, fishing or the edit manager
            // is active, and 0.3 otherwise.
            if(myGameManager.myCryptMaster.isCryptMasterActivated == true || myGameManager.currentlyLoadedEnemy != null || myGameManager.myMiniGameManager.isFishing == true || myGameManager.myEditManager.isActive == true)
            {
                cmOffset = 5;
            }
            else
            {
                cmOffset = 0.3f;
            }

            // With a factor of deltaTime * 80, a frame of about 1/60 s gives t of about 1.33,
            // which Mathf.Lerp clamps to 1, so at normal frame rates the offset snaps to cmOffset.
            topTextOffsetLerp = Mathf.Lerp(topTextOffsetLerp, cmOffset, Time.deltaTime * 80);


            foreach (OverworldDisc tempDisc in allDiscs)
            {
                if (tempDisc.isActive)
                {
                    // While the map is closed, discs flagged active aim 100 units above the
                    // container and are switched off once they are within 1 unit of that point.
                    tempDisc.targPos = parentContainer.transform.position + new Vector3(0, 100, 0);
                    if (Vector3.Distance(tempDisc.transform.position, tempDisc.targPos) < 1)
                    {
                        tempDisc.gameObject.SetActive(false);
                    }
                    else
                    {
                        tempDisc.gameObject.SetActive(true);
                    }
                }
                else
                {
                    tempDisc.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Does nothing when _targMapPiece is null. The warp goes 8 units ahead of the camera at camera
    /// height, above the map piece's standing node, and starts at zero scale with isGrowing set. If
    /// no texture name matches the node's mapLoadName, myWarpCenterTex is not assigned.
    /// </summary>
    public void SpawnWarp(OverworldNode _targetNode, MapPiece _targMapPiece, int _spawnDir)
    {

        if (_targMapPiece)
        {
            myGameManager.ClearAllWarps();
            myGameManager.mySaveManager.AddExternalFlags("warping", 0, true, "Y");
            GameObject warpObject = Instantiate(warpPrefab.gameObject) as GameObject;
            WarpObject tempWarpObj = warpObject.GetComponent<WarpObject>();
            warpObject.transform.position = new Vector3(_targMapPiece.standingNode.transform.position.x, myGameManager.myCameraObj.transform.position.y, _targMapPiece.standingNode.transform.position.z) + (myGameManager.myCameraObj.transform.forward * 8);
            warpObject.transform.rotation = myGameManager.myCameraObj.transform.rotation;
            warpObject.transform.localScale = Vector3.zero;
            foreach (Texture2D tempTex in allWarpLookThrough)
            {
                if (tempTex.name.ToLower() == _targetNode.mapLoadName.ToLower())
                {
                    tempWarpObj.myWarpCenterTex = tempTex;
                    break;
                }
            }

            tempWarpObj.myMapPiece = _targMapPiece;
            tempWarpObj.spawnDir = _spawnDir;
            tempWarpObj.myOverworldNode = _targetNode;
            tempWarpObj.isGrowing = true;
            tempWarpObj.isActualWarp = true;
            tempWarpObj.myGameManager = myGameManager;
            allWarps.Add(tempWarpObj);
            currentWarp = tempWarpObj;
            myGameManager.ActivateVeil(0.05f, 0.05f);
            tempWarpObj.Process();
        }
    }


    /// <summary>
    /// isMovingToWarp blocks repeat calls until DelayedWarp clears it about 0.3 s later; nothing
    /// happens unless a warp has been spawned.
    /// </summary>
    public void WarpToLocation(OverworldNode _targetNode)
    {
        if (myGameManager.isMovingToWarp == false)
        {

            if (currentWarp)
            {
                myGameManager.isMovingToWarp = true;

                StartCoroutine(DelayedWarp(_targetNode, _targetNode.isHidden));
            }
        }
    }
    /// <summary>
    /// isHidden is the node's hidden state at call time, so the reveal after loading uses that
    /// value. Timeline: setup, map load at 0.2 s, isMovingToWarp cleared at 0.3 s, map deactivated
    /// at 0.5 s, hidden reveal and state restore at 1.9 s, radial effect off at 2.4 s.
    /// </summary>
    IEnumerator DelayedWarp(OverworldNode _targetNode, bool isHidden)
    {
        myGameManager.myWorldManager.AddPersistentAudio();
        myGameManager.mapLoadPosition = _targetNode.mapWarpLocation;
        // Example: an actualMoveSpeed of 100 gives 5 * (1.0 + 0.5) = 7.5.
        myGameManager.warpMoveOffset = 5 * ((myGameManager.mySaveManager.actualMoveSpeed / 100f) + 0.5f);
        myGameManager.doesFadeToBlack = false;
        myGameManager.blockLookTarget = true;
        currentWarp.isActive = true;
        myGameManager.myAudioManager.overlayTrackVolume = 0;
        myGameManager.myTextManager.isScrollOpen = false;
        myGameManager.coverDoorBlackLerpOut = false;
        yield return new WaitForSeconds(0.2f);

        if (_targetNode.loadOnMapStarPos == true)
        {
            myGameManager.loadingMapAtPosition = false;
            myGameManager.forceLoadOnStartZone = true;
        }
        else
        {
            myGameManager.loadingMapAtPosition = true;
            myGameManager.forceLoadOnStartZone = false;
        }

        myGameManager.addFisheyeIntensity = 0.5f;
        myGameManager.fisheyeIntensity = 0.5f;
        myGameManager.radialIntensity = 0.25f;

        myGameManager.mySaveManager.WarpReset();

        myGameManager.LoadSpecificMap(_targetNode.mapLoadName.ToLower(), false, 22);

        myGameManager.myAudioManager.PlayPoolOrGeneric("warp01");

        myGameManager.addFisheyeIntensity = 0.5f;
        myGameManager.fisheyeIntensity = 0.5f;
        myGameManager.radialIntensity = 0.25f;

        yield return new WaitForSeconds(0.1f);
        myGameManager.addFisheyeIntensity = 1.0f;
        myGameManager.isMovingToWarp = false;

        yield return new WaitForSeconds(0.2f);
        isActive = false;


        yield return new WaitForSeconds(1.4f);

        // A node reached while hidden becomes revealed and visible on arrival, unless it is
        // editor-only.
        if (isHidden == true && _targetNode.isEditorOnly == false)
        {
            myGameManager.myInventory.AddCollectable(_targetNode.myBaseName.ToLower());
            RevealLocationText(_targetNode.myBaseName);
            _targetNode.isHidden = false;
            _targetNode.hasRevealed = true;
        }

        currentWarp.isActive = false;
        myGameManager.blockLookTarget = false;
        myGameManager.warpMoveOffset = 5 * ((myGameManager.mySaveManager.actualMoveSpeed / 100f) + 0.5f);
        myGameManager.isWarping = false;

        myGameManager.addFisheyeIntensity = 0.0f;
        myGameManager.fisheyeIntensity = 0.5f;

        myGameManager.isCameraBlurring = false;

        if (myGameManager.currentLevelFile)
        {
            myGameManager.myWorldManager.SetMacroMap(myGameManager.currentLevelFile.levelName);
        }

        yield return new WaitForSeconds(0.5f);
        myGameManager.radialIntensity = 0.0f;
    }
}
