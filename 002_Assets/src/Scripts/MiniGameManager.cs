/*
 * Runs the side activities outside the main loop: a word tumbler lock, a call-and-response rap
 * battle, fishing with a physics floater, a letter-matching card duel, a climbing wall, a floating
 * police head and a marco polo distance ping. Public entry methods set per-activity flags
 * (isTumbling, isRapping, isFishing, isCarding, isClimbingActive) and start coroutines that run
 * timed steps in sequence. Update polls those flags every frame to ease objects and detect end
 * conditions. The tumbler, rap and card games finish by finding a named success or fail step in
 * the current CryptmasterScript, making it current and calling ProcessScript.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using TMPro;

//The point of the mini game manager is to manage a range of events and game stats that aren't directly connected to the main gameplay loop,
//which includes chests, cards, climbing, talking, tarot etc.
public class MiniGameManager : MonoBehaviour {

    /// <summary>
    /// Hub for every other system used here (audio, save, inventory, text, world, tooltips and
    /// myCryptMaster); nearly every method dereferences it, so it has to be assigned before Start
    /// runs.
    /// </summary>
    public GameManager myGameManager;
    public GameObject miniGameCameraNode;

    /// <summary>
    /// Shared "a mini game is running" flag: aiming a cast sets it, and the fishing, rap, card and
    /// tumbler endings clear it. EnterTumbler and ExitTumbler do nothing unless it is still true.
    /// </summary>
    public bool isActive;
    /// <summary>
    /// While true, SlowLoop starts an AdvanceClimbing step every second and Update eases the
    /// climbing heights and offsets; StartClimbing is the only method here that changes it.
    /// </summary>
    public bool isClimbingActive;
    //CAMERAS
    public bool isCarding;
    /// <summary>
    /// Gates SetupRapStage and both response prompts and enables the nod timer in Update;
    /// ConfirmLine clears it when the battle is won.
    /// </summary>
    public bool isRapping;
    /// <summary>
    /// Set by ActivateTumbler once the rig's tumblers are filled. EnterTumbler and ExitTumbler only
    /// act while this and isActive are both true, and clear both, so a finished lock cannot fire
    /// its script step twice.
    /// </summary>
    public bool isTumbling;
    //camera offsets
    public Vector3 cameraOffset;
    public Vector3 cameraRotOffset;
    public GameObject cameraTrackTarg;
    public Vector3 baseCamLaunchPos;
    public Quaternion baseCamRotPos;
    /// <summary>
    /// Update eases currentCamLerp toward this value every frame at camLerpSpeed.
    /// </summary>
    public float currentCamLerpTarg;
    public float currentCamLerp;
    /// <summary>
    /// Request to leave the card game, honoured at safe points: the competition menu, the end of
    /// each enemy and player turn, and Update while the state is playerturn, setup or
    /// playerturnplacementend. Each of these calls ActivateCards(false, false), the losing exit.
    /// </summary>
    public bool isWaitingToEscape;


    [Header("Fishing")]
    //FISHING
    public GameObject fishingContainer;
    public bool canBeginFishing;
    public bool isFishing;
    /// <summary>
    /// Fish currently biting. SetPotentialFish only fills it when it is empty; BreakLine and
    /// DelayedEndFishing clear it. Update uses it to steer the rope end to the fish's mouth, drain
    /// bait and run the distance check.
    /// </summary>
    public FishController potentialFish;
    public GameObject fishingFloater;
    /// <summary>
    /// Cached in Start from fishingFloater; the cast impulse, the reel-in force and the rope end
    /// position all go through this body.
    /// </summary>
    public Rigidbody fishingRigid;
    public Vector3 fishingBasePos;
    public Vector3 fishingBaseRot;
    public float fishingSpeed;
    public bool cameraLerpOn;
    public float camLerpSpeed;
    public bool returnFishingFloater;
    public FishingLine myFishingLine;
    /// <summary>
    /// AttemptFishPull only takes the fish it is given when this is true and no cast is being
    /// aimed; otherwise it searches for a lured fish.
    /// </summary>
    public bool isFloaterInWater;
    public Vector3 forceDir;
    public float forceStrength;
    public GameObject fishingRod;
    /// <summary>
    /// 0 for the basic rod, 1 when the inventory reports advanced state 1 for fishingrod. It is
    /// also the index of the only child in allRodSubOjects left visible.
    /// </summary>
    public int fishingRodType;
    /// <summary>
    /// Above zero, Update may jolt the rod left or right while a fish eats. The advanced rod sets
    /// it to 0, so those random jolts never happen with it.
    /// </summary>
    float fishingRodWobbleStrength;
    /// <summary>
    /// Half-range of the random x and z kick that JoltFishingRod applies before its 0.1 scale: 1
    /// for the basic rod, 0.1 for the advanced one.
    /// </summary>
    float fishingRodJitterStrength;
    public GameObject fishingRodHandNode;
    public GameObject fishingRodLineNode;
    public Vector3 fishingRodRot;

    public bool isAimingFishingRod;
    /// <summary>
    /// Set to 0.8 when a fish locks onto the bait and counted down in Update for as long as it
    /// stays locked.
    /// </summary>
    public float onLineTimer;
    public GameObject ropeEndNode;
    public GameObject ropeEndFloater;
    public float aimingStrength;
    public Quaternion currRot;
    /// <summary>
    /// Turns true 2.5 s after launch; only then can Update end fishing when the floater comes back
    /// within 9 units of the launch point.
    /// </summary>
    public bool canReturnLine;
    public float castForce;
    public bool isAimingToCast;
    public bool canCast;
    /// <summary>
    /// True once the cast has settled, 1 s after launch. It gates the floater particle emission and
    /// both distance checks in Update.
    /// </summary>
    public bool canControlRigid;
    /// <summary>
    /// Random drift target rebuilt every second by SlowLoop, with x and z within ±waterTurbulence
    /// and y fixed at waterHeight. floatBobLerp follows it slowly in Update and is added to the
    /// idle rope end target.
    /// </summary>
    public Vector3 floatBob;
    public Vector3 floatBobLerp;
    public float waterTurbulence;
    public float waterHeight;
    /// <summary>
    /// Target multiplier along the camera forward for the rod. Its position is camera + forward × 2
    /// × the eased value plus a small downward offset, so -5 parks the rod ten units behind the
    /// camera and 1 holds it two units ahead.
    /// </summary>
    public float fishingRodOffset;
    float fishingRodOffsetLerp;
    public float forceTotal;
    public float timeOutCounter;
    public Vector3 castRot;
    public GameObject floaterParticlesParent;
    public ParticleSystem floaterParticles;
    public Vector3 lastFloaterPos;
    public bool canExit;
    public FishController caughtFish;
    public FixedJoint fishingFixedJoint;
    public float fishStretchLevel;
    public float stretchResetSpeed;
    /// <summary>
    /// Set when a catch succeeds. Update then pushes the floater toward a point above and behind
    /// the camera every frame and carries the caught fish with it.
    /// </summary>
    public bool isReturnFish;
    /// <summary>
    /// Fish mesh position at the moment of a direct catch. While reeling, the fish mesh turns to
    /// face along the line from this point to the floater.
    /// </summary>
    public Vector3 catchPosition;
    /// <summary>
    /// Scratch list rebuilt by AttemptFishPull and AttemptFishLure; each active map piece
    /// contributes at most its first lured, active fish.
    /// </summary>
    List<FishController> allFishTargets = new List<FishController>();
    public ParticleSystem splashEffect1;
    public ParticleSystem splashEffect2;
    public ParticleSystem biteEffect;
    public bool allowSplash;
    bool canMoveTumbler;
    /// <summary>
    /// Eases toward baitCount and sizes the biting fish's letters as 0.4 × value, clamped to 0.4–5.
    /// Five bait gives 2.0; an empty bait shrinks them to 0.4.
    /// </summary>
    public float baitTextLerp;
    /// <summary>
    /// Grace period, reset to 2 s when aiming starts and counted down in Update. Until it runs out,
    /// bites neither eat bait nor drain baitCountdown.
    /// </summary>
    public float minCollectionTimer;
    public bool BlockFishCameraTrack;
    /// <summary>
    /// Read by UpdateFishText, the scare check and the material reset in Update; the text update
    /// and the material reset stop after the first entry because of their break.
    /// </summary>
    public List<FishController> allPotentialFish = new List<FishController>();
    public List<GameObject> allRodSubOjects = new List<GameObject>();
    public GameObject baitObj;
    /// <summary>
    /// Bites left: aiming resets it to 5 and each nibble takes one. At zero, BobLine makes the fish
    /// flee and ends fishing.
    /// </summary>
    public int baitCount;
    public float baitExtraScale;
    public float baitScale;
    /// <summary>
    /// Cooldown between nibbles. BobLine resets it to 1 and Update lowers it by 0.5 × eatSpeed per
    /// second while the fish holds the bait, so at eatSpeed 1 a nibble lands about every 2 s.
    /// </summary>
    public float baitCountdown;
    /// <summary>
    /// Timer for random rod jolts. Update lowers it by 3 × eatSpeed per second; once it is negative
    /// and the rod wobbles, the next text tick jolts the rod by ±1 and resets it to 1–1.5.
    /// </summary>
    public float prevFishScatter;
    /// <summary>
    /// Grows by 0.5 per PullRod, by 1 per SoftPullRod within 4 units, and by 0.035 per second while
    /// fishing; DelayedEndFishing resets it to 0.
    /// </summary>
    public float lureDistanceIncrease;
    /// <summary>
    /// Scare meter. PullRod and SoftPullRod add one when the biting fish is close. Above 7, Update
    /// scares every fish that is not caught, fleeing or locked and resets the meter; otherwise it
    /// decays by 5 per second.
    /// </summary>
    public float fishDangerChance;
    /// <summary>
    /// Index of the highlighted letter on the fish. UpdateFishText wraps it at both ends, and a
    /// single collect in DelayedCheckFish takes the letter at this index.
    /// </summary>
    public int fishingTextCounter;
    /// <summary>
    /// Countdown between fish text ticks. It drops by 18 × eatSpeed per second and resets to 1, so
    /// at eatSpeed 1 a tick fires about every 0.056 s.
    /// </summary>
    public float textCountdownTimer;

    /// <summary>
    /// Extra offset for the player mana counter: largeCardOffsetAmount while more than five player
    /// table cards are open, otherwise zero.
    /// </summary>
    Vector3 cardsLargeHandSizeOffset;
    public Vector3 largeCardOffsetAmount;
    /// <summary>
    /// Lower bound that Update clamps onto the x coordinate of the player mana counter.
    /// </summary>
    public float minCardYPos;
    /// <summary>
    /// Start and both card exits set it true. While true, StartOpeningCardScreen opens the shuffle
    /// menu before play; when false, play begins at once.
    /// </summary>
    public bool cardCompetition;
    public CardPlayer currentCardPlayer;
    public GameObject cardWorldIcon;
    /// <summary>
    /// Starting myCount of both mana counters, applied in SetupEnemyCardString.
    /// </summary>
    public int defaultCardHealth;
    /// <summary>
    /// Set on the first card game against a player with tutorial audio. DelayedEnemyTurn plays the
    /// second clip on the first enemy turn and clears the mode on the next one. While set, opponent
    /// quips and the cycle-cards hint are held back.
    /// </summary>
    public bool isInCardTutorialMode;
    int cardTutorialState;
    public string cardEndState;
    /// <summary>
    /// Card count for starter and fallback hands. Process copies the first this many monster cards
    /// into defaultCardHand, ActivateCards tops up a shorter hand from the inventory, and
    /// EndTableEvents uses the default hand when the player holds fewer.
    /// </summary>
    public int minCardCount;
    /// <summary>
    /// Percent chance for each dealt card to become a wildcard, tried only while fewer than four
    /// active wildcards are in the hand.
    /// </summary>
    public int wildcardChance;
    /// <summary>
    /// Seconds of player turn before the cycle-cards hint appears, counted only while
    /// downCardActivated is set and the tutorial is off.
    /// </summary>
    public float downCardsCheck;
    public bool downCardActivated;
    public GameObject cardContainer;
    public GameObject cardGamePrefab;
    public GameObject tileTablePrefab;
    public int cardHandLimit;
    bool isDeployingCards;
    public GameObject cardSelector;
    public GameObject cardSelectorLeftBone;
    public GameObject cardSelectorRightBone;
    public GameObject cardTableNode;
    public GameObject cardHandNode;
    public CryptmasterScript cardGameScript;
    public bool isPlayersTurnCardGame;
    /// <summary>
    /// Right card of the selected adjacent pair. The pair is this index and the one before it, so
    /// MoveCard and UpdateCardPositions keep it at least 1.
    /// </summary>
    public int currentSelectedCard;
    public string currentCardTableString;
    public string currentEnemyTableString;
    public string enemyTargetTableString;
    /// <summary>
    /// Set by CalculateRequiredCards when no hand card matches any unlit table letter. The next
    /// SpawnCard without a forced letter draws from allNeededLetters and clears it.
    /// </summary>
    public bool doesNeedLetters;
    public GameObject monsterCardTextPrefab;
    /// <summary>
    /// Player and enemy life counters. Damage lowers myCount, and a count at or below zero ends the
    /// game in favour of the other side.
    /// </summary>
    public ManaContainer playerManaCards;
    public ManaContainer enemyManaCards;
    /// <summary>
    /// Letters queued by a forceletter effect for the next card dealt on the left or right;
    /// SpawnCard consumes and clears them.
    /// </summary>
    public string forceLeftAZ;
    public string forceRightAZ;
    /// <summary>
    /// Number of cards dealt into a new hand; ActivateCards sets it to 16 before each game.
    /// </summary>
    public int currentHandLimit;
    /// <summary>
    /// The player's input window: true during the player's turn and false while cards are deploying
    /// or the enemy plays. Update derives cardState from it.
    /// </summary>
    public bool canActivateCards;
    float bobAdder;
    /// <summary>
    /// Target scale for both selector bones, eased in Update: 1 shows the selector, 0 hides it.
    /// </summary>
    public float cardSelectorScaler;
    /// <summary>
    /// Name of the last card the player completed that did not load a monster; SpawnCardPlayArea
    /// tries not to deal it again.
    /// </summary>
    public string prevDiscardedMonster;
    /// <summary>
    /// Point the rope end eases toward in Update: the mouth of the caught or biting fish, or the
    /// drifting floater when there is none.
    /// </summary>
    public Vector3 targBobLocation;
    public Vector3 currBobLocation;

    //CARD GAME
    [Header("Monster Cards")]
    public List<MonsterCards> allMonsterCards = new List<MonsterCards>();
    public List<CardTag> allCardTags = new List<CardTag>();

    /// <summary>
    /// Inspector entry for one monster card type. SpawnCardPlayArea copies its damage, tag, end
    /// effect and texture onto a table card.
    /// </summary>
    [System.Serializable]
    public class MonsterCards
    {
        public string editorName;
        public string detectionName; //originally crypted name, used as an ID when unlocking cards
        public string baseName; //name of the orginal card pre-translation
        public string translatedName; //name of the card that the player can interact with.
        /// <summary>
        /// Matched against CardTag.cardTagName to show a tag icon; an empty value hides the icon.
        /// </summary>
        public string cardTag;
        /// <summary>
        /// Shown on the card and used as N in the "damage/N" hit fired for each letter lit on it.
        /// </summary>
        public int baseDamage;
        public string tagDamageHealMod; //special effect modifier based on card tag.  can only be one for now.
        public string cardEndEffectDesc;
        public int endEffectDamage;
        /// <summary>
        /// Slash-separated effect string parsed by ActivateCard when the card completes; the part
        /// before the first slash picks the case, e.g. "damage/3" or "loadmonster".
        /// </summary>
        public string endEffectType;
        public Texture cardTexture;
        /// <summary>
        /// 0 sets the shader's foil strength to 0; any other value sets it to 1.7.
        /// </summary>
        public int foilState;
        public int rarity; //0 is normal, 1 is a little rare, 2 is rare, 3 is super rare
        public bool isRare;
    }

    [System.Serializable]
    public class CardTag {
        public string cardTagName;
        public string cardTagDisplayName;
        public Texture cardTagTexture;
    }

    [Header("Card Game")]
    public string cardState = ""; //"setup" = setting up, "playerturn" = players turn to deploy cards, "enemyturn" = enemy ai taking stack, "playerturnplacement" players turn while placing cards

    /// <summary>
    /// Card opponent definition. rigName is matched against the loaded rig to pick the opponent,
    /// allCardNames lists the detection names in its deck, and competitionGroup lists the
    /// competitions it can be drawn for.
    /// </summary>
    [System.Serializable]
    public class CardPlayer
    {
        public string cardPlayerName;
        public string rigName;
        /// <summary>
        /// Name-list key; a random name from the SaveManager list with this enemy name is shown
        /// upper-cased as the opponent's name.
        /// </summary>
        public string cardPlayerNamePool;
        public List<string> allCardNames = new List<string>();
        /// <summary>
        /// Compared against Random.Range(0, 100), so 40 means about a 40% chance per pass.
        /// </summary>
        public float skillChance; //this is the% chance a monster will attampt to get a letter to trigger a card
        public float secondLetterChance; //% the desk will go through with two letter calcs
        public string attackPool;  //sort of an 'i got you now!'
        public string beingAttackedPool;
        /// <summary>
        /// Percent chance, rolled per lit letter, that the opponent speaks a quip.
        /// </summary>
        public int quipChance;
        public bool hasTutorial;  //if this is the first time the player is playing this card person, introduce it to them.
        public List<string> allTutorialAudio = new List<string>();
        public List<string> competitionGroup = new List<string>();
    }

    public List<CardPlayer> allCardPlayers = new List<CardPlayer>();

    public List<CollectableCard> allCollectableCards = new List<CollectableCard>();
    public List<CardGameContainer> allCardGameContainers = new List<CardGameContainer>();
    /// <summary>
    /// Ordered hand row; indexes drive selection, and SpawnCard inserts at the front or appends at
    /// the back.
    /// </summary>
    public List<CollectableCard> allHandCards = new List<CollectableCard>();
    public List<CollectableCard> allTableCards = new List<CollectableCard>();
    /// <summary>
    /// Opponent's table cards, dealt from currentCardPlayer.allCardNames.
    /// </summary>
    public List<CollectableCard> allTableCardsEnemy = new List<CollectableCard>();
    public List<CollectableCard> allTableCardsActive = new List<CollectableCard>();
    /// <summary>
    /// Every table card completed during the game, from either side, plus completed hand lines;
    /// cleared by the reshuffle and teardown.
    /// </summary>
    public List<CollectableCard> allCompletedCards = new List<CollectableCard>();
    /// <summary>
    /// Letter pool for random hand cards, wildcard hidden letters and reloaded cards.
    /// </summary>
    public List<string> tempCardStrings = new List<string>(); //this is a list once i have the list system to imbue skills by level.  just  duplicate this
    public List<string> tempMonsterNames = new List<string>(); //this is a list once i have the list system to imbue skills by level.  just  duplicate this
    /// <summary>
    /// Upper-case letters of every unlit slot on the player's table cards, rebuilt by
    /// CalculateRequiredCards.
    /// </summary>
    public List<string> allNeededLetters = new List<string>();
    public List<CardSelectionContainer> allCardSelectionContainers = new List<CardSelectionContainer>();

    //POLICE SCRIPT
    public List<string> allPoliceScripts = new List<string>();
    public List<string> allPoliceHaltScripts = new List<string>();
    [Header("Police Book")]
    public bool isPoliceBookActive;
    public bool canSpawnPoliceBook;
    public string lastEnemyName;
    public string lastEnemyRace;
    public string lastEnemyWeapon;
    public bool hasHalted;
    /// <summary>
    /// Target for the floating police head; Update eases the head toward it, plus policeHeadOffset
    /// on x, while isPoliceHeadActive is set.
    /// </summary>
    public GameObject policeHeadMount;
    public GameObject currentFloatingPoliceHead;
    public bool isPoliceHeadActive;
    float policeHeadOffset;

    //RAP BATTLE
    public List<Rapper> allRappers = new List<Rapper>();

    /// <summary>
    /// Rap opponent, selected when rapperName equals the requested name plus "_" plus the save
    /// language, compared case-insensitively.
    /// </summary>
    [System.Serializable]
    public class Rapper
    {
        public string rapperName;
        public string rapperSaveName;
        public string unsureClipName;
        public string confirmRhymeClipName; //call when player has said a rhyme
        public string nullClip; //call when player is saying a rhyme that doesn't exist
        public string repeatClip; //call when prompting the the player called the wrong one
        public string prefixClip; //call before you lead the player off 
        public string continueClip; //suffix
        public string tooLongClip; //call when player has mispronounced the word so badge it
        public string startRappingClip;
        public string finalEndClip;
        //nod stats
        public float nodSpeed;
        public Vector3 nodOffset;
        public float nodHeadTilt;

        /// <summary>
        /// Period of the nod timer. Update adds 1 per second while nodding (0.3 otherwise) and nods
        /// when the total passes this value, so 0.5 gives two nods a second.
        /// </summary>
        public float CoreBPM; //this is the core speed the rap.
        public List<RapList> allRapList = new List<RapList>(); //these are all possible rap routines for the character
        public List<string> allBeats = new List<string>();
        public List<string> unknownWordClipName = new List<string>();  //these are random quips from the rapper when you randomly say the wrong word altogether
        public float lineDelay; //the amount of delay between each line for the player to say a cleanly parsed rhyme
        public float studioLineDelay;
        public float studioEndDelay;
        public List<string> allBeatsStudio = new List<string>();
    }

    /// <summary>
    /// One verse: its clips, the three rhyme words shown one after another, and the word groups
    /// accepted as answers.
    /// </summary>
    [System.Serializable]
    public class RapList
    {
        public string clipNameStart; //this is the clip name of the first line
        public string clipNameStartFinal; //the final word on the first line
        public string clipNameEndPool; //this is the pool of last lines that will remove this line from the last spoken list (found on save)
        public string nullClipName; //this is the clip that should play when the final rhyming pool dont match
        public List<RhymingWord> allRhymingWords = new List<RhymingWord>(); //this is the container that holds words and audio clip responses and words for that sound.  should be 3 or so
        public string rapEndGuessClip; //clip that tells the player to say what is the third word of the rap line
        public string startRhymeWord;
        public string middleRhymeWord;
        public string endRhymeWord;
        public int rapLineLength; //this is the length of lines they have to say to be considered a sucess
    }

    /// <summary>
    /// Group of accepted answer words with the clips played when one of them is said.
    /// </summary>
    [System.Serializable]
    public class RhymingWord
    {
        public string followUpClip;
        public string suffixClip; //after turning around on the player, this clip is played
        public string finalClip;
        public float bonus; //multplies the damage of the final hit if player salies correctly.  hidden for now
        public List<RhymingWordStat> rhymeWords = new List<RhymingWordStat>();
        public bool doesFail; //if ever said, player fails immediately
    }

    [System.Serializable]
    public class RhymingWordStat {
        public string rhymeWord;
    }

    [Header("Rap Battle")]
    public int rapResponseState; //0= waiting, 1= pointing, 2=end checking for correct answer.
    public Rapper currRapper;
    /// <summary>
    /// Verse in play; MainRapResponsesEnemy moves currRapCount through currRapper.allRapList and
    /// wraps back to 0 after the last verse.
    /// </summary>
    RapList currRap;
    int currRapCount;
    /// <summary>
    /// Seconds accumulated toward the next nod; see CoreBPM.
    /// </summary>
    float currBPM;
    /// <summary>
    /// Small nods while the intro clip plays; cleared when the verse itself starts.
    /// </summary>
    bool canMiniCMNod;
    /// <summary>
    /// Full nods while the verse lines play.
    /// </summary>
    bool canCMNod;
    /// <summary>
    /// Final clip name from the matched rhyme group; added to lastSavedRapWords when the player
    /// confirms with yes.
    /// </summary>
    string savedRapWord;
    /// <summary>
    /// Prompt clip replayed by DelayedLoopRapBackAround each time the player has to answer again.
    /// </summary>
    public string lastSuffixAudio;


    //CLIMBING
    [Header("Climbing Minigame")]
    public GameObject climbingWall;
    public GameObject climbingContainer;
    /// <summary>
    /// AdvanceClimbing resets both grid positions to 0 at the end of each step.
    /// </summary>
    public int currClimbYPos; //current height of the player
    public int currClimbXPos; //the column the player is currently in the wall
    /// <summary>
    /// Raised by 16 per AdvanceClimbing step (4 + 6 + 6); Update eases climbSlowLerp toward it.
    /// </summary>
    public float currentClimbingHeight; //target height along the y
    public bool isClimbingEnding; //toggle to true at the end of the climb
    /// <summary>
    /// Eased back to zero every frame, while camEffectOffsetLerp follows it six times faster.
    /// </summary>
    public Vector3 camEffectOffset;
    public Vector3 camEffectOffsetLerp;
    /// <summary>
    /// Vertical part of climbingOffset. It eases toward currClimbMiniHeightLerp, which rises 4
    /// units per second while climbing and is pinned at -3 while ending.
    /// </summary>
    public float currClimbMiniHeight;
    public float currClimbMiniHeightLerp;
    public Vector3 climbWallTargPos;
    public Vector3 climbWallTargRot;
    /// <summary>
    /// Vertical distance between stacked wall segments in GenerateClimbWall; reset to 10.5 there on
    /// every call.
    /// </summary>
    float climbSpacer = 10.5f;

    /// <summary>
    /// Wall segment record. GenerateClimbWall fills one per instance, and StartClimbing(false)
    /// destroys every moveObj and clears the list.
    /// </summary>
    [System.Serializable]
    public class ClimbingObject
    {
        public Vector3 startPos;  //used to loop object; the starting position of the object
        public float loopDist;  //how far towards or away from the player the object can go, the other direction will be the negative number.  used to spin the wall around and around infinitely
        public bool isForwardObj; //start pos is at the middle of object, so move forward.  if false, loop around back.
        public GameObject moveObj;  //this is the climbing obj to be moved
    }

    [System.Serializable]
    public class ClimbingRow
    {
        public List<AnimatedLetter> allClimbingLetters = new List<AnimatedLetter>();
    }

    public List<ClimbingObject> allClimbingNodes = new List<ClimbingObject>();
    public List<GameObject> allClimbingBackdrops = new List<GameObject>();
    /// <summary>
    /// Indexed by the wall type passed to GenerateClimbWall.
    /// </summary>
    public List<GameObject> allClimbingWallPrefabs = new List<GameObject>();


    public float climbingDistFromCamera;
    public float climbRotateAdder;
    public GameObject climbingTextMount;
    public AnimatedLetter currentHighlightedClimbingLetter;
    public bool BlockClimbing;
    public GameObject climbingNodePrefab;
    /// <summary>
    /// AdvanceClimbing dips it to -1 for 0.2 s; Update eases handOffsetLerp toward it.
    /// </summary>
    float handOffset;
    float handOffsetLerp;
    float climbSlowLerp;
    public Vector3 climbingOffset;
    /// <summary>
    /// Backdrop spawned by GenerateClimbWall; Update keeps its height equal to the camera's while
    /// climbing.
    /// </summary>
    public GameObject currGalaxyBackground;

    //MARCO POLO
    [Header("Marco Polo")]
    public MapPiece targPoloPiece;
    public bool hasFoundPolo;
    public CryptmasterScript marcoPoloWinScript;

    //TUMBLER
    [Header("Tumbler")]
    public string savedTumblerWord;
    /// <summary>
    /// Comma-separated tumbler entries; ActivateTumbler only goes ahead when the string splits into
    /// exactly 16, four per tumbler.
    /// </summary>
    public string savedTumblerString;
    /// <summary>
    /// Selected tumbler column, clamped to the tumbler range.
    /// </summary>
    public int tumblingX;
    /// <summary>
    /// Selected entry within the column, wrapping at both ends.
    /// </summary>
    public int tumblingY;

    //CRAB LANGUAGES
    [Header("Crab Language")]
    public string crabAPool;
    public string crabBPool;
    public string crabReturnPool;
    public string crabVictoryPool;


    //BINARY LANGUAGES
    [System.Serializable]
    public class BinaryLookup
    {
        public string binaryCharacter;
        public string binaryString;
    }
    public List<BinaryLookup> allBinaryLookup = new List<BinaryLookup>();


    [Header("Chatbot")]
    public bool isChatbotActive; //if talking and this is active, that means the AI will read other responses
    /// <summary>
    /// Guards the one-time localisation of the menu labels.
    /// </summary>
    bool hasSetCompetitionButtons;
    /// <summary>
    /// Highlighted menu option, clamped to 0–2: 0 reshuffles the hand, 1 reshuffles the table, 2
    /// starts the game.
    /// </summary>
    int competitionState;
    /// <summary>
    /// Each shuffle can be used once per game; used options are greyed out in the menu.
    /// </summary>
    bool hasUsedTabShuffle;
    bool hasUsedCardShuffle;
    public GameObject cardDamagePopupPrefab;
    /// <summary>
    /// Popups spawned so far on each side; the count stacks every new popup 1/17 unit further from
    /// its counter.
    /// </summary>
    public List<CardDamagePopup> allEnemyCardDamage = new List<CardDamagePopup>();
    public List<CardDamagePopup> allPlayerCardDamage = new List<CardDamagePopup>();
    /// <summary>
    /// Indexed: 0 for a casual win, 1 for a win with the competition counter shown, 2 for a loss.
    /// </summary>
    public List<string> allCardEndStings;
    bool hasSetCompetitionDisplay;
    public TextMeshPro cardOpponentCurr;
    public TextMeshPro cardOpponentName;
    public string cardOpponentDisplayName;
    /// <summary>
    /// Opponent number shown as "current/max"; current is the save flag value plus one, clamped to
    /// 1–10.
    /// </summary>
    public string cardOpponentCurrDisplay;
    public string cardOpponentMaxDisplay;
    public GameObject cardOpponentHUD;
    /// <summary>
    /// Excluded from the next competition draw, so the same opponent is not picked twice in a row.
    /// </summary>
    public string lastCardCompPlayer;
    /// <summary>
    /// True while the pre-game shuffle menu is open; Update runs the menu and both turn coroutines
    /// return at once.
    /// </summary>
    public bool isInCompetitionLoadingScreen;

    /// <summary>
    /// True while DelayedEnemyTurn runs its turn; Update maps it to cardState "enemyturn".
    /// </summary>
    bool isEnemyCarding;
    /// <summary>
    /// Set when Enter is pressed during a timed card step to skip the rest of the wait.
    /// </summary>
    public bool cardQuickSwapEnter;
    /// <summary>
    /// Seconds left in the current timed card step; the wait ends when it reaches zero.
    /// </summary>
    public float cardSwapCount;
    /// <summary>
    /// Delay before Enter is accepted: 0.2 s at setup and 1 s after each accepted press, so one
    /// press does not skip several steps.
    /// </summary>
    public float cardSwapCooldown;

    /// <summary>
    /// Runs once before any mini game: caches the floater rigidbody, hides the fishing and card
    /// objects, starts SlowLoop every second after a one-second delay, and sets cardCompetition so
    /// the first card game opens with the shuffle menu.
    /// </summary>
    void Start() {
        fishingRigid = fishingFloater.GetComponent<Rigidbody>();
        cardCompetition = true;
        fishingRodOffset = -5;
        ropeEndFloater.SetActive(false);
        cardContainer.SetActive(false);
        InvokeRepeating("SlowLoop", 1f, 1f);
        myFishingLine.gameObject.SetActive(false);
        baitObj.SetActive(false);
        fishingContainer.SetActive(false);
        cardOpponentHUD.SetActive(false);
    }

    //CHATBOT
    public void StartChatbot(bool _doesStart) {
        // The flag is stored first, then the microphone is opened or closed through the audio
        // manager.
        isChatbotActive = _doesStart;
        print("ATTEMPTING TO START CHATBOT: " + _doesStart);
        if(_doesStart == true) {
            myGameManager.myAudioManager.SetupMic();
        }
        else {  //turn off chat bot
            myGameManager.myAudioManager.ExitMic();  //turns off all mics and stuff
        }
    }

    //called from save manager
    public void Process() {
        // Persistent food values are rebuilt first. defaultCardHand is then reset to the
        // lower-cased detection names of the first minCardCount monster cards in inspector order;
        // with minCardCount 3 it holds the first three entries.
        ProcessPersistentFood();

        //fix starter cards
        myGameManager.myInventory.defaultCardHand.Clear();
        int count = 0;
        foreach (MonsterCards _allMon in allMonsterCards) {
            if(count < minCardCount) {
                myGameManager.myInventory.defaultCardHand.Add(_allMon.detectionName.ToLower());
                count++;
            }
        }

        myGameManager.myInventory.RebuildShopMonsterCards(true, false);
    }

    public void ProcessPersistentFood() {

        //take all persistent food and flag food and mash it into the 
        if (myGameManager.mySaveManager.hasLoadedPersistentFood == false) {  //used mainly for game start
            myGameManager.mySaveManager.LoadPersistantFoodAndChestValues();
        }
        // Runs on every call, whether or not the persistent values were just loaded.
        myGameManager.myInventory.GenerateDyanmicIngredients();
        myGameManager.myInventory.UpdateShopNames();
    }

    /// <summary>
    /// Ignored while canMoveTumbler is false, which MoveTumblerDelayed sets during its 0.2 s
    /// animation wait, so presses cannot stack.
    /// </summary>
    public void MoveTumbler(int _xPos, int _yPos) {
        if (canMoveTumbler == true) {
            StartCoroutine(MoveTumblerDelayed(_xPos, _yPos));
        }
    }


    IEnumerator MoveTumblerDelayed(int _xPos, int _yPos) {

        // Offsets are applied before any limits: x is clamped to the tumbler range below and y
        // wraps within the selected tumbler.
        tumblingX = tumblingX + _xPos;
        tumblingY = tumblingY + _yPos;
        bool isMovingX = false;
        bool hasFoundAnimHand = false;
        // A call with no vertical step is a column change; the row then comes from the new
        // column's stored target rather than the offset.
        if(_yPos == 0) {
            isMovingX = true;
        }

        if (myGameManager.myCryptMaster.ingameRig != null) {
            // Clamp the column: with four tumblers, x 5 becomes 3 and -1 becomes 0.
            if (tumblingX >= myGameManager.myCryptMaster.ingameRig.allTumblers.Count - 1) {
                tumblingX = myGameManager.myCryptMaster.ingameRig.allTumblers.Count - 1;
            }

            if (tumblingX < 0) {
                tumblingX = 0;
            }

            int tcount = 0;
            foreach (Tumbler _tumb in myGameManager.myCryptMaster.ingameRig.allTumblers) {
                if (tumblingX == tcount) {
                    _tumb.isSelected = true;

                    bool isAnim = false;
                    // Only a vertical move locks input and waits 0.2 s, and only once per call.
                    if(isMovingX == false && hasFoundAnimHand == false) {
                        canMoveTumbler = false;
                        hasFoundAnimHand = true;
                        isAnim = true;

                    }

                    // Switching columns keeps each tumbler's own row, so the row is read back from
                    // the tumbler.
                    if (isMovingX == true) {
                        tumblingY = _tumb.currTarg;
                    }

                    if (isAnim == true) {
                        yield return new WaitForSeconds(0.2f);
                    }



                    // Wrap the row: with four entries, -1 becomes 3 and 4 becomes 0.
                    if (tumblingY < 0) {
                        tumblingY = _tumb.allText.Count - 1;
                    }

                    if (tumblingY >= _tumb.allText.Count) {
                        tumblingY = 0;
                    }

                    _tumb.currTarg = tumblingY;
                }
                else {
                    _tumb.isSelected = false;
                }
                tcount++;

                // The selected column is drawn white and every other one grey.
                if (_tumb.isSelected == true) {
                    foreach (TextMeshPro _tex in _tumb.allText) {
                        _tex.color = new Color(1, 1, 1, 1);
                    }

                }
                else {
                    foreach (TextMeshPro _tex in _tumb.allText) {
                        _tex.color = new Color(0.4f, 0.4f, 0.4f, 1f);
                    }
                }
            }
        }

        canMoveTumbler = true;
        if(canMoveTumbler == true) {
            myGameManager.myAudioManager.PlayPoolAudio("tumblerDoorMovePool");
        }
        // Every move re-checks the spelled word, including the initial MoveTumbler(0, 0).
        CheckTumbler();
    }

    /// <summary>
    /// Builds the word from each tumbler's current entry, left to right, skipping any tumbler whose
    /// index is out of range, and compares it case-insensitively with savedTumblerWord. A match
    /// plays the confirm sound and opens the lock through EnterTumbler; entries "CR", "Y", "PT",
    /// "S" spell "CRYPTS".
    /// </summary>
    void CheckTumbler() {
        if (myGameManager.myCryptMaster.currentCryptScript != null) {
            string myWord = "";
            foreach (Tumbler _tumb in myGameManager.myCryptMaster.ingameRig.allTumblers) {
                if (_tumb.currTarg < _tumb.allStrings.Count && _tumb.currTarg >= 0) {
                    myWord = myWord + _tumb.allStrings[_tumb.currTarg].ToUpper();
                }
            }

            if (myWord.ToLower() == savedTumblerWord.ToLower()) {
                myGameManager.myAudioManager.PlayPoolAudio("tumblerDoorConfirmPool");
                EnterTumbler();
            }
        }
    }

    /// <summary>
    /// Success exit. The flags are cleared first so it runs once; then the script step whose name
    /// equals progressSucessStep becomes current and the script runs. If no step name matches, the
    /// flags are still cleared but the script is not run.
    /// </summary>
    void EnterTumbler() {

        if (isTumbling == true && isActive == true) {
            isTumbling = false;
            isActive = false;
            myGameManager.HideCharacterBars(false);

            //end tarot, mimick tarot sucess state
            if (myGameManager.myCryptMaster.currentCryptScript != null) {
                int count = 0;
                foreach (CryptmasterScript.EventStep _eStep in myGameManager.myCryptMaster.currentCryptScript.allEventSteps) {
                    if (_eStep.stepName.ToLower() == myGameManager.myCryptMaster.currentCryptScript.progressSucessStep.ToLower()) {
                        myGameManager.myCryptMaster.currentCryptScriptStep = count;
                        myGameManager.myAudioManager.PlayPoolAudio("tarotWinPool");
                        print("TUMBLER SUCESS!  YOU SUCEEDED!");
                        myGameManager.myCryptMaster.ProcessScript(myGameManager.myCryptMaster.currentCryptScript, false, false);
                        break;
                    }
                    count++;
                }
            }
        }
    }

    public void ExitCardHead() {
        // Sets the minigame head offset to 500 on x; the competition setup methods set it back to
        // zero.
        myGameManager.myCryptMaster.minigameHeadOffset = new Vector3(500, 0, 0);
    }

    /// <summary>
    /// Picks a random card player whose competitionGroup contains _compName, skipping the last
    /// opponent. It loads that rig with the head pushed to x -500, records it as
    /// lastCardCompPlayer, makes it currentCardPlayer and shows a random name from its name pool.
    /// With no candidate nothing loads, but the head offset is still reset.
    /// </summary>
    public void SetCardCompetitionEnemy(string _compName) {

        List<CardPlayer> potentialPlayers = new List<CardPlayer>();
        foreach (CardPlayer _play in allCardPlayers) {
            foreach(string _strs in _play.competitionGroup) {
                if(_strs == _compName && _play.cardPlayerName != lastCardCompPlayer){
                    potentialPlayers.Add(_play);
                    break;
                }
            }
        }

        if (potentialPlayers.Count > 0) {
            CardPlayer plist = potentialPlayers[UnityEngine.Random.Range(0, potentialPlayers.Count)];
            if(plist != null) {
                myGameManager.myCryptMaster.LoadRig(plist.rigName, false, Vector3.zero);
                myGameManager.myCryptMaster.headController.transform.localPosition = new Vector3(-500, 0, 0);
                print("Setting competition challenger to: " + plist.cardPlayerName);

                lastCardCompPlayer = plist.cardPlayerName;

                // The player is looked up again by rig name, so if two players share a rig the
                // first one listed becomes currentCardPlayer.
                foreach (CardPlayer _play in allCardPlayers) {
                    if (_play.rigName.ToLower() == plist.rigName.ToLower()) {
                        currentCardPlayer = _play;
                        print("setting current card player to: " + _play.cardPlayerName);
                        break;
                    }
                }

                foreach (SaveManager.NameList list in myGameManager.mySaveManager.allNameLists) {
                    if (list.enemyName.ToLower() == plist.cardPlayerNamePool.ToLower()) {
                        cardOpponentName.text = list.allEnemyNames[UnityEngine.Random.Range(0, list.allEnemyNames.Count)].ToUpper();
                        break;
                    }
                }

            }
        }

        myGameManager.myCryptMaster.minigameHeadOffset = new Vector3(0f, 0, 0);
    }

    /// <summary>
    /// Same as SetCardCompetitionEnemy but matches one player by name, case-insensitively; the
    /// break leaves at most one candidate. currentCardPlayer is left as it was.
    /// </summary>
    public void SetCardCompetitionEnemyByName(string _oppName) {

        List<CardPlayer> potentialPlayers = new List<CardPlayer>();
        foreach (CardPlayer _play in allCardPlayers) {

            if(_play.cardPlayerName.ToLower() == _oppName.ToLower() && _play.cardPlayerName != lastCardCompPlayer){
                potentialPlayers.Add(_play);
                break;
            }
        }

        if (potentialPlayers.Count > 0) {
            CardPlayer plist = potentialPlayers[UnityEngine.Random.Range(0, potentialPlayers.Count)];
            if (plist != null) {
                myGameManager.myCryptMaster.LoadRig(plist.rigName, false, Vector3.zero);
                myGameManager.myCryptMaster.headController.transform.localPosition = new Vector3(-500, 0, 0);
                print("Setting competition challenger to: " + plist.cardPlayerName);

                lastCardCompPlayer = plist.cardPlayerName;

                foreach (SaveManager.NameList list in myGameManager.mySaveManager.allNameLists) {
                    if (list.enemyName.ToLower() == plist.cardPlayerNamePool.ToLower()) {
                        cardOpponentName.text = list.allEnemyNames[UnityEngine.Random.Range(0, list.allEnemyNames.Count)].ToUpper();
                        break;
                    }
                }

            }
        }

        myGameManager.myCryptMaster.minigameHeadOffset = new Vector3(0f, 0, 0);
    }

    /// <summary>
    /// Fail exit, the mirror of EnterTumbler: it jumps to progressFailStep and plays the fail
    /// sound.
    /// </summary>
    public void ExitTumbler() {

        if (isTumbling == true && isActive == true) {
            isTumbling = false;
            isActive = false;
            myGameManager.HideCharacterBars(false);

            //end tarot, mimick tarot sucess state
            if (myGameManager.myCryptMaster.currentCryptScript != null) {
                int count = 0;
                foreach (CryptmasterScript.EventStep _eStep in myGameManager.myCryptMaster.currentCryptScript.allEventSteps) {
                    if (_eStep.stepName.ToLower() == myGameManager.myCryptMaster.currentCryptScript.progressFailStep.ToLower()) {
                        myGameManager.myCryptMaster.currentCryptScriptStep = count;
                        myGameManager.myAudioManager.PlayPoolAudio("tarotFailPool");
                        print("TUMBLER FAIL!");
                        myGameManager.myCryptMaster.ProcessScript(myGameManager.myCryptMaster.currentCryptScript, false, false);
                        break;
                    }
                    count++;
                }
            }
        }
    }

    /// <summary>
    /// Looks up the tumbler list by exact name in the save manager. Only when the loaded rig is a
    /// non-character that supports tumbling and the list has 16 entries does it fill four entries
    /// into each tumbler, select the first column and call MoveTumbler(0, 0) to colour them and
    /// check the starting word.
    /// </summary>
    public void ActivateTumbler(bool _isShow, string _tumblerRef) {
        if (myGameManager.myCryptMaster.ingameRig != null) {

            bool isFound = false;
            foreach (SaveManager.TumblerList _list in myGameManager.mySaveManager.allTumblerLists) {
                if (_list.tumblerName == _tumblerRef) {
                    savedTumblerWord = _list.tumblerWord;
                    savedTumblerString = _list.allTumblerList;
                    isFound = true;
                    break;
                }
            }

            if (isFound == true) {
                print("STARTING TUMBLING!");
                tumblingX = 0;
                tumblingY = 0;

                if (myGameManager.myCryptMaster.ingameRig.isCharacter == false && myGameManager.myCryptMaster.ingameRig.doesSupportTumbling == true) {
                    print("STARTING TUMBLING WITH OBJECT!");
                    char[] delimiterChars = { ',' };
                    // Entries are upper-cased before being split on commas.
                    string[] SplitMessage = savedTumblerString.ToUpper().Split(delimiterChars);


                    if (SplitMessage.Length == 16) {
                        //important that the list is of a length 4, otherwise the opening list is messed up.  make sure in inspector alwyays tumbler list count is 4
                        int tumbCount = 0;
                        foreach (Tumbler _tumb in myGameManager.myCryptMaster.ingameRig.allTumblers) {
                            for (int q = 0; q < 4; q++) {
                                // tumbCount picks the block of four: the third tumbler reads
                                // entries 8 to 11.
                                _tumb.allStrings.Add(SplitMessage[q + tumbCount * 4]);

                                _tumb.allText[q].text = SplitMessage[q + tumbCount * 4].ToString();
                            }
                            // Only the first tumbler starts selected; MoveTumbler then recolours
                            // all of them.
                            if (tumbCount == 0) {
                                foreach (TextMeshPro _tex in _tumb.allText) {
                                    _tex.color = new Color(0.3f, 0.3f, 0.3f, 1f);
                                }
                                _tumb.isSelected = true;
                            }
                            tumbCount++;
                        }

                        canMoveTumbler = true;
                        isTumbling = true;
                        myGameManager.myToolTip.SetTooltipState("tumbling");
                        MoveTumbler(0, 0);
                    }
                }

            }
        }
    }

    public void ActivateRap(bool _isShow, string _rapperName) {

        // Every rapper is checked and the last match wins; "kaz" with language "EN" matches a
        // rapperName of "kaz_en".
        foreach(Rapper _rap in allRappers) {
            if(_rapperName.ToLower() + "_" + myGameManager.mySaveManager.language.ToLower() == _rap.rapperName.ToLower()) {
                currRapper = _rap;
            }
        }

        // On success the saved rap history is cleared and the stage starts; otherwise it logs and
        // pauses the editor with Debug.Break.
        if(currRapper != null) {
            myGameManager.mySaveManager.lastSavedRapWords.Clear();
            myGameManager.mySaveManager.lastSavedRapLines.Clear();
            myGameManager.mySaveManager.lastRapperName = currRapper.rapperSaveName;
            StartCoroutine(SetupRapStage("",""));
        }
        else {
            print("ERROR: CANNOT FIND RAPPER " + _rapperName);
            Debug.Break();
        }
    }

    /// <summary>
    /// Waits half a second and, if the battle is still on, starts the first verse with _isFirst
    /// true so the verse index is not advanced.
    /// </summary>
    private IEnumerator SetupRapStage(string _optionalAudio, string _optionalAudioPlayer) {
        yield return new WaitForSeconds(0.5f);

        if (currRapper != null && isRapping == true) {
            currRapCount = 0;
            currRap = currRapper.allRapList[currRapCount];
            StartCoroutine(MainRapResponsesEnemy(_optionalAudio, _optionalAudioPlayer, true, true));
        }
    }

    /// <summary>
    /// Earlier minigame text is cleared first, so each call replaces the word on screen.
    /// </summary>
    private void ShowRapText(string _rapText) {
        ClearMiniGameText();

        if (currRap != null){
            myGameManager.myTextManager.AddWorldText(_rapText, myGameManager.myTextManager.miniGameTextContainer, "minigame", null, null, null, null, new Vector3(0.6f, 0.5f, 1f),null, null);
        }
    }

    /// <summary>
    /// Collects the surviving letter objects before clearing the list and then destroys them; null
    /// entries left by already destroyed letters are skipped.
    /// </summary>
    public void ClearMiniGameText() {
        List<GameObject> allDelGroups = new List<GameObject>();
        foreach(AnimatedLetter _a in myGameManager.myTextManager.allMiniGameText) {
            if (_a) {
                allDelGroups.Add(_a.gameObject);

            }

        }

        myGameManager.myTextManager.allMiniGameText.Clear();
        foreach (GameObject _del in allDelGroups) {
            Destroy(_del.gameObject);
        }
    }

    //called when enemy is giving their main response
    IEnumerator MainRapResponsesEnemy(string _optionalAudio, string _optionalAudioPlayer, bool _hasFound, bool _isFirst) {
        // One verse: on later verses it advances to the next RapList, plays the intro clip with
        // small nods, starts a random beat, and after lineDelay plays the verse clip while
        // revealing the start, middle and end rhyme words. It then mutes the music, plays the
        // guess prompt and opens the player's answer.
        if (currRapper != null) {
            rapResponseState = 0;
            ClearMiniGameText();
            print("main rap response: " + _isFirst);
            if (_isFirst == false) {
                // Wrap after the last verse: with three verses the index runs 0, 1, 2, 0.
                if (currRapCount >= currRapper.allRapList.Count - 1) {
                    currRapCount = 0;
                }
                else {
                    currRapCount++;
                }
                currRap = currRapper.allRapList[currRapCount];
            }

            AudioClip pollClip = myGameManager.myAudioManager.ReturnPoolOrGeneric(currRapper.startRappingClip.ToLower());
            float retTime = 0;
            if (pollClip) {
                retTime = myGameManager.myCryptMaster.SetTalkingClips(pollClip.name, "", "", true, false);
                canMiniCMNod = true;
                // Half the intro clip plays before the beat starts.
                yield return new WaitForSeconds(retTime / 2);
            }

            myGameManager.myAudioManager.StopOrchestralAudio("battle");
            myGameManager.myAudioManager.SetBattleAudio(currRapper.allBeats[UnityEngine.Random.Range(0, currRapper.allBeats.Count)], true);
            myGameManager.myAudioManager.PlayOrchestralAudio("battle");
            myGameManager.myAudioManager.myOrchestralVolume = myGameManager.myAudioManager.myOrchestralBaseVolume;

            //split up the line into three parts
            string _audioName_start = currRap.clipNameStart.ToLower();
            string _audioName_Middle = myGameManager.myAudioManager.ReturnPoolAudio(currRap.clipNameEndPool.ToLower()).ToString();

            //spawn delay here
            yield return new WaitForSeconds(currRapper.lineDelay);
            canCMNod = true;
            canMiniCMNod = false;

            // Records this verse's final word once; ConfirmLine counts these entries against
            // rapLineLength to decide the win.
            if (myGameManager.mySaveManager.lastSavedRapLines.Contains(currRap.clipNameStartFinal.ToLower()) == false) {
                myGameManager.mySaveManager.lastSavedRapLines.Add(currRap.clipNameStartFinal.ToLower());
            }

            //play rap beginning
            retTime = myGameManager.myCryptMaster.SetTalkingClips(_audioName_start, "", "", true, true);
            // Words appear at about thirds of the verse clip. With a 6 s clip, and the talking
            // clip being that same clip, they show near 1.8 s, 3.3 s and 5.1 s, and the prompt
            // follows near 6.9 s.
            yield return new WaitForSeconds((retTime / 3) - 0.2f);

            ShowRapText(myGameManager.mySaveManager.ReturnLookup("rhyme", currRap.startRhymeWord).ToUpper());

            yield return new WaitForSeconds((myGameManager.myCryptMaster.currentTalkingClip.length / 3)-0.5f);
            ShowRapText(myGameManager.mySaveManager.ReturnLookup("rhyme", currRap.middleRhymeWord).ToUpper());

            yield return new WaitForSeconds((retTime / 3) - 0.2f);
            ShowRapText(myGameManager.mySaveManager.ReturnLookup("rhyme", currRap.endRhymeWord).ToUpper());

            canCMNod = false;
            yield return new WaitForSeconds((retTime / 3) - 0.2f);


            myGameManager.myCryptMaster.StartCoroutine("Angry");
            myGameManager.myAudioManager.myOrchestralVolume = 0f;

            // Remembered so that a wrong answer replays the same prompt.
            lastSuffixAudio = currRap.rapEndGuessClip;
            float retTime2 = myGameManager.myCryptMaster.SetTalkingClips(currRap.rapEndGuessClip, "", "", true, false);
            // Waits for the prompt plus 0.8 s before opening input.
            yield return new WaitForSeconds(retTime2 + 0.8f);
            SetupRapResponse();
        }
    }

    /// <summary>
    /// Reply to an accepted rhyme. It plays the follow-up clip, then the suffix clip, each looked
    /// up in pools first and then in speech audio and skipped when empty or missing, then the
    /// rapper's confirm clip, and finally opens the yes/no confirmation. The group's final clip is
    /// kept for ConfirmLine.
    /// </summary>
    IEnumerator OptionResponse(string _optionalAudio, string _optionalAudioPlayer, string _optionalSuffixAudio, bool _hasFound) {
        if (currRapper != null) {
            savedRapWord = _optionalAudioPlayer;
            print(_optionalAudio + " , " + _optionalAudioPlayer + " , " + _optionalSuffixAudio);
            AudioClip pollClip;
            if (_optionalAudio != "") {
                pollClip = myGameManager.myAudioManager.ReturnPoolAudio(_optionalAudio);

                if (!pollClip) {
                    pollClip = myGameManager.myAudioManager.ReturnSpeechAudio(_optionalAudio);
                }

                if (pollClip) {
                    float retTime = myGameManager.myCryptMaster.SetTalkingClips(pollClip.name, "", "", true, true);
                    yield return new WaitForSeconds(retTime + 0.5f);
                }
            }

            if (_optionalSuffixAudio != "") {
                pollClip = myGameManager.myAudioManager.ReturnPoolAudio(_optionalSuffixAudio);

                if (!pollClip) {
                    pollClip = myGameManager.myAudioManager.ReturnSpeechAudio(_optionalSuffixAudio);
                }

                if (pollClip) {

                    float retTime = myGameManager.myCryptMaster.SetTalkingClips(pollClip.name, "", "", true, true);
                    yield return new WaitForSeconds(retTime + 0.5f);
                }
            }

            pollClip = myGameManager.myAudioManager.ReturnPoolOrGeneric(currRapper.confirmRhymeClipName);
            if (!pollClip) {
                pollClip = myGameManager.myAudioManager.ReturnSpeechAudio(_optionalAudio);
            }

            if (pollClip) {
                float retTime = myGameManager.myCryptMaster.SetTalkingClips(pollClip.name, "", "", true, false);
                yield return new WaitForSeconds(retTime);
            }

            SetupRapConfirmResponse();
        }
    }

    /// <summary>
    /// Reopens text input for a rhyme answer (state 1); does nothing once the battle has ended.
    /// </summary>
    void SetupRapResponse() {
        //open response back up to player
        if (currRapper != null && isRapping == true) {
            myGameManager.myCryptMaster.HideTextLine(false);
            myGameManager.myCryptMaster.endAudioRevealTextInput = false;
            myGameManager.myAudioManager.PlayPoolAudio("caratShowPool");
            myGameManager.myCryptMaster.acceptsResponses = true;
            rapResponseState = 1;
        }
    }

    /// <summary>
    /// Same reopening of input, but for the yes/no confirmation (state 2).
    /// </summary>
    void SetupRapConfirmResponse() {

        if (currRapper != null && isRapping == true) {
            myGameManager.myCryptMaster.HideTextLine(false);
            myGameManager.myCryptMaster.endAudioRevealTextInput = false;
            myGameManager.myAudioManager.PlayPoolAudio("caratShowPool");
            myGameManager.myCryptMaster.acceptsResponses = true;
            rapResponseState = 2;
        }
    }

    /// <summary>
    /// Input is locked before the coroutine starts, so a second answer cannot arrive while clips
    /// play.
    /// </summary>
    public void ConfirmRapLine(string _returnRhyme) {
        myGameManager.myCryptMaster.HideTextLine(true);
        myGameManager.myCryptMaster.acceptsResponses = false;
        StartCoroutine(ConfirmLine(_returnRhyme));
    }
    
    /// <summary>
    /// Classifies the answer as 0 yes, 1 no or 2 neither by comparing it with the localised word of
    /// every entry in the yespool and nopool word pools. A word found in both ends as whichever
    /// pool comes later in allWordPools.
    /// </summary>
    IEnumerator ConfirmLine(string _returnRhyme) {

        int yesnonull = 2;
        foreach (SpellManager.WordPool _word in myGameManager.mySpellManager.allWordPools) {
            if (_word.detectionString.ToLower() == "yespool") {
                foreach (string _ts in _word.allWords) {
                    if (myGameManager.mySaveManager.ReturnLookup("word", _ts) == _returnRhyme) {
                        yesnonull = 0;
                        break;
                    }
                }
            }

            if (_word.detectionString.ToLower() == "nopool") {
                foreach (string _ts in _word.allWords) {
                    if (myGameManager.mySaveManager.ReturnLookup("word", _ts) == _returnRhyme) {
                        yesnonull = 1;
                        break;
                    }
                }
            }

        }

        // Yes: the win depends on how many distinct verse endings have been recorded, so
        // rapLineLength 3 needs three different verses heard.
        if (yesnonull == 0) {

            bool hasPassedLineRange = false;
            if(myGameManager.mySaveManager.lastSavedRapLines.Count >= currRap.rapLineLength) {
                hasPassedLineRange = true;
            }

            AudioClip pollClip = myGameManager.myAudioManager.ReturnPoolAudio(currRapper.prefixClip);

            if (hasPassedLineRange == true) {
                pollClip = myGameManager.myAudioManager.ReturnPoolAudio(currRapper.finalEndClip);
            }
            myGameManager.mySaveManager.lastSavedRapWords.Add(savedRapWord);

            // Win: rap and input state are cleared and the game is saved, then the script jumps to
            // progressSucessStep and runs.
            if (hasPassedLineRange == true) {
                //if the calc is correct and the sucess metric is met, trigger sucess
                if (myGameManager.myCryptMaster.currentCryptScript != null) {
                    int count = 0;
                    foreach (CryptmasterScript.EventStep _eStep in myGameManager.myCryptMaster.currentCryptScript.allEventSteps) {
                        if (_eStep.stepName.ToLower() == myGameManager.myCryptMaster.currentCryptScript.progressSucessStep.ToLower()) {
                            myGameManager.myCryptMaster.currentCryptScriptStep = count;
                            rapResponseState = 0;
                            isRapping = false;
                            myGameManager.myMenuManager.blockSpaceSkipOverride = false;
                            isActive = false;
                            ShowRapText("");
                            myGameManager.myCryptMaster.HideTextLine(false);
                            myGameManager.myCryptMaster.endAudioRevealTextInput = false;
                            myGameManager.HideCharacterBars(false);
                            myGameManager.mySaveManager.SaveGameplay(false, false);
                            print("RAP SUCESS!  YOU SUCEEDED!");
                            myGameManager.myCryptMaster.ProcessScript(myGameManager.myCryptMaster.currentCryptScript, false, false);
                            break;
                        }
                        count++;
                    }
                }
            }
            else {
                // Correct, but not enough lines yet: the continue clip plays and the next verse
                // starts.
                AudioClip repeatClip = myGameManager.myAudioManager.ReturnPoolAudio(currRapper.continueClip);
                float retTime2 = myGameManager.myCryptMaster.SetTalkingClips(repeatClip.name, "", "", true, false);
                yield return new WaitForSeconds(retTime2 + 0.2f);
                //phrase is correct, but the player needs more lines to beat this

                StartCoroutine(MainRapResponsesEnemy("", "", false, false));
            }
        }

        // No: the repeat clip plays and the same prompt loops back for a new rhyme.
        if (yesnonull == 1) {
            AudioClip repeatClip = myGameManager.myAudioManager.ReturnPoolAudio(currRapper.repeatClip);
            float retTime2 = myGameManager.myCryptMaster.SetTalkingClips(repeatClip.name, "", "", true, false);
            yield return new WaitForSeconds(retTime2 + 0.2f);

            LoopRapBackAround();
        }

        // Unrecognised confirmation: treated the same as no.
        if (yesnonull == 2) {
            AudioClip repeatClip = myGameManager.myAudioManager.ReturnPoolAudio(currRapper.repeatClip);
            float retTime2 = myGameManager.myCryptMaster.SetTalkingClips(repeatClip.name, "", "", true, false);
            yield return new WaitForSeconds(retTime2 + 0.2f);

            LoopRapBackAround();
        }
    }

    /// <summary>
    /// Replays lastSuffixAudio when it is set (pool first, then speech) and then reopens rhyme
    /// input.
    /// </summary>
    void LoopRapBackAround() {
        StartCoroutine(DelayedLoopRapBackAround());
    }

    IEnumerator DelayedLoopRapBackAround() {
        //run suffix if need be
        if (lastSuffixAudio != "") {
            print("looping back around on rap");
            AudioClip pollClip = myGameManager.myAudioManager.ReturnPoolAudio(lastSuffixAudio);

            if (!pollClip) {
                pollClip = myGameManager.myAudioManager.ReturnSpeechAudio(lastSuffixAudio);
            }

            if (pollClip) {
                float retTime = myGameManager.myCryptMaster.SetTalkingClips(pollClip.name, "", "", true, true);
                yield return new WaitForSeconds(retTime + 0.5f);

                //rap loop.
            }
        }

        SetupRapResponse();
    }

    /// <summary>
    /// Entry point for a rhyme answer; ProcessRapDelayed does the work over time.
    /// </summary>
    public void ProcessRap(string _returnRhyme) {
        StartCoroutine(ProcessRapDelayed(_returnRhyme));
    }

    /// <summary>
    /// The answer is translated through the rhyme lookup and lower-cased, rejected as too long
    /// above 7 characters, and otherwise matched exactly against every rhyme word of the current
    /// verse. A match carries that group's clips and may be a failing word; no match gets a random
    /// unknown-word clip and the verse's null clip.
    /// </summary>
    IEnumerator ProcessRapDelayed(string _returnRhyme) {
        myGameManager.myCryptMaster.HideTextLine(true);
        myGameManager.myCryptMaster.acceptsResponses = false;

        bool hasFoundPool = false;
        bool hasFailed = false;
        bool isTooLong = false;
        string optionalAudio = "";
        string optionalAudioPlayer = "";
        string optionalSuffixAudio = "";
        _returnRhyme = myGameManager.mySaveManager.ReturnLookup("rhyme", _returnRhyme).ToLower();

        if (currRap != null) {

            // "elephant" has 8 letters, so it is too long and never reaches the matching.
            if (_returnRhyme.Length > 7) {
                hasFailed = true;
                isTooLong = true;
            }

            if (hasFailed == false) {
                foreach (RhymingWord _rword in currRap.allRhymingWords) {
                    foreach (RhymingWordStat _rstat in _rword.rhymeWords) {

                        // The break only leaves the inner loop, so a word listed in several groups
                        // takes the clips of the last group that holds it.
                        if (_rstat.rhymeWord == _returnRhyme) {
                            optionalAudio = _rword.followUpClip.ToLower();
                            optionalSuffixAudio = _rword.suffixClip.ToLower();
                            optionalAudioPlayer = _rword.finalClip.ToLower();

                            if (_rword.doesFail == true) {
                                hasFailed = true;
                            }

                            hasFoundPool = true;
                            break;
                        }
                    }
                }
            }

            if (hasFoundPool == false) {
                optionalAudioPlayer = currRapper.unknownWordClipName[UnityEngine.Random.Range(0, currRapper.unknownWordClipName.Count)];
                optionalAudio = currRap.nullClipName;
            }
        }
        print("has found has failed: " + hasFoundPool + "    " + hasFailed);


        // Accepted and not failing: the rapper replies and asks for confirmation.
        if (hasFoundPool == true && hasFailed == false) {
            StartCoroutine(OptionResponse(optionalAudio, optionalAudioPlayer, optionalSuffixAudio, hasFoundPool));
        }
        else {
            AudioClip pollClip = null;

            // The reply clip is tooLongClip for long answers, the group's follow-up clip for
            // failing words and the rapper's nullClip for unknown ones; the repeat clip follows
            // and the prompt loops.
            if (isTooLong == false) {
                if (hasFailed == true) {
                    pollClip = myGameManager.myAudioManager.ReturnPoolAudio(optionalAudio);
                }
                else {
                    pollClip = myGameManager.myAudioManager.ReturnPoolAudio(currRapper.nullClip);
                }
            }
            else {
                pollClip = myGameManager.myAudioManager.ReturnPoolAudio(currRapper.tooLongClip);
            }


            if (pollClip) {
                float retTime = myGameManager.myCryptMaster.SetTalkingClips(pollClip.name, "", "", true, false);
                yield return new WaitForSeconds(retTime + 1f);

                AudioClip repeatClip = myGameManager.myAudioManager.ReturnPoolAudio(currRapper.repeatClip);
                float retTime2 = myGameManager.myCryptMaster.SetTalkingClips(repeatClip.name, "", "", true, false);
                yield return new WaitForSeconds(retTime2);
            }
            yield return new WaitForSeconds(0.5f);
            LoopRapBackAround();
        }
    }

    /// <summary>
    /// Runs once a second from Start. Each AdvanceClimbing step lasts about 5.2 s, so while
    /// climbing several steps overlap and the target height rises by about 16 per second.
    /// </summary>
    void SlowLoop() {
        floatBob = new Vector3(UnityEngine.Random.Range(-waterTurbulence, waterTurbulence), waterHeight, UnityEngine.Random.Range(-waterTurbulence, waterTurbulence));

        if (isClimbingActive == true) {
            StartCoroutine(AdvanceClimbing());
        }
    }

    /// <summary>
    /// _isLooping true recasts without resetting the camera launch point, the rod placement or the
    /// tutorial tooltip.
    /// </summary>
    public void ActivateAiming(bool _isLooping) {
        StartCoroutine(DelayedActivateAiming(_isLooping));
    }

    /// <summary>
    /// Resets all per-cast state (five bait, 2 s grace, rope and floater at the camera), chooses
    /// the tooltip on a fresh cast, then after 0.1 s brings the rod forward and sets the camera
    /// targets, and after another 0.2 s plays the cast sound and launches through ActivateFishing.
    /// </summary>
    IEnumerator DelayedActivateAiming(bool _isLooping) {
        timeOutCounter = 0;
        onLineTimer = 0;
        castRot = new Vector3(0.1f, 1f, 0f);
        aimingStrength = 0.4f;
        isAimingToCast = true;
        myFishingLine.gameObject.SetActive(true);
        baitObj.SetActive(true);
        myGameManager.blockMovement = true;
        fishingRodOffset = -5;
        canReturnLine = false;
        fishingFloater.SetActive(true);
        isFloaterInWater = false;
        ropeEndFloater.SetActive(true);
        fishingRod.SetActive(true);
        biteEffect.Stop();
        minCollectionTimer = 2f;
        baitCount = 5;
        baitTextLerp = baitCount;
        baitScale = 1f;
        baitExtraScale = 0f;
        baitCountdown = 1;
        targBobLocation = myGameManager.myCameraObj.transform.position;
        ropeEndNode.transform.position = myGameManager.myCameraObj.transform.position;
        fishingRigid.transform.position = myGameManager.myCameraObj.transform.position;

        if (_isLooping == false) {
            // Three tooltip paths keyed on the fishingTutorial flag: the first check shows the
            // tutorial and stores Y, the second shows the plain fishing tooltip, and otherwise the
            // flag is set to 1 and the tutorial shows.
            if (myGameManager.mySaveManager.CheckFlag("ext-null/0/fishingTutorial/") == true) {
                myGameManager.myToolTip.SetTooltipState("fishingtutorial");
                myGameManager.mySaveManager.AddExternalFlags("fishingTutorial", 0, true, "Y", true);
            }
            else if(myGameManager.mySaveManager.CheckFlag("ext-valgreater/1/fishingTutorial/") == true) {
                myGameManager.myToolTip.SetTooltipState("fishing");
            }
            else {
                myGameManager.mySaveManager.AddExternalFlagsFloat("fishingTutorial", 1f);
                myGameManager.myToolTip.SetTooltipState("fishingtutorial");
            }
            // The launch point is kept: Update ends fishing when the biting fish strays more than
            // 37 units from it or the floater comes back within 9.
            baseCamLaunchPos = myGameManager.myCameraObj.transform.position;
            baseCamRotPos = myGameManager.myCameraObj.transform.rotation;
            fishingRodOffsetLerp = -5;
            fishingRod.transform.position = baseCamLaunchPos + (myGameManager.myCameraObj.transform.forward * 2 * fishingRodOffsetLerp) + new Vector3(0, -1, 0);
            ropeEndNode.transform.position = fishingRigid.transform.position + floatBobLerp;
            targBobLocation = fishingRigid.transform.position + floatBobLerp;

        }

        myGameManager.HideCharacterBars(true);

        isAimingFishingRod = true;
        isActive = true;
        isFishing = true;
        yield return new WaitForSeconds(0.1f);


        //get ready to aim
        fishingRodOffset = 1;
        // The camera offset follows the view direction: forward x and z are scaled by
        // fishingBasePos.z, with fishingBasePos.y as the height.
        cameraOffset = new Vector3(myGameManager.myCameraObj.transform.forward.x * fishingBasePos.z, fishingBasePos.y, myGameManager.myCameraObj.transform.forward.z * fishingBasePos.z);
        camLerpSpeed = 2;
        // Yaw in quarter turns from lookDirection: 1 gives 0°, 2 gives 90°, 3 gives 180°.
        cameraRotOffset = new Vector3(fishingBaseRot.x, ((myGameManager.lookDirection - 1) * 90), fishingBaseRot.z);
        cameraTrackTarg = fishingFloater;
        canCast = true;
        canExit = true;
        yield return new WaitForSeconds(0.2f);

        myGameManager.myAudioManager.PlayPoolAudio("fishingCastPool");
        baitCountdown = 0f;
        ActivateFishing();
    }

    /// <summary>
    /// Plays the splash sound and both splash particle systems together.
    /// </summary>
    public void FishingSplash() {
        myGameManager.myAudioManager.PlayPoolAudio("fishingBobLandPool");
        splashEffect1.Play();
        splashEffect2.Play();
    }
    /// <summary>
    /// Called every frame from Update while a fish holds the bait. After the 2 s grace, each time
    /// baitCountdown is spent the fish eats one bait, the countdown resets and the line jerks; with
    /// no bait left the fish flees and fishing ends.
    /// </summary>
    public void BobLine(FishController _potentialFish) {
        bobAdder = UnityEngine.Random.Range(0.35f, -0.45f);

        potentialFish = _potentialFish;

        if (biteEffect.isPlaying == false) {
            biteEffect.Play();
        }

        if (minCollectionTimer <= 0) {
            if (baitCountdown <= 0) {
                print("eating bait!");
                baitCount--;
                baitCountdown = 1;
                baitExtraScale = 4;
                myFishingLine.fallDampenTarg = UnityEngine.Random.Range(-0.5f, 0.2f);
                myFishingLine.lineLerpSpeed = 5;
                myGameManager.myAudioManager.PlayPoolAudio("fishingNibblePool");
            }
        }

        if (baitCount <= 0) {
            print("bait destroyed, fish escaped!");
            baitExtraScale = 4;
            myFishingLine.fallDampenTarg = UnityEngine.Random.Range(-0.5f, 0.2f);
            myFishingLine.lineLerpSpeed = 5;
            if (potentialFish) {
                potentialFish.hasBaitLock = false;

                potentialFish.Flee();
            }

            EndFishing(true);
        }
    }

    /// <summary>
    /// Drops the bite reference and stops the bite effect.
    /// </summary>
    public void BreakLine(FishController _potentialFish) {
        potentialFish = null;
        if (biteEffect.isPlaying == true) {
            biteEffect.Stop();
        }
    }

    public void ActivateFishing() {
        StartCoroutine(DelayedActivateFishing());
    }

    /// <summary>
    /// Frees the biting fish's bait lock and lure state, optionally makes it flee, and starts the
    /// delayed teardown only while canExit is set; teardown clears canExit, so calls after it are
    /// ignored.
    /// </summary>
    public void EndFishing(bool _doesFlee) {

        if (potentialFish) {
            potentialFish.hasBaitLock = false;
            potentialFish.isLured = false;
            if (_doesFlee) {
                potentialFish.Flee();
            }
        }

        if (canExit == true) {
            StartCoroutine(DelayedEndFishing());
        }
    }

    /// <summary>
    /// Movement and input return straight away; after 0.5 s the rod, floater, line and bait are
    /// hidden and any caught fish is deactivated and released.
    /// </summary>
    IEnumerator DelayedEndFishing() {
        print("ending fishing");

        // The empty-pull sound only plays when nothing was hooked.
        if(caughtFish == null) {
            myGameManager.myAudioManager.PlayPoolAudio("fishingNoCatchPullPool");
        }
        lureDistanceIncrease = 0f;
        fishDangerChance = 0;
        fishingContainer.SetActive(false);
        myGameManager.myToolTip.HideAll(true);

        isReturnFish = false;
        canReturnLine = false;
        cameraLerpOn = false;
        canControlRigid = false;
        myGameManager.isSpecialTextEntry = false;
        myGameManager.blockMovement = false;
        fishingRodOffset = -5;
        biteEffect.Stop();
        myFishingLine.fallDampenTarg = 0.5f;
        myGameManager.HideCharacterBars(false);

        yield return new WaitForSeconds(0.5f);
        fishingFloater.SetActive(false);
        fishingRod.SetActive(false);
        floaterParticles.gameObject.SetActive(false);
        isFishing = false;
        isActive = false;
        isAimingToCast = false;
        canExit = false;
        myFishingLine.gameObject.SetActive(false);
        baitObj.SetActive(false);

        //reset everything
        if (potentialFish) {
            potentialFish = null;
        }
        if (caughtFish) {
            caughtFish.isActive = false;
            caughtFish.gameObject.SetActive(false);
            caughtFish = null;
        }
    }


    /// <summary>
    /// Advanced state 1 gives the steady rod (no wobble, 0.1 jitter); anything else gives the basic
    /// rod (1 and 1). Only the child of allRodSubOjects whose index equals the rod type stays
    /// visible.
    /// </summary>
    void CheckFishingRodType() {
        if (myGameManager.myInventory.ReturnAdvancedState("fishingrod") == 1) {
            fishingRodType = 1;
                fishingRodWobbleStrength = 0f;
            fishingRodJitterStrength = 0.1f;

        }
        else {
            fishingRodType = 0;
                fishingRodWobbleStrength = 1f;
            fishingRodJitterStrength = 1f;

        }

int count = 0;
        foreach(GameObject _rod in allRodSubOjects) {
            if(count == fishingRodType) {
                _rod.gameObject.SetActive(true);
            }
            else {
                _rod.gameObject.SetActive(false);
            }
            count++;
        }

        
    }

    /// <summary>
    /// Puts the floater at the camera with physics on and blocks movement. After 0.1 s one impulse
    /// goes along the rod's forward, lifted to 2.3 in y and scaled by 0.16, plus the party's
    /// forward × 0.65, all times castForce. Splashes are allowed at 0.5 s, rigid control at 1 s and
    /// line return at 2.5 s.
    /// </summary>
    IEnumerator DelayedActivateFishing() {
        fishingContainer.SetActive(true);

        allowSplash = false;
        castRot = new Vector3(2, 8f, 0f);
        fishingRodOffset = 1;
        fishingFloater.SetActive(true);
        fishingRigid.isKinematic = false;
        fishingRod.SetActive(true);
        aimingStrength = 1f;
        isAimingToCast = false;
        canCast = false;
        fishingFloater.transform.position = myGameManager.myCameraObj.transform.position;
        fishingRigid.transform.position = myGameManager.myCameraObj.transform.position;
        targBobLocation = fishingRigid.transform.position;
        cameraLerpOn = true;
        ropeEndFloater.SetActive(true);
        returnFishingFloater = false;
        myGameManager.isSpecialTextEntry = true;
        myGameManager.blockMovement = true;
        floaterParticles.gameObject.SetActive(true);
        BlockFishCameraTrack = false;

        CheckFishingRodType();

        myFishingLine.fallDampenTarg = 0.5f;
        if(potentialFish) {
            fishingTextCounter = potentialFish.allAnimatedLetters.Count;
        }
        yield return new WaitForSeconds(0.1f);
        fishingRigid.AddForce(((new Vector3(fishingRod.transform.forward.x, 2.3f, fishingRod.transform.forward.z) * 0.16f) + myGameManager.PartyControllerObj.transform.forward * 0.65f) * castForce, ForceMode.Impulse);
        castRot = new Vector3(2, 6, 0);

        yield return new WaitForSeconds(0.4f);
        castRot = new Vector3(0.1f, 0, 0);


        allowSplash = true;
        yield return new WaitForSeconds(0.5f);
        myFishingLine.fallDampenTarg = -0.5f;
        canControlRigid = true;

        yield return new WaitForSeconds(1.5f);
        canReturnLine = true;
    }

    /// <summary>
    /// Stops the card turn and effect coroutines by name on each card exit.
    /// </summary>
    void EndCardLoops() {
        StopCoroutine("DelayedEnemyTurn");
        StopCoroutine("AddCardToTableDelayed");
        StopCoroutine("DelayedReloadCard");
        StopCoroutine("DelayedDestroyCard");
        StopCoroutine("EndTableEvents");
        StopCoroutine("ActivateCard");
    }

    /// <summary>
    /// Localises the menu labels once and shows the menu meshes. In competition mode it opens the
    /// shuffle menu with a fresh hand of currentHandLimit cards, four table cards and both shuffles
    /// unused; in casual mode the game starts at once.
    /// </summary>
    void StartOpeningCardScreen() {

        if (hasSetCompetitionButtons == false && myGameManager) {
            foreach (CardSelectionContainer _cont in allCardSelectionContainers) {
                _cont.displayText = myGameManager.mySaveManager.ReturnLookup("sentence", _cont.baseText);
                _cont.myText.text = _cont.displayText;
            }

            hasSetCompetitionButtons = true;
        }
        foreach (CardSelectionContainer _cont in allCardSelectionContainers) {
            _cont.meshObject.SetActive(true);
        }

        if (cardCompetition == true) {
            print("setting up card competition");
            competitionState = 0;
            myGameManager.myAudioManager.SetBattleAudio(myGameManager.myAudioManager.allCardGameBattle[UnityEngine.Random.Range(0, myGameManager.myAudioManager.allCardGameBattle.Count)], true);
            hasUsedCardShuffle = false;
            hasUsedTabShuffle = false;
            isInCompetitionLoadingScreen = true;
            SpawnCardHand(currentHandLimit);
            SpawnCardPlayArea(false, 4, true, "");
        }
        else {
            BeginCardStart(false);
        }
    }

    /// <summary>
    /// Runs every frame from Update while the menu is open: greys out used shuffles, moves the
    /// highlight with left and right, and on Enter reshuffles the hand, reshuffles the table or
    /// starts the game. A pending escape leaves the card game.
    /// </summary>
    void UpdateCompetitionLoadingScreen() {
        if (isInCompetitionLoadingScreen == true) {

            // Needs at least three containers, in menu order: hand shuffle, table shuffle, start.
            allCardSelectionContainers[0].isActive = !hasUsedTabShuffle;
            allCardSelectionContainers[1].isActive = !hasUsedCardShuffle;
            allCardSelectionContainers[2].isActive = true;


            canActivateCards = false;
            foreach (CardSelectionContainer _cont in allCardSelectionContainers) {
                if (_cont.isActive) {
                    _cont.myText.color = Color.white;
                }
                else{
                    _cont.myText.color = Color.grey;
                }
                _cont.gameObject.SetActive(true);
                _cont.UpdateContainer();
            }

            if(isWaitingToEscape == true) {
                ActivateCards(false, false);
                isWaitingToEscape = false;
            }
            isWaitingToEscape = false;

            if (myGameManager.myControlManager.LeftArrow(false, false, "cardcompetition")) {
                competitionState -= 1;
            }

            if (myGameManager.myControlManager.RightArrow(false, false, "cardcompetition")) {
                competitionState += 1;
            }

            bool hasEntered = false;
            if (myGameManager.myControlManager.EnterSingle("cardcompetition")) {
                hasEntered = true;
            }
            if (myGameManager.myControlManager.Enter("cardcompetition")) {
                hasEntered = true;
            }

            // Clamped after input, so holding left at option 0 stays at 0.
            competitionState = Mathf.Clamp(competitionState, 0, 2);

            int count = 0;
            foreach (CardSelectionContainer _cont in allCardSelectionContainers) {
                if (count == competitionState) {
                    _cont.isHighlighted = true;
                }
                else {
                    _cont.isHighlighted = false;
                }
                count++;
            }

            if (hasEntered == true) {
                if (competitionState == 0 && !hasUsedTabShuffle) {
                    print("swapping tab");
                    myGameManager.myAudioManager.PlayPoolAudio("cardNewLetterPool");
                    ClearTabLine();
                }
                if (competitionState == 1 && !hasUsedCardShuffle) {
                    print("swapping cards");
                    myGameManager.myAudioManager.PlayPoolAudio("cardNewLetterPool");
                    ClearCardLine();
                }
                if (competitionState == 2) {
                    print("Starting cards");
                    myGameManager.myAudioManager.PlayPoolAudio("cardBackForwardPool");
                    BeginCardStart(true);
                }
            }
        }
    }

    /// <summary>
    /// Hand reshuffle: the hand and completed cards are destroyed, currentHandLimit new cards are
    /// dealt and the shuffle is marked used. The objects are gathered first so the lists can be
    /// cleared before destruction.
    /// </summary>
    void ClearTabLine() {
        List<GameObject> allClear = new List<GameObject>();

        foreach (CollectableCard card in allCompletedCards) {
            allClear.Add(card.gameObject);
        }

        foreach (CollectableCard card in allHandCards) {
            allClear.Add(card.gameObject);
        }

        allCompletedCards.Clear();
        allHandCards.Clear();

        foreach (GameObject g in allClear) {
            Destroy(g);
        }
        SpawnCardHand(currentHandLimit);
        hasUsedTabShuffle = true;
    }

    /// <summary>
    /// Table reshuffle: destroys the player's table cards, clears all three table lists and deals
    /// four new monster cards.
    /// </summary>
    void ClearCardLine() {

        List<GameObject> allClear = new List<GameObject>();
        foreach (CollectableCard card in allTableCards) {
            allClear.Add(card.gameObject);
        }

        allTableCards.Clear();
        allTableCardsActive.Clear();
        allTableCardsEnemy.Clear();

        foreach (GameObject g in allClear) {
            Destroy(g);
        }

        SpawnCardPlayArea(false, 4, true, "");
        hasUsedCardShuffle = true;
    }

    /// <summary>
    /// Reads the save flag named by _int1 and shows it plus one, clamped to 1–10, over _int2: flag
    /// value 2 and "5" show "3/5". It also marks the display so a win plays the competition sting.
    /// </summary>
    public void SetCardCompetitionDetails(string _int1, string _int2) {
        print("setting competition details");
        string int1val = myGameManager.mySaveManager.ReturnSRCFlagVal(_int1).ToString();
        cardOpponentCurrDisplay = Mathf.Clamp(myGameManager.IntTryParse(int1val, "cardOpponent") + 1, 1, 10).ToString();
        cardOpponentMaxDisplay = _int2;
        cardOpponentCurr.text = cardOpponentCurrDisplay + "/" + cardOpponentMaxDisplay;
        cardOpponentHUD.SetActive(true);
        hasSetCompetitionDisplay = true;
    }

    /// <summary>
    /// Only positive damage spawns a popup. CardDamage passes its attacker flag, so damage from the
    /// player shows beside the enemy counter. Each popup sits 1/17 unit further from its counter
    /// than the last, downward for the enemy and upward for the player, with a small random x
    /// jitter.
    /// </summary>
    public void SpawnCardDamagePopup(bool _isEnemy, int _damage)
    {
        if (_damage > 0) {
            GameObject newPop = Instantiate(cardDamagePopupPrefab);
            newPop.transform.parent = myGameManager.worldContainer.transform;
            CardDamagePopup newDam = newPop.GetComponent<CardDamagePopup>();

            newDam.myText.text = _damage.ToString();

            newPop.transform.localScale = Vector3.zero;

            newDam.myGameManager = myGameManager;

            if (_isEnemy == true) {
                newPop.transform.position = enemyManaCards.transform.position + new Vector3(0.1f, -allEnemyCardDamage.Count / 17f, -0.2f);
                allEnemyCardDamage.Add(newDam);
            }
            else {
                newPop.transform.position = playerManaCards.transform.position + new Vector3(-0.04f, (allPlayerCardDamage.Count / 17f + 0.04f), -0.2f);
                allPlayerCardDamage.Add(newDam);
            }

            newPop.transform.position = newPop.transform.position + new Vector3(UnityEngine.Random.Range(-0.01f, 0.01f), 0, 0);

            newDam.ProcessEffect();
        }
    }

    /// <summary>
    /// Casual games deal the hand and four table cards here; competitions already did so in the
    /// menu. It then hides the menu, deals the enemy's four cards, resets both counters and opens
    /// the player's turn. The tutorial starts only when the cardTutorial flag check passes and the
    /// opponent has tutorial audio.
    /// </summary>
    void BeginCardStart(bool _isComp) {
        if (_isComp == false) {
            SpawnCardHand(currentHandLimit);
            SpawnCardPlayArea(false, 4, true, "");

        }


        foreach (CardSelectionContainer _cont in allCardSelectionContainers) {
            _cont.meshObject.SetActive(false);
        }


        cardOpponentHUD.SetActive(false);
        isInCompetitionLoadingScreen = false;
        SpawnCardPlayArea(true, 4, true, "");
        playerManaCards.gameObject.SetActive(true);
        enemyManaCards.gameObject.SetActive(true);
        SetupEnemyCardString();
        canActivateCards = true;
        cardState = "playerturn";
        cardSelectorScaler = 1;

        cardSelector.SetActive(true);
        myGameManager.BreakSpellText(false);
        myGameManager.FalseEnterSpell(0f, true);

        myGameManager.myCryptMaster.HideTextLine(true);

        if (myGameManager.mySaveManager.CheckFlag("ext-null/0/cardTutorial/") == true && currentCardPlayer.allTutorialAudio.Count > 0) {
            myGameManager.mySaveManager.AddExternalFlags("cardTutorial", 0, true, "Y", true);
            isInCardTutorialMode = true;
            cardTutorialState = 0;
            myGameManager.myCryptMaster.SetTalkingClips(currentCardPlayer.allTutorialAudio[0], "", "", true, false);
        }

        myGameManager.myAudioManager.SetBattleAudio(myGameManager.myAudioManager.allCardGameBattle[UnityEngine.Random.Range(0, myGameManager.myAudioManager.allCardGameBattle.Count)], true);
        
    }
    /// <summary>
    /// Single entry and exit for the card game. With _isShow it clears old cards, makes sure the
    /// hand has enough cards, picks the opponent whose rig matches the loaded rig, and opens the
    /// menu or the game. Without it, mode flags reset and a running script jumps to cardsSucessStep
    /// or cardsFailStep according to _playersWon.
    /// </summary>
    public void ActivateCards(bool _isShow, bool _playersWon) {
        myGameManager.myAudioManager.myOrchestralVolume = 1; //in case of rap bam

        cardContainer.SetActive(_isShow);
        if (_isShow == true) {
            print("WARNING:SPAWNING CARDS!");
            playerManaCards.gameObject.SetActive(false);
            enemyManaCards.gameObject.SetActive(false);
            ClearAllCards();

            if (cardCompetition == true) {
                print("CARD MODE: COMPETITION");
            }
            else {
                print("CARD MODE: CASUAL");
            }

            //objects become cards for the game
            if (myGameManager.myInventory.myCardHand.Count < minCardCount) {
                int count = 0;
                foreach (Inventory.CollectableItem _ci in myGameManager.myInventory.ReturnInventoryScroll("cards").allCollectableItems) {
                    if (count < minCardCount) {
                        myGameManager.myInventory.myCardHand.Add(_ci.collectableDetectionName.ToLower());
                        count++;
                    }
                }
                myGameManager.myInventory.cardCalcDetails = myGameManager.myInventory.myCardHand.Count;
                myGameManager.mySaveManager.SaveGameplay(false, false);
            }
            CalculateRequiredCards();

            // The cycle-cards hint is only armed while the cardDownTutorial flag check passes;
            // Update then counts down downCardsCheck.
            downCardActivated = (myGameManager.mySaveManager.CheckFlag("ext-null/0/cardDownTutorial/"));
            downCardsCheck = 10;
            myGameManager.myToolTip.SetTooltipState("cards");

            currentHandLimit = 16;
            isWaitingToEscape = false;
            //get opponent
            if(myGameManager.myCryptMaster.currentCryptScript != null) {
                // Opponent selection runs only while a script is active; otherwise the previously
                // chosen currentCardPlayer, such as a competition pick, is kept.
                foreach(CardPlayer _play in allCardPlayers) {
                    if(_play.rigName.ToLower() == myGameManager.myCryptMaster.ingameRig.rigName.ToLower()) {
                        currentCardPlayer = _play;
                        break;
                    }
                }
            }
            if (currentCardPlayer != null) {
                print("LOADING ENEMY CARD PLAYER:" + currentCardPlayer.cardPlayerName);
                StartOpeningCardScreen();
            }
            else {
                print("ERROR: CANNOT FIND CARD PLAYER!");
                Debug.Break();
                ActivateCards(false, false);
            }
        }
        else {
            isInCardTutorialMode = false;
            cardCompetition = true; // fix for the end thingz
            //end card script


            if (myGameManager.myCryptMaster.currentCryptScript != null) {
                int count = 0;
                myGameManager.myAudioManager.currentOrchestralMusic = -1; // so the overworld audio refreshes properly

                // Win path: jump to the success step, play the win sting, tear the game down and
                // hand control back to the script.
                if (_playersWon == true) {
                    foreach (CryptmasterScript.EventStep _eStep in myGameManager.myCryptMaster.currentCryptScript.allEventSteps) {
                        if (_eStep.stepName.ToLower() == myGameManager.myCryptMaster.currentCryptScript.cardsSucessStep.ToLower()) {
                            myGameManager.myCryptMaster.currentCryptScriptStep = count;
                            if(hasSetCompetitionDisplay == true) {
                                myGameManager.myAudioManager.PlayGenericAudio(allCardEndStings[1]);
                            }
                            else {
                                myGameManager.myAudioManager.PlayGenericAudio(allCardEndStings[0]);
                            }
                            hasSetCompetitionDisplay = false;
                            print("EXIT CARDS SUCESS!");
                            canActivateCards = false;
                            isInCompetitionLoadingScreen = false;
                            isCarding = false;
                            isActive = false;
                            cardSelectorScaler = 0;
                            ClearAllCards();
                            EndCardLoops();
                            myGameManager.myCryptMaster.ProcessScript(myGameManager.myCryptMaster.currentCryptScript, false, false);

                            myGameManager.HideCharacterBars(false);
                            myGameManager.myMenuManager.ShowBottomBar(false);
                            myGameManager.myToolTip.HideAll(true);
                            break;
                        }
                        count++;
                    }
                }

                else {
                    // Loss path: same teardown but jumps to the fail step, hides the competition
                    // counter and plays the loss sting.
                    foreach (CryptmasterScript.EventStep _eStep in myGameManager.myCryptMaster.currentCryptScript.allEventSteps) {
                        if (_eStep.stepName.ToLower() == myGameManager.myCryptMaster.currentCryptScript.cardsFailStep.ToLower()) {
                            myGameManager.myCryptMaster.currentCryptScriptStep = count;
                            print("EXIT CARDS SUCESS!");
                            canActivateCards = false;
                            isInCompetitionLoadingScreen = false;
                            isCarding = false;
                            isActive = false;
                            cardSelectorScaler = 0;
                            ClearAllCards();
                            EndCardLoops();
                            cardOpponentHUD.SetActive(false);
                            myGameManager.myCryptMaster.ProcessScript(myGameManager.myCryptMaster.currentCryptScript, false, false);
                            myGameManager.myAudioManager.PlayGenericAudio(allCardEndStings[2]);
                            hasSetCompetitionDisplay = false;

                            myGameManager.HideCharacterBars(false);
                            myGameManager.myMenuManager.ShowBottomBar(false);
                            myGameManager.myToolTip.HideAll(true);
                            break;
                        }
                        count++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Destroys every hand, table and completed card and hides both counters; the objects are
    /// gathered before the lists are cleared.
    /// </summary>
    void ClearAllCards() {

        List<GameObject> allClear = new List<GameObject>();
        foreach (CollectableCard card in allCompletedCards) {
            allClear.Add(card.gameObject);
        }

        foreach (CollectableCard card in allTableCards) {
            allClear.Add(card.gameObject);
        }

        foreach (CollectableCard card in allTableCardsEnemy) {
            allClear.Add(card.gameObject);
        }

        foreach (CollectableCard card in allHandCards) {
            allClear.Add(card.gameObject);
        }

        allCompletedCards.Clear();
        allTableCards.Clear();
        allTableCardsEnemy.Clear();
        allHandCards.Clear();

        foreach (GameObject g in allClear) {
            Destroy(g);
        }

        playerManaCards.gameObject.SetActive(false);
        enemyManaCards.gameObject.SetActive(false);
    }

    //this function finds a random word from the dictionary and discards mon cards until the player hand has the necessary letters to solve the calc
    //also sets up the enemy HP
    void SetupEnemyCardString() {
        // Stores a random dictionary word as enemyTargetTableString and resets both counters to
        // defaultCardHealth, refreshing their displays with a zero update.
        currentEnemyTableString = "";
        enemyTargetTableString = myGameManager.myWordDictionary.allDictionary[UnityEngine.Random.Range(0, myGameManager.myWordDictionary.allDictionary.Count)];

        playerManaCards.myCount = defaultCardHealth;
        enemyManaCards.myCount = defaultCardHealth;

        playerManaCards.UpdateCounter(0);
        enemyManaCards.UpdateCounter(0);
    }

    /// <summary>
    /// Enemy turn. After 1 s it makes one pass, or two when the secondLetterChance roll succeeds,
    /// and each pass succeeds on a skillChance roll. A pass takes the first unlit letter of the
    /// last enemy card that still has one and lights every matching unlit letter across the enemy
    /// cards, each with a damage/baseAttack hit on the player. Completed cards then load a
    /// replacement or fire their end effect.
    /// </summary>
    IEnumerator DelayedEnemyTurn() {
        if(isInCompetitionLoadingScreen == true) {
            yield break;
        }
        else {
            isEnemyCarding = true;

            if(isCarding == true) {
                myGameManager.myCryptMaster.isLookingAtCards = true;
            } 
            if (isInCardTutorialMode == true) {
                if (cardTutorialState == 0) {
                    cardTutorialState++;
                    myGameManager.myCryptMaster.SetTalkingClips(currentCardPlayer.allTutorialAudio[1], "", "", true, false);
                }
                //keep tutorial going til the end
                else {
                    isInCardTutorialMode = false;
                }
            }
            yield return new WaitForSeconds(1f);
            if (isCarding == true && isWaitingToEscape == false && currentCardPlayer != null) {


                myGameManager.myCryptMaster.isLookingAtCards = false;

                SetupCardSwapEnemy(1f);
                List<CollectableCard> enemWaitingCards = new List<CollectableCard>();

                int runAmount = 1;
                if (UnityEngine.Random.Range(0, 100) < currentCardPlayer.secondLetterChance) {
                    runAmount = 2;
                }

                for (int q = 0; q < runAmount; q++) {
                    if (UnityEngine.Random.Range(0, 100) < currentCardPlayer.skillChance) {
                        //enemy timeout

                        if (isCarding == true && isWaitingToEscape == false) {
                            CollectableCard tb = allTableCardsEnemy[UnityEngine.Random.Range(0, allTableCardsEnemy.Count)];
                            string calString = "";

                            foreach(CollectableCard card in allTableCardsEnemy) {
                                int count = 0;
                                foreach (bool _on in card.allMonsterNameActivations) {
                                    if(_on == false) {
                                        calString = card.allTMPMonsterLetters[count].text;
                                        break;
                                    }
                                    count++;
                                }
                            }

                            bool hasPlayedAudio = false;

                            foreach (CollectableCard _tb in allTableCardsEnemy) {
                                if (_tb.hasCompleted == false) {
                                    int xPos = 0;
                                    string _monsterName = _tb.monsterName;
                                    for (int i = 0; i < _monsterName.Length; i++) {
                                        // Letters match case-insensitively and every unlit copy
                                        // lights, so "a" lights both A's in "ALARM".
                                        if (_monsterName[i].ToString().ToLower() == calString.ToString().ToLower() && _tb.allMonsterNameActivations[xPos] == false) {
                                            _tb.allTMPMonsterLetters[xPos].color = Color.white;
                                            _tb.allMonsterNameActivations[xPos] = true;
                                            _tb.allTMPMonsterLetters[xPos].transform.localScale = Vector3.one * 1.2f;
                                            string _baseActivation = "damage/" + _tb.baseAttack;
                                            // Each lit letter schedules a hit on the player equal
                                            // to the card's baseAttack after 0.6 s, plus a pulse.
                                            StartCoroutine(ActivateCard(_baseActivation, _tb, false, 0.6f, false));
                                            StartCoroutine(PulseMonsterCard(_tb, 1f, true));
                                            if(UnityEngine.Random.Range(0, 100) < currentCardPlayer.quipChance) {
                                                if(hasPlayedAudio == false && isInCardTutorialMode == false) {
                                                    AudioClip anim = myGameManager.myAudioManager.ReturnPoolAudio(currentCardPlayer.attackPool);
                                                    if (anim) {
                                                        myGameManager.myCryptMaster.SetTalkingClips(anim.name, "", "", true, false);
                                                        hasPlayedAudio = true;
                                                    }
                                                }
                                            }
                                            
                                            // Waits for the quick-swap timer or an Enter press
                                            // before the next letter.
                                            while (CardQuickSwapEnemy() == false) {
                                                yield return null;
                                            }

                                        }
                                        xPos++;
                                    }
                                }
                            }

                        }
                        yield return new WaitForSeconds(0.4f);

                        while (CardQuickSwapEnemy() == false) {
                            yield return null;
                        }


                    }
                    
                }



                List<CollectableCard> allComplete = new List<CollectableCard>();
                foreach(CollectableCard _tb in allTableCardsEnemy) {
                    // A card completes when none of its letters is unlit; each completion pauses
                    // 0.6 s.
                    if (_tb.hasCompleted == false && !_tb.allMonsterNameActivations.Contains(false)) {
                        allCompletedCards.Add(_tb);
                        allComplete.Add(_tb);
                        yield return new WaitForSeconds(0.6f);
                    }
                }

                foreach (CollectableCard _tb in allComplete) {
                    // Load-monster cards are collected and spawned together below; other completed
                    // cards fire their end effect now.
                    bool doesLoad = CalculateNewCards(_tb, enemWaitingCards);
                    if (doesLoad == false) {
                        StartCoroutine(ActivateCard(_tb.endActivationString, _tb, false, 0f, true));
                        _tb.gameObject.SetActive(false);
                    }
                    _tb.hasCompleted = true;
                }

                yield return new WaitForSeconds(0.1f);
                LoadMonsterCardsDelayed(enemWaitingCards,false);
                yield return new WaitForSeconds(0.1f);

                cardSelectorScaler = 1;
                canActivateCards = true;
                cardState = "playerturn";

                if(playerManaCards.myCount > 0 && enemyManaCards.myCount > 0) {
                    myGameManager.myAudioManager.PlayPoolAudio("cardNewLetterPool");
                }
            }

            isEnemyCarding = false;
            cardSelector.SetActive(true);

            // Defeat check after the turn: the player's counter is tested first, so if both reach
            // zero the player loses.
            if (playerManaCards.myCount <= 0) {
                ActivateCards(false, false);
            }
            else if (enemyManaCards.myCount <= 0) {
                ActivateCards(false, true);
            }

            if (isWaitingToEscape == true) {
                ActivateCards(false, false);
                isWaitingToEscape = false;
            }
        }
    }

    /// <summary>
    /// Fires each listed card's end effect at once (loadmonster spawns the replacement) and hides
    /// the card.
    /// </summary>
    void LoadMonsterCardsDelayed(List<CollectableCard> _targList, bool _isPlayer) {
        foreach (CollectableCard _tb in _targList) {
            StartCoroutine(ActivateCard(_tb.endActivationString, _tb, _isPlayer, 0f, true));
            _tb.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Cycles the whole hand: each card fades and gets a new random letter after 1 s through
    /// DestroyCard, highlight and wildcard marks are dropped, and the turn passes to
    /// EndTableEvents. _doesForce allows this outside the player's input window.
    /// </summary>
    public void ReloadAllCards(bool _doesForce) {

        if (canActivateCards == true || _doesForce == true) {
            foreach (CollectableCard _hand in allHandCards) {
                DestroyCard(_hand);

                _hand.isHighlighted = false;
                _hand.isWildCard = false;
                _hand.isDeactivated = true;
            }
            myGameManager.myAudioManager.PlayPoolAudio("cardNewLetterPool");

            canActivateCards = false;
            cardSelectorScaler = 0;

            StartCoroutine(EndTableEvents());
        }

    }

    /// <summary>
    /// Gives every hand card a new random letter from tempCardStrings and halves its scale.
    /// </summary>
    void RandomiseCards() {
        foreach (CollectableCard _hand in allHandCards) {
            _hand.myCardString = tempCardStrings[UnityEngine.Random.Range(0, tempCardStrings.Count)].ToUpper();
            _hand.cardText.text = _hand.myCardString.ToUpper();
            _hand.transform.localScale = (_hand.transform.localScale) / 2;
        }
        myGameManager.myAudioManager.PlayPoolAudio("cardNewLetterPool");
        cardSelectorScaler = 0;
    }
    /// <summary>
    /// Reports distance to the target piece as a ping volume of (500 − distance clamped to 0–500) /
    /// 500, so 125 units away gives 0.75 and 500 or more gives 0. Reaching the piece reports found
    /// with volume 1 once; after that the method does nothing.
    /// </summary>
    public void CheckMarcoPolo() {
       if(targPoloPiece && hasFoundPolo == false) {
            if (targPoloPiece == myGameManager.myCurrentMapPiece) {
                hasFoundPolo = true;
            }

            if(hasFoundPolo == false) {
                float dist = Vector3.Distance(targPoloPiece.transform.position, myGameManager.partySubController.transform.position);
                float pingVol = (500f - Mathf.Clamp(dist, 0.0f, 500f)) / 500f;
                myGameManager.myCryptMaster.StartMarcoPolo(hasFoundPolo, pingVol);
            }
            else {
                myGameManager.myCryptMaster.StartMarcoPolo(hasFoundPolo, 1);
            }
        }
    }

    /// <summary>
    /// Collects the upper-case letter of every unlit slot across the player's table cards,
    /// completed or not. doesNeedLetters is set when no hand card's letter is among them, so the
    /// next dealt card can supply one.
    /// </summary>
    void CalculateRequiredCards() {
        allNeededLetters.Clear();

        foreach (CollectableCard _tb in allTableCards) {
            int xPos = 0;
            string _monsterName = _tb.monsterName;
            for (int i = 0; i < _monsterName.Length; i++) {
                char c = _monsterName[i];
                if (_tb.allMonsterNameActivations[xPos] == false) {
                    allNeededLetters.Add(c.ToString().ToUpper());
                }
                xPos++;
            }
        }


        bool canMatch = false;

        foreach (CollectableCard _tb in allHandCards) {
            if (allNeededLetters.Contains(_tb.myCardString.ToUpper())) {
                canMatch = true;
                break;
            }
        }

        if (canMatch == false) {
            doesNeedLetters = true;
        }
        else {
            doesNeedLetters = false;
        }
    }

    /// <summary>
    /// Player's play, accepted only during the input window of an active card game.
    /// </summary>
    public void AddCardToTable() {
        if(canActivateCards == true && isCarding == true) {
            StartCoroutine(AddCardToTableDelayed());
        }
    }

    /// <summary>
    /// Combines the selected pair (indexes current−1 and current) into a two-letter string and
    /// lights matching letters on the player's open table cards, each with a damage/baseAttack hit
    /// on the enemy. Full cards then complete, two replacements are drawn for the played pair,
    /// wildcards are re-rolled, and the game either ends or moves on to EndTableEvents.
    /// </summary>
    IEnumerator AddCardToTableDelayed() {

        cardState = "playerturnplacement";
        isEnemyCarding = false;
        if(isInCompetitionLoadingScreen == true) {
            yield break;
        }
        else {
            isDeployingCards = true;
            bool doesActivate = false;
            CollectableCard card1 = null;
            CollectableCard card2 = null;
            myGameManager.myAudioManager.PlayPoolOrGeneric("cardsPullTogetherPool");

            //only add cards if there are two present.
            if (allHandCards.Count > 1 && allHandCards[currentSelectedCard] != null) {
                card2 = allHandCards[currentSelectedCard];
                if (card2) {

                    card1 = allHandCards[currentSelectedCard - 1];
                    if (card1 && card2.isPlaceable == true && card1.isPlaceable == true) {
                        doesActivate = true;
                    }
                }
            }

            if (doesActivate == true && card1 && card2 && isWaitingToEscape == false) {
                canActivateCards = false;
                string combString = card1.myCardString + card2.myCardString;
                bool hasPlayedEnemy = false;

                List<CollectableCard> waitingCards = new List<CollectableCard>();

                SetupCardSwap(1f);

                foreach (CollectableCard _tb in allTableCards) {
                    if (isCarding == true && isWaitingToEscape == false) { //check break conditions
                        foreach (char c in combString) {
                            if (_tb.hasCompleted == false && isCarding == true) {
                                int xPos = 0;
                                string _monsterName = _tb.monsterName;
                                for (int i = 0; i < _monsterName.Length; i++) {
                                    if (_monsterName[i].ToString().ToLower() == c.ToString().ToLower() && isCarding == true) {

                                        _tb.allTMPMonsterLetters[xPos].color = Color.white;
                                        _tb.allMonsterNameActivations[xPos] = true;
                                        _tb.allTMPMonsterLetters[xPos].transform.localScale = Vector3.one * 1.2f;
                                        string _baseActivation = "damage/" + _tb.baseAttack;
                                        StartCoroutine(ActivateCard(_baseActivation, _tb, true, 0.4f, false));
                                        StartCoroutine(PulseMonsterCard(_tb, 0.8f, true));
                                        myGameManager.myAudioManager.PlayPoolOrGeneric("vkjoyclickpool");
                                        SoftResetCardSwap(1f);

                                        // Waits for the timer or an Enter press before the next
                                        // letter and before the opponent's reaction roll.
                                        while (CardQuickSwap() == false) {
                                            yield return null;
                                        }
                                        //reactions time

                                        if (UnityEngine.Random.Range(0, 100) < (currentCardPlayer.quipChance / 1.5f) && isInCardTutorialMode == false) {
                                            if (hasPlayedEnemy == false) {
                                                AudioClip anim = myGameManager.myAudioManager.ReturnPoolAudio(currentCardPlayer.beingAttackedPool);
                                                if (anim) {
                                                    myGameManager.myCryptMaster.SetTalkingClips(anim.name, "", "", true, false);
                                                }
                                                hasPlayedEnemy = true;
                                            }
                                        }

                                    }
                                    xPos++;
                                }
                            }
                        }
                    }
                }
                cardSelector.SetActive(false);
                foreach (CollectableCard _tb in allTableCards) {
                    // Completion: raise the card, wait, pulse it in attack style when its end
                    // effect is damage, then either queue it for a monster load or fire its end
                    // effect now, and mark it completed.
                    if (_tb.hasCompleted == false && !_tb.allMonsterNameActivations.Contains(false)) {

                        print("COMPLETION sucess");
                        yield return new WaitForSeconds(0.5f);
                        myGameManager.myAudioManager.PlayPoolOrGeneric("cardsPullTogetherPool");
                        _tb.isRaised = true;

                        char[] delimiterChars = { '/' };
                        string[] ProcessedSubEventNames = _tb.endActivationString.ToString().Split(delimiterChars);
                        yield return new WaitForSeconds(1.5f);
                        if (ProcessedSubEventNames[0] == "damage") {
                            StartCoroutine(PulseMonsterCard(_tb, 0.5f, true));
                        }
                        else {
                            StartCoroutine(PulseMonsterCard(_tb, 0.5f, false));
                        }
                        SoftResetCardSwap(0.5f);
                        while (CardQuickSwap() == false) {
                            yield return null;
                        }
                        if (CalculateNewCards(_tb, waitingCards) == false) {
                            prevDiscardedMonster = _tb.monsterName;
                            StartCoroutine(ActivateCard(_tb.endActivationString, _tb, true, 0f, true));
                            myGameManager.myAudioManager.PlayPoolOrGeneric("vkjoyconfirmpool");
                        }
 
                        while (CardQuickSwap() == false) {
                            yield return null;
                        }
                        _tb.hasCompleted = true;
                        _tb.isRaised = false;
                        allCompletedCards.Add(_tb);
                    }
                }

                // The state set here lets Update honour an escape request during the rest of the
                // sequence.
                cardState = "playerturnplacementend";
                yield return new WaitForSeconds(0.1f);
                LoadMonsterCardsDelayed(waitingCards, true);
                yield return new WaitForSeconds(0.1f);
                ReloadCard(card1);
                ReloadCard(card2);
                cardSelectorScaler = 0;

                yield return new WaitForSeconds(0.3f);


                // Chooses at random whether the needed-letter check runs before the left or the
                // right replacement, so a needed letter lands on either side with equal odds.
                int calcCount = UnityEngine.Random.Range(0, 100);
                if (calcCount < 50) {
                    CalculateRequiredCards();
                }
                SpawnCard(true);
                if (calcCount >= 50) {
                    CalculateRequiredCards();
                }
                SpawnCard(false);

                SwapWildCards();


                isDeployingCards = false;

                // The game ends here if either counter has run out; otherwise the turn moves on.
                if (playerManaCards.myCount <= 0) {
                    ActivateCards(false, false);
                }
                else if (enemyManaCards.myCount <= 0) {
                    ActivateCards(false, true);
                }
                else {
                    StartCoroutine(EndTableEvents());
                }

            }

            if (isWaitingToEscape == true) {
                ActivateCards(false, false);
                isWaitingToEscape = false;
            }

        }
    }

    //start up the key modifier to quickly swap cards

    void SetupCardSwapEnemy(float _setupStartTime) {
        // Starts a timed wait of _setupStartTime seconds, with Enter ignored for the first 0.2 s.
        cardSwapCooldown = 0.2f;
        cardQuickSwapEnter = false;
        cardSwapCount = _setupStartTime;
    }

    /// <summary>
    /// Polled once per frame while waiting; returns true when time runs out or Enter has been
    /// pressed. It leaves cardQuickSwapEnter set, so after one press every later enemy wait in the
    /// turn ends at once.
    /// </summary>
    bool CardQuickSwapEnemy() {
        bool isEnded = false;
        cardSwapCount -= Time.deltaTime;
        cardSwapCooldown -= Time.deltaTime;

        if (cardSwapCooldown < 0) {

            if (myGameManager.myControlManager.EnterSingle("cardcompetition")) {
                cardQuickSwapEnter = true;
            }
            if (myGameManager.myControlManager.Enter("cardcompetition")) {
                cardQuickSwapEnter = true;
            }
        }

        if (cardQuickSwapEnter == true) {
            cardSwapCooldown = 1f;
            isEnded = true;
        }

        if (cardSwapCount <= 0) {
            isEnded = true;
        }

        return isEnded;
    }

    /// <summary>
    /// Same start as SetupCardSwapEnemy, used for the player's play.
    /// </summary>
    void SetupCardSwap(float _setupStartTime) {
        cardSwapCooldown = 0.2f;
        cardQuickSwapEnter = false;
        cardSwapCount = _setupStartTime;
    }

    /// <summary>
    /// Restarts only the time budget, keeping the cooldown and any pending press.
    /// </summary>
    void SoftResetCardSwap(float _setupStartTime) {
        cardSwapCount = _setupStartTime;
    }

    /// <summary>
    /// Like CardQuickSwapEnemy, but an accepted press is consumed, so each press skips one wait and
    /// the next press needs 1 s of cooldown.
    /// </summary>
    bool CardQuickSwap() {

        bool isEnded = false;
        cardSwapCount -= Time.deltaTime;
        cardSwapCooldown -= Time.deltaTime;

        if (cardSwapCooldown < 0f) {
            if (myGameManager.myControlManager.EnterSingle("cardcompetition")) {
                cardQuickSwapEnter = true;
            }
            if (myGameManager.myControlManager.Enter("cardcompetition")) {
                cardQuickSwapEnter = true;
            }
        }

        if (cardQuickSwapEnter == true) {
            cardQuickSwapEnter = false;
            cardSwapCooldown = 1f;
            isEnded = true;
        }

        if (cardSwapCount <= 0) {
            isEnded = true;
        }


        return isEnded;
    }

    /// <summary>
    /// Returns true and adds the card to _dumplist when its end effect starts with "loadmonster",
    /// so callers hold that effect back until all completions are done.
    /// </summary>
    bool CalculateNewCards(CollectableCard _tb, List<CollectableCard> _dumplist) {
        bool ret = false;

        char[] delimiterChars = { '/' };
        string[] ProcessedSubEventNames = _tb.endActivationString.ToString().Split(delimiterChars);

        if (ProcessedSubEventNames[0] == "loadmonster") {
            ret = true;
            _dumplist.Add(_tb);
        }

        return ret;
    }

    /// <summary>
    /// Between turns: ends the game if a counter is at zero; otherwise each newly completed player
    /// card gets one replacement table card (1 s before and after), the enemy is topped up while
    /// fewer than four of its cards are open, and the enemy turn starts.
    /// </summary>
    IEnumerator EndTableEvents() {

        if (playerManaCards.myCount <= 0) {
            ActivateCards(false, false);
        }
        else if (enemyManaCards.myCount <= 0) {
            ActivateCards(false, true);
        }
        else {

            List<CollectableCard> _tempList = new List<CollectableCard>();

            foreach (CollectableCard _tb in allTableCards) {
                if (_tb.hasCompleted == true) {
                    _tempList.Add(_tb);
                }
            }

            foreach (CollectableCard _tb in _tempList) {
                if (_tb.hasProcessedCompletion == false) {

                    _tb.hasProcessedCompletion = true;
                    _tb.gameObject.SetActive(false);
                    _tb.isRaised = true;
                    yield return new WaitForSeconds(1f);

                    //add in cards to add to the quote
                    List<string> _availCards = new List<string>();  //creates a list of available cards based on the players inventory

                    if(myGameManager.myInventory.myCardHand.Count >= minCardCount) {
                        foreach (MonsterCards _mon in allMonsterCards) {
                            foreach (string _strs in myGameManager.myInventory.myCardHand) {
                                if (_strs.ToLower() == _mon.detectionName.ToLower()) {
                                    _availCards.Add(_mon.detectionName);
                                }
                            }
                        }
                    }
                    else {
                        foreach (MonsterCards _mon in allMonsterCards) {
                            foreach (string _strs in myGameManager.myInventory.defaultCardHand) {
                                if (_strs.ToLower() == _mon.detectionName.ToLower()) {
                                    _availCards.Add(_mon.detectionName);
                                }
                            }
                        }
                    }

                    // One replacement table card per completed card, drawn from the player's deck.
                    SpawnCardPlayArea(false, 1, false, "");

                    myGameManager.myAudioManager.PlayPoolAudio("cardNewLetterPool");
                    yield return new WaitForSeconds(1f);
                }
            }

            int enemyCards = 0;
            foreach (CollectableCard _tb in allTableCardsEnemy) {
                if (_tb.hasCompleted == false) {
                    enemyCards++;
                }
            }
            // The enemy gains one card per turn while fewer than four of its cards are open.
            if (enemyCards < 4) {
                SpawnCardPlayArea(true, 1, false, "");
            }

            yield return new WaitForSeconds(0.5f);

            // The enemy turn only starts while the game is running and no escape is pending.
            if (isCarding == true && isWaitingToEscape == false) {
                UpdateCardPositions();
                StartCoroutine(DelayedEnemyTurn());
            }
        }
    }

    /// <summary>
    /// Short hit animation scaled by _speed: grow to 1.15 for 0.3 s, settle, nudge up 0.1 for an
    /// attacking card with attack above zero (otherwise down), and return, 0.65 × _speed seconds in
    /// all. An enemy card is visible in the row only for this time.
    /// </summary>
    IEnumerator PulseMonsterCard(CollectableCard c, float _speed, bool _doesAttack) {
        //flash out
        c.isEnemyCardVisible = true;
        c.cardUpscaler = 1.15f;
        yield return new WaitForSeconds((0.3f * _speed));
        c.cardUpscaler = 1f;

        yield return new WaitForSeconds((0.1f * _speed));

        if (_doesAttack == true && c.baseAttack > 0) {
            c.attackOffset = 0.1f;
        }
        else {
            c.attackOffset = -0.1f;
        }

        c.isMonsterActivating = true;
        yield return new WaitForSeconds((0.15f * _speed));
        c.attackOffset = 0f;
        yield return new WaitForSeconds((0.1f * _speed));
        c.isEnemyCardVisible = false;
        c.isMonsterActivating = false;
    }

    /// <summary>
    /// Uses the selected card's costBonus. With more than 10 cards in hand it first removes that
    /// many from the left; then, if the selected card is still placeable, it optionally removes it
    /// and deals costBonus new cards on the right, or one when _doesSpawnMultiple is false.
    /// </summary>
    public void SpawnAdditionalCards(bool _doesDestroy, bool _doesSpawnMultiple) {
        //spawns more cards
        if (allHandCards[currentSelectedCard]) {
            CollectableCard curCard = allHandCards[currentSelectedCard];
            int _additionalCards = curCard.costBonus;
            if (allHandCards.Count > 10) {
                for (int a = 0; a < _additionalCards; a++) {
                    if (allHandCards[0]) {
                        CollectableCard c = allHandCards[0];
                        ReloadCard(c);
                    }
                }
            }

            if (_doesSpawnMultiple == false) {
                _additionalCards = 1;
            }

            if (curCard) {
                if (curCard.isPlaceable == true) {
                    if (_doesDestroy == true) {
                        ReloadCard(curCard);
                    }
                    for (int a = 0; a < _additionalCards; a++) {
                        SpawnCard(false);
                    }
                }
            }
        }

        UpdateCardPositions();
    }

    /// <summary>
    /// Deals _spawnCount cards at the right end, lays them out and re-rolls the wildcard letters.
    /// </summary>
    void SpawnCardHand(int _spawnCount) {

        for (int i = 0; i < _spawnCount; i++) {
            SpawnCard(false);
        }
        UpdateCardPositions();

        SwapWildCards();
    }

    /// <summary>
    /// Runs every card frame. It clamps the selection to 1..count−1 and eases each placeable hand
    /// card toward a row centred on world x 0 with 0.08 spacing (four cards sit at −0.12, −0.04,
    /// 0.04, 0.12). During the player's window the selected pair is enlarged and highlighted and
    /// the selector bones move onto it.
    /// </summary>
    void UpdateCardPositions() {

        if (currentSelectedCard > (allHandCards.Count - 1)) {
            currentSelectedCard = (allHandCards.Count - 1);
        }

        if (currentSelectedCard < 1) {
            currentSelectedCard = 1;
        }

        if (allHandCards.Count > 0) {
            float zAmount = 0.08f;
            int cardCount = 0;
            foreach (CollectableCard cCard in allHandCards) {
                if (cCard) {
                    //move cards into place
                    if (cCard.isPlaceable == true && cCard.isRaised == false) {
                        cCard.transform.position = Vector3.Lerp(cCard.transform.position, new Vector3((cardCount * zAmount) - (allHandCards.Count * zAmount) / 2 + zAmount / 2, cCard.transform.position.y, cCard.transform.position.z), Time.deltaTime * 11f);
                        cCard.transform.rotation = cardHandNode.transform.rotation * Quaternion.Euler(new Vector3(0, 0, 0));
                    }

                    //move selecters and adjust cards to be attached.
                    if (canActivateCards == true) {
                        if (cardCount == currentSelectedCard || cardCount == currentSelectedCard - 1) {
                            cCard.targetScale = Vector3.one * 0.028f;
                            cCard.isHighlighted = true;


                            if (cardCount == currentSelectedCard) {
                                cardSelectorLeftBone.transform.position = cCard.transform.position;
                            }
                            if (cardCount == currentSelectedCard - 1) {
                                cardSelectorRightBone.transform.position = cCard.transform.position;
                            }
                        }
                        else {
                            cCard.targetScale = Vector3.one * 0.024f;
                            cCard.isHighlighted = false;
                        }

                        // A defeated player is also caught here, and the game exits partway
                        // through the layout.
                        if (playerManaCards.myCount <= 0) {
                            ActivateCards(false, false);
                            return;
                        }
                    }
                    else {
                        cCard.targetScale = Vector3.one * 0.024f;
                    }
                }
                cardCount++;
            }
        }
    }

    /// <summary>
    /// Counts hand cards that are flagged as wildcards or still show an active "?".
    /// </summary>
    int ReturnWildcardCount() {
        int ret = 0;
        foreach (CollectableCard _c in allHandCards) {
            if ((_c.myCardString == "?" && _c.isDeactivated == false) || _c.isWildCard == true) {
                ret++;
            }
        }

        return ret;
    }

    /// <summary>
    /// Deals one hand card at the left or right end, starting 5 units off that side so it slides
    /// in. Letter priority: a queued forced letter, a needed letter while doesNeedLetters is set, a
    /// wildcard on a wildcardChance roll while fewer than four are held, else a random
    /// tempCardStrings entry.
    /// </summary>
    void SpawnCard(bool _isLeft) {
        int cardCount = allHandCards.Count;
        GameObject newCard = Instantiate(cardGamePrefab.gameObject);
        CollectableCard newCol = newCard.GetComponent<CollectableCard>();

        newCard.transform.parent = cardHandNode.transform;
        newCard.transform.localScale = Vector3.one * 0.04f;

        if (_isLeft == true) {
            allHandCards.Insert(0, newCol);
            newCard.transform.position = cardHandNode.transform.position + new Vector3(-5f, 0f, 0f);
        }
        else {
            allHandCards.Add(newCol);
            newCard.transform.position = cardHandNode.transform.position + new Vector3(5f, 0f, 0f);
        }
        newCol.baseRot = transform.localEulerAngles;
        newCol.basePos = transform.position;

        if (forceLeftAZ == "?" & _isLeft == true) {
            newCol.myCardString = "?";
            forceLeftAZ = "";
        }

        if (forceRightAZ == "?" && _isLeft == false) {
            newCol.myCardString = "?";
            forceRightAZ = "";
        }

        if (forceLeftAZ != "" || forceRightAZ != "") {
            if (_isLeft == true) {
                newCol.myCardString = forceLeftAZ.ToUpper();
                forceLeftAZ = "";
            }
            else {
                newCol.myCardString = forceRightAZ.ToUpper();
                forceRightAZ = "";
            }

        }
        else if (doesNeedLetters == true && allNeededLetters.Count > 0) {
            newCol.myCardString = allNeededLetters[UnityEngine.Random.Range(0, allNeededLetters.Count)].ToUpper();
            doesNeedLetters = false;
        }
        else if (UnityEngine.Random.Range(0, 100) < wildcardChance && ReturnWildcardCount() < 4) {
            newCol.myCardString = "?";
        }
        else {
            newCol.myCardString = tempCardStrings[UnityEngine.Random.Range(0, tempCardStrings.Count)].ToUpper();
        }



        // A "?" result becomes a wildcard: wild backing, white text, and a random letter behind
        // it.
        if (newCol.myCardString.ToUpper() == "?") {
            newCol.isWildCard = true;
            newCol.wildCardBacking.SetActive(true);
            newCol.standardBacking.SetActive(false);
            newCol.cardText.color = Color.white;

            newCol.myCardString = tempCardStrings[UnityEngine.Random.Range(0, tempCardStrings.Count)].ToUpper();
        }
        else {
            newCol.isWildCard = false;
            newCol.wildCardBacking.SetActive(false);
            newCol.standardBacking.SetActive(true);
            newCol.cardText.color = Color.black;
        }
        newCol.cardText.text = newCol.myCardString;
        newCol.costBonus = 1;

        if (newCol.costBonus == 0) {
            newCol.costText.text = "-";
        }
        else {
            newCol.costText.text = newCol.costBonus.ToString();
        }

        newCol.isInHand = true;
        newCol.isPlaceable = true;
    }

    /// <summary>
    /// Deals _spawnCount monster cards to the table. The pool is one named card, the opponent's
    /// deck, or the player's owned cards not already open on the table. A pool that is too small
    /// falls back to random owned cards and then to the first entries of allMonsterCards. Each pick
    /// leaves the pool and gets a grey letter per character of its translated name.
    /// </summary>
    void SpawnCardPlayArea(bool _isEnemy, int _spawnCount, bool _isFirstSpawn, string _optionalCardName) {

        float zAmount = 0.35f;
        float yAmount = 0.32f;
        int cardCount = 0;
        int cardAreaCount = 0;
        float defaultScaler = 0;
        int playerMaxHandlimit = 7;

        if (_isEnemy == false) {
            int dumCount = 0;
            foreach(CollectableCard card in allTableCards) {
                if (card.hasCompleted == false) {
                    dumCount++;
                }
            }

            // More than seven open player cards refuses the deal; completed cards do not count.
            if (dumCount > playerMaxHandlimit) {
                print("max hand count exceeded!");
                return;
            }
        }

        List<MonsterCards> availableCards = new List<MonsterCards>();

        if (_optionalCardName != "" && _isEnemy == false) {  //as long as an optional card is etc, search for that card name
            foreach(MonsterCards _mon in allMonsterCards) {
                if (_optionalCardName == _mon.detectionName.ToLower()) {
                    availableCards.Add(_mon);
                }
            }
        }
        else {


            if (_isEnemy == true) {  //if this is the enemy, get the cards from the custom enemy list
                foreach (CardPlayer _cards in allCardPlayers) {
                    if (_cards == currentCardPlayer) {

                        foreach (MonsterCards _mon in allMonsterCards) {
                            foreach (string _strs in _cards.allCardNames) {
                                if (_strs.ToLower() == _mon.detectionName.ToLower()) {
                                    availableCards.Add(_mon);
                                }
                            }
                        }
                    }
                }
            }
            else {  //if this is the player, use the players known list info
                foreach (MonsterCards _mon in allMonsterCards) {
                    foreach (string _strs in myGameManager.myInventory.myCardHand) {
                        if (_strs.ToLower() == _mon.detectionName.ToLower()) {
                            bool canAdd = true;
                            foreach (CollectableCard _tb in allTableCards) {
                                if (_tb.monsterName == _mon.translatedName && _tb.hasCompleted == false) {
                                    canAdd = false;
                                    break;
                                }
                            }

                            if (canAdd == true) {
                                availableCards.Add(_mon);
                            }
                        }
                    }
                }
            }


            //fall bback cards.
            if (availableCards.Count < _spawnCount) {
                availableCards.Clear();
                print("WARNING: CANNOT FIND " + _spawnCount + " CARDS, SPAWNING BASE CARDS!");
                int backupCount = 0;
                if (myGameManager.myInventory.myCardHand.Count > 0) {
                    List<string> tempAvailableCards = new List<string>();
                    foreach (string _strs in myGameManager.myInventory.myCardHand) {
                        tempAvailableCards.Add(_strs);
                    }

                    for (int q = 0; q < _spawnCount; q++) {
                        int multChosenCard = UnityEngine.Random.Range(0, tempAvailableCards.Count);
                        if (multChosenCard >= tempAvailableCards.Count) {
                            ActivateCards(false, false);
                            print("WARNING: Ending cards due to card hand error!");
                        }
                        else {
                            string chosenCard = tempAvailableCards[multChosenCard];
                            tempAvailableCards.Remove(chosenCard);

                            if (chosenCard != "") {
                                foreach (MonsterCards _mon in allMonsterCards) {
                                    if (chosenCard.ToLower() == _mon.detectionName.ToLower() && availableCards.Contains(_mon) == false) {
                                        availableCards.Add(_mon);
                                        backupCount++;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                foreach (MonsterCards _mon in allMonsterCards) {
                    if (backupCount < _spawnCount) {
                        availableCards.Add(_mon);
                    }
                    backupCount++;
                }
            }
        }

        if (availableCards.Count > 0) {

            // Enemy cards are raised one unit above the player's row.
            if (_isEnemy == true) {
                defaultScaler = 1f;
            }

            for (int q = 0; q < _spawnCount; q++) {
                MonsterCards selectedMonsterCard = availableCards[UnityEngine.Random.Range(0, availableCards.Count)];

                //increase odds of not respawning discarded enemy
                if (prevDiscardedMonster != "" && selectedMonsterCard.detectionName == prevDiscardedMonster) {
                    foreach(MonsterCards _search in availableCards) {
                        if(_search.translatedName != prevDiscardedMonster) {
                            selectedMonsterCard = _search;
                            print("adding override on monster " + _search.detectionName);
                            break;
                        }
                    }
                }

                // Each pick leaves the pool, so one call never deals the same entry twice.
                availableCards.Remove(selectedMonsterCard);

                GameObject newCard = Instantiate(tileTablePrefab.gameObject);
                CollectableCard newCol = newCard.GetComponent<CollectableCard>();

                newCard.transform.parent = cardTableNode.transform;
                newCard.transform.position = cardTableNode.transform.position + new Vector3((cardCount * zAmount) - (_spawnCount * zAmount) / 2 + zAmount / 2, cardAreaCount * yAmount + defaultScaler, 0f);
                newCard.transform.rotation = cardTableNode.transform.rotation;
                newCard.transform.localScale = Vector3.zero;

                if (_isEnemy == true) {
                    allTableCardsEnemy.Add(newCol);
                    newCard.transform.rotation = cardTableNode.transform.rotation * Quaternion.Euler(new Vector3(-30, 0, 0));
                }
                else {
                    allTableCards.Add(newCol);
                }

                allTableCardsActive.Add(newCol);

                newCol.monsterName = selectedMonsterCard.translatedName;

                newCol.attackText.text = selectedMonsterCard.baseDamage.ToString();
                newCol.baseAttack = selectedMonsterCard.baseDamage;

                newCol.endEffectText.text = selectedMonsterCard.cardEndEffectDesc;

                newCol.endActivationString = selectedMonsterCard.endEffectType;

                newCol.endEffectText.text = selectedMonsterCard.cardEndEffectDesc;

                if (selectedMonsterCard.cardTag == "") {
                    newCol.tagObj.SetActive(false);
                }
                else {
                    int counter = 1;
                    foreach (CardTag _cardTag in allCardTags) {
                        if (_cardTag.cardTagName == selectedMonsterCard.cardTag) {
                            newCol.tagObj.SetActive(true);
                            newCol.tagRend.material.SetTexture("_MainTex", _cardTag.cardTagTexture);
                            newCol.tagName = _cardTag.cardTagName;
                            break;
                        }
                        counter++;
                    }
                }

                newCol.tagDamageHealName = selectedMonsterCard.tagDamageHealMod;

                newCol.cardUpscaler = 1f;

                int xPos = 0;
                newCol.myCardRend.material.SetTexture("_HeadTexture", selectedMonsterCard.cardTexture);

                if(selectedMonsterCard.foilState == 0) {
                    newCol.myCardRend.material.SetFloat("_foilstrength", 0);
                }
                else {
                    newCol.myCardRend.material.SetFloat("_foilstrength", 1.7f);
                }

                string _monsterName = newCol.monsterName;
                for (int i = 0; i < _monsterName.Length; i++) {
                    char c = _monsterName[i];
                    GameObject newText = Instantiate(monsterCardTextPrefab.gameObject);
                    TextMeshPro newTMP = newText.GetComponent<TextMeshPro>();
                    newTMP.text = c.ToString().ToUpper();

                    newText.transform.SetParent(newCol.monsterNameNode.transform, false);
                    // Letters are 6 units apart and centred: a five-letter name gets offsets −12,
                    // −6, 0, 6 and 12.
                    newText.transform.localPosition = newCol.monsterNameNode.transform.position + new Vector3(xPos * 6 - newCol.monsterName.Length * 3 + 3, 0.2f, 22);
                    newText.transform.localEulerAngles = new Vector3(90, 0, 0);
                    newText.transform.localScale = Vector3.one;

                    newCol.allTMPMonsterLetters.Add(newTMP);
                    newTMP.color = Color.grey;
                    // One activation flag per letter, all unlit; the letter list and this flag
                    // list share their indexes.
                    newCol.allMonsterNameActivations.Add(false);
                    newCol.Process();
                    xPos++;
                }

                if (_isEnemy == true) {
                    // Cards start 5 units off-screen, left for the enemy and right for the player,
                    // at scale zero; Update eases them into the row.
                    newCard.transform.position = cardTableNode.transform.position + new Vector3(-5f, cardAreaCount * yAmount + defaultScaler, 0f);
                }
                else {
                    newCard.transform.position = cardTableNode.transform.position + new Vector3(5f, cardAreaCount * yAmount + defaultScaler, 0f);
                }

                cardCount++;

                newCol.isOnTable = true;

            }
            myGameManager.myAudioManager.PlayPoolAudio("cardNewLetterPool");
        }
    }

    /// <summary>
    /// Shifts the selection by _dir and clamps it to 1..count−1; with five cards, moving right from
    /// 4 stays at 4.
    /// </summary>
    public void MoveCard(int _dir) {

        currentSelectedCard += _dir;

        if (currentSelectedCard > (allHandCards.Count - 1)) {
            currentSelectedCard = (allHandCards.Count - 1);
        }

        if (currentSelectedCard < 1) {
            currentSelectedCard = 1;
        }
    }

    //swap the card for a similar card in the etc
    public void ReloadCard(CollectableCard c) {
        // The card leaves the hand list at once and is hidden after a 1 s fade.
        StartCoroutine(DelayedReloadCard(c));
        allHandCards.Remove(c);
    }

    IEnumerator DelayedReloadCard(CollectableCard c) {
        if (c) {
            c.isPlaceable = false;
            c.isLerpingOut = true;
        }
        yield return new WaitForSeconds(1f);
        if (c) {
            c.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Fades the card out, then after 1 s gives it a fresh random letter (a "?" becomes a wildcard
    /// with a letter behind it) and makes it placeable again; unlike ReloadCard it stays in the
    /// hand.
    /// </summary>
    public void DestroyCard(CollectableCard c) {

        StartCoroutine(DelayedDestroyCard(c));
    }

    IEnumerator DelayedDestroyCard(CollectableCard c) {
        if (c) {
            c.isPlaceable = false;

            c.isLerpingOut = true;
        }
        yield return new WaitForSeconds(1);
        if (c) {
            c.myCardString = tempCardStrings[UnityEngine.Random.Range(0, tempCardStrings.Count)];
            c.cardText.text = c.myCardString.ToUpper();

            c.isLerpingOut = false;
            c.isPlaceable = true;

            if (c.myCardString.ToUpper() == "?") {
                c.isWildCard = true;
                c.wildCardBacking.SetActive(true);
                c.standardBacking.SetActive(false);
                c.cardText.color = Color.white;
                c.myCardString = tempCardStrings[UnityEngine.Random.Range(0, tempCardStrings.Count)];
                c.cardText.text = c.myCardString.ToUpper();
            }
            else {
                c.wildCardBacking.SetActive(false);
                c.standardBacking.SetActive(true);
                c.cardText.color = Color.black;
            }
        }

    }

    public void ClearHand(bool _doesResetHand) {
        // The hand is copied first because ReloadCard removes cards from allHandCards during the
        // loop.
        if (_doesResetHand == true) {

            List<CollectableCard> cToDel = new List<CollectableCard>(allHandCards);
            foreach (CollectableCard c in cToDel) {
                ReloadCard(c);
            }
        }

        currentCardTableString = "";

        if (_doesResetHand == true) {
            SpawnCardHand(currentHandLimit);
        }

    }

    void CheckFishOnLine(bool _doesCollect) {
        StartCoroutine(DelayedCheckFish(_doesCollect));
    }

    /// <summary>
    /// Resolves a pull. A catchable fish starts the reel-in, fires its catch event steps, goes into
    /// the inventory and food supply, and hands over its letters: the highlighted one on a single
    /// collect, all of them once otherwise. Nothing hooked plays the empty-pull sound. Fishing ends
    /// either way.
    /// </summary>
    IEnumerator DelayedCheckFish(bool _doesCollectSingle) {
        bool doesEnd = true;
        if (caughtFish != null) {
            if (caughtFish.canBeCaught == true) {
                myGameManager.myAudioManager.PlayPoolAudio("fishingCatchPullPool");
                myGameManager.moveTimer = 1;
                isReturnFish = true;
                caughtFish.isCaught = true;
                string _nameRet = caughtFish.myDetectionName.ToLower();

                foreach (string _per in caughtFish.catchEventStep) {
                    if (_per != "") {
                        myGameManager.myEventManager.ProcessEvent(_per);
                    }
                }
                myGameManager.myInventory.AddCollectable(_nameRet);
                myGameManager.mySaveManager.UpdateFoodSupply(true);

                if (caughtFish && caughtFish.collectableLetter != "") {
                    yield return new WaitForSeconds(0.1f);
                    foreach (CharacterHUD _CH in myGameManager.allCharacterUI) {
                        _CH.isBlockingMainBar = false;
                    }
                    if (_doesCollectSingle == true) {
                        // The highlighted index has to be in range; a counter equal to the letter
                        // count collects nothing.
                        if (fishingTextCounter < caughtFish.allAnimatedLetters.Count && caughtFish) {
                            Vector2 _convPos = myGameManager.UpdateUIPos(caughtFish.allAnimatedLetters[fishingTextCounter].transform.position, myGameManager.cmCamera);
                            myGameManager.myTextManager.SpawnCollectedLetters(caughtFish.allAnimatedLetters[fishingTextCounter].storedChar, true, _convPos, 40f, false, true);
                            yield return new WaitForSeconds(0.1f);

                            BlockFishCameraTrack = true;
                            yield return new WaitForSeconds(1.0f);
                        myGameManager.myTextManager.CollectAllWorldLetters(true, caughtFish.allAnimatedLetters, false, 1);
                        }
                    }
                    else {
                        if (caughtFish && caughtFish.hasCollectedAllLetters == false) {
                            foreach (AnimatedLetter _dopeObj in caughtFish.allAnimatedLetters) {
                                Vector2 _convPos = myGameManager.UpdateUIPos(_dopeObj.transform.position, myGameManager.cmCamera);
                                myGameManager.myTextManager.SpawnCollectedLetters(_dopeObj.storedChar, true, _convPos, 40f, false, true);
                            }
                            caughtFish.hasCollectedAllLetters = true;
                        }
                    }
                }
                yield return new WaitForSeconds(1.2f);
            }
        }
        else {
            myGameManager.myAudioManager.PlayPoolAudio("fishingNoCatchPullPool");
            yield return new WaitForSeconds(0.2f);
        }

        if (doesEnd == true) {
            EndFishing(false);
        }
    }

    /// <summary>
    /// A hard pull always raises lureDistanceIncrease by 0.5 and adds to the scare meter when the
    /// biting fish is within 9 units of the lure.
    /// </summary>
    public void PullRod() {
        if (potentialFish && potentialFish.distanceToLure < 9) {
            fishDangerChance++;
        }
        lureDistanceIncrease += 0.5f;

    }

    /// <summary>
    /// A soft pull only counts within 4 units, and then raises both meters by one.
    /// </summary>
    public void SoftPullRod() {
        if (potentialFish && potentialFish.distanceToLure < 4) {
            fishDangerChance++;
            lureDistanceIncrease += 1;
        }
    }

    /// <summary>
    /// Pulls the biting fish toward the camera, resets the scatter timer to 0.5–1 s and moves the
    /// letter highlight by _direction.
    /// </summary>
    public void MoveFishTumbler(int _direction) {
        if (potentialFish) {
            potentialFish.PullTowardsCamera();
            }
        prevFishScatter = UnityEngine.Random.Range(0.5f, 1f);
            UpdateFishText(_direction);
        }

    /// <summary>
    /// Takes targFish directly when the floater is in the water and no cast is being aimed;
    /// otherwise, with nothing caught yet, it takes the first lured active fish across the active
    /// map pieces. Either way the pull resolves through CheckFishOnLine as a single-letter collect.
    /// </summary>
    public void AttemptFishPull(FishController targFish) {
        print("attempting fish pull on: " + (targFish != null ? targFish.myDetectionName : ""));
        if (targFish != null && isAimingToCast == false && isFloaterInWater == true) {
            caughtFish = targFish;
            catchPosition = caughtFish.myMesh.transform.position;
            targFish.myRigid.useGravity = true;
            targFish.isCaught = true;
        }
        else if (caughtFish == null) {

            allFishTargets.Clear();
            foreach (MapPiece _mp in myGameManager.myWorldManager.allActiveMapPieces) {
                foreach (FishController _fish in _mp.allFish) {
                    if (_fish.isLured == true && _fish.isActive == true) {
                        allFishTargets.Add(_fish);
                        break;
                    }
                }
            }

            foreach (FishController _fish in allFishTargets) {
                caughtFish = _fish;
                _fish.myRigid.isKinematic = false;
                _fish.myRigid.useGravity = true;
                _fish.isCaught = true;
                break;
            }
        }
        CheckFishOnLine(true);
    }

    /// <summary>
    /// Base damage of the monster card with this detection name, compared case-insensitively; 0
    /// when none matches, the last match when several do.
    /// </summary>
    public int ReturnCardDamage(string _baseCardName) {
        int ret = 0;
        foreach(MonsterCards _mon in allMonsterCards) {
            if(_mon.detectionName.ToLower() == _baseCardName.ToLower()) {
                ret = _mon.baseDamage;
            }
        }

        return ret;
    }

    /// <summary>
    /// With nothing caught, hooks the first lured active fish across the active map pieces and
    /// collects all of its letters.
    /// </summary>
    public void AttemptFishLure(string _rymeString) {
        print("attempting to lure");
        if (caughtFish == null) {

            allFishTargets.Clear();
            foreach (MapPiece _mp in myGameManager.myWorldManager.allActiveMapPieces) {
                foreach (FishController _fish in _mp.allFish) {
                    if (_fish.isLured == true && _fish.isActive == true) {
                        allFishTargets.Add(_fish);
                        break;
                    }
                }
            }


            foreach (FishController _fish in allFishTargets) {
                myGameManager.myTextManager.CollectAllWorldLetters(true, _fish.allAnimatedLetters, true, 1);
                print("lured fish");
                caughtFish = _fish;
                _fish.myRigid.isKinematic = false;
                _fish.myRigid.useGravity = true;
                _fish.isCaught = true;
                break;
            }
        }
    }

    /// <summary>
    /// Re-rolls the hidden letter of every wildcard in the hand and restarts its scale from zero.
    /// </summary>
    void SwapWildCards() {
        foreach (CollectableCard _c in allHandCards) {
            if (_c.isWildCard == true) {

                _c.wildCardBacking.SetActive(true);
                _c.standardBacking.SetActive(false);
                _c.cardText.color = Color.white;
                _c.myCardString = tempCardStrings[UnityEngine.Random.Range(0, tempCardStrings.Count)].ToUpper();
                _c.transform.localScale = new Vector3(0, 0, 0);
                _c.cardText.text = _c.myCardString;
            }
        }
    }

    /// <summary>
    /// Refreshes the attack number on every open player card and pulses it.
    /// </summary>
    void UpdatePlayerCardDamage() {
        foreach (CollectableCard _tb in allTableCards) {
            if (_tb.hasCompleted == false) {
                _tb.attackText.text = _tb.baseAttack.ToString();
                _tb.PulseDamage();
            }
        }
        
    }

    /// <summary>
    /// _isPlayer names the attacker: true lowers the enemy counter, false the player's. The hit
    /// reaction only plays for positive damage.
    /// </summary>
    void CardDamage(bool _isPlayer, int _damage) {
        SpawnCardDamagePopup(_isPlayer, _damage);
        if (_isPlayer == true) {
            if (enemyManaCards) {
                enemyManaCards.myCount -= _damage;
                if (_damage > 0) {
                    enemyManaCards.GetTarget();
                    enemyManaCards.CardHit();
                }
            }
        }
        else {
            if (playerManaCards) {
                playerManaCards.myCount -= _damage;
                if (_damage > 0) {
                    playerManaCards.GetTarget();
                    playerManaCards.CardHit();
                }
            }
        }
    }

    /// <summary>
    /// Tag bonus for end effects: the number of open cards on the acting side whose tag equals
    /// _tagName. It is 0 for non-end effects or an empty tag.
    /// </summary>
    int ReturnCombinedTagCount(string _tagName, bool _isPlayer, bool _isEndEffect) {
        int ret = 0;
        if (_isEndEffect == true) {
            if (_tagName != "") {
                if (_isPlayer == true) {
                    foreach (CollectableCard card in allTableCards) {
                        if (card.hasCompleted == false) {
                            if (card.tagName == _tagName) {
                                ret++;
                            }
                        }
                    }
                }
                else {
                    foreach (CollectableCard card in allTableCardsEnemy) {
                        if (card.hasCompleted == false) {
                            if (card.tagName == _tagName) {
                                ret++;
                            }
                        }
                    }
                }
            }
        }
        return ret;
    }

    void CardHeal(bool _isPlayer, int _damage) {

        if (_isPlayer == true) {
            if (enemyManaCards) {
                playerManaCards.myCount += _damage;
                playerManaCards.GetTarget();
                playerManaCards.CardHeal();
            }
        }
        else {
            if (playerManaCards) {
                enemyManaCards.myCount += _damage;
                enemyManaCards.GetTarget();
                enemyManaCards.CardHeal();
            }
        }
    }

    /// <summary>
    /// Applies one effect after _waitTime, parsed from "type/arg/arg". _isPlayer is the side that
    /// owns the card: damage goes to the other side and heals to its own. Nothing happens once the
    /// card game has ended.
    /// </summary>
    IEnumerator ActivateCard(string _activationType, CollectableCard c, bool _isPlayer, float _waitTime, bool _isEndEffect) {

        yield return new WaitForSeconds(_waitTime);

        //stop effect spawning with lack of function
        if (isCarding == true) {
            myGameManager.myAudioManager.PlayPoolAudio("cardBackForwardPool");

            char[] delimiterChars = { '/' };
            string[] ProcessedSubEventNames = _activationType.ToString().Split(delimiterChars);

            //monster cards
            switch (ProcessedSubEventNames[0].ToLower()) {
                // Queues letters for the next left and right draws, e.g. "forceletter/e/s".
                case "forceletter":  //forces a letter to appear in the process
                    if (_isPlayer == true) {
                        forceLeftAZ = ProcessedSubEventNames[1].ToLower();
                        forceRightAZ = ProcessedSubEventNames[2].ToLower();
                    }
                    break;

                // "loadletter/N" deals N cards alternating left and right, skipping draws while 24
                // or more cards are held.
                case "loadletter":
                    if (_isPlayer == true) {
                        forceLeftAZ = "";
                        int loadCount = myGameManager.IntTryParse(ProcessedSubEventNames[1], "loadletter");
                        if (loadCount > 0) {
                            bool leftOrRight = true;
                            for (int q = 0; q < loadCount; q++) {
                                //overflow
                                if (allHandCards.Count < 24) {
                                    SpawnCard(leftOrRight);
                                    leftOrRight = !leftOrRight;
                                }
                            }
                        }
                    }
                    
                    break;

                // "spawnwildcards/N" turns N random non-wild, unhighlighted hand cards into
                // wildcards; the sort uses a random comparer as a shuffle.
                case "spawnwildcards":
                    if (_isPlayer == true) {
                        int spawnCount = myGameManager.IntTryParse(ProcessedSubEventNames[1].ToLower(), "spawnwildcards");

                        List<CollectableCard> possibleCards = new List<CollectableCard>();
                        foreach (CollectableCard cart in allHandCards) {
                            if (cart.isWildCard == false && cart.isHighlighted == false) {
                                possibleCards.Add(cart);
                            }    
                        }

                        possibleCards.Sort( delegate (CollectableCard a, CollectableCard b) {
                            return a == b ? 0 : 1 - 2 * UnityEngine.Random.Range(0, 2);
                        });

                        foreach (CollectableCard _cart in possibleCards) {
                            if (spawnCount > 0) {
                                _cart.isWildCard = true;
                                spawnCount--;
                                _cart.wildCardBacking.SetActive(true);
                                _cart.standardBacking.SetActive(false);
                                _cart.cardText.color = Color.white;
                                _cart.myCardString = tempCardStrings[UnityEngine.Random.Range(0, tempCardStrings.Count)].ToUpper();
                                _cart.transform.localScale = new Vector3(0, 0, 0);
                                _cart.cardText.text = _cart.myCardString;
                            }
                        }
                    } 
                    break;

                // Spawns one table card for the side that owns this card; the call takes an enemy
                // flag, hence the negation.
                case "loadmonster":
                    SpawnCardPlayArea(!_isPlayer, 1, false, "");

                    break;

                // Adds N to the attack of every open player card.
                case "addbasedamage":
                    if (_isPlayer == true) {

                        foreach (CollectableCard _tb in allTableCards) {
                            if (_tb.hasCompleted == false) {
                                _tb.baseAttack += myGameManager.IntTryParse(ProcessedSubEventNames[1].ToLower(), "addbasedamage");
                                UpdatePlayerCardDamage();
                            }
                        }
                    }
                    break;

                // Unlights the first lit letter of this card, so it needs one more letter to
                // complete.
                case "regen":
                    int myOutputInt = 0;
                    bool myOutputBool = false;
                    for (int i = 0; i < c.allMonsterNameActivations.Count; i++) {
                        if (c.allMonsterNameActivations[i] == true) {
                            myOutputInt = i;
                            myOutputBool = true;
                            break;
                        }
                    }

                    if (myOutputBool == true) {
                        c.allMonsterNameActivations[myOutputInt] = false;
                    }

                    print("regenning monster hp " + ProcessedSubEventNames[2].ToLower());
                    break;

                // Deals N damage to the opposing side.
                case "vampire":
                    print("vampiring hp " + ProcessedSubEventNames[2].ToLower());
                    int targDamage = myGameManager.IntTryParse(ProcessedSubEventNames[1].ToLower(), "vampire");
                    CardDamage(_isPlayer, targDamage);
                    break;

                case "randomizeline":
                    if (_isPlayer == true) {
                        RandomiseCards();
                    }
                    print("randomizing letter line");
                    break;

                // Deals damage equal to the player's open table cards, at least 4: six open cards
                // deal 6, two deal 4.
                case "damagemonstercard":
                    int range = 0;
                    foreach (CollectableCard _tb in allTableCards) {
                        if (_tb.hasCompleted == false) {
                            range++;
                        }
                    }

                    range = Mathf.Clamp(range, 4, 999);


                    CardDamage(_isPlayer, range);
                    if (_isPlayer == true) {
                        myGameManager.myAudioManager.PlayPoolAudio("cardsOppTakeDamagePool");
                    }
                    else {
                        myGameManager.myAudioManager.PlayPoolAudio("cardsPlayerTakeDamagePool");
                    }
                    break;

                // Deals one point per slot showing the named letter across the open player cards,
                // lit or not.
                case "adddamageletter":
                    string targLetter = ProcessedSubEventNames[1].ToLower();
                    int targLetterCount = 0;
                    foreach (CollectableCard c2 in allTableCards) {
                        if (c2.hasCompleted == false) {
                            int i2 = 0;
                            foreach (bool b2 in c2.allMonsterNameActivations) {
                                if (targLetter == c2.allTMPMonsterLetters[i2].text.ToLower()) {
                                    targLetterCount++;
                                }
                                i2++;
                            }
                        }
                    }

                    CardDamage(_isPlayer, targLetterCount);

                    break;

                // Deals one point per letter on this card, e.g. 5 for a five-letter name.
                case "adddamage":
                    int collectiveCount = 0;
                    foreach (bool b in c.allMonsterNameActivations) {
                        collectiveCount++;
                    }

                    CardDamage(_isPlayer, collectiveCount);
                    break;

                // "selfdamage/N": the owner of the card takes N.
                case "selfdamage":
                    int specHeal = myGameManager.IntTryParse(ProcessedSubEventNames[1].ToLower(), "selfdamage");
                    CardDamage(!_isPlayer, specHeal);
                    if (_isPlayer == true) {
                        myGameManager.myAudioManager.PlayPoolAudio("cardsOppTakeDamagePool");
                    }
                    break;

                // "damage/N" plus, for end effects, one point per open card on the same side
                // sharing this card's tag: damage/3 with two matching cards deals 5.
                case "damage":
                    int specDamage = myGameManager.IntTryParse(ProcessedSubEventNames[1].ToLower(), "damage") + ReturnCombinedTagCount(c.tagDamageHealName, _isPlayer, _isEndEffect);

                    //reward damage both ways if there is multiple card tag interactions

                    if (specDamage > 0) {
                        if (_isPlayer == true) {
                            myGameManager.myAudioManager.PlayPoolAudio("cardsOppTakeDamagePool");

                            if (_isEndEffect == true) {
                                PulseTagsOnCards(c.tagDamageHealName);
                            }
                        }
                        else {
                            myGameManager.myAudioManager.PlayPoolAudio("cardsPlayerTakeDamagePool");
                        }
                        CardDamage(_isPlayer, specDamage);
                    }

                    break;

                // "heal/N" adds N, plus the same tag bonus as damage, to the owner's counter.
                case "heal":
                    if (_isPlayer == false) {
                        if (enemyManaCards) {
                            myGameManager.myAudioManager.PlayPoolAudio("cardEnemyHealPool");
                            enemyManaCards.myCount += myGameManager.IntTryParse(ProcessedSubEventNames[1].ToLower(), "heal01") + ReturnCombinedTagCount(c.tagDamageHealName, _isPlayer, _isEndEffect);
                            enemyManaCards.GetTarget();
                            enemyManaCards.CardHeal();
                        }
                    }
                    else {
                        if (playerManaCards) {
                            myGameManager.myAudioManager.PlayPoolAudio("cardPlayerHealPool");
                            playerManaCards.myCount += myGameManager.IntTryParse(ProcessedSubEventNames[1].ToLower(), "heal02") + ReturnCombinedTagCount(c.tagDamageHealName, _isPlayer, _isEndEffect);
                            playerManaCards.GetTarget();
                            playerManaCards.CardHeal();

                            if (_isEndEffect == true) {
                                PulseTagsOnCards(c.tagDamageHealName);
                            }
                        }
                    }
                    break;
            }


            myGameManager.myAudioManager.PlayPoolAudio("cardsPullBackPool");
        }
    }

    /// <summary>
    /// Pulses the tag icon on every open player card with this tag, marking the cards that added to
    /// the bonus.
    /// </summary>
    void PulseTagsOnCards(string _tagName) {
        foreach (CollectableCard _c in allTableCards) {
            if (_c.hasCompleted == false) { 
                if (_c.tagName == _tagName) {
                    _c.PulseTag();
                }
            }
        }
    }




    //climbing minigame

    void GenerateClimbWall(int _wallType, int _wallCount, Vector3 _basePos) {
        // Spawns a backdrop 1000 units ahead of the party, then stacks _wallCount copies of the
        // chosen wall prefab every climbSpacer units above _basePos (three walls sit at y 0, 10.5
        // and 21) and records each one for cleanup.
        climbSpacer = 10.5f;
        GameObject newGalaxy = Instantiate(allClimbingBackdrops[0]);
        currGalaxyBackground = newGalaxy;
        newGalaxy.transform.position = myGameManager.partySubController.transform.position + myGameManager.partySubController.transform.forward * 1000;

        for (int i = 0; i < _wallCount; i++) {
            GameObject newClimbingWall = Instantiate(allClimbingWallPrefabs[_wallType]);
            newClimbingWall.transform.parent = climbingWall.transform;
            newClimbingWall.transform.position = new Vector3(0, i * climbSpacer, 0) + _basePos;
            newClimbingWall.transform.localScale = Vector3.one * 1;

            ClimbingObject newClimb = new ClimbingObject();
            newClimb.startPos = newClimbingWall.transform.position;
            newClimb.loopDist = 10f;
            newClimb.isForwardObj = true;
            newClimb.moveObj = newClimbingWall;

            allClimbingNodes.Add(newClimb);
        }
    }


    /// <summary>
    /// Toggles the climbing container and resets the heights. On exit it sets the height targets to
    /// -3, destroys every wall segment and runs DelayedEndClimbing, which holds -3 for 1 s before
    /// returning the target to 0.
    /// </summary>
    public void StartClimbing(bool _isActivating) {
        climbingContainer.SetActive(_isActivating);
        isClimbingActive = _isActivating;

            currentClimbingHeight = 0;
            currClimbMiniHeightLerp = 0f;
            climbingContainer.transform.position = Vector3.zero;
            climbingContainer.transform.rotation = Quaternion.Euler(Vector3.zero);
        climbSlowLerp = 0;
        climbSlowLerp = 0;
        climbRotateAdder = 0;
        currClimbMiniHeight = 0;

            if(_isActivating == true) {
                climbingOffset = new Vector3(0f, 0, 0);
                myGameManager.myAudioManager.PlayGenericAudio("ClimbLadder01");
            }
            else {
            currentClimbingHeight = -3;
            currClimbMiniHeightLerp = -3;

            List<GameObject> allClear = new List<GameObject>();
                foreach (ClimbingObject _ci in allClimbingNodes) {
                    allClear.Add(_ci.moveObj);
                }

                allClimbingNodes.Clear();

                foreach (GameObject g in allClear) {
                    Destroy(g.gameObject);
                }

            StartCoroutine("DelayedEndClimbing");
            }
    }

    IEnumerator DelayedEndClimbing() {
        isClimbingEnding = true;

        yield return new WaitForSeconds(1f);

        isClimbingEnding = false;
            currClimbMiniHeightLerp = 0f;
    }

    /// <summary>
    /// One climb step: after 2.2 s the target height rises by 4, then 6, the hand dips for 0.2 s,
    /// then another 6, 16 in all, and 2.2 s later the grid position resets.
    /// </summary>
    IEnumerator AdvanceClimbing() {
        yield return new WaitForSeconds(2);

        yield return new WaitForSeconds(0.2f);
        currentClimbingHeight += 4f;
        yield return new WaitForSeconds(0.4f);
        currentClimbingHeight += 6f;
        yield return new WaitForSeconds(0.2f);
        handOffset = -1f;
        yield return new WaitForSeconds(0.2f);
        currentClimbingHeight += 6f;
        handOffset = 0f;

        yield return new WaitForSeconds(2.2f);

        currClimbYPos = 0;
        currClimbXPos = 0;
    }

    /// <summary>
    /// Per-frame driver for every mini game, each block gated by its own flag: effect offset decay,
    /// climbing eases, police head follow, rap nod timing, card layout and state, fishing particles
    /// and bait, and floater and rope motion with the fishing end checks.
    /// </summary>
    void Update() {


        camEffectOffset = Vector3.Lerp(camEffectOffset, Vector3.zero, Time.deltaTime);
        camEffectOffsetLerp = Vector3.Lerp(camEffectOffsetLerp, camEffectOffset, Time.deltaTime * 6);

        // While climbing ends, the mini height and its target are pinned at -3.
        if(isClimbingEnding == true) {
            if(currClimbMiniHeight > -3) {
                currClimbMiniHeight = -3;
            }
            currClimbMiniHeightLerp = -3f;
        }

        // The competition menu is polled here, before the card block reads input-driven state.
        if(isInCompetitionLoadingScreen == true) {
            UpdateCompetitionLoadingScreen();
        }

        //update climbing wall and climbing minigames
        if (isClimbingActive == true) {

            climbSlowLerp = Mathf.Lerp(climbSlowLerp, currentClimbingHeight, Time.deltaTime * 2);
            climbingContainer.transform.rotation = Quaternion.Euler(climbWallTargRot);

            climbRotateAdder = Mathf.Lerp(climbRotateAdder, 0, Time.deltaTime * 3);

            climbingTextMount.transform.position = myGameManager.cmCamera.transform.position + new Vector3(0, 2.55f, 2.75f);

            currClimbMiniHeight = Mathf.Lerp(currClimbMiniHeight, currClimbMiniHeightLerp, Time.deltaTime * 3);

            handOffsetLerp = Mathf.Lerp(handOffsetLerp, handOffset, Time.deltaTime * 2);

            currClimbMiniHeightLerp += 4f * Time.deltaTime;

            climbingOffset = new Vector3(0f, currClimbMiniHeight, 0);

            

            if(currGalaxyBackground != null) {
                currGalaxyBackground.transform.position = new Vector3(currGalaxyBackground.transform.position.x, myGameManager.myCameraObj.transform.position.y, currGalaxyBackground.transform.position.z);

            }
        }
        else {
            climbRotateAdder = Mathf.Lerp(climbRotateAdder, 0, Time.deltaTime * 3);

            climbingOffset = new Vector3(0f, currClimbMiniHeight, 0);
            currClimbMiniHeight = Mathf.Lerp(currClimbMiniHeight, currClimbMiniHeightLerp, Time.deltaTime * 3);
            climbSlowLerp = 0;
        }

        if (isPoliceHeadActive == true) {
            currentFloatingPoliceHead.transform.position = Vector3.Lerp(currentFloatingPoliceHead.transform.position, policeHeadMount.transform.position + new Vector3(policeHeadOffset, 0, 0), Time.deltaTime * 11f);
        }
            
            // Nod timer: a full or small nod when the total passes CoreBPM, otherwise a thinking
            // animation; the total grows faster while nodding.
            if(isRapping == true && currRapper != null) {
            if (currBPM > currRapper.CoreBPM) {
                currBPM = 0;
                if(canCMNod == true) {
                    myGameManager.myCryptMaster.RapNod(currRapper.nodSpeed, currRapper.nodOffset, currRapper.nodHeadTilt);
                }
                else if (canMiniCMNod == true) {
                    myGameManager.myCryptMaster.MiniRapNod(currRapper.nodSpeed, currRapper.nodOffset, currRapper.nodHeadTilt);
                }
                else {
                    myGameManager.myCryptMaster.StartCoroutine("Thinking");
                }
            }
            else {
                if(canCMNod == true || canMiniCMNod == true) {
                    currBPM += (1f) * Time.deltaTime;
                }
                else {
                    currBPM += (0.3f) * Time.deltaTime;
                }
            }
        }

        // cardState is recomputed every frame and later checks win: enemy turn overrides player
        // turn, which overrides setup.
        if (isCarding == true) {

            //is player's turn to deploy cards
            if(isInCompetitionLoadingScreen == true) {
                cardState = "setup";
            }

            if(canActivateCards == true) {
                cardState = "playerturn";
            }

            if(isEnemyCarding == true) {
                cardState = "enemyturn";
            }

            //solve any edge-edge cases.
            if (cardState == "playerturn" && isWaitingToEscape == true) {
                ActivateCards(false, false);
            }
            else if (cardState == "setup" && isWaitingToEscape == true) {
                ActivateCards(false, false);
            }
            else if (cardState == "playerturnplacementend" && isWaitingToEscape == true) {
                ActivateCards(false, false);
            }

                cardSelectorLeftBone.transform.localScale = Vector3.Lerp(cardSelectorLeftBone.transform.localScale, Vector3.one * cardSelectorScaler, Time.deltaTime * 55);
            cardSelectorRightBone.transform.localScale = Vector3.Lerp(cardSelectorRightBone.transform.localScale, Vector3.one * cardSelectorScaler, Time.deltaTime * 55);

            int allCardLen = 0;

            foreach (CollectableCard card in allTableCards) {
                if (card.hasCompleted == false) {
                    allCardLen++;
                }
            }


            int str = 0;
            float zAmount = 0.31f;
            float deckOffsetter = 0f;
            float scaleCardAmount = 1;


            if (allCardLen > 5) {
                cardsLargeHandSizeOffset = largeCardOffsetAmount;
            }
            else {
                cardsLargeHandSizeOffset = Vector3.zero;
            }

            // The player counter sits left of the open row at x = −count × 0.31 / 2 + 0.155 − 0.3,
            // plus offsets; four open cards give −0.765 before the offsets.
            playerManaCards.transform.position = Vector3.Lerp(playerManaCards.transform.position, cardTableNode.transform.position + new Vector3(-allCardLen * zAmount / 2 + zAmount / 2 - 0.3f, 0f, 0f) + playerManaCards.cardsPosOffset + cardsLargeHandSizeOffset, Time.deltaTime * 22);
            playerManaCards.transform.position = new Vector3(Mathf.Clamp(playerManaCards.transform.position.x, minCardYPos, 9999), playerManaCards.transform.position.y, playerManaCards.transform.position.z);

            // Outside the player's window and not mid-play, table cards drop slightly and shrink
            // to 86%.
            if(canActivateCards == false && isDeployingCards == false) {
                deckOffsetter = -0.02f;
                scaleCardAmount = 0.86f;
            }

            if(isInCardTutorialMode == false && canActivateCards == true && downCardActivated == true) {
                if(downCardsCheck > 0) {
                    downCardsCheck -= Time.deltaTime;
                }
                else {
                    myGameManager.mySaveManager.AddExternalFlags("cardDownTutorial", 0, true, "Y", true);
                    myGameManager.myToolTip.SetTooltipState("cyclecards");
                    myGameManager.mySubtitleManager.UnloadSubtitles();
                    downCardActivated = false;
                }
            }

            // Open cards form a centred row 0.31 apart; raised cards sit 0.04 higher, 0.1 forward
            // and 10% larger. Completed cards shrink to nothing.
            foreach (CollectableCard card in allTableCards) {
                if (card.hasCompleted == false) {
                    if (card.isRaised == false) {
                        card.targetScale = Vector3.one * 0.05f * card.cardUpscaler * scaleCardAmount;
                        card.transform.position = Vector3.Lerp(card.transform.position, cardTableNode.transform.position + new Vector3((str * zAmount) - (allCardLen * zAmount) / 2 + zAmount / 2, card.attackOffset + deckOffsetter, 0f), Time.deltaTime * 22);
                    }
                    else {
                        card.targetScale = Vector3.one * 0.055f * card.cardUpscaler * scaleCardAmount;
                        card.transform.position = Vector3.Lerp(card.transform.position, cardTableNode.transform.position + new Vector3((str * zAmount) - (allCardLen * zAmount) / 2 + zAmount / 2, card.attackOffset + 0.04f + deckOffsetter, -0.1f), Time.deltaTime * 12);
                    }

                    str++;
                }
                else {
                    card.targetScale = Vector3.zero;
                }
            }


            // Only visible enemy cards, those being pulsed, take a slot in their row: 0.25 apart
            // at height 0.74.
            str = 0;
            zAmount = 0.25f;
            int enemyCardLen = 0;
            foreach(CollectableCard card in allTableCardsEnemy) {
                if(card.isEnemyCardVisible == true) {
                    enemyCardLen++;
                }
            }
            enemyManaCards.transform.position = Vector3.Lerp(enemyManaCards.transform.position, cardTableNode.transform.position + new Vector3(enemyCardLen * zAmount / 2 + zAmount / 2 + 0.03f, 0.8f, 0f) + enemyManaCards.cardsPosOffset, Time.deltaTime * 11);

            foreach (CollectableCard card in allTableCardsEnemy) {
                if(card.isEnemyCardVisible == true) {
                    card.targetScale = Vector3.one * 0.04f * card.cardUpscaler;
                    card.transform.position = Vector3.Lerp(card.transform.position, cardTableNode.transform.position + new Vector3((str * zAmount) - (enemyCardLen * zAmount) / 2 + zAmount / 2, 0.74f - card.attackOffset, 0f), Time.deltaTime * 11);
                }
                else {
                    card.targetScale = Vector3.zero * card.cardUpscaler;
                }

                if (card.isEnemyCardVisible == true) {
                    str++;
                }
            }

            UpdateCardPositions();
        }

        // Fishing visuals: the particle parent follows the rope end at water height, and particles
        // only emit while the floater is in the water, under control and with no catch.
        if (isFishing == true) {

            floaterParticlesParent.transform.position = new Vector3(ropeEndNode.transform.position.x, lastFloaterPos.y + waterHeight, ropeEndNode.transform.position.z);

            if (isFloaterInWater == true && canControlRigid == true && !caughtFish) {
                var emission = floaterParticles.emission;
                emission.enabled = true;
            }
            else {
                var emission = floaterParticles.emission;
                emission.enabled = false;
            }

            baitExtraScale = Mathf.Lerp(baitExtraScale, 0, Time.deltaTime * 12);

            // The bait's target size is 15, dropping to 0 on the frame a text tick fires.
            float targBaitLevel = 15f;
            if (potentialFish) {
                baitObj.transform.localScale = Vector3.Lerp(baitObj.transform.localScale, Vector3.zero, Time.deltaTime * 12);
                prevFishScatter -= Time.deltaTime * 3 * potentialFish.eatSpeed;

                baitTextLerp = Mathf.Lerp(baitTextLerp, baitCount, Time.deltaTime * 0.6f);

                foreach (AnimatedLetter _lett in potentialFish.allAnimatedLetters) {
                    _lett.baseScale = Vector3.one * Mathf.Clamp(0.4f * baitTextLerp, 0.4f, 5f);
                }

                if (potentialFish.hasBaitLock == true) {
                    ropeEndFloater.transform.position = potentialFish.mouthMount.transform.position;
                }
                // Bait drains only while the fish holds the bait, is not caught and the grace
                // period has passed.
                if (potentialFish.hasBaitLock == true && potentialFish.isCaught == false && minCollectionTimer <= 0) {
                    baitCountdown -= 0.5f * Time.deltaTime * potentialFish.eatSpeed;

                    if (textCountdownTimer > 0) {
                        textCountdownTimer -= Time.deltaTime * 18 * potentialFish.eatSpeed;
                    }
                    else {
                        textCountdownTimer = 1;
                        int hereYouGo = 0;

                        if (prevFishScatter < 0 && fishingRodWobbleStrength > 0) {
                            if (UnityEngine.Random.Range(0, 100) < 50) {
                                hereYouGo = 1;
                            }
                            else {
                                hereYouGo = -1;
                            }

                            myGameManager.myAudioManager.PlayPoolAudio("fishingBobLandPool");

                            prevFishScatter = 1 + UnityEngine.Random.Range(0, 0.5f);
                        }
                        else {
                            hereYouGo = 0;
                        }

                        targBaitLevel = 0;
                        JoltFishingRod(hereYouGo);
                        UpdateFishText(hereYouGo);

                        
                    }

                }
            }
            else {
                foreach(FishController _f in allPotentialFish) {
                    foreach (AnimatedLetter _lett in _f.allAnimatedLetters) {
                        _lett.myRend.sharedMaterial = myGameManager.myTextManager.worldTextUnselectedMat;
                    }
                    break;
                }
            }
            baitObj.transform.localScale = Vector3.Lerp(baitObj.transform.localScale, Vector3.one * targBaitLevel, Time.deltaTime);
        }

        if (isActive == true && isFishing == true) {

            floatBobLerp = Vector3.Lerp(floatBobLerp, floatBob, Time.deltaTime);

            fishingRodOffsetLerp = Mathf.Lerp(fishingRodOffsetLerp, fishingRodOffset, Time.deltaTime);
            fishingRod.transform.position = myGameManager.myCameraObj.transform.position + (myGameManager.myCameraObj.transform.forward * 2 * fishingRodOffsetLerp) + new Vector3(0.2f, -1.6f, 0);
            
            minCollectionTimer -= Time.deltaTime;

            // Too much pulling scares every free fish at once, then the meter resets.
            if(fishDangerChance > 7) {
                foreach(FishController _fish in allPotentialFish) {
                    if(_fish.isCaught == false && _fish.isFleeing == false && _fish.hasBaitLock == false) {
                        _fish.ShortTermFlee();
                        myGameManager.myAudioManager.PlayGenericAudio("Fishing_BobTooHard01");
                        myGameManager.myAudioManager.PlayGenericAudio("Fishing_FishFreakout01");
                    }
                }

                fishDangerChance = 0;
            }

            if(fishDangerChance > 0) {
                fishDangerChance -= Time.deltaTime * 5;
            }

            lureDistanceIncrease += 0.035f * Time.deltaTime;

            // Reel-in: each frame an impulse pushes the floater toward a point 2 above and 4
            // behind the camera, with an extra 0.9 upward, scaled by 150 × deltaTime, and the
            // caught fish rides on it.
            if (isReturnFish == true) {
                Vector3 homeDirVector3 = (myGameManager.myCameraObj.transform.position + new Vector3(0f, 2, 0f) + (myGameManager.myCameraObj.transform.forward * -4f) - fishingRigid.transform.position);
                homeDirVector3.Normalize();
                fishingRigid.AddForce(((homeDirVector3 + Vector3.up * 0.9f) * 1.2f) * (Time.deltaTime * 150), ForceMode.Impulse);
                ropeEndNode.transform.position = fishingRigid.transform.position;
                if (caughtFish) {
                    Vector3 dir = (fishingRigid.transform.position - catchPosition);
                    dir.Normalize();
                    Quaternion startRotation = Quaternion.LookRotation(dir);
                    caughtFish.transform.position = fishingRigid.transform.position;
                    caughtFish.myMesh.transform.rotation = Quaternion.Lerp(caughtFish.myMesh.transform.rotation, startRotation, Time.deltaTime * 16);
                }
            }
            else {
                // Rope end target: the caught fish's mouth (floater snapped there), the biting
                // fish's mouth, or the drifting floater; each eases at its own speed.
                Vector3 bobAdjuster = new Vector3(bobAdder/2f, bobAdder, bobAdder/2f);
                float lerpSpeed = 5f;
                if (caughtFish) {
                    lerpSpeed = 6f;
                    fishingRigid.transform.position = caughtFish.mouthMount.transform.position;
                    targBobLocation = caughtFish.mouthMount.transform.position;
                    bobAdjuster = Vector3.zero;
                }
                else if(!caughtFish && potentialFish) {
                    lerpSpeed = 3f;
                    targBobLocation = potentialFish.mouthMount.transform.position;
                }
                else {
                    lerpSpeed = 15f;
                    targBobLocation = fishingRigid.transform.position + floatBobLerp;
                }

                ropeEndNode.transform.position = Vector3.Lerp(ropeEndNode.transform.position, targBobLocation + bobAdjuster, Time.deltaTime * lerpSpeed);
            }

            if (potentialFish) {
                // Out of range: a biting fish more than 37 units from the launch point, measured
                // horizontally, ends fishing and flees.
                if (Vector2.Distance(new Vector2(potentialFish.transform.position.x, potentialFish.transform.position.z), new Vector2(baseCamLaunchPos.x, baseCamLaunchPos.z)) > 37 && canControlRigid == true && canExit == true && caughtFish == false) {  //test if out of bounds etc
                    EndFishing(true);
                    myGameManager.moveTimer = 1f;
                }
                // While the fish holds the bait and is not caught, BobLine runs every frame.
                if (potentialFish.hasBaitLock == true && potentialFish.isCaught == false && caughtFish == false) {
                    onLineTimer -= Time.deltaTime;
                    BobLine(potentialFish);
                }
            }
            else if(Vector2.Distance(new Vector2(fishingRigid.transform.position.x, fishingRigid.transform.position.z), new Vector2(baseCamLaunchPos.x, baseCamLaunchPos.z)) < 9 && canReturnLine == true && canControlRigid == true && canExit == true && caughtFish == false) {  //test if out of bounds etc
                    // With no fish biting, the floater coming back within 9 units of the launch
                    // point after canReturnLine ends fishing without a flee.
                    EndFishing(false);
                    myGameManager.moveTimer = 1f;
            }


        }
        else {
            // Outside fishing the rope end rides with the party.
            ropeEndNode.transform.position = myGameManager.PartyControllerObj.transform.position;
        }


        // Runs every frame regardless of which mini game is active.
        currentCamLerp = Mathf.Lerp(currentCamLerp, currentCamLerpTarg, Time.deltaTime * camLerpSpeed);
    }

    /// <summary>
    /// Only the first fish to arrive locks on; later calls are ignored until the reference clears.
    /// The fish gets a flee point 1000 units along the party's forward, flattened to y 0.
    /// </summary>
    public void SetPotentialFish(FishController _targ) {
        if (!potentialFish) {
            potentialFish = _targ;
            potentialFish.hasBaitLock = true;
            potentialFish.canBeCaught = true;
            onLineTimer = 0.8f;
            Vector3 fleePoint = myGameManager.PartyControllerObj.transform.forward * 1000;
            potentialFish.fleeLocation = new Vector3(fleePoint.x, 0, fleePoint.z);
        }
    }


    /// <summary>
    /// castRot becomes a random x and z kick within ±jitter and y = −yVal, all scaled by 0.1; yVal
    /// 1 gives y −0.1.
    /// </summary>
    public void JoltFishingRod(float yVal) {
        float adder = fishingRodJitterStrength;
        castRot = new Vector3(UnityEngine.Random.Range(-adder, adder), -yVal, UnityEngine.Random.Range(-adder, adder)) * 0.1f;
        myFishingLine.fallDampenTarg = 0f;
    }

    /// <summary>
    /// Moves the highlight on the first fish in allPotentialFish by pullDir, wrapping at both ends:
    /// with five letters, +1 from 4 goes to 0 and −1 from 0 goes to 4. A move plays a blip, and
    /// every letter is redrawn with the highlight or unselected material. It only acts while a fish
    /// holds the bait.
    /// </summary>
    void UpdateFishText(int pullDir) {
        if (potentialFish && potentialFish.hasBaitLock == true) {
            foreach (FishController _fish in allPotentialFish) {

                if (pullDir == 1) {
                    myGameManager.myAudioManager.PlayGenericAudio("BlipThroughLetters01");
                    if (fishingTextCounter < _fish.allAnimatedLetters.Count - 1) {
                        fishingTextCounter += pullDir;
                    }
                    else {
                        fishingTextCounter = 0;
                    }
                }

                if (pullDir == -1) {
                    myGameManager.myAudioManager.PlayGenericAudio("BlipThroughLetters01");
                    if (fishingTextCounter > 0) {
                        fishingTextCounter += pullDir;
                    }
                    else {
                        fishingTextCounter = _fish.allAnimatedLetters.Count - 1;
                    }
                }

                int xPos = 0;
                foreach (AnimatedLetter _lett in _fish.allAnimatedLetters) {
                    if (xPos == fishingTextCounter) {
                        _lett.myRend.sharedMaterial = myGameManager.myTextManager.worldTextHighlightMat;
                    }
                    else {
                        _lett.myRend.sharedMaterial = myGameManager.myTextManager.worldTextUnselectedMat;
                    }
                    xPos++;
                }
                break;
            }
        }
    }
}
