/*
 * Runs the game's start-up and level loading. Start fixes the culture and frame rate, then
 * launches the StartProcess coroutine. StartProcess finds or creates the persistent save, spell
 * and Twitch objects, swaps placeholder audio and crypt managers for prefab instances, waits on
 * several loading flags, prepares the UI, then shows credits, the main menu or autoplay, and
 * starts the timed loops. Starting play runs StartGame, then StartGameDelayed, then
 * StartGameProcess, then LoadMap, then DelayedLoadMap, which steps through
 * myWorldManager.loadedLevelState from 0 to 3; LoadMapPost sets the last stage itself.
 * MainGameState is shared across these methods: -99 while loading, 0 on the menu, 1 in play and 99
 * while a map is being built.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using TMPro;
using Rewired;
using Random = UnityEngine.Random;
using System.Linq;
using System;
using UnityEngine.EventSystems;

public partial class GameManager : MonoBehaviour
{


    /// <summary>
    /// The order of steps matters: the save manager must exist before CheckLoadeTextFiles reads its
    /// isFirstLoad, and the coroutine stalls at each wait loop until another object raises the
    /// matching flag.
    /// </summary>
    IEnumerator StartProcess()
    {
        //CHECK FOR EXISTING SAVE MANAGER
        if (hasPrebuilt)
        {
            // In a prebuilt scene the save manager is already referenced, so it only needs to
            // survive scene loads.
            DontDestroyOnLoad(mySaveManager);
        }
        else
        {
            // A save manager kept by DontDestroyOnLoad from an earlier load of this scene (such as
            // the reload in ExitToMenuDelayed) is found here by name, so a second one is not
            // created.
            GameObject temp = GameObject.Find("SAVEMANAGER");
            if (temp == null)
            {
                // Renaming the instance to "SAVEMANAGER" is what lets the Find above match it on
                // later reloads; isFirstLoad is set to true only in this branch.
                GameObject trig = Instantiate(saveManagerPrefab.gameObject);
                trig.name = "SAVEMANAGER";
                mySaveManager = trig.GetComponent<SaveManager>();
                mySaveManager.myGameManager = this;
                mySaveManager.isFirstLoadSavePoint = true;
                DontDestroyOnLoad(trig);

                //NO SAVES EXISTED, FIRST LOAD
                mySaveManager.isFirstLoad = true;
            }
            else
            {
                // A reused save manager keeps its state, but it must be pointed at this new
                // GameManager because the old one went with the previous scene.
                mySaveManager = temp.GetComponent<SaveManager>();
                mySaveManager.myGameManager = this;
            }
        }


        //START LOAD PROCESS EARLY SO THERE'S MORE TIME FOR IT
        bool isFirstSaveWrite = CheckLoadeTextFiles(mySaveManager.isFirstLoad);

        // Checks once per frame; if hasLoadedLoadables is never set, nothing below this loop runs.
        while (!hasLoadedLoadables)
        {
            yield return null;
        }

        //ONLY SET ON FIRST LOAD
        if (!hasPrebuilt)
        {
            //===========SETUP AUDIO MANAGER============//
            //DESTROY PLACEHOLDER AUDIO MANAGER
            Destroy(myAudioManager.gameObject);
            // Destroy is deferred until the end of the frame, so the placeholder and the new
            // instance exist side by side for that frame.
            GameObject audioTemp = Instantiate(myAudioManagerPrefab);
            myAudioManager = audioTemp.GetComponent<AudioManager>();
            myAudioManager.myGameManager = this;
            myAudioManager.worldAudioContainer = audioWorldContainer;
            // Process is called only after myGameManager and worldAudioContainer are assigned,
            // because it may use them.
            myAudioManager.Process();

            //===========SETUP CRYPTMASTER============//
            //DESTROY PLACEHOLDER CRYPTMASTER
            Destroy(myCryptMaster.gameObject);
            GameObject cryptTemp = Instantiate(myCryptmasterPrefab);
            myCryptMaster = cryptTemp.GetComponent<CryptMaster>();
            myCryptMaster.myGameManager = this;
        }

        // Runs in both prebuilt and fresh starts, on whichever CryptMaster is now referenced.
        myCryptMaster.Process();

        if (!hasPrebuilt)
        {
            // The dictionary and the global shadow-distance shader value are set only when the
            // scene is not prebuilt.
            myWordDictionary.InitializeDictionaryArray();

            //GRAPHICS DISTANCE
            Shader.SetGlobalFloat("maxShadowDist", shadowDist);
        }

        // Release mode overrides the test settings so that Rewired input is used and combat is not
        // blocked; this must run before the controller setup further down reads useRewired.
        if (myTestBot.releaseMode)
        {
            myTestBot.useRewired = true;
            myTestBot.doesBlockCombat = false;
        }

        //===========SETUP SPELLMANAGER============//
        if (hasPrebuilt)
        {
            // Same find-or-create pattern as the save manager, keyed on the name "SPELLMANAGER".
            DontDestroyOnLoad(mySpellManager);
        }
        else
        {
            //CHECK FOR EXISTING SPELL MANAGER
            GameObject spellTemp = GameObject.Find("SPELLMANAGER");
            if (spellTemp == null)
            {
                // The name set here is what GameObject.Find matches on later scene reloads.
                GameObject trig = Instantiate(spellManagerPrefab.gameObject);
                trig.name = "SPELLMANAGER";
                mySpellManager = trig.GetComponent<SpellManager>();
                mySpellManager.myGameManager = this;
                DontDestroyOnLoad(trig);
            }
            else
            {
                // A surviving spell manager is re-linked to this GameManager instance.
                mySpellManager = spellTemp.GetComponent<SpellManager>();
                mySpellManager.myGameManager = this;
            }
        }

        print("RUNNING CRYPTMASTER! VERSION: " + Application.version);

        //CHECK IF FIRST LOAD ON THIS RUN
        if (mySaveManager.isFirstLoad)
        {
            // On the first load, the save manager receives the result of CheckLoadeTextFiles, and
            // start-up waits until it reports canLoadGameplay before loading external flags.
            mySaveManager.Process(isFirstSaveWrite);
            while (!mySaveManager.canLoadGameplay)
            {
                yield return null;
            }

            // Runs only after canLoadGameplay is true, so the flags are read from a loaded save.
            mySaveManager.LoadExternalFlags();
        }
        else
        {
            //SKIP CUTSCENE
            mySaveManager.isFirstLoadSavePoint = true;
            // A save manager that already existed means this is a return to the scene within the
            // same run, so the main menu is shown directly unless autoplay takes over.
            if (myMenuManager.CheckAutoPlay() == false)
            {
                myMenuManager.ShowMainMenu(true);
            }
            myMiniGameManager.Process();
        }

        //===========CONTROLLERS============//
        if (myTestBot.useRewired)
        {
            print("WARNING: USING REWIRED FOR INPUT!");
            // Input from here on is read from the Rewired player with id rewiredPlayerID.
            rewiredControl = Rewired.ReInput.players.GetPlayer(rewiredPlayerID);
        }
        else
        {
            print("WARNING: IGNORING REWIRED, USING UNITY.INPUT! FOR USE IN EDITOR ONLY!");
            // Without Rewired, its manager is disabled and Unity's own input is used.
            myRewiredManager.enabled = false;

            if (myTestBot.useJoypad)
            {
                print("ERROR: CONTROLLERS ARE NOT SUPPORTED WITHOUT REWIRED!");
                // Debug.Break pauses the editor so the unsupported joypad setting is seen at once.
                Debug.Break();
            }
        }

        if (!hasPrebuilt)
        {
            // The editor-only spell manager is disabled and then destroyed when the scene is not
            // prebuilt.
            mySpellManagerEditor.enabled = false;
            Destroy(mySpellManagerEditor.gameObject);
        }

        faderImg.gameObject.SetActive(true);
        // -99 keeps gameplay logic idle until StartGameProcess or the menu branch below sets
        // another state.
        MainGameState = -99; //initial load state
        // Moving the bottom container to y 9999 puts it far outside the camera view.
        bottomContainer.transform.position = new Vector3(0, 9999, 0);
        SetCamerasToFOV();

        // The loot prompt starts at the spell text container's world position, assigned here as
        // its local position.
        lootPrompt.transform.localPosition = spellTextContainer.transform.position;

        isDisplayingHUD = true;


        //INIT MANA GRAPHICS
        myManaCostContainer.baseScaler = 0;
        // A zero scale hides the mana cost graphic until something scales it up again.
        myManaCostContainer.transform.localScale = Vector3.zero;

        //TINTING
        SetImageColorsRecursively(canvasRect);

        //SETUP CONNECTIONS
        if (myMenuManager.allPlatforms[myMenuManager.currentPlatform].doesAllowTwitch)
        {
            // The Twitch controller is stored on the save manager so that it is created once and
            // reused after reloads; Unity's null check also treats a destroyed object as missing.
            if (!mySaveManager.myTwitchChat)
            {
                GameObject trig = Instantiate(twitchManagerPrefab.gameObject);
                trig.name = "TWITCHCONTROLLER";
                mySaveManager.myTwitchChat = trig.GetComponent<TwitchChat>();
                // TwitchIRC is read from the first child of the prefab instance, so the prefab
                // must keep it there.
                mySaveManager.myTwitchIRC = trig.transform.GetChild(0).gameObject.GetComponent<TwitchIRC>();
                mySaveManager.myTwitchChat.myGameManager = this;
                mySaveManager.myTwitchIRC.myGameManager = this;

                if (!hasPrebuilt)
                {
                    // Kept across loads only in non-prebuilt scenes, matching the other persistent
                    // objects.
                    DontDestroyOnLoad(trig);
                }

                mySaveManager.hasCreatedTwitchController = true;
            }
            else
            {
                mySaveManager.myTwitchChat.myGameManager = this;
                mySaveManager.myTwitchIRC.myGameManager = this;
            }
        }

        //INIT TWITCH CONNECTION
        if (mySaveManager.myTwitchIRC)
        {
            // The IRC object is active only while twitchOn is set, and the chat starts processing
            // only in that case.
            mySaveManager.myTwitchIRC.gameObject.SetActive(mySaveManager.twitchOn);
            if (mySaveManager.twitchOn) mySaveManager.myTwitchChat.Process(true);
        }

        //CHECK CURSOR HIDING
        if (myTestBot.hideMouse && myTestBot.releaseMode)
        {
            // The cursor is hidden only when both hideMouse and releaseMode are set.
            Cursor.visible = false;
        }

        if (myTestBot.useFlyingCamera)
        {
            flyCameraParent.gameObject.SetActive(true);
        }

        //INIT EVENTS
        battleTurnAdder = realtimeAdder;
        // The virtual keyboard stops detecting until StartGameProcess calls its Process.
        myVirtualKeyboard.isActiveDetecting = false;

        //INIT FADER
        saveGameText.color = new Color(1, 1, 1, 0);
        // Kept opaque; DelayedStart later lowers the fader one second after the timers start.
        faderImg.gameObject.SetActive(true);

        //INIT FOODSUPPLY
        if (mySaveManager)
        {
            mySaveManager.SetupFoodSupply();
        }

        // Runs alongside the rest of start-up and sets canLoadIngame, which StartGameDelayed waits
        // on.
        StartCoroutine(LoadGameplaySaves());

        myMenuManager.UpdateTopMenu();

        if (!myTestBot.showFPS)
        {
            fpsText.gameObject.SetActive(false);
        }

        //SETUP AUDIO
        if (!myTestBot.showEditor)
        {
            // Audio groups whose language differs from the save's language, compared
            // case-insensitively ("English" matches "english"), have their folder lists cleared so
            // that only the current language's audio stays.
            foreach (AudioManager.AudioGroup ag in myAudioManager.allAudioGroups)
            {
                //PURGE MODS IF NOT CURRENT LANG
                if (ag.language.ToLower() != mySaveManager.language.ToLower())
                {
                    ag.allGenericAudioFolders.Clear();
                    ag.allSpeachAudioFolders.Clear();
                    ag.allPlayerSpeachAudioFolders.Clear();
                    ag.allPlayerSpeachAudioFolders.Clear();
                }
            }
        }

        //HIDE MENU DEFAULTS
        myMenuManager.ShowMenuItems(false);

        //EDIT SETTINGS
        myTextManager.BannedOutline.SetActive(false);

        //INIT MENUS
        exitStartPos = exitMenu.transform.localPosition;
        // The exit menu is activated but pushed 1000 units up, out of view; exitStartPos keeps its
        // resting place so it can be moved back.
        exitMenu.SetActive(true);
        exitMenu.transform.localPosition += new Vector3(0, 1000, 0);
        OpenSkillContainer(false, "", false);

        // The combat manager's stored start is the enemy container's local position pushed 51
        // units along z.
        myCombatManager.battleContainerStartPos = enemyBattleContainer.transform.localPosition + new Vector3(0, 0, 51);

        //GRAPHICS
        myMenuManager.gameplayCanvas.enabled = false;
        // The gameplay camera and the loot objects stay off until a level loads.
        myCameraObj.SetActive(false);
        menuCameraBase = menuCamera.transform.position;
        foreach (Fingers f in allFingers)
        {
            f.lootWorldObj.SetActive(false);
        }

        //HIDE MAP
        mapContainer.SetActive(toggleMap);
        // The map and the party's map icon follow toggleMap; LoadMapPost later turns the map
        // container on.
        partyMapIcon.SetActive(toggleMap);

        //INIT FADER
        faderAlpha = 1;
        // The screen starts fully black (alpha 1) and fades at speed 2 once DelayedStart lowers
        // faderAlpha.
        faderAlphaLerp = 1;
        fadeSpeed = 2;
        faderWhite = 0;

        // canFakePush is turned on here, at start-up.
        canFakePush = true;

        // Sets up the in-game mini joypad displays; StartGameProcess calls this again when play
        // begins.
        myMenuManager.SetupIngameMiniJoys();

        // The main spell target's world position is kept as spellStartPos.
        spellStartPos = mainSpellTarget.transform.position;


        //HIDE UI IF DOING CAPTURES
        if (myTestBot.isRecordingClip)
        {
            // Recording mode hides the gameplay HUD from the first frame.
            HideGameplayHUDForRecording(true);
        }

        //START GAME CONTINUE
        if (!mySaveManager.hasDisplayedCredits && !myTestBot.warpIngame && !myTestBot.releaseMode
            ||
            !mySaveManager.hasDisplayedCredits && myTestBot.releaseMode)
        {
            // Credits run when they have not yet been shown and either release mode is on or,
            // outside release mode, warpIngame is off; for example, an editor run with warpIngame
            // set skips straight to the menu branch.
            myMenuManager.ShowCredits();
            mySaveManager.hasDisplayedCredits = true;
        }
        else
        {
            //START AUTO PLAY
            MainGameState = 0;
            // Credit logos are hidden because the credits are being skipped.
            foreach (MenuManager.CreditLogos cl in myMenuManager.allCreditLogos)
            {
                cl.logoParentContainer.SetActive(false);
            }
            
            //SHOULD WE AUTOPLAY
            if(myMenuManager.CheckAutoPlay() == false)
            {
                // As above: without autoplay the main menu opens, otherwise Autoplay starts.
                myMenuManager.ShowMainMenu(true);
            }
            else
            {
                myMenuManager.Autoplay(false);
            }
        }

        if (!myTestBot.releaseMode)
        {
            // Outside release mode the level loads at once, without the fade and without the
            // canLoadIngame wait that StartGameDelayed uses.
            StartGameProcess();
            myVirtualKeyboard.Process();

            //CONTROLS
            if (myTestBot.useJoypad)
            {
                // The control scheme follows the test bot's useJoypad setting.
                myMenuManager.SetupControls("joypad", true);
            }
            else
            {
                myMenuManager.SetupControls("keyboard", true);
            }
        }
        else
        {
            // In release mode the language component and the editing canvas are switched off.
            myCompLanguage.enabled = false;
            myMenuManager.editCanvasObject.SetActive(false);
        }

        SetVersionText();

        //SETUP SPELLS
        GenerateSpellDisplay(totalSpellText, spellTextSpacer);
        // The spell display letters are built first, then the spell creation window is set up in
        // its closed state.
        myBrainController.ProcessSpellCreationWindow(false, 0);

        //SETUP LOOKUP TABLES
        myOverworld.LoadNamesAndLinks();
        // Each manager builds its own name and link lookup data.
        myInventory.LoadNamesAndLinks();
        myMenuManager.LoadNamesAndLinks();

        //=================SETUP SUBTITLES=================//
        mySubtitleManager.Process();

        // Options are written out only once a language has been loaded.
        if (mySaveManager.hasLoadedLang)
        {
            //EXTERNAL SAVE
            mySaveManager.ExternallySaveOptions();
        }

        //PREVENT MUTING
        myAudioManager.mainChannelVol = 1;
        // All volume values start at 1, so a mute carried in from earlier state does not persist.
        myAudioManager.mainChannelVolMuter = 1;
        myAudioManager.savedPrevVOVolume = 1;
        mySaveManager.ClearScriptFlags();

        //STARTUP REPEATS
        InvokeRepeating("SuperFastLoop", 0.25f, 0.25f);
        // The timed loops are called by method name through InvokeRepeating, so renaming a method
        // stops its timer without a compile error; the periods are 0.25, 0.5, 1, 2 and 15 seconds.
        InvokeRepeating("FastLoop", 0.5f, 0.5f);
        InvokeRepeating("SlowLoop", 1, 1);
        InvokeRepeating("SuperSlowLoop", 2, 2);
        InvokeRepeating("SuperSuperSlowLoop", 15, 15);
        Invoke("DelayedStart", 1); //to prevent prematurely turning off black faders
    }

    /// <summary>
    /// The lookup key is built from an optional "EDITOR-" prefix plus the base phrase, so the
    /// lookup is asked for one of four keys, such as "EDITOR-DEMO version" or "version". The result
    /// is followed by the application version and the storefront name.
    /// </summary>
    private void SetVersionText()
    {
        string newSt = "";

        if (myTestBot.showEditor)
        {
            newSt = "EDITOR-";
        }

        if (myTestBot.isInDemoMode)
        {
            versionText.GetComponent<TextMeshProUGUI>().text = (mySaveManager.ReturnLookup("sentence", newSt+"DEMO version")+ "  " + Application.version + " " + mySaveManager.storefrontName);
        }
        else
        {
            versionText.GetComponent<TextMeshProUGUI>().text = (mySaveManager.ReturnLookup("sentence", newSt + "version") + "  " + Application.version + " " + mySaveManager.storefrontName);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Uses the invariant culture on this thread so that number formatting and parsing do not
        // depend on the player's system locale, for example a comma as the decimal separator.
        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;

        //reset theme
        if (!hasPrebuilt)
        {
            // A non-prebuilt start always resets to platform 0.
            myMenuManager.currentPlatform = 0;
        }

        // Frame rate is capped at 60.
        Application.targetFrameRate = 60;


        //SETUP SAVE MANAGER

        if (myTestBot.releaseMode)
        {
            // Release mode never shows the editor, whatever the test settings say.
            myTestBot.showEditor = false;
        }
        // All remaining start-up work is done in the coroutine so it can wait across frames.
        StartCoroutine(StartProcess());
    }

    /// <summary>
    /// Moves an object from the Cryptmaster camera's space to the game camera's space by moving it
    /// only, not rotating it: the camera-to-object offset is kept. For example, cmCamera at (0,0,0)
    /// with the object at (0,0,5) gives an offset of (0,0,-5); with the game camera at (10,0,0),
    /// the object moves to (10,0,5).
    /// </summary>
    public void CMToGameLayer(GameObject _targObj)
    {
        var offset = cmCamera.transform.position - _targObj.transform.position;
        ChangeLayersRecursively(_targObj.transform, "Default");

        _targObj.transform.position = myCameraObj.transform.position - offset;
    }

    /// <summary>
    /// The reverse of CMToGameLayer: the object keeps its offset from the game camera, now measured
    /// from cmCamera, and goes onto the "Cryptmaster" layer.
    /// </summary>
    public void GameToCMLayer(GameObject _targObj)
    {
        var offset = myCameraObj.transform.position - _targObj.transform.position ;
        ChangeLayersRecursively(_targObj.transform, "Cryptmaster");

        _targObj.transform.position = cmCamera.transform.position - offset;
    }

    /// <summary>
    /// Unlike CMToGameLayer, this rotates the offset as well: the world-axis offset from cmCamera
    /// is reapplied along the game camera's right, up and forward axes. For example, with cmCamera
    /// at the origin, the point (0,0,5) gives an offset of (0,0,-5), which becomes 5 units along
    /// the game camera's forward direction.
    /// </summary>
    public Vector3 CMToGameVector(Vector3 _targPos)
    {
        var targPos = _targPos;

        //PREP MENU POSITION
        Vector3 offset = cmCamera.transform.position - _targPos;
        targPos = (-myCameraObj.transform.right * offset.x + -myCameraObj.transform.forward * offset.z + -myCameraObj.transform.up * offset.y);
        targPos = myCameraObj.transform.position + new Vector3(targPos.x, targPos.y, targPos.z);
        return targPos;
    }

    /// <summary>
    /// Walks every descendant depth-first and adds its Image and TextMeshProUGUI components to the
    /// tint lists. An entry in allDoNotTint skips only that object's own components; its children
    /// are still visited. Text that is exactly black is left out. The lists are appended to and
    /// never cleared, so a second call adds each component again.
    /// </summary>
    private void SetImageColorsRecursively(Transform trans)
    {
        foreach (Transform child in trans)
        {
            if (!allDoNotTint.Contains(child.gameObject))
            {

                if (child.GetComponent<Image>() != null)
                {

                    allTintableImages.Add(child.GetComponent<Image>());
                }

                if (child.GetComponent<TextMeshProUGUI>() != null && child.GetComponent<TextMeshProUGUI>().color != Color.black)
                {
                    allTintableTMP.Add(child.GetComponent<TextMeshProUGUI>());
                }
            }
            SetImageColorsRecursively(child);
        }

    }

    //themes in future?
    public void SetColorProfile()
    {

    }

    /// <summary>
    /// Called one second after start-up; lowering faderAlpha starts the fade from black.
    /// </summary>
    void DelayedStart()
    {
        faderAlpha = 0;
        coverDoorBlackLerpOut = true;
        blackFadeInDelay = 0;

        //PRINT SPELLS IF NO SAVE
        if (mySpellManager)
        {
            // Lists the spells when a spell manager is present.
            mySpellManager.PrintSkills();
        }
    }

    /// <summary>
    /// Waits first for canLoadGameplay to become true and then for hasLoadedGameplay to be false;
    /// only then is the gameplay language file loaded and canLoadIngame raised for
    /// StartGameDelayed.
    /// </summary>
    IEnumerator LoadGameplaySaves()
    {
        while (!mySaveManager.canLoadGameplay)
        {
            yield return null;
        }

        while (mySaveManager.hasLoadedGameplay)
        {
            yield return null;
        }

        mySaveManager.LoadExternalLang("Gameplay", false, "/Language_", "gameplay");

        canLoadIngame = true;
    }

    /// <summary>
    /// In autoplay, exiting clears the saves and returns without the fade or scene reload.
    /// </summary>
    public void ExitToMenu()
    {
        if (myMenuManager.CheckAutoPlay())
        {
            mySaveManager.ClearAllSaves(true, false, false);
            return;
        }
        
        MainGameState = -99;
        // Gameplay enters the loading state before the delayed exit fades out and reloads.
        StartCoroutine("ExitToMenuDelayed");
    }

    /// <summary>
    /// Fades to black at speed 6, waits for any save in progress to finish, then waits another 3
    /// seconds. It then resets the save manager and reloads the active scene through Addressables
    /// in Single mode. Persistent objects survive the reload and are found by name again in
    /// StartProcess.
    /// </summary>
    IEnumerator ExitToMenuDelayed()
    {
        faderAlpha = 1;
        fadeSpeed = 6;

        //FORCE SAVE
        if (mySaveManager)
        {
            while (mySaveManager.currentlySaving)
            {
                yield return null;
            }
        }

        yield return new WaitForSeconds(3);

        mySaveManager.ResetAll();

        Scene currentScene = SceneManager.GetActiveScene();
        AsyncOperationHandle<UnityEngine.ResourceManagement.ResourceProviders.SceneInstance> handle = Addressables.LoadSceneAsync(currentScene.name, LoadSceneMode.Single);
        yield return handle;


        yield return new WaitForSeconds(2);
        faderAlpha = 0;
    }

    /// <summary>
    /// Sets the camera positions from their field of view; SlowLoop repeats this every second. Text
    /// and title cameras get z = clamp((fov - 40) * 4 / 100, 0, 1), so fov 60 gives 0.8, fov 70
    /// gives 1 and fov 30 gives 0.
    /// </summary>
    private void SetCamerasToFOV()
    {
        if (mySaveManager)
        {

            float lowCap = 40;

            float prop1 = 4;
            float prop2 = 0;
            float offset2 = 2;

            // The prop2 and offset2 starting values are always overwritten by the aspect check
            // below.
            textCamera.transform.position = new Vector3(0, 0, Mathf.Clamp(((textCamera.fieldOfView - lowCap) * prop1) / 100, 0, 1));
            titleCamera.transform.position = new Vector3(0, 0, Mathf.Clamp(((titleCamera.fieldOfView - lowCap) * prop1) / 100, 0, 1));

            //linearly interpolate between what is already there depending on proximity to ultrawide
            if (worldCamera.aspect < 1.65f)
            {
                //ps4
                prop2 = 16;
                offset2 = 35;
            }
            else
            {
                prop2 = 0;
                offset2 = 2;
            }

            // The UI camera's z is clamp((fov - 40) * 4 / -20, -10, 0) - 450 - offset2. At fov 60
            // and 16:9 (aspect about 1.78) this is -4 - 450 - 2 = -456 at y 0; at an aspect below
            // 1.65, such as 4:3, it is -4 - 450 - 35 = -489 at y 16.
            uiCamera.transform.position = new Vector3(0, prop2, Mathf.Clamp(((uiCamera.fieldOfView - lowCap) * prop1) / -20, -10, 0) - 450 - offset2);
        }
    }

    /// <summary>
    /// Started by name, so renaming StartGameDelayed breaks this call without a compile error.
    /// </summary>
    public void StartGame()
    {
        StartCoroutine("StartGameDelayed");
    }

    /// <summary>
    /// Fades to black at speed 11 and marks the save point for loading. It waits for
    /// LoadGameplaySaves to raise canLoadIngame before StartGameProcess runs, then clears the fader
    /// two seconds later.
    /// </summary>
    IEnumerator StartGameDelayed()
    {
        ResetVRCameras();

        faderAlpha = 1;
        fadeSpeed = 11;
        yield return new WaitForSeconds(2);

        //SKIP CUTSCENE
        mySaveManager.isFirstLoadSavePoint = true;

        while (!canLoadIngame)
        {
            yield return null;
        }

        StartGameProcess();
        myMenuManager.ShowMainMenu(false);
        yield return new WaitForSeconds(2);
        faderAlpha = 0;
    }

    /// <summary>
    /// Chooses the level name to load and starts it. With isFirstLoadSavePoint set and at least one
    /// save point, release mode or forceLoadAtSavePoint takes the current save point's level, and
    /// leaves the name empty if currentSavePoint is null. In every other case, release mode uses
    /// startLevel and the editor uses editorLevel.
    /// </summary>
    public void StartGameProcess()
    {
        MainGameState = 1;
        myMenuManager.isPlayingMenuMusic = false;

        //TEXT ENTRY
        myVirtualKeyboard.Process();

        myMenuManager.SetupIngameMiniJoys();

        myToolTip.HideAll(false);

        //SETUP EXTERNAL SAVE
        if (mySaveManager.hasLoadedLang)
        {
            // Options are exported only when a language has been loaded, as at start-up.
            mySaveManager.ExternallySaveOptions();
        }

        myMenuManager.mainMenuCanvasController.gameObject.SetActive(false);

        //LOAD HARDCODED MAP OR SAVE MAP
        string loadingLevelName = "";

        if (mySaveManager.isFirstLoadSavePoint
            &&
                mySaveManager.allSavePoints.Count > 0)
        {
            if (myTestBot.releaseMode
                ||
                (!myTestBot.releaseMode && myTestBot.forceLoadAtSavePoint))
            {

                if (mySaveManager.currentSavePoint != null)
                {
                    loadingLevelName = mySaveManager.currentSavePoint.levelName.ToLower();
                }

            }
            else if (myTestBot.releaseMode)
            {
                loadingLevelName = myTestBot.startLevel;
            }
            else
            {
                // Reached outside release mode when forceLoadAtSavePoint is off.
                loadingLevelName = myTestBot.editorLevel;
            }
        }
        else
        {
            if (myTestBot.releaseMode)
            {
                loadingLevelName = myTestBot.startLevel;
            }
            else
            {
                loadingLevelName = myTestBot.editorLevel;
            }
        }

        print("STARTED GAME PROCESS! " + loadingLevelName + " " + mySaveManager.isFirstLoadSavePoint);


        // The name is matched case-insensitively and the first match loads. An empty name prints
        // an error and pauses the editor; a non-empty name with no matching LevelFile leaves the
        // method with nothing loaded.
        if (loadingLevelName != "")
        {
            foreach (LevelFile lf in myCryptMaster.allLoadableLevels)
            {
                if (lf.levelName.ToLower() == loadingLevelName.ToLower())
                {
                    startLevelFile = lf;
                    LoadMap(startLevelFile, false, true);
                    myMenuManager.ShowMainMenu(false);
                    faderImg.gameObject.SetActive(true);
                    myMenuManager.gameplayCanvas.enabled = true;
                    return;
                }
            }
        }
        else
        {
            print("ERROR: CANNOT FIND LEVEL!");
            Debug.Break();
        }
    }


    public void QuitGameFromMenu()
    {
        Application.Quit();
    }

    /// <summary>
    /// blockTextSave and isLevelReloadingFirst stay set until UnblockSave runs at the end of
    /// DelayedLoadMap.
    /// </summary>
    public void LoadMap(LevelFile loadingLevel, bool _loadAtSave, bool _isFromDeath)
    {
        currentLevelFile = loadingLevel;
        isLevelReloadingFirst = true;

        blockTextSave = true;

        StartCoroutine(DelayedLoadMap(loadingLevel, _loadAtSave, _isFromDeath));
    }

    /// <summary>
    /// Loads in stages set by loadedLevelState. It resets the state to 0 and clears the map, then
    /// waits for stage 1 before generating. It waits for stage 2 before running LoadMapPost, and
    /// for stage 3, which LoadMapPost sets at its end, before restoring the camera and controls.
    /// </summary>
    IEnumerator DelayedLoadMap(LevelFile loadingLevel, bool _loadAtSave, bool _isFromDeath)
    {
        if (myCurrentMapPiece)
        {
            myMenuManager.lastMinimapPos = myCurrentMapPiece.transform.position;
        }
        myToolTip.canRotate = false;
        myWorldManager.loadedLevelState = 0;

        // Each load raises the shortcut counter until it reaches totalMacroMapShortcutAppearances,
        // and each such load sets the map scale cooldown to 4.
        if (currMacroMapShorcuts < totalMacroMapShortcutAppearances)
        {
            myMenuManager.mapTopScaleCooldown = 4;
            currMacroMapShorcuts++;
        }

        myCurrentMapPiece = null;
        oldMapPiece = null;
        currentStandTarget = null;

        blockMovement = true;
        MainGameState = 99;
        myWorldManager.ClearMap();
        // Camera state 2 is held while loading; ResetCam turns it back to 1.
        cameraState = 2;

        while (myWorldManager.loadedLevelState < 1)
        {
            yield return null;
        }

        StartGeneration(false);

        while (myWorldManager.loadedLevelState < 2)
        {
            yield return null;
        }

        StartCoroutine(LoadMapPost());

        while(myWorldManager.loadedLevelState < 3)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.1f);

        ResetCam();

        // Loads that come from a death also refill health and souls through RespawnParty.
        if (_isFromDeath)
        {
            RespawnParty();
        }

        UnlockControls();
        UnblockSave();

        yield return new WaitForSeconds(1);
        // One second after control returns, darkness may fade, the fog target is set to 0 and
        // tooltips may rotate again.
        canDarknessFade = true;
        targetFogDist = 0;
        myToolTip.canRotate = true;

        if (currentLevelFile)
        {
            myWorldManager.SetMacroMap(currentLevelFile.levelName);
        }
    }

    /// <summary>
    /// Clears every movement and input block that loading set, and makes both rigidbodies
    /// non-kinematic again so physics moves the party.
    /// </summary>
    void UnlockControls()
    {
        blockInput = 0;
        lockMovementPosition = false;
        partyCapsuleRigid.isKinematic = false;
        partyRigid.isKinematic = false;
        fadeSpeed = 1;
        canQueMovement = true;
        blockMovement = false;
        blackFadeInDelay = 0;
    }

    /// <summary>
    /// Resets health and combat after a death. The soul count becomes the larger of the last saved
    /// and active counts, but at least startMinSouls: saved 10 and active 4 give 10, while saved 2,
    /// active 3 and a minimum of 5 give 5.
    /// </summary>
    void RespawnParty()
    {
        foreach (CharacterHUD ch in allCharacterUI)
        {
            ch.ResetHealth();
        }

        haveAllDied = false;
        myCombatManager.isBlockingCombat = false;
        myCombatManager.EndBattleGraphics();

        if (currMacroMapShorcuts > totalMacroMapShortcutAppearances)
        {
            // A counter above the total is set back to two below it.
            currMacroMapShorcuts = totalMacroMapShortcutAppearances - 2;
        }

        //CHOOSE TO USE MIN SOUL OR SAVE SOUL
        int finalCount = mySaveManager.lastSaveSoulCount;

        if (mySaveManager.activeSoulCount > mySaveManager.lastSaveSoulCount)
        {
            finalCount = mySaveManager.activeSoulCount;
        }


        if (finalCount < startMinSouls)
        {
            finalCount = startMinSouls;
        }

        myManaContainer.myCount = finalCount;
        myManaContainer.UpdateCounter(0);
    }

    /// <summary>
    /// Puts the party on the map once generation is done. With no current map piece it snaps to a
    /// start zone; the loop has no break, so if several pieces are start zones the last one wins.
    /// The party sits cameraHeight + moveHeightOffset above the standing node.
    /// </summary>
    IEnumerator LoadMapPost()
    {
        //SETUP PLAYER POSITION
        if (!myCurrentMapPiece)
        {
            foreach (MapPiece mp in myWorldManager.allActiveMapPieces)
            {
                if (mp.isStartZone)
                {
                    print("found start zone, snapping to position!");
                    PartyControllerObj.transform.position = mp.standingNode.transform.position + new Vector3(0, cameraHeight + moveHeightOffset, 0);
                }
            }
        }

        //SNAP TO START
        InstantSnapPosition(lookDirection, true);

        // The next map piece is worked out from the inverse of the current look direction before
        // the look target is set.
        potentialMapPiece = GetPotentialMapPiece(myCurrentMapPiece, InverseMapVal(lookDirection), true);
        SetMapLookTarget(false);

        //LOAD FLAGS
        mySaveManager.CheckAllFlags(false);

        // The position snaps once more after 0.2 seconds, after flags are checked.
        yield return new WaitForSeconds(0.2f);

        InstantSnapPosition(lookDirection, false);
        // oldMapPiece is set to the current piece before UpdateToNewPosition, so it does not see a
        // stale previous piece.
        oldMapPiece = myCurrentMapPiece; 
        UpdateToNewPosition(false);

        //ENSURE MOVERS ARE CORRECT
        if (myCurrentMapPiece)
        {
            // Places the party on the current piece's standing node at the same height offset.
            PartyControllerObj.transform.position = myCurrentMapPiece.standingNode.transform.position + new Vector3(0, cameraHeight + moveHeightOffset, 0);
        }

        if (myCompanion)
        {
            // The companion starts at the party's position.
            myCompanion.transform.position = PartyControllerObj.transform.position;
        }

        if (currentLevelFile)
        {
            // The macro map is also set at the end of DelayedLoadMap, one second after control
            // returns.
            myWorldManager.SetMacroMap(currentLevelFile.levelName);
        }

        //INIT MINIMOVERS
        movementSmoother = PartyControllerObj.transform.position;

        //INIT MINIMOVERS
        myWorldManager.persistAudioContainer.transform.position = PartyControllerObj.transform.position;
        // The persistent audio container follows the party's start position and rotation;
        // cameraMoveBlend begins at the same point.
        myWorldManager.persistAudioContainer.transform.rotation = PartyControllerObj.transform.rotation;
        cameraMoveBlend = movementSmoother;

        mapContainer.SetActive(true);
        // hasLoadedIngame is set at this point in LoadMapPost.
        hasLoadedIngame = true;

        if (myTestBot.showEditor)
        {
            myEditManager.GenerateActiveLevel();
        }

        myAudioManager.UpdateAllWorldAudio();
        targetFogDist = 1f;

        yield return new WaitForSeconds(0.4f);

        // A startup script runs when one is set and either the test bot does not block it or
        // release mode is on. It is cleared right after, so it runs once.
        if ((startupCryptScript != null && !myTestBot.blockCryptMasterStartup)
            ||
            (myTestBot.releaseMode && startupCryptScript != null))
        {
            myCryptMaster.ProcessScript(startupCryptScript, true, false);
            startupCryptScript = null;
        }

        DeactivateVeil();
        isCoveringLoadWithBlack = false;
        // Setting stage 3 releases the last wait in DelayedLoadMap.
        myWorldManager.loadedLevelState = 3;
        print("STAGE" + myWorldManager.loadedLevelState + ": POST MAP COMPLETE");

    }

    /// <summary>
    /// Undoes the save block set in LoadMap and returns the game to the play state with menu items
    /// shown.
    /// </summary>
    void UnblockSave()
    {
        blockTextSave = false;
        MainGameState = 1;
        myMenuManager.ShowMenuItems(true);
        isLevelReloadingFirst = false;
    }

    /// <summary>
    /// Reveals letters of the current item guess. Letters in allItemLetters are matched by index to
    /// characters of currentItemGuess, so the guess must be at least as long as that list.
    /// newCompString gathers the characters of unrevealed letters only, in the same order as
    /// actualNonRevealedLetters. Nothing happens unless more than two letters are still hidden.
    /// </summary>
    public void AutoFillFirstItemLetter(bool _doesFillFromStart, int fillCount)
    {
        if (myCryptMaster.currentCryptScript != null)
        {
            string compString = myCryptMaster.currentItemGuess;
            string newCompString = "";
            //FILTER OUT LETTERS ALREADY REVEALED
            List <SpellLetter> actualNonRevealedLetters = new List<SpellLetter>();

            int tally = 0;
            foreach (SpellLetter sl in allItemLetters)
            {
                if (!sl.hasRevealed)
                {
                    actualNonRevealedLetters.Add(sl);
                    newCompString += compString[tally];
                }

                tally++;
            }

            //FILL FIRST LETTER OF EVERY WORD, WILL ALWAYS LEAVE ONE FOR PLAYER
            if (actualNonRevealedLetters.Count > 2)
            {
                // The clamp uses the guess's full length, not the hidden count: for "SWORD" with
                // nothing revealed, a fillCount of 10 becomes 3, which reveals S, W and O.
                fillCount = Mathf.Clamp(fillCount, 0, myCryptMaster.currentItemGuess.Length - 2);
                if (_doesFillFromStart == false)
                {
                    // The random mode reveals exactly one hidden letter and ignores fillCount.
                    int randomLetter = Random.Range(0, actualNonRevealedLetters.Count);


                    SpellLetter rl = actualNonRevealedLetters[randomLetter];
                    rl.hasRevealed = true;

                    //UPDATE BASE TEXT - USE ON START
                    rl.myBaseText = newCompString[randomLetter].ToString().ToUpper();

                    //UPDATE TMP - USE IF ALREADY STARTED
                    rl.myText.text = rl.myBaseText;

                }
                else
                {
                    // The first fillCount hidden letters are revealed in order, using the same
                    // index into newCompString.
                    int pp = 0;
                    foreach (SpellLetter sl in actualNonRevealedLetters)
                    {
                        if (pp < fillCount)
                        {
                            sl.hasRevealed = true;

                            //UPDATE BASE TEXT - USE ON START
                            sl.myBaseText = newCompString[pp].ToString().ToUpper();

                            //UPDATE TMP - USE IF ALREADY STARTED
                            sl.myText.text = sl.myBaseText;
                        }

                        pp++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Creates displayCount letter slots under spellTextContainer, spaced along world x: with a
    /// spacer of 0.5, slot 3 sits 1.5 units right of the container. SetParent keeps the local
    /// transform, and the world position is set afterwards. Each slot starts inactive.
    /// </summary>
    void GenerateSpellDisplay(int displayCount, float displaySpacer)
    {
        for (int i = 0; i < displayCount; i++)
        {
            GameObject newLetterSlot = Instantiate(spellLetterDisplayPrefab).gameObject;
            SpellLetterDisplay tempSLD = newLetterSlot.GetComponent<SpellLetterDisplay>();
            newLetterSlot.transform.SetParent(spellTextContainer.transform, false);
            newLetterSlot.transform.position = spellTextContainer.transform.position + new Vector3(i * displaySpacer, 0, 0);
            allSpellLetterDisplays.Add(tempSLD);
            //only display chars that are displayed in the text
            tempSLD.isActive = false;
        }

        BreakSpellText(true);
    }

    /// <summary>
    /// Calls myWorldManager.GenerateMap with the editor-reposition setting passed in.
    /// </summary>
    public void StartGeneration(bool _useEditorReposition)
    {

        print("STARTING MAP GENERATION");
        myWorldManager.GenerateMap(_useEditorReposition);
    }

    /// <summary>
    /// Only the loading camera state 2 is changed; other states are left as they are.
    /// </summary>
    void ResetCam()
    {
        if (cameraState == 2)
        {
            cameraState = 1;
        }
    }


    /// <summary>
    /// Runs every 2 seconds. On the menu it picks new random camera drift targets; the integer
    /// Random.Range excludes its upper bound, so y falls between -11 and 21. It also gives an
    /// active hourglass a new random rotation target of up to 5 degrees on each axis.
    /// </summary>
    void SuperSlowLoop()
    {
        if (MainGameState == 0)
        {

            menuCameraTargExtra = new Vector3(0, Random.Range(-11, 22), Random.Range(-11, 11));
            menuCameraPosTargLerp = new Vector3(Random.Range(-22, 22), Random.Range(-5, 5), 0);
        }

        if (myCombatManager.isHourglassActive)
        {
            myCombatManager.hourglassRandRotTarg = new Vector3(Random.Range(-5f, 5f), Random.Range(-5f, 5f), Random.Range(-5f, 5f));
        }
    }

    /// <summary>
    /// Runs every 15 seconds through SuperSuperSlowLoop and needs a non-empty allEmoteEvents list.
    /// The chance roll is an integer from 0 to 99, so a percentChance of 100 always plays and 0
    /// never does.
    /// </summary>
    void CheckEmotes()
    {
        if (IsBlockedCheck(true, false) == false)
        {
            EmoteEvent randomEmote = allEmoteEvents[Random.Range(0, allEmoteEvents.Count)];

            if (randomEmote != null && Random.Range(0, 100) < randomEmote.percentChance)
            {
                PlayEmote(randomEmote);
            }
        }
    }

    /// <summary>
    /// Sends each non-empty step to the event manager in list order.
    /// </summary>
    public void PlayEmote(EmoteEvent _et)
    {
        for (int i = 0; i < _et.allEventSteps.Count; i++)
        {
            if (_et.allEventSteps[i] != "")
            {
                myEventManager.ProcessEvent(_et.allEventSteps[i]);
            }
        }
        
    }

    /// <summary>
    /// Flags are rechecked only in the play state and while the Cryptmaster is not running or
    /// trying to run.
    /// </summary>
    void SuperSuperSlowLoop()
    {
        if (MainGameState == 1 && myCryptMaster.isCryptmasterRunningOrAttemptingToRun() == false)
        {
            mySaveManager.CheckAllFlags(false);
        }

        CheckEmotes();
    }

    /// <summary>
    /// Tags the root and its whole subtree; Unity throws if the tag is not defined in the project.
    /// </summary>
    public void AddTagRecursively(Transform trans, string tag)
    {
        trans.gameObject.tag = tag;

        if (trans.childCount > 0)
        {
            foreach (Transform child in trans)
            {
                AddTagRecursively(child, tag);
            }
        }

    }
    /// <summary>
    /// Runs once per second, so ingameTime counts seconds, and the flags marked addValEverySecond
    /// gain 1 per second except while the Cryptmaster runs. The FPS readout uses only the last
    /// frame: an unscaled delta of 0.016 gives 62 after truncation.
    /// </summary>
    void SlowLoop()
    {
        //KEEP CAMERA SCALED CORRECTLY
        SetCamerasToFOV();

        if (MainGameState == 0)
        {
            menuCameraTarg = new Vector3(0, Random.Range(1, 2), 0);
        }

        //turn if the player is in battle zone
        myCombatManager.CheckPlayersAlive();

        // Gives the spell a new random jitter target of up to 0.1 on each axis every second.
        spellLerp = new Vector3(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f));

        if (mySaveManager.ingameTime >= Int32.MaxValue)
        {
            // On reaching Int32.MaxValue the counter restarts at 100 rather than overflowing.
            mySaveManager.ingameTime = 100; //fallback for restart from bad save
        }
        else
        {
            mySaveManager.ingameTime++;
        }

        //run flag counters
        if (myCryptMaster.isCryptmasterRunningOrAttemptingToRun() == false)
        {

            foreach (SaveManager.SaveFlag s in mySaveManager.allFlags)
            {
                if (s.addValEverySecond && s.isActive)
                {
                    s.storedVal += 1;
                }
            }
        }

        //DEBUG
        if (myTestBot.showFPS)
        {
            fpsText.text = "FPS:" + ((int)(1/Time.unscaledDeltaTime)).ToString();
        }

    }

    /// <summary>
    /// Runs every half second and switches textEntryScaler between 0.5 and 0, so one full pulse
    /// takes a second.
    /// </summary>
    void FastLoop()
    {
        if (textEntryScaleOn)
        {
            textEntryScaler = 0.5f;

            textEntryScaleOn = !textEntryScaleOn;
        }
        else
        {
            textEntryScaler = 0;

            textEntryScaleOn = !textEntryScaleOn;
        }
    }

}
