/*
 * Holds the setup and runtime state of one map tile: links to its neighbours, its standing and
 * item nodes, blockers, minigame switches and flags that persist between visits. Nothing moves
 * until SetupUpdating runs. That call records the base position, looks up the group offsets, turns
 * on doesUpdate and starts SlowLoop once a second. SlowLoop picks new random float and mirror
 * targets, and Update eases the float parent, the mirror camera and the group-moving transform
 * toward them every frame. Reset clears the run-once flags and the letter animations, then
 * refreshes the world text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class MapPiece : MonoBehaviour {

    #region MapBlockers

    /// <summary>
    /// Serializable so that a blocker, its integer id and its active flag can be edited together in
    /// the Inspector.
    /// </summary>
    [Serializable]
    public class MapBlockers {
        public Blockers myBlocker;
        public int blockerID;
        public bool isActive;
    }
    #endregion

    [Header("Core")]
    public GameManager myGameManager;
    public Enemy myMapEnemy;
    public LevelNode myNode;
    public GameObject myMesh;
    public GameObject myManualWorldAudioContainer;
    public bool alwaysBlockEnemy;
    public bool alwaysBlockPlayer;
    /// <summary>
    /// Gates all per-frame motion in Update and is switched on by SetupUpdating.
    /// </summary>
    public bool doesUpdate;
    public bool doesLoadUpdatingInit;
    public bool stepUpOverride;

    [Header("MiniMap")]
    public string miniMapDisplayTile;
    public bool isInvisible;


    [Header("Item Nodes")]
    public GameObject upItemNode;
    public GameObject downItemNode;
    public GameObject leftItemNode;
    public GameObject rightItemNode;

    [Header("Standing Nodes")]
    public GameObject upDoorNode;
    public GameObject downDoorNode;
    public GameObject leftDoorNode;
    public GameObject rightDoorNode;
    public GameObject standingNode;
    public GameObject npcStandingNodeOverride;

    public List<GameObject> allCustomStandingNodes = new List<GameObject>();
    public List<bool> overRideStandardStandingNodes = new List<bool>();

    [Header("Particle Systems")]
    public List<ParticleSystem> allParticles = new List<ParticleSystem>();

    public List<GameObject> allEditorDisabled = new List<GameObject>();
    [Header("Editor")]
    public bool isInEditor;

    public List<GameObject> allFishNodes = new List<GameObject>();
    public List<FishController> allFish = new List<FishController>();

    public List<CryptmasterScript> allEditorCryptScripts = new List<CryptmasterScript> { };

    public List<AnimatedLetter> allAnimatedActiveWordLetters = new List<AnimatedLetter>();

    [Header("Walls")]
    public List<MapWall> allWalls = new List<MapWall>();

    [Header("Variables")]
    public string movementType;

    [Header("Renderers")]
    public List<RenderObject> allRenderObjects = new List<RenderObject>();

    [Header("World Audio")]
    public List<WorldAudio> allWorldAudio = new List<WorldAudio>();
    public List<WorldAudio> allManualWorldAudio = new List<WorldAudio>();

    [Header("Text")]
    public string topTextOverride = "";

    public string myActiveWord = "";
    [Header("World Words")]
    public List<string> allWorldWords = new List<string>();

    [Header("Hidden Word")]
    public string hiddenWord = "";

    public GameObject roomObj;
    public Vector3 basePos;
    public float movementRoughness;

    public int xPos;
    public int yPos;
    public int zPos;

    public MapPiece upPiece;
    public MapPiece downPiece;
    public MapPiece leftPiece;
    public MapPiece rightPiece;

    public float NPCNodePosition;
    public bool isStartZone;
    public string customMapName;
    public float customMapRotation;

    public bool hasRunScript;

    public bool doesSlide;

    public bool doesFloat;
    public GameObject floatParentObj;
    [Header("MiniGame Values")]
    public Water myWater;
    public GameObject myGroundWater;
    /// <summary>
    /// floatingOffset is the target height offset, set by SlowLoop or by the sinking rule in
    /// Update; floatingOffsetLerp is the eased value that is actually applied.
    /// </summary>
    float floatingOffset;
    float floatingOffsetLerp;
    public bool doesSink;
    public float floatSpeed;
    /// <summary>
    /// Sets both ends of the random bob range and the depth a sinking tile drops to while it is the
    /// current piece.
    /// </summary>
    public float floatOffset;

    [Header("MiniGames")]
    public bool canFish;
    public bool canPlayCards;
    public bool canShop;
    public bool doesSnapFishnodesToWater;
    public string fishGroup;


    #region Persistant Values

    [Header("Persistent Values")]
    public bool hasSolvedWorldWord;
    public bool hasRunStartQuest;
    public bool hasRunEndQuest;
    public bool hasRunEventSteps;
    public bool hasActivatedActiveWord;
    public bool blockEnemyMovement;
    public bool hasActivatedWord;
    public bool hasBuiltScripts;

    public bool hasActivatedHiddenWord;

    public bool doesBlockContainerRespawn;
    public bool doesBlockEnemyRespawn;
    #endregion

    #region Blockers/Chests

    [Header("Blockers/Chests/NPC/ActiveWords")]
    public Blockers myBlocker;
    public CollectionContainer myCollectionContainer;
    public WorldTrap myWorldTrap;
    public NPC myMapNPC;

    public string activeLetterSpawnType;
    #endregion

    #region Mirror Variables

    [Header("Mirror Effects")]

    public bool doesUseMirror;
    public Camera mirrorCam;
    public float mirrorRotAmount;
    /// <summary>
    /// Euler angles that the mirror camera eases toward; SlowLoop picks a new value once a second.
    /// </summary>
    Vector3 mirrorRotTarget;
    public float mirrorRotSpeed;
    #endregion

    #region Platform Group Movement Variables

    [Header("Group Movement")]
    public WorldManager.GroupMoveOffsets myLowerGroupOffset;
    public WorldManager.GroupMoveOffsets myUpperGroupOffset;
    public bool isGroupMoving;
    #endregion

    #region Monobehaviours
    /// <summary>
    /// If doesFloat or doesSink is set, floatParentObj must be assigned first. If isGroupMoving is
    /// set, myNode and myGameManager.myWorldManager must be assigned first.
    /// </summary>
    public void SetupUpdating() {

        if (doesFloat || doesSink) {
            // Bobbing is measured from this captured world position, so the float parent must
            // already be in its resting place.
            basePos = floatParentObj.gameObject.transform.position;
        }

        if (isGroupMoving) {
            isGroupMoving = true;
            // When a tile both floats and group-moves, this overwrites the float parent's base
            // with the tile's own position.
            basePos = transform.position;
            // The node's lower and upper group values index the world manager's shared offset
            // list, so several tiles can follow the same two offsets.
            myLowerGroupOffset = myGameManager.myWorldManager.allGroupTileOffsets[myNode.groupLower];
            myUpperGroupOffset = myGameManager.myWorldManager.allGroupTileOffsets[myNode.groupUpper];
        }

        doesUpdate = true;
        // The method is called by its name as a string, so renaming SlowLoop stops it. The first
        // call comes after one second, then one follows every second.
        InvokeRepeating("SlowLoop", 1f, 1f);
    }

    public void SlowLoop() {

        // Float ranges include both ends; with floatOffset 0.2 the target lies anywhere from -0.2
        // to 0.2.
        floatingOffset = Random.Range(-floatOffset, floatOffset);

        if (doesUseMirror) {
            // Each axis gets its own independent value within plus or minus mirrorRotAmount.
            mirrorRotTarget = new Vector3(Random.Range(-mirrorRotAmount, mirrorRotAmount), Random.Range(-mirrorRotAmount, mirrorRotAmount), Random.Range(-mirrorRotAmount, mirrorRotAmount));
        }
    }

    void Update() {

        if (doesUpdate) {

            // The tile rests at the average of the two targOffset values and moves at the average
            // speed. For example, targOffsets of 2 and 4 give a rise of 3, and speeds of 1 and 3
            // give a factor of deltaTime times 2. Floating tiles skip this step, so their
            // transform is left alone.
            if (isGroupMoving && myLowerGroupOffset != null && myUpperGroupOffset != null && !doesFloat) {
                transform.position = Vector3.Lerp(transform.position, basePos + new Vector3(0, (myLowerGroupOffset.targOffset + myUpperGroupOffset.targOffset) / 2, 0), Time.deltaTime * ((myLowerGroupOffset.moveSpeed + myUpperGroupOffset.moveSpeed) / 2));
            }

            if (doesUseMirror) {
                mirrorCam.transform.rotation = Quaternion.Lerp(mirrorCam.transform.rotation, Quaternion.Euler(mirrorRotTarget), Time.deltaTime * mirrorRotSpeed);
            }

            // This runs before the float step every frame. A tile that sinks but does not float
            // therefore never shows SlowLoop's random value: it drops to -floatOffset while it is
            // the current piece and returns to 0 otherwise.
            if (myGameManager && doesSink && myGameManager.myCurrentMapPiece) {
                if (myGameManager.myCurrentMapPiece == this) {
                    floatingOffset = -floatOffset;
                }
                else {
                    if (!doesFloat) {
                        floatingOffset = 0;
                    }
                }
            }

            if (doesFloat || doesSink) {
                // A Lerp scaled by deltaTime gives exponential easing, so the offset slows as it
                // nears the target and never lands on it exactly.
                floatingOffsetLerp = Mathf.Lerp(floatingOffsetLerp, floatingOffset, Time.deltaTime * floatSpeed);
                // Only the height changes; x and z stay fixed at basePos.
                floatParentObj.transform.position = basePos + new Vector3(0, floatingOffsetLerp, 0);
            }
        }

    }

    /// <summary>
    /// Only the script, start-quest, event-step and active-word flags are cleared. Flags such as
    /// hasRunEndQuest and hasSolvedWorldWord keep their values. myGameManager and its text manager
    /// must be assigned.
    /// </summary>
    public void Reset() {

        foreach (AnimatedLetter _letter in allAnimatedActiveWordLetters) {
            _letter.Reset();
        }

        hasRunScript = false;
        hasRunStartQuest = false;
        hasRunEventSteps = false;
        hasActivatedActiveWord = false;

        myGameManager.myTextManager.SetWorldText();
    }
    #endregion
}
