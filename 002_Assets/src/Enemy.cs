/*
 * Runs one enemy on a tile map, from its random per-spawn setup through wandering, combat
 * movement, taking hits and dying. Process must run first: it picks random words and letters,
 * spawns swarm letter meshes, snapshots bone poses and starts two repeating timers. SlowLoop runs
 * once a second and FastLoop four times a second; Update and LateUpdate run every frame for
 * motion, ground height, facing, jaw and scale. Outside combat the enemy steps between
 * neighbouring MapPieces and calls myGameManager.SetEnemy when it reaches, touches or sees the
 * party; once it is currentlyLoadedEnemy, Update switches to strafing in front of the party.
 * RecieveDamage delays health loss in a coroutine and may ragdoll the body, while
 * ProcessDeathEffects and ProcessDeathScript run the death visuals and events. Visible size is
 * baseSize times shrinkSize, clamped to 0–10; several coroutines set those two values and
 * LateUpdate eases the transform toward the result.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using HighlightingSystem;
using System.Linq;
using Random = UnityEngine.Random;

public class Enemy : MonoBehaviour
{
    public string enemyName;
    public string optionalSubText;
    /// <summary>
    /// Process overwrites this with actualName, and PlayEnemyAZLetter walks its characters one at a
    /// time.
    /// </summary>
    public string baseName;
    public string raceName;
    public string battleLootableName;
    public string actualLootingName;
    [Header("Weapon")]
    public bool doesMountWeapon;
    //enemy weapon
    public string weaponName;
    public Weapon myWeapon;
    public GameObject myWeaponNode;
    public float weaponScaleMulti;
    [Header("DeathScript Closescripts")]
    public bool doesRunDeathScriptOnContact;
    public bool doesRunDeathScriptOnWord;
    public string deathScriptActivationWord;
    [HideInInspector]
    public bool hasRanContactScripts;
    /// <summary>
    /// Event strings passed to the event manager by ActivateCloseEmote after closeEmoteDelay
    /// seconds; empty entries are skipped.
    /// </summary>
    public List<string> allCloseScripts = new List<string>();
    /// <summary>
    /// Distance to the party's sub controller under which UpdateMovement runs ProcessDeathScript.
    /// hasRanContactScripts then stops it from running a second time.
    /// </summary>
    public float runscriptContactRange;
    public bool doesDestroyOnContactScriptEnd;

    [Header("Friendly CloseScripts")]
    public bool doesActivateClose;
    /// <summary>
    /// Seconds between close-emote rolls. Update counts currCloseCooldown down and resets it to
    /// this value after every roll, whether the roll fires or not.
    /// </summary>
    public float closeCooldownTimer;
    float currCloseCooldown;
    /// <summary>
    /// Percent chance checked against an integer from 0 to 99. For example, 25 fires when the roll
    /// is 0–24, which is 25 of 100 outcomes.
    /// </summary>
    public float closeActivationChance;
    public float closeEmoteDelay;

    [Header("Crab Language")]
    public CrabLanguage myCrabLanguage;

    [Header("Respawn")]
    public float respawnTimer;
    public string respawnGroupName;
    public bool neverRename;

    [Header("Stats")]
    public GameManager myGameManager;
    public IKControl myIk;
    public RagdollHelper myRagdollHelper;
    public Animator myAnimator;
    public bool doesBlockLooting;
    public float nounSizeOffset;
    public bool isCharging;
    public bool doesBlockEnemyRespawn;
    public string extBlockFlagName;
    public bool hasTakenTrapDamage;
    public bool hasTakenRangedDamage;
    public bool hasTakenBackstabDamage;

    public List<SkinnedMeshRenderer> allSkinnedRendMats = new List<SkinnedMeshRenderer>();
    public List<Renderer> allRendMats = new List<Renderer>();
    public List<Animator> mySubAnimators = new List<Animator>();
    public List<SwarmMesh> allSwarmObjects = new List<SwarmMesh>();

    public string actualName;
    public bool canTurnBasedMove;
    public float turnBasedSpeedAdder;
    public bool isDead;
    public List<EnemyPhysicsPart> allPhysicsParts = new List<EnemyPhysicsPart>();
    public List<RagdollObject> allRagdollObjects = new List<RagdollObject>();
    /// <summary>
    /// Local pose of one bone, recorded by CreateRagdollObject. RecoverFromRagdolling later
    /// restores baseRot to each recorded bone.
    /// </summary>
    [System.Serializable]
    public class RagdollObject
    {
        public GameObject targetObj;
        public Vector3 basePos;
        public Vector3 baseRot;
        public bool doesSnapBack;
    }
    public bool doesRaycastPlayer;
    public float playerRaycastRange;
    public Quaternion startHandRotation;

    [Header("SwarmParts")]
    public bool doesUseSwarm;
    /// <summary>
    /// Process overwrites this with the length of the chosen swarm name, so the inspector value
    /// only matters if no name is found.
    /// </summary>
    public int swarmInitialAmount;
    /// <summary>
    /// Stays empty unless Process finds a name list matching swarmNamePool. An empty value skips
    /// swarm spawning and makes the shuffled swarm text empty.
    /// </summary>
    string swarmName = "";
    public GameObject mySwarmPartPrefab;
    public GameObject swarmObjectMount;
    public float swarmSizeOffsetAmount;
    public string swarmNamePool;

    [Header("EnemyParts")]
    public GameObject bodyMount;
    public GameObject headMount;
    public GameObject hitMount;
    public GameObject headBox;
    bool isResettingAnimatorPos;
    public GameObject currentFootEffects;
    public Highlighter myHighlighter;
    /// <summary>
    /// Process sets this to true. LateUpdate only snaps the weapon and shield to their mount bones
    /// while it stays true.
    /// </summary>
    public bool weaponIsTrackingHand;
    /// <summary>
    /// While true, LateUpdate shrinks the weapon (and shield backing) toward zero scale; while
    /// false it grows them back toward full size.
    /// </summary>
    public bool isHidingWeapon;
    [Header("Tail")]
    public bool doesHaveTail;
    public GameObject tailBone;
    /// <summary>
    /// Random tail target picked once a second in SlowLoop. Update eases tailBoneRotBaseTarg toward
    /// it and adds tailBoneRotBase to give the final local rotation.
    /// </summary>
    public Vector3 tailBoneRot;
    public Vector3 tailBoneRotBase;
    public Vector3 tailBoneRotBaseTarg;
    [Header("Blockers/Shields")]
    public bool doesHaveShield;
    public EnemyShield myEnemyShield;
    public GameObject myShieldMountBone;
    public Vector3 nonCombatShieldRot;
    public float combatShieldPosOffset;
    /// <summary>
    /// Scale the shield backing eases toward in LateUpdate. Process sets it to one, and
    /// DelayedPulseShield raises it to 1.4 for 0.2 seconds.
    /// </summary>
    public Vector3 shieldTargetScale;
    public string myShieldAudio;
    public Color shieldTextColor;
    public Vector3 shieldOffset;

    [Header("Armour Values")]
    public int armorValue;
    public List<EnemyPhysicsPart> armourPhysicsParts = new List<EnemyPhysicsPart>();

    [Header("Boss Murder Words")]
    public bool UsesMurderWord;
    public bool usesPassiveMurderWord;
    public bool useMultipleMurderWords;
    public bool doesUseRandomMurderWord;
    public string mutlipleMurderWordPool;
    [HideInInspector]
    public List<string> multipleMurderWords;
    public int currentMurderWordMultiple;
    public List<string> allMurderWords = new List<string>();

    [Header("Immunity Letters")]
    public bool isImmuneExcept;
    public string isImmuneExceptLetters;
    /// <summary>
    /// Process picks one entry as isImmuneExceptLetters, so the list needs at least one entry
    /// whenever isImmuneExcept is set.
    /// </summary>
    public List<string> allImmuneLetters = new List<string>();
    public TextMeshPro myImmuneText;

    [Header("WeakSpot Letters")]
    public bool useWeakSpotLetters;
    public string titleThemeName;
    public List<WeakSpot> allWeakSpots = new List<WeakSpot>();
    /// <summary>
    /// One letter-marked weak spot. A weakSpotLetter of "?" or "??" is replaced by a random letter
    /// in UpdateSubText, and only the first entry's flags choose the description sentence.
    /// </summary>
    [System.Serializable]
    public class WeakSpot
    {
        public string weakSpotLetter;
        public GameObject weakSpotMesh;
        public EnemyPhysicsPart myPhysicsObj;
        public TextMeshPro weakSpotText;
        public bool hasBeenUsed;
        public bool doesAddEndLetter;

        public bool doesAddTitle;
        public string titleToAdd;
        public bool doesAdditionalDamage;
        public int extraDamageAmount;

        public bool doesChangeSize;
        public float sizeModifier;

        public bool doesResetEnemyTimer;

        public bool doesExpireAfterUse;
        public string effectAudioPool;
    }

    [Header("Attacking")]
    public bool canBeAttackedAtAnyRange;
    public int attackDamage;
    public float attackRange;

    [Header("Player Skill Effects")]
    public float baseSize;
    public float shrinkSize;
    public float scaleSpeed;
    public int damageReduction;
    /// <summary>
    /// Counts down per turn in UpdateTurnBasedStats, or per second in LateUpdate when not turn
    /// based. It is clamped to 0–100; at 0, damageReduction resets and shrinkSize eases back to 1.
    /// </summary>
    public float damageReductionCooldown;
    public bool doesDamageMyself;
    public int additionalDamage;

    [Header("Elemental Alignment")]
    public bool isElemental;
    public string myElement;

    [Header("Enemy Attacks")]
    public string specialText;
    public float enemyAttackSpeed;
    /// <summary>
    /// Update lowers this by real seconds every frame, with no lower bound applied here.
    /// </summary>
    public float reoccuringDamageTimer;
    public bool doesVampireHP;
    public bool doesPlaySingleParticle;
    public List<ParticleSystem> allAttackParticles = new List<ParticleSystem>();

    [Header("Friendly Enemy")]
    public bool doesAttack;
    public bool doesAttackAll;
    public bool blockCombatActivation;

    [Header("Ranged Attack")]
    public bool doesHaveRangedAttack;
    public string rangedAttackName;

    [Header("Enemy Movement")]
    public bool canBeTrapped;
    public Vector3 cameraLookOffset;
    public bool doesOverrideFlyJitterInCombat;
    public bool doesFly;
    public float flyHeight;
    /// <summary>
    /// New random target each second in SlowLoop. x and z fall within ±flyJitterRange/2 and y
    /// within ±3×flyJitterRange around flyHeight; for example, range 2 and height 4 give x,z in
    /// −1..1 and y in −2..10.
    /// </summary>
    public Vector3 flyJitter;
    public Vector3 flyJitterLerp;
    public float flyLerpSpeed = 1f;
    public float flyJitterRange;
    float flyOffset;
    public float flyOffsetBase;
    public float moveLerpSpeed;
    public float rotLerpSpeed;
    public int seekRange;
    /// <summary>
    /// Anchor for the final approach. When the enemy is close enough to start strafing, Update aims
    /// it 5.5 units along the party's forward from this point.
    /// </summary>
    public Vector3 centerNode;
    public MapPiece myCurrentMapPiece;
    public MapPiece oldMapPiece;
    public MapPiece myStartMapPiece;
    /// <summary>
    /// Candidate tiles for wandering. UpdateMovement keeps only those exactly one step away along x
    /// or y and within maxStepUp in height.
    /// </summary>
    public List<MapPiece> allMovementMapPieces = new List<MapPiece>();

    /// <summary>
    /// Standing node of the destination tile, plus a random x/z offset of up to ±movementPosOffset
    /// so enemies don't stack on the exact node.
    /// </summary>
    public Vector3 myMoveTarget;
    /// <summary>
    /// Midpoint between the new and previous tile nodes. Non-attacking enemies on the player's tile
    /// use it as both move and look target.
    /// </summary>
    public Vector3 friendlyMoveTarget;
    /// <summary>
    /// Floor point found by TrackGround under headMount. Update lerps it at 15/s and uses the
    /// lerped y for heightLerp.
    /// </summary>
    public Vector3 moveTargOverride;
    public Vector3 moveTargOverrideLerp;
    public float heightLerp;
    /// <summary>
    /// Y used to place the foot-effect object. Update sets it from the ground hit or from
    /// myMoveTarget.
    /// </summary>
    public float heightTarg;
    public bool useMoveOverride;
    /// <summary>
    /// Raw animation speed. Update eases moveCalcLerp toward it and passes that to the animator's
    /// moveSpeed parameter.
    /// </summary>
    float moveCalc;
    /// <summary>
    /// Speed multiplier used in MoveCharacter through chargeSpeedLerp, which only follows it at 0.5
    /// per second, so changes ramp in over several seconds.
    /// </summary>
    public float chargeSpeed;
    /// <summary>
    /// Smoothed look point. In the idle branch it holds an offset that is added to a spot 25 units
    /// ahead of the enemy; in the other branches it is a world position.
    /// </summary>
    Vector3 myLookTargetLerp;
    public float moveCalcAnimationMulti;

    public bool alwaysLooksAtPlayer;
    public bool canMove;
    public bool doesMove;
    public float MaxMovementSpeed;
    public float currentMovementSpeed;
    [Header("Straffing")]
    public float nonStrafeMoveSpeed = 15f;
    public bool canLook;
    public bool isLooking;
    public float movementPosOffset;
    public Quaternion rotationBlend;
    public Vector3 combatMovement;
    public Vector3 combatMovementLerp;
    float moveCalcLerp;
    public float movementTransitionSpeed;
    public float strafeMoveSpeed;
    /// <summary>
    /// isStrafeActive marks strafing mode; isStraffing tells whether the enemy is currently moving
    /// to nextStrafePosition or holding position.
    /// </summary>
    public bool isStraffing;
    public bool isStrafeActive;
    /// <summary>
    /// Point strafeDistance ahead of the party, at the enemy's own height. nextStrafePosition is a
    /// random x/z offset added to it.
    /// </summary>
    public Vector3 baseStrafePosition;
    public Vector3 nextStrafePosition;
    public float strafeRange;
    public float myStrafeRangeExtender;
    public float strafeDistance;

    Vector3 animatorStartPos;
    public bool doesTintMat;
    public Transform lookTarg;
    public Vector3 lookObjTarget;
    Vector3 lookOffset;
    public Vector3 lookModOffset;
    public bool useFootParticles;
    public ParticleSystem myFootParticles;
    public float lookHeightOffset;

    [Header("EnemyStats")]
    public float heightOffset;

    //_BrightMultiply
    public float brightnessMulti;
    public bool isInTrap;
    /// <summary>
    /// Animator windUp value. It eases toward battleCounter/100 while the combat manager's
    /// hourGlassCanPush is set, and toward 0 otherwise.
    /// </summary>
    float armRaiseLerp;

    [Header("Additional Ground Raycasters")]
    //Ground Trackers
    public List<GroundTracker> allAdditionalGroundTrackers = new List<GroundTracker>();
    /// <summary>
    /// Extra bone that follows the floor. Process copies its starting local position into
    /// targetPos, and only targetPos.y changes after that.
    /// </summary>
    [System.Serializable]
    public class GroundTracker
    {
        public GameObject groundTracker;
        public Vector3 targetPos;
        public float yOffset;
        public float trackingSpeed;
    }

    //Basic Behaviour
    public int maxStepUp;
    public bool canBeProvoked;
    public bool doesBlockFlee;
    public bool isSkippable;
    public bool canBeAttacked;
    float chargeSpeedLerp;
    public bool isInCombat;
    public float totalHealth;
    /// <summary>
    /// Float, so fractional damage can build up. RecieveVisualDamage subtracts from it and
    /// truncates to int when reporting to the combat manager.
    /// </summary>
    public float currentHealth;
    float distanceToTarg;
    public int totalDamage;
    public int totalDefense;
    public bool isAttacking;
    public bool isBeingAttacked;
    public bool hasDied;
    public bool hasModified;
    /// <summary>
    /// Target for the animator's outOfCombat value: 1 when this isn't the loaded enemy and 0 when
    /// it is, eased in Update at 1 per second.
    /// </summary>
    float outOfCombatAnim;
    float outOfCombatAnimLerp;
    /// <summary>
    /// Target animator speed. Update eases enemyAnimateSpeedLerp toward it at 4/s and applies that
    /// to myAnimator.speed.
    /// </summary>
    public float enemyAnimateSpeed;
    public float enemyAnimateSpeedLerp;
    /// <summary>
    /// Target IK strength. Update eases toward it and splits it as 0.3 body weight, 0.7 head weight
    /// and full look weight; a hit drops it to 0 until the damage lands.
    /// </summary>
    public float myIKBodyStr;
    float myIKBodyStrLerp;

    [Header("Ragdoll/Death Effects")]
    public bool usesRagdollTrapCollision;
    public bool doesRagdollOnHit;
    /// <summary>
    /// Seconds left before RecoverFromRagdoll runs. LateUpdate counts it down only while
    /// isRagdollRecovering is set.
    /// </summary>
    float ragdollCountdown;
    public bool doesRagdollOnDeath;
    /// <summary>
    /// While true, Update and LateUpdate skip movement, height, materials, IK, look and jaw
    /// updates, leaving the body to physics.
    /// </summary>
    bool isRagdolling;
    public bool doesKillIfRagdollsTooFar;
    public GameObject spineBone;
    public GameObject weaponMesh;
    public float additionalRagdollHeight;
    public bool isRagdollRecovering;
    public bool doesShrinkPreBattle;
    public bool doesShrinkOnDeath;
    public bool doesDeathRattle;
    public string deathRattleEffect;
    public bool doesDeathRattleShake;
    public bool doesPulsePreBattle;
    public float pulseScaleAmount;
    public bool doesMoveOnDeath;
    public Vector3 moveOnDeathOffset;

    [Header("Additional Animator")]
    public bool doesUseAdditionalAnimator;
    public Animator additionalAnimator;
    public string additionalNonCombatState;
    public string additionalIdleState;
    public string additionalAttackState;

    [Header("Effects")]
    public List<SkinnedMeshRenderer> myRenderMats = new List<SkinnedMeshRenderer>();
    public List<GameObject> deathHideList = new List<GameObject>();
    public float footVolume = 1f;

    [Header("Stuck Helper")]
    public bool hasRecievedDamage;
    /// <summary>
    /// Counts down at 0.25 per second while the enemy is stuck and has been hit, so a reset to 1
    /// gives four seconds before a forced ragdoll recovery.
    /// </summary>
    float damageFromAttackTimer;
    /// <summary>
    /// Set when the enemy recovers from a ragdoll too far from its strafe point but not far enough
    /// for a forced reset; Update then forces recovery after damageFromAttackTimer.
    /// </summary>
    public bool isTrackingStuck;

    [Header("Death Raw Scripts")]
    public List<string> allRawScripts = new List<string>();

    [Header("Death Item Spawns")]
    public List<ItemSpawner> allItemSpawners = new List<ItemSpawner>();
    [System.Serializable]
    public class ItemSpawner
    {
        public string spawnItemName;
        public float spawnItemChance;
        public bool spawnsRandomRareCard;
    }

    [Header("Audio")]
    public AudioSource myAudioSource;
    public string myFootPool;
    /// <summary>
    /// SlowLoop rolls 0..idleNoiseChance−1 once a second for a combat shout, and
    /// 0..10×idleNoiseChance−1 to allow a friendly greeting. For example, 5 gives roughly 1 in 5
    /// and 1 in 50.
    /// </summary>
    public int idleNoiseChance;

    public GameObject talkingBone;
    public Vector3 talkingBoneBaseRot;
    /// <summary>
    /// Emotes set talkingBoneTargetRotLerp to an open jaw. LateUpdate eases it back to the base
    /// pose at 6/s while actualTalkingRot follows at 14/s, so the jaw snaps open and then settles
    /// shut.
    /// </summary>
    public Quaternion talkingBoneTargetRot;
    public Quaternion talkingBoneTargetRotLerp;
    public Quaternion actualTalkingRot;
    public float minJaw;
    public float maxJaw;
    /// <summary>
    /// Set by a SlowLoop roll and cleared after the next greeting, so a non-closing friendly enemy
    /// greets at most once per successful roll.
    /// </summary>
    bool canFriendlyTalk;

    public string chargePool;
    public string impactPool;
    public float impactPoolDelay;
    public string impactPhysicalPool;
    public string attackShoutPool;

    public string deathPool;
    public string idleShoutPool;
    public string idleCombatShoutPool;
    public string combatStartPool;
    public string friendlyGreetingPool;
    public string closeGreetingPool;
    public string overrideMusic;
    public string deathRattlePool;

    public AudioSource myAmbientLoop;
    public string ambientLoopPool;

    [Header("A to Z world speaking")]
    public bool doesEnemyAZ;
    public List<EnemyAZWorld> allEnemyAZ = new List<EnemyAZWorld>();
    /// <summary>
    /// LateUpdate adds frame time to EnemyAZTimer and plays the next letter once it passes
    /// EnemyAZWaitCounter; currEnemyAZ is the index of that letter in baseName.
    /// </summary>
    public float EnemyAZTimer;
    public float EnemyAZWaitCounter;
    public int currEnemyAZ;

    [System.Serializable]
    public class EnemyAZWorld
    {
        public string character;
        public string audioName;
    }

    /// <summary>
    /// Walks baseName to index currEnemyAZ, plays the clip of the first allEnemyAZ entry matching
    /// that character, then advances the index. If no entry matches, the index stays put and the
    /// same letter is tried again next time.
    /// </summary>
    void PlayEnemyAZLetter()
    {
        int countInt = 0;
        bool hasReturned = false;

        foreach (var letter in baseName)
        {
            if (hasReturned)
            {
                break;
            }

            // Only the character at the current index is looked up; earlier characters just
            // advance countInt.
            if(countInt == currEnemyAZ)
            {
                string currLetter = letter.ToString();

                foreach (var item in allEnemyAZ)
                {
                    if (item.character == currLetter)
                    {
                        AudioClip chosenClip = myGameManager.myAudioManager.ReturnSpeechAudio(item.audioName);

                        if (chosenClip && myAudioSource)
                        {
                            myAudioSource.clip = chosenClip;
                            myAudioSource.Play();
                        }

                        // Wraps after the last character. For baseName "ant" at index 2, it plays
                        // 't' and the next call starts again at 'a'.
                        if (currEnemyAZ >= baseName.Length - 1)
                        {
                            currEnemyAZ = 0;
                        }
                        else
                        {
                            currEnemyAZ++;
                        }

                        // Ends both loops once a clip has been handled, so each call plays at most
                        // one letter.
                        hasReturned = true;
                        break;
                    }
                }
            }
            countInt++;
        }
    }

    /// <summary>
    /// Depth-first walk over the animator hierarchy that records each listed bone's local pose
    /// once. The caller passes the animator root from Process.
    /// </summary>
    void CreateRagdollObject(Transform _targ)
    {
        bool canContinue = false;

        //save previous transform
        foreach (var item in allRagdollObjects)
        {
            if (item.targetObj == _targ.gameObject)
            {
                canContinue = true;
            }
        }

        if (!canContinue)
        {
            // Nothing is recorded without a weapon node. A bone is kept only if its name is in the
            // game manager's ragdoll name list or it is one of this enemy's mount bones.
            if (myWeaponNode)
            {
                RagdollObject newRagdollObj = new RagdollObject();
                newRagdollObj.targetObj = _targ.gameObject;
                newRagdollObj.basePos = _targ.transform.localPosition;
                newRagdollObj.baseRot = _targ.localEulerAngles;
                newRagdollObj.doesSnapBack = true;

                if (myGameManager.allRagdollObjectNames.Contains(newRagdollObj.targetObj.name) || newRagdollObj.targetObj == myWeaponNode || newRagdollObj.targetObj == hitMount || newRagdollObj.targetObj == headMount || newRagdollObj.targetObj == headMount || newRagdollObj.targetObj == myShieldMountBone)
                {
                    allRagdollObjects.Add(newRagdollObj);
                }
            }

            // Recursion continues through active children even when the current object wasn't
            // recorded; inactive children and their subtrees are skipped.
            foreach (Transform subObj in _targ)
            {
                if (subObj.gameObject.activeInHierarchy)
                {
                    CreateRagdollObject(subObj);
                }
            }
        }
    }

    /// <summary>
    /// An empty pool name plays nothing. Otherwise the pool clip replaces myAudioSource's clip, so
    /// it cuts off any voice line already playing on that source.
    /// </summary>
    void PlayAudioSourcePool(string _targPool)
    {
        if (_targPool != "")
        {
            AudioClip _foundClip = myGameManager.myAudioManager.ReturnPoolAudio(_targPool);

            if (_foundClip && myAudioSource)
            {
                myAudioSource.clip = _foundClip;
                myAudioSource.Play();
            }
        }
    }

    /// <summary>
    /// Sets baseSize to 1 for 0.1 s, then pulseScaleAmount for 0.4 s, then back to 1. Because
    /// LateUpdate lerps the scale at scaleSpeed, the visible pulse is softened.
    /// </summary>
    IEnumerator PulsePreBattle()
    {
        baseSize = 1f;
        yield return new WaitForSeconds(0.1f);
        baseSize = pulseScaleAmount;
        yield return new WaitForSeconds(0.4f);
        baseSize = 1f;
    }

    /// <summary>
    /// Per-instance setup that must run before the enemy acts, since it starts SlowLoop and
    /// FastLoop and fills the random words, swarm meshes and bone snapshots the rest of the class
    /// reads.
    /// </summary>
    public void Process()
    {
        baseName = actualName;
        enemyAnimateSpeed = 1;
        weaponIsTrackingHand = true;

        myAudioSource = GetComponent<AudioSource>();

        // Both timers keep running until they are cancelled or the object is destroyed; SlowLoop
        // drives wandering and idle randomness, and FastLoop drives jaw flaps and ground tracking.
        InvokeRepeating("SlowLoop", 1f, 1f);
        InvokeRepeating("FastLoop", 0.25f, 0.25f);

        if (myAudioSource)
        {
            myAudioSource.maxDistance = myGameManager.myAudioManager.maxEnemyAudioDistance;
            // Unity treats spatialBlend 0 as fully 2D and 1 as fully 3D, so capping it at 0.6
            // keeps part of the enemy's sound non-positional.
            myAudioSource.spatialBlend = Mathf.Clamp(myAudioSource.spatialBlend, 0f, 0.6f);
        }

        if (isImmuneExcept)
        {
            isImmuneExceptLetters = allImmuneLetters[UnityEngine.Random.Range(0, allImmuneLetters.Count)];
            myImmuneText.text = isImmuneExceptLetters.ToUpper();
        }

        if (doesShrinkPreBattle)
        {
            // A shrink-before-battle enemy starts at size zero. Update restores baseSize to 1 only
            // once it becomes the loaded enemy.
            baseSize = 0f;
        }

        if (doesPulsePreBattle)
        {
            StartCoroutine(PulsePreBattle());
        }

        if (doesHaveShield)
        {
            if (myEnemyShield)
            {
                myEnemyShield.UpdateShieldWildcards(this);
            }
            shieldTargetScale = Vector3.one;
            // The shield layer is turned on at full weight so shield-holding poses play for shield
            // enemies.
            myAnimator.SetLayerWeight(myAnimator.GetLayerIndex("ShieldLayer"), 1f);
        }

        if (myAnimator)
        {
            // Snapshots bone poses now, before any ragdoll can move them, so recovery can restore
            // them later.
            CreateRagdollObject(myAnimator.transform);
        }

        // The chosen swarm name becomes both a passive murder word and one floating letter mesh
        // per character. For example, "bees" gives four meshes: B, E, E and S.
        if (doesUseSwarm)
        {
            if (swarmNamePool != "")
            {
                if (mySwarmPartPrefab)
                {
                    float swarmCounter = 1f;

                    foreach (var item in myGameManager.mySaveManager.allNameLists)
                    {
                        // Name list lookup ignores case; the first matching list supplies a random
                        // name.
                        if (item.enemyName.ToLower() == swarmNamePool.ToLower())
                        {
                            swarmName = item.allEnemyNames[UnityEngine.Random.Range(0, item.allEnemyNames.Count)];
                            break;
                        }
                    }

                    if (swarmName != "")
                    {
                        swarmInitialAmount = swarmName.Length;
                        allMurderWords.Add(swarmName);
                        usesPassiveMurderWord = true;
                        for (int i = 0; i < swarmInitialAmount; i++)
                        {
                            myGameManager.myTextManager.ReturnAtoAZ();
                            GameObject spawnedSwarmPart = Instantiate(mySwarmPartPrefab);
                            SwarmMesh curSwarmMesh = spawnedSwarmPart.GetComponent<SwarmMesh>();
                            curSwarmMesh.randomOffsetAmount = UnityEngine.Random.Range(0.1f, 0.3f) + swarmSizeOffsetAmount;
                            curSwarmMesh.myManager = myGameManager;
                            curSwarmMesh.centerObject = swarmObjectMount;
                            // swarmCounter stays 1, so each axis of the offset lands in −0.5..0.5
                            // around the swarm mount.
                            curSwarmMesh.centerOffset = new Vector3(UnityEngine.Random.Range(-swarmCounter, swarmCounter), UnityEngine.Random.Range(-swarmCounter, swarmCounter), UnityEngine.Random.Range(-swarmCounter, swarmCounter)) / 2f;
                            spawnedSwarmPart.transform.position = swarmObjectMount.transform.position;
                            curSwarmMesh.yHeightExpander = 0f;
                            curSwarmMesh.myChar = swarmName[i].ToString().ToUpper();
                            curSwarmMesh.myText.text = curSwarmMesh.myChar;
                            allSwarmObjects.Add(curSwarmMesh);
                        }
                    }
                }
            }
        }

        // The word is taken from the spell manager's pool whose detection string matches
        // myWordPool, ignoring case. It is set as both the crab word and deathScriptActivationWord
        // before myCrabLanguage.Process runs.
        if (myCrabLanguage)
        {
            myCrabLanguage.myEnemy = this;

            foreach (var item in myGameManager.mySpellManager.allWordPools)
            {
                if (item.detectionString.ToLower() == myCrabLanguage.myWordPool.ToLower())
                {
                    myCrabLanguage.myWord = item.allWords[UnityEngine.Random.Range(0, item.allWords.Count)];
                    deathScriptActivationWord = myCrabLanguage.myWord;
                    break;
                }
            }

            myCrabLanguage.Process();
        }

        foreach (var item in allAdditionalGroundTrackers)
        {
            // Keeps each extra tracker's starting local position. TrackGround later changes only
            // its y.
            item.targetPos = item.groundTracker.transform.localPosition;
        }
        
        animatorStartPos = myAnimator.transform.localPosition;

        if (lookTarg)
        {
            // myLookTargetLerp is still zero here, so lookTarg starts 25 units straight ahead. The
            // lerp origin is then set to that world point.
            lookTarg.position = myLookTargetLerp + transform.position + transform.forward * 25;

            myLookTargetLerp = lookTarg.transform.position;
        }

        if (ambientLoopPool != "")
        {
            if (myAmbientLoop)
            {
                AudioClip ambienClipAudio = myGameManager.myAudioManager.ReturnPoolOrGeneric(ambientLoopPool);
                if (ambienClipAudio)
                {
                    myAmbientLoop.clip = ambienClipAudio;
                    myAmbientLoop.Play();
                    // Starting the loop at a random time means enemies sharing one ambient clip
                    // don't play it in step.
                    float randAmbient = UnityEngine.Random.Range(0f, myAmbientLoop.clip.length);
                    myAmbientLoop.time = randAmbient;
                }
            }
        }

        if (useMultipleMurderWords)
        {
            foreach (var item in myGameManager.mySaveManager.allNameLists)
            {
                // The loop doesn't stop at a match, so when several lists match, the last one
                // fills multipleMurderWords.
                if (item.enemyName.ToLower() == mutlipleMurderWordPool.ToLower())
                {
                    multipleMurderWords.Clear();

                    if (doesUseRandomMurderWord)
                    {
                        multipleMurderWords.Add(item.allEnemyNames[UnityEngine.Random.Range(0, item.allEnemyNames.Count)]);
                    }
                    else
                    {
                        foreach (var subItem in item.allEnemyNames)
                        {
                            multipleMurderWords.Add(subItem.ToLower());
                        }
                    }
                }
            }
        }

        if (myRagdollHelper)
        {
            myRagdollHelper.Process();
        }

        SetupVisuals();
    }

    /// <summary>
    /// A non-zero lookObjTarget takes over LateUpdate's near-range look branch; isLooking true also
    /// blocks the far-range party tracking branch.
    /// </summary>
    public void SetLookTarget(Vector3 _lookTarg)
    {
        lookObjTarget = _lookTarg;
        isLooking = true;
    }

    public void PlayFootStep()
    {
        if(myAudioSource)
        if (myFootPool != "")
        {
            if (myGameManager.myAudioManager)
            {
                // PlayOneShot layers the step over whatever clip the source is playing, at
                // footVolume, instead of replacing it.
                myAudioSource.PlayOneShot(myGameManager.myAudioManager.ReturnPoolAudio(myFootPool), footVolume);
            }
        }
    }

    /// <summary>
    /// Once-a-second tick. It moves the enemy between tiles in real-time mode and re-rolls
    /// strafing, idle glance, flight jitter, tail pose and talk chances.
    /// </summary>
    void SlowLoop()
    {
        if (myGameManager.realtimeEnemyMove)
        {
            UpdateMovement();
        }

        //if this enemy is currently strafing
        if (isStrafeActive)
        {
            UpdateStrafe();
            // While strafing, the idle glance offset is cleared so the look target isn't pushed to
            // the side.
            lookOffset = Vector3.zero;
        }
        else
        {
            // Idle glance: x in −12..12 and y in 2..8, added later to a spot 25 units ahead of the
            // enemy.
            lookOffset = new Vector3(UnityEngine.Random.Range(-12f, 12f), 5 + UnityEngine.Random.Range(-3f, 3f), 0);
        }

        if(UnityEngine.Random.Range(0, idleNoiseChance) == 0)
        {
            if (isStrafeActive && !hasDied)
            {
                CombatEmote();
            }
        }

        // A non-attacking enemy leaves a trap on the next tick, so traps only hold enemies that
        // attack.
        if(!doesAttack)
        {
            if (isInTrap)
            {
                ExitTrap();
            }
        }

        if (doesFly)
        {
            flyJitter = new Vector3(UnityEngine.Random.Range(-flyJitterRange / 2, flyJitterRange / 2), UnityEngine.Random.Range(-flyJitterRange * 3, flyJitterRange * 3) + flyHeight, UnityEngine.Random.Range(-flyJitterRange / 2, flyJitterRange / 2));
        }

        if (UnityEngine.Random.Range(0, idleNoiseChance*10) == 0)
        {
            canFriendlyTalk = true;
        }

        if (doesHaveTail)
        {
            tailBoneRot = new Vector3(UnityEngine.Random.Range(-22f, 22f), UnityEngine.Random.Range(-6f, 6f), 0);
        }       
    }

    /// <summary>
    /// Quarter-second tick that flaps the jaw while a voice clip plays and, outside combat,
    /// refreshes ground height and checks line of sight to the party.
    /// </summary>
    void FastLoop()
    {
        if (myAudioSource)
        {
            if (myAudioSource.isPlaying)
            {
                // The jaw only flaps during the clip's 0.1–0.9 second window, so longer clips flap
                // only near their start.
                if (myAudioSource.time < 0.9f && myAudioSource.time > 0.1f)
                {
                    if (myAudioSource.clip != null)
                    {
                        talkingBoneTargetRotLerp = Quaternion.Euler(talkingBoneBaseRot + new Vector3(0, 0, UnityEngine.Random.Range(minJaw, maxJaw)));
                    }
                }
            }
        }

        if(myGameManager.currentlyLoadedEnemy == null)
        {
            // Cleared first so the override is only on when TrackGround finds a FloorBlocker under
            // the head.
            useMoveOverride = false;

            TrackGround(false, null, headMount);

            foreach (var item in allAdditionalGroundTrackers)
            {
                TrackGround(true, item, null);
            }

            if (doesRaycastPlayer)
            {
                if (doesAttack)
                {
                    if (!isDead)
                    {
                        RaycastPlayer();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ends a timed knockdown. A dead enemy stays ragdolled, since nothing here clears the flags
    /// for it.
    /// </summary>
    void RecoverFromRagdoll()
    {
        if(myRagdollHelper)
        {
            if (!isDead)
            {
                myRagdollHelper.ragdolled = false;
                isRagdolling = false;
                canMove = true;
            }
        }
    }

    /// <summary>
    /// Stops a non-combat enemy in place, facing the player, with an idle shout;
    /// RecoverFromKnockdownFriendly lets it walk again after 5 seconds.
    /// </summary>
    public void KnockdownFriendlyEnemy()
    {
        Emote();
        currentMovementSpeed = 0;
        alwaysLooksAtPlayer = true;
        doesMove = false;
        Invoke("RecoverFromKnockdownFriendly", 5f);
    }

    void RecoverFromKnockdownFriendly()
    {
        alwaysLooksAtPlayer = false;
        doesMove = true;
    }

    /// <summary>
    /// Throws the body into physics. It lifts the animator, stops strafing and IK, detaches physics
    /// parts into the world container, and for a knockdown sets the ragdoll countdown. _doesRecover
    /// false also throws the weapon and shield at full force.
    /// </summary>
    IEnumerator RagdollEnemy(Vector3 _ragdollForce, bool _doesRecover, float _knockdownLength)
    {
        // The lift of 0.5 plus additionalRagdollHeight places the body above the floor before
        // physics takes over.
        myAnimator.gameObject.transform.position += new Vector3(0, 0.5f + additionalRagdollHeight, 0);

        isRagdolling = true;

        SetupStraffing(false);
        currentMovementSpeed = 0;
        canMove = false;

        if (myIk)
        {
            myIk.enabled = false;
        }

        foreach (var item in allPhysicsParts)
        {
            if (item)
            {
                item.myRigid.isKinematic = false;
                item.transform.parent = myGameManager.worldContainer.transform;
                // Detached parts get one hundredth of the force; for a force of 150, each part
                // gets an impulse of 1.5.
                item.myRigid.AddForce(_ragdollForce / 100, ForceMode.Impulse);
                item.StartDeathTimer();
            }
        }

        foreach (var item in myGameManager.allTraps)
        {
            if (item)
            {
                // Traps mounting to the saved body are killed unless they are companions.
                if (item.isMountingToSavedBody)
                {
                    if (!item.isCompanion)
                    {
                        item.KillTrap();
                    }                    
                }
            }
        }

        if (!_doesRecover)
        {
            if (myWeapon != null)
            {
                myWeapon.transform.parent = this.transform;
                myWeapon.myRigid.isKinematic = false;
                myWeapon.myRigid.AddForce(_ragdollForce, ForceMode.Impulse);
            }

            if (myEnemyShield)
            {
                myEnemyShield.myRigid.isKinematic = false;
                myEnemyShield.myRigid.AddForce(_ragdollForce, ForceMode.Impulse);
            }
        }

        if (spineBone)
        {
            Rigidbody spineRigid = spineBone.GetComponent<Rigidbody>();
            spineRigid.isKinematic = false;
            spineRigid.AddForce(_ragdollForce, ForceMode.Impulse);
        }

        //ragdoll
        if (myRagdollHelper)
        {
            if (_knockdownLength > 0)
            {
                myRagdollHelper.ragdolled = true;
                ragdollCountdown = _knockdownLength;

                if (_doesRecover)
                {
                    isRagdollRecovering = true;
                }

                // Waits until just before the helper's ragdoll-to-mecanim blend time ends, then
                // hides the weapon.
                yield return new WaitForSeconds(myRagdollHelper.ragdollToMecanimBlendTime - .1f);

                isHidingWeapon = true;
            }
        }
    }

    /// <summary>
    /// Starts the death visuals and marks the enemy dead; isDead is set last so RecieveDamage and
    /// the coroutines stop treating it as alive only after these effects begin.
    /// </summary>
    public void ProcessDeathEffects()
    {
        if (doesRagdollOnDeath)
        {
            // The force is the camera's forward times 500 × 0.1..0.6, so a unit forward gives
            // 50–300. No recovery is set, and the long knockdown keeps the body down.
            _ = StartCoroutine(RagdollEnemy((myGameManager.myCameraObj.transform.forward * (500 * UnityEngine.Random.Range(0.1f, 0.6f))), false, 99f));
        }
        else
        {
            // Without a death ragdoll, setting this flag still freezes the per-frame movement and
            // look logic.
            isRagdolling = true;
        }

        if (doesShrinkOnDeath)
        {
            baseSize = 0;
        }

        if (doesDeathRattle)
        {
            _ = StartCoroutine(DeathRattle());
        }

        if (myAnimator)
        {
            myAnimator.SetBool("isDead", true);
        }

        if (doesUseSwarm)
        {
            foreach (var item in allSwarmObjects)
            {
                item.Hit();
            }
        }

        if (deathHideList.Count > 0)
        {
            foreach (var item in deathHideList)
            {
                if (item)
                {
                    item.SetActive(false);
                }
            }
        }

        if (myAmbientLoop)
        {
            myAmbientLoop.Stop();
        }

        flyJitter = Vector3.zero;

        // Records where the enemy died on the game manager before the dead flag is set.
        myGameManager.lastEnemyPos = transform.position;
        isDead = true;
    }


    /// <summary>
    /// Plays the charge sound and opens the jaw, then runs Emote 1.2 seconds later even if
    /// chargePool is empty.
    /// </summary>
    public void ChargeEmote()
    {
        if (chargePool != "")
        {
            PlayAudioSourcePool(chargePool);
            talkingBoneTargetRotLerp = Quaternion.Euler(talkingBoneBaseRot + new Vector3(0, 0, UnityEngine.Random.Range(minJaw, maxJaw)));
        }

        Invoke("Emote", 1.2f);
    }

    public void Emote()
    {
        if (idleShoutPool != "")
        {
            PlayAudioSourcePool(idleShoutPool);
            talkingBoneTargetRotLerp = Quaternion.Euler(talkingBoneBaseRot + new Vector3(0, 0, UnityEngine.Random.Range(minJaw, maxJaw)));
        }
    }

    public void CombatEmote()
    {
        if (idleCombatShoutPool != "")
        {
            PlayAudioSourcePool(idleCombatShoutPool);
            // Opens the jaw fully to maxJaw instead of a random width, so combat shouts always
            // read as wide open.
            talkingBoneTargetRotLerp = Quaternion.Euler(talkingBoneBaseRot + new Vector3(0, 0, maxJaw));
        }
    }

    public void FriendlyEmote()
    {
        if (friendlyGreetingPool != "")
        {
            PlayAudioSourcePool(friendlyGreetingPool);
            talkingBoneTargetRotLerp = Quaternion.Euler(talkingBoneBaseRot + new Vector3(0, 0, UnityEngine.Random.Range(minJaw, maxJaw)));
        }

        // Checks static emote events named "allgreeting", ignoring case. The first one whose
        // percent roll passes is played and ends the method; percentChance 30 passes on rolls
        // 0–29.
        foreach (var item in myGameManager.allStaticEmoteEvents)
        {
            if(item.eventName.ToLower() == "allgreeting")
            {
                if(UnityEngine.Random.Range(0, 100) < item.percentChance)
                {
                    myGameManager.PlayEmote(item);
                    return;
                }
            }
        }
    }

    public void CloseEmote()
    {
        if (closeGreetingPool != "")
        {
            PlayAudioSourcePool(closeGreetingPool);
            talkingBoneTargetRotLerp = Quaternion.Euler(talkingBoneBaseRot + new Vector3(0, 0, UnityEngine.Random.Range(minJaw, maxJaw)));
        }
    }

    /// <summary>
    /// Runs the death events, marks contact scripts as done, may hide the enemy, and records the
    /// block flag in the save. For crab-language enemies it also plays the victory sound and leaves
    /// the enemy standing still, facing the player and unable to attack.
    /// </summary>
    public void ProcessDeathScript()
    {
        foreach (var item in allRawScripts)
        {
            if (item != "")
            {
                myGameManager.myEventManager.ProcessEvent(item);
            }        
        }

        hasRanContactScripts = true;

        // Deactivating the object here happens after the events have been sent to the event
        // manager.
        if(doesDestroyOnContactScriptEnd)
        {
            gameObject.SetActive(false);
        }

        if (myCrabLanguage)
        {
            AudioClip foundClip = myGameManager.myAudioManager.ReturnPoolAudio(myGameManager.myMiniGameManager.crabVictoryPool);

            if (foundClip)
            {
                myCrabLanguage.myAudioSource.panStereo = 0.5f;
                myCrabLanguage.myAudioSource.PlayOneShot(foundClip);
                myCrabLanguage.hasSolved = true;
            }

            moveCalc = 0;
            currentMovementSpeed = 0;
            alwaysLooksAtPlayer = true;
            doesMove = false;
            doesAttack = false;
        }

        myGameManager.mySaveManager.AddExternalFlags(extBlockFlagName, myGameManager.mySaveManager.ingameTime, true, "", true);
    }

    /// <summary>
    /// One wander step on the tile grid. It may run the contact death script, force combat when the
    /// party is within 10 units, or move to a random free neighbour once the enemy stands near its
    /// current tile centre.
    /// </summary>
    void UpdateMovement()
    {
        if (myCurrentMapPiece)
        {
            //chance to not move
            bool isHidden = false;

            float distToCenter = Vector3.Distance(transform.position, myCurrentMapPiece.standingNode.transform.position);

            // Random.Range(0, 7) gives 0–6, so near the tile centre the enemy stays put on 5 of 7
            // calls.
            if (UnityEngine.Random.Range(0, 7) < 5 && distToCenter < 5)
            {
                isHidden = true;
            }

            if(doesRunDeathScriptOnContact)
            {
                if (!hasRanContactScripts)
                {
                    if (!myGameManager.currentlyLoadedEnemy)
                    {
                        if(!myGameManager.IsBlockedCheck(true, true))
                        {
                            float dist = Vector3.Distance(transform.position, myGameManager.partySubController.transform.position);

                            if (dist < runscriptContactRange)
                            {
                                ProcessDeathScript();
                            }
                        }                        
                    }                        
                }
            }

            //if the player is next to this enemy we want to force a combat entry. used to avoid making contact with a boss but not agaqing
            bool forceCombat = false;

            // A hidden or immobile enemy skips both the forced combat check and choosing a new
            // tile.
            if (myCurrentMapPiece != null && isHidden == false && canMove == true)
            {
                if (!myGameManager.currentlyLoadedEnemy)
                {
                    if (Vector3.Distance(myGameManager.partySubController.transform.position, transform.position) < 10)
                    {
                        // Forcing combat when the party gets within 10 units stops the player from
                        // brushing past an enemy without a fight.
                        myGameManager.SetEnemy(myGameManager.myCurrentMapPiece, true, true, this, false);

                        forceCombat = true;
                    }
                }

                // A new tile is only chosen once the enemy is within 5 units of its current tile
                // centre, so a walk in progress isn't redirected.
                if (distToCenter < 5 && forceCombat == false)
                {
                    List<MapPiece> allValidChoices = new List<MapPiece>();

                    //get all valid adjacent tiles
                    foreach (MapPiece item in allMovementMapPieces)
                    {
                        bool isWithinStepRange = false;

                        //get y dist
                        if (myCurrentMapPiece.zPos < item.zPos + maxStepUp)
                        {
                            if (myCurrentMapPiece.zPos > item.zPos - maxStepUp)
                            {
                                isWithinStepRange = true;
                            }
                        }

                        if (isWithinStepRange)
                        {
                            //this piece is on the left to this enemy
                            if (item.xPos == myCurrentMapPiece.xPos - 1)
                            {
                                //if the center pos is equal
                                if (item.yPos == myCurrentMapPiece.yPos)
                                {
                                    // Direction codes passed to CheckBlockers: 0 for left, 2 for
                                    // right, 3 for down and 1 for up, each one step away on one
                                    // axis.
                                    if(myGameManager.CheckBlockers(true, 0, myCurrentMapPiece, false, item))
                                    {
                                        allValidChoices.Add(item);
                                    }
                                }
                            }

                            //Right
                            if (item.xPos == myCurrentMapPiece.xPos + 1)
                            {
                                //if the center pos is equal
                                if (item.yPos == myCurrentMapPiece.yPos)
                                {
                                    if (myGameManager.CheckBlockers(true, 2, myCurrentMapPiece, false, item))
                                    {
                                        allValidChoices.Add(item);
                                    }
                                }
                            }

                            //Down
                            if (item.yPos == myCurrentMapPiece.yPos - 1)
                            {
                                //if the center pos is equal
                                if (item.xPos == myCurrentMapPiece.xPos)
                                {
                                    if (myGameManager.CheckBlockers(true, 3, myCurrentMapPiece, false, item))
                                    {
                                        allValidChoices.Add(item);
                                    }
                                }
                            }

                            //up
                            if (item.yPos == myCurrentMapPiece.yPos + 1)
                            {
                                //if the center pos is equal
                                if (item.xPos == myCurrentMapPiece.xPos)
                                {
                                    if (myGameManager.CheckBlockers(true, 1, myCurrentMapPiece, false, item))
                                    {
                                        allValidChoices.Add(item);
                                    }
                                }
                            }
                        }
                    }

                    //revalidate allowable pieces based on enemy blockers                  
                    List<MapPiece> allnonOccupiedSpot = new List<MapPiece>();

                    foreach (MapPiece piece in allValidChoices)
                    {
                        bool canContinue = false;

                        // A tile held by any other enemy is dropped, so two enemies never choose
                        // the same destination tile here.
                        foreach (Enemy item in myGameManager.allEnemies)
                        {
                            if(item.myCurrentMapPiece == piece)
                            {
                                if(item != this)
                                {
                                    canContinue = true;
                                }
                            }
                        }

                        if (!canContinue)
                        {
                            allnonOccupiedSpot.Add(piece);
                        }
                    }

                    if (allnonOccupiedSpot.Count > 0)
                    {
                        if (!isInTrap)
                        {
                            if (myGameManager.currentlyLoadedEnemy == null)
                            {
                                //set to a random valid piece
                                MapPiece targMap = allnonOccupiedSpot[Random.Range(0, allnonOccupiedSpot.Count)];
                                // oldMapPiece is kept so SetMoveTarget can work out the friendly
                                // midpoint and the direction the enemy came from.
                                oldMapPiece = myCurrentMapPiece;
                                myCurrentMapPiece = targMap;

                                SetMoveTarget(targMap);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds foot particles if wanted, snaps the scale straight to baseSize (skipping LateUpdate's
    /// lerp on the first frame), builds the subtext and hides the weapon trail until an attack.
    /// </summary>
    public void SetupVisuals()
    {
        if (useFootParticles)
        {
            GameObject footParticles = Instantiate(myGameManager.footEffectsPrefab.gameObject);
            currentFootEffects = footParticles;
            myFootParticles = currentFootEffects.GetComponent<ParticleSystem>();
            currentFootEffects.transform.parent = transform;
            currentFootEffects.transform.localPosition = Vector3.zero;

            if(myHighlighter)
            {
                // Adding the foot effects to the highlighter's filter list keeps the particles out
                // of the enemy's highlight.
                myHighlighter.filterList.Add(currentFootEffects.transform);
            }
        }

        shrinkSize = 1;
        transform.localScale = Vector3.one * Mathf.Clamp(baseSize * shrinkSize, 0, 10);

        UpdateSubText();

        if(myWeapon)
        {
            if(myWeapon.myTrail)
            {
                myWeapon.myTrail.widthMultiplier = 0;
            }
        }
    }

    /// <summary>
    /// Builds specialText from this enemy's active mechanic. The weak-spot path returns early, so
    /// only the immunity and swarm paths (or a preset specialText) reach the combat manager's
    /// enemySpecialText.
    /// </summary>
    public void UpdateSubText()
    {
        if (isImmuneExcept)
        {
            specialText = myGameManager.mySaveManager.ReturnLookup("sentence", "The enemy can only be injured from skills that contain") + " " + myGameManager.mySaveManager.ReturnLookup("quote", "leftq01") + isImmuneExceptLetters.ToUpper() + myGameManager.mySaveManager.ReturnLookup("quote", "rightq01");
        }

        if (doesUseSwarm)
        {
            List<string> returnedNameString = new List<string>();
            List<string> shuffledChar = new List<string>();

            foreach (char c in swarmName)
            {
                returnedNameString.Add(c.ToString());
            }

            int maxChars = returnedNameString.Count;
            // Takes characters out of the list at random without putting them back, so every
            // letter of the swarm name appears once per draw. For example, "bee" might give " e b
            // e".
            for (int i = 0; i < maxChars; i++)
            {
                var rn = Random.Range(0, returnedNameString.Count);

                string charInQuestion = returnedNameString[rn];

                returnedNameString.RemoveAt(rn);

                shuffledChar.Add(charInQuestion);
            }

            string subText = "";

            foreach (var item in shuffledChar)
            {
                subText = subText + " " + item;
            }

            int intCount = 0;

            foreach (SwarmMesh item in allSwarmObjects)
            {
                if(item.hasSetHeight == false)
                {
                    if (intCount < subText.Length)
                    {
                        if (item.myChar == subText[intCount].ToString())
                        {
                            item.additionalYAdder = intCount;
                        }

                        item.hasSetHeight = true;
                        intCount++;
                    }
                }
            }

            specialText = myGameManager.mySaveManager.ReturnLookup("sentence", "swarmtext01") + " '" + subText.ToUpper() + " ' " + myGameManager.mySaveManager.ReturnLookup("sentence", "swarmtext02");
        }

        if (useWeakSpotLetters)
        {
            foreach (WeakSpot item in allWeakSpots)
            {
                // "?" draws from the full ReturnAtoAZ set and "??" from the targeted set; any
                // other letter is kept as it is.
                string allEnglish = myGameManager.myTextManager.ReturnAtoAZ();
                string allEnglishTargeted = myGameManager.myTextManager.ReturnAtoAZTargeted();

                if (item.weakSpotLetter == ("?"))
                {
                    item.weakSpotLetter = allEnglish[UnityEngine.Random.Range(0, allEnglish.Length)].ToString();
                }

                if (item.weakSpotLetter == ("??"))
                {
                    item.weakSpotLetter = allEnglishTargeted[UnityEngine.Random.Range(0, allEnglishTargeted.Length)].ToString();
                }

                if(item.weakSpotText)
                {
                    item.weakSpotText.text = item.weakSpotLetter.ToUpper();
                }
            }

            // Only the first weak spot decides the sentence, checked in order: title, extra
            // damage, counter-attack, then name extension. allWeakSpots therefore needs at least
            // one entry when useWeakSpotLetters is set.
            if (allWeakSpots[0].doesAddTitle)
            {
                string title = myGameManager.mySaveManager.ReturnLookup("word", "big");

                foreach (var titleName in myGameManager.mySaveManager.allNameLists)
                {
                    if(titleName.enemyName == titleThemeName)
                    {
                        title = titleName.allEnemyNames[UnityEngine.Random.Range(0, titleName.allEnemyNames.Count)];
                        break;
                    }
                }

                specialText = myGameManager.mySaveManager.ReturnLookup("sentence", "The enemy will become") + " " + title + " " + myGameManager.mySaveManager.ReturnLookup("word", "if") + " " + myGameManager.mySaveManager.ReturnLookup("quote", "leftq01") + " " + allWeakSpots[0].weakSpotLetter + " " + myGameManager.mySaveManager.ReturnLookup("quote", "rightq01") + " " + myGameManager.mySaveManager.ReturnLookup("sentence", "is entered!");
            }
            else
            {
                if(allWeakSpots[0].doesAdditionalDamage)
                {
                    specialText = myGameManager.mySaveManager.ReturnLookup("sentence", "Entering a direct damage skill with") + " " + myGameManager.mySaveManager.ReturnLookup("quote", "leftq01") + " " + allWeakSpots[0].weakSpotLetter + " " + myGameManager.mySaveManager.ReturnLookup("quote", "rightq01") + " " + myGameManager.mySaveManager.ReturnLookup("sentence", "will deal one extra damage!");
                }
                else
                {
                    if (allWeakSpots[0].doesResetEnemyTimer)
                    {
                        specialText = myGameManager.mySaveManager.ReturnLookup("sentence", "Entering a skill with") + " " + myGameManager.mySaveManager.ReturnLookup("quote", "leftq01") + " " + allWeakSpots[0].weakSpotLetter + " " + myGameManager.mySaveManager.ReturnLookup("quote", "rightq01") + " " + myGameManager.mySaveManager.ReturnLookup("sentence", "will make the enemy counter attack!");
                    }
                    else
                    {
                        specialText = myGameManager.mySaveManager.ReturnLookup("sentence", "The enemies name will extend if a skill with") + " " + myGameManager.mySaveManager.ReturnLookup("quote", "leftq01") + " " + allWeakSpots[0].weakSpotLetter + " " + myGameManager.mySaveManager.ReturnLookup("quote", "rightq01") + " " + myGameManager.mySaveManager.ReturnLookup("sentence", "is entered!");
                    }
                }                
            }

            return;
        }

        // specialText goes through the sentence lookup once more and is uppercased before being
        // shown in the combat UI.
        myGameManager.myCombatManager.enemySpecialText.text = myGameManager.mySaveManager.ReturnLookup("sentence",specialText).ToUpper();
    }

    /// <summary>
    /// Sets the wander destination and, when the new tile is the player's tile and no enemy is
    /// loaded, starts combat. An attacking enemy first turns the view to match the side it came
    /// from.
    /// </summary>
    public void SetMoveTarget(MapPiece _targMap)
    {
        myMoveTarget = _targMap.standingNode.transform.position + new Vector3(UnityEngine.Random.Range(-movementPosOffset, movementPosOffset), 0, UnityEngine.Random.Range(-movementPosOffset, movementPosOffset));

        if (oldMapPiece)
        {
            // Non-attacking enemies on the player's tile aim for halfway between the old and new
            // nodes, so they stop at the tile edge.
            friendlyMoveTarget = (_targMap.standingNode.transform.position +  oldMapPiece.standingNode.transform.position) /2;
        }
        else
        {
            friendlyMoveTarget = _targMap.standingNode.transform.position;
        }

        if (_targMap == myGameManager.myCurrentMapPiece)
        {
            if (myGameManager.currentlyLoadedEnemy == null)
            {
                if (doesAttack || doesAttackAll || doesHaveRangedAttack)
                {
                    print("starting setenemy() from enemy.cs!");

                    //restore from edit if element rotation
                    if (oldMapPiece != null)
                    {
                        bool isWithinStepRange = false;

                        //get y dist
                        if (myGameManager.myCurrentMapPiece.zPos < oldMapPiece.zPos + maxStepUp)
                        {
                            if (myGameManager.myCurrentMapPiece.zPos > oldMapPiece.zPos - maxStepUp)
                            {
                                isWithinStepRange = true;
                            }
                        }

                        if (isWithinStepRange)
                        {
                            // Codes come from the tile the enemy left: old tile to the right gives
                            // 2, to the left 0, larger y 1, and smaller y 3. Later checks win, and
                            // 0 is the default.
                            int enemyDir = 0;

                            //this piece is on the left to this enemy
                            if (oldMapPiece.xPos > myCurrentMapPiece.xPos)
                            {
                                if (oldMapPiece.yPos == myCurrentMapPiece.yPos)
                                {
                                    enemyDir = 2;
                                }
                            }

                            //Right
                            if (oldMapPiece.xPos < myCurrentMapPiece.xPos)
                            {
                                if (oldMapPiece.yPos == myCurrentMapPiece.yPos)
                                {
                                    enemyDir = 0;
                                }
                            }

                            //Down
                            if (oldMapPiece.yPos > myCurrentMapPiece.yPos)
                            {
                                if (oldMapPiece.xPos == myCurrentMapPiece.xPos)
                                {
                                    enemyDir = 1;
                                }
                            }

                            //up
                            if (oldMapPiece.yPos < myCurrentMapPiece.yPos)
                            {
                                if (oldMapPiece.xPos == myCurrentMapPiece.xPos)
                                {
                                    enemyDir = 3;
                                }
                            }

                            // Auto-rotation is skipped while the test bot's editor or the edit
                            // manager is active.
                            if(myGameManager.myTestBot.showEditor == false && myGameManager.myEditManager.isActive == false)
                            {
                                myGameManager.AutoRotateDirection(enemyDir);
                            }
                        }
                    }
                }

                // Any enemy reaching the player's tile starts combat here, not only attackers; the
                // step-range check above only decides the rotation.
                myGameManager.SetEnemy(myGameManager.myCurrentMapPiece, true, true, this, false);
            }
        }
    }

    /// <summary>
    /// Casts down from 50 units above the tracker over 250 units, which reaches 200 below it. The
    /// nearest hit tagged FloorBlocker becomes the floor. Other hits are passed over, and the hit
    /// point (or zero) is returned.
    /// </summary>
    Vector3 TrackGround(bool _isAdditionalTracker, GroundTracker _trackingObject, GameObject _defaultTracking)
    {
        Vector3 returnPos = Vector3.zero;

        GameObject curTracker;

        if (_isAdditionalTracker)
        {
            curTracker = _trackingObject.groundTracker;
        }
        else
        {
            curTracker = _defaultTracking;
        }

        Vector3 rayPos = curTracker.transform.position + new Vector3(0, 50, 0);

        Vector3 rayDirection = (curTracker.transform.position + new Vector3(0, -50, 0)) - rayPos;

        Ray casterRay = new Ray(rayPos, rayDirection);

        bool foundGround = false;

        foreach (var hit in Physics.RaycastAll(casterRay, 250).OrderBy(h => h.distance).ToArray()) //linq here :O
        {
            if (hit.transform.tag == "FloorBlocker")
            {
                returnPos = hit.point;

                if (_isAdditionalTracker)
                {
                    // Extra trackers only take the floor's y plus their yOffset; x and z keep
                    // their stored local values.
                    _trackingObject.targetPos = new Vector3(_trackingObject.targetPos.x, hit.point.y + _trackingObject.yOffset, _trackingObject.targetPos.z);
                }
                else
                {
                    moveTargOverride = hit.point;
                    useMoveOverride = true;
                }

                foundGround = true;

                break;
            }
        }

        if(foundGround == false)
        {
            // A missing floor turns the head override off, so Update falls back to myMoveTarget's
            // height.
            if(!_isAdditionalTracker)
            {
                useMoveOverride = false;
            }            
        }

        return returnPos;
    }

    /// <summary>
    /// Per-turn tick: lowers the damage-reduction countdown by one turn and advances each swarm
    /// letter's cooldown by 0.05.
    /// </summary>
    public void UpdateTurnBasedStats()
    {
        damageReductionCooldown--; 

        if (doesUseSwarm)
        {
            foreach (var item in allSwarmObjects)
            {
                item.UpdateCooldown(0.05f);
            }
        }
    }

    /// <summary>
    /// Chooses how to leave a ragdoll based on how far the animator landed from the strafe point.
    /// Far or forced gives a hard reset; moderately far outside strafing marks the enemy stuck;
    /// otherwise strafing resumes and bone rotations are restored.
    /// </summary>
    public void RecoverFromRagdolling(bool _doesForceReset)
    {
        //check to see if they're far away enough from the player to activate tracking again (prevent the animator being on stright away)
        var distanceToTargPos = Vector3.Distance(myAnimator.transform.position, baseStrafePosition);

        // Resetting to 1 gives Update four seconds at 0.25 per second before it forces recovery
        // for a stuck enemy.
        damageFromAttackTimer = 1f;

        if (myIk)
        {
            myIk.enabled = true;
        }

        if (distanceToTargPos > myGameManager.myCombatManager.ragdollResetDistance || _doesForceReset == true)
        {
            isTrackingStuck = false;

            if (doesKillIfRagdollsTooFar == false)
            {
                // A hard reset puts the animator 5 units below its local origin with zero
                // rotation; the early return skips restoring the saved bone rotations.
                myAnimator.transform.localPosition = Vector3.zero + new Vector3(0, -5f, 0);
                myAnimator.transform.localEulerAngles = Vector3.zero;

                StartCoroutine("DelayedRecoverFromRagdoll");
            }
            else
            {
                myAnimator.transform.localPosition = Vector3.zero + new Vector3(0, -5f, 0);
                myAnimator.transform.localEulerAngles = Vector3.zero;

                StartCoroutine("DelayedRecoverFromRagdoll");
            }

            return;
        }
        else
        {
            if (distanceToTargPos > myGameManager.myCombatManager.minStrafeRange && isTrackingStuck == false && !isStrafeActive)
            {
                isTrackingStuck = true;
                isHidingWeapon = false;
            }
            else
            {
                isTrackingStuck = false;
                canMove = true;
                isHidingWeapon = false;
                SetupStraffing(true);
            }
        }

        foreach (var item in allRagdollObjects)
        {
            item.targetObj.transform.localRotation = Quaternion.Euler(item.baseRot);
        }
    }

    /// <summary>
    /// Only acts if the enemy is still ragdolling. It clears ragdoll and strafing flags, then holds
    /// movement off for 0.3 seconds so the reset pose settles.
    /// </summary>
    IEnumerator DelayedRecoverFromRagdoll()
    {
        if (isRagdolling)
        {
            isHidingWeapon = false;
            canMove = false;
            isRagdolling = false;
            isStrafeActive = false;
            isStraffing = false;
            yield return new WaitForSeconds(0.3f);
            canMove = true;
        }
    }

    public void PulseImmunity()
    {
        StartCoroutine(DelayedPulseImmunity());
    }

    /// <summary>
    /// Doubles the size target for 0.15 seconds; because LateUpdate lerps the scale, the visible
    /// bump depends on scaleSpeed.
    /// </summary>
    IEnumerator DelayedPulseImmunity()
    {
        shrinkSize = 2;
        yield return new WaitForSeconds(0.15f);
        shrinkSize = 1;
    }

    /// <summary>
    /// Runs after animation each frame, so the weapon and shield follow the posed mount bones. It
    /// also handles ragdoll countdown, size, letter speech, extra ground trackers, damage-reduction
    /// decay, look target and jaw.
    /// </summary>
    public void LateUpdate()
    {
        //weapon tracking
        if (weaponIsTrackingHand)
        {
            if (myWeapon != null)
            {
                if (myWeaponNode != null)
                {
                    if(isHidingWeapon)
                    {
                        // Weapon scale eases at 12/s; the shield backing eases toward zero or
                        // shieldTargetScale at 25/s.
                        myWeapon.transform.localScale = Vector3.Lerp(myWeapon.transform.localScale, Vector3.zero, Time.deltaTime * 12f);

                        if(doesHaveShield)
                        {
                            if(myEnemyShield)
                            {
                                foreach (var item in myEnemyShield.allShieldLetters)
                                {
                                    myEnemyShield.shieldMainBacking.transform.localScale = Vector3.Lerp(myEnemyShield.shieldMainBacking.transform.localScale, Vector3.zero, Time.deltaTime * 25f);
                                }
                            }
                        }
                    }
                    else
                    {
                        myWeapon.transform.localScale = Vector3.Lerp(myWeapon.transform.localScale, Vector3.one, Time.deltaTime * 12f); 
                        
                        if(doesHaveShield)
                        {
                            if(myEnemyShield)
                            {
                                foreach (var item in myEnemyShield.allShieldLetters)
                                {
                                    myEnemyShield.shieldMainBacking.transform.localScale = Vector3.Lerp(myEnemyShield.shieldMainBacking.transform.localScale, shieldTargetScale, Time.deltaTime * 25f);
                                }
                            }
                        }
                    }

                    myWeapon.transform.position = myWeaponNode.transform.position;
                    myWeapon.transform.rotation = myWeaponNode.transform.rotation;

                    if (doesHaveShield)
                    {
                        if(myEnemyShield)
                        {
                            foreach (var item in myEnemyShield.allShieldLetters)
                            {
                                item.myShieldText.color = Color.Lerp(item.myShieldText.color, shieldTextColor, Time.deltaTime * 5f);
                            }

                            if (isStrafeActive)
                            {
                                // In combat the shield turns to face a point 1.6 units above the
                                // party controller.
                                Vector3 targetDir = myGameManager.PartyControllerObj.transform.position + new Vector3(0, 1.6f, 0) - myEnemyShield.shieldMainBacking.transform.position;

                                targetDir.Normalize();

                                if (targetDir != Vector3.zero)
                                {
                                    Quaternion rotateFinal = Quaternion.LookRotation(targetDir);

                                    myEnemyShield.shieldMainBacking.transform.rotation = Quaternion.Lerp(myEnemyShield.shieldMainBacking.transform.rotation, rotateFinal, Time.deltaTime * 14);
                                }

                                // The shield sits ahead of its mount bone by combatShieldPosOffset
                                // along its own facing, plus shieldOffset, eased in quickly at
                                // 50/s.
                                myEnemyShield.shieldMainBacking.transform.position = Vector3.Lerp(myEnemyShield.shieldMainBacking.transform.position, myShieldMountBone.transform.position + (myEnemyShield.shieldMainBacking.transform.forward * combatShieldPosOffset) + shieldOffset, Time.deltaTime * 50f);
                            }
                            else
                            {
                                //shield tracking
                                myEnemyShield.shieldMainBacking.transform.rotation = Quaternion.Lerp(myEnemyShield.shieldMainBacking.transform.rotation, Quaternion.Euler(nonCombatShieldRot + myShieldMountBone.transform.eulerAngles), Time.deltaTime * 15);
                                // Outside combat the shield sits on the mount bone, turned by
                                // nonCombatShieldRot relative to the bone's rotation.
                                myEnemyShield.shieldMainBacking.transform.position = myShieldMountBone.transform.position;
                            }
                        }                        
                    }
                }
            }
        }

        if(isRagdollRecovering)
        {
            if(ragdollCountdown > 0)
            {
                ragdollCountdown -= 1 * Time.deltaTime;
            }
            else
            {
                isRagdollRecovering = false;
                RecoverFromRagdoll();
            }
        }

        // Size is always eased toward baseSize × shrinkSize, clamped to 0–10. Setting baseSize to
        // 0 makes the enemy shrink away rather than vanish at once.
        transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * Mathf.Clamp(baseSize * shrinkSize, 0, 10), Time.deltaTime * scaleSpeed);

        if (!isRagdolling)
        {
            if (doesEnemyAZ && !isDead)
            {
                EnemyAZTimer += Time.deltaTime;

                if (EnemyAZTimer > EnemyAZWaitCounter)
                {
                    EnemyAZTimer = 0;

                    PlayEnemyAZLetter();
                }
            }


            //positional lerping
            if (allAdditionalGroundTrackers.Count > 0)
            {
                foreach (var item in allAdditionalGroundTrackers)
                {
                    item.groundTracker.transform.localPosition = Vector3.Lerp(item.groundTracker.transform.localPosition, item.targetPos, Time.deltaTime * item.trackingSpeed);
                }
            }

            //applying damagereduction over time
            if (damageReductionCooldown <= 0)
            {
                // Once the countdown reaches zero, the reduction ends and any shrink eases back to
                // normal size at 1 per second.
                shrinkSize = Mathf.Lerp(shrinkSize, 1f, Time.deltaTime * 1f);
                damageReduction = 0;
            }
            else
            {
                if (!myGameManager.mySaveManager.turnBased)
                {
                    damageReductionCooldown -= 1 * Time.deltaTime;
                }
            }

            damageReductionCooldown = Mathf.Clamp(damageReductionCooldown, 0, 100);

            //lookat player
            if (canLook)
            {
                // distanceToTarg is only refreshed in Update while this is the loaded enemy, so
                // outside combat this branch uses its last value.
                if (distanceToTarg > myGameManager.myCombatManager.minStrafeRange && isLooking == false)
                {
                    // When far and not told to look, the enemy tracks the party's x/z at its own
                    // height plus lookHeightOffset.
                    Vector3 allignedRot = new Vector3(myGameManager.PartyControllerObj.transform.position.x, transform.position.y + lookHeightOffset, myGameManager.PartyControllerObj.transform.position.z);

                    myLookTargetLerp = Vector3.Lerp(myLookTargetLerp, allignedRot, Time.deltaTime * 3f);

                    lookTarg.position = myLookTargetLerp;
                }
                else
                {
                    if (lookObjTarget == Vector3.zero)
                    {
                        // With no look target set, the idle glance is an offset eased toward
                        // lookOffset + lookModOffset and placed 25 units ahead of the enemy.
                        myLookTargetLerp = Vector3.Lerp(myLookTargetLerp, lookOffset + lookModOffset, Time.deltaTime * 2f);
                        lookTarg.position = myLookTargetLerp + transform.position + transform.forward * 25f;
                    }
                    else
                    {
                        myLookTargetLerp = Vector3.Lerp(myLookTargetLerp, lookObjTarget, Time.deltaTime * 1f);
                        lookTarg.position = myLookTargetLerp;
                    }
                }
            }

            if (talkingBone != null)
            {
                // Eases the jaw target back to rest so each emote gives one quick open-and-close.
                talkingBoneTargetRotLerp = Quaternion.Lerp(talkingBoneTargetRotLerp, Quaternion.Euler(talkingBoneBaseRot), Time.deltaTime * 6f);
                actualTalkingRot = Quaternion.Lerp(actualTalkingRot, talkingBoneTargetRotLerp, Time.deltaTime * 14f);
                talkingBone.transform.localRotation = actualTalkingRot;
            }
        }
    }

    /// <summary>
    /// Starts a fight at the given wall distance: it clears any trap, fixes the strafe point
    /// strafeDistance ahead of the party, snaps the look to the party, and puts enemies that don't
    /// move straight into strafing.
    /// </summary>
    public void EnterCombat(float _wallDist)
    {
        ExitTrap();

        strafeDistance = _wallDist;

        lookObjTarget = myGameManager.partySubController.transform.position;

        baseStrafePosition = myGameManager.PartyControllerObj.transform.position + myGameManager.PartyControllerObj.transform.forward * strafeDistance;
        baseStrafePosition = new Vector3(baseStrafePosition.x, transform.position.y, baseStrafePosition.z);

        myLookTargetLerp = lookObjTarget;
        lookTarg.position = myLookTargetLerp;

        canMove = true;

        if(doesMove == false)
        {
            isStrafeActive = true;
        }
    }

    /// <summary>
    /// Traps only take effect outside combat. The enemy stops moving and its IK target drops to 0
    /// until ExitTrap restores it.
    /// </summary>
    public void EnterTrap()
    {
        if (myGameManager.currentlyLoadedEnemy == null)
        {
            myIKBodyStr = 0;
            isInTrap = true;
            canMove = false;
        }
    }

    public void ExitTrap()
    {
        if (isInTrap)
        {
            myIKBodyStr = 1;
            isInTrap = false;
            canMove = true;
        }
    }

    /// <summary>
    /// Linear scan of the animator's parameters, done several times per frame in Update, so the
    /// animator can lack some parameters without SetFloat or SetBool being called on them.
    /// </summary>
    bool HasParameter(string paramName, Animator animator)
    {
        foreach (AnimatorControllerParameter param in animator.parameters)
        {
            if (param.name == paramName)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Per-frame driver. It keeps the animator values and timers current, then, unless ragdolling,
    /// chooses between the loaded-enemy combat approach and strafing, or out-of-combat wandering,
    /// and finally sets the height.
    /// </summary>
    void Update()
    {
        chargeSpeedLerp = Mathf.Lerp(chargeSpeedLerp, chargeSpeed, Time.deltaTime * 0.5f);

        reoccuringDamageTimer -= 1 * Time.deltaTime;

        // A stuck enemy that has been hit is forced to recover once damageFromAttackTimer runs
        // out.
        if (isTrackingStuck)
        {
            if (hasRecievedDamage)
            {
                if (damageFromAttackTimer > 0)
                {
                    damageFromAttackTimer -= 0.25f * Time.deltaTime;
                }
                else
                {
                    RecoverFromRagdolling(true);
                }
            }
        }

        //animation logic is here as there seemsto be a bug\\
        if (myAnimator != null)
        {
            moveCalcLerp = Mathf.Lerp(moveCalcLerp, moveCalc,Time.deltaTime* (1 + movementTransitionSpeed));
            outOfCombatAnimLerp = Mathf.Lerp(outOfCombatAnimLerp, outOfCombatAnim, Time.deltaTime);

            if(myAnimator)
            if (myAnimator.gameObject.activeSelf)
            {
                if(HasParameter("moveSpeed", myAnimator))
                {
                    myAnimator.SetFloat("moveSpeed", moveCalcLerp);
                }

                if(HasParameter("outOfCombat", myAnimator))
                {
                    myAnimator.SetFloat("outOfCombat", outOfCombatAnimLerp);
                }

                if (HasParameter("isInTrap", myAnimator))
                {
                    myAnimator.SetBool("isInTrap", isInTrap);
                }

                myAnimator.speed = enemyAnimateSpeedLerp;
            }
        }

        // The extra animator gets a trigger every frame: the attack state while strafing as the
        // loaded enemy, idle when loaded but not strafing, and the non-combat state otherwise.
        if(doesUseAdditionalAnimator)
        {
            if(myGameManager.currentlyLoadedEnemy == this && additionalAnimator)
            {
                if (isStrafeActive)
                {
                    additionalAnimator.SetTrigger(additionalAttackState);
                }
                else
                {
                    additionalAnimator.SetTrigger(additionalIdleState);
                }
            }
            else
            {
                additionalAnimator.SetTrigger(additionalNonCombatState);
            }
        }

        enemyAnimateSpeedLerp = Mathf.Lerp(enemyAnimateSpeedLerp, enemyAnimateSpeed, Time.deltaTime * 4f);

        if (hasDied)
        {
            if (doesMoveOnDeath)
            {
                // A dead enemy with move-on-death drifts by moveOnDeathOffset units per second.
                transform.position += moveOnDeathOffset * Time.deltaTime;
            }
        }

        moveTargOverrideLerp = Vector3.Lerp(moveTargOverrideLerp, moveTargOverride, Time.deltaTime * 15f);

        if (!isRagdolling)
        {
            //head position tracker
            if (headBox)
            {
                headBox.transform.position = headMount.transform.position;
            }

            foreach (var item in allSkinnedRendMats)
            {
                item.material.SetFloat("_BrightMultiply", brightnessMulti);
            }

            foreach (var item in allRendMats)
            {
                item.material.SetFloat("_BrightMultiply", brightnessMulti);
            }

            if (myIk)
            {
                myIKBodyStrLerp = Mathf.Lerp(myIKBodyStrLerp, myIKBodyStr, Time.deltaTime * 0.7f);

                myIk.m_BodyWeight = myIKBodyStrLerp * 0.3f;
                myIk.m_HeadWeight = myIKBodyStrLerp * 0.7f;
                myIk.m_LookWeight = myIKBodyStrLerp;
            }

            if(doesHaveTail)
            {
                if(tailBone)
                {
                    tailBoneRotBaseTarg = Vector3.Lerp(tailBoneRotBaseTarg, tailBoneRot, Time.deltaTime * 2);
                   
                    tailBone.transform.localRotation = Quaternion.Euler(tailBoneRotBaseTarg + tailBoneRotBase);
                }
            }

            //move computation
            if (currentFootEffects)
            {
                currentFootEffects.transform.position = new Vector3(transform.position.x, heightTarg, transform.position.z);

                //fx
                ParticleSystem.EmissionModule emissions;
                emissions = myFootParticles.emission;
                // Foot particles only emit while the enemy moves faster than 1 unit per second.
                if (currentMovementSpeed > 1)
                {
                    emissions.enabled = true;
                }
                else
                {
                    emissions.enabled = false;
                }
            }

            if (alwaysLooksAtPlayer)
            {
                Vector3 droppedYPos = nextStrafePosition + baseStrafePosition;
                droppedYPos = new Vector3(droppedYPos.x, heightLerp, droppedYPos.z);

                // Speed 0 means MoveCharacter only turns the enemy toward the party without moving
                // it.
                MoveCharacter(droppedYPos, myGameManager.PartyControllerObj.transform.position, 0);
            }

            if (canMove && !myGameManager.IsBlockedCheck(false, false) && doesMove) 
            {
                combatMovementLerp = Vector3.Lerp(combatMovementLerp, combatMovement, Time.deltaTime);

                if (useMoveOverride)
                {
                    heightTarg = moveTargOverride.y;

                    // With a floor hit, height eases at moveLerpSpeed × 55 per second; otherwise
                    // at half that rate.
                    heightLerp = Mathf.Lerp(heightLerp, moveTargOverrideLerp.y, Time.deltaTime * moveLerpSpeed * 55f);
                }
                else
                {
                    heightTarg = myMoveTarget.y;

                    heightLerp = Mathf.Lerp(heightLerp, moveTargOverrideLerp.y, Time.deltaTime * (moveLerpSpeed / 2) * 55f);
                }

                myMoveTarget = new Vector3(myMoveTarget.x, myMoveTarget.y, myMoveTarget.z);

                if (myGameManager.currentlyLoadedEnemy == this)
                {
                    if(doesShrinkPreBattle)
                    {
                        baseSize = 1;
                    }

                    outOfCombatAnim = 0;
                    myIKBodyStr = 1;

                    // As the loaded enemy, ground height is tracked every frame instead of on
                    // FastLoop's quarter-second tick.
                    TrackGround(false, null, headMount);

                    foreach (var item in allAdditionalGroundTrackers)
                    {
                        TrackGround(true, item, null);
                    }


                    brightnessMulti = Mathf.Lerp(brightnessMulti, 0, Time.deltaTime * 6f);

                    //allign the player to their z, or collider body height
                    Vector3 playerAligned = new Vector3(myGameManager.PartyControllerObj.transform.position.x, transform.position.y, myGameManager.PartyControllerObj.transform.position.z);
                    // Distance is measured from the animator to a point 3.5 units ahead of the
                    // party, at the enemy's height.
                    distanceToTarg = Vector3.Distance(myAnimator.gameObject.transform.position, playerAligned + (myGameManager.PartyControllerObj.transform.forward * 3.5f));
                    flyOffset = Mathf.Lerp(flyOffset, 0.5f, Time.deltaTime * 2f);


                    // Far away the charge multiplier is 0.6, close in it is 1.6. For
                    // minStrafeRange 8, the switch happens at a distance of 2.
                    if (distanceToTarg > myGameManager.myCombatManager.minStrafeRange / 4f)
                    {
                        chargeSpeed = 0.6f;
                    }
                    else
                    {
                        chargeSpeed = 1.6f;
                    }

                    if(doesFly)
                    {
                        if(doesOverrideFlyJitterInCombat)
                        {
                            flyJitterLerp = Vector3.Lerp(flyJitterLerp, flyJitter, Time.deltaTime * (flyLerpSpeed * 4));
                        }
                        else
                        {
                            flyJitterLerp = Vector3.Lerp(flyJitterLerp, Vector3.zero, Time.deltaTime * (flyLerpSpeed * 4));
                        }
                    }

                    if (canMove == true && doesMove == true) 
                    {
                        if (isStrafeActive)
                        {
                            if(myAnimator)
                            {
                                if (myGameManager.myCombatManager.hourGlassCanPush)
                                {
                                    armRaiseLerp = Mathf.Lerp(armRaiseLerp, myGameManager.myCombatManager.battleCounter / 100, Time.deltaTime * 3f);
                                }
                                else
                                {
                                    armRaiseLerp = Mathf.Lerp(armRaiseLerp, 0, Time.deltaTime * 3f);
                                }

                                if(myAnimator.gameObject.activeSelf)
                                {
                                    myAnimator.SetFloat("windUp", armRaiseLerp);
                                }
                            }

                            if(isStraffing) //MOVING
                            {
                                currentMovementSpeed = Mathf.Lerp(currentMovementSpeed, strafeMoveSpeed, Time.deltaTime * 0.15f);
                                Vector3 droppedYPos = nextStrafePosition + baseStrafePosition;
                                droppedYPos = new Vector3(droppedYPos.x, heightLerp, droppedYPos.z);

                                if (lookTarg != null)
                                {
                                    MoveCharacter(droppedYPos, lookTarg.position, currentMovementSpeed);
                                }
                                else
                                {
                                    MoveCharacter(droppedYPos, myGameManager.PartyControllerObj.transform.position, currentMovementSpeed);
                                }

                                // Walk animation while strafing is capped at 0.35. For example,
                                // speed 2 with max 10 gives 0.8, which becomes 0.35.
                                moveCalc = Mathf.Clamp(((currentMovementSpeed * 4) / MaxMovementSpeed), 0, 0.35f);
                            }
                            else //STYATIONARYT
                            {
                                // Holding position still calls MoveCharacter so the enemy keeps
                                // facing the party while its speed decays.
                                MoveCharacter(nextStrafePosition + baseStrafePosition, myGameManager.PartyControllerObj.transform.position, currentMovementSpeed);
                                currentMovementSpeed = Mathf.Lerp(currentMovementSpeed, 0, Time.deltaTime * 1f);
                                moveCalc = Mathf.Lerp(moveCalc, 0, Time.deltaTime);
                            }
                        }
                        else //reset to whereever player is
                        {
                            if (distanceToTarg > myGameManager.myCombatManager.minStrafeRange)
                            {
                                moveCalc = Mathf.Clamp((currentMovementSpeed / (MaxMovementSpeed)), 0, 1 * moveCalcAnimationMulti);
                            }
                            else
                            {
                                moveCalc = Mathf.Lerp(moveCalc, 0, Time.deltaTime);

                                if (isStrafeActive == false)
                                {
                                    SetupStraffing(true);
                                }
                            }

                            // Approach ends at minStrafeRange/2.5 + myStrafeRangeExtender; for
                            // minStrafeRange 8 and no extender that is 3.2.
                            if (distanceToTarg > myGameManager.myCombatManager.minStrafeRange/2.5f + myStrafeRangeExtender)
                            {
                                MoveCharacter(playerAligned + (myGameManager.PartyControllerObj.transform.forward * 5.5f), myGameManager.PartyControllerObj.transform.position, currentMovementSpeed);

                                currentMovementSpeed = Mathf.Lerp(currentMovementSpeed, nonStrafeMoveSpeed, Time.deltaTime * 3f);

                                isLooking = false;

                            }
                            else //enter combat here
                            {
                                // Speed 0 means the arrival call only turns the enemy before
                                // strafing starts.
                                MoveCharacter(centerNode + (myGameManager.PartyControllerObj.transform.forward * 5.5f), myGameManager.PartyControllerObj.transform.position, 0);

                                currentMovementSpeed = Mathf.Lerp(currentMovementSpeed, 0, Time.deltaTime * 15f);

                                isLooking = false;

                                if (isStrafeActive == false)
                                {
                                    SetupStraffing(true);
                                }
                            }
                        }
                    }
                }
                else
                {
                    chargeSpeed = 1;
                    outOfCombatAnim = 1;
                    myIKBodyStr = 0;

                    bool playerIsObstructed = false;

                    //checking if is near the player first
                    float distToPlayer = Vector3.Distance(myGameManager.PartyControllerObj.transform.position, myAnimator.gameObject.transform.position);

                    if (canMove == true && doesMove == true && !isInTrap)
                    {
                        myIKBodyStr = 1;

                        //tight check to push the player back
                        if (distToPlayer < myGameManager.myCombatManager.minStrafeRange + 1f)
                        {
                            playerIsObstructed = true;

                            if (distToPlayer < (myGameManager.myCombatManager.minStrafeRange + 1f) / 1.3f)
                            {
                                MoveCharacter(myGameManager.PartyControllerObj.transform.position + myGameManager.PartyControllerObj.transform.right * 5f, myGameManager.PartyControllerObj.transform.position + myGameManager.PartyControllerObj.transform.right * 5f, MaxMovementSpeed*2.5f);
                            }
                            else
                            {
                                MoveCharacter(myGameManager.PartyControllerObj.transform.position + myGameManager.PartyControllerObj.transform.right * 5f, myGameManager.PartyControllerObj.transform.position + myGameManager.PartyControllerObj.transform.right * 5f, 0);
                                currentMovementSpeed = 0;
                            }
                        }
                    }

                    if (myGameManager)
                    {
                        if (myCurrentMapPiece == myGameManager.myCurrentMapPiece)
                        {
                            playerIsObstructed = true;
                        }
                    }

                    if (doesFly)
                    {
                        flyJitterLerp = Vector3.Lerp(flyJitterLerp, flyJitter, Time.deltaTime * (flyLerpSpeed * 4f));
                    }

                    bool isAboutStrafe = false;

                    // Only non-attacking enemies on the player's tile count as about to strafe, so
                    // they use the friendly midpoint and greetings.
                    if(doesAttack == false)
                    {
                        if(myGameManager.myCurrentMapPiece)
                        {
                            if(myCurrentMapPiece)
                            if (myGameManager.myCurrentMapPiece == myCurrentMapPiece)
                            {
                                isAboutStrafe = true;                                        
                            }
                        }
                    }                           

                    brightnessMulti = Mathf.Lerp(brightnessMulti, 1, Time.deltaTime * 2);

                    if (myAnimator)
                    {
                        if (myAnimator.gameObject.activeSelf)
                        {
                            if (HasParameter("windUp", myAnimator))
                            {
                                myAnimator.SetFloat("windUp", 0);
                            }
                        }
                    }

                    Vector3 manualLookTarget = myMoveTarget;

                    currCloseCooldown -= Time.deltaTime;

                    //Close scripts Only for doesactivateclose?
                    if (isAboutStrafe)
                    {
                        manualLookTarget = friendlyMoveTarget;

                        if (doesActivateClose)
                        {
                            if(doesAttack == false)
                            {
                                // The roll happens once per cooldown; CloseEmote and the delayed
                                // close scripts fire only when it passes, and pending friendly
                                // talk is cancelled either way.
                                if (currCloseCooldown <= 0)
                                {
                                    if (UnityEngine.Random.Range(0, 100) < closeActivationChance)
                                    {
                                        CloseEmote();
                                        StartCoroutine(ActivateCloseEmote());
                                    }
                                    currCloseCooldown = closeCooldownTimer;
                                    canFriendlyTalk = false;
                                }
                            }      
                        }
                        else
                        {
                            if(canFriendlyTalk)
                            {
                                FriendlyEmote();
                                canFriendlyTalk = false;
                            }
                        }                                                                        
                    }

                    float distToMoveTarg = Vector3.Distance(myAnimator.transform.position, manualLookTarget);
                    flyOffset = Mathf.Lerp(flyOffset, flyOffsetBase, Time.deltaTime * 2f);

                    moveCalc = Mathf.Clamp((currentMovementSpeed / (MaxMovementSpeed)), 0, 1 * moveCalcAnimationMulti);

                    //turn based stuff
                    if (distToMoveTarg < myGameManager.myCombatManager.minStrafeRange)
                    {
                        // Reaching the target stops the enemy and clears canTurnBasedMove, so in
                        // turn-based mode it waits for the next UpdateTurnBasedMove.
                        currentMovementSpeed = Mathf.Lerp(currentMovementSpeed, 0, Time.deltaTime * 15f);
                        isLooking = true;
                        canTurnBasedMove = false;
                    }
                    else
                    {
                        // Cruise speed is half the max plus the turn adder; for max 10 in
                        // turn-based mode that is 5 + 4 = 9.
                        currentMovementSpeed = Mathf.Lerp(currentMovementSpeed, MaxMovementSpeed / 2 + turnBasedSpeedAdder, Time.deltaTime * 1f);
                        isLooking = true;
                    }

                    //if enemymove is realtime, always update                    
                    if (canTurnBasedMove && !myGameManager.realtimeEnemyMove && canMove && doesMove && !playerIsObstructed || myGameManager.realtimeEnemyMove && canMove && doesMove && !playerIsObstructed)
                    {
                        if (currentMovementSpeed > 0.1f)
                        {
                            MoveCharacter(manualLookTarget, manualLookTarget, currentMovementSpeed);
                        }
                    }
                    else
                    {
                        currentMovementSpeed = 0;
                    }
                }
            }
            else
            {
                heightTarg = myMoveTarget.y;

                // While the enemy can't move, height still settles, but at moveLerpSpeed/2 × 3
                // instead of × 55.
                heightLerp = Mathf.Lerp(heightLerp, moveTargOverrideLerp.y, Time.deltaTime * (moveLerpSpeed / 2) * 3f);
            }

            // Height is set here last and overrides the y that MoveCharacter produced, giving
            // floor height plus heightOffset plus the fly jitter.
            transform.position = new Vector3(transform.position.x, heightLerp + heightOffset + flyJitterLerp.y, transform.position.z);
        }
    }

    IEnumerator ActivateCloseEmote()
    {
        yield return new WaitForSeconds(closeEmoteDelay);
        foreach (var item in allCloseScripts)
        {
            if (item != "")
            {
                myGameManager.myEventManager.ProcessEvent(item);
            }
        }
    }

    /// <summary>
    /// Grants one move. In turn-based mode it picks the next tile at once and uses a speed adder of
    /// 4; in real-time mode SlowLoop already picks tiles, so the adder is 1.
    /// </summary>
    public void UpdateTurnBasedMove()
    {
        canTurnBasedMove = true;

        if(myGameManager.realtimeEnemyMove == false)
        {
            UpdateMovement();

            turnBasedSpeedAdder = 4;
        }
        else
        {
            turnBasedSpeedAdder = 1;
        }
    }

    /// <summary>
    /// Recomputes the strafe base in front of the party at the enemy's current height and clears
    /// the stuck flag. Turning strafing on also picks the first strafe point.
    /// </summary>
    void SetupStraffing(bool _isActive)
    {
        isStraffing = _isActive;
        isStrafeActive = _isActive;

        baseStrafePosition = myGameManager.PartyControllerObj.transform.position + myGameManager.PartyControllerObj.transform.forward * strafeDistance;
        baseStrafePosition = new Vector3(baseStrafePosition.x, transform.position.y, baseStrafePosition.z);
        isTrackingStuck = false;

        if(_isActive == true)
        {
            UpdateStrafe();
        }
    }

    /// <summary>
    /// Moves to a new point on 1 roll in 3 and holds on the other 2. The offset falls within
    /// ±strafeRange on x and z and is relative to baseStrafePosition.
    /// </summary>
    void UpdateStrafe()
    {
        if(UnityEngine.Random.Range(0, 3) == 0)
        {
            isStraffing = true;
        }
        else
        {
            isStraffing = false;
        }
        nextStrafePosition = new Vector3(UnityEngine.Random.Range(-strafeRange, strafeRange), 0, UnityEngine.Random.Range(-strafeRange, strafeRange));
    }


    /// <summary>
    /// Steps toward myTarget, offset by the fly jitter, and turns only around the vertical axis
    /// toward myLookTarget. Nothing happens while the game is paused for enemies, or when the look
    /// target is exactly at the enemy's position.
    /// </summary>
    void MoveCharacter(Vector3 myTarget, Vector3 myLookTarget, float moveSpeed)
    {
        if (myGameManager.isIngamePaused("enemy") == false)
        {
            //Rotate
            Vector3 targetDir = myLookTarget - transform.position;

            targetDir.Normalize();

            if (targetDir != Vector3.zero)
            {
                Quaternion rotateFinal = Quaternion.LookRotation(targetDir);

                //Main horizontal/Vertical movement
                transform.position = Vector3.MoveTowards(transform.position, myTarget + flyJitterLerp, Time.deltaTime * moveSpeed * chargeSpeedLerp);

                rotationBlend = Quaternion.Lerp(rotationBlend, Quaternion.AngleAxis(rotateFinal.eulerAngles.y, new Vector3(0, 1, 0)), Time.deltaTime * ((MaxMovementSpeed - currentMovementSpeed) / 10) + 1f);
                // rotationBlend keeps only the yaw of the look direction; the visible turn rate
                // comes from easing toward it at rotLerpSpeed.
                transform.rotation = Quaternion.Lerp(transform.rotation, rotationBlend, Time.deltaTime * rotLerpSpeed);
            }
        }
    }

    /// <summary>
    /// Death pop: triples scaleSpeed so the swings show, then sets baseSize to 2.5, 0.8 and 2 at
    /// 0.1 s steps before 0, while DeathJitter randomises shrinkSize. The end size is 0 whatever
    /// shrinkSize last became.
    /// </summary>
    IEnumerator DeathRattle()
    {
        StartCoroutine(DeathJitter());

        scaleSpeed *= 3f;
        shrinkSize = UnityEngine.Random.Range(0.5f, 1.3f);
        baseSize = 2.5f;

        if (deathRattlePool != "")
        {
            myGameManager.myAudioManager.PlayPoolAudio(deathRattlePool);
        }

        if (doesDeathRattleShake)
        {
            myGameManager.ShakeCamera(2f, 3f);
        }

        yield return new WaitForSeconds(0.1f);

        baseSize = 0.8f;

        yield return new WaitForSeconds(0.1f);

        baseSize = 2;

        if (deathRattleEffect != "")
        {
            myGameManager.mySpellManager.SpawnEffect(myGameManager.SpellMountEffectSpawn.gameObject, deathRattleEffect, 1f, "TextRender", Vector3.zero);
        }      

        yield return new WaitForSeconds(0.1f);
        baseSize = 0f;
    }

    /// <summary>
    /// Six random shrinkSize values from 0.5 to 1.3, 0.05 s apart, for about 0.3 s of jitter.
    /// </summary>
    IEnumerator DeathJitter()
    {
        shrinkSize = UnityEngine.Random.Range(0.5f, 1.3f);
        yield return new WaitForSeconds(0.05f);
        shrinkSize = UnityEngine.Random.Range(0.5f, 1.3f);
        yield return new WaitForSeconds(0.05f);
        shrinkSize = UnityEngine.Random.Range(0.5f, 1.3f);
        yield return new WaitForSeconds(0.05f);
        shrinkSize = UnityEngine.Random.Range(0.5f, 1.3f);
        yield return new WaitForSeconds(0.05f);
        shrinkSize = UnityEngine.Random.Range(0.5f, 1.3f);
        yield return new WaitForSeconds(0.05f);
        shrinkSize = UnityEngine.Random.Range(0.5f, 1.3f);
        yield return new WaitForSeconds(0.05f);
    }

    /// <summary>
    /// Ignored once the enemy is dead. Sound, hit effect and jaw react at once, while health loss
    /// waits damageDelaySpeed seconds in RecieveVisualDamage; IK drops to 0 until then.
    /// </summary>
    public void RecieveDamage(int _damage, float damageDelaySpeed, float _knockdownLength, float _knockdownStrength, bool _isRanged = true, string _hitEffect = "", string _element = "", bool _ragdollAll = false)
    {
        if (isDead == false)
        {
            StartCoroutine(RecieveVisualDamage(damageDelaySpeed, _knockdownLength, _knockdownStrength, _hitEffect, _damage, _element, _ragdollAll));
            myGameManager.mySpellManager.SpawnEffect(bodyMount, "hitEffect01", 0.4f, "Default", Vector3.zero);

            PlayAudioSourcePool(impactPhysicalPool);
            // The second impact sound is delayed by impactPoolDelay so it follows the physical hit
            // sound.
            Invoke("ImpactPool", impactPoolDelay);
            talkingBoneTargetRotLerp = Quaternion.Euler(talkingBoneBaseRot + new Vector3(0, 0, UnityEngine.Random.Range(minJaw, maxJaw)));
            myIKBodyStr = 0;
        }
    }

    void ImpactPool()
    {
        PlayAudioSourcePool(impactPool);
    }

    /// <summary>
    /// Starts combat when the party is within playerRaycastRange of the head, the first ray hit
    /// toward the party's ray catcher is tagged PlayerRaycatcher, and the two tiles are direct
    /// neighbours.
    /// </summary>
    public void RaycastPlayer()
    {
        if (myCurrentMapPiece)
        {
            if (myGameManager.myCurrentMapPiece)
            {
                if (Vector3.Distance(headMount.transform.position, myGameManager.PartyControllerObj.transform.position) < playerRaycastRange)
                {
                    if (myStartMapPiece != null)
                    {
                        if (myGameManager.myCurrentMapPiece != null)
                        {
                            Vector3 rayPos = headMount.transform.position;

                            Vector3 rayDirection = (myGameManager.partyRaycatcher.transform.position) - rayPos;

                            Ray casterRay = new Ray(rayPos, rayDirection);

                            foreach (var hit in Physics.RaycastAll(casterRay, playerRaycastRange).OrderBy(h => h.distance).ToArray()) //linq here :O
                            {
                                // Any nearer hit without the catcher tag ends the check, so walls
                                // and props block sight.
                                if (hit.transform.tag != "PlayerRaycatcher")
                                {
                                    break;
                                }

                                if (CheckParalellTiles(myGameManager.myCurrentMapPiece, myCurrentMapPiece))
                                {
                                    myGameManager.SetEnemy(myGameManager.myCurrentMapPiece, true, true, this, false);
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    //checks the tiles that are side by side + or -1 in the X and Y, and makes sure they are paralell (to prevent flying over and through walls
    bool CheckParalellTiles(MapPiece _playerPiece, MapPiece _enemyPiece)
    {
        // A missing piece on either side gives false; otherwise the result is true only when one
        // of the enemy tile's four neighbour references is the player's tile.
        bool returnBool = false;

        if (_playerPiece)
        {
            if (_enemyPiece)
            {
                if(_enemyPiece.upPiece)
                {
                    if(_enemyPiece.upPiece == _playerPiece)
                    {
                        returnBool = true;
                    }
                }                

                if (_enemyPiece.downPiece)
                {
                    if (_enemyPiece.downPiece == _playerPiece)
                    {
                        returnBool = true;
                    }
                }

                if (_enemyPiece.leftPiece)
                {
                    if (_enemyPiece.leftPiece == _playerPiece)
                    {
                        returnBool = true;
                    }
                }

                if(_enemyPiece.rightPiece)
                {
                    if(_enemyPiece.rightPiece == _playerPiece)
                    {
                        returnBool = true;
                    }
                }
            }
        }

        return returnBool;
    }

    public void PulseShield()
    {
        StartCoroutine("DelayedPulseShield");
    }

    /// <summary>
    /// Flashes the shield at 1.4 scale with white text for 0.2 s, then returns to black and normal
    /// size; LateUpdate eases both changes rather than snapping.
    /// </summary>
    IEnumerator DelayedPulseShield()
    {
        shieldTargetScale = Vector3.one * 1.4f;
        shieldTextColor = Color.white;

        myGameManager.myAudioManager.PlayPoolOrGeneric(myShieldAudio);

        yield return new WaitForSeconds(0.2f);

        shieldTextColor = Color.black;
        shieldTargetScale = Vector3.one;
    }

    /// <summary>
    /// Marks the enemy as attacking, opens the jaw and plays one animated swing.
    /// </summary>
    public void DealDamageVisual(int _numberOfAnimatedAttacks)
    {
        talkingBoneTargetRotLerp = Quaternion.Euler(talkingBoneBaseRot + new Vector3(0, 0, UnityEngine.Random.Range(minJaw, maxJaw)));

        isAttacking = true;

        StartCoroutine(DealDamageDelayed(1));
    }

    /// <summary>
    /// Each swing runs trail on, attack trigger and shout; after 0.1 s the attack particles; with a
    /// weapon, its impact sound, then 0.1 s later trail off and weapon particles; after a further
    /// 0.1 s a hit blur. That is about 0.3 s per swing with a weapon and 0.2 s without.
    /// </summary>
    IEnumerator DealDamageDelayed(int _numberOfAnimatedAttacks)
    {
        // Clearing the trigger first stops an old queued attack trigger from firing an extra
        // swing.
        myAnimator.ResetTrigger("isAttacking");

        for (int i = 0; i < _numberOfAnimatedAttacks; i++)
        {
            if (myWeapon)
            {
                if (myWeapon.myTrail)
                {
                    myWeapon.myTrail.widthMultiplier = myWeapon.trailScale;
                }
            }

            myAnimator.SetTrigger("isAttacking");

            if(attackShoutPool != "")
            {
                PlayAudioSourcePool(attackShoutPool);
            }

            yield return new WaitForSeconds(0.1f);


            if(doesPlaySingleParticle)
            {
                // Single-particle mode picks one random system, so allAttackParticles needs at
                // least one entry then.
                allAttackParticles[UnityEngine.Random.Range(0, allAttackParticles.Count)].Play();
            }
            else
            {
                foreach (var item in allAttackParticles)
                {
                    item.Play();
                }
            }            

            if (myWeapon)
            {
                myGameManager.myAudioManager.PlayPoolAudio(myWeapon.weaponImpactPool);
                yield return new WaitForSeconds(0.1f);
                if (myWeapon.myTrail)
                {
                    myWeapon.myTrail.widthMultiplier = 0;
                }

                if (myWeapon.myAttackParticles)
                {
                    myWeapon.myAttackParticles.Play();
                }
            }

            yield return new WaitForSeconds(0.1f);
            myGameManager.HitBlur();
        }
    }

    /// <summary>
    /// Applies a delayed hit: it rechecks that the enemy is still alive, subtracts health, reports
    /// to the combat manager only if this is the loaded enemy, breaks off physics parts, plays the
    /// impact animation and may ragdoll.
    /// </summary>
    IEnumerator RecieveVisualDamage(float _delayTime, float _knockdownLength, float _knockdownStrength, string _hitEffect, float _savedDamage, string _element, bool _doesRemoveAllPhysicsParts)
    {
        yield return new WaitForSeconds(_delayTime);

        if(isDead == false)
        {
            currentHealth -= _savedDamage;

            if (myGameManager.currentlyLoadedEnemy)
            {
                if (myGameManager.currentlyLoadedEnemy == this)
                {
                    if (isDead == false)
                    {
                        myGameManager.myCombatManager.DamageEnemyWord((int)currentHealth, (int)_savedDamage, _element);
                    }
                }
            }

            if(_knockdownLength > 0)
            {
                // Any knockdown knocks off every physics part, not just one random part.
                _doesRemoveAllPhysicsParts = true;
            }

            if (_doesRemoveAllPhysicsParts)
            {
                foreach (var item in allPhysicsParts)
                {
                    if (item)
                    {
                        item.transform.parent = myGameManager.worldContainer.transform;
                        item.myRigid.isKinematic = false;
                        // Each detached part is pushed along the camera's forward by 5 × 0.3..0.6,
                        // so a unit forward gives 1.5–3.
                        item.myRigid.AddForce((myGameManager.myCameraObj.transform.forward * (5 * UnityEngine.Random.Range(0.3f, 0.6f))), ForceMode.Impulse);
                        item.StartDeathTimer();
                    }
                }
            }
            else
            {
                if(allPhysicsParts.Count > 0)
                {
                    EnemyPhysicsPart randPart = allPhysicsParts[UnityEngine.Random.Range(0, allPhysicsParts.Count)];

                    if(randPart)
                    {
                        randPart.transform.parent = myGameManager.worldContainer.transform;
                        randPart.myRigid.isKinematic = false;
                        randPart.myRigid.AddForce((myGameManager.myCameraObj.transform.forward * (5 * UnityEngine.Random.Range(0.3f, 0.6f))), ForceMode.Impulse);
                        randPart.StartDeathTimer();
                    }               
                }
            }

            hasRecievedDamage = true;
            // Arms the stuck timer: if the enemy is stuck, Update forces recovery four seconds
            // after the last hit.
            damageFromAttackTimer = 1f;

            if (_hitEffect != "")
            {
                myGameManager.mySpellManager.SpawnEffect(hitMount, _hitEffect, 1f, "Default", Vector3.zero);
            }

            //animation
            if (myAnimator != null)
            {
                // A hit during the Impact state restarts it from the start; otherwise the
                // isBeingAttacked trigger starts it.
                if(myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Impact"))
                {
                    myAnimator.Play("Impact", -1, 0);
                }
                else
                {
                    myAnimator.SetTrigger("isBeingAttacked");
                }
            }

            if(doesRagdollOnHit)
            {
                if (_knockdownLength > 0)
                {
                    // Hit ragdolls recover after _knockdownLength seconds, with force equal to the
                    // camera forward times _knockdownStrength × 0.3..0.4.
                    _ = StartCoroutine(RagdollEnemy((myGameManager.myCameraObj.transform.forward * (_knockdownStrength * UnityEngine.Random.Range(0.3f, 0.4f))), true, _knockdownLength));
                }
            }

            myIKBodyStr = 1;
        }
    }
}
