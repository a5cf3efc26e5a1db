/*
 * Runs an in-game level editor. GenerateActiveLevel copies the game manager's current level into
 * currentLevelFile, then PopulatingOptions fills the indexed panels in allEditButtons from the
 * node under the player and from level-wide settings. ProcessEvent writes panel edits back to that
 * copy using the same panel and field index layout, so both methods must stay in step. Each frame
 * Update handles hotkeys and raycasts the palette of tile and wall previews built by
 * ProcessMapPieces and ProcessMapWalls; a click writes the chosen tile or wall name onto the
 * current node. Nodes are found by matching the current map piece's x and y in
 * currentLevelFile.allLevelNodes, so no node edit happens until a copy exists.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;
public class EditManager : MonoBehaviour
{
    /// <summary>
    /// Palette entries created by ProcessMapPieces (tiles, actionType 0) and ProcessMapWalls
    /// (walls, actionType 1). Hover, click, selection, current-tile marking and display-group
    /// filtering all walk this list.
    /// </summary>
    public List<EditorClicakble> allClickables = new List<EditorClicakble>();
    /// <summary>
    /// Quest display entries. UpdateMapPosition destroys their GameObjects and empties this list.
    /// </summary>
    public List<ClickableQuestDisplay> allQuestDisplay = new List<ClickableQuestDisplay>();
    /// <summary>
    /// Suggestions handed to myScriptHelper on right-click when the focused input field is named
    /// "raw" (currentInputType 1).
    /// </summary>
    public List<string> allRawScriptHelpers = new List<string>();
    /// <summary>
    /// Suggestions handed to myScriptHelper on right-click for any other focused input field
    /// (currentInputType 0).
    /// </summary>
    public List<string> allFlagScriptHelpers = new List<string>();
    /// <summary>
    /// Panels addressed by fixed position: 0 top text, 1 enemy, 2 NPC, 3 crypt scripts, 8 world
    /// words, 11 raw script, 23 audio, and others. PopulatingOptions and ProcessEvent both depend
    /// on this order, so reordering it in the inspector sends values to the wrong fields.
    /// </summary>
    public List<EditorCommitButton> allEditButtons = new List<EditorCommitButton>();
    public GameManager myGameManager;
    public ScriptHelper myScriptHelper;
    public GameObject myEditPanel;
    public Canvas editCanvas;
    /// <summary>
    /// True while the edit panel is open. It also sets the near clip plane in Update and turns off
    /// the outline effect.
    /// </summary>
    public bool isActive;
    public GameObject myWallPieceStartNode;
    public GameObject myMapPieceTab;
    public GameObject myWallPieceTab;
    public GameObject myClickablePrefab;
    public GameObject mapPieceStartNode;
    public TextMeshProUGUI myMouseOver;
    public GameObject questContainer;
    public GameObject questTextPrefab;
    public GameObject questStartZone;
    /// <summary>
    /// The editable copy built by GenerateActiveLevel and parented under this object. It is
    /// separate from myGameManager.currentLevelFile, which is the level it was copied from.
    /// </summary>
    public LevelFile currentLevelFile;
    public LevelNode levelNodePrefab;
    /// <summary>
    /// Input field last registered by SetCurrentInput; right-click opens the script helper for it.
    /// </summary>
    public TMP_InputField currentInput;
    /// <summary>
    /// 1 when currentInput is named "raw", otherwise 0. Update uses it to pick the raw or flag
    /// suggestion list.
    /// </summary>
    public int currentInputType;
    public int saveXPos;
    public int saveYPos;
    public int saveDir;
    /// <summary>
    /// Objects switched off while GrabScreenshot renders the level and switched back on afterwards.
    /// </summary>
    public List<GameObject> allHideObjects = new List<GameObject>();
    public Vector3 hoverOffset;
    /// <summary>
    /// Shows "x-y-z-direction-levelname" for the current map piece, refreshed every frame in
    /// Update.
    /// </summary>
    public TextMeshProUGUI myDetails;
    void Start()
    {
        // The test bot's forceEditorOnLoad sets the starting state. Start shows or hides
        // myEditPanel only; editCanvas keeps its scene state until TogglePanel runs.
        isActive = myGameManager.myTestBot.forceEditorOnLoad;
        myEditPanel.SetActive(isActive);
        // The outline effect is on when the editor is closed and off when it is open, the same
        // rule TogglePanel follows.
        myGameManager.myBeautify.outline = !isActive;
    }
    public void GrabScreenshot()
    {
        print("WARNING: PRINTING SCREENSHOT FOR LEVEL!");
        // Every object in allHideObjects is hidden before the render. Every one is set active
        // again afterwards, including any that were inactive beforehand.
        int i;
        for (i = 0; i < allHideObjects.Count; i++)
        {
            allHideObjects[i].gameObject.SetActive(false);
        }
        // The PNG is named after the game manager's current level, not the copy held in
        // currentLevelFile.
        RenderWorldTexture(myGameManager.currentLevelFile.name);
        for (i = 0; i < allHideObjects.Count; i++)
        {
            allHideObjects[i].gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Fills every panel from the node at the current map piece's x and y in the editable copy and
    /// from the copy's level-wide settings. It does nothing when no copy exists.
    /// GenerateActiveLevel, TogglePanel (on opening) and UpdateMapPosition call it.
    /// </summary>
    private void PopulatingOptions(){
        if(currentLevelFile != null){
            LevelNode currNode = getNodePosition(myGameManager.myCurrentMapPiece.xPos,myGameManager.myCurrentMapPiece.yPos);
            allEditButtons[0].allTextFields[0].text = currNode.textLine;
            allEditButtons[0].allTextFields[1].text = currNode.manaCost.ToString();
            // Each flag list is expected to hold one saveFlags whose allFlags has two strings, the
            // shape ProcessEvent writes. Any other count shows both flag fields empty rather than
            // a partial pair.
            if(currNode.allTopTextFlags.Count == 1){
                allEditButtons[0].allTextFields[2].text = currNode.allTopTextFlags[0].allFlags[0];
                allEditButtons[0].allTextFields[3].text = currNode.allTopTextFlags[0].allFlags[1];
            }else{
                allEditButtons[0].allTextFields[2].text = "";
                allEditButtons[0].allTextFields[3].text = "";
            }
            allEditButtons[0].myToggles[0].isOn = currNode.onlyShowTextNorth;
            allEditButtons[0].myToggles[1].isOn = currNode.onlyShowTextSouth;
            allEditButtons[0].myToggles[2].isOn = currNode.onlyShowTextEast;
            allEditButtons[0].myToggles[3].isOn = currNode.onlyShowTextWest;
            allEditButtons[1].allTextFields[0].text = currNode.enemyName;
            allEditButtons[1].allTextFields[1].text = currNode.enemyDisplayName;
            allEditButtons[1].myToggles[0].isOn = currNode.blocksEnemyRespawn;
            allEditButtons[1].myToggles[1].isOn = currNode.enemyCannotMove;
            if(currNode.allEnemyFlags.Count == 1){
                allEditButtons[1].allTextFields[2].text = currNode.allEnemyFlags[0].allFlags[0];
                allEditButtons[1].allTextFields[3].text = currNode.allEnemyFlags[0].allFlags[1];
            }else{
                allEditButtons[1].allTextFields[2].text = "";
                allEditButtons[1].allTextFields[3].text = "";
            }
            // Raw enemy script fields 4 to 8 are cleared first so values from the previously shown
            // node do not stay on screen.
            for(int k=0;k<5;k++){
                allEditButtons[1].allTextFields[4+k].text = "";
            }
            // ProcessEvent's "enemy" case stores exactly five raw script strings. Slot k goes to
            // field 4+k, so slot 0 lands in field 4.
            if(currNode.enemyRawScript.Count > 0){
                for(int k=0;k<5;k++){
                    if(currNode.enemyRawScript[k] != null){
                        allEditButtons[1].allTextFields[4+k].text = currNode.enemyRawScript[k];
                    }
                }
            }
            allEditButtons[2].allTextFields[0].text = currNode.npcName;
            allEditButtons[2].allTextFields[1].text = currNode.NPCDisplayName;
            allEditButtons[2].mySliders[0].value = currNode.NPCNodePosition;
            if(currNode.allNpcFlags.Count == 1){
                allEditButtons[2].allTextFields[2].text = currNode.allNpcFlags[0].allFlags[0];
                allEditButtons[2].allTextFields[3].text = currNode.allNpcFlags[0].allFlags[1];
            }else{
                allEditButtons[2].allTextFields[2].text = "";
                allEditButtons[2].allTextFields[3].text = "";
            }
            allEditButtons[2].myToggles[0].isOn = currNode.canNPCMove;
            int i = 0;
            // Crypt script panel layout: fields 0-6 hold start script names, 7-13 the first flag
            // strings, 14-20 the second flag strings, and 21 the end script name. This matches the
            // "cryptscript" case in ProcessEvent. The flag at i = 2, for example, fills fields 9
            // and 16.
            foreach(TMP_InputField x in allEditButtons[3].allTextFields){
                x.text = "";
            }
            // Null entries are skipped but still advance i, so each later flag stays in its own
            // slot.
            foreach(LevelNode.saveFlags x in currNode.allCryptScriptFlags){
                if(x != null){
                    allEditButtons[3].allTextFields[i+7].text = x.allFlags[0];
                    allEditButtons[3].allTextFields[i+14].text = x.allFlags[1];
                }
                i++;
            }
            i = 0;
            // Start script name i goes to field i, so a node with seven names fills fields 0 to 6.
            foreach(string x in currNode.startCryptScriptsEditorNames){
                if(x != null){
                    allEditButtons[3].allTextFields[i].text = x;
                }
                i++;
            }
            allEditButtons[3].allTextFields[21].text = currNode.endCryptScriptNameEditor;
            i = 0;
            int j = 0;
            // Audio panel layout: fields 0-2 hold audio names, 3-5 the first flag strings and 6-8
            // the second flag strings, matching the "audio" case in ProcessEvent.
            foreach(TMP_InputField x in allEditButtons[23].allTextFields){
                x.text = "";
            }
            // Empty audio names are skipped but still advance i, which keeps later names in their
            // own fields.
            foreach(string x in currNode.allAudio){
                if(x != ""){
                    allEditButtons[23].allTextFields[i].text = x;
                }
                i++;
            }
            foreach(LevelNode.saveFlags x in currNode.allAudioFlags){
                if(x != null){
                    allEditButtons[23].allTextFields[j+3].text = x.allFlags[0];
                    allEditButtons[23].allTextFields[j+6].text = x.allFlags[1];
                }
                j++;
            }
            allEditButtons[4].myToggles[0].isOn = currNode.blockEnemyMovement;
            allEditButtons[5].myToggles[0].isOn = currNode.blockPlayerMovement;
            allEditButtons[6].myToggles[0].isOn = currNode.autoRotateOnInteraction;
            allEditButtons[6].mySliders[0].value = currNode.autoRotateDirection;
            allEditButtons[7].allTextFields[0].text = currNode.activeWord;
            if(currNode.allActiveWordFlags.Count == 1){
                allEditButtons[7].allTextFields[2].text = currNode.allActiveWordFlags[0].allFlags[0];
                allEditButtons[7].allTextFields[3].text = currNode.allActiveWordFlags[0].allFlags[1];
            }else{
                allEditButtons[7].allTextFields[2].text = "";
                allEditButtons[7].allTextFields[3].text = "";
            }
            allEditButtons[18].allTextFields[0].text = currNode.hiddenWord;
            allEditButtons[18].allTextFields[1].text = currNode.hiddenWordScriptNameEditor;
            if(currNode.allHiddenWordFlags.Count == 1){
                allEditButtons[18].allTextFields[2].text = currNode.allHiddenWordFlags[0].allFlags[0];
                allEditButtons[18].allTextFields[3].text = currNode.allHiddenWordFlags[0].allFlags[1];
            }else{
                allEditButtons[18].allTextFields[2].text = "";
                allEditButtons[18].allTextFields[3].text = "";
            }
            // Panels 19, 20, 12, 21 and 16 show level-wide settings from the copy rather than
            // anything on the node.
            allEditButtons[19].allTextFields[0].text = currentLevelFile.dangerLetter;
            allEditButtons[19].allTextFields[1].text = currentLevelFile.dangerLetterName;
            allEditButtons[20].myToggles[0].isOn = currentLevelFile.allowsFishing;
            allEditButtons[20].myToggles[1].isOn = currentLevelFile.allowsBugs;
            allEditButtons[20].myToggles[2].isOn = currentLevelFile.blocksWarping;
            i = 0;
            // World word panel layout: fields 0-9 hold up to ten words and field 10 holds the
            // completion script name.
            foreach(TMP_InputField x in allEditButtons[8].allTextFields){
                x.text = "";
            }
            foreach(string str in currNode.worldWords){
                if(str != null){
                    allEditButtons[8].allTextFields[i].text = str;
                }
                i++;
            }
            // Sliders hold the block direction and movement type as floats; ProcessEvent truncates
            // them back to ints.
            allEditButtons[8].allTextFields[10].text = currNode.worldWordCompletionScriptNameEditor;
            allEditButtons[8].mySliders[0].value = currNode.blockDirection;
            allEditButtons[8].mySliders[1].value = currNode.blockedMovementType;
            allEditButtons[8].myToggles[0].isOn = currNode.autoMoveOnWorldWord;
            allEditButtons[9].allTextFields[0].text = currNode.containerPrefabName;
            allEditButtons[9].mySliders[0].value = currNode.containerDirection;
            allEditButtons[9].myToggles[0].isOn = currNode.blocksContainerRespawn;
            if(currNode.allContainerFlags.Count == 1){
                allEditButtons[9].allTextFields[1].text = currNode.allContainerFlags[0].allFlags[0];
                allEditButtons[9].allTextFields[2].text = currNode.allContainerFlags[0].allFlags[1];
            }else{
                allEditButtons[9].allTextFields[1].text = "";
                allEditButtons[9].allTextFields[2].text = "";
            }
            allEditButtons[10].allTextFields[0].text = currNode.blockerPrefabName;
            allEditButtons[10].allTextFields[1].text = currNode.blockerID;
            allEditButtons[10].mySliders[0].value = currNode.blockerDirection;
            if(currNode.allBlockerFlags.Count == 1){
                allEditButtons[10].allTextFields[2].text = currNode.allBlockerFlags[0].allFlags[0];
                allEditButtons[10].allTextFields[3].text = currNode.allBlockerFlags[0].allFlags[1];
            }else{
                allEditButtons[10].allTextFields[2].text = "";
                allEditButtons[10].allTextFields[3].text = "";
            }
            allEditButtons[22].allTextFields[0].text = currNode.vehicleName;
            allEditButtons[22].mySliders[0].value = currNode.vehicleDirection;
            if(currNode.allVehicleFlags.Count == 1){
                allEditButtons[22].allTextFields[1].text = currNode.allVehicleFlags[0].allFlags[0];
                allEditButtons[22].allTextFields[2].text = currNode.allVehicleFlags[0].allFlags[1];
            }else{
                allEditButtons[22].allTextFields[1].text = "";
                allEditButtons[22].allTextFields[2].text = "";
            }
            allEditButtons[22].myToggles[0].isOn = currNode.blockVehicleZone;
            i = 0;
            foreach(TMP_InputField x in allEditButtons[11].allTextFields){
                x.text = "";
            }
            // Only the first 12 event strings have fields (0-11). Fields 12 and 13 hold the raw
            // flag pair, so any extra strings are left off the panel.
            foreach(string x in currNode.eventStrings){
                if(x != null && i < 12){
                    allEditButtons[11].allTextFields[i].text = x;
                }
                i++;
            }
            if(currNode.allRawFlags.Count == 1){
                allEditButtons[11].allTextFields[12].text = currNode.allRawFlags[0].allFlags[0];
                allEditButtons[11].allTextFields[13].text = currNode.allRawFlags[0].allFlags[1];
            }else{
                allEditButtons[11].allTextFields[12].text = "";
                allEditButtons[11].allTextFields[13].text = "";
            }
            allEditButtons[12].allTextFields[0].text = currentLevelFile.backdrop;
            // Numbers are shown with ToString and read back in ProcessEvent through the game
            // manager's IntTryParse and FloatTryParse.
            allEditButtons[12].allTextFields[1].text = currentLevelFile.roofHeight.ToString();
            allEditButtons[12].allTextFields[2].text = currentLevelFile.displayLevelName;
            allEditButtons[12].allTextFields[3].text = currentLevelFile.floorHeight.ToString();
            allEditButtons[12].allTextFields[4].text = currentLevelFile.compassOffset.ToString();
            allEditButtons[21].allTextFields[0].text = currentLevelFile.musicName;
            allEditButtons[13].myToggles[0].isOn = currNode.isCompassExit;
            allEditButtons[13].myToggles[1].isOn = currNode.doesHaveLight;
            allEditButtons[13].allTextFields[0].text = currNode.groupLower.ToString();
            allEditButtons[13].allTextFields[1].text = currNode.groupUpper.ToString();
            allEditButtons[16].allTextFields[0].text = currentLevelFile.myStartCryptScript;
        }

    }
    /// <summary>
    /// Saves a PNG of the world camera's view under Application.dataPath in
    /// Resources/MapFiles/WarpRenders. The folder is created if it does not exist, and a file with
    /// the same level name is overwritten.
    /// </summary>
    void RenderWorldTexture(string _mapName)
    {
        string path = Application.dataPath + "/Resources/MapFiles/WarpRenders/";
            // The capture is square, 2048 by 2048, whatever the screen's aspect ratio.
            Texture2D picture = RTImage(2048, 2048);
            byte[] bytes = picture.EncodeToPNG();
            string inPath = path;
            if (!Directory.Exists(inPath))
            {
                Directory.CreateDirectory(inPath);
            }

            File.WriteAllBytes(inPath + _mapName + ".png", bytes);
    }

    /// <summary>
    /// Renders the world camera once into a temporary RenderTexture with a 24-bit depth buffer and
    /// copies the pixels into a new RGBA32 Texture2D without mipmaps. The returned texture belongs
    /// to the caller; only the RenderTexture is destroyed here.
    /// </summary>
    Texture2D RTImage(int mWidth, int mHeight)
    {
        Rect rect = new Rect(0, 0, mWidth, mHeight);
        RenderTexture renderTexture = new RenderTexture(mWidth, mHeight, 24);
        Texture2D screenShot = new Texture2D(mWidth, mHeight, TextureFormat.RGBA32, false);
        // Pointing the camera at the RenderTexture and calling Render draws one frame off screen,
        // separate from the normal frame loop.
        myGameManager.worldCamera.targetTexture = renderTexture;
        myGameManager.worldCamera.Render();
        // ReadPixels reads from RenderTexture.active, so this must be set before the read or the
        // pixels would come from whatever target was active.
        RenderTexture.active = renderTexture;
        screenShot.ReadPixels(rect, 0, 0);
        // Apply commits the pixels read by ReadPixels to the texture.
        screenShot.Apply();
        // The camera's target and the active render texture are cleared so the camera draws to the
        // screen again before the temporary texture is destroyed.
        myGameManager.worldCamera.targetTexture = null;
        RenderTexture.active = null;
        Destroy(renderTexture);
        renderTexture = null;
        return screenShot;
    }
    /// <summary>
    /// Builds a new LevelFile GameObject holding a full grid of empty nodes sized to the world
    /// manager's maximum X and Y. Only the centre node gets a map piece and becomes the start node.
    /// </summary>
    public void CreateBaseMap(string _mapName)
    {

        GameObject newFile = new GameObject();
        LevelFile lvl = newFile.AddComponent<LevelFile>() as LevelFile;
        lvl.name = "_mapName";
        lvl.levelName = _mapName;
        lvl.myXTotal = myGameManager.myWorldManager.maxXSize;
        lvl.myYTotal = myGameManager.myWorldManager.maxYSize;
        // The outer variable x counts rows and is stored as yPos, and the inner y counts columns
        // and becomes xPos. The node name is therefore "node<xPos>-<yPos>", the form
        // CreateMapPiece searches for.
        for (int x = 0; x < lvl.myYTotal; x++)
        {
            for (int y = 0; y < lvl.myXTotal; y++)
            {
                GameObject myNode = Instantiate(levelNodePrefab).gameObject;
                LevelNode levelNodeComp = myNode.GetComponent<LevelNode>();
                levelNodeComp.xPos = y;
                levelNodeComp.yPos = x;
                myNode.name = "node" + y.ToString() + "-" + x.ToString();
                lvl.allLevelNodes.Add(levelNodeComp);
                myNode.transform.parent = newFile.transform;
                // Integer division picks the centre cell. On a 20 by 20 grid node10-10 gets the
                // first map piece prefab's name and becomes startNode. On a 5 by 5 grid it is
                // node2-2.
                if (y == lvl.myXTotal / 2 && x == lvl.myYTotal / 2)
                {
                    levelNodeComp.overrideMapName = myGameManager.myCryptMaster.allMapPiecePrefabs[0].name;
                    lvl.startNode = levelNodeComp;
                }
            }
        }
    }

    /// <summary>
    /// Gives a tile to, or removes the tile from, the node next to the current map piece in the
    /// look direction. isCreating true adds a tile; false clears the node's map name.
    /// </summary>
    public void CreateMapPiece(bool isCreating)
    {
        if (myGameManager.myTestBot.blockWallAndFloorPlacement)
        {
            return;
        }

        // GetPotentialMapPiece is asked with the inverse of the look direction. Creating goes
        // ahead only when it returns null, and removing only when it returns a piece.
        MapPiece testPiece = myGameManager.GetPotentialMapPiece(myGameManager.myCurrentMapPiece, myGameManager.InverseMapVal(myGameManager.lookDirection), true);
        if (testPiece != null && isCreating || testPiece == null && !isCreating)
        {
            print("CANNOT DO THAT!");
            return;
        }
        int Xval = myGameManager.myCurrentMapPiece.xPos;
        int Yval = myGameManager.myCurrentMapPiece.yPos;
        int newX = 0;
        int newY = 0;
        // Direction to cell: 0 is x-1, 2 is x+1, 3 is y-1 and 1 is y+1. From (5,7) facing 3 the
        // target is node5-6. Any other lookDirection leaves the target at 0,0.
        if (myGameManager.lookDirection == 0)
        {
            newX = Xval - 1; newY = Yval;
        }
        if (myGameManager.lookDirection == 2)
        {
            newX = Xval + 1; newY = Yval;
        }
        if (myGameManager.lookDirection == 3)
        {
            newX = Xval; newY = Yval - 1;
        }
        if (myGameManager.lookDirection == 1)
        {
            newX = Xval; newY = Yval + 1;
        }
        // Nodes are matched by lowercased GameObject name, so this depends on the "node<x>-<y>"
        // naming used by CreateBaseMap and kept by GenerateActiveLevel.
        foreach (LevelNode ln in currentLevelFile.allLevelNodes)
        {
            if (ln.name.ToLower() == "node" + newX.ToString() + "-" + newY.ToString())
            {
                if (isCreating)
                {
                    MapPiece myMap = null;
                    // Looks for the first prefab whose customMapName is "default01". If none
                    // exists, the node is left unchanged. The node stores the prefab GameObject's
                    // name.
                    foreach (GameObject mapPrefab in myGameManager.myCryptMaster.allMapPiecePrefabs)
                    {
                        MapPiece MP = mapPrefab.GetComponent<MapPiece>();
                        {
                            if (MP.customMapName == "default01")
                            {
                                myMap = MP;
                                break;
                            }
                        }
                    }
                    if (myMap != null)
                    {
                        print("CREATED NEW MAP TILE! " + "node" + newX.ToString() + "-" + newY.ToString());
                        ln.overrideMapName = myMap.name;
                        SaveActiveLevel();
                    }
                }
                else
                {
                    print("DESTORYING MAP TILE! " + "node" + newX.ToString() + "-" + newY.ToString());
                    // Removing a tile sets the node's map name to an empty string and stops the
                    // search at the first matching node.
                    ln.overrideMapName = ""; SaveActiveLevel();
                    return;
                }
            }
        }
    }


    /// <summary>
    /// Applies one panel commit to the current node or to the level copy. _eventName picks which
    /// fields change, and _allText, _isActives and _myVal are read by fixed index in the layout
    /// PopulatingOptions fills. If no node is found at the player's cell, nothing changes,
    /// including level-wide settings.
    /// </summary>
    public void ProcessEvent(string _eventName, List<string> _allText, List<bool> _isActives, List<float> _myVal)
    {
        LevelNode currNode = getNodePosition(myGameManager.myCurrentMapPiece.xPos, myGameManager.myCurrentMapPiece.yPos);
        bool isSliderColor = false;
        if (currNode != null)
        {
            switch(_eventName){
                case "leftrotate":
                // Geometry edits (rotation, height, wall removal, new map) are skipped while the
                // test bot blocks wall and floor placement. Data edits below are not gated by it.
                if(!myGameManager.myTestBot.blockWallAndFloorPlacement){
                    // Rotation moves in 90-degree steps and is not wrapped, so two left turns from
                    // 0 give -180.
                    currNode.customMapRotation -= 90;
                }
                break;
                case "rightrotate":
                if(!myGameManager.myTestBot.blockWallAndFloorPlacement){
                    currNode.customMapRotation += 90;
                }
                break;
                case "mapup":
                if(!myGameManager.myTestBot.blockWallAndFloorPlacement){
                    currNode.zPos += 1;
                }
                break;
                case "mapdown":
                if(!myGameManager.myTestBot.blockWallAndFloorPlacement){
                    currNode.zPos -= 1;
                }
                break;
                case "mapup10":
                if(!myGameManager.myTestBot.blockWallAndFloorPlacement){
                    currNode.zPos += 5;
                }
                break;
                case "mapdown10":
                if(!myGameManager.myTestBot.blockWallAndFloorPlacement){
                    currNode.zPos -= 5;
                }
                break;
                case "removewall":
                if(!myGameManager.myTestBot.blockWallAndFloorPlacement){
                    RemoveWall(currNode);
                }
                break;
                case "newmap":
                if(!myGameManager.myTestBot.blockWallAndFloorPlacement){
                    // The new map name is lowercased before CreateBaseMap uses it.
                    CreateBaseMap(_allText[0].ToLower());
                }
                break;
                // Wall and tile group events only switch which palette page is visible.
                // isSliderColor skips the rebuild and save below because no node data changed.
                case "wallgroup1":
                myGameManager.mySaveManager.editorWallDisplayGroup = 0;
                UpdateDisplayGroups();
                isSliderColor = true;
                break;
                case "wallgroup2":
                myGameManager.mySaveManager.editorWallDisplayGroup = 1;
                UpdateDisplayGroups();
                isSliderColor = true;
                break;
                case "wallgroup3":
                myGameManager.mySaveManager.editorWallDisplayGroup = 2;
                UpdateDisplayGroups();
                isSliderColor = true;
                break;
                case "wallgroup4":
                myGameManager.mySaveManager.editorWallDisplayGroup = 3;
                UpdateDisplayGroups();
                isSliderColor = true;
                break;
                case "tilegroup1":
                myGameManager.mySaveManager.editorTileDisplayGroup = 0;
                UpdateDisplayGroups();
                isSliderColor = true;
                break;
                case "tilegroup2":
                myGameManager.mySaveManager.editorTileDisplayGroup = 1;
                UpdateDisplayGroups();
                isSliderColor = true;
                break;
                case "tilegroup3":
                myGameManager.mySaveManager.editorTileDisplayGroup = 2;
                UpdateDisplayGroups();
                isSliderColor = true;
                break;
                case "startcryptscript":
                // The start crypt script name is stored lowercased, unlike most other text fields
                // here.
                currentLevelFile.myStartCryptScript = _allText[0].ToLower();
                break;

                case "compassoffset":
                currNode.isCompassExit = _isActives[0];
                currNode.doesHaveLight = _isActives[1];
                // The label strings passed to IntTryParse and FloatTryParse identify which field
                // is being parsed.
                currNode.groupLower = myGameManager.IntTryParse(_allText[0],"compass_lower");
                currNode.groupUpper = myGameManager.IntTryParse(_allText[1],"compass_upper");
                break;
                case "enemy":
                currNode.enemyName = _allText[0];
                currNode.enemyDisplayName = _allText[1];
                currNode.blocksEnemyRespawn = _isActives[0];
                currNode.enemyCannotMove = _isActives[1];
                // Each flag list is cleared and given one new saveFlags with two strings. This
                // keeps the single-pair shape PopulatingOptions reads and replaces the entry
                // rather than editing one shared with the source level.
                currNode.allEnemyFlags.Clear();
                LevelNode.saveFlags sf = new LevelNode.saveFlags();
                sf.allFlags.Add(_allText[2]);
                sf.allFlags.Add(_allText[3]);
                currNode.allEnemyFlags.Add(sf);
                // The raw enemy script is rebuilt from text slots 4-8, so the list holds exactly
                // five entries, including empty ones.
                currNode.enemyRawScript.Clear();
                for(int i=0;i<5;i++){
                    currNode.enemyRawScript.Add(_allText[i+4]);
                }
                break;
                case "npc":
                currNode.npcName = _allText[0];
                currNode.NPCDisplayName = _allText[1];
                // The NPC position slider value is stored as a float, unlike the direction sliders
                // below, which are cast to int.
                currNode.NPCNodePosition = _myVal[0];
                currNode.canNPCMove = _isActives[0];
                currNode.allNpcFlags.Clear();
                LevelNode.saveFlags sf2 = new LevelNode.saveFlags();
                sf2.allFlags.Add(_allText[2]);
                sf2.allFlags.Add(_allText[3]);
                currNode.allNpcFlags.Add(sf2);
                break;
                case "mapbackground":
                currentLevelFile.backdrop = _allText[0];
                currentLevelFile.roofHeight = myGameManager.FloatTryParse(_allText[1],"mapbackground_roofheight");
                currentLevelFile.displayLevelName = _allText[2];
                currentLevelFile.floorHeight = myGameManager.FloatTryParse(_allText[3],"mapbackground_floorheight");
                currentLevelFile.compassOffset = myGameManager.IntTryParse(_allText[4],"mapbackground_compassoffset");
                break;
                case "mapmusic":
                currentLevelFile.musicName = _allText[0];
                break;
                case "startlocation":
                // startlocation and startdirection save the player's current cell and facing as
                // where the level begins.
                currentLevelFile.startNode = currNode;
                break;
                case "startdirection":
                currentLevelFile.startDir = myGameManager.lookDirection;
                break;
                case "toptext":
                currNode.textLine = _allText[0];
                currNode.manaCost = myGameManager.IntTryParse(_allText[1],"mana_cost");
                currNode.allTopTextFlags.Clear();
                LevelNode.saveFlags sf3 = new LevelNode.saveFlags();
                sf3.allFlags.Add(_allText[2]);
                sf3.allFlags.Add(_allText[3]);
                currNode.allTopTextFlags.Add(sf3);
                currNode.onlyShowTextNorth = _isActives[0];
                currNode.onlyShowTextSouth = _isActives[1];
                currNode.onlyShowTextEast = _isActives[2];
                currNode.onlyShowTextWest = _isActives[3];
                break;
                case "autorotate":
                currNode.autoRotateOnInteraction = _isActives[0];
                // Slider values are truncated by the int cast, so 2.7 becomes 2.
                currNode.autoRotateDirection = (int)_myVal[0];
                break;
                case "blockenemy":
                currNode.blockEnemyMovement = _isActives[0];
                break;
                case "blockplayer":
                currNode.blockPlayerMovement = _isActives[0];
                break;
                case "rawscript":
                // Every text except the last two becomes an event string; the last two are assumed
                // to sit at indexes 12 and 13. With the panel's 14 fields, indexes 0-11 become the
                // event strings and 12 and 13 the flag pair.
                currNode.eventStrings.Clear();
                int ind = 0;
                foreach(string x in _allText){
                    if(ind < _allText.Count - 2){
                        currNode.eventStrings.Add(x);
                    }
                    ind++;
                }
                currNode.allRawFlags.Clear();
                LevelNode.saveFlags sf4 = new LevelNode.saveFlags();
                sf4.allFlags.Add(_allText[12]);
                sf4.allFlags.Add(_allText[13]);
                currNode.allRawFlags.Add(sf4);
                break;
                case "cryptscript":
                // Expects 22 texts: seven start names (0-6), seven flag pairs (7-13 with 14-20)
                // and the end name (21). All seven pairs are stored even when their strings are
                // empty, so the slots stay aligned with the panel.
                currNode.allCryptScriptFlags.Clear(); currNode.startCryptScriptsEditorNames.Clear();
                for(int i=0;i<7;i++){
                    currNode.startCryptScriptsEditorNames.Add(_allText[i]);
                }
                for(int i=0;i<7;i++){
                    LevelNode.saveFlags sf5 = new LevelNode.saveFlags();
                    sf5.allFlags.Add(_allText[i+7]);
                    sf5.allFlags.Add(_allText[i+14]);
                    currNode.allCryptScriptFlags.Add(sf5);
                }
                currNode.endCryptScriptNameEditor = _allText[21];
                break;
                case "audio":
                // Expects nine texts: three audio names, then first flags at 3-5 and second flags
                // at 6-8.
                currNode.allAudio.Clear(); currNode.allAudioFlags.Clear();
                for(int i=0;i<3;i++){
                    currNode.allAudio.Add(_allText[i]);
                }
                for(int i=0;i<3;i++){
                    LevelNode.saveFlags sf5 = new LevelNode.saveFlags();
                    sf5.allFlags.Add(_allText[i+3]);
                    sf5.allFlags.Add(_allText[i+6]);
                    currNode.allAudioFlags.Add(sf5);
                }
                break;
                case "activeword":
                currNode.activeWord = _allText[0];
                currNode.allActiveWordFlags.Clear();
                LevelNode.saveFlags sf6 = new LevelNode.saveFlags();
                sf6.allFlags.Add(_allText[2]);
                sf6.allFlags.Add(_allText[3]);
                currNode.allActiveWordFlags.Add(sf6);
                break;
                case "hiddenword":
                currNode.hiddenWord = _allText[0];
                currNode.hiddenWordScriptNameEditor = _allText[1];
                currNode.allHiddenWordFlags.Clear();
                LevelNode.saveFlags sf7 = new LevelNode.saveFlags();
                sf7.allFlags.Add(_allText[2]);
                sf7.allFlags.Add(_allText[3]);
                currNode.allHiddenWordFlags.Add(sf7);
                break;
                case "dangerletter":
                currentLevelFile.dangerLetter = _allText[0];
                currentLevelFile.dangerLetterName = _allText[1];
                break;
                case "blockbugs":
                currentLevelFile.allowsFishing = _isActives[0];
                currentLevelFile.allowsBugs = _isActives[1];
                currentLevelFile.blocksWarping = _isActives[2];
                break;
                case "worldword":
                // Expects eleven texts (ten words and the completion script name), two slider
                // values and one toggle.
                currNode.worldWords.Clear();
                for(int i=0;i<10;i++){
                    currNode.worldWords.Add(_allText[i]);
                }
                currNode.worldWordCompletionScriptNameEditor = _allText[10];
                currNode.blockDirection = (int)_myVal[0];
                currNode.blockedMovementType = (int)_myVal[1];
                currNode.autoMoveOnWorldWord = _isActives[0];
                break;
                case "container":
                currNode.containerPrefabName = _allText[0];
                currNode.containerDirection = (int)_myVal[0];
                currNode.blocksContainerRespawn = _isActives[0];
                currNode.allContainerFlags.Clear();
                LevelNode.saveFlags sf8 = new LevelNode.saveFlags();
                sf8.allFlags.Add(_allText[1]);
                sf8.allFlags.Add(_allText[2]);
                currNode.allContainerFlags.Add(sf8);
                break;
                case "blocker":
                currNode.blockerPrefabName = _allText[0];
                currNode.blockerID = _allText[1];
                currNode.blockerDirection = (int)_myVal[0];
                currNode.allBlockerFlags.Clear();
                LevelNode.saveFlags sf9 = new LevelNode.saveFlags();
                sf9.allFlags.Add(_allText[2]);
                sf9.allFlags.Add(_allText[3]);
                currNode.allBlockerFlags.Add(sf9);
                break;
                case "vehicle":
                currNode.vehicleName = _allText[0];
                currNode.vehicleDirection = (int)_myVal[0];
                currNode.blockVehicleZone = _isActives[0];
                currNode.allVehicleFlags.Clear();
                LevelNode.saveFlags sfA = new LevelNode.saveFlags();
                sfA.allFlags.Add(_allText[1]);
                sfA.allFlags.Add(_allText[2]);
                currNode.allVehicleFlags.Add(sfA);
                break;
            }
            // After a data edit the node rebuilds its editor scripts, then SaveActiveLevel runs
            // 0.1 seconds later. Invoke finds the method by its string name, so renaming
            // SaveActiveLevel breaks this call without a compile error.
            if(isSliderColor == false){
                currNode.BuildEditorScripts();
                Invoke("SaveActiveLevel",0.1f);
                
            }
        }

    }
    /// <summary>
    /// Called by name through Invoke in ProcessEvent and directly after tile, wall, map-piece and
    /// start-node edits.
    /// </summary>
    void SaveActiveLevel()
    {
    }

    // Used to generate editable map, makes copy of currentLevelFile incase it needs to revert.
    public void GenerateActiveLevel()
    {
        // Any previous copy is destroyed first and the reference cleared, so at most one copy is
        // referenced. Unity destroys the old object at the end of the frame.
        if (currentLevelFile != null)
        {
            Destroy(currentLevelFile.gameObject);
            currentLevelFile = null;
        }
        // If the game manager has no current level, no copy is made. PopulatingOptions below then
        // does nothing because currentLevelFile is null.
        if (myGameManager.currentLevelFile)
        {
            GameObject newFile = new GameObject();
            currentLevelFile = newFile.AddComponent<LevelFile>();
            newFile.transform.parent = transform;
            newFile.transform.position = transform.position;
            newFile.name = myGameManager.currentLevelFile.name;
            // compFile is the same component just assigned to currentLevelFile, so these writes
            // set up the copy.
            LevelFile compFile = newFile.GetComponent<LevelFile>();
            compFile.levelName = myGameManager.currentLevelFile.levelName;
            compFile.startNode = myGameManager.currentLevelFile.startNode;
            compFile.biome = myGameManager.currentLevelFile.biome;
            compFile.backdrop = myGameManager.currentLevelFile.backdrop;
            compFile.displayLevelName = myGameManager.currentLevelFile.displayLevelName;
            compFile.roofHeight = myGameManager.currentLevelFile.roofHeight;
            compFile.floorHeight = myGameManager.currentLevelFile.floorHeight;
            compFile.musicName = myGameManager.currentLevelFile.musicName;
            compFile.startDir = myGameManager.currentLevelFile.startDir;
            compFile.compassOffset = myGameManager.currentLevelFile.compassOffset;
            compFile.myXTotal = myGameManager.currentLevelFile.myXTotal;
            compFile.myYTotal = myGameManager.currentLevelFile.myYTotal;
            compFile.dangerLetter = myGameManager.currentLevelFile.dangerLetter;
            compFile.dangerLetterName = myGameManager.currentLevelFile.dangerLetterName;
            compFile.allowsBugs = myGameManager.currentLevelFile.allowsBugs;
            compFile.allowsFishing = myGameManager.currentLevelFile.allowsFishing;
            compFile.blocksWarping = myGameManager.currentLevelFile.blocksWarping;
            compFile.myStartCryptScript = myGameManager.currentLevelFile.myStartCryptScript;
            // The grid size is taken from the world manager's maximums, replacing the totals
            // copied from the source just above.
            currentLevelFile.myXTotal = myGameManager.myWorldManager.maxXSize;
            currentLevelFile.myYTotal = myGameManager.myWorldManager.maxYSize;
            // Each source node gets a fresh prefab instance with the same name. Scalar fields are
            // copied one by one, so a new LevelNode field is not carried into the copy unless it
            // is added here.
            for (int x = 0; x < myGameManager.currentLevelFile.allLevelNodes.Count; x++)
            {
                GameObject myNode = Instantiate(levelNodePrefab).gameObject;
                LevelNode levelNodeComp = myNode.GetComponent<LevelNode>();
                LevelNode lvlNode = myGameManager.currentLevelFile.allLevelNodes[x];
                levelNodeComp.myGameManager = myGameManager;
                myNode.name = lvlNode.name;
                levelNodeComp.xPos = lvlNode.xPos;
                levelNodeComp.yPos = lvlNode.yPos;
                levelNodeComp.zPos = lvlNode.zPos;
                levelNodeComp.overrideMapName = lvlNode.overrideMapName;
                levelNodeComp.customMapRotation = lvlNode.customMapRotation;
                levelNodeComp.NPCNodePosition = lvlNode.NPCNodePosition;
                levelNodeComp.NPCRotation = lvlNode.NPCRotation;
                levelNodeComp.blockEnemyMovement = lvlNode.blockEnemyMovement;
                levelNodeComp.blockPlayerMovement = lvlNode.blockPlayerMovement;
                levelNodeComp.upWall = lvlNode.upWall;
                levelNodeComp.downWall = lvlNode.downWall;
                levelNodeComp.leftWall = lvlNode.leftWall;
                levelNodeComp.rightWall = lvlNode.rightWall;
                levelNodeComp.textLine = lvlNode.textLine;
                levelNodeComp.manaCost = lvlNode.manaCost;
                levelNodeComp.activeWord = lvlNode.activeWord;
                levelNodeComp.hiddenWord = lvlNode.hiddenWord;
                levelNodeComp.hiddenWordScriptNameEditor = lvlNode.hiddenWordScriptNameEditor;
                levelNodeComp.blocksContainerRespawn = lvlNode.blocksContainerRespawn;
                levelNodeComp.blocksEnemyRespawn = lvlNode.blocksEnemyRespawn;
                levelNodeComp.enemyCannotMove = lvlNode.enemyCannotMove;
                levelNodeComp.canNPCMove = lvlNode.canNPCMove;
                levelNodeComp.blockDirection = lvlNode.blockDirection;
                levelNodeComp.blockedMovementType = lvlNode.blockedMovementType;
                levelNodeComp.genericMovementTypeOverride = lvlNode.genericMovementTypeOverride;
                levelNodeComp.autoRotateOnInteraction = lvlNode.autoRotateOnInteraction;
                levelNodeComp.autoRotateDirection = lvlNode.autoRotateDirection;
                levelNodeComp.onlyShowTextNorth = lvlNode.onlyShowTextNorth;
                levelNodeComp.onlyShowTextSouth = lvlNode.onlyShowTextSouth;
                levelNodeComp.onlyShowTextEast = lvlNode.onlyShowTextEast;
                levelNodeComp.onlyShowTextWest = lvlNode.onlyShowTextWest;
                levelNodeComp.NPCDisplayName = lvlNode.NPCDisplayName;
                levelNodeComp.npcName = lvlNode.npcName;
                levelNodeComp.enemyDisplayName = lvlNode.enemyDisplayName;
                levelNodeComp.enemyName = lvlNode.enemyName;
                levelNodeComp.enemyDifficulty = lvlNode.enemyDifficulty;
                levelNodeComp.worldWordCompletionScriptNameEditor = lvlNode.worldWordCompletionScriptNameEditor;
                levelNodeComp.containerDirection = lvlNode.containerDirection;
                levelNodeComp.blockerDirection = lvlNode.blockerDirection;
                levelNodeComp.blockerPrefabName = lvlNode.blockerPrefabName;
                levelNodeComp.vehicleDirection = lvlNode.vehicleDirection;
                levelNodeComp.vehicleName = lvlNode.vehicleName;
                levelNodeComp.blockVehicleZone = lvlNode.blockVehicleZone;
                levelNodeComp.containerPrefabName = lvlNode.containerPrefabName;
                levelNodeComp.blockerID = lvlNode.blockerID;
                levelNodeComp.isCompassExit = lvlNode.isCompassExit;
                levelNodeComp.doesHaveLight = lvlNode.doesHaveLight;
                levelNodeComp.groupLower = lvlNode.groupLower;
                levelNodeComp.groupUpper = lvlNode.groupUpper;
                levelNodeComp.autoMoveOnWorldWord = lvlNode.autoMoveOnWorldWord;
                // Cleaning them lists
                levelNodeComp.allCryptScriptFlags.Clear();
                // Prefab instances may start with entries in these lists, so they are cleared
                // before the source's entries are appended.
                levelNodeComp.eventStrings.Clear();
                levelNodeComp.allAudio.Clear();
                levelNodeComp.hiddenWordScript = lvlNode.hiddenWordScript;
                levelNodeComp.worldWordCompletionScript = lvlNode.worldWordCompletionScript;
                levelNodeComp.endCryptScript = lvlNode.endCryptScript;
                foreach (string aud in lvlNode.allAudio)
                {
                    levelNodeComp.allAudio.Add(aud);
                }
                // Cleaning them flags
                levelNodeComp.allRawFlags.Clear();
                levelNodeComp.allNpcFlags.Clear();
                levelNodeComp.allEnemyFlags.Clear();
                levelNodeComp.allActiveWordFlags.Clear();
                levelNodeComp.allHiddenWordFlags.Clear();
                levelNodeComp.allContainerFlags.Clear();
                levelNodeComp.allBlockerFlags.Clear();
                levelNodeComp.allTopTextFlags.Clear();
                levelNodeComp.allVehicleFlags.Clear();
                levelNodeComp.allAudioFlags.Clear();
                // Re-Populating flags from the original
                foreach (LevelNode.saveFlags flag in lvlNode.allCryptScriptFlags)
                {
                    levelNodeComp.allCryptScriptFlags.Add(flag);
                }
                foreach (LevelNode.saveFlags flag in lvlNode.allNpcFlags)
                {
                    levelNodeComp.allNpcFlags.Add(flag);
                }
                foreach (LevelNode.saveFlags flag in lvlNode.allEnemyFlags)
                {
                    levelNodeComp.allEnemyFlags.Add(flag);
                }
                foreach (LevelNode.saveFlags flag in lvlNode.allActiveWordFlags)
                {
                    levelNodeComp.allActiveWordFlags.Add(flag);
                }
                foreach (LevelNode.saveFlags flag in lvlNode.allHiddenWordFlags)
                {
                    levelNodeComp.allHiddenWordFlags.Add(flag);
                }
                foreach (LevelNode.saveFlags flag in lvlNode.allContainerFlags)
                {
                    levelNodeComp.allContainerFlags.Add(flag);
                }
                foreach (LevelNode.saveFlags flag in lvlNode.allBlockerFlags)
                {
                    levelNodeComp.allBlockerFlags.Add(flag);
                }
                foreach (LevelNode.saveFlags flag in lvlNode.allVehicleFlags)
                {
                    levelNodeComp.allVehicleFlags.Add(flag);
                }
                foreach (LevelNode.saveFlags flag in lvlNode.allTopTextFlags)
                {
                    levelNodeComp.allTopTextFlags.Add(flag);
                }
                foreach (LevelNode.saveFlags flag in lvlNode.allRawFlags)
                {
                    levelNodeComp.allRawFlags.Add(flag);
                }
                foreach (LevelNode.saveFlags flag in lvlNode.allAudioFlags)
                {
                    levelNodeComp.allAudioFlags.Add(flag);
                }
                levelNodeComp.endCryptScriptNameEditor = lvlNode.endCryptScriptNameEditor;
                foreach (string sc in lvlNode.startCryptScriptsEditorNames)
                {
                    levelNodeComp.startCryptScriptsEditorNames.Add(sc);
                }
                foreach (string sc in lvlNode.eventStrings)
                {
                    levelNodeComp.eventStrings.Add(sc);
                }
                foreach (string sc in lvlNode.worldWords)
                {
                    levelNodeComp.worldWords.Add(sc);
                }
                foreach (string sc in lvlNode.enemyRawScript)
                {
                    levelNodeComp.enemyRawScript.Add(sc);
                }
                // The copy's node list keeps the source's order, and getNodePosition scans it in
                // that order.
                currentLevelFile.allLevelNodes.Add(levelNodeComp);

                // worldPositionStays false keeps each node's local transform under the new file,
                // which sits at this object's position.
                myNode.transform.SetParent(newFile.transform, false);
            }
        }

        // Panels are refreshed from the new copy so they match the node under the player.
        PopulatingOptions();


    }

    void Update()
    {
         // F1 toggles the editor only outside release mode and when the test bot allows the
         // editor.
         if (Input.GetKeyDown(KeyCode.F1) && !myGameManager.myTestBot.releaseMode && myGameManager.myTestBot.showEditor)
        {
            TogglePanel();
        }
         // F9 or the Plus key asks the world manager to reload the editor view outside release
         // mode.
         if ((Input.GetKeyDown(KeyCode.F9) && !myGameManager.myTestBot.releaseMode) || (Input.GetKeyDown(KeyCode.Plus) && !myGameManager.myTestBot.releaseMode))
        {
            myGameManager.myWorldManager.EditorReload();
        }
        if(myGameManager.myCurrentMapPiece && currentLevelFile && myGameManager.myCurrentMapPiece){
            // Each frame the details label shows the position, facing and level name, for example
            // "3-4-0-1-cavern".
            myDetails.text = myGameManager.myCurrentMapPiece.xPos.ToString() + "-" + myGameManager.myCurrentMapPiece.yPos.ToString() + "-" + myGameManager.myCurrentMapPiece.zPos.ToString() + "-" + myGameManager.lookDirection.ToString() + "-" + myGameManager.currentLevelFile.name;
        }
        if (myGameManager.myTestBot.showEditor)
        {
            // While the editor is enabled, the camera's near clip plane is 4.5 when the panel is
            // open and 0.2 when it is closed.
            if (isActive)
            {
                myGameManager.worldCamera.nearClipPlane = 4.5f;
            }
            else
            {
                myGameManager.worldCamera.nearClipPlane = 0.2f;
            }
        }
        // Hover runs every frame; clicking is ignored while wall and floor placement is blocked.
        RaycastHover();
        if (Input.GetMouseButtonDown(0) && !myGameManager.myTestBot.blockWallAndFloorPlacement)
        {
            RaycastClick();
        }
        // Right-click shows the script helper for the focused input when it is hidden and hides it
        // when it is shown. The suggestion list depends on currentInputType.
        if (Input.GetMouseButtonDown(1))
        {
            if (currentInput != null)
            {
                if (!myScriptHelper.isActive)
                {
                    if (currentInputType == 0)
                    {
                        myScriptHelper.Show(currentInput, allFlagScriptHelpers);
                    }
                    else
                    {
                        myScriptHelper.Show(currentInput, allRawScriptHelpers);
                    }
                }
                else
                {
                    myScriptHelper.Hide();
                }
            }
        }
    }

    /// <summary>
    /// Registers the input field the right-click script helper will fill. The match on "raw" is
    /// exact and case-sensitive.
    /// </summary>
    public void SetCurrentInput(TMP_InputField _curr)
    {
        if (_curr.name == "raw")
        {
            currentInputType = 1;
        }
        else
        {
            currentInputType = 0;
        }
        currentInput = _curr;
    }

    /// <summary>
    /// Makes the node under the player the level copy's start node, if both the copy and the node
    /// exist.
    /// </summary>
    public void SetStartNode()
    {
        print("startnode");
        if (currentLevelFile != null)
        {
            LevelNode currNode = getNodePosition(myGameManager.myCurrentMapPiece.xPos, myGameManager.myCurrentMapPiece.yPos);
            if (currNode != null)
            {
                currentLevelFile.startNode = currNode;
                SaveActiveLevel();
            }
        }
    }
    /// <summary>
    /// Marks the tile palette entry whose map name matches the current map piece as current, clears
    /// the quest displays, resets the quest container's top anchor to 1 and refreshes the panels.
    /// </summary>
    public void UpdateMapPosition()
    {
        foreach (EditorClicakble clickables in allClickables)
        {
            if (clickables.actionType == 0)
            {
                // Only tile entries (actionType 0) are compared; wall entries keep their isCurrent
                // value.
                if (myGameManager.myCurrentMapPiece.customMapName == clickables.myMapPiece.customMapName)
                {
                    clickables.isCurrent = true;
                }
                else
                {
                    clickables.isCurrent = false;
                }
            }
        }
        List<GameObject> allGameObjects = new List<GameObject>();
        foreach (ClickableQuestDisplay cqd in allQuestDisplay)
        {
            allGameObjects.Add(cqd.gameObject);

        }
        foreach (GameObject go in allGameObjects)
        {
            Destroy(go);
        }
        allQuestDisplay.Clear();
        RectTransform rectT = questContainer.GetComponent<RectTransform>();
        rectT.anchorMax = new Vector2(rectT.anchorMax.x, 1);
        // The refresh goes through the game manager's edit manager reference rather than calling
        // PopulatingOptions directly.
        myGameManager.myEditManager.PopulatingOptions();
    }
    /// <summary>
    /// Keeps a single selection: every palette entry is cleared before the clicked one is marked.
    /// </summary>
    void ProcessEditorClick(EditorClicakble _targ)
    {
        foreach (EditorClicakble clickables in allClickables)
        {
            clickables.isSelected = false;
        }
        _targ.isSelected = true;
    }

    /// <summary>
    /// Writes a wall name on the side of the node the player faces: 1 up, 0 left, 3 down, 2 right.
    /// This is the same mapping CreateMapPiece uses for neighbour cells.
    /// </summary>
    void UpdateWall(LevelNode ln, string _wallName)
    {
        if (myGameManager.lookDirection == 1)
        {
            ln.upWall = _wallName;
        }
        if (myGameManager.lookDirection == 0)
        {
            ln.leftWall = _wallName;
        }
        if (myGameManager.lookDirection == 3)
        {
            ln.downWall = _wallName;
        }
        if (myGameManager.lookDirection == 2)
        {
            ln.rightWall = _wallName;
        }
        SaveActiveLevel();
    }
    /// <summary>
    /// Clears the faced wall using the same direction mapping as UpdateWall, leaving an empty
    /// string.
    /// </summary>
    void RemoveWall(LevelNode ln)
    {
        if (myGameManager.lookDirection == 1)
        {
            ln.upWall = "";
        }
        if (myGameManager.lookDirection == 0)
        {
            ln.leftWall = "";
        }
        if (myGameManager.lookDirection == 3)
        {
            ln.downWall = "";
        }
        if (myGameManager.lookDirection == 2)
        {
            ln.rightWall = "";
        }
        SaveActiveLevel();
    }

    void RaycastClick()
    {
        // RaycastAll returns hits in no set order, so they are sorted by distance to act on the
        // nearest "MouseDetect" object within 150 units.
        RaycastHit[] hits = Physics.RaycastAll(myGameManager.worldCamera.ScreenPointToRay(Input.mousePosition), 150f).OrderBy(h => h.distance).ToArray();
        foreach (RaycastHit hit in hits)
        {
            if (hit.transform.tag == "MouseDetect")
            {
                EditorClicakble ec = hit.transform.gameObject.GetComponent<EditorClicakble>();
                ProcessEditorClick(ec);
                if (ec.actionType == 0 && currentLevelFile != null)
                {
                    LevelNode ln = getNodePosition(myGameManager.myCurrentMapPiece.xPos, myGameManager.myCurrentMapPiece.yPos);
                    if (ln != null)
                    {
                        // A tile entry sets the node's map name to the palette piece's
                        // customMapName.
                        ln.overrideMapName = ec.myMapPiece.customMapName;
                        SaveActiveLevel();
                    }
                }
                if (ec.actionType == 1 && currentLevelFile != null)
                {
                    LevelNode ln = getNodePosition(myGameManager.myCurrentMapPiece.xPos, myGameManager.myCurrentMapPiece.yPos);
                    if (ln != null)
                    {
                        // A wall entry stores the wall GameObject's name. ProcessMapWalls renames
                        // instances after their prefab, so this is the prefab name without Unity's
                        // "(Clone)" suffix.
                        UpdateWall(ln, ec.myWall.name);
                    }
                }

                // Only the nearest "MouseDetect" hit is handled, even if its actionType matches
                // neither branch.
                break;
            }
        }
    }
    /// <summary>
    /// Linear scan of the copy's nodes, returning the first node with matching xPos and yPos. It
    /// returns null when no copy exists or no node sits at that cell.
    /// </summary>
    LevelNode getNodePosition(int _x, int _y)
    {
        LevelNode returnN = null;
        if (currentLevelFile != null)
        {
            foreach (LevelNode ln in currentLevelFile.allLevelNodes)
            {
                if (ln.xPos == _x && ln.yPos == _y)
                {
                    returnN = ln;
                    break;
                }
            }
        }
        return returnN;
    }

    void RaycastHover()
    {
        // Hits are sorted by distance as in RaycastClick, and the nearest tile or wall entry names
        // the label.
        RaycastHit[] hits = Physics.RaycastAll(myGameManager.worldCamera.ScreenPointToRay(Input.mousePosition), 150f).OrderBy(h => h.distance).ToArray();
        foreach (RaycastHit hit in hits)
        {
            if (hit.transform.tag == "MouseDetect")
            {
                EditorClicakble ec = hit.transform.gameObject.GetComponent<EditorClicakble>();
                // The label is not cleared when nothing is under the mouse, so it keeps the last
                // name shown.
                if (ec.actionType == 0)
                {
                    myMouseOver.text = ec.myMapPiece.customMapName;
                    break;
                }
                else if (ec.actionType == 1)
                {
                    myMouseOver.text = ec.myWall.transform.name;
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Flips the editor on or off, showing or hiding both the panel and the edit canvas. Opening
    /// the editor refreshes the panels from the copy.
    /// </summary>
    private void TogglePanel()
    {
        isActive = !isActive;
        myEditPanel.SetActive(isActive);
        editCanvas.gameObject.SetActive(isActive);
        if (isActive)
        {
            PopulatingOptions();
        }
        myGameManager.myBeautify.outline = !isActive;
    }

    /// <summary>
    /// Shows only the palette page chosen in the save manager. Tiles and walls each have their own
    /// page setting, and both the preview object and its clickable are switched together.
    /// </summary>
    public void UpdateDisplayGroups()
    {
        foreach (EditorClicakble prefs in allClickables)
        {
            if (prefs.actionType == 0)
            {
                if (prefs.displayGroup == myGameManager.mySaveManager.editorTileDisplayGroup)
                {
                    prefs.myMapPiece.gameObject.SetActive(true);
                    prefs.gameObject.SetActive(true);
                }
                else
                {
                    prefs.myMapPiece.gameObject.SetActive(false);
                    prefs.gameObject.SetActive(false);
                }
            }
            if (prefs.actionType == 1)
            {
                if (prefs.displayGroup == myGameManager.mySaveManager.editorWallDisplayGroup)
                {
                    prefs.myWall.gameObject.SetActive(true);
                    prefs.gameObject.SetActive(true);
                }
                else
                {
                    prefs.myWall.gameObject.SetActive(false);
                    prefs.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Instantiates every map piece prefab as a small preview on the tile tab, each with a
    /// clickable placed on it and added to allClickables.
    /// </summary>
    public void ProcessMapPieces()
    {
        // Use this modify the map pieces as a whole
        int mapPieceX = 0;
        int mapPieceY = 0;
        int counter = 0;
        foreach (GameObject go in myGameManager.myCryptMaster.allMapPiecePrefabs)
        {
            // Pieces are laid out 7 across (x 0-6) and 10 down (y 0-9), which gives 70 per page.
            // The 71st piece (index 70) wraps to x 0, y 0 with counter 1, so pages share positions
            // and UpdateDisplayGroups shows one at a time.
            if (mapPieceX > 6)
            {
                mapPieceX = 0;
                mapPieceY++;
            }
            if (mapPieceY > 9)
            {
                mapPieceX = 0;
                mapPieceY = 0;
                counter++;
            }
            GameObject newPiece = Instantiate(go.gameObject) as GameObject;
            newPiece.transform.parent = myMapPieceTab.transform;
            // Spacing is 1/4.4 units each way, with rows going downward from mapPieceStartNode.
            // The piece at x 1, y 1 sits at (0.227, -0.227) from the start node.
            newPiece.transform.position = new Vector3((float)mapPieceX / 4.4f, -(float)mapPieceY / 4.4f, 0) + mapPieceStartNode.transform.position;
            newPiece.transform.localEulerAngles = new Vector3(45, 225, 30);
            newPiece.transform.localScale = Vector3.one * 0.65f;
            mapPieceX++;
            MapPiece mpCompPiece = newPiece.GetComponent<MapPiece>();
            mpCompPiece.isInEditor = true;
            // The clickable copies the preview's position and rotation. actionType is not set
            // here, so tile entries rely on the prefab's value being 0, the value hover, click and
            // filtering treat as a tile.
            GameObject newInteraction = Instantiate(myClickablePrefab.gameObject) as GameObject;
            newInteraction.transform.parent = myMapPieceTab.transform;
            newInteraction.transform.position = newPiece.transform.position;
            newInteraction.transform.rotation = newPiece.transform.rotation;
            EditorClicakble eC = newInteraction.GetComponent<EditorClicakble>();
            eC.myMapPiece = mpCompPiece;
            eC.displayGroup = counter;
            allClickables.Add(eC);
            // Parts listed in allEditorDisabled are hidden on the preview; null entries are
            // skipped.
            foreach (GameObject allDisable in mpCompPiece.allEditorDisabled)
            {
                if (allDisable)
                {
                    allDisable.SetActive(false);
                }
            }
        }
    }
    /// <summary>
    /// Builds the wall palette the same way as ProcessMapPieces, with walls marked actionType 1.
    /// </summary>
    public void ProcessMapWalls()
    {
        int mapPieceX = 0;
        int mapPieceY = 0;
        int counter = 0;
        foreach (GameObject go in myGameManager.myCryptMaster.allWallPrefabs)
        {
            if (mapPieceX > 6)
            {
                mapPieceX = 0;
                mapPieceY++;
            }
            // Walls wrap after 7 columns and 7 rows (y 0-6), so each page holds 49 walls.
            if (mapPieceY > 6)
            {
                mapPieceX = 0;
                mapPieceY = 0;
                counter++;
            }
            GameObject newPiece = Instantiate(go.gameObject) as GameObject;
            newPiece.transform.parent = myWallPieceTab.transform;
            // Column spacing is 1/4.2 and row spacing 1/2.8, since wall previews are taller than
            // tiles.
            newPiece.transform.position = new Vector3((float)mapPieceX / 4.2f, -(float)mapPieceY / 2.8f, 0) + myWallPieceStartNode.transform.position;
            newPiece.transform.localEulerAngles = new Vector3(45, 225, 30);
            newPiece.transform.localScale = Vector3.one * 0.1f;
            // Naming the instance after its prefab removes Unity's "(Clone)" suffix, so
            // RaycastClick and RaycastHover see the prefab name.
            newPiece.name = go.name;
            mapPieceX++;
            MapWall mWCompPiece = newPiece.GetComponent<MapWall>();
            mWCompPiece.isInEditor = true;
            GameObject newInteraction = Instantiate(myClickablePrefab.gameObject) as GameObject;
            newInteraction.transform.parent = myWallPieceTab.transform;
            newInteraction.transform.position = newPiece.transform.position;
            newInteraction.transform.rotation = newPiece.transform.rotation;
            EditorClicakble eC = newInteraction.GetComponent<EditorClicakble>();
            eC.myWall = mWCompPiece;
            eC.actionType = 1;
            eC.displayGroup = counter;
            allClickables.Add(eC);
            foreach (GameObject allDisable in mWCompPiece.allEditorDisabled)
            {
                if (allDisable)
                {
                    allDisable.SetActive(false);
                }
            }
        }
    }
}
