/*
 * Holds the shared state of the game as inspector-wired fields, grouped by region headers, and
 * adds helpers for screen mapping and data files. UpdateUIPos maps a world position through a
 * given camera into coordinates centred on the canvas rect. The file helpers work on allLoadables,
 * a list of text data files bundled as TextAssets. CheckLoadeTextFiles copies them into
 * Application.persistentDataPath and records where each copy lives, BackupSaveFiles copies those
 * recorded files into Application.dataPath, and CreateBackupFiles copies the persistent files into
 * separately named backups. BackupSaveFiles reads actualFileLocation, so CheckLoadeTextFiles must
 * have run before it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Rewired;
using AtmosphericHeightFog;
using BeautifyEffect;
using TMPro;
using UnityEngine.UI;
using System.IO;
using UnityEngine.EventSystems;


public partial class GameManager : MonoBehaviour {


    public GraphicRaycaster m_Raycaster;
    public EventSystem m_EventSystem;

    public Text debugText;
    public Text fpsText;

    #region Managers
    /// <summary>
    /// Set to true at the end of CheckLoadeTextFiles, once every loadable that passes the editor
    /// filter has had its actualFileLocation assigned.
    /// </summary>
    bool hasLoadedLoadables = false;
    /// <summary>
    /// Every file helper here walks this list in order. ReturnLoadable searches it by name. Entries
    /// flagged isEditor are skipped by CheckLoadeTextFiles and BackupSaveFiles when
    /// myTestBot.releaseMode is true, but CreateBackupFiles processes every entry regardless of
    /// that flag.
    /// </summary>
    public List<Loadables> allLoadables = new List<Loadables>();
    /// <summary>
    /// The Header attributes only group fields in the Unity inspector; they have no effect at
    /// runtime.
    /// </summary>
    [Header("Managers")]
    public ControlManager myControlManager;
    public CombatManager myCombatManager;
    public SubtitleManager mySubtitleManager;
    public EventManager myEventManager;
    public WorldManager myWorldManager;
    public TextManager myTextManager;
    public MenuManager myMenuManager;
    public Inventory myInventory;
    public AudioManager myAudioManager;
    public GameObject myAudioManagerPrefab;
    public GameObject audioWorldContainer;
    public GameObject myCryptmasterPrefab;
    public CryptMaster myCryptMaster;
    public EditManager myEditManager;
    public TestBot myTestBot;
    public SpellManager mySpellManager;
    public SaveManager mySaveManager;
    public GameObject saveManagerPrefab;
    public GameObject spellManagerPrefab;
    public GameObject twitchManagerPrefab;
    public List<GameObject> allStoreManagerPrefabs = new List<GameObject>();
    public BrainController myBrainController;
    public VirtualKeyboard myVirtualKeyboard;
    public CompileLanguages myCompLanguage;
    public Overworld myOverworld;

    public MiniGameManager myMiniGameManager;

    public WordDictionary myWordDictionary;

    public TwitchUI myTwitchUI;

    public FlyCamera myFlyCamera;
    public GameObject flyCameraParent;

    public bool hasUsedEnter;
    public bool hasUsedEscape;
    public bool editorBlock = false;
    bool hasMinedBugs;

        [Header("EDITOR Managers")]
        public SpellManager mySpellManagerEditor;
        #endregion
        #region Containers
        [Header("Containers")]
        public GameObject shakerContainer;
    public GameObject skillSubContainer;
    public GameObject characterContainer;
    public RectTransform inventoryContainer;
    public GameObject worldContainer;
    public GameObject bottomContainer;
    public GameObject itemContainer;
    public GameObject SaveGameContainer;
    public RectTransform enemyBattleContainer;
    public GameObject specialTextContainer;
    public GameObject worldEnemyContainer;
    public GameObject optionsContainer;



    bool isDisplayingHUD;

    #endregion
    #region Controls And Rewired
    [Header("Controls/Rewired")]
    public Vector3 virtualKeyboardOffset;
    public Vector3 standardOffset;
    public bool isMouseGrabbing = false;
    public bool isBlockingTyping;
    public bool isScriptisBlockingTyping;
    public Player rewiredControl;
    public int rewiredPlayerID = 0;
    public InputManager myRewiredManager;
    public Trap myCompanion;
    #endregion
    #region Cryptmaster
    [Header("CryptMaster")]
    public CryptmasterScript startupCryptScript;
    public Renderer backingRend;
    public string clipName;
    public float cryptmasterBlurTarg;
    public GameObject npcNameController;
    public GameObject itemMount;
    public GameObject itemCounterContainer;
    public GameObject coverDoorMount;
    public GameObject coverDoorMountExit;
    public string savedTextEntry;
    public ColorProfile currProfile;
    public List<ColorProfile> allColorProfiles = new List<ColorProfile>();
    public List<CryptmasterScript> allDeadScripts = new List<CryptmasterScript>();
    public List<EmoteEvent> allEmoteEvents = new List<EmoteEvent>();
    public List<EmoteEvent> allStaticEmoteEvents = new List<EmoteEvent>();
    #region Fog Controls
    [Header("Fog")]
    public Renderer fogRend;
    public float currentFogDist;
    public float targetFogDist;
    public float maxFogDist;
    public Light worldLight;
    public HeightFogGlobal heightFogController;
    #endregion

    public NPC currentlyLoadedNPC;
    public List<NPC> allNPCs = new List<NPC>();

    #endregion

    [Header("Enemy")]
    #region Enemy Vars
    //World Stuff
    public TextMeshProUGUI enemyOptionalName;
    public string currentMurderWord = "";
    public string currentPassiveMurderWord = "";
    public bool realtimeEnemyMove;
    public int maxSeekRange;
    public GameObject footEffectsPrefab;
    public GameObject enemyLetterContainer;
    public List<Enemy> allEnemies = new List<Enemy>();
    public List<NameDefinition> allEnemyLetters = new List<NameDefinition>();
    public List<NameDefinition> allEnemyLettersActive = new List<NameDefinition>();
    public List<string> allRagdollObjectNames = new List<string>();

    //World Map Stuff
    public bool canTargetEnemy;
    public float currentEnemyDamage;
    public bool hasLoadedAllEnemies;
    public bool canEnemyAttack;

    //TURN-BASED COMBAT
    public Enemy currentlyLoadedEnemy;
    public TextMeshProUGUI hitEnemyText;
    public string lastEnemyName;
    #endregion

    #region Variables

    [Header("Variables")]
    public bool blockActions = false;

    public int MainGameState = 0;



    public float blockInput = 0.0f;
    public bool isAtTarget;
    public float moveTimer = 0.0f;
    bool canSetWorldText;
    public bool canLoadIngame;

    bool isBlockingKickingToCheck;
    public bool hasPrebuilt;

    #endregion
    #region Manager Containers And Vars

    #region SoulStone Orb Stuff
    [Header("ManaContainer/SoulStone")]
    public GameObject orbLerpObject;
    public GameObject orbSpiritPrefab;
    public Vector3 lastEnemyPos;
    public ManaContainer myManaContainer;
    public List<OrbSpirit> allOrbSpirits = new List<OrbSpirit>();


    public ManaContainer myManaCostContainer;
    public ManaContainer myManaMainCostContainer;

    public bool canDieFromNoSouls;
    public int startMinSouls;

    #endregion
    #endregion
    #region PostProcessing Stuff
    [Header("Camera")]
    public GameObject SpellMountEffectSpawn;
    public Vector3 lookMode;
    public Beautify myBeautify;
    public Beautify myBeautifyUI;
    public Beautify myBeautifyUI_Mobile;
    public float blurTarg;
    public float shadowDist;

    public float globalDarken;
    public float globalShaderBrighten;
    public float globalShadow;

    public bool isBlinded;
    public float cameraForwardPush;

    float cameraForwardPushLerp;
    public float camPanOffset;
    public float camPanOffsetLerp;

    public bool isCameraBlurring;
    public float cameraBlurSpeed;
    public CameraFilterPack_Distortion_FishEye myFisheye;
    public CameraFilterPack_Blur_Radial_Fast myRadial;

    public CameraFilterPack_Blur_Radial_Fast myCMRadial;

    Vector3 subtleCamRot;
    Vector3 subtleCamRotLerp;

    public GameObject heightFogObj;
    public CalmWater.CameraDepthMode waterDepthRend;

    public HighlightingSystem.HighlightingRenderer UIHighlighter;
    public HighlightingSystem.HighlightingRenderer OptionsHighlighter;




    #endregion

    #region Camera

    float cameraWindUpRotate;

    public Vector3 cameraMoveBlend;
    public int drawDistance;
    public float fisheyeIntensity;
    public float radialIntensity;
    public float addFisheyeIntensity;
    public float addRadialIntensity;
    float addFisheyeIntensityLerp;
    public bool blockLookTarget;
    public GameObject cameraRotTarget;
    public float cameraLookHeight;
    public float cameraHeight;
    public GameObject myMenuCameraObj;
    public GameObject myCameraObj;
    /// <summary>
    /// Any of these cameras can be passed to UpdateUIPos, which projects through whichever camera
    /// it receives.
    /// </summary>
    public Camera worldCamera, titleCamera, textCamera, uiCamera, cmCamera;
    public float camFOV;
    public float camFOVTarget;
    public Vector3 baseCamPosition;
    public List<CameraSetups> allCameraSetups = new List<CameraSetups>();
    public float cameraShaker;


    public int cameraState;
    public bool hasQuestEnded;
    public bool closeToEndPoint;
    public bool canDarknessFade;

    #endregion

    #region TUTORIAL
    [Header("Tutorial")]
    public Tooltip myToolTip;
    public int tutorialWordCollection = 0;


    public float tutorialBlocker;
    public GameObject tutorialVeil, currentTutorialVeil;
    public int tutorialCounter = 0;

    #endregion

    [Header("Map")]

    #region Map
    public bool isRespawnLoading;
    public bool forceLoadOnStartZone;
    public string overrideSaveText;
    public Vector3 mapLoadPosition;
    public bool loadingMapAtPosition = false;
    public LevelFile startLevelFile;
    public LevelFile currentLevelFile;
    public GameObject playerDirFacerMap;
    public GameObject partyMapIcon;
    public bool toggleMap = false;
    public Vector3 lookTarget;
    public MapPiece oldMapPiece;
    public MapPiece myCurrentMapPiece;
    public MapPiece potentialMapPiece;
    public GameObject potentialItemTarget, potentialDoorTarget;
    public MapWall potentialMapWall;
    public GameObject currentStandTarget;
    public GameObject mapPiecePrefab;
    public GameObject mapContainer;
    public float mapSpacer;
    public float heightSpacer;
    public bool hasMapProcessed;
    public bool canKickDoor;
    public bool hasKicked;
    public bool canFlee;
    public int lookDirection;
    public bool blockTextSave;
    public bool isLevelReloadingFirst = true;
    public List<Vector3> allExitPoints = new List<Vector3>();
    public List<Blockers> allActiveBlockers = new List<Blockers>();
    public List<CollectionContainer> allActiveContainers = new List<CollectionContainer>();
    public List<CollectionContainer> allDeactivatedContainers = new List<CollectionContainer>();
    public List<Trap> allTraps = new List<Trap>();
    public List<Trap> allPotionTraps = new List<Trap>();
    public float setHeightObjectHeight;
    #endregion

    [Header("Letter Collection")]

    #region Letter Collection
    public GameObject collectLetterContainer;
    public GameObject collectLetterPrefab;
    public List<CollectedLetter> allCollectLetters = new List<CollectedLetter>();
    public List<SpellLetter> allItemLetters = new List<SpellLetter>();
    public List<SpellLetter> allMovementLetters = new List<SpellLetter>();
    public List<WorldLetter> allWorldLetters = new List<WorldLetter>();


    public bool blockFoodSpawn;
    public GameObject itemLetterPrefab;
    public GameObject itemNameContainer;
    public TextMeshPro activeLinkedItemText;

    public GameObject movementLetterParent;
    public string currentMoveWordName;
    #endregion


    #region Spell Components
    [Header("Spell Components")]
    public bool hasProcessedLetterRaycast;

    public GameObject nocastIcon;
    public bool noCast;

    public GameObject textEntrySpacer;

    //Used for enter effect
    public bool textEntryScaleOn;
    public float textEntryScaler;
    public Renderer textEntryRend;



    public GameObject spellLetterPrefab;
    public GameObject nameLetterPrefab;
    public GameObject spellContainer;
    public GameObject mainSpellTarget;
    public float spellTextSpacing = 1.0f;

    public bool isSpecialTextEntry;
    public Vector3 spellStartPos;
    public Vector3 spellLerpPos;
    public Vector3 spellLerp;


    public bool enterSpellSucess;
    public float completedUpscaler;
    public bool hasCompletedWordDisplay;
    public string currentTypedSpell;
    public bool isInSpellMode;
    public float blockSpellStart;
    public List<string> allTypedSpellChars = new List<string>();
    public List<RaycastClickUpdate> allRaycastClickUpdates = new List<RaycastClickUpdate>();


    //CREATOR STUFF
    public GameObject spellLetterDisplayPrefab;
    public GameObject spellTextContainer;
    public int totalSpellText;
    public float spellTextSpacer;
    public List<SpellLetterDisplay> allSpellLetterDisplays = new List<SpellLetterDisplay>();

    public bool isInSpellCreationMode;



    public bool isAtoZActive;
    public float AtoZTimer;
    public string getString;
    public string craftString;
    public bool isGetActive;
    public bool isCraftingActive;
    public bool DraggableLetterActive;


    #endregion
    #region PartyActions

    [Header("Party")]
    #region Party
    //PARTY ACTIONS
    public int partySkillLevel;
    public GameObject PartyControllerObj;
    public List<CharacterHUD> allCharacterUI = new List<CharacterHUD>();
    public List<CharacterHUD> allAliveCharacterUI = new List<CharacterHUD>();
    public List<Thrown> allThrown = new List<Thrown>();
    public List<GameObject> allThrownPrefabs = new List<GameObject>();
    public GameObject partySubController;
    public GameObject cameraFootMount;
    public Rigidbody partyRigid;
    public Rigidbody partyCapsuleRigid;
    bool prevMoveBackward;
    public float partyForwardPosOffset;
    public bool canFakePush;
    public GameObject throwObjectRaycast;
    public bool isPartyTooClose;
    public float partySpeedDampener;

    public ParticleSystem footParticles;

    public bool isBlockingBetweenMovement;

   
    public Vector3 movementSmoother;
    public float additionalSmoothing;
    float additionalSmoothingLerp;

    //WARP MOVEMENT
    public bool isMovingToWarp;
    public bool lockMovementPosition;
    public float warpMoveOffset;

    public bool isWarping;

    public bool tutorialEffects;

    public bool blockMovement;

    public float moveHeightOffset;



    public bool isReversing;
    public bool canReverse;

    public bool haveAllDied;

    public float partyRotSpeed;
    public float partyRotSpeedTarg;

    public float partyAdditionalHeightMove;
    public float partyAdditionalHeightMoveTarg;

    public int partyMoveType;
    public List<moveType> allMoveTypes = new List<moveType>();

    public GameObject partyRaycatcher;

    public float partyMoveSpeed;

    public float partyMoveSpeedTarg;
    public float partyMoveSpeedLerp;
    float partyMoveSpeedActual;

    public bool canTurn;

    public float defaultPartySpeed;
    float fallSpeed;

    public int bobDirection;

    public float bobTarget;

    public float bobLerp;

    public int queMovementDir;
    public bool isQueingMovement;
    public bool canQueMovement;
    public float blockRot;
    public bool autoQueMovement;
    public int autoQueMovementDir;

    #endregion
    #endregion
    #region Turn Based
    [Header("TurnBased")]
    public float realtimeAdder = 0.6f;
    public float battleTurnAdder = 0.2f;
    public float turnbasedSubtract = 0.6f;
    #endregion
    #region Looting And Levelup
    [Header("Looting & LevelUp")]
    public CharacterHUD storedLevelUpChar;
    public bool isLooting;
    public bool isLevelingUp;
    public int currentHover;
    public bool hasSelectedHover;
    public GameObject lootPrompt;
    public TextMeshProUGUI lootPromptText;
    public List<Fingers> allFingers = new List<Fingers>();

    #endregion




    #region Modify Words
    [Header("Text Modification")]
    public string wordModificationType;

    public string wordModA;

    public string wordModB;

    public string enemyWordModificationType;

    public string enemyWordModA;

    public string enemyWordModB;

    #endregion

    #region UI STUFF
    [Header("UI Menu")]
    public TextMeshProUGUI saveGameText;

    public Vector2 exitStartPos;

    public GameObject exitMenu;

    public bool isExitMenuAcitve;

    public float caratBlockTimer;

    public GameObject versionText;

    public TextMeshProUGUI skillName, skillDescription;

    public GameObject menuCrypteyeLeft, menuCrypteyeRight, menuCryptTarget;

    public InputField debugInputField;

    public GameObject mainMenuStart, mainMenuQuit, mainMenuDebug;

    public bool hasLoadedIngame = false;

    public GameObject UIMenuContainer;
    #endregion

    [Header("UI Dependencies")]

    #region UI Dependencies
    public bool blockMainBars;
    public NameDefinition nameHighlight;
    public bool hideCharacterBars;
    public bool hideTopBars;
    public bool blockSkillReset;

    public Text specialEventText;

    public GameObject displayDefObj;

    /// <summary>
    /// UpdateUIPos multiplies viewport coordinates by this rect's sizeDelta, so the rect's
    /// sizeDelta must equal the canvas width and height for the mapping to land correctly.
    /// </summary>
    public RectTransform canvasRect;

    public bool isClearingSaves;

    public UnityEngine.UI.Image faderImg, faderImgMenu;
    public float faderAlpha, faderAlphaLerp;
    public bool doesFadeToBlack;

    public UnityEngine.UI.Image faderImgWhite;
    public float faderWhite, faderWhiteLerp;
    public float fadeSpeed;
    public float textWhitener = 0.0f;
    public bool block1234;
    public bool canShow1234;
    public List<GameObject> allDoNotTint = new List<GameObject>();
    public List<Image> allTintableImages = new List<Image>();
    public List<TextMeshProUGUI> allTintableTMP = new List<TextMeshProUGUI>();
    public List<GameObject> gameplayHideList = new List<GameObject>();
    #endregion
    #region Compass

    [Header("Compass")]
    public GameObject worldCompass;
    public GameObject CompassPiecePrefab;
    public GameObject compassRing;

    public float compassOffsetLerp;

    public GameObject compassParent;
    public List<GameObject> allCompassPieces = new List<GameObject>();
    #endregion

    [Header("MenuWorld")]
    #region MenuWorld
    public GameObject menuCamera;
    public Vector3 menuCameraTarg;
    public Vector3 menuCameraTargExtra;
    public Quaternion menuMiddleLerp;
    public Vector3 menuCameraPosTarg;
    public Vector3 menuCameraPosTargLerp;
    public Vector3 menuCameraBase;

    #endregion

    [Header("Black Fader")]
    public GameObject blackBackdrop;
    public Renderer blackBackdropRend, blackBackdropFrontRend;
    public Texture defaultBoxTexture;
    public float blackBackdropFader;
    public float storedBlackBackdropFader;

    public bool isCoverDoorLerpingOut;
    public bool coverDoorBlackLerpOut;


    public bool isBlockingBackdropBlur;
    public float blackFadeInDelay;
    public bool isCoveringLoadWithBlack;

    [Header("View Arrow")]
    public GameObject viewArrow;
    public bool isViewArrowActive;
    float emoteTimer;


    public int totalMacroMapShortcutAppearances;
    public int currMacroMapShorcuts;

    /// <summary>
    /// Converts a world position into a 2D position measured from the centre of canvasRect. The
    /// camera first gives a viewport point where each axis runs 0 to 1. Each axis is then scaled by
    /// the canvas size, and half the size is subtracted. Example: a viewport point of (0.75, 0.5)
    /// on a 1920x1080 canvas gives (0.75*1920 - 960, 0.5*1080 - 540) = (480, 0). The canvas centre
    /// maps to (0, 0) and the corners to plus or minus half the size.
    /// </summary>
    public Vector2 UpdateUIPos(Vector3 targetPos, Camera targCam)
    {
        // Casting to Vector2 discards the depth component, so a point behind the camera still
        // yields an x/y position here.
        Vector2 proposedMove = (Vector2)targCam.WorldToViewportPoint(targetPos);

        Vector2 finalPos = new Vector2((proposedMove.x * canvasRect.sizeDelta.x) - canvasRect.sizeDelta.x * 0.5f, ((proposedMove.y * canvasRect.sizeDelta.y) - canvasRect.sizeDelta.y * 0.5f));

        return finalPos;
    }

    //REGION: LOADING Game DATA

    public GameManager.Loadables ReturnLoadable(string _name)
    {
        // Stays null when no entry matches, so callers receive null for an unknown name.
        Loadables finLoadable = null;

        foreach(Loadables currL in allLoadables)
        {
            // Matching ignores case because both sides are lowercased, so "Save" and "save" match.
            // The loop breaks on the first hit, so with duplicate names the earliest entry in
            // allLoadables wins. A null _name or a null fileName throws when ToLower is called on
            // it.
            if(currL.fileName.ToLower() == _name.ToLower())
            {
                finLoadable = currL;
                break;
            }
        }
        return finLoadable;
    }

    /// <summary>
    /// Copies each eligible loadable that has doesBackup set from its recorded actualFileLocation
    /// into Application.dataPath. The name gets "_BACKUP" inserted before fileNameEnd, and any
    /// existing backup is overwritten. Example: fileName "save" with fileNameEnd ".txt" is written
    /// to dataPath + "/save_BACKUP.txt". It depends on CheckLoadeTextFiles having set
    /// actualFileLocation first. If that path is unset or the file is absent, File.Copy throws, and
    /// the remaining entries are not processed.
    /// </summary>
    public void BackupSaveFiles()
    {
        string extraNames = "";
        foreach (var b in allLoadables)
        {
            // Passes when the entry is not editor-only, or when it is editor-only and the build is
            // not in release mode. Put the other way, editor-only entries are skipped only in
            // release mode.
            if ((b.isEditor && !myTestBot.releaseMode)||!b.isEditor)
            {
                if(b.doesBackup == true)
                {
                    string targetSave = Application.dataPath + extraNames + "/" + b.fileName + "_BACKUP" + b.fileNameEnd;

                    print("Backing up save files, writing new one: " + b.actualFileLocation + " to: " + targetSave);

                    // The third argument allows overwriting, so repeated backups replace the
                    // previous copy instead of failing.
                    File.Copy(b.actualFileLocation, targetSave, true);
                }
            }
        }
    }
    //WHEN WE BOOT, WE CHECK
    bool CheckLoadeTextFiles(bool _isFirstLoad)
    {

        string extraNames = "";

        // Boot check. Every eligible loadable is mapped to fileName + fileNameEnd under
        // Application.persistentDataPath, and that path is stored in actualFileLocation. Dynamic
        // files keep whatever is already on disk and are created from the bundled text only when
        // missing. Non-dynamic files are rewritten from the bundled text only when _isFirstLoad is
        // true. The return value is true if at least one dynamic file had to be created, and false
        // if all of them already existed.
        bool failedLoad = false;
        foreach (var b in allLoadables)
        {
            if ((b.isEditor && !myTestBot.releaseMode) || !b.isEditor)
            {

                //This will show us what our number is, that correlates with the data list
                if (myTestBot.showEditor == true)
                {
                    // Diagnostic listing of each bundled asset's size next to its file name, shown
                    // only while showEditor is on.
                    print(b.targetFile.dataSize + " " + b.fileName);
                }

                // Dynamic entries are files the game changes at runtime, so an existing copy is
                // never overwritten here. That preserves saved content across launches.
                if (b.isDynamic == true)
                {
                    string targetData = Application.persistentDataPath + extraNames + "/" + b.fileName + b.fileNameEnd;

                    if (!File.Exists(targetData))
                    {
                        print("Cannot find dynamic loadable, writing new one: " + b.fileName + b.fileNameEnd + " to: " + targetData);
                        // Marks that at least one dynamic file was missing, which is what the
                        // method returns to its caller.
                        failedLoad = true;

                        // The file is known not to exist at this point, so this creates it with
                        // the bundled default contents.
                        File.WriteAllText(targetData, b.targetFile.text);

                        //This is just the location, the actual one will store it...
                        b.actualFileLocation = targetData;
                    }
                    else
                    {
                        print("Found loadable: " + b.fileName + b.fileNameEnd + " skipping!");
                        // An existing file is left untouched; only its path is recorded.
                        b.actualFileLocation = targetData;
                    }
                }
                else
                {
                    // For non-dynamic entries the persistent copy mirrors the bundled asset. It is
                    // refreshed only on a first load.
                    string targetData = Application.persistentDataPath + extraNames + "/" + b.fileName + b.fileNameEnd;

                    // When _isFirstLoad is false, nothing is written. In that case
                    // actualFileLocation can point at a file that does not exist if it was never
                    // created before.
                    if (_isFirstLoad)
                    {
                        print("Replacing non dynamic, writing new one: " + b.fileName + b.fileNameEnd + " to: " + targetData);
                        File.WriteAllText(targetData, b.targetFile.text);
                    }

                    b.actualFileLocation = targetData;
                }
            }

        }

        // Set only after the whole list has been processed. A write failure throws out of the loop
        // and leaves this flag false.
        hasLoadedLoadables = true;

        return failedLoad;
    }

    /// <summary>
    /// Copies every loadable with doesBackupOnClearSave set from persistentDataPath into
    /// Application.dataPath as fileName + "_OLD_BACKUP" + fileNameEnd. An earlier backup of the
    /// same name is replaced. The source path is rebuilt here instead of read from
    /// actualFileLocation, and the isEditor filter is not applied. If a source file is missing,
    /// File.Copy throws before isClearingSaves is reset.
    /// </summary>
    public void CreateBackupFiles()
    {
        foreach (var b in allLoadables)
        {
            //if it saved... so (targetSaveLocation)
            string targetSaveStand = Application.persistentDataPath + "/" + b.fileName + b.fileNameEnd;
            string targetSave = Application.dataPath + "/" + b.fileName + "_OLD_BACKUP" + b.fileNameEnd;

            if (b.doesBackupOnClearSave)
            {
                // File.Copy without the overwrite flag throws when the target exists. That is why
                // the existing case deletes the target first and then copies.
                if (!File.Exists(targetSave))
                {
                    print("Saving old file: " + targetSaveStand + " to " + targetSave);
                    File.Copy(targetSaveStand, targetSave);
                }
                else
                {
                    File.Delete(targetSave);
                    print("Deleting and Saving old file: " + targetSaveStand + " to " + targetSave);

                    File.Copy(targetSaveStand, targetSave);
                }
            }


        }

        // Cleared only after every entry has been copied without an exception.
        isClearingSaves = false;
    }
    /// <summary>
    /// One data file managed by the boot and backup helpers. The paths are built by plain
    /// concatenation, so fileNameEnd must carry its own leading dot, for example ".txt".
    /// </summary>
    [Serializable]
    public class Loadables
    {
        /// <summary>
        /// Used both to build the file paths and as the case-insensitive key for ReturnLoadable.
        /// </summary>
        public string fileName;
        public string fileNameEnd;
        /// <summary>
        /// Filled in by CheckLoadeTextFiles with the persistentDataPath copy; BackupSaveFiles reads
        /// it as its copy source.
        /// </summary>
        public string actualFileLocation;
        /// <summary>
        /// The bundled default contents written to disk whenever a copy is created or refreshed.
        /// </summary>
        public TextAsset targetFile;
        /// <summary>
        /// When true, the entry is skipped by CheckLoadeTextFiles and BackupSaveFiles in release
        /// mode.
        /// </summary>
        public bool isEditor;
        /// <summary>
        /// When true, an existing disk copy is kept; when false, the copy is overwritten from
        /// targetFile on a first load.
        /// </summary>
        public bool isDynamic;
        /// <summary>
        /// Selects the entry for BackupSaveFiles.
        /// </summary>
        public bool doesBackup;
        /// <summary>
        /// Selects the entry for CreateBackupFiles.
        /// </summary>
        public bool doesBackupOnClearSave;
    }

    /// <summary>
    /// One named set of colours, stored in allColorProfiles; currProfile holds one of these sets.
    /// </summary>
    [Serializable]
    public class ColorProfile
    {
        public string profileName;
        public Color uiBaseColor;
        public Color shadowColor;
        public Color floorFogColor;
        public Color enviroColor;
        public Color distanceFogColor;
        public Color activeObjectColor;
    }

    /// <summary>
    /// A named sequence of step strings with a chance value, stored in allEmoteEvents and
    /// allStaticEmoteEvents.
    /// </summary>
    [Serializable]
    public class EmoteEvent
    {
        public string eventName;
        public int percentChance;
        public List<string> allEventSteps = new List<string>();
    }

    /// <summary>
    /// Per-slot data for the loot display, stored in allFingers.
    /// </summary>
    [Serializable]
    public class Fingers
    {
        public GameObject lootWorldObj;
        public Animator myAnimator;
        public bool isActive;
        public AnimatedLetter myLetter;
        public int myHover;
        public float fingerHeightAdder;
        public Vector3 fingerRot;
        public Vector3 fingerBaseRot;
    }

    /// <summary>
    /// Parameters for one movement style, stored in allMoveTypes.
    /// </summary>
    [Serializable]
    public class moveType
    {
        public string movementName;
        public float movementSpeed;
        public float heightOffset;
        public bool doesUseSinkSpeed;
        public bool isJump;
        public bool doesUseAudioPool;
        public string movementAudioPool;
        public bool doesUseSingularFootsteps;
        public string footStepType;
    }

    /// <summary>
    /// Pairs a camera with a base field of view, stored in allCameraSetups.
    /// </summary>
    [Serializable]
    public class CameraSetups
    {
        public Camera myCamera;
        public float baseFieldOfView;
        public bool isMainRend;
    }

    /// <summary>
    /// Unlike the other nested classes, this one has no [Serializable] attribute. Unity therefore
    /// does not serialize or show the allRaycastClickUpdates entries in the inspector, so they
    /// exist only at runtime.
    /// </summary>
    public class RaycastClickUpdate
    {
        public string raycastDetectName;
        public string raycastAdditionalString;
        public float activeTimer;
        public RaycastMouse targetRC;
        public int varID;
    }
}
