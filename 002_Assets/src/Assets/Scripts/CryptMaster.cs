/*
 * Runs the talking head that plays dialogue scripts, and animates its face. ProcessScript puts a
 * CryptmasterScript on allWaitingCMSStack. CheckScriptStack decides whether it may replace what is
 * running, and DelayedProcessScript and then ProcessScriptStepsDelayed set up one step and play
 * its voice. When the voice ends, CheckAudioFinishEvents moves to nextCryptScriptStep, or closes
 * the head through ActivateCryptMaster(false), which starts the next queued script. It can also
 * wait for typed text, which CheckCurrentTypeableStrings matches to a warp step. Update measures
 * the voice level, and LateUpdate turns that level, mood and timer-picked random targets into bone
 * motion on the loaded FaceRig.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine.Events;
using UnityEngine.Rendering;

public class CryptMaster : MonoBehaviour {
 /// <summary>
 /// Every other subsystem is reached through this reference: audio, text, save, minigames, input
 /// flags and cameras.
 /// </summary>
 public GameManager myGameManager;
 /// <summary>
 /// True while the head is on screen. Update fades and animates the rig only then. Free typing is
 /// routed differently while it is set, and CheckScriptStack blocks a different foreground script.
 /// </summary>
 public bool isCryptMasterActivated;
 /// <summary>
 /// Set on question steps and cleared on other steps. FakeVoiceInterupt ignores typing while it is
 /// true.
 /// </summary>
 public bool acceptsResponses;
 /// <summary>
 /// Queue entry now running. CheckScriptStack compares every new request against it to decide
 /// interrupts.
 /// </summary>
 [HideInInspector]
 public CMSStack currentActiveWaitingStack;
 /// <summary>
 /// Scripts waiting to run, front first. ProcessScript puts each new request at the front and drops
 /// duplicates by name. CheckScriptStack removes an entry when it starts, and blocked entries wait
 /// here until the head closes.
 /// </summary>
 [HideInInspector]
 public List<CMSStack> allWaitingCMSStack = new List<CMSStack>();
 /// <summary>
 /// Script whose steps are running. Step lookups, typed-response matching and end-of-audio actions
 /// all read it. It is cleared when the queue is checked after closing.
 /// </summary>
 public CryptmasterScript currentCryptScript;


[Header("Map/World Stuff that gets loaded via Testbot")]


public GameObject[] allMapPiecePrefabs;
public GameObject[] allWallPrefabs;
public GameObject[] allBackdropPrefabs;
public GameObject[] allFoodObjects;
public GameObject[] allFishObjects;
public GameObject[] allWorldAudioPrefabs;
public GameObject[] allTrapObjects;
public GameObject[] allEnemyPrefabs;
public GameObject[] allWeaponPrefabs;
public GameObject[] allNPCPrefabs;
public GameObject[] allContainers;
public GameObject[] allBlockers;
public List<FishController> allFishControllers = new List<FishController>();
public List<MusicProfile> allMusicProfiles = new List<MusicProfile>();
public List<GameObject> allCollectablePrefabs = new List<GameObject>();
public List<LevelFile> allLoadableLevels = new List<LevelFile>();


/// <summary>
/// Every loadable script. Most lookups use the GameObject name ignoring case; the
/// alternate-language swap in ProcessScript compares names exactly.
/// </summary>
public List<CryptmasterScript> allCryptScripts = new List<CryptmasterScript>();
/// <summary>
/// Scripts picked at random when the same unmatched text is typed again as previousRepeat. The list
/// needs at least one entry for that case.
/// </summary>
public List<CryptmasterScript> allRepeatScripts = new List<CryptmasterScript>();


[Header("Variables")]
public float backingFader;
public float backingFaderLerp;
private bool isQuicklyDisplayingItem;
public float baseFader;
/// <summary>
/// Head scale target: 0 is hidden and 1.2 is shown. myScalerLerp follows it at scalerSpeed and sets
/// the head mesh scale, with z flattened to 0.6.
/// </summary>
public float myScaler;
public float myScalerLerp;
public Animator myAnimator;
public float talkSpeed;
public bool isAudioTalking;
/// <summary>
/// Interrupt state. hasTriggeredShhh means the player typed over speech. isBlockingShhh means an
/// interrupt is playing, and doesScriptBlockShhh comes from the current step.
/// </summary>
private bool hasTriggeredShhh;
private bool isBlockingShhh;
private bool doesScriptBlockShhh;
public bool isFakingBackdropScript;
public bool prevRigUsesUmmmInterupt;
/// <summary>
/// Set by CheckScriptStack when a new script replaced a running one. DelayedProcessScript then
/// plays the ummm clip once and clears it.
/// </summary>
private bool hasInteruptedScript;
public bool overrideGameOver;
/// <summary>
/// True from the start of DelayedProcessScript until its end, including its waits.
/// </summary>
private bool isCryptmasterScriptLoading;
/// <summary>
/// Word the player must guess for the current chest item. It is compared with the typed text after
/// that text is lowercased.
/// </summary>
public string currentItemGuess;
Vector3 baseHeadOffset;
Vector3 headRot;
public  Vector3 headRotSlowLerp;
Vector3 baseHeadRot;
Vector3 eyeRot;
Vector3 eyebrowLift;
Vector3 eyebrowLiftRight;
Vector3 noseLerpPos;
Vector3 scriptNodeHeadTilt;
Vector3 scriptNodeHeadOffset;
public AudioClip currentTalkingClip;
public GameObject myBacking;
public GameObject myHeadMesh;
public GameObject laughingBone;
public GameObject headController;
public GameObject cryptmasterPrefabRoot;
public List<FaceRig> allFaceRigs = new List<FaceRig>();


[Header("Repeats")]
public string previousRepeat;


[Header("Rig Bones")]
public bool canTrackLipSync;
public List<SkinnedMeshRenderer> allSkinnedRends = new List<SkinnedMeshRenderer>();
public List<Renderer> allRends = new List<Renderer>();
public List<Renderer> allRendsEyes = new List<Renderer>();
public FaceRig currentFaceRig;
public List<GameObject> backgroundEffects = new List<GameObject>();
public FaceRig ingameRig;
GameObject headBone;
GameObject noseBone;
GameObject jawBone;
GameObject eyebrowLeft;
GameObject eyebrowRight;
GameObject eyeLeft;
GameObject eyeRight;
GameObject topLip;
GameObject bottomLip;
GameObject leftCornerLip;
GameObject rightCornerLip;
GameObject windBone;
GameObject eyeLidLeft;
GameObject eyeLidRight;
GameObject toungue;
/// <summary>
/// Eyelid scale, eased each frame toward (1, eyeLidTarg, 1). A target of 1 is fully open and -0.1
/// is the blink target.
/// </summary>
public Vector3 eyelidScale;
public float eyeLidTarg;
public float windTarg;
public HighlightingSystem.Highlighter haloLine;
public Renderer haloRend;
float haloTarg;
float haloLerp;



public SkinnedMeshRenderer mainFaceRend;


[Header("Add Variables")]
public float dictionaryCooldown;
public bool waitToAdvance;
public float waitToAdvanceTime;
/// <summary>
/// Number of output samples read per frame for the voice level; also the length of samples.
/// </summary>
int qSamples = 2048;
/// <summary>
/// Reference RMS that counts as 0 dB in GetTalkingVolume.
/// </summary>
float refValue = 0.1f;
public float talkingDelay;
public string currentDictionary;
public string currentWordSound;
public float angryBrow;
bool isCurrentlyCheckingEnd;
/// <summary>
/// Latest RMS of the talking source. Above 0.014, Update treats the head as speaking.
/// </summary>
public float rmsValue;
public float dbValue;
public float prevDbValue;
public float volume = 2f;
private float[] samples;
/// <summary>
/// Recent frame-to-frame dB changes, averaged into turbulence.
/// </summary>
public List<float> allTurbVals = new List<float>();
public float happyLipOffset;
public float happyLipOffsetLerp;
/// <summary>
/// Current mood: low values are angry, 0.5 is neutral and high values are laughing. Each frame it
/// eases toward moodLerper at rate 3, and it drives nose height, brows, laugh targets and talk
/// speed.
/// </summary>
public float mood;
public float moodLerper;
public float targetVOPitch;
public bool blockMoodIdle;
float disgustedTarg;
public float disgusted;
/// <summary>
/// Index into currentCryptScript.allEventSteps of the step being played. A jump writes it directly
/// and then calls ProcessScript.
/// </summary>
public int currentCryptScriptStep;
/// <summary>
/// Step to move to when the current one ends. It is set back to -1 once used.
/// </summary>
public int nextCryptScriptStep;
public float lipHeightBlocker;
public float lipFlapSpeed;
/// <summary>
/// Actions CheckAudioFinishEvents takes when the step's voice ends: show the caret, close the head,
/// or advance.
/// </summary>
public bool endAudioRevealTextInput;
public bool endAudioClose;
public bool endAudioAdvance;
public bool blockEnter;
public float scalerSpeed;
public float leftEyebrowAdder;
public float rightEyebrowAdder;
public float leftEyebrowAdderLerp;
public float rightEyebrowAdderLerp;
/// <summary>
/// Typing activity. Update decays it toward 0 each frame; above 0.2 the eyes follow the typed
/// letters and the eyelids may narrow.
/// </summary>
public float isTyping;
public float isTypingLerp;
public Vector3 letterLookAngle;
public Vector3 typingHeadTilt;
public List<CounterToken> allCounters = new List<CounterToken>();
/// <summary>
/// While true, Update waits for talkingSource to stop and then starts the end-of-audio sequence.
/// </summary>
public bool isDetectingForAudioEnd;
/// <summary>
/// Fade target for the head materials. Skin and eyes ease toward it at different rates in Update.
/// </summary>
public float cryptMasterFade;
public float cryptMasterFadeLerp;
public float cryptMasterFadeEyeLerp;
public float fadeSpeed;
/// <summary>
/// False for scripts with instantFadeOut. Those close without the shrink animation.
/// </summary>
public bool hasTransitionExit;
private float eyeRotDir;
public float skittishEyesMulti;
public float headTiltVerticalMulti;
public float mouthAnimationMulti;
private float skittishEyesMultiTarg;
private float skittishEyesMultiLerp;
private float lipFlapLerpSpeed;
private float jawDampener;
public float headTiltMulti;
public float excentricMulti;
public float turbulence;
public Vector3 headControllerOffset;
public Vector3 headControllerMusicalOffset;
public float topLipOffset;
public float bottomLipOffset;
private float cornerLipOffset;
/// <summary>
/// Seconds left of the start-up warm-up. During it LateUpdate animates the rig even while the head
/// is closed.
/// </summary>
private float warmingUpRig;
/// <summary>
/// Lower and upper limits for the jaw angle used in LateUpdate.
/// </summary>
public float minClamp;
public float maxClamp;
/// <summary>
/// Turned on 0.5 s after a step starts loading. The skip key works only while this and the player's
/// skip setting are on.
/// </summary>
public bool allowSpaceSkip;
public bool hideRigOnStart;
public Vector3 minigameHeadOffset;


[Header("Effects")]
public CoverDoor coverDoor;
public float coverDoorLerp;
public string overrideScriptMusic;


[Header("NPC Name")]
public bool canMoveHeadController;
public bool isProcessingNPCName;


[Header("Item")]
public GameObject itemCounterPrefab;
public GameObject[] allItemPrefabs;
public Item currentFloatingItem;
public bool isChestItemGuessingActive;
public bool isFinalGuessActive;
/// <summary>
/// Item scale and rotation targets; Update eases the floating item toward them.
/// </summary>
public float targetItemScale;
public float currItemScale;
public Quaternion currItemRot;
public Quaternion targetItemRot;
public Vector3 itemOffset;
public Vector3 targetItemOffset;
private Vector3 savedItemExitPos;
public bool isItemActive;
public bool overrideEventClip;
public bool hasNoAudio;
public float currScriptDelay;
/// <summary>
/// Guess counters for chest items: totalCounters at the start, currentCounters still left.
/// </summary>
public int totalCounters;
public int currentCounters;
private float angryAdditionalBrow;
public Vector3 additionalEyeRot;
public Vector3 nodHeadTilt;
/// <summary>
/// Last typed guess on a chest step. The guess tease reads it and clears it after use.
/// </summary>
private string previousGuess;
public CollectionContainer currentCollectionContainer;
public AudioClip blankClip;
float jawboneRot;
float jawFloatLerp;
float jawFloat;
float jawboneLaughRot;
float jawboneLaughRotLerp;
float jawRotBasePos;
Vector3 jawBaseRot;
Vector3 headShakeOffset;
float topLipJitter;
float jawTrackSpeed;
float topLipJitterLerp;
float jawJiggleLerp;
float jawJiggle;
float jawSwapDir;
float lipCornerPull;
float lipCornerPullLerp;
float leftCornerLipOffset;
float rightCornerLipOffset;
float leftCornerLipOffsetLerp;
float rightCornerLipOffsetLerp;
float eyeDistractionOffset;
float turbulenceLipLerp;
float isTalkingMat;
/// <summary>
/// Countdown to the next UpdateJaw. It drains faster as turbulence rises.
/// </summary>
float jawUpdateCounter;
public bool isBlinking;
float blinkCounter;
public Vector3 toungueOffset;
/// <summary>
/// When set, closing the head calls ReverseMove on the game manager and sets blockInput to 1.
/// </summary>
public bool doesPushOnEnd;
public Vector3 headTiltTarg;
public float laughStrength;
public float laughLength;
public float targetLaughLow;
public float targetLaughHigh;
public float laughingBoneOffset;
public float laughingBoneOffsetLerp;
public Vector3 itemTargetRot;
public float laughRot;


[Header("Progress Bar")]
public float currentProgress;
public bool isProgressActive;
public Vector3 progressBasePos;


[Header("Interupts")]
public float interuptTimer;
public float interuptMaxTime;
public bool isInteruptingSeconds;
private string interuptScriptStep;
public int totalInterupts;
public int interuptMaxThreshold;


[Header("Item/Chest")]
public GameObject myChestContainer;
/// <summary>
/// Extra lift for the settled chest when a step raises it to the face: (0, 0.43, -0.2).
/// </summary>
public Vector3 chestRaiseOffset;
public Vector3 chestOpenPos;
public Vector3 chestClosedPos;
public bool isChestOpened;
public bool isChestActive;
public bool isChestSettled;
/// <summary>
/// Slowly sinks the settled chest toward -0.13 on y.
/// </summary>
public Vector3 settledOffset;
public bool isPotionActive;
public GameObject potionContainer;
public Vector3 chestTargetRot;
private float targetHappyness;
public GameObject potionMount;


[Header("Card Game")]
public bool isLookingAtCards;


[Header("Laughing")]
public List<LaughData> allLaughData = new List<LaughData>();
/// <summary>
/// Laugh preset, looked up by laughStringName. It holds the clip to play, mouth opening, head tilt,
/// and the strength and length that Laugh uses.
/// </summary>
[Serializable]
public class LaughData {
 public string laughStringName;
 public string laughClipName;
 public float laughStrength;
 public float laughLength;
 public float laughMouthOpen;
 public Vector3 headTiltTarget;
}
/// <summary>
/// Step indexes whose skipAudioClipOnFirstPlay has already been spent.
/// </summary>
public List<int> neverPlayOnFirst = new List<int>();
/// <summary>
/// Parallel lists of steps reached and text typed during chest guessing. They are used for
/// free-guess and repeat checks.
/// </summary>
public List<string> allRepeatWords = new List<string>();
public List<string> allRepeatWordsTyped = new List<string>();
/// <summary>
/// Handles of speech coroutines started from IEnumerators, kept so they can be stopped by handle.
/// </summary>
private List<Coroutine> talkingRoutines = new List<Coroutine>();

[Header("Looping Variables")]
float fastLoop;
float slowLoop;
float superSlowLoop;
float superFastLoop;
/// <summary>
/// Shows or hides the backing and head meshes to match isCryptMasterActivated, and hides the potion
/// and chest containers. Loading the rig is deferred 0.1 s through Invoke, so DelayedLoadFace runs
/// on a later frame.
/// </summary>
public void Process() {
  myBacking.SetActive(isCryptMasterActivated);
  myHeadMesh.SetActive(isCryptMasterActivated);

potionContainer.SetActive(false);
myChestContainer.SetActive(false);

  Invoke("DelayedLoadFace", 0.1f);
 }
 /// <summary>
 /// Loads the default rig as a first load, then allocates the sample buffer that GetTalkingVolume
 /// fills every frame, so volume reading must not happen before this runs. It also seeds mood,
 /// voice pitch, the eye pose and the first jaw targets. warmingUpRig is set to 5, so LateUpdate
 /// animates the face for five seconds even while the head is not activated.
 /// </summary>
 public void DelayedLoadFace() {
  
  LoadRig("cryptmaster01", true, Vector3.zero);

  samples = new float[qSamples];
  mood = 0.5f;
  // Random pitch between 0.85 and 1. SlowLoop picks a new value every second.
  targetVOPitch = UnityEngine.Random. Range(0.85f, 1f);
// Resting jaw angle. LateUpdate eases it toward 124.3 while talking, 123 while typing and 121
// otherwise.
jawRotBasePos = 123f;
Quaternion wind;
Quaternion wind2;
eyeRot = new Vector3(0f, 0f, -90f);
jawSwapDir = 1f;

haloTarg = 0f;
    wind = Quaternion.Euler(eyeRot);
    wind2 = Quaternion.Euler(eyeRot);

    eyeLeft.transform.localRotation = Quaternion.Lerp(eyeLeft.transform.localRotation, wind, Time.deltaTime * 22f);
    eyeRight.transform.localRotation = Quaternion.Lerp(eyeRight.transform.localRotation,  wind2, Time.deltaTime * 22f);

    UpdateJaw();
  warmingUpRig = 5f;

 }
 
  public void LoadAllScripts() {
    
  }

/// <summary>
/// Swaps the face rig. The previous instance is destroyed, and the entry in allFaceRigs whose
/// rigName matches _rigName ignoring case becomes currentFaceRig. A fresh instance of it is created
/// under laughingBone. Its tuning multipliers, renderers, halo, backdrop values and bones are
/// copied into fields that LateUpdate, Update and UpdateHeadPosition read every frame. If no name
/// matches, currentFaceRig keeps its earlier value, so that rig is instantiated again.
/// </summary>
public void LoadRig(string _rigName, bool _isFirst, Vector3 _startRot) {
 if (ingameRig != null) {

  // Only a non-first swap records the outgoing rig's ummm setting. With no rig present the value
  // is reset to false. DelayedProcessScript compares it with the new rig before playing the ummm
  // clip.
  if (!_isFirst) {
    prevRigUsesUmmmInterupt = ingameRig.usesCMUmmmInterupt;
  }
 
     
   Destroy(ingameRig.gameObject);
   ingameRig = null;
  } else {
    prevRigUsesUmmmInterupt = false;
  }
  foreach (FaceRig aFace in allFaceRigs) {
   if (aFace.rigName.ToLower() == _rigName.ToLower()) {
    currentFaceRig = aFace;
    break;
   }
  }
  if (currentFaceRig) {
    // The head controller is reset to a neutral position and rotation, and the rig's voice profile
    // is applied, before the new instance is made.
    myGameManager.myCryptMaster.headController.transform.localPosition = Vector3.zero;
    myGameManager.myCryptMaster.headController.transform.eulerAngles = Vector3.zero;

    myGameManager.myAudioManager.SetVoiceProfile(currentFaceRig.voiceProfile, null);
    GameObject rigObj = Instantiate(currentFaceRig.gameObject);
   FaceRig newRig = rigObj.GetComponent<FaceRig>();
   ingameRig = newRig;

   baseHeadRot = newRig.baseHeadRot;
   excentricMulti = newRig.excentricMulti;
   headTiltMulti = newRig.headTiltMulti;
   skittishEyesMulti = newRig.skittishEyesMulti;
   headTiltVerticalMulti = newRig.headTiltVerticalMulti;
   lipFlapLerpSpeed = newRig.lipFlapLerpSpeed;
   mouthAnimationMulti = newRig.mouthAnimationMulti;


   foreach(GameObject bGEffect in backgroundEffects) {
    bGEffect.SetActive(newRig.displayBGEffects);
   }

// The rig can supply its own scrolling backdrop texture with tiling and speed. Otherwise the
// default texture is used with a tiling and speed of 1.
if (newRig.optionalBackdropTexture) {
 myGameManager.blackBackdropRend.material.SetTexture("_Tileable", newRig.optionalBackdropTexture);
 myGameManager.blackBackdropRend.material.SetVector("_tiling",  newRig.backgroundTiling);
 myGameManager.blackBackdropRend.material.SetVector("_speed", newRig.backgroundScrollSpeed);
} else {
 myGameManager.blackBackdropRend.material.SetTexture("_Tileable", myGameManager.defaultBoxTexture);
 myGameManager.blackBackdropRend.material.SetVector("_tiling", new Vector2(1f, 1f));
 myGameManager.blackBackdropRend.material.SetVector("_speed", new Vector2(1f, 1f));
}



   // Parented under laughingBone with local values kept, so the laugh bob in LateUpdate moves the
   // whole rig.
   rigObj.transform.SetParent(laughingBone.transform,false);
   // Character rigs get their final scale at once. Other rigs start at zero, and LateUpdate's
   // non-character branch lerps them up to 1.7976 at rate 5, so they grow in.
   if (newRig.isCharacter) {
    rigObj.transform.localScale= Vector3.one * 1.7976f;;
   } else {
    rigObj.transform.localScale= Vector3.zero;;
   }
   rigObj.transform.localPosition = new Vector3(0.3f, -285f, 0f) + newRig.spawnOffset;
   rigObj.transform.eulerAngles = new Vector3(0f, -180f, 0f); 
   int count = 0;
   if (newRig.myAnimator != null) {
    myAnimator = newRig.myAnimator;
   }
   // The renderer lists are emptied and refilled from the new rig. Update writes the fade value to
   // every renderer listed, so they must match the live instance.
   allSkinnedRends.Clear();
   allRends.Clear();
   allRendsEyes.Clear();
   foreach (SkinnedMeshRenderer mesh in newRig.allSkinnedRends) {
    allSkinnedRends.Add(mesh);
   }
   foreach (MeshRenderer mesh in newRig.allRends) {
    allRends.Add(mesh);
   }
   foreach (MeshRenderer mesh in newRig.allRendsEyes) {
    allRendsEyes.Add(mesh);
   }
   if (newRig.mainFaceRend != null) {
    mainFaceRend = newRig.mainFaceRend;
   }
  
   


                if (newRig.haloRend != null) {
        haloRend = newRig.haloRend;
    } else {
        haloRend = null;
    }

      if (newRig.myHalo != null) {
        haloLine = newRig.myHalo;
    } else {
        haloLine = null;
    }






   // Bones are bound by position in allRigBones. Index 0 is head, 1 nose, 2 jaw, 3 and 4 the left
   // and right eyebrow, 5 and 6 the eyes, 7 and 8 the top and bottom lip. Then 9 and 10 are lip
   // corners, 11 and 12 eyelids, 13 tongue and 14 wind. Entries past 14 are ignored, and bones not
   // reached keep what an earlier rig assigned.
   if (newRig.isCharacter) {
    foreach (GameObject bone in newRig.allRigBones) {
     switch (count) {
     case 0:
      headBone = bone;
      break;
     case 1:
      noseBone = bone;
      break;
     case 2:
      jawBone = bone;
      break;
     case 3:
      eyebrowLeft = bone;
      break;
     case 4:
      eyebrowRight = bone;
      break;
     case 5:
      eyeLeft = bone;
      break;
     case 6:
      eyeRight = bone;
      break;
     case 7:
      topLip = bone;
      break;
     case 8:
      bottomLip = bone;
      break;
     case 9:
      leftCornerLip = bone;
      break;
     case 10:
      rightCornerLip = bone;
      break;
     case 11:
      eyeLidLeft = bone;
      break;
     case 12:
      eyeLidRight = bone;
      break;
     case 13:
      toungue = bone;
      break;
     case 14:
      windBone = bone;
      break;
     }
     count++;
    }
   }
   // Rest position of the head bone. UpdateHeadPosition adds the script's head offset to it.
   if (headBone) {
    baseHeadOffset = headBone.transform.localPosition;
   }
   // Passing false only sets canTrackLipSync back on and leaves the particles alone.
   StopLipSync(false);

  }
 }
  /// <summary>
  /// Editor context-menu entry that cycles through every rig in allFaceRigs.
  /// </summary>
  [ContextMenu("TestFaceRigs")]
  public void TestFaceRigs() {
    StartCoroutine(TestFaceRigsWait());
  }


  /// <summary>
  /// For each rig: hide the current instance, build the next one as LoadRig does, mark the head
  /// activated and play ShowCryptMaster. It stays up for 10 s, then HideCryptMaster runs and there
  /// is a 1 s pause before the next rig. Earlier instances are deactivated rather than destroyed.
  /// </summary>
  IEnumerator TestFaceRigsWait() {
    foreach (FaceRig aFace in allFaceRigs) {
      ingameRig?.gameObject.SetActive(false);
      currentFaceRig = aFace;

    myGameManager.myCryptMaster.headController.transform.localPosition = Vector3.zero;
    myGameManager.myCryptMaster.headController.transform.eulerAngles = Vector3.zero;

    myGameManager.myAudioManager.SetVoiceProfile(currentFaceRig.voiceProfile, null);
    GameObject rigObj = Instantiate(currentFaceRig.gameObject);
   FaceRig newRig = rigObj.GetComponent<FaceRig>();
   ingameRig = newRig;

   baseHeadRot = newRig.baseHeadRot;
   excentricMulti = newRig.excentricMulti;
   headTiltMulti = newRig.headTiltMulti;
   skittishEyesMulti = newRig.skittishEyesMulti;
   headTiltVerticalMulti = newRig.headTiltVerticalMulti;
   lipFlapLerpSpeed = newRig.lipFlapLerpSpeed;
   mouthAnimationMulti = newRig.mouthAnimationMulti;


   foreach(GameObject bGEffect in backgroundEffects) {
    bGEffect.SetActive(newRig.displayBGEffects);
   }

if (newRig.optionalBackdropTexture) {
 myGameManager.blackBackdropRend.material.SetTexture("_Tileable", newRig.optionalBackdropTexture);
 myGameManager.blackBackdropRend.material.SetVector("_tiling",  newRig.backgroundTiling);
 myGameManager.blackBackdropRend.material.SetVector("_speed", newRig.backgroundScrollSpeed);
} else {
 myGameManager.blackBackdropRend.material.SetTexture("_Tileable", myGameManager.defaultBoxTexture);
 myGameManager.blackBackdropRend.material.SetVector("_tiling", new Vector2(1f, 1f));
 myGameManager.blackBackdropRend.material.SetVector("_speed", new Vector2(1f, 1f));
}



   rigObj.transform.SetParent(laughingBone.transform,false);
   if (newRig.isCharacter) {
    rigObj.transform.localScale= Vector3.one * 1.7976f;;
   } else {
    rigObj.transform.localScale= Vector3.zero;;
   }
   rigObj.transform.localPosition = new Vector3(0.3f, -285f, 0f) + newRig.spawnOffset;
   rigObj.transform.eulerAngles = new Vector3(0f, -180f, 0f); 
   int count = 0;
   if (newRig.myAnimator != null) {
    myAnimator = newRig.myAnimator;
   }
   allSkinnedRends.Clear();
   allRends.Clear();
   allRendsEyes.Clear();
   foreach (SkinnedMeshRenderer mesh in newRig.allSkinnedRends) {
    allSkinnedRends.Add(mesh);
   }
   foreach (MeshRenderer mesh in newRig.allRends) {
    allRends.Add(mesh);
   }
   foreach (MeshRenderer mesh in newRig.allRendsEyes) {
    allRendsEyes.Add(mesh);
   }
   if (newRig.mainFaceRend != null) {
    mainFaceRend = newRig.mainFaceRend;
   }
  
   


                if (newRig.haloRend != null) {
        haloRend = newRig.haloRend;
    } else {
        haloRend = null;
    }

      if (newRig.myHalo != null) {
        haloLine = newRig.myHalo;
    } else {
        haloLine = null;
    }






   if (newRig.isCharacter) {
    foreach (GameObject bone in newRig.allRigBones) {
     switch (count) {
     case 0:
      headBone = bone;
      break;
     case 1:
      noseBone = bone;
      break;
     case 2:
      jawBone = bone;
      break;
     case 3:
      eyebrowLeft = bone;
      break;
     case 4:
      eyebrowRight = bone;
      break;
     case 5:
      eyeLeft = bone;
      break;
     case 6:
      eyeRight = bone;
      break;
     case 7:
      topLip = bone;
      break;
     case 8:
      bottomLip = bone;
      break;
     case 9:
      leftCornerLip = bone;
      break;
     case 10:
      rightCornerLip = bone;
      break;
     case 11:
      eyeLidLeft = bone;
      break;
     case 12:
      eyeLidRight = bone;
      break;
     case 13:
      toungue = bone;
      break;
     case 14:
      windBone = bone;
      break;
     }
     count++;
    }
   }
   if (headBone) {
    baseHeadOffset = headBone.transform.localPosition;
   }
   StopLipSync(false);
   isCryptMasterActivated = true;

   yield return StartCoroutine(ShowCryptMaster());
      yield return new WaitForSeconds(10f);
      isCryptMasterActivated = false;
      yield return StartCoroutine(HideCryptMaster());
      yield return new WaitForSeconds(1f);

    }
  }

  /// <summary>
  /// Sets a random offset on each axis within ±_shakeAmount. LateUpdate adds a fresh random jitter
  /// inside that range to the head controller each frame and decays the range toward zero at rate
  /// 12, so one call gives a short shake that fades out.
  /// </summary>
  public void ShakeRig( float _shakeAmount) {
    headShakeOffset = new Vector3(_shakeAmount * UnityEngine.Random.Range(-1f, 1f), _shakeAmount * UnityEngine.Random.Range(-1f, 1f) ,_shakeAmount * UnityEngine.Random.Range(-1f, 1f) );
    
  
    print("shaking rig!");
  }
  
 /// <summary>
 /// Case-insensitive lookup by GameObject name that skips null entries. Returns the first match, or
 /// null.
 /// </summary>
 public CryptmasterScript GetCryptScript(string _name) {
  CryptmasterScript myScript = null;
  foreach (CryptmasterScript script in allCryptScripts) {
   if (script) {
    if (_name.ToLower() == script.transform.name.ToLower()) {
     myScript = script;
     break;
    }
   }
  }
  return myScript;
 }
 /// <summary>
 /// Measures the voice level for lip sync. It copies the latest qSamples output samples from
 /// talkingSource, or from the microphone source when _isUsingMic, then computes RMS and decibels
 /// relative to refValue. Example: RMS 0.1 gives 0 dB and RMS 0.01 gives -20 dB. Silence gives the
 /// log of zero, negative infinity, which the clamp turns into -160. With tracking off or no audio
 /// manager, dbValue is forced to 0.
 /// </summary>
 void GetTalkingVolume(bool _isUsingMic) {
  if (canTrackLipSync && myGameManager.myAudioManager) {
    AudioSource source = myGameManager.myAudioManager.talkingSource;
    if (_isUsingMic) {
     source = myGameManager.myAudioManager.micAudioSource;
    }
    if (source) {
     source.GetOutputData(samples, 0);
     //rms

     int i = 0;
     float sum = 0f;
     for (i = 0; i < qSamples; i++) {
      sum += samples[i] * samples[i];
     }
     rmsValue = Mathf.Sqrt(sum / qSamples);
     dbValue = 20f * Mathf.Log10(rmsValue / refValue);
     if (dbValue < -160f)
      dbValue = -160f;
     // Keeps a sliding window of dB changes. An entry is removed only once the count exceeds 16,
     // so up to 17 values are averaged. Each value is previous minus current, so a falling level
     // counts as positive and a rising one as negative.
     if (allTurbVals.Count > 16) {
      allTurbVals.RemoveAt(0);
     }

     allTurbVals.Add((prevDbValue - dbValue));
     prevDbValue = dbValue;
     float averageTurb = 0f;
     foreach (float val in allTurbVals) {
      averageTurb += val;
     }
     averageTurb /= allTurbVals.Count;
     // Average change times 30, clamped to 0..50. Example: an average drop of 0.5 dB gives 15, and
     // any net rise gives 0. LateUpdate uses turbulence for jaw refresh rate, lip flap and tongue
     // motion.
     turbulence = Mathf.Clamp(averageTurb * 30f, 0f, 50f);
     // An interrupt plays only when all of these hold: FakeVoiceInterupt flagged one, the head is
     // not talking, none is playing, the voice is calm (turbulence under 5), the rig supports it,
     // and the step does not block it. DelayedShhh clears hasTriggeredShhh before its first wait,
     // so one trigger starts one routine.
     if (!isAudioTalking && hasTriggeredShhh && !isBlockingShhh && turbulence < 5 && currentFaceRig && currentFaceRig.doesSupportShhh && !doesScriptBlockShhh) {
      talkingRoutines.Add(StartCoroutine(DelayedShhh()));
     }
    }
  } else {
   dbValue = 0f;
  }
 }

 /// <summary>
 /// Marks that the player typed while the head was speaking rather than asking. This needs the
 /// component enabled, mood idling not blocked, no interrupt pending or playing, and the game not
 /// paused. Nothing plays here; GetTalkingVolume starts DelayedShhh on a later frame once the voice
 /// goes quiet.
 /// </summary>
 public void FakeVoiceInterupt(string _currText) {
   if (this.isActiveAndEnabled && !blockMoodIdle && !isBlockingShhh && !hasTriggeredShhh && !acceptsResponses && !myGameManager.isIngamePaused(""))  {
    hasTriggeredShhh = true;
   }
 }

 /// <summary>
 /// Counts the interrupt, plays a random clip from the rig's shhh pool after 0.05 s, and holds an
 /// angry face for four seconds. Mood steps from 0.2 toward 0.27 with the brows at 25.
 /// isBlockingShhh stays true the whole time, which stops GetTalkingVolume and FakeVoiceInterupt
 /// from starting another.
 /// </summary>
 IEnumerator DelayedShhh() {
  if (currentFaceRig && currentFaceRig.doesSupportShhh) {
    totalInterupts++;
   isBlockingShhh = true;
   hasTriggeredShhh = false;
   yield return new WaitForSeconds(0.05f);
   AudioClip interupt = myGameManager.myAudioManager.ReturnPoolAudio(currentFaceRig.allShhhListPool);
   myGameManager.myAudioManager.PlayVOClip(interupt);
  }
  moodLerper = 0.2f;
  angryBrow = 25f;
  yield return new WaitForSeconds(1f);
  moodLerper = 0.25f;
  angryBrow = 25f;
  yield return new WaitForSeconds(1f);
  moodLerper = 0.27f;
  angryBrow = 25f;
  yield return new WaitForSeconds(2f);
  
  isBlockingShhh = false;
 }
 /// <summary>
 /// Plays the LaughData entry whose laughStringName matches _laughType ignoring case, and returns
 /// its laughLength. Callers add 1 before waiting, because Laugh holds the face for laughLength and
 /// then one more second. An unknown name logs a warning, pauses the editor through Debug.Break and
 /// falls back to cm00. If the clip is missing no laugh starts, but the length is still returned.
 /// </summary>
 public float ProcessLaugh(string _laughType) {
  float myLength = 0f;
  bool doesCMMatch = false;
  foreach (LaughData data in allLaughData) {
   if (data.laughStringName.ToLower() == _laughType.ToLower()) {
    doesCMMatch = true;
   }
  }
  if (!doesCMMatch) {
   _laughType = "cm00";
     print("WARNING: LAUGH STARTED WITH NO LAUGH STRING!");
   Debug.Break();
  }
  foreach (LaughData data in allLaughData) {
   if (data.laughStringName.ToLower() == _laughType.ToLower()) {
    laughStrength = data.laughStrength;
    myLength = data.laughLength;
    laughLength = data.laughLength;
    AudioClip voLaugh = myGameManager.myAudioManager.ReturnSpeechAudio(data.laughClipName);
    if (voLaugh) {
     if (myGameManager.myAudioManager) {
      myGameManager.myAudioManager.laughSource.PlayOneShot(voLaugh);
     }
     headTiltTarg = data.headTiltTarget;
     jawboneLaughRot = data.laughMouthOpen;
     StartCoroutine("Laugh");
    } else {
      print("WARNING: CANNOT FIND LAUGH: " + data.laughClipName);
    }
    break;
   }
  }
  return myLength;
 }
 /// <summary>
 /// Sets mood from laughStrength; strength 0.5 gives 0.95, which Update treats as a high laugh.
 /// Both talking sources are paused, so speech resumes where it stopped. After laughLength the head
 /// tilt and jaw are released, and after one more second speech resumes. blockMoodIdle keeps
 /// SuperSlowLoop from overwriting mood and keeps Update from changing isAudioTalking meanwhile.
 /// </summary>
 IEnumerator Laugh() {
  if (myGameManager.myAudioManager) {
   moodLerper = (laughStrength * 0.9f) + 0.5f;
   blockMoodIdle = true;
   isAudioTalking = false;
   myGameManager.myAudioManager.talkingSource.Pause();
   myGameManager.myAudioManager.talkingSourceActual.Pause();
   angryBrow = -20f;
   yield return new WaitForSeconds(laughLength);
   moodLerper = 0.5f;
   headTiltTarg = Vector3.zero;
   jawboneLaughRot = 0f;
   yield return new WaitForSeconds(1f);
   myGameManager.myAudioManager.talkingSource.UnPause();
   myGameManager.myAudioManager.talkingSourceActual.UnPause();
   blockMoodIdle = false;
   isAudioTalking = true;
   angryBrow = 0f;
   laughStrength = 0f;
  }
 }
 /// <summary>
 /// Two-second smile: mood 0.665 then 0.65, lowered brows, and a lip offset of 1.2 that LateUpdate
 /// blends into the jaw and lip corners, then back to neutral 0.5.
 /// </summary>
 IEnumerator Happy() {
  moodLerper = 0.665f;
  angryBrow = -20f;
  happyLipOffset = 1.2f;
  yield return new WaitForSeconds(1f);
  moodLerper = 0.65f;
  angryBrow = -20f;
  yield return new WaitForSeconds(1f);
  happyLipOffset = 0f;
  moodLerper = 0.5f;
  angryBrow = 0f;
 }
 /// <summary>
 /// Lighter form of RapNod: in MiniDelayedRapNod the offsets are divided by 5 and the tilt by 2.
 /// </summary>
 public void MiniRapNod(float _nodSpeed, Vector3 _nodOffset, float _nodHeadTilt) {
  StartCoroutine(MiniDelayedRapNod(_nodSpeed, _nodOffset, _nodHeadTilt));
 }
 /// <summary>
 /// Two beats of _nodSpeed seconds, each with a new random head offset inside ±offset per axis.
 /// With t as the halved tilt, z is -t + (t - 1) and then t + (t - 1). For _nodHeadTilt 6, t is 3,
 /// giving -1 then 5; the first beat also adds 4 on y and the second 5 on x.
 /// </summary>
 IEnumerator MiniDelayedRapNod(float _nodSpeed, Vector3 _nodOffset, float _nodHeadTilt) {
  float delayer = _nodSpeed;
float offset = _nodOffset.x/5f;
  float yOffset = _nodOffset.y/5f;
  float zOffset = _nodOffset.z/5f;
  _nodHeadTilt /= 2f;
  headControllerMusicalOffset = new Vector3(UnityEngine.Random.Range(-offset, offset), UnityEngine.Random.Range(-yOffset, yOffset) ,UnityEngine.Random.Range(-zOffset, zOffset) );
  nodHeadTilt = new Vector3(0f, 4f, -_nodHeadTilt + (_nodHeadTilt - 1f));
  yield return new WaitForSeconds(delayer);
  
  headControllerMusicalOffset = new Vector3(UnityEngine.Random.Range(-offset, offset), UnityEngine.Random.Range(-yOffset, yOffset) , UnityEngine.Random.Range(-zOffset, zOffset) );
   nodHeadTilt = new Vector3(5f , 0f, _nodHeadTilt + (_nodHeadTilt - 1f));
  yield return new WaitForSeconds(delayer);

   nodHeadTilt = Vector3.zero;
 }

/// <summary>
/// Full-size nod on a rap beat, run by DelayedRapNod.
/// </summary>
public void RapNod(float _nodSpeed, Vector3 _nodOffset, float _nodHeadTilt) {
  StartCoroutine(DelayedRapNod( _nodSpeed,_nodOffset, _nodHeadTilt));
 }
 /// <summary>
 /// Same two-beat pattern with the raw offsets and tilt; for _nodHeadTilt 6 the z tilt is -1 then
 /// 11. At the end the tilt returns to zero, but headControllerMusicalOffset keeps its last value
 /// until another nod or closing the head clears it.
 /// </summary>
 IEnumerator DelayedRapNod(float _nodSpeed, Vector3 _nodOffset, float _nodHeadTilt) {
  
  float offset = _nodOffset.x;
  float yOffset = _nodOffset.y;
  float zOffset = _nodOffset.z;
  headControllerMusicalOffset = new Vector3(UnityEngine.Random.Range(-offset, offset), UnityEngine.Random.Range(-yOffset, yOffset) ,UnityEngine.Random.Range(-zOffset, zOffset) );
  nodHeadTilt = new Vector3(0f, 0f, -_nodHeadTilt + (_nodHeadTilt - 1f));
  yield return new WaitForSeconds(_nodSpeed);
  
  headControllerMusicalOffset = new Vector3(UnityEngine.Random.Range(-offset, offset), UnityEngine.Random.Range(-yOffset, yOffset) , UnityEngine.Random.Range(-zOffset, zOffset) );
   nodHeadTilt = new Vector3(0f, 0f, _nodHeadTilt + (_nodHeadTilt - 1f));
  yield return new WaitForSeconds(_nodSpeed);

   nodHeadTilt = Vector3.zero;
 }

 /// <summary>
 /// Tilt z goes -1, 9, -1 for 0.6 s each (nodAmount 5 gives -5 + 4 and 5 + 4), then resets.
 /// UpdateHeadPosition adds nodHeadTilt to the head rotation.
 /// </summary>
 IEnumerator Nod() {
  float nodAmount = 5f;
  float delayer = 0.6f;
  nodHeadTilt = new Vector3(0f, 0f, -nodAmount + (nodAmount - 1f));
  yield return new WaitForSeconds(delayer);
  nodHeadTilt = new Vector3(0f, 0f, nodAmount + (nodAmount - 1f));
  yield return new WaitForSeconds(delayer);
  nodHeadTilt = new Vector3(0f, 0f, -nodAmount + (nodAmount - 1f));
  yield return new WaitForSeconds(delayer);
  nodHeadTilt = Vector3.zero;
 }
 /// <summary>
 /// Side-to-side on x: -9, 7, -9 for 0.7 s each, then reset.
 /// </summary>
 IEnumerator Shake() {
  float nodAmount = 8f;
  float delayer = 0.7f;
  nodHeadTilt = new Vector3(-nodAmount-1, 0f , 0f);
  yield return new WaitForSeconds(delayer);
  nodHeadTilt = new Vector3(nodAmount-1, 0f, 0f);
  yield return new WaitForSeconds(delayer);
  nodHeadTilt = new Vector3(-nodAmount-1 , 0, 0f);
  yield return new WaitForSeconds(delayer);
  nodHeadTilt = Vector3.zero;
 }

 /// <summary>
 /// Random tilt of up to ±10 on x and ±5 on z for two seconds.
 /// </summary>
 public IEnumerator Thinking() {
  float nodAmount = 10f;
  float delayer = 2f;
  nodHeadTilt = new Vector3(nodAmount*UnityEngine.Random.Range(1f , -1f), 0f, nodAmount*UnityEngine.Random.Range(0.5f, -0.5f));
  yield return new WaitForSeconds(delayer);
  nodHeadTilt = Vector3.zero;
 }

 /// <summary>
 /// Runs only with a rig. disgustedTarg is 1.2 for 1.2 s; LateUpdate eases disgusted toward it,
 /// which lowers the brows and widens the lips. The disgust sound plays only when the rig allows
 /// it.
 /// </summary>
 public IEnumerator Disgust() {
  if (currentFaceRig) {
    disgustedTarg = 1.2f;
  if (currentFaceRig.doesPlayDisgustSounds && myGameManager.myAudioManager) {

    AudioClip sound = myGameManager.myAudioManager.ReturnPoolAudio("disgust");
    if (sound) {
      myGameManager.myAudioManager.laughSource.PlayOneShot(sound);
    }
  }
  yield return new WaitForSeconds(1.2f);
  disgustedTarg = 0;
  }

 }
 /// <summary>
 /// Four seconds of brows at 25 with mood stepping 0.2, 0.25, 0.27, 0.38, then back to neutral.
 /// </summary>
 public IEnumerator Angry() {
  moodLerper = 0.2f;

  angryBrow = 25f;
  yield return new WaitForSeconds(1f);
  moodLerper = 0.25f;
  angryBrow = 25f;
  yield return new WaitForSeconds(1f);
  moodLerper = 0.27f;
  angryBrow = 25f;
  yield return new WaitForSeconds(1f);
  moodLerper = 0.38f;
  angryBrow = 25f;
  yield return new WaitForSeconds(1f);
  angryBrow = 0f;
  moodLerper = 0.5f;
 }
 /// <summary>
 /// Runs once a second from UpdateCustomLoops and picks new random targets: wind sway, head tilt,
 /// eye, chest and item rotation, brow angles and voice pitch. LateUpdate, Update and
 /// UpdateHeadPosition ease toward them, so the face drifts between poses instead of jumping.
 /// </summary>
 void SlowLoop() {
  if (currentFaceRig) {
    windTarg = UnityEngine.Random.Range(-1f, 1f) * currentFaceRig.windStrength;
  }
  // Head tilt target. x is within ±8, times 1.375 when laughRot is 3, times the vertical
  // multiplier. y is within ±3 times headTiltMulti. z is between -12 and -16, minus 3.2 per
  // laughRot. A typing tilt weighted by isTypingLerp is added.
  headRotSlowLerp = new Vector3(UnityEngine.Random.Range(-8f, 8f) * ((laughRot / 8f)+1f)/1f * headTiltVerticalMulti, UnityEngine.Random.Range(-3f * headTiltMulti, 3f * headTiltMulti) ,  (UnityEngine.Random.Range(-12f , -16f) - (laughRot * 3.2f)) * headTiltVerticalMulti) + (typingHeadTilt * isTypingLerp * headTiltVerticalMulti);
  eyeRot = new Vector3(0f, UnityEngine.Random.Range(-8f * excentricMulti, 8f * excentricMulti), -90f) * excentricMulti;
chestTargetRot = new Vector3(UnityEngine.Random.Range(-5f, 5f), UnityEngine.Random.Range(-5f, 5f),UnityEngine.Random.Range(-5f, 5f));
  
  // Brow angle from mood. Mood 0.5 gives -17.5, which the left brow adds and the right brow
  // subtracts, so the two mirror each other.
  angryAdditionalBrow = (-mood * 35f);
  itemTargetRot = new Vector3(UnityEngine.Random.Range(-2f, 2f), UnityEngine.Random.Range(-3f, 3f), 0);
  eyebrowLift = new Vector3(0.265f, -90f, UnityEngine.Random.Range(-2f, 2f)  +  angryAdditionalBrow);
  eyebrowLiftRight = new Vector3(0.265f, -90f, UnityEngine.Random.Range(-2f, 2f)  - angryAdditionalBrow);
  targetVOPitch =  UnityEngine.Random. Range(0.85f, 1f);
  targetItemRot = Quaternion.Euler(new Vector3(UnityEngine.Random.Range(-15, 15), UnityEngine.Random.Range(-15, 15), UnityEngine.Random.Range(-15, 15)));
  // Each brow adder is a random ±0.029 minus angryBrow/1800; angryBrow 25 lowers it by about
  // 0.014. LateUpdate adds the eased adder to the brow height.
  leftEyebrowAdder = UnityEngine.Random.Range(-0.029f, 0.029f) + (-angryBrow / 1800f);
  rightEyebrowAdder = UnityEngine.Random.Range(-0.029f, 0.029f) + (-angryBrow / 1800f);
  eyeRotDir = UnityEngine.Random.Range(-0.3f, 0.3f);
  // Idle lip-corner twitch only while silent. While talking, LateUpdate computes the corners from
  // jaw motion instead.
  if  (!isAudioTalking) {
  cornerLipOffset = UnityEngine.Random.Range(-0.01f, 0.03f);
   } else {
  cornerLipOffset = 0f;
   }
 }
 /// <summary>
 /// Runs every 0.5 s and picks the eyelid target. While typing it becomes 0.75 on a 1 in 2 chance
 /// and otherwise keeps its value; when not typing it is 1. There is also a 1 in 25 chance of a
 /// blink, which sets -0.1. A blink in progress ends on the next tick. The result is lowered by
 /// angryBrow/110 and clamped to -0.1..1, so brows at 25 narrow an open eye to about 0.77.
 /// </summary>
 void FastLoop() {
  if (!isBlinking) {
    if (isTyping > 0.2f) {
      if (UnityEngine.Random.Range(0, 2) == 0) {
        eyeLidTarg = 0.75f;
        }
    } else {
      eyeLidTarg = 1f;
    }
   if (UnityEngine.Random.Range(0, 25) == 0) {
    eyeLidTarg = -0.1f;
    isBlinking = true;
    blinkCounter = 1f;
   }
  } else {
   isBlinking = false;
   eyeLidTarg = 1f;
  }
  eyeLidTarg = Mathf.Clamp(eyeLidTarg - (angryBrow / 110),  -0.1f, 1f);

  // Laugh bob target, scaled by laughStrength, so it is zero whenever no laugh is running. One
  // tick in ten also gives the eyes a small random distraction.
  laughingBoneOffset = (UnityEngine.Random.Range(3, -6) * laughStrength);
  if (UnityEngine.Random.Range(0, 10) == 0) {
   eyeDistractionOffset = UnityEngine.Random.Range(-1f , 1f);
  } else {
   eyeDistractionOffset = 0f;
  }
 }
 /// <summary>
 /// Picks the next jaw targets. jawSwapDir flips sign on each call, so the upper bound of the float
 /// range alternates between larger and smaller values. While talking, jawJiggle grows with
 /// jawboneRot and dbValue (20 dB adds 2 from the dB term alone) and topLipJitter picks a small
 /// flutter. When silent, all three fall to small fixed values.
 /// </summary>
 void UpdateJaw() {
  jawSwapDir = -jawSwapDir;
jawFloat = Mathf.Clamp(UnityEngine.Random.Range(0.05f, (0.2f + jawSwapDir / 2f) * (dbValue / 50f)) * Mathf.Lerp(turbulence/25f, 0.05f, 1f), 0f, 100f);
      if (isAudioTalking) {
       jawJiggle = Mathf.Clamp(UnityEngine.Random.Range(0f, (jawboneRot * mouthAnimationMulti)) * (dbValue / 50f) + (dbValue / 10f), 0f, 100f);
       topLipJitter = UnityEngine.Random.Range(-jawboneRot, jawboneRot) / 1400f * mouthAnimationMulti;
      }  else  { 
         jawJiggle = 0.05f;
     topLipJitter = 0f;
     jawFloat = 0.05f;
      } 
 }
 /// <summary>
 /// Every 0.14 s. While talking, the lip flutter is re-randomised and jawTrackSpeed follows
 /// dbValue, so the jaw jiggle lerps faster for louder speech; when silent it uses 64. A new
 /// skittish eye target within ±skittishEyesMulti is picked either way.
 /// </summary>
 void SuperFastLoop() {
  if (isAudioTalking) {
   topLipJitter = UnityEngine.Random.Range(-jawboneRot, jawboneRot) / 1400f;
   jawTrackSpeed = dbValue;
  } else {
   topLipJitter = 0f;
   jawTrackSpeed = 64f;
  }
  skittishEyesMultiTarg = UnityEngine.Random.Range(-skittishEyesMulti, skittishEyesMulti);
 }

 /// <summary>
 /// Every 5 s. Unless something sets blockMoodIdle, mood wanders to 0.45..0.55. The halo target is
 /// 0..0.7 one time in three and 0..0.2 otherwise; LateUpdate eases toward it at rate 0.5.
 /// </summary>
 void SuperSlowLoop() {

    if (!blockMoodIdle) {
  moodLerper = UnityEngine.Random.Range(0.45f , 0.55f);
    }


  if (UnityEngine.Random.Range(0, 3) == 0) {
    haloTarg = UnityEngine.Random.Range(0f , 0.7f);
  } else {
     haloTarg = UnityEngine.Random.Range(0f , 0.2f);
  }
 }

/// <summary>
/// Spawns a name effect under _mountObj, optionally on the UI layer, starts it, and returns its
/// showNPCDelay; DelayedProcessScript waits that long before letting the head move again. With no
/// prefab it returns 0. Either way the head controller stays frozen until a caller sets
/// canMoveHeadController.
/// </summary>
public float ShowNPCName(GameObject _myNPCEffectPrefab, bool _mountToUI, GameObject _mountObj) {
  float returnLength = 0f;

  canMoveHeadController = false;
isProcessingNPCName = true;
if (_myNPCEffectPrefab) {
GameObject npcEffect = Instantiate(_myNPCEffectPrefab);
NPCEffect myNpcEffect  =  npcEffect.GetComponent<NPCEffect>();
returnLength = myNpcEffect.showNPCDelay;
npcEffect.transform.position = _mountObj.transform.position;
npcEffect.transform.SetParent(_mountObj.transform, false);
npcEffect.transform.localScale = Vector3.one * (myNpcEffect.startScale);
if (_mountToUI) {

myGameManager.

ChangeLayersRecursively(npcEffect.transform, "UI");
}
myNpcEffect.myGameManager = myGameManager;
myNpcEffect.Process();
}
return returnLength;
}

/// <summary>
/// Toggles the typing line. Hiding leaves spell mode, hides the virtual keyboard, drops any queued
/// move and typed characters, and sets blockEnter. Showing unblocks typing, re-enters spell mode
/// and shows the keys. Both clear the text shown, so a partial entry is discarded.
/// </summary>
public void HideTextLine(bool _isHiding) {
  if (_isHiding) {


myGameManager.isInSpellMode = false;
myGameManager.myVirtualKeyboard.HideAllKeys();
myGameManager.queMovementDir = -1;
myGameManager.ClearSpellTexts();
myGameManager.allTypedSpellChars.Clear();
blockEnter = true;
myGameManager.myTextManager.UpdateAZText("", false, false, 0f);
  } else {
    myGameManager.isBlockingTyping = false;
myGameManager.isInSpellMode = true;
myGameManager.myVirtualKeyboard.UnhideKeys();
myGameManager.ClearSpellTexts();
myGameManager.allTypedSpellChars.Clear();
blockEnter = false;
myGameManager.myTextManager.UpdateAZText("", false, false, 0f);
  }

}


 /// <summary>
 /// Stops pending speech before a new foreground script. StopCoroutine with a string only stops
 /// coroutines started with that string name. Routines started from an IEnumerator are kept in
 /// talkingRoutines and stopped by handle; then the list is emptied and the audio manager stops its
 /// own.
 /// </summary>
 public void StopOtherTalkingRoutines() {
  StopCoroutine("SetTalkingClipsDelayed");
  StopCoroutine("StartRepeatScript");
  StopCoroutine("StartMarcoPoloDelayed");
  StopCoroutine("DelayedStartJibberish");
  StopCoroutine("DelayedShhh");
  foreach (Coroutine routine in talkingRoutines) {
   if (routine != null) {
    StopCoroutine(routine);
   }
  }
  talkingRoutines.Clear();
  myGameManager.myAudioManager.StopOtherTalkingRoutines();
 }
 /// <summary>
 /// True while a script is loading in DelayedProcessScript or the head is shown.
 /// isCryptmasterRunning below ignores the loading phase.
 /// </summary>
 public bool isCryptmasterRunningOrAttemptingToRun() {
  bool isRunning = false;
  if (isCryptmasterScriptLoading) {

    isRunning = true;
  }

if (isCryptMasterActivated) {
    isRunning = true;
  }
  return isRunning;
 }
 public bool isCryptmasterRunning() {
  bool isRunning = false;
if (isCryptMasterActivated) {
    isRunning = true;
  }
  return isRunning;
 }
 /// <summary>
 /// Invoked 0.5 s after each step begins loading; until then Update ignores the skip key.
 /// </summary>
 void ActivateSpacebarSkip() {
  allowSpaceSkip = true;
 }
 /// <summary>
 /// Runs the step of _script at currentCryptScriptStep. A first step also loads the script's rig,
 /// stops other speech, records the map tile, blocks typing, resets end-of-audio flags, stages
 /// chest or item props and shows the head. Every step then checks flag gates, the progress bar and
 /// chest counters; any of these can jump by setting the index and calling ProcessScript. Otherwise
 /// it applies pose, music, minigame and question settings and hands off to
 /// ProcessScriptStepsDelayed.
 /// </summary>
 IEnumerator DelayedProcessScript(CryptmasterScript _script, bool isFirstStep) {
    isCryptmasterScriptLoading = true;
   allowSpaceSkip = false;
   bool hasClearedAudio = false;
  // Background scripts leave current speech and queued VO audio alone; only a foreground first
  // step stops or clears them.
  if (isFirstStep && !_script.doesRunInBackground) {
   StopOtherTalkingRoutines();
  } 
  if (isFirstStep && !_script.doesRunInBackground) {
   myGameManager.myAudioManager.ClearVOAudio();
   hasClearedAudio = true;
  }

  Invoke("ActivateSpacebarSkip", 0.5f);

  yield return new WaitForSeconds(0.1f);

  bool doesScriptHaveAudio = false;
  // A script counts as voiced if any step names a clip or enables a non-empty override pool. This
  // decides whether VO is cleared, the talking sources are stopped and the ummm interrupt may
  // play.
  foreach (CryptmasterScript.EventStep stepCheck in _script.allEventSteps) {
   if (stepCheck.clipName != "" || (stepCheck.useOverrideClips && stepCheck.overrideClipPool != "")) {
    doesScriptHaveAudio = true;
    break;
   }
  }


  bool canRun = true;
  if (canRun) {
   if (isFirstStep) {//only run this on the first step
    print("RUNNING SCRIPT: " + _script.name);
    // An already current script is replaced. The text manager is asked to check its auto-script
    // reload before the reference is dropped.
    if (currentCryptScript) {
     print("WARNING: Clearing existing cryptscript!");
     myGameManager.myTextManager.CheckAutoScriptReload();
     currentCryptScript = null;
    }
    if ((!hasClearedAudio && !_script.doesRunInBackground) && doesScriptHaveAudio) {
     myGameManager.myAudioManager.ClearVOAudio();
    }
   }
   print("CURRENT SCRIPT STATE: " + _script.allEventSteps[currentCryptScriptStep].stepName + " of script: " + _script.name);
   if (isFirstStep) {
    // An empty currentRig uses the default rig. LoadRig gets false, so the outgoing rig's ummm
    // setting is recorded for the check below.
    if (_script.currentRig == "") {
     LoadRig("cryptmaster01", false, _script.allEventSteps[0].additionalHeadTilt);
    } else {
     LoadRig(_script.currentRig, false, _script.allEventSteps[0].additionalHeadTilt);
    }
    // Records the tile coordinates, level name and the refresh-at-end setting in the text manager
    // for use after the script.
    if (myGameManager
     && myGameManager.myCurrentMapPiece) {
     myGameManager.myTextManager.lastScriptDoesRefreshScriptAtEnd = _script.refreshScriptTileAtEnd;
     myGameManager.myTextManager.lastScriptX = myGameManager.myCurrentMapPiece.xPos;
     myGameManager.myTextManager.lastScriptY = myGameManager.myCurrentMapPiece.yPos;
     if (myGameManager.currentLevelFile) {
      myGameManager.myTextManager.lastMapScriptName = myGameManager.currentLevelFile.levelName;
     }
    }
    hideRigOnStart = false;
    if (!_script.doesRunInBackground) {
     myGameManager.myTextManager.ClearLocationTextOverlay();
    }
    if (currentFaceRig && _script && currentFaceRig.introPool != "" && !_script.doesRunInBackground) {
     myGameManager.myAudioManager.PlayPoolAudio(currentFaceRig.introPool);
    }
// When true, LateUpdate keeps the rig object inactive and does not move the head controller.
hideRigOnStart = _script.doesHideRigOnStart;
    // itemRef picks the word to guess: a random name from the chest word list whose name matches,
    // shown in the item name display. If no list matches, currentItemGuess keeps its earlier
    // value.
    if (_script.itemRef != "") {
     bool hasRes = false;
     foreach (SaveManager.NameList list in myGameManager.mySaveManager.allChestWordLookup) {
      if (list.enemyName.ToLower() == _script.itemRef.ToLower() && list.allEnemyNames.Count > 0) {
        currentItemGuess = list.allEnemyNames[UnityEngine.Random.Range(0, list.allEnemyNames.Count)];
        myGameManager.myTextManager.GenerateItemName(currentItemGuess, false);
        myGameManager.itemContainer.SetActive(true);
        hasRes = true;
       break;
      }
     }

    }

    if (!_script.doesRunInBackground) {
     myGameManager.FalseEnterSpell(0f, true);
     foreach (CharacterHUD hud in myGameManager.allCharacterUI) {
      hud.isBlockingMainBar = true;
     }
     // The backdrop fade restarts from 0 with the script's speed and delay. coverDoorBlackLerpOut
     // is cleared unless the backdrop is faked.
     myGameManager.blackBackdropFader = 0f;
     myGameManager.storedBlackBackdropFader = _script.fadeInSpeed;
     if (!_script.CryptMasterFakeBackground) {
      myGameManager.coverDoorBlackLerpOut = false;
     }

     myGameManager.blackFadeInDelay = _script.backdropFadeInDelay;

     myGameManager.isBlockingTyping = true;
     myGameManager.myTextManager.BreakSpellEntryText(0f);
     HideTextLine(true);
    }
    // Per-script resets: step index back to 0, end-of-audio actions off and no pending push-back.
    doesPushOnEnd = false;
    currScriptDelay = 0f;
    currentCryptScriptStep = 0;
    endAudioAdvance = false;
    endAudioClose = false;
    endAudioRevealTextInput = false;
    myGameManager.myTextManager.UpdateAZText("", false, false, 0f);
    myGameManager.textEntrySpacer.SetActive(false);

    myGameManager.myTextManager.HideAllWordText(true);

    if (myGameManager.myAudioManager) {
     if (doesScriptHaveAudio || _script.doesForceVOAudio) {
      myGameManager.myAudioManager.talkingSource.Stop();
      myGameManager.myAudioManager.talkingSourceActual.Stop();
     }
    }

    isChestActive = false;
    isChestOpened = false;
    isChestSettled = false;
    myChestContainer.gameObject.SetActive(false);
    // Scripts with instantFadeOut skip HideCryptMaster when they close.
    hasTransitionExit = !_script.instantFadeOut;



    if (currentFaceRig) {
      // The ummm clip plays only when all of these hold: this script took over another
      // (hasInteruptedScript from CheckScriptStack), the script is voiced, and the old and new
      // rigs agree on the interrupt setting. It adds 0.2 s before the step.
      if (prevRigUsesUmmmInterupt == currentFaceRig.usesCMUmmmInterupt && hasInteruptedScript && doesScriptHaveAudio) {
        print("WARNING: PLAYING CM UMMM INTERUPT!");
        if (myGameManager.myAudioManager && myGameManager.myAudioManager) {
      AudioClip laughVoice = myGameManager.myAudioManager.ReturnPoolAudio("ummInteruptPool");
      if (laughVoice) {
       myGameManager.myAudioManager.laughSource.PlayOneShot(laughVoice);
      }
     }
      yield return new WaitForSeconds(0.2f);
      hasInteruptedScript = false;
      }
    }
    // Outside release mode, a script set to spawn both an item and the head logs an error and
    // pauses the editor.
    if (!myGameManager.myTestBot.releaseMode) {
      if (_script.doesSpawnItem && _script.doesSpawnCryptMaster) {
        print("ERROR: CANNOT SPAWN ITEM AND CRYPTMASTER!");
        Debug.Break();
      }
    }
    

    if (_script.doesAutoRotate) {
      myGameManager.AutoRotateDirection(_script.autoRotateDirection );
    }
    
      
      // Item and chest path. The tile's container mesh moves to the head camera's layer. It is
      // rotated around the head camera by the world camera's yaw, the other way for look
      // directions 0 and 2, so it keeps its bearing in the head's view.
      if (_script.doesSpawnItem || _script.forceChestCollection) {

        if (myGameManager.myCurrentMapPiece.myCollectionContainer) {
         currentCollectionContainer = myGameManager.myCurrentMapPiece.myCollectionContainer;
        
        
        myGameManager.GameToCMLayer(currentCollectionContainer.myMesh);
       
        isChestItemGuessingActive = true;
        if (_script.overrideMusic == "") {
         myGameManager.myAudioManager.SetTalkingAudio("chesttalking01");
        } else {
         myGameManager.myAudioManager.SetTalkingAudio(_script.overrideMusic.ToLower());
        }
        float orientor = 1f;
        if (myGameManager.lookDirection == 2 || myGameManager.lookDirection == 0) {
     
     orientor = -1;
    }
        currentCollectionContainer.myMesh.transform.RotateAround(myGameManager.cmCamera.transform.position,new Vector3(0f,orientor,0f), myGameManager.myCameraObj.transform.eulerAngles.y);


        }


       // After 1.3 s the item named by SpawnItemNamePrefab rises from 5 above the mount. Fade and
       // scale speeds come from the script: fadeInSpeed times 5 and scaleSpeed times 50.
       yield return new WaitForSeconds(1.3f);
       myGameManager.myTextManager.tempBlockTopContainer = true;

       ShowItem(_script.SpawnItemNamePrefab, new Vector3(0,5, 0),false);
       cryptMasterFadeLerp = 0f;
       fadeSpeed = _script.fadeInSpeed * 5f;
       scalerSpeed = _script.scaleSpeed * 50f;
       // Guess counters are 5 plus cards plus bonusCards capped at 3. Example: 2 cards and 5 bonus
       // cards give 10. SubtractCounter removes one per paid guess, and Update shows them as
       // tokens.
       if (_script.doesSpawnItem && !_script.forceChestCollection) {

        ClearItemCounters();
        myGameManager.myTextManager.ClearItemName();

        totalCounters = 5 + myGameManager.mySaveManager.cards + Mathf.Clamp(myGameManager.mySaveManager.bonusCards, 0, 3);
        currentCounters = totalCounters;

        GenerateItemCounters(totalCounters, currentItemGuess);
        myGameManager.myTextManager.GenerateItemName(currentItemGuess, false);
        myGameManager.itemContainer.SetActive(true);
        myGameManager.mySaveManager.RunningInternalFlag("", "shownChestItems", "", "", "", "", "", isCryptMasterActivated, 1);

       }

       
       // The chest box starts at its closed position. Update moves it once isChestActive and
       // isChestOpened are set.
       if (_script.spawnItemBox) {
        myChestContainer.transform.localPosition = chestClosedPos;
        myChestContainer.gameObject.SetActive(true);
       }


       // A head already shown stays where it is. Otherwise it appears in place, or starts 500
       // below or above and slides in as LateUpdate lerps the controller back toward its offsets.
       if (!isCryptMasterActivated) {
        canMoveHeadController = true;
     
      if (!_script.spawnFromBottom && !_script.spawnFromTop) {
       headController.transform.localPosition = Vector3.zero;
       ActivateCryptMaster(true, false,_script.CryptMasterFakeBackground);
      } else {
       if (_script.spawnFromBottom) {
        headController.transform.localPosition = new Vector3(0f, -500f, 0f);
       }
       if (_script.spawnFromTop) {
        headController.transform.localPosition = new Vector3(0f, 500f, 0f);
       }
       ActivateCryptMaster(true, true, _script.CryptMasterFakeBackground);
      }
      }
      }

    // Head-only path. A starting sound pool found in allIntroVoices plays one random clip and sets
    // currScriptDelay, which ShowCryptMaster waits before growing the head.
    if (_script.doesSpawnCryptMaster) {
     myGameManager.myTextManager.tempBlockTopContainer = true;
     cryptMasterFadeLerp = 0f;
     fadeSpeed = _script.fadeInSpeed * 5f;
     scalerSpeed = _script.scaleSpeed * 50f;

     if (_script.startingSoundEffectPool != "") {
      foreach (SpellManager.IntroEffect effect in myGameManager.mySpellManager.allIntroVoices) {
       if (_script.startingSoundEffectPool.ToLower() == effect.effectName.ToLower()) {
        currScriptDelay = effect.timerDelay;
        myGameManager.myAudioManager.PlayClip(effect.allClips[UnityEngine.Random.Range(0, effect.allClips.Count)]);
        break;
       }
      }
     }
     if (!isCryptMasterActivated) {
     
      if (!_script.spawnFromBottom && !_script.spawnFromTop) {
       headController.transform.localPosition = Vector3.zero;
       ActivateCryptMaster(true, false,_script.CryptMasterFakeBackground);
      } else {
       if (_script.spawnFromBottom) {
        headController.transform.localPosition = new Vector3(0f, -500f, 0f);
       }
       if (_script.spawnFromTop) {
        headController.transform.localPosition = new Vector3(0f, 50f, 0f);
       }
       ActivateCryptMaster(true, true, _script.CryptMasterFakeBackground);
      }
      // With a name effect, the head stays frozen for the effect's delay before it may move.
      if (_script.showNPCName && _script.myNPCEffectPrefab) {
       float waitLength = ShowNPCName(_script.myNPCEffectPrefab, false, myGameManager.npcNameController);
       yield return new WaitForSeconds(waitLength);
       canMoveHeadController = true;
      } else {
       canMoveHeadController = true;
      }
     }

     
    }
   }
   // Flag gate. If the step lists flags and every one is set, the step is not played. Its runStep
   // becomes the next step, the text line is hidden, and ProcessScript queues the script again at
   // that step. A missing flag stops the check and the step runs normally.
   if (_script.allEventSteps[currentCryptScriptStep].allFlagNames.Count > 0) {
    bool doesAllPass = true;
    bool hasAFlag = false;
    foreach (string flagCheck in _script.allEventSteps[currentCryptScriptStep].allFlagNames) {
      bool checkResult = myGameManager.mySaveManager.CheckFlag(flagCheck);
      hasAFlag = true;
      if (!checkResult) {
       doesAllPass = false;
       print("unable to run, flag has NOT completed!");
       break;
      }
    }
    if (doesAllPass && hasAFlag) {
     currentCryptScript = _script;
     SetCryptMasterStep(_script.allEventSteps[currentCryptScriptStep].runStep);
     canRun = false;
     currentCryptScriptStep = nextCryptScriptStep;
     nextCryptScriptStep = -1;
     HideTextLine(true);
     ProcessScript(currentCryptScript, false, false);
    }
   }

   // The progress bar starts at 50 the first time a step turns it on. On question steps
   // ProgressBarEnd may jump to the success or fail step, which cancels this pass.
   if (_script.allEventSteps[currentCryptScriptStep].activateProgressBar && !isProgressActive) {
    currentProgress = 50f;
    isProgressActive = true;
   }
   if (_script.allEventSteps[currentCryptScriptStep].activateProgressBar && _script.allEventSteps[currentCryptScriptStep].isQuestion) {
    canRun = !ProgressBarEnd(_script, "default");
   }


   // Out of guesses on a chest question: final-answer music replaces the talking music and is
   // stored in overrideScriptMusic, so the music choice below keeps it.
   if (_script.allEventSteps[currentCryptScriptStep].isQuestion && isChestItemGuessingActive && _script.doesSpawnItem && currentCounters == 0 && !_script.doesBlockFinalItemClip && !_script.forceChestCollection) {
    myGameManager.myAudioManager.QuietTalkingMusics();
    myGameManager.myCryptMaster.overrideScriptMusic = "chestfinalanswertalking01";
    myGameManager.myAudioManager.SetTalkingAudio("chestfinalanswertalking01");
   }

   // With no counters left, the step's itemnamefail option sends the script to its warp step with
   // a fail sound, ends item guessing and marks the final guess. canRun is cleared so this pass
   // stops.
   if (_script.allEventSteps[currentCryptScriptStep].isQuestion && isChestItemGuessingActive && _script.doesSpawnItem && currentCounters <= 0 && !_script.forceChestCollection) {

    foreach (CryptmasterScript.TypeOptions option in _script.allEventSteps[currentCryptScriptStep].typeableStrings) {
     if (option.typeableString.Count > 0 && option.typeableString[0] == "itemnamefail") {
      int count = 0;
      foreach (CryptmasterScript.EventStep step in currentCryptScript.allEventSteps) {
       if (step.stepName.ToLower() == option.warpStepName.ToLower()) {
        currentCryptScriptStep = count;
        myGameManager.myAudioManager.PlayPoolAudio("tarotFailPool");

        canRun = false;

        isChestItemGuessingActive = false;
        isFinalGuessActive = true;
        ProcessScript(currentCryptScript, false, false);
        break;
       }
       count++;
      }
      break;
     }
    }
   }

   // Main step body. It is skipped when the test bot blocks the head or an earlier check already
   // redirected the script.
   if (!myGameManager.myTestBot.BlockCryptMaster && canRun) {
    endAudioAdvance = false;
    endAudioClose = false;
    endAudioRevealTextInput = false;
    currentCryptScript = _script;
    if (myGameManager.myAudioManager) {
     if (doesScriptHaveAudio || _script.doesForceVOAudio) {
      myGameManager.myAudioManager.talkingSource.Stop();
      myGameManager.myAudioManager.talkingSourceActual.Stop();
     }
    }

    // On step 0 the head bone is placed at the script's start pose, and UpdateHeadPosition gets a
    // huge speed. Lerp clamps its factor to 1, so head, eye and brow bones snap to their targets
    // instead of easing in.
    if (currentCryptScriptStep == 0) {
     scriptNodeHeadTilt = _script.startHeadTilt;
     scriptNodeHeadOffset = _script.startHeadOffset;
     if (headBone) {
      headBone.transform.localPosition = scriptNodeHeadOffset + baseHeadOffset;
      headBone.transform.localRotation = Quaternion.Euler(headRot + nodHeadTilt);
     }
     UpdateHeadPosition(999999f);
    }
    endAudioClose = _script.allEventSteps[currentCryptScriptStep].closeOnAudioEnd;
    endAudioAdvance = _script.allEventSteps[currentCryptScriptStep].advanceOnAudioEnd;
    // Per-step tilt, with z clamped to ±4. UpdateHeadPosition adds it to the slow random tilt.
    scriptNodeHeadTilt = new Vector3(_script.allEventSteps[currentCryptScriptStep].additionalHeadTilt.x, _script.allEventSteps[currentCryptScriptStep].additionalHeadTilt.y, Mathf.Clamp( _script.allEventSteps[currentCryptScriptStep].additionalHeadTilt.z, -4f,4f));
    scriptNodeHeadOffset = _script.allEventSteps[currentCryptScriptStep].additionalHeadOffset;

    // Music choice. doesBlockMusic silences talking music unless a foreground script's rig has its
    // own music or the script spawns an item. When music plays, the order is: chest music for item
    // scripts without an override, then overrideScriptMusic, then the rig's music if the script
    // has no override, then the script's override.
    bool doesProcessMusic = false;
    if (_script.doesBlockMusic) {
     if (currentFaceRig && !_script.doesRunInBackground) {
      if (currentFaceRig.myMusicName != "") {
       doesProcessMusic = true;
      }
     } else {
      doesProcessMusic = false;
     }
     if (_script.doesSpawnItem) {
      doesProcessMusic = true;
     }
    } else {
     doesProcessMusic = true;
    }
    if (doesProcessMusic) {
     myGameManager.myAudioManager.myOrchestralVolume = 1f;
     if (_script.doesSpawnItem && overrideScriptMusic == "") {
      myGameManager.myAudioManager.SetTalkingAudio("chesttalking01");
     } else if (overrideScriptMusic != "") {
      myGameManager.myAudioManager.SetTalkingAudio(overrideScriptMusic.ToLower());
     } else if (_script.overrideMusic == "") {
      myGameManager.myAudioManager.SetTalkingAudio(currentFaceRig.myMusicName.ToLower());
     } else {
      myGameManager.myAudioManager.SetTalkingAudio(_script.overrideMusic.ToLower());
     }
    } else {
     myGameManager.myAudioManager.myOrchestralVolume = 0f;
    }

    if (_script.doesSpawnItem && _script.allEventSteps[currentCryptScriptStep].openCMChest) {
     isChestActive = true;
    }

    // Foreground scripts block the enter key while a step runs; background scripts leave it free.
    if (!_script.doesRunInBackground) {
     blockEnter = true;
    } else {
     blockEnter = false;
    }
    hasNoAudio = false;

    // Talking steps take their interrupt block from the step, and non-talking steps always block
    // it. hasNoAudio marks a talking step with no clip name and no usable override pool; it only
    // feeds the warning below.
    if (_script.allEventSteps[currentCryptScriptStep].isTalking) {

      doesScriptBlockShhh = _script.allEventSteps[currentCryptScriptStep].blockShhhEffect;

    if ((_script.allEventSteps[currentCryptScriptStep].clipName == "" && !_script.allEventSteps[currentCryptScriptStep].useOverrideClips) ||   (_script.allEventSteps[currentCryptScriptStep].overrideClipPool == "" && _script.allEventSteps[currentCryptScriptStep].useOverrideClips)) {
     hasNoAudio = true;
    } else {
     hasNoAudio = false;
    }
    } else {
      doesScriptBlockShhh = true;
    }
    if (hasNoAudio && _script.allEventSteps[currentCryptScriptStep].advanceOnAudioEnd) {
     print("USER WARNING: NO AUDIO FILE ASSIGNED TO STATE: " + _script.allEventSteps[currentCryptScriptStep].stepName);
    }
       // Replays the player's last saved rap. The rapper is the one whose name equals the saved
       // rapper plus '_' plus the language. Saved lines and words alternate as speech clips, each
       // followed by a wait of its length. It plays only when the saved line count equals the
       // rapper's line length. Before every other clip it waits studioLineDelay and restarts the
       // battle beat with a random studio track.
       if (_script.allEventSteps[currentCryptScriptStep].readLastRap) {
     MiniGameManager.Rapper currTargRapper = null;
     foreach (MiniGameManager.Rapper rapper in myGameManager.myMiniGameManager.allRappers) {
      if (myGameManager.mySaveManager.lastRapperName.ToLower()+"_"+myGameManager.mySaveManager.language.ToLower() == rapper.rapperName.ToLower()) {
       currTargRapper = rapper;
      }
     }
     if (currTargRapper != null) {
      int currLength = currTargRapper.allRapList[0].rapLineLength;
      if (myGameManager.mySaveManager.lastSavedRapLines.Count == currLength) {
       List<string> playBackRapList = new List<string>();

       for (int i = 0; i < currLength; i++) {
        if (myGameManager.mySaveManager.lastSavedRapLines.Count > i) {
         playBackRapList.Add(myGameManager.mySaveManager.lastSavedRapLines[i]);
        }
        if (myGameManager.mySaveManager.lastSavedRapWords.Count > i) {
         playBackRapList.Add(myGameManager.mySaveManager.lastSavedRapWords[i]);
        }
       }
       if (currTargRapper != null) {
        bool isStartingSong = true;
        int playbackCount = 0;
        yield return new WaitForSeconds(0.05f);
        foreach (string rapLine in playBackRapList) {
         bool doesPlayWordCam = false;
         if (playbackCount >= playBackRapList.Count) {
          doesPlayWordCam = true;
         }
         float audTime = myGameManager.myCryptMaster.SetTalkingClips(rapLine, "", "", false, doesPlayWordCam);
         if (isStartingSong) {
          yield return new WaitForSeconds(currTargRapper.studioLineDelay);
          myGameManager.myAudioManager.StopOrchestralAudio("battle");
          myGameManager.myAudioManager.SetBattleAudio(currTargRapper.allBeatsStudio[UnityEngine.Random.Range(0, currTargRapper.allBeatsStudio.Count)], true);
          myGameManager.myAudioManager.PlayOrchestralAudio("battle");
          myGameManager.myAudioManager.PlayPoolAudio("waxCylinderStartPool");
          isStartingSong = false;
         }
         else {
          isStartingSong = true;
         }
         yield return new WaitForSeconds(audTime);
        }
        myGameManager.myAudioManager.PlayPoolAudio("waxCylinderStopPool");
        myGameManager.myAudioManager.StopOrchestralAudio("battle");
       }

      }

     } else {
      print("ERROR: CANNOT FIND RAPPER TO REPLAY WITH :" + myGameManager.mySaveManager.lastRapperName.ToLower());
     }
    }

    // At most one minigame per step, checked in order: cards, potion creation, tumbler, rap
    // battle. Each marks the minigame manager active; only potion creation shows the potion
    // container and marks the chest settled.
    if (_script.allEventSteps[currentCryptScriptStep].showCardGame) {
     myGameManager.HideCharacterBars(true);
     myGameManager.myMiniGameManager.isCarding = true;
     myGameManager.myMiniGameManager.ActivateCards(true, false);
     myGameManager.myMiniGameManager.isActive = true;
     isPotionActive = false;
     potionContainer.SetActive(false);
    } else if (_script.allEventSteps[currentCryptScriptStep].showPotionCreation) {
     myGameManager.HideCharacterBars(true);
     
     myGameManager.myInventory.isPotioning = true;
     myGameManager.myInventory.GenerateShop("potions", "potioncreation");
     myGameManager.myMiniGameManager.isActive = true;
     isPotionActive = true;
     isChestSettled = true;
     potionContainer.SetActive(true);
    } else if (_script.allEventSteps[currentCryptScriptStep].showTumblerGame ) {
     myGameManager.myMiniGameManager.ActivateTumbler(true, _script.tumblerRef);
     myGameManager.myMiniGameManager.isActive = true;
     isPotionActive = false;
     potionContainer.SetActive(false);
    } else if (_script.allEventSteps[currentCryptScriptStep].showRapBattle ) {
     myGameManager.HideCharacterBars(true);
     myGameManager.myMiniGameManager.isRapping = true;
     myGameManager.myMiniGameManager.ActivateRap(true, _script.currentRig);
     myGameManager.myMiniGameManager.isActive = true;
     myGameManager.myMenuManager.blockSpaceSkipOverride = true;
     isPotionActive = false;
     potionContainer.SetActive(false);
    }


    else {
     isPotionActive = false;
     potionContainer.SetActive(false);
     // Question steps either show the caret at once, or keep it hidden and set
     // endAudioRevealTextInput so CheckAudioFinishEvents shows it after the voice ends.
     if (_script.allEventSteps[currentCryptScriptStep].isQuestion) {
      if (_script.allEventSteps[currentCryptScriptStep].revealCaratBeforeAudio) {
       HideTextLine(false);
       endAudioRevealTextInput = false;
       myGameManager.myAudioManager.PlayPoolAudio("caratShowPool");
      } else {
       HideTextLine(true);
       endAudioRevealTextInput = true;
      }

     } else if (!_script.doesRunInBackground) {
      HideTextLine(true);
     }
    }

    // Stores the player's last text entry under the step's flagSaveName.
    if (_script.allEventSteps[currentCryptScriptStep].doesSavePrevResponse) {
     print("saving previous response to flag" + _script.allEventSteps[currentCryptScriptStep].flagSaveName);
     myGameManager.mySaveManager.AddExternalFlags(_script.allEventSteps[currentCryptScriptStep].flagSaveName, 0f, true, myGameManager.savedTextEntry, true);
    }
    // For talking steps, nextStep is resolved now into nextCryptScriptStep. It is used when the
    // voice ends if advanceOnAudioEnd is set.
    if (_script.allEventSteps[currentCryptScriptStep].nextStep != "" && _script.allEventSteps[currentCryptScriptStep].isTalking) {
     SetCryptMasterStep(_script.allEventSteps[currentCryptScriptStep].nextStep);
    }

    // Question steps accept responses. With interuptsBeforeConfirmSeconds and a positive limit,
    // Update counts interuptTimer down while the player can type, and at zero it jumps to
    // interuptStep.
    if (_script.allEventSteps[currentCryptScriptStep].isQuestion) {
     acceptsResponses = true;
         isInteruptingSeconds = false;
    if (_script.allEventSteps[currentCryptScriptStep].interuptsBeforeConfirmSeconds && _script.allEventSteps[currentCryptScriptStep].interuptSecondsMax > 0f) {
      interuptMaxTime = _script.allEventSteps[currentCryptScriptStep].interuptSecondsMax;
      interuptTimer = interuptMaxTime;
      interuptScriptStep = _script.allEventSteps[currentCryptScriptStep].interuptStep;
      isInteruptingSeconds = true;
    }

    } else {
     acceptsResponses = false;
    }

    // Raising the chest to the face lifts the settled chest by (0, 0.43, -0.2) in Update.
    if  (_script.allEventSteps[currentCryptScriptStep].raiseChestToFace) {
      chestRaiseOffset = new Vector3(0f, 0.43f , -0.2F);
    } else {
      chestRaiseOffset = Vector3.zero;
    }

    // The step's event strings go to the event manager in list order.
    for (int i = 0; i < _script.allEventSteps[currentCryptScriptStep].eventStrings.Count; i++) {
     myGameManager.myEventManager.ProcessEvent(_script.allEventSteps[currentCryptScriptStep].eventStrings[i]);
    }

    // Audio and emotes run in a separate coroutine; this method does not wait for them.
    StartCoroutine(ProcessScriptStepsDelayed(currentCryptScript));
   }
  }
   isCryptmasterScriptLoading = false;
 }
 /// <summary>
 /// Ends a progress challenge. At 99 or more it jumps to progressSucessStep with a win sound; at 1
 /// or less, to progressFailStep with a fail sound. The jump re-queues the script at that step.
 /// Returns true if a jump happened. Between 1 and 99, or with no step of that name in
 /// currentCryptScript, nothing changes.
 /// </summary>
 public bool ProgressBarEnd(CryptmasterScript _script, string _context) {
  bool doesEnd = false;
  if (_script.progressSucessStep != ""  && currentProgress >= 99f) {
   int count = 0;
   foreach (CryptmasterScript.EventStep step in currentCryptScript.allEventSteps) {
    if (step.stepName.ToLower() == _script.progressSucessStep.ToLower()) {
     currentCryptScriptStep = count;
     myGameManager.myAudioManager.PlayPoolAudio("chestWinPool");
     doesEnd = true;
     ProcessScript(currentCryptScript, false, false);
     break;
    }
    count++;
   }

  }
  if (_script.progressFailStep != ""  && currentProgress <= 1f) {
   int count = 0;
   foreach (CryptmasterScript.EventStep step in currentCryptScript.allEventSteps) {
    if (step.stepName.ToLower() == _script.progressFailStep.ToLower()) {
     currentCryptScriptStep = count;
     myGameManager.myAudioManager.PlayPoolAudio("chestFailPool");
     doesEnd = true;
     ProcessScript(currentCryptScript, false, false);
     break;
    }
    count++;
   }

  }
  return doesEnd;
 }
 /// <summary>
 /// Called when the head closes. It forgets the finished script and offers the front queue entry,
 /// the most recently queued one, to CheckScriptStack.
 /// </summary>
 void CheckStackForNewScripts() {
  currentActiveWaitingStack = null;
  currentCryptScript = null;

  if (allWaitingCMSStack.Count > 0) {
   
   CheckScriptStack(allWaitingCMSStack[0]);
  }
 }

 /// <summary>
 /// Entry point for starting a script or a later step of the current one. A first step is first
 /// swapped for its alternate-language script, then for any persistent chest replacement. The
 /// request goes to the front of allWaitingCMSStack with older entries after it. Duplicates by name
 /// are dropped, keeping the first, so a re-queued script moves to the front with its new isFirst.
 /// The front is then offered to CheckScriptStack. Returns false only for a null script; true does
 /// not mean it ran.
 /// </summary>
 public bool ProcessScript(CryptmasterScript _script, bool isFirstStep = true, bool isWaitingScript = false) {
  bool doesRun = true;

  if (isFirstStep) {//ONLY WANT TO MAKE ALT LANGUAGE SCRIPTS AT THE START
   foreach (SaveManager.AltLanguageScript langScript in myGameManager.mySaveManager.allAltLanguageScripts) {
    if (langScript.origScript.ToLower() == _script.name.ToLower()) {
     foreach (CryptmasterScript cmScript in allCryptScripts) {
      if (cmScript.name == langScript.altScript) {
       _script = cmScript;
       break;
      }
     }
    }
   }
   _script = CheckPersistentChestScripts(_script);
  }
  if (_script != null) {
   CryptMaster.CMSStack NewCMStack = new CryptMaster.CMSStack();
   NewCMStack.myCryptScript = _script;
   NewCMStack.isFirst = isFirstStep;
   if (!_script.doesRunInBackground) {
    NewCMStack.isBackgroundScript = false;
   } else {
    NewCMStack.isBackgroundScript = true;
   }

   // The queue is rebuilt from fresh copies, new request first, and then filtered into
   // allWaitingCMSStack.
   List<CryptMaster.CMSStack> myWaitingCMSStackCopy = new List<CryptMaster.CMSStack>();
   myWaitingCMSStackCopy.Add(NewCMStack);
   foreach (CryptMaster.CMSStack waitObj in allWaitingCMSStack) {
     CryptMaster.CMSStack waitMagicCopyObj = new CryptMaster.CMSStack();
     waitMagicCopyObj.isBackgroundScript = waitObj.isBackgroundScript;
     waitMagicCopyObj.isFirst = waitObj.isFirst;
     waitMagicCopyObj.myCryptScript = waitObj.myCryptScript;
   myWaitingCMSStackCopy.Add(waitMagicCopyObj);
   }
  allWaitingCMSStack.Clear();
  foreach (CryptMaster.CMSStack waitObj in myWaitingCMSStackCopy) {
   bool doesAdd = true;
   foreach (CryptMaster.CMSStack waitObj2 in allWaitingCMSStack) {
    if (waitObj.myCryptScript.name == waitObj2.myCryptScript.name) {
     doesAdd = false;
     break;
    }
   }
   if (doesAdd) {
    CryptMaster.CMSStack waitMagicCopyObj = new CryptMaster.CMSStack();
     waitMagicCopyObj.isBackgroundScript = waitObj.isBackgroundScript;
     waitMagicCopyObj.isFirst = waitObj.isFirst;
     waitMagicCopyObj.myCryptScript = waitObj.myCryptScript;
    allWaitingCMSStack.Add(waitMagicCopyObj);
   }
  }

  if (allWaitingCMSStack.Count > 0) {
   CheckScriptStack(allWaitingCMSStack[0]);
  }
  
  } else {
   doesRun = false;
  }

  return doesRun;
 }

 /// <summary>
 /// Swaps a script for the persistent script mapped to its name. Each tier is searched for the
 /// first entry whose baseScriptName matches the original name. Matching always uses the original
 /// name, so a later tier's match replaces an earlier one. A matching entry whose persistent script
 /// is missing ends that tier's search with no change.
 /// </summary>
 CryptmasterScript CheckPersistentChestScripts(CryptmasterScript _targ) {
  string origStore = _targ.name.ToLower();
  print("checking base script against other scripts: "+ _targ.name);
  foreach (SaveManager.PersistentScriptTier tier in myGameManager.mySaveManager.allPersistentScriptTiers) {
   foreach (SaveManager.PersistentScript pScript in tier.allPersistentScripts) {
    if (pScript.baseScriptName.ToLower() == origStore) {
     CryptmasterScript ret = ReturnCMS(pScript.persistentScriptName);
     if (ret) {
      _targ = ret;
      print("found match: " + pScript.baseScriptName + " to "+ pScript.persistentScriptName);
      break;
     } else {
      break;
     }
    }
   }
  }


  return _targ;
 }
 /// <summary>
 /// Decides whether a queued entry may start now. When a script is active, foreground or background
 /// requests replace a running background script, and both count as interrupts. A script marked
 /// neverOverrideBackdrop blocks everything, and so does a foreground script while the head is
 /// shown, unless the request is the same script, such as its next step. Blocked entries stay
 /// queued until CheckStackForNewScripts. An allowed entry becomes active, leaves the queue and
 /// starts in DelayedProcessScript; a first step also resets end-of-audio state and the step index.
 /// </summary>
 void CheckScriptStack(CryptMaster.CMSStack _waitScript) {
  bool isBlocked = false;
  bool doesRepBackground = false;
  hasInteruptedScript = false;
  bool doesInterupt = false;
  bool hasAudioForScript = false;
  // hasAudioForScript is computed only when something is active. With nothing running it stays
  // false, so starting does not stop the talking sources.
  if (currentActiveWaitingStack != null && currentActiveWaitingStack.myCryptScript != null) {
   doesInterupt = false;
   foreach (CryptmasterScript.EventStep check in _waitScript.myCryptScript.allEventSteps) {
    if (check.clipName != "" || (check.useOverrideClips && check.overrideClipPool != "")) {
     hasAudioForScript = true;
     break;
    }
   }


   if (currentActiveWaitingStack.isBackgroundScript && !_waitScript.isBackgroundScript) {//background scripts cancel out
    doesRepBackground = true;
    doesInterupt = true;
   }
    if (currentActiveWaitingStack.myCryptScript.neverOverrideBackdrop) {
      doesRepBackground = true;
      isBlocked = true;
    }
if (!currentActiveWaitingStack.isBackgroundScript && _waitScript.myCryptScript != currentActiveWaitingStack.myCryptScript
    && isCryptMasterActivated  && !doesRepBackground) {
     isBlocked = true;
     print("blocking run!");
    }
   if (currentActiveWaitingStack.isBackgroundScript && _waitScript.myCryptScript != currentActiveWaitingStack.myCryptScript  && _waitScript.isBackgroundScript) {//background scripts cancel out
     
     doesRepBackground = true;

     doesInterupt = true;
     print("forcing new background script!");
    }
  
  }
  if (!isBlocked) {
   currentActiveWaitingStack = null;
   // The entry is found by reference, so only an object still in the queue can start.
   foreach (CryptMaster.CMSStack check in allWaitingCMSStack) {
    if (check == _waitScript) {
     currentActiveWaitingStack = _waitScript;
    }
   }
   if (currentActiveWaitingStack != null) {
    hasInteruptedScript = doesInterupt;
    if (currentActiveWaitingStack.isFirst) {
     EndAudioEvents(hasAudioForScript);
     currentCryptScriptStep = 0;
     
    }
    
    StartCoroutine(DelayedProcessScript(currentActiveWaitingStack.myCryptScript, currentActiveWaitingStack.isFirst));

allWaitingCMSStack.Remove(currentActiveWaitingStack);

    
    
   } else {
    print("CANNOT FIND currentActiveWaitingStack!");
     }

  } else {
   print("CANNOT RUN: " + _waitScript.myCryptScript);
  }
  

 }

/// <summary>
/// Removes every queued entry for the named script. Matches are collected first because a List
/// cannot be changed while it is enumerated.
/// </summary>
void ClearStack(string _scriptName) {
    List<CryptMaster.CMSStack> deleteList = new List<CryptMaster.CMSStack>();
     foreach (CryptMaster.CMSStack check in allWaitingCMSStack) {
     if (check.myCryptScript.name == _scriptName) {
       deleteList.Add(check);
     }
    }
    foreach (CryptMaster.CMSStack check in deleteList) {
      allWaitingCMSStack.Remove(check);
    }

}



/// <summary>
/// Plays a speech clip by name and returns its length in seconds, or 0 if the save manager has no
/// such clip, so callers can wait for it. The coroutine handle is kept in talkingRoutines, so
/// StopOtherTalkingRoutines can cancel it.
/// </summary>
public float SetTalkingClips(string _clipName, string _optionalPreText, string _optionalPostText,  bool _doesPlayBothChannels, bool _isDetectingForEnd) {
  AudioClip thisClip = myGameManager.mySaveManager.ReturnSpeachAudio(_clipName);
  float returnTime = 0;
  if (thisClip != null) {
   returnTime = thisClip.length;
  } else {
   print("CLIP NOT FOUND! : " + _clipName);
  }
  talkingRoutines.Add(StartCoroutine(SetTalkingClipsDelayed(thisClip, _optionalPreText, _optionalPostText, _isDetectingForEnd)));
  return returnTime;
 }
 /// <summary>
 /// Starts the clip on talkingSource at once; that is the source GetTalkingVolume reads for lip
 /// sync. talkingDelay seconds later the clip starts on talkingSourceActual, so the mouth moves
 /// ahead of that source. A null clip still stops talkingSource and sets the end flag, but loads no
 /// subtitle and starts nothing on the second source. _isDetectingForEnd makes Update start the
 /// end-of-audio sequence once talkingSource stops.
 /// </summary>
 IEnumerator SetTalkingClipsDelayed(AudioClip _clip, string _optionalPreText, string _optionalPostText, bool _isDetectingForEnd) {
  if (myGameManager.myAudioManager) {
   currentTalkingClip = _clip;
   myGameManager.myAudioManager.talkingSource.Stop();
   myGameManager.myAudioManager.talkingSource.clip = currentTalkingClip;
   myGameManager.myAudioManager.talkingSource.Play();
   if (_clip != null) {
    myGameManager.mySubtitleManager.LoadSubtitle(_clip.name, _optionalPostText, _optionalPreText);
   }
   isDetectingForAudioEnd = _isDetectingForEnd;
   yield return new WaitForSeconds(talkingDelay);
   if (currentTalkingClip) {
    myGameManager.myAudioManager.talkingSourceActual.Stop();
    myGameManager.myAudioManager.talkingSourceActual.clip = currentTalkingClip;
    myGameManager.myAudioManager.talkingSourceActual.Play();
   }
  }
 }
 //allows for people to type things like THANK YOU and have it replaced
 //by macro "thank-you" in wordsounds pool
 public float ProcessWordSound(string _wordSound, bool _doesClear) {//returns length
  // Plays the sound for a typed word. It finds the first word-sound pair whose text pool contains
  // the lowercased word, plays one clip from its sound pool at half volume on laughSource, and
  // spawns the pair's optional spell effect. Returns the clip length, or 0 for an empty word, no
  // match or no clip.
  float length = 0f;
  _wordSound = _wordSound.ToLower();
  bool isValid = false; 
  if (_wordSound != "") {
   print("attempting wordsound:" + _wordSound);
   foreach (SpellManager.WordSounds pair in myGameManager.mySpellManager.allWordSounds) {
    if (!isValid) {
     foreach (SpellManager.WordPool pool in myGameManager.mySpellManager.allWordPools) {
      if (pool.detectionString.ToLower() == pair.wordSoundTextPool.ToLower() && pool.allWords.Contains(_wordSound) && !isValid) {
       print("found match for wordsound:" + _wordSound);
       AudioClip voiceSound = myGameManager.myAudioManager.ReturnPoolAudio(pair.wordSoundPool);
       if (voiceSound) {
        if (myGameManager.myAudioManager) {
         myGameManager.myAudioManager.laughSource.PlayOneShot(voiceSound , 0.5f);
        }
        length = voiceSound.length;
       }
       foreach (SpellManager.EffectsStats tempEffect in myGameManager.mySpellManager.allEffects) {
        if (tempEffect.effectName == pair.optionalSpellEffect) {
         if (pair.optionalSpellEffect != "") {
          Vector3 offsetPos = new Vector3(0, 0, 0);
          myGameManager.mySpellManager.SpawnEffect(myGameManager.SpellMountEffectSpawn.gameObject, tempEffect.effectName.ToLower(), 1f, "TextRender", offsetPos);
          break;
         }
        }
       }
       currentWordSound = "";
       isValid = true;
       break;
      }
     }
    }
   }
  }
  return length;
 }

 /// <summary>
 /// Plays one step once DelayedProcessScript has set it up. It waits for the intro sound on step 0
 /// and opens the chest if asked. A pre-audio laugh or emote plays and is waited for, and
 /// dictionary speech may follow. Then it picks the voice: an item-word tease, a repeat warning,
 /// the named clip or a pool clip. The final clip has end detection on, which leads to
 /// CheckAudioFinishEvents; with no audio that check is forced at once.
 /// </summary>
 IEnumerator ProcessScriptStepsDelayed(CryptmasterScript _currentCryptScript) {
  float allDelays = 0.1f;
  if (currentCryptScriptStep <= 0 && _currentCryptScript.startingSoundEffectPool != "") {
   foreach (SpellManager.IntroEffect effect in myGameManager.mySpellManager.allIntroVoices) {
    if (_currentCryptScript.startingSoundEffectPool.ToLower() == effect.effectName.ToLower()) {
     allDelays = effect.timerDelay;
     break;
    }
   }
  }
  yield return new WaitForSeconds(allDelays);
   if (myGameManager.myCurrentMapPiece.myCollectionContainer != null) {
   if (_currentCryptScript.allEventSteps[currentCryptScriptStep].openCMChest) {
    StartCoroutine("OpenChest");
   }
    }
  float delay2 = 1f;

  // Delay before speech is the laugh length plus 1, or an emote's fixed time. If several emotes
  // are set they all start and the last one checked sets the delay; for example, shake's 1.2 wins
  // over nod, disgust, happy and angry.
  if (_currentCryptScript.allEventSteps[currentCryptScriptStep].LaughBeforeAudio) {
   delay2 = ProcessLaugh(_currentCryptScript.allEventSteps[currentCryptScriptStep].laughNameString);
   delay2++;
  } else {
   delay2 = 0.1f;
   if (_currentCryptScript.allEventSteps[currentCryptScriptStep].makeCMAngryBefore) {
    StartCoroutine("Angry");
    delay2 = 1.5f;
   }
   if (_currentCryptScript.allEventSteps[currentCryptScriptStep].makeCMHappyBefore) {
    StartCoroutine("Happy");
    delay2 = 2f;
   }
   if (_currentCryptScript.allEventSteps[currentCryptScriptStep].makeCMDisgustedBefore) {
    StartCoroutine("Disgust");
    delay2 = 1.5f;
   }
   if (_currentCryptScript.allEventSteps[currentCryptScriptStep].makeCMNodBefore) {
    StartCoroutine("Nod");
    delay2 = 1.2f;
   }
   if (_currentCryptScript.allEventSteps[currentCryptScriptStep].makeCMShakeBefore) {
    StartCoroutine("Shake");
    delay2 = 1.2f;
   }
  }
  yield return new WaitForSeconds(delay2);
  float _dictTime = 0f;
  bool isDict = false;
  bool doesSkipOrig = false;
  // Dictionary speech runs only in English and only for rigs that use the ummm interrupt.
  // currentDictionary is the word to speak; a plural is mapped to its entry's singular name, which
  // is what gets spoken and subtitled.
  if (currentFaceRig && myGameManager.mySaveManager.language.ToUpper() == "ENG") {

   if ((_currentCryptScript.allEventSteps[currentCryptScriptStep].playWorldDictionary && currentFaceRig.usesCMUmmmInterupt) || (_currentCryptScript.allEventSteps[currentCryptScriptStep].playDictionaryInsteadOfClip && currentFaceRig.usesCMUmmmInterupt) || (_currentCryptScript.allEventSteps[currentCryptScriptStep].playDictionaryBeforeClip && currentFaceRig.usesCMUmmmInterupt)) {
     bool isPlural = false;
    String currDict = currentDictionary;
    bool hasPerformed = false;
    foreach (AudioManager.DictionaryAudio pair in myGameManager.myAudioManager.allCMDictionary) {
     if (!hasPerformed) {
      if (pair.pluralName == currDict) {
       isPlural = true;
       currDict = pair.dictionaryName;
      }
      if (pair.dictionaryName.ToLower() == currDict || isPlural) {
       // startPos 0, 1 or 2 sets where the filler clip goes: before the word; around it, as a
       // middle clip, then the word, then that clip's _End part; or after it. Steps that replace
       // their clip use the script_ variant of the filler pool.
       int startPos = UnityEngine.Random.Range(0, 3);
       String addString = "";
       if  (_currentCryptScript.allEventSteps[currentCryptScriptStep].playDictionaryInsteadOfClip || _currentCryptScript.allEventSteps[currentCryptScriptStep].playWorldDictionary) {
        hasPerformed = true; 
        if (_currentCryptScript.allEventSteps[currentCryptScriptStep].playDictionaryInsteadOfClip) {
         addString = "script_";
        }
        if (startPos <= 0) {
         AudioClip dictName =  myGameManager.myAudioManager.ReturnPoolAudio("dictionaryNullStart_"+ addString + pair.dictionaryType);
         _dictTime = dictName ? SetTalkingClips(dictName.name, "",currDict + "?"  , true,false) : 0f;
         yield return new WaitForSeconds(_dictTime  + 0.5f);
         _dictTime = SetTalkingClips(currDict, "",currDict  +  "?" , true,false);
         yield return new WaitForSeconds(_dictTime  + 0.5f);
        if (_currentCryptScript.allEventSteps[currentCryptScriptStep].playDictionaryInsteadOfClip && dictName) {
          doesSkipOrig = true;
         }
        }
        if (startPos == 1) {
         string retPre = myGameManager.mySubtitleManager.ReturnSubtitle("dictionaryNullMiddle_"+ addString + pair.dictionaryType  + "?");
         string retPost = myGameManager.mySubtitleManager.ReturnSubtitle(  retPre+"_End?");
         AudioClip dictName =  myGameManager.myAudioManager.ReturnPoolAudio("dictionaryNullMiddle_"+ addString + pair.dictionaryType);
         _dictTime = SetTalkingClips(dictName.name, retPre,currDict  + "? " + retPost  , true,false);
         yield return new WaitForSeconds(_dictTime  + 0.15f);
         _dictTime = SetTalkingClips(currDict, retPre, currDict  + "? " +  retPost , true,false);
         yield return new WaitForSeconds(_dictTime  + 0.15f);
         _dictTime = SetTalkingClips(dictName.name+"_End", "","", true,false);
         yield return new WaitForSeconds(_dictTime  + 0.5f);
         if (_currentCryptScript.allEventSteps[currentCryptScriptStep].playDictionaryInsteadOfClip && dictName) {
          doesSkipOrig = true;
         }
        }
        if (startPos >= 2) {
         AudioClip dictName =  myGameManager.myAudioManager.ReturnPoolAudio("dictionaryNullEnd_"+ addString + pair.dictionaryType);
         _dictTime = SetTalkingClips(currDict, currDict  + "?","", true,false);
         yield return new WaitForSeconds(_dictTime  + 0.15f);
         _dictTime = SetTalkingClips(dictName.name, currDict + "?", "" , true,false);
         yield return new WaitForSeconds(_dictTime  + 0.5f);
         if (_currentCryptScript.allEventSteps[currentCryptScriptStep].playDictionaryInsteadOfClip && dictName) {
          doesSkipOrig = true;
         }
        }

        isDict = true;
        break;
       }
       // A match on a step that speaks the dictionary before its clip says the word and then the
       // step's own clip, with end detection on the second. Because that flag is then set, the
       // clip choice after the 0.25 s wait is skipped.
       hasPerformed = true;
       if  (_currentCryptScript.allEventSteps[currentCryptScriptStep].clipName != "" || (_currentCryptScript.allEventSteps[currentCryptScriptStep].overrideClipPool != "" && _currentCryptScript.allEventSteps[currentCryptScriptStep].useOverrideClips)) {
        AudioClip myOrigClip = null;
        string orignalName =  "";
        if ((_currentCryptScript.allEventSteps[currentCryptScriptStep].useOverrideClips)) {
         myOrigClip  = myGameManager.myAudioManager.AssignAudioPool(_currentCryptScript.allEventSteps[currentCryptScriptStep].overrideClipPool);
         if (myOrigClip) {
          orignalName = myOrigClip.name;
         }
        } else {
         orignalName = _currentCryptScript.allEventSteps[currentCryptScriptStep].clipName;
         
        }
        string aString = myGameManager.mySubtitleManager.ReturnSubtitle(orignalName);
        _dictTime = SetTalkingClips(currDict, currDict + "?",aString ,true, false);
        doesSkipOrig = true;
        yield return new WaitForSeconds(_dictTime + 0.4f);
        SetTalkingClips(orignalName,  currDict + "?","" , true, true);
        yield return new WaitForSeconds(_dictTime  + 0.5f);
        break;
       }
      }
     }
    }
   }
  }

   if (currentCryptScript && !currentCryptScript.doesRunInBackground) {
   myGameManager.FalseEnterSpell(0f, true);
  }
  yield return new WaitForSeconds(0.25f);
  // After dictionary speech both talking sources are stopped before anything else plays.
  if (isDict && myGameManager.myAudioManager) {
   myGameManager.myAudioManager.talkingSource.Stop();
   myGameManager.myAudioManager.talkingSourceActual.Stop();
  }

  // Clip choice runs only when no earlier clip already has end detection on.
  if (!isDetectingForAudioEnd) {

   bool doesPlaySameAudio = true;
   bool hasFoundAudioToPlay = false;
   if (doesSkipOrig) {
    doesPlaySameAudio = false;
   }
   // With skipAudioClipOnFirstPlay, the first visit to this step index plays nothing and later
   // visits play the clip. neverPlayOnFirst is cleared whenever the head opens or closes.
   if (_currentCryptScript.allEventSteps[currentCryptScriptStep].skipAudioClipOnFirstPlay && !neverPlayOnFirst.Contains(currentCryptScriptStep)) {
    neverPlayOnFirst.Add(currentCryptScriptStep);
    doesPlaySameAudio = false;
   }
   if (doesPlaySameAudio) {
    // Item-word tease on chest questions. With hints off, counters left and at least two spent,
    // there is a 1 in 15 chance after a previous guess; a step with forceItemGuess always teases.
    // The head plays a guess lead-in, then speaks a decoy from ReturnGuessWord with end detection
    // on.
    if (_currentCryptScript.allEventSteps[currentCryptScriptStep].isQuestion && isChestItemGuessingActive && _currentCryptScript.doesSpawnItem && currentCounters > 0 && currentCounters < totalCounters - 1 && previousGuess != "" && !myGameManager.mySaveManager.hints && UnityEngine.Random.Range(0, 15) == 0 && !_currentCryptScript.forceChestCollection || (_currentCryptScript.allEventSteps[currentCryptScriptStep].forceItemGuess && isChestItemGuessingActive && _currentCryptScript.doesSpawnItem && currentCounters > 0 && !myGameManager.mySaveManager.hints && !_currentCryptScript.forceChestCollection)) {
     if (myGameManager.mySaveManager.language.ToUpper() == "ENG") {
      print("attempting to guess last guess!");
      String currDict = ReturnGuessWord(currentItemGuess, previousGuess);
      if (currDict != "") {
       currentTalkingClip = myGameManager.myAudioManager.AssignAudioPool("itemGuessPool");
       if (currentTalkingClip != null) {
        overrideEventClip = false;
        SetTalkingClips(currentTalkingClip.name, "", currDict + "?", true, false);
        hasFoundAudioToPlay = true;
       }
       yield return new WaitForSeconds(currentTalkingClip.length  + 0.15f);
       _dictTime = SetTalkingClips(currDict, "", currDict  + "?" , true,true);
         hasFoundAudioToPlay = true;
       previousGuess = "";
      }

     }
    }
    // Repeat warning: if this talking step appears more than once in the guessing record, the
    // repeat pool clip plays first. Steps with null in the name are left out.
    if (allRepeatWords.Contains(_currentCryptScript.allEventSteps[currentCryptScriptStep].stepName) && !hasFoundAudioToPlay
     && _currentCryptScript.allEventSteps[currentCryptScriptStep].isTalking && !_currentCryptScript.allEventSteps[currentCryptScriptStep].stepName.Contains("null")) {
     int checkForDouble = 0;
     foreach (string _string in allRepeatWords) {
      if (_string == _currentCryptScript.allEventSteps[currentCryptScriptStep].stepName) {
       checkForDouble++;
      }
     }
     if (checkForDouble > 1) {
      AudioClip dictName =  myGameManager.myAudioManager.ReturnPoolAudio("chestGuessRepeatPool");
      print("playing repeat clip first");
      SetTalkingClips(dictName.name,"","" , true,false);
      yield return new WaitForSeconds(dictName.length  + 0.3f);
     }
    }
    // A named clip takes priority over the override pool, and either is skipped once something has
    // already played.
    if (_currentCryptScript.allEventSteps[currentCryptScriptStep].clipName != "" && !_currentCryptScript.allEventSteps[currentCryptScriptStep].useOverrideClips && !hasFoundAudioToPlay) {
     SetTalkingClips(_currentCryptScript.allEventSteps[currentCryptScriptStep].clipName, "","", true, true);
     hasFoundAudioToPlay = true;
    }
    if ((_currentCryptScript.allEventSteps[currentCryptScriptStep].useOverrideClips) && !hasFoundAudioToPlay) {
     currentTalkingClip = myGameManager.myAudioManager.AssignAudioPool(_currentCryptScript.allEventSteps[currentCryptScriptStep].overrideClipPool);
     if (currentTalkingClip != null) {
      overrideEventClip = false;
      SetTalkingClips(currentTalkingClip.name, "", "", true, true);
      hasFoundAudioToPlay = true;
     }
    }
   }
   // With nothing to play, the end-of-audio sequence is forced, so advance, close or caret actions
   // still happen.
   if (!hasFoundAudioToPlay) {
     CheckForAudioEnd(true);
   }
  }
 }

 /// <summary>
 /// Picks a decoy for the guess tease. The item's family is the dictionaryType of the entry named
 /// exactly _actualItemname. Candidates are entries in that family, or every entry if none matched,
 /// whose name length equals the item's, minus any whose clip name equals _prevGuess. Example: for
 /// sword, family entries sword, spear, axe and flail give sword, spear and flail. Returns a random
 /// candidate's clip name, or empty when none remain.
 /// </summary>
 string ReturnGuessWord(string _actualItemname, string _prevGuess){
  string returnItemName = "";
  List <string> allClips = new List<string>();
  List <string> allClipFinals = new List<string>();
  string itemFamily = "";
  foreach (AudioManager.DictionaryAudio pair in myGameManager.myAudioManager.allCMDictionary) {
   if (pair.dictionaryName == _actualItemname) {
    itemFamily = pair.dictionaryType;
    break;
   }
  }




  foreach (AudioManager.DictionaryAudio pair in myGameManager.myAudioManager.allCMDictionary) {
   if (pair.dictionaryType == itemFamily || itemFamily == "") {
    if (pair.dictionaryName.Length == _actualItemname.Length) {
     allClips.Add(pair.myAudioClip.name);

    }
    
   }
   
  }

  foreach (string pair in allClips) {
   if (pair != _prevGuess) {
    allClipFinals.Add(pair);
   }

  }
  if (allClipFinals.Count > 0) {
   returnItemName = allClipFinals[UnityEngine.Random. Range(0, allClipFinals.Count)];
  }

  return returnItemName;
 }

 /// <summary>
 /// After _delay, sets the radial effect intensity to a random value within ±_str every 0.1 s,
 /// _count times; the last value stays.
 /// </summary>
 public void DistortEffect(float _str, int _count, float _delay) {
  StartCoroutine(DistortionEffectDelayed(_str, _count, _delay));
 }
 IEnumerator DistortionEffectDelayed(float _str, int _count, float _delay) {
  float str = _str;

  yield return new WaitForSeconds(_delay);
  for (int i = 0; i < _count; i++) {
   myGameManager.myCMRadial.Intensity = UnityEngine.Random.Range(-str, str); 
   yield return new WaitForSeconds(0.1f);
  }

 }
 /// <summary>
 /// Called every frame that talking audio is silent, and when skipping. Once a detected clip has
 /// stopped, or at once when forced, it starts CheckAudioFinishEvents and clears the flag, so one
 /// clip triggers the sequence once.
 /// </summary>
 void CheckForAudioEnd(bool _doesForceEnd) {
  if (myGameManager.myAudioManager) {
   if ((isDetectingForAudioEnd && !myGameManager.myAudioManager.talkingSource.isPlaying) || _doesForceEnd) {
    if (currentCryptScript != null) {
     StartCoroutine(CheckAudioFinishEvents(currentCryptScript));
    }
    isDetectingForAudioEnd = false;
   }
  }
 }
 /// <summary>
 /// Plays the container's open sound and marks the chest settled after 3 s. Settling lets Update
 /// raise it by chestRaiseOffset and sink it by settledOffset.
 /// </summary>
 IEnumerator OpenChest() {
  if (currentCollectionContainer && currentCollectionContainer.openClip != "") {
   myGameManager.myAudioManager.PlayPoolOrGeneric(currentCollectionContainer.openClip);
  }
  yield return new WaitForSeconds(1f);
  yield return new WaitForSeconds(2f);
  isChestSettled = true;
 }
 /// <summary>
 /// Runs a follow-up script. When repeats are not allowed it first plays a repeat voice and waits 2
 /// s.
 /// </summary>
 IEnumerator StartRepeatScript(CryptmasterScript _repeatScript, bool _isFirst, bool _doesAllowRepeats) {
  if (!_doesAllowRepeats) {
   AudioClip voLaugh = myGameManager.myAudioManager.ReturnPoolAudio("repeatItem");
   if (voLaugh && myGameManager.myAudioManager) {
    myGameManager.myAudioManager.laughSource.PlayOneShot(voLaugh);
   }
   yield return new WaitForSeconds(2f);
    
  }
  ProcessScript(_repeatScript, _isFirst, false);
 }
 /// <summary>
 /// On success the marco polo win script runs after 1 s; on failure a polo call plays at _volume
 /// after 1 s. The handle is tracked, so a new foreground script stops it.
 /// </summary>
 public void StartMarcoPolo(bool _sucess, float _volume) {
  talkingRoutines.Add(StartCoroutine(StartMarcoPoloDelayed(  _volume , _sucess)));
 }
 IEnumerator StartMarcoPoloDelayed(float _volume,  bool _sucess) {
  if (_sucess) {
    yield return new WaitForSeconds(1f);
   ProcessScript(myGameManager.myMiniGameManager.marcoPoloWinScript, true, false);
  } else {
    yield return new WaitForSeconds(1f);
   AudioClip sound = myGameManager.myAudioManager.ReturnPoolAudio("poloPool");
   if (sound && myGameManager.myAudioManager) {
    myGameManager.myAudioManager.laughSource.PlayOneShot(sound, _volume);
   }
  }
 }
 /// <summary>
 /// Handles typed text outside the step's own options. Each word pool that contains the text
 /// records a running flag with the current enemy and item names, but only counts if the save
 /// manager's flag check then passes. If nothing counted and neither the head nor chest guessing is
 /// active, response pools are tried. Swear words go through CheckSwearJar, and others start a
 /// random follow-up, through StartRepeatScript when the text equals previousRepeat. Returns true
 /// when something handled the text.
 /// </summary>
 public bool CheckCurrentIngameStrings(string _typedString) {
  ///STRINGCHECKS
  bool isValid = false;

  
  foreach (SpellManager.WordPool pool in myGameManager.mySpellManager.allWordPools) {
   foreach (string word in pool.allWords) {
    if (word.ToLower() == _typedString.ToLower()) {
     string enemyName2 = "";
     if (myGameManager.currentlyLoadedEnemy !=  null) {
      enemyName2 = myGameManager.currentlyLoadedEnemy.enemyName;
     }
     string itemName = "";
     if (myGameManager.myCryptMaster.currentCryptScript != null) {
      itemName = currentItemGuess;
     }
     myGameManager.mySaveManager.RunningInternalFlag(pool.detectionString.ToLower(), "", _typedString, "", enemyName2 , itemName, "", isCryptMasterActivated, 1);
     print("HAS FOUND: " + pool.detectionString);
     isValid = true;
     break;
     
    }
   }
  }
  if (isValid && !myGameManager.mySaveManager.CheckAllFlags(false)) {
   isValid = false;
  }

  if (!isValid && !isCryptMasterActivated && !isChestItemGuessingActive) {
   foreach (SpellManager.CryptMasterResponses pool in myGameManager.mySpellManager.allResponses) {
    if (!isValid) {
     foreach (string word in pool.allWords) {
      if (word.ToLower() == _typedString.ToLower() && !isValid) {
       bool isBlocked = false;
       if (pool.doesIgnoreRepeats) {
        previousRepeat = "";
       }
       if (pool.isSwearWord) {
        isBlocked = CheckSwearJar(_typedString.ToLower(), pool.swearJarAdder);
        if (isBlocked) {
         isValid = true;
        }
       }
       if (!isBlocked) {
        if (_typedString.ToLower() == previousRepeat) {
        talkingRoutines.Add(StartCoroutine(StartRepeatScript(pool.allFollowUpSpeaches[UnityEngine.Random.Range(0, pool.allFollowUpSpeaches.Count)], true, pool.allowRepeats)));
        previousRepeat = "";
        isValid = true;
        break;
        
       } else {
        ProcessScript(pool.allFollowUpSpeaches[UnityEngine.Random.Range(0, pool.allFollowUpSpeaches.Count)], true, false);
        isValid = true;
        break;
       }
       }
      }
     }
    }
   }
   }
   // Typing the same unmatched text as previousRepeat runs a random script from allRepeatScripts.
   if (!isValid) {
    if (_typedString.ToLower() == previousRepeat) {
     print("REPEAT NON RESPONSE!");
     ProcessScript(allRepeatScripts[UnityEngine.Random.Range(0, allRepeatScripts.Count)], true, false);
     isValid = true;
    }
   }
   return isValid;
 }
 /// <summary>
 /// Picks a reaction to a swear word and adds to the swear jar. With the mana orb visible and mana
 /// left, favourites come first: the word's base form counts when the favourite is unrestricted or
 /// holds the top count. Its count then rises, and a tier whose min..max holds the new count may
 /// start a passive script by percent chance. Random.Range(0, 100) &lt; 30 is a 30% chance. Returns
 /// true when a script started.
 /// </summary>
 bool CheckSwearJar(string _textLine, int _swearCost) {
  bool doesOverride = false;
  bool doesOverrideFav = false;
  if (myGameManager.mySaveManager.isManaOrbVisible && myGameManager.myManaContainer.myCount > 0) {
   int highestFavorite = 0;
   foreach (SpellManager.FavoriteSwearWords favWord in myGameManager.mySpellManager.allFavoriteSwearWords) {
    if (favWord.favoriteWordTypeCount > highestFavorite) {
     highestFavorite = favWord.favoriteWordTypeCount;
    }
   }

   foreach (SpellManager.FavoriteSwearWords favWord in myGameManager.mySpellManager.allFavoriteSwearWords) {
    string storedVal = myGameManager.mySaveManager.ReturnLookup("word",_textLine);
       if (favWord.favoriteWordBase == storedVal) {
        if (favWord.onlyPlayIfFavorite && favWord.favoriteWordTypeCount == highestFavorite || !favWord.onlyPlayIfFavorite) {
         favWord.favoriteWordTypeCount++;
         foreach (SpellManager.FavoriteSwearScript favWordScript in favWord.allFavoriteScripts) {
          if (favWord.favoriteWordTypeCount >= favWordScript.minFavoriteCount && favWord.favoriteWordTypeCount <= favWordScript.maxFavoriteCount && favWordScript.allPassiveScripts.Count > 0) {
           if (UnityEngine.Random.Range(0, 100) < favWordScript.passivePlayChance) {
            print("playing favorite swearword response!");
            ProcessScript(favWordScript.allPassiveScripts[UnityEngine.Random.Range(0, favWordScript.allPassiveScripts.Count)], true, false);
            doesOverride = true;
            doesOverrideFav = true;
            break;
           }
         
          
          }
         }
        }
       }
   }
  }

  // Without a favourite reaction, only the first jar layer whose min..max holds swearJarCount is
  // used. With mana available the jar grows by the cost clamped to 1..99. A speech script may play
  // if the layer's check flag test passes, otherwise a passive script by chance. Layers are
  // skipped without mana unless doesIgnoreSoulStone. After a favourite reaction the jar grows by
  // the unclamped cost.
  if (!doesOverrideFav) {
  foreach (SpellManager.SwearJarLayer pair in myGameManager.mySpellManager.mySwearJar.allSwearJarLayers) {
   if ((myGameManager.mySaveManager.isManaOrbVisible && myGameManager.myManaContainer.myCount > 0) || pair.doesIgnoreSoulStone) {
    if (myGameManager.mySaveManager.swearJarCount <= pair.swearJarMaxVal && myGameManager.mySaveManager.swearJarCount >= pair.swearJarMinVal ) {
      if (myGameManager.mySaveManager.isManaOrbVisible && myGameManager.myManaContainer.myCount > 0) {
        myGameManager.mySaveManager.AddToSwearJar(Mathf.Clamp(_swearCost, 1, 99));
      }
      if (pair.allSpeechScripts.Count > 0 && myGameManager.mySaveManager.CheckFlag("ext-null/0/"+ pair.speechCheckFlag + "/")) {
       myGameManager.mySaveManager.AddExternalFlags(pair.speechCheckFlag, 0f, true, "Y" );
        if (UnityEngine.Random.Range(0, 100) < pair.SpeechPlayChance) {
       ProcessScript(pair.allSpeechScripts[UnityEngine.Random.Range(0, pair.allSpeechScripts.Count)], true, false);
       doesOverride = true;
       break;
       }

      }
      if (pair.allPassiveScripts.Count > 0) {
       if (UnityEngine.Random.Range(0, 100) < pair.passivePlayChance) {
        ProcessScript(pair.allPassiveScripts[UnityEngine.Random.Range(0, pair.allPassiveScripts.Count)], true, false);
        doesOverride = true;
        break;
       }
      }
      break;
     }
    }
   }
  } else if (myGameManager.mySaveManager.isManaOrbVisible && myGameManager.myManaContainer.myCount > 0) {
    myGameManager.mySaveManager.AddToSwearJar(_swearCost);
  }

  return doesOverride;


 }

 /// <summary>
 /// Spends a guess counter during chest guessing. allRepeatWords and allRepeatWordsTyped are
 /// parallel lists of steps reached and text typed. Typing text that already led to the same step
 /// is free. Steps with null in the name always cost one. Both lists grow on every counted call,
 /// previousGuess becomes the typed text either way, and collection chests never spend counters.
 /// </summary>
 void SubtractCounter(string _typedString, string _targetState) {
  bool shouldSubtractCount = true;
  if (myGameManager.myCryptMaster.currentCryptScript && myGameManager.myCryptMaster.currentCryptScript.forceChestCollection) {
    shouldSubtractCount = false;
  }
  if (isChestItemGuessingActive && shouldSubtractCount) {
    int count = 0;
    bool hasNoDoublePosterFound = true;
    if (_targetState.Contains("null")){
      hasNoDoublePosterFound = true;
    } else {
      foreach (string repeatOne in allRepeatWords) {
        if (repeatOne == _targetState && allRepeatWordsTyped[count] == _typedString) {
          hasNoDoublePosterFound = false;
          break;
        }
        count++;
      }
    }
    if (hasNoDoublePosterFound) {
      currentCounters--;
      previousGuess = _typedString;
    } else {
      print("WARNING: Free guess detected on repeat!");
      previousGuess = _typedString;
    }
   allRepeatWords.Add(_targetState);
   allRepeatWordsTyped.Add(_typedString);
  }
 }
 public bool CheckCurrentTypeableStrings(string _typedString) {

  bool doesOverride = false;

  if (currentCryptScript != null && _typedString != "") {

   bool doesDirectPass = false;
   bool hasMissForItem = false;// prevents 2 strings from being thrown if you both first guess and word search
   foreach (CryptmasterScript.TypeOptions type in currentCryptScript.allEventSteps[currentCryptScriptStep].typeableStrings) {
    if (!doesDirectPass) {
    foreach (string pool in type.typeableString) {

     bool isPool = false;
     foreach (SpellManager.WordPool check in myGameManager.mySpellManager.allWordPools) {
      if (check.detectionString.ToLower() == pool.ToLower() ) {
       foreach (string word in check.allWords) {
        if (word.ToLower() == _typedString.ToLower()) {
         string enemyName2 = "";
         if (myGameManager.currentlyLoadedEnemy !=  null) {
          enemyName2 = myGameManager.currentlyLoadedEnemy.enemyName;
         }
         string itemName = "";
         if (myGameManager.myCryptMaster.currentCryptScript != null) {
          itemName = currentItemGuess;
         }
         myGameManager.mySaveManager.RunningInternalFlag(check.detectionString.ToLower(), "", _typedString, "", enemyName2 , itemName, "", isCryptMasterActivated, 1);
         isPool = true;
         break;
        }
       }
      }
     }




     if (!doesDirectPass) {
        string[] strArray = pool.ToString().Split('/');
        bool hasClippedString = false;
      if (strArray[0] == "*" && !hasClippedString) {//CHECK AGAINST STRING
       if (strArray[1].ToLower() == myGameManager.mySaveManager.ReturnLookup("scriptword",_typedString.ToLower())) {
        int count = 0;
        foreach (CryptmasterScript.EventStep step in currentCryptScript.allEventSteps) {
         if (step.stepName.ToLower() == type.warpStepName.ToLower()) {
          currentCryptScriptStep = count;
          SubtractCounter(strArray[1].ToLower(), type.warpStepName);
          ProcessScript(currentCryptScript, false, false);

          doesDirectPass = true;
          isPool = false;
          doesOverride = true;
          print("WARNING: FOUND NON POOL RESPONSE!");
          break;
         }
         count++;
        }
       }
      }
     
     }
     




     // A correct item name on an item script warps at once. Any other miss during guessing plays
     // the card sound once per call and, with hints on, fills in the first letter; it does not
     // stop the search.
     if (_typedString.ToLower() == currentItemGuess && type.typeableString[0] == "itemname") {
      if (currentCryptScript.doesSpawnItem && !currentCryptScript.forceChestCollection) {//we need a special check so that other spells can still match the item without messing up the run sequence
       isPool = false;//this doesnt detect for the pool based guess, so we need to run this via code
       int count = 0;
       foreach (CryptmasterScript.EventStep step in currentCryptScript.allEventSteps) {
        if (step.stepName.ToLower() == type.warpStepName.ToLower()) {
         currentCryptScriptStep = count;
         SubtractCounter(_typedString.ToLower(), type.warpStepName);
         myGameManager.myAudioManager.PlayPoolAudio("tarotWinPool");
         hasMissForItem = true;
         ProcessScript(currentCryptScript, false, false);
         doesDirectPass = true;
         doesOverride = true;
         break;
         }
         count++;
        }
       break;
       }

      } else if (isChestItemGuessingActive && !hasMissForItem && !currentCryptScript.forceChestCollection) {
       myGameManager.myAudioManager.PlayPoolAudio("tarotCardPool");
       hasMissForItem = true;
       if (myGameManager.mySaveManager.hints) {
        myGameManager.AutoFillFirstItemLetter(false, 1);
       }
      }
     // Warps when the entry is a pool that held the text, or when the text equals both the entry
     // and the item word on an option that is not itemname. During guessing this needs counters at
     // 0 or above, or no item word set.
     if ((_typedString.ToLower() == pool.ToLower() && _typedString.ToLower() == currentItemGuess && type.typeableString[0] != "itemname") || isPool) {
      if ((isChestItemGuessingActive && currentCounters >= 0) || !isChestItemGuessingActive || (isChestItemGuessingActive && currentItemGuess == "")) {
       int count = 0;
       foreach (CryptmasterScript.EventStep step in currentCryptScript.allEventSteps) {
        if (step.stepName.ToLower() == type.warpStepName.ToLower()) {
         currentCryptScriptStep = count;
         SubtractCounter(_typedString.ToLower(), type.warpStepName);
         ProcessScript(currentCryptScript, false, false);
         doesOverride = true;
         doesDirectPass = true;
         break;
        }
        count++;
       }
       break;
      }
     }
    }
    } else {
     break;
    }
   }
  
   // No option matched directly, so the first option listing null catches any other text.
   if (!doesDirectPass) {//THIS GUARANTEES ONLY 1 INTERNAL CHECK HAPPENS
    foreach (CryptmasterScript.TypeOptions type in currentCryptScript.allEventSteps[currentCryptScriptStep].typeableStrings) {
     foreach (string pool in type.typeableString) {
      if (pool == "null") {
       int count = 0;
       foreach (CryptmasterScript.EventStep step in currentCryptScript.allEventSteps) {
        if (step.stepName.ToLower() == type.warpStepName.ToLower()) {
         currentCryptScriptStep = count;
         SubtractCounter(_typedString.ToLower(), type.warpStepName);
         ProcessScript(currentCryptScript, false, false);
         doesDirectPass = true;
         doesOverride = true;
         break;
        }
        count++;
       }
       break;
      }
     }
    }
   }
  }
  return doesOverride;
 }
 /// <summary>
 /// Resolves a step name, ignoring case, to its index and stores it in nextCryptScriptStep; callers
 /// then copy it into currentCryptScriptStep. An empty name, no script or no match leaves
 /// nextCryptScriptStep unchanged.
 /// </summary>
 public void SetCryptMasterStep(string _stepName) {
  if (currentCryptScript != null && _stepName != "") {
   int count = 0;
   foreach (CryptmasterScript.EventStep obj in currentCryptScript.allEventSteps) {
    if (obj.stepName.ToLower() == _stepName.ToLower()) {
     nextCryptScriptStep = count;
     break;
    }
    count++;
   }
  }
 }
 /// <summary>
 /// Poses the face after the frame's animation, only while the head is shown or during the warm-up.
 /// For character rigs it turns targets, mood, laugh, disgust and voice level into brow, eyelid,
 /// nose, jaw, lip and tongue placement, each with its own lerp rate. Other rigs are turned and
 /// grown instead. Head controller, wind bone and halo update for both.
 /// </summary>
 void LateUpdate() {
  dictionaryCooldown -= Time.deltaTime;
  warmingUpRig -= Time.deltaTime;
  if (isCryptMasterActivated || warmingUpRig > 0) {
   if (ingameRig) {
    ingameRig.gameObject.SetActive(!hideRigOnStart);
   }
   if (ingameRig || warmingUpRig > 0) {
    // Backdrop opacity comes from the rig. Background and fake-backdrop scripts force it to 0, so
    // the world stays visible.
    backingFader = ingameRig.backgroundOpacity;

    if (currentCryptScript) {
     if (currentCryptScript.doesRunInBackground || currentCryptScript.CryptMasterFakeBackground) {
      backingFader = 0f;
     }
    }


   if (ingameRig.isCharacter) {//DOESNT WORK WITH NON HUMANOIDS



  // A blink lasts about 0.2 s: blinkCounter runs from 1 down at 5 per second, then the lid target
  // reopens.
  if (isBlinking) {
   if (blinkCounter >= 0) {
    blinkCounter -= 5 * Time.deltaTime;
   } else {
    isBlinking = false;
    eyeLidTarg = 1f;
   }
  }
  // Jaw targets refresh when the counter runs out. It drains at turbulence/1.2 per second, clamped
  // to 0.1..22. Example: turbulence 12 refreshes every 0.1 s, while a calm voice at 0 refreshes
  // only every 10 s.
  if (jawUpdateCounter > 0) {
    jawUpdateCounter -= Mathf.Clamp(turbulence/1.2f, 0.1f , 22f) * Time.deltaTime;
   
  } else {
   UpdateJaw();
    jawUpdateCounter = 1f;
  }
  disgusted = Mathf.Lerp(disgusted,  disgustedTarg,  Time.deltaTime * 3f);
  happyLipOffsetLerp = Mathf.Lerp(happyLipOffsetLerp, happyLipOffset, Time.deltaTime * 4f);
  laughingBoneOffsetLerp = Mathf.Lerp(laughingBoneOffsetLerp, laughingBoneOffset, Time.deltaTime * 5f);
  laughingBone.transform.localPosition = new Vector3(0f, laughingBoneOffsetLerp * (laughStrength/5f), 0f);

  // The nose drops as mood rises: mood 0.5 gives a height of 0.015 and mood 1 gives -0.02.
  noseLerpPos = new Vector3(-0.16f, (-mood * 0.07f) + 0.05f, 0f);
  noseBone.transform.localPosition = Vector3.Lerp(noseBone.transform.localPosition, noseLerpPos, Time.deltaTime * 3f);
  leftEyebrowAdderLerp = Mathf.Lerp(leftEyebrowAdderLerp, leftEyebrowAdder + Mathf.Clamp(dbValue / 1000, 0f, 5), Time.deltaTime * 1f);
  rightEyebrowAdderLerp = Mathf.Lerp(rightEyebrowAdderLerp, rightEyebrowAdder + Mathf.Clamp(dbValue / 1000, 0f, 5), Time.deltaTime * 1f);
  // Brow height is 0.115 at mood 0.5 before the other terms. Jaw jiggle lifts one brow and lowers
  // the other; disgust lowers both.
  eyebrowLeft.transform.localPosition = new Vector3(eyebrowLeft.transform.localPosition.x, ((mood - 1f) * 0.03f) + 0.13f + (jawJiggleLerp / 2300f) + leftEyebrowAdderLerp + (disgusted / -55f), eyebrowLeft.transform.localPosition.z);
  eyebrowRight.transform.localPosition = new Vector3(eyebrowRight.transform.localPosition.x, ((mood - 1f) * 0.03f) + 0.13f +  -(jawJiggleLerp / 2300f) + rightEyebrowAdderLerp + (disgusted / -55f), eyebrowRight.transform.localPosition.z);
  jawFloatLerp = Mathf.Lerp(jawFloatLerp, jawFloat, Time.deltaTime * Mathf.Clamp(turbulence*0.5f * mouthAnimationMulti, 0.1f, 8f));
  jawboneLaughRotLerp = Mathf.Lerp(jawboneLaughRotLerp, jawboneLaughRot, Time.deltaTime * 6f);
  
  eyelidScale = Vector3.Lerp(eyelidScale,  new Vector3(1f, eyeLidTarg, 1f), Time.deltaTime * 10f);
  eyeLidLeft.transform.localScale = eyelidScale;
  eyeLidRight.transform.localScale = eyelidScale;

  // While talking the jaw opens with the voice. The target is dbValue times mouthAnimationMulti
  // over (321 minus 100 times that multiplier), clamped to 0..50. jawboneRot is the lerp result
  // plus 1, clamped to 0..50. The lerp speeds up by as much as 4 as turbulence rises.
  if (isAudioTalking) {
   jawboneRot = Mathf.Clamp(Mathf.Lerp(jawboneRot, Mathf.Clamp(dbValue *mouthAnimationMulti / (321f - (mouthAnimationMulti*100f)), 0f, 50f),  Time.deltaTime *  (8f + Mathf.Clamp(turbulence / 4f, 0.1f, 4f))) + 1f, 0,  50f);
   leftCornerLipOffset = Mathf.Lerp(leftCornerLipOffset, 0.015f + (jawJiggleLerp / 250), Time.deltaTime * 12f);
   rightCornerLipOffset = Mathf.Lerp(rightCornerLipOffset, 0.015f + (jawJiggleLerp / 250), Time.deltaTime * 12f);
   jawRotBasePos = Mathf.Lerp(jawRotBasePos, 124.3f, Time.deltaTime * 2f);
  } else {//if not talking

    // When silent the jaw closes toward -14 times excentricMulti/8, and the base angle rests at
    // 123 while typing and 121 otherwise. The lip corners follow the idle twitch, disgust and
    // smile, clamped to about ±0.04.
    if (isTyping > 0.2f) {
    jawboneRot = Mathf.Lerp(jawboneRot, -14f * (excentricMulti/8f), Time.deltaTime * 9f);
    jawRotBasePos = Mathf.Lerp(jawRotBasePos, 123f, Time.deltaTime * 1f);
    } else {
    jawboneRot = Mathf.Lerp(jawboneRot, -14f * (excentricMulti/8f), Time.deltaTime * 9f);
    jawRotBasePos = Mathf.Lerp(jawRotBasePos, 121f, Time.deltaTime * 5f);
    }
   leftCornerLipOffset = Mathf.Clamp((cornerLipOffset + (disgusted / 500f)) * excentricMulti +  (happyLipOffsetLerp*0.15f) , -0.04f, 0.04f + (happyLipOffsetLerp*0.02f));
   rightCornerLipOffset = Mathf.Clamp((cornerLipOffset - (disgusted / 500f)) * excentricMulti   + (happyLipOffsetLerp*0.15f), -0.04f, 0.04f +(happyLipOffsetLerp*0.02f));
  }
  turbulenceLipLerp = Mathf.Lerp(turbulenceLipLerp, Mathf.Clamp(50f - turbulence*mouthAnimationMulti, 0f, 50f*mouthAnimationMulti) / 2000f, Time.deltaTime * (2f + turbulence / 100f) *mouthAnimationMulti);
  if (bottomLip.transform.position.y > jawBone.transform.position.y - lipHeightBlocker) { //so you cant push lips into skull
   bottomLip.transform.position = new Vector3(bottomLip.transform.position.x, jawBone.transform.position.y - lipHeightBlocker, bottomLip.transform.position.z);
  }
  lipFlapSpeed = Mathf.Lerp(lipFlapSpeed, topLipJitterLerp, Time.deltaTime * (3f * mouthAnimationMulti +turbulence + lipFlapLerpSpeed));
  jawJiggleLerp = Mathf.Lerp(jawJiggleLerp, jawJiggle, Time.deltaTime * ((jawTrackSpeed / 2f) + turbulence));
  topLipJitterLerp = Mathf.Lerp(topLipJitterLerp, topLipJitter, Time.deltaTime * (27f + lipFlapLerpSpeed));
  jawBaseRot = headBone.transform.eulerAngles;
  //spaghetti damper, dont try this at home kids
  jawDampener = Mathf.Lerp(jawDampener, Mathf.Clamp(jawBaseRot.z + (jawboneLaughRotLerp + jawJiggleLerp*mouthAnimationMulti / 4f) / 2f + (jawRotBasePos+jawFloatLerp*mouthAnimationMulti) + topLipJitterLerp * 500f + happyLipOffsetLerp*5f, this.minClamp, this.maxClamp - 10 + (35f*mouthAnimationMulti)), ((9f * excentricMulti)+turbulence/5f  + (6f*mouthAnimationMulti)) * Time.deltaTime);

  // Jaw z is the head's z plus laugh opening, jiggle, base angle, float, flutter and smile, eased
  // by jawDampener. It is clamped between minClamp and maxClamp plus 45 per mouthAnimationMulti.
  jawBone.transform.rotation = Quaternion.Euler(new Vector3(jawBaseRot.x, jawBaseRot.y, Mathf.Clamp(jawDampener, minClamp, maxClamp+(45f*mouthAnimationMulti))));

  // The top lip is clamped between -0.069 minus disgust/10 and 0.1. The bottom lip also follows
  // the jaw bone's local height and is clamped to -0.01..0.065.
  Vector3 lockTopLip = new Vector3(topLip.transform.localPosition.x, Mathf.Clamp(lipFlapSpeed * 1.1f - topLipOffset + (jawboneLaughRotLerp / 1400) + (disgusted / 80f + turbulenceLipLerp / 1.4f), -0.069f - (disgusted/10f) , 0.1f), topLip.transform.localPosition.z);
  Vector3 lockBottomLip = new Vector3(bottomLip.transform.localPosition.x, Mathf.Clamp(-lipFlapSpeed * 1.6f + bottomLipOffset -(jawboneLaughRotLerp / 2200f) + jawBone.transform.localPosition.y - turbulenceLipLerp / 2f, -0.01f, 0.065f), bottomLip.transform.localPosition.z);
  bottomLip.transform.localPosition = lockBottomLip;
  topLip.transform.localPosition = lockTopLip;
  Vector3 middlePoint = (bottomLip.transform.position + topLip.transform.position) / 2f;
  // Corner pull rises with the voice: dbValue -44 gives 0, and dbValue 10 gives 54/1350 = 0.04,
  // the cap. Disgust adds to it and a smile reduces it.
  lipCornerPull = Mathf.Clamp(((dbValue+44f) / 1350f + (disgusted / 120f )) - (happyLipOffsetLerp/120), -0f, 0.04f);
  if (toungue != null) {
   // The tongue follows the bottom lip plus toungueOffset. It rises slightly with dbValue, drops
   // with turbulence, and moves faster as the voice gets louder.
   toungue.transform.position = Vector3.Lerp(toungue.transform.position, (bottomLip.transform.position * 2 + bottomLip.transform.position) / 3 + new Vector3(toungueOffset.x, toungueOffset.y + (dbValue/1600f) - (turbulence/1200f), toungueOffset.z), (15f + ((Mathf.Clamp(dbValue * 12, 0f, 20f)) + turbulence/50f)) * Time.deltaTime);
   // Tongue thickness: dbValue at or below 0 gives 1.2; at 1 or more, 1.2 - 1 = 0.2 is raised by
   // the clamp to 0.75.
   float fattenToungue = Mathf.Clamp(1.2f - Mathf.Clamp(dbValue, 0f, 1f), 0.75f, 1.5f);
   toungue.transform.localScale = Vector3.Lerp(toungue.transform.localScale, new Vector3(1f, fattenToungue, fattenToungue),Time.deltaTime * 12f);
  }
  lipCornerPullLerp = Mathf.Clamp(Mathf.Lerp(lipCornerPullLerp, lipCornerPull,  Time.deltaTime * 2f), -0.04f, 0.04f);
  // The shader's _isTalking fades to 0 once corner pull exceeds 0.002 and back to 1 below it, at
  // rate 35.
  if (lipCornerPull > 0.002f) {
   isTalkingMat = Mathf.Lerp(isTalkingMat, 0f,  Time.deltaTime * 35f);
  }  else {
   isTalkingMat = Mathf.Lerp(isTalkingMat, 1f,  Time.deltaTime * 35f);
  }
  if (mainFaceRend) {
   mainFaceRend.material.SetFloat("_isTalking" , isTalkingMat);
  }
  leftCornerLipOffsetLerp = Mathf.Lerp(leftCornerLipOffsetLerp, leftCornerLipOffset, Time.deltaTime * 1f);
  rightCornerLipOffsetLerp = Mathf.Lerp(rightCornerLipOffsetLerp, rightCornerLipOffset, Time.deltaTime * 1f);

  // The corners sit 0.1 either side of the top lip, pulled inward by the corner pull, at the lips'
  // mid-height plus their own offset.
  leftCornerLip.transform.position = new Vector3(topLip.transform.position.x - 0.1f + lipCornerPullLerp, middlePoint.y + leftCornerLipOffsetLerp, topLip.transform.position.z);
  rightCornerLip.transform.position = new Vector3(topLip.transform.position.x + 0.1f - lipCornerPullLerp, middlePoint.y + rightCornerLipOffsetLerp, topLip.transform.position.z);
  
    // Head offset by mode: cards raise it by 7 and potion creation by 19, and a closed head sinks
    // it by 100. Potion wins over cards, and closed wins over both.
    Vector3 cardHeadOffset = Vector3.zero;

     if (myGameManager.myMiniGameManager.isCarding) {
      cardHeadOffset = new Vector3(0f, 7f, 5f);
      }
      if (myGameManager.myInventory.isPotioning) {
      cardHeadOffset = new Vector3(0f, 19f, 5f);
      }

      if (!isCryptMasterActivated) {
      cardHeadOffset = new Vector3(0f, -100f, 5f);
      }


      headControllerOffset = cardHeadOffset;

  } else {
   // Non-character rigs turn very slowly toward the random item rotation plus their own offset,
   // and grow to 1.7976 from the zero scale set in LoadRig.
   if (ingameRig) {
        ingameRig.baseObject.transform.rotation = Quaternion.Lerp(ingameRig.baseObject.transform.rotation, Quaternion.Euler(itemTargetRot + ingameRig.objectRotOffset), Time.deltaTime * 0.1f);
    ingameRig.transform.localScale = Vector3.Lerp(ingameRig.transform.localScale, Vector3.one * 1.7976f, Time.deltaTime* 5f);
   }
  }




//these exist outside the humanoid check because for now we want to allow effects on non-humanoids
  if (canMoveHeadController && !hideRigOnStart) {
   // The controller eases at rate 5 toward the summed offsets. The shake then adds a random jitter
   // inside ±headShakeOffset every frame.
   headController.transform.localPosition = Vector3.Lerp(headController.transform.localPosition , Vector3.zero + headControllerOffset + headControllerMusicalOffset + minigameHeadOffset,  Time.deltaTime * 5f) + new Vector3(UnityEngine.Random.Range(headShakeOffset.x, -headShakeOffset.x ),   UnityEngine.Random.Range(headShakeOffset.y,  -headShakeOffset.y ), UnityEngine.Random.Range(headShakeOffset.z,  -headShakeOffset.z ));
  }
  headShakeOffset = Vector3.Lerp(headShakeOffset,  Vector3.zero, Time.deltaTime * 12f);
  
   // The wind bone moves at 5 units per second toward windTarg on x only.
   if (windBone) {
   windBone.transform.localPosition = Vector3.MoveTowards(windBone.transform.localPosition, new Vector3(windTarg, windBone.transform.localPosition.y, windBone.transform.localPosition.z),  Time.deltaTime * 5f);
  }



   // Halo brightness eases toward haloTarg and is written as a grey tint to the halo renderer and
   // highlighter.
   haloLerp = Mathf.Lerp(haloLerp, haloTarg, Time.deltaTime * 0.5f);
   if (haloRend) {
   haloRend.material.SetColor("_Tint" , new Color(haloLerp,haloLerp, haloLerp, 1f));
   }
   if (haloLine) {
    haloLine.constantColor = new Color(haloLerp,haloLerp, haloLerp, 1f);
   }
  }
 }
 }
 /// <summary>
 /// Carries a door from the world view into the head's view. Its offset from the world camera is
 /// reapplied around the head camera, and it moves to the Cryptmaster layer and loses its parent.
 /// It is then turned around the head camera by the world camera's yaw, the other way for look
 /// directions 0 and 2. The shadow value starts at 0.5, and Update raises it toward 1 while sliding
 /// the door to its mount.
 /// </summary>
 public void SetCoverDoor(CoverDoor _coverDoor) {
  coverDoor = _coverDoor;
  Vector3 diffPos = myGameManager.myCameraObj.transform.position - coverDoor.gameObject.transform.position;
  myGameManager.ChangeLayersRecursively(coverDoor.transform, "Cryptmaster");
  coverDoor.gameObject.transform.position = myGameManager.cmCamera.transform.position - diffPos;
  coverDoor.gameObject.transform.parent = null;
  coverDoorLerp = 0.5f;
  myGameManager.myAudioManager.coverDoorFadeMultiplyer = coverDoor.worldAudioTransitionSpeed;
  foreach (Renderer blackRend in coverDoor.allCoverDoorRends) {
   blackRend.material.SetFloat("_whiteShadowAdder", coverDoorLerp);
  }
  float orientor = 1f;
  if (myGameManager.lookDirection == 2 || myGameManager.lookDirection == 0) {
     
     orientor = -1;
    }
  coverDoor.gameObject.transform.RotateAround(myGameManager.cmCamera.transform.position,new Vector3(0f,orientor,0f), myGameManager.myCameraObj.transform.eulerAngles.y);
 }
 /// <summary>
 /// Words under five letters that are in the word dictionary, or match a name or plural in the
 /// head's audio dictionary, count as real. Anything of five or more letters is treated as
 /// gibberish. Non-words go to RunJibberish. Returns true when the text was treated as gibberish.
 /// </summary>
 public bool AttemptJibberish(string _typedString) {
  bool isRealWord = false;
  _typedString = _typedString.ToLower();
  if (_typedString.Length < 5) {
   if (myGameManager.myWordDictionary.allDictionary.Contains(_typedString)) {
    isRealWord = true;
   }
   foreach (AudioManager.DictionaryAudio pair in myGameManager.myAudioManager.allCMDictionary) {
    if (pair.dictionaryName == _typedString || pair.pluralName == _typedString) {
     isRealWord = true;
     break;
    }
   }
  }
  if (!isRealWord) {
   RunJibberish(_typedString);
  }
  return !isRealWord;
 }
 /// <summary>
 /// Builds one clip per character from the first AZ lookup with that character; characters without
 /// a lookup are skipped. Nothing starts while the head is shown or the game reports itself
 /// blocked.
 /// </summary>
 public float RunJibberish(string _typedString) {
  float length = 0f;
  if (!myGameManager.myCryptMaster.isCryptMasterActivated && !myGameManager.IsBlockedCheck(false, false)) {
   List<AudioClip> allJibberishClips = new List<AudioClip>();
   foreach (char letter in _typedString) {
    foreach (SpellManager.AZLookup lookup in myGameManager.mySpellManager.allAZLookup) {
     if (lookup.actualChar == letter.ToString()) {
      allJibberishClips.Add(lookup.cmClip);
      break;
     }
    }
   }
   talkingRoutines.Add(StartCoroutine(DelayedStartJibberish(_typedString, allJibberishClips)));
  }
  return length;
 }
 /// <summary>
 /// Plays the letter clips in turn, each next one starting 0.1 s before the previous ends,
 /// re-checking the block before each. After 0.2 s the head answers with a gibberish pool clip
 /// subtitled with the typed text and a question mark.
 /// </summary>
 IEnumerator DelayedStartJibberish(string _typedString, List<AudioClip> _allJib) {
  print("playing jibberish!");
  foreach (AudioClip clip in _allJib) {
   if (!myGameManager.myCryptMaster.isCryptMasterActivated && !myGameManager.IsBlockedCheck(false, false)) {
    myGameManager.myAudioManager.PlayVOClip(clip);
    yield return new WaitForSeconds(clip.length - 0.1f);
   }
  }
  yield return new WaitForSeconds(0.2f);
  if (!myGameManager.myCryptMaster.isCryptMasterActivated && !myGameManager.IsBlockedCheck(false, false)) {
   AudioClip jibberishClip = myGameManager.myAudioManager.ReturnPoolAudio("cmJibberishPool");
   SetTalkingClips(jibberishClip.name, _typedString + "?", "", true, false);
  }
 }
 /// <summary>
 /// Four countdowns call FastLoop every 0.5 s, SlowLoop every 1 s, SuperSlowLoop every 5 s and
 /// SuperFastLoop every 0.14 s. The timers start at 0, so all four fire on the first frame, and
 /// each fires at most once per frame.
 /// </summary>
 void UpdateCustomLoops() {
  fastLoop -= Time.deltaTime;
  slowLoop -= Time.deltaTime;
  superSlowLoop -= Time.deltaTime;
  superFastLoop -= Time.deltaTime;
  if (fastLoop <= 0f) {
   fastLoop = 0.5f;
   FastLoop();
  }
  if (slowLoop <= 0f) {
   slowLoop = 1f;
   SlowLoop();
  }
  if (superSlowLoop <= 0f) {
   superSlowLoop = 5f;
   SuperSlowLoop();
  }
  if (superFastLoop <= 0f) {
   superFastLoop = 0.14f;
   SuperFastLoop();
  }
 }

 /// <summary>
 /// Per-frame driver. It eases mood, runs the loop timers, counts down a timed question, and moves
 /// the floating item, chest, container, cover door and counter tokens. It also measures the voice
 /// for lip sync, handles dialog skip, fades the head's materials and feeds the animator. Mood then
 /// selects the laugh targets and talk speed.
 /// </summary>
 void Update() {

  mood = Mathf.Lerp(mood, moodLerper, Time.deltaTime * 3f);
  UpdateCustomLoops();

   // The timed-question timer runs only while the player can type in spell mode. At zero the
   // current entry is submitted with FalseEnterSpell and the script jumps to interuptStep.
   if (isInteruptingSeconds) {
    if (interuptTimer > 0f) {
      if (!myGameManager.isBlockingTyping && myGameManager.isInSpellMode) {
     interuptTimer -= 1f * Time.deltaTime;
    }
    } else {
     isInteruptingSeconds = false;
    myGameManager.FalseEnterSpell(1f, true);
    SetCryptMasterStep(interuptScriptStep);
    currentCryptScriptStep = nextCryptScriptStep;
    nextCryptScriptStep = -1;
    HideTextLine(true);
    ProcessScript(currentCryptScript, false, false);
    }
   }
  if (currentFloatingItem != null) {
   
       // The floating item follows the mount plus its eased offset and hold offset. Rotating items
       // turn toward SlowLoop's random rotation, others toward their hold rotation, both through
       // two slow lerps.
       itemOffset = Vector3.Lerp(itemOffset, targetItemOffset, Time.deltaTime * 5f);
       currentFloatingItem.transform.position = myGameManager.itemMount.transform.position + itemOffset + currentFloatingItem.cmHoldOffset;
    currItemScale = Mathf.Lerp(currItemScale, targetItemScale, Time.deltaTime * 12f);
    currentFloatingItem.transform.localScale = new Vector3(currItemScale, currItemScale, currItemScale);
   if (currentFloatingItem.doesRotate) {
        currItemRot = Quaternion.Lerp(currItemRot, targetItemRot, Time.deltaTime * 0.2f);
   } else {
    currItemRot = Quaternion.Lerp(currItemRot, Quaternion.Euler(currentFloatingItem.cmHoldRot), Time.deltaTime * 0.2f);
   }
       currentFloatingItem.transform.rotation = Quaternion.Lerp(currentFloatingItem.transform.rotation, currItemRot, Time.deltaTime);
  }
  // Once opened, the chest rises to chestOpenPos; after settling it adds chestRaiseOffset and
  // sinks slowly through settledOffset. Closed, it returns to chestClosedPos. It also turns slowly
  // toward SlowLoop's random rotation.
  if (isChestActive || isPotionActive) {
   if (isChestOpened) {
    if (isChestSettled) {
     myChestContainer.transform.localPosition = Vector3.Lerp(myChestContainer.transform.localPosition, chestOpenPos + settledOffset + chestRaiseOffset, Time.deltaTime * 2f);
     settledOffset = Vector3.Lerp(settledOffset, new Vector3(0f, -0.13f, 0f), Time.deltaTime * 0.2f);
    } else {
     myChestContainer.transform.localPosition = Vector3.Lerp(myChestContainer.transform.localPosition, chestOpenPos + settledOffset, Time.deltaTime * 2f);
     settledOffset = Vector3.Lerp(settledOffset, new Vector3(0f, 0f, 0f), Time.deltaTime * 0.2f);
    }



   } else {
    myChestContainer.transform.localPosition = Vector3.Lerp(myChestContainer.transform.localPosition,chestClosedPos, Time.deltaTime * 4f);
   }

    myChestContainer.transform.rotation = Quaternion.Lerp(myChestContainer.transform.rotation, Quaternion.Euler(chestTargetRot), Time.deltaTime * 0.1f);
  }
  // The container mesh follows the chest at rate 5 and grows to 1.2 times its own CM scaler.
  if (currentCollectionContainer && currentCollectionContainer.myMesh) {
   currentCollectionContainer.myMesh.transform.position = Vector3.Lerp(currentCollectionContainer.myMesh.transform.position, myChestContainer.transform.position + currentCollectionContainer.CMHoldOffset, Time.deltaTime * 5f);
   currentCollectionContainer.myMesh.transform.rotation = Quaternion.Lerp(currentCollectionContainer.myMesh.transform.rotation, myChestContainer.transform.rotation, Time.deltaTime * 5f);
   currentCollectionContainer.myMesh.transform.localScale  = Vector3.Lerp(currentCollectionContainer.myMesh.transform.localScale, Vector3.one * 1.2f * currentCollectionContainer.additionCMScaler, Time.deltaTime * 7f);

  }
  // Each door renderer gets the shadow value, which creeps toward 1. While parked, rotOffset grows
  // by rotOffsetAdder every frame, so the door keeps turning at its mount.
  if (coverDoor) {
   if (coverDoor.allCoverDoorRends.Count > 0) {
    foreach (Renderer blackRend in coverDoor.allCoverDoorRends) {
     blackRend.material.SetFloat("_whiteShadowAdder", coverDoorLerp);
     coverDoorLerp = Mathf.Lerp(coverDoorLerp, 1f, Time.deltaTime * 0.3f);
    }
   }
   if (myGameManager.isCoverDoorLerpingOut) {
    coverDoor.doorObject.transform.position = Vector3.Lerp(coverDoor.doorObject.transform.position, new Vector3(myGameManager.coverDoorMountExit.transform.position.x, coverDoor.doorObject.transform.position.y, myGameManager.coverDoorMountExit.transform.position.z),  Time.deltaTime * 4f);
   } else {
    coverDoor.doorObject.transform.position = Vector3.Lerp(coverDoor.doorObject.transform.position, new Vector3(myGameManager.coverDoorMount.transform.position.x, coverDoor.doorObject.transform.position.y, myGameManager.coverDoorMount.transform.position.z),  Time.deltaTime * 3f);
 coverDoor.doorObject.transform.rotation = Quaternion.Lerp(coverDoor.doorObject.transform.rotation, myGameManager.coverDoorMount.transform.rotation * Quaternion.Euler(coverDoor.rotOffset),  Time.deltaTime * 2f);
 coverDoor.rotOffset += coverDoor.rotOffsetAdder;
   }
  }
  // Example with 5 tokens and 3 counters left: tokens 0 and 1 are active, 2 is active and idle as
  // the next to go, and 3 and 4 are inactive and peeling.
  if (currentCryptScript != null && currentCryptScript.doesSpawnItem && !currentCryptScript.forceChestCollection) {
   int count = 0;
   foreach (CounterToken item in allCounters) {
    if (count < currentCounters) {
     if (count == currentCounters - 1) {
      item.isIdle = true;
     } else {
      item.isIdle = false;
     }

     item.isActive = true;
    } else {
     item.isActive = false;
     item.isPeel = true;
    }
    count++;
   }
  }
  // Voice tracking runs while talking audio plays or the chatbot is active, which reads the
  // microphone. RMS over 0.014 counts as speech and starts the rig's spit particles; below it they
  // stop. While blockMoodIdle is set, isAudioTalking keeps the value Laugh gave it.
  if (myGameManager.myAudioManager) {
   if (myGameManager.myAudioManager.talkingSource.isPlaying || myGameManager.myMiniGameManager.isChatbotActive) {
    if (isCryptMasterActivated) {
     GetTalkingVolume(myGameManager.myMiniGameManager.isChatbotActive);
     if (canTrackLipSync && !blockMoodIdle) {
      if (rmsValue > 0.014f) {
       isAudioTalking = true;
       if (ingameRig != null && ingameRig.spitEffect.Count > 0) {
        foreach (ParticleSystem mist in ingameRig.spitEffect) {
         if (!mist.isPlaying) {
          mist.Play();
         }
        }
       }
      } else {
       isAudioTalking = false;
       if (ingameRig != null && ingameRig.spitEffect.Count > 0) {
        foreach (ParticleSystem mist in ingameRig.spitEffect) {
         mist.Stop();
        }
       }
      }
     }
     if (myGameManager.myControlManager.SkipText() && allowSpaceSkip && myGameManager.mySaveManager.skipDialog && !myGameManager.myMenuManager.blockSpaceSkipOverride) {
      myGameManager.myAudioManager.PlayPoolOrGeneric("skipDialogPool");
      myGameManager.mySubtitleManager.UnloadSubtitles();
      AttemptDialogSkip();
      CheckForAudioEnd(true);
     }
    }
   } else {
    // With no talking audio the mouth is treated as closed, and CheckForAudioEnd looks for the end
    // of a detected clip.
    isAudioTalking = false;
    CheckForAudioEnd(false);

   }
  }
  // While shown, an open spell-creation window or shop is closed every frame.
  if (isCryptMasterActivated) {//ALL THESE LINES ARE HERE BEACUSE OF CTS STUFF AND CHATBOT!
   if (ingameRig != null) {
    if (myGameManager.myBrainController.isActive) {
     myGameManager.myBrainController.ProcessSpellCreationWindow(false, 0);
     myGameManager.myToolTip.HideAll(false);
    }
    if (myGameManager.myInventory.isShopping) {
     myGameManager.myInventory.isShopping = false;
     myGameManager.myInventory.ActivateShop(false);
     print("here");
    }
    if (ingameRig.isCharacter) {
     // The backing eases at 4 times fadeSpeed, the skin at fadeSpeed/10 and the eyes at fadeSpeed,
     // so the eyes appear before the face. fadeSpeed is the script's fadeInSpeed times 5.
     backingFaderLerp = Mathf.Lerp(backingFaderLerp, backingFader, Time.deltaTime * (4f * fadeSpeed));
     myGameManager.backingRend.material.SetFloat("_Fader" , backingFaderLerp);
     cryptMasterFadeLerp = Mathf.Lerp(cryptMasterFadeLerp, cryptMasterFade, Time.deltaTime * (fadeSpeed / 10f));
     cryptMasterFadeEyeLerp = Mathf.Lerp(cryptMasterFadeEyeLerp, cryptMasterFade, Time.deltaTime * (fadeSpeed));
     foreach (SkinnedMeshRenderer mesh in allSkinnedRends) {
      mesh.material.SetFloat("_Fader" , cryptMasterFadeLerp);
     }
     foreach (Renderer mesh in allRends) {
      mesh.material.SetFloat("_Fader" , cryptMasterFadeLerp);
     }
     foreach (Renderer mesh in allRendsEyes) {
      mesh.material.SetFloat("_Fader" , cryptMasterFadeEyeLerp);
     }
     UpdateHeadPosition(Time.deltaTime);
     if (myAnimator != null) {
      myAnimator.SetFloat("mood", mood);
      myAnimator.SetFloat("talkSpeed", talkSpeed);
      myAnimator.SetFloat("isTyping", isTypingLerp);
     }
    }
   }
  } else {
   backingFaderLerp = Mathf.Lerp(backingFaderLerp, 0, Time.deltaTime * 3f);
   myGameManager.backingRend.material.SetFloat("_Fader" , backingFaderLerp);
   blockEnter = false;
  }
  // Mood 0.65..0.9 drives the low laugh, and 0.8 or more the high laugh plus a laugh roll of 3
  // used by SlowLoop; between 0.8 and 0.9 both are set.
  if (mood >= 0.65f && mood < 0.9f) {
   targetLaughLow = mood;
  } else {
   targetLaughLow = 0f;
  }
  if (mood >= 0.8f) {
   targetLaughHigh = mood;
   laughRot = 3f;
  } else {
   targetLaughHigh = 0f;
   laughRot = 0f;
  }
  // Talk speed eases to 0.3 for cheerful speech over 0.65 mood, 1 otherwise, and 0 when silent.
  if (isAudioTalking) {
   if (mood > 0.65f) {
    talkSpeed = Mathf.Lerp(talkSpeed, 0.3f, Time.deltaTime * 35f);
   }
   if (mood <= 0.65f) {
    talkSpeed = Mathf.Lerp(talkSpeed, 1f, Time.deltaTime * 15f);
   }
  } else {
   talkSpeed = Mathf.Lerp(talkSpeed, 0f, Time.deltaTime * 7f);
  }
  isTyping = Mathf.Lerp(isTyping, 0f, Time.deltaTime * 0.7f);
  isTypingLerp = Mathf.Lerp(isTypingLerp, isTyping, Time.deltaTime * 0.7f);

  // Head scale follows myScaler at scalerSpeed; ShowCryptMaster sets 1.2 and HideCryptMaster sets
  // 0.
  myScalerLerp = Mathf.Lerp(myScalerLerp, myScaler, Time.deltaTime * scalerSpeed);
  myHeadMesh.transform.localScale = new Vector3(1f, 1f, 0.6f) * myScalerLerp;
 }
 /// <summary>
 /// Stops the emote coroutines, which were started by name, and resets brows, laugh, smile, nod,
 /// disgust and mood to neutral, so a skipped line leaves no pose behind.
 /// </summary>
 void AttemptDialogSkip() {
  StopCoroutine("Laugh");
  StopCoroutine("Happy");
  StopCoroutine("Nod");
  StopCoroutine("Shake");
  StopCoroutine("Disgust");
  StopCoroutine("Angry");
  angryBrow = 0f;
  laughStrength = 0f;
  happyLipOffset = 0f;
  moodLerper = 0.5f;
  nodHeadTilt = Vector3.zero;
  disgustedTarg = 0f;
  blockMoodIdle = false;
 }

 /// <summary>
 /// Moves head, eyes and brows toward their targets at _lerpSpeed, for character rigs only. While
 /// typing the eyes look along the text camera's right axis. lookRange is the typed-letter count
 /// over eyeRotDir times 122, plus distraction, clamped to ±0.5. Example: 6 letters with eyeRotDir
 /// 0.3 give about 0.16. Otherwise the eyes look at the text camera, dropping toward a watched open
 /// chest or cards with a 15-degree head tilt.
 /// </summary>
 void UpdateHeadPosition(float _lerpSpeed) {
  if (currentFaceRig && currentFaceRig.isCharacter) {
   Quaternion wind;
   Quaternion wind2;

   Vector3 hackyHeadTilt = Vector3.zero;
   skittishEyesMultiLerp = Mathf.Lerp(skittishEyesMultiLerp, skittishEyesMultiTarg, _lerpSpeed * 2f);
   if (isTyping > 0.2f) {
    float lookRange = Mathf.Clamp((myGameManager.allTypedSpellChars.Count / (eyeRotDir * 122f) + eyeDistractionOffset), -0.5f, 0.5f);
    Quaternion wind5 = Quaternion.LookRotation((myGameManager.textCamera.transform.right* lookRange) + myGameManager.textCamera.transform.position - eyeLeft.transform.position).normalized;
    wind = wind5 * Quaternion.Euler(letterLookAngle);
  
    wind2 = wind5 * Quaternion.Euler(letterLookAngle);

   } else {
       Quaternion locker1 = Quaternion.identity;




    if ((isChestActive && isChestOpened && !isAudioTalking) || (myGameManager.myMiniGameManager.isCarding && isLookingAtCards)) {
         additionalEyeRot = Vector3.Lerp(additionalEyeRot, new Vector3(0f, -1.5f, 0f), _lerpSpeed * 2f);
         locker1 = Quaternion.LookRotation((myGameManager.textCamera.transform.position - eyeLeft.transform.position  + additionalEyeRot).normalized);
       hackyHeadTilt = new Vector3(0f, 0f, 15f);
      } else {
         additionalEyeRot = Vector3.Lerp(additionalEyeRot, Vector3.zero + new Vector3(skittishEyesMultiLerp + eyeDistractionOffset, 0f, 0f), _lerpSpeed * 2f);
         locker1 = Quaternion.LookRotation((myGameManager.textCamera.transform.position - eyeLeft.transform.position  + additionalEyeRot).normalized);
      
      }
    wind = locker1 * Quaternion.Euler(letterLookAngle);
    wind2 = locker1 * Quaternion.Euler(letterLookAngle);
   }
   // Head rotation is the sum of the slow random tilt, watching tilt, laugh tilt, script tilt and
   // the rig's base rotation; the nod is added on top when applied.
   headRot = Vector3.Lerp(headRot, headRotSlowLerp + hackyHeadTilt + headTiltTarg + scriptNodeHeadTilt + baseHeadRot , _lerpSpeed * (1f * excentricMulti));
   headBone.transform.localPosition = Vector3.Lerp( headBone.transform.localPosition, scriptNodeHeadOffset + baseHeadOffset, _lerpSpeed * (1f * excentricMulti));
   headBone.transform.localRotation = Quaternion.Lerp(headBone.transform.localRotation, Quaternion.Euler(headRot + nodHeadTilt), _lerpSpeed * (1f * excentricMulti));

   eyeLeft.transform.rotation = Quaternion.Lerp(eyeLeft.transform.rotation, wind, _lerpSpeed * 22f);
   eyeRight.transform.rotation = Quaternion.Lerp(eyeRight.transform.rotation, wind2, _lerpSpeed * 22f);

   eyebrowLeft.transform.localRotation = Quaternion.Lerp(eyebrowLeft.transform.localRotation, Quaternion.Euler(eyebrowLift), _lerpSpeed * 3f);
   eyebrowRight.transform.localRotation = Quaternion.Lerp(eyebrowRight.transform.localRotation, Quaternion.Euler(eyebrowLiftRight), _lerpSpeed * 3f);
  }
  
 }



 /// <summary>
 /// true stops tracking and the rig's spit particles, so ingameRig must exist then. false only
 /// re-enables tracking.
 /// </summary>
 public void StopLipSync(bool _doesStop) {
  canTrackLipSync = !_doesStop;
  if (_doesStop) {
   if (ingameRig.spitEffect.Count  > 0) {
    foreach (ParticleSystem mist in ingameRig.spitEffect) {
     mist.Stop();
    }
   }
  }
 }
 /// <summary>
 /// Clears pending end-of-audio actions before a new first step. Both talking sources are stopped
 /// only when the new script is voiced.
 /// </summary>
 void EndAudioEvents(bool _doesScriptHaveAudio) {
  if (_doesScriptHaveAudio && myGameManager.myAudioManager) {
   myGameManager.myAudioManager.talkingSource.Stop();
   myGameManager.myAudioManager.talkingSourceActual.Stop();
  }
  endAudioRevealTextInput = false;
  endAudioAdvance = false;
  endAudioClose = false;
  isCurrentlyCheckingEnd = false;
  isDetectingForAudioEnd = false;
 }
 /// <summary>
 /// Runs once the step's voice is over. isCurrentlyCheckingEnd lets only one run at a time; another
 /// call just waits 0.1 s and logs. In order it does: post-audio laugh and emotes with their waits,
 /// the pending caret, an optional waitToAdvanceTime pause, damage with a possible jump to the
 /// death state, advance to nextCryptScriptStep if asked, then close the head if asked.
 /// </summary>
 IEnumerator CheckAudioFinishEvents(CryptmasterScript _currentCryptScript) {
  if (!isCurrentlyCheckingEnd) {
   isCurrentlyCheckingEnd = true;
   float postDelay = 0f;
   if (_currentCryptScript != null) {
    if (_currentCryptScript.allEventSteps[currentCryptScriptStep].laughAfterAudio) {
     postDelay = ProcessLaugh(_currentCryptScript.allEventSteps[currentCryptScriptStep].laughNameString);
     postDelay++;
    } else {
     postDelay = 0f;
    }
   }
   yield return new WaitForSeconds(postDelay);
   float delay2 = 0f;
   if (_currentCryptScript != null) {
    // If several after-emotes are set they all start, and the last one checked sets the wait.
    if (_currentCryptScript.allEventSteps[currentCryptScriptStep].makeCMAngryAfter) {
     StartCoroutine("Angry");
     delay2 = 0.5f;
    } 
    if (_currentCryptScript.allEventSteps[currentCryptScriptStep].makeCMHappyAfter) {
     StartCoroutine("Happy");
     delay2 = 2f;
    }
    if (_currentCryptScript.allEventSteps[currentCryptScriptStep].makeCMDisgustedAfter) {
     StartCoroutine("Disgust");
     delay2 = 1.2f;
    }
    if (_currentCryptScript.allEventSteps[currentCryptScriptStep].makeCMNodAfter) {
     StartCoroutine("Nod");
     delay2 = 2.5f;
    }
    if (_currentCryptScript.allEventSteps[currentCryptScriptStep].makeCMShakeAfter) {
     StartCoroutine("Shake");
     delay2 = 3f;
    }
   }
   yield return new WaitForSeconds(delay2);
   if (endAudioRevealTextInput) {
    endAudioRevealTextInput = false;
    HideTextLine(false);
    myGameManager.myAudioManager.PlayPoolAudio("caratShowPool");
   }
   if (waitToAdvance) {
    yield return new WaitForSeconds(waitToAdvanceTime);
   }
   waitToAdvance = false;
   // Damage steps hurt every character. If DamageAllCharactersOnScript reports a wipe, the script
   // jumps to deathState with the normal advance and close cancelled, and overrideGameOver is set.
   if (currentCryptScript && currentCryptScript.allEventSteps[currentCryptScriptStep].dealDamageToPlayers && currentCryptScript.allEventSteps[currentCryptScriptStep].deathState != "") {
    if (DamageAllCharactersOnScript()) {
     print("moving to death state");
     SetCryptMasterStep(currentCryptScript.allEventSteps[currentCryptScriptStep].deathState);
     currentCryptScriptStep = nextCryptScriptStep;
     nextCryptScriptStep = -1;
     overrideGameOver = true;
     endAudioAdvance = false;
     endAudioClose = false;
     ProcessScript(currentCryptScript, false, false);
    }
   }
   // Advancing needs both advanceOnAudioEnd and a resolved next step. It re-queues the same
   // script, which CheckScriptStack lets through.
   if (endAudioAdvance && nextCryptScriptStep > -1) {
    currentCryptScriptStep = nextCryptScriptStep;
    nextCryptScriptStep = -1;
    endAudioAdvance = false;
    ProcessScript(currentCryptScript, false, false);
   }
   // Closing hides the head through ActivateCryptMaster(false), frees enter and movement, and
   // clears the text line; that call also starts the next queued script.
   if (endAudioClose) {
    ActivateCryptMaster(false, true, currentCryptScript.CryptMasterFakeBackground);
    endAudioClose = false;
    blockEnter = false;
    myGameManager.blockMovement = false;

    myGameManager.myTextManager.UpdateAZText("", false, false, 0f);
   }
   isCurrentlyCheckingEnd = false;
  } else {
   yield return new WaitForSeconds(0.1f);
   print("WARNING: SCRIPT TRAFFIC!");

  }
 }
 /// <summary>
 /// Deals 1 damage to every character HUD. Returns true when at least four are at 0 HP or less.
 /// </summary>
 bool DamageAllCharactersOnScript() {
  bool doesDamageEveryone = false;
  int counter = 0;
  foreach (CharacterHUD hud in myGameManager.allCharacterUI) {
   hud.RecieveDamage(1);
   if (hud.nameHP <= 0) {
    counter++;
   }
  }
  if (counter >= 4) {
   doesDamageEveryone = true;
  }
  return doesDamageEveryone;
 }
 /// <summary>
 /// Opens or closes the head unless the test bot blocks it. Both ways clear script flags, repeat
 /// tracking, interrupt state and the music override. Opening closes shop and spell windows, drops
 /// world audio to 0.2, sets block1234, and animates in, snaps to full size, or for a faked
 /// backdrop only blocks blur. Closing restores audio and input, marks the container opened, hides
 /// counters and item, applies any push-back, then starts the next queued script.
 /// </summary>
 public void ActivateCryptMaster(bool _isActivating, bool hasTransition, bool isFakingBackground) {
  if (!myGameManager.myTestBot.BlockCryptMaster) {
   isCryptMasterActivated = _isActivating;
   myGameManager.myTextManager.locationText.text = "";
   myGameManager.myTextManager.HideAllWordText(_isActivating);
   myGameManager.mySaveManager.ClearScriptFlags();
   neverPlayOnFirst.Clear();
   allRepeatWords.Clear();
   allRepeatWordsTyped.Clear();
   hasTriggeredShhh = false;
   isBlockingShhh = false;
   isFinalGuessActive = false;
   totalInterupts = 0;
   isFakingBackdropScript = isFakingBackground;
   overrideScriptMusic = "";
   if (_isActivating) {
    if (myGameManager.isInSpellCreationMode) {
     myGameManager.myBrainController.ProcessSpellCreationWindow(false, 0);
     myGameManager.myToolTip.HideAll(false);
    }
    myGameManager.myInventory.ActivateShop(false);
    myGameManager.myAudioManager.worldAudioActualLevel = 0.2f;
    myGameManager.isQueingMovement = false;
    myGameManager.queMovementDir = -1;
    myGameManager.block1234 = true;
    blockMoodIdle = false;
    if (!isFakingBackground) {
     if (hasTransition) {
      StartCoroutine("ShowCryptMaster");
     } else {
      myScaler = 1.2f;
      myScalerLerp = 1.2f;
      cryptMasterFade = 1f;
      myBacking.SetActive(isCryptMasterActivated);
      myHeadMesh.SetActive(isCryptMasterActivated);
      myChestContainer.SetActive(isCryptMasterActivated);
      isChestOpened = true;
     }
    } else {
     print("WARNING: faking background conversation");
     myGameManager.isBlockingBackdropBlur = true;
     isChestOpened = true;
    }
    myGameManager.myEditManager.isActive = false; //prevents edit events from messing with presentation
   } else {
    headControllerMusicalOffset = Vector3.zero;
    headControllerOffset = Vector3.zero;
    minigameHeadOffset = Vector3.zero;
    myGameManager.myInventory.isBuyingStuff = false;
    isProgressActive = false;
    myGameManager.myTextManager.tempBlockTopContainer = false;
    myGameManager.isBlockingTyping = false;
    myGameManager.queMovementDir = -1;
    myGameManager.isBlockingBackdropBlur = false;
    myGameManager.myAudioManager.myOrchestralVolume = 1f;
    myGameManager.myAudioManager.worldAudioActualLevel = 1f;
    myGameManager.coverDoorBlackLerpOut = true;
    myGameManager.mySubtitleManager.unloadTimer = myGameManager.mySubtitleManager.unloadTimer * 0.2f;
    if (currentFaceRig && currentCryptScript) {
     if (currentFaceRig.outroPool != "" && !currentCryptScript.doesRunInBackground) {
      myGameManager.myAudioManager.PlayPoolAudio(currentFaceRig.outroPool);
     }
     if (!currentCryptScript.doesRunInBackground) {
      myGameManager.myAudioManager.ClearVOAudio();
     }
    }
    // Map music comes back, and block1234 is cleared, only when no enemy is loaded.
    if (myGameManager.currentlyLoadedEnemy == null) {
     myGameManager.block1234 = false;
     myGameManager.myAudioManager.SetMapAudio(myGameManager.currentLevelFile.musicName.ToLower());
    }
    if (!myGameManager.blockMainBars) {
     foreach (CharacterHUD hud in myGameManager.allCharacterUI) {
      hud.isBlockingMainBar = false;
     }
    }
    if (currentCollectionContainer) {
     if (myGameManager.myCurrentMapPiece.myCollectionContainer) {
      myGameManager.myCurrentMapPiece.myCollectionContainer = null;
     }
     if (!myGameManager.myWorldManager.allOpenedContainers.Contains(currentCollectionContainer)) {
      myGameManager.myWorldManager.allOpenedContainers.Add(currentCollectionContainer);
     }
     currentCollectionContainer.ResetPosition();
     currentCollectionContainer = null;
    }
    // With an exit transition, item and head scripts run HideCryptMaster, which hides the meshes
    // after 0.1 s. Scripts that spawned neither leave them as they are. With no current script, or
    // no transition, the meshes hide at once.
    if (hasTransitionExit) {
     if (currentCryptScript != null ) {
      if (currentCryptScript.doesSpawnItem || currentCryptScript.doesSpawnCryptMaster) {
       StartCoroutine("HideCryptMaster");
      }
     } else {
      myHeadMesh.SetActive(isCryptMasterActivated);
      myBacking.SetActive(isCryptMasterActivated);
      myChestContainer.SetActive(isCryptMasterActivated);
     }
    } else {
     myHeadMesh.SetActive(isCryptMasterActivated);
     myBacking.SetActive(isCryptMasterActivated);
     myChestContainer.SetActive(isCryptMasterActivated);
    }
    ClearItemCounters();
    myGameManager.myTextManager.ClearItemName();
    myGameManager.itemContainer.SetActive(false);
    if (isChestItemGuessingActive) {
     foreach (CharacterHUD hud in myGameManager.allCharacterUI) {
      hud.isBlockingMainBar = false;
     }
     isChestItemGuessingActive = false;

    }
    // An item shown through QuicklyShowItem is left to its own timer.
    if (isItemActive && !isQuicklyDisplayingItem) {
     HideItem();
     isItemActive = false;
    }
    CheckForPushOnEnd();
    CheckStackForNewScripts();
    myGameManager.myTextManager.CheckAutoScriptReload();
    myGameManager.mySaveManager.CheckDynamicObjectFlags();
   }
  }
 }
 /// <summary>
 /// Applies a pending push-back once, and sets blockInput to 1.
 /// </summary>
 void CheckForPushOnEnd() {
  if (doesPushOnEnd) {
   myGameManager.ReverseMove();
   doesPushOnEnd = false;
   myGameManager.blockInput = 1f;
  }
 }
 /// <summary>
 /// Waits currScriptDelay, the intro sound's delay, then applies a 0.4 blur for 0.07 s. It sets the
 /// scale target to 1.2, so Update grows the head in at scalerSpeed. Meshes are enabled to match
 /// isCryptMasterActivated, and the delay is reset to 0 for the next script.
 /// </summary>
 IEnumerator ShowCryptMaster() {
  myScaler = 0f;
  myScalerLerp = 0f;
  yield return new WaitForSeconds(currScriptDelay);
  myGameManager.cryptmasterBlurTarg = 0.4f;
  myGameManager.myRadial.Intensity = myGameManager.cryptmasterBlurTarg;
  myScaler = 1.2f;
  cryptMasterFade = 1f;
  myBacking.SetActive(isCryptMasterActivated);
  myHeadMesh.SetActive(isCryptMasterActivated);
  myChestContainer.SetActive(isCryptMasterActivated);
  yield return new WaitForSeconds(0.07f);
  myGameManager.cryptmasterBlurTarg = 0f;
  currScriptDelay = 0f;
  isChestOpened = true;
 }
 /// <summary>
 /// Shrinks the head, blurs briefly, and after 0.1 s sets the meshes to match
 /// isCryptMasterActivated.
 /// </summary>
 IEnumerator HideCryptMaster() {
  myScaler = 0f;
  myGameManager.QuickBlur();
  yield return new WaitForSeconds(0.1f);
  myBacking.SetActive(isCryptMasterActivated);
  myHeadMesh.SetActive(isCryptMasterActivated);
  myChestContainer.SetActive(isCryptMasterActivated);
 }
 /// <summary>
 /// Spawns totalCounters tokens under the counter container. Local z starts at totalCounters times
 /// 25 and drops by 25 per token, while y rises by 3; 5 tokens get z 125, 100, 75, 50, 25. World x
 /// is -(name length / 18) - 0.05, about -0.33 for five letters, so longer names push the column
 /// left.
 /// </summary>
 public void GenerateItemCounters(int totalCounters, string _itemName) {
  int itemNameLength = _itemName.Length;
  for (int i = 0; i < totalCounters; i++) {
   GameObject newCounter = Instantiate(itemCounterPrefab).gameObject;
   CounterToken newToken = newCounter.GetComponent<CounterToken>();
   newCounter.transform.SetParent(myGameManager.itemCounterContainer.transform, false);
   newCounter.transform.localPosition = new Vector3(0, i * 3, (totalCounters / 2f) * 50 - i * 25);
   newCounter.transform.position = new Vector3(-(itemNameLength / 18f) - 0.05f, newCounter.transform.position.y, newCounter.transform.position.z);
   newCounter.transform.eulerAngles = new Vector3(-39, -51, 20);
   newToken.isActive = true;
   newCounter.transform.localScale = Vector3.one * 0.4f;
   allCounters.Add(newToken);
  }
 }
 /// <summary>
 /// The list is emptied first; Unity destroys the token objects at the end of the frame.
 /// </summary>
 public void ClearItemCounters() {
  List<GameObject> destroyObjs = new List<GameObject>();
  foreach (CounterToken item in allCounters) {
   destroyObjs.Add(item.gameObject);
  }
  allCounters.Clear();
  foreach (GameObject obj in destroyObjs) {
   Destroy(obj.gameObject);
  }
 }
 /// <summary>
 /// Writes upper-case text into one of the item's text objects; _targText must be a valid index
 /// when the list is not empty.
 /// </summary>
 public void SetItemText(string _text, int _targText) {
  if (currentFloatingItem != null && currentFloatingItem.allTextObjects.Count > 0) {
   currentFloatingItem.allTextObjects[_targText].text = _text.ToUpper();
  }
 }
 public void SetStaticItemText(string _text, int _targText) {
  if (currentFloatingItem != null && currentFloatingItem.allStaticTextObjects.Count > 0) {
   currentFloatingItem.allStaticTextObjects[_targText].text = _text.ToUpper();
  }
 }
 /// <summary>
 /// Hands one of the item's text objects to the game manager as the linked text target.
 /// </summary>
 public void LinkItemText(int _targText) {
  if (currentFloatingItem != null) {
   if (currentFloatingItem.allTextObjects[_targText] != null) {
    myGameManager.activeLinkedItemText = currentFloatingItem.allTextObjects[_targText];
   }
  }
 }
 /// <summary>
 /// Shows an item for _hideTime seconds and then hides it.
 /// </summary>
 public void QuicklyShowItem(string ItemName, float _hideTime) {
  StartCoroutine(DelayedQuicklyShowItem(ItemName, _hideTime));
 }
 IEnumerator DelayedQuicklyShowItem(string ItemName, float _hideTime) {
  isQuicklyDisplayingItem = true;
  ShowItem(ItemName, new Vector3(0, 5, 0), false);
  yield return new WaitForSeconds(_hideTime);
  isQuicklyDisplayingItem = false;
  HideItem();
 }
 /// <summary>
 /// Replaces any floating item with the prefab whose itemName matches ignoring case. It is spawned
 /// at zero scale at the mount plus _spawnOffset, its show sound plays, and its texts are replaced
 /// through the sentence lookup. DelayedShowItem then sets the targets that Update eases toward. An
 /// empty name does nothing.
 /// </summary>
 public void ShowItem(string ItemName, Vector3 _spawnOffset, bool _doesMountToHands) {
  if (ItemName != "") {
   
   if (currentFloatingItem) {
    Destroy(currentFloatingItem.gameObject);
    currentFloatingItem = null;
   }
   savedItemExitPos = _spawnOffset;
   targetItemOffset = _spawnOffset;
   itemOffset = targetItemOffset;
   isItemActive = true;
   print("SHOWING NEW ITEM: " + ItemName);

   foreach (GameObject typeItem in allItemPrefabs) {
    Item mei = typeItem.GetComponent<Item>();
    if (mei.itemName.ToLower() == ItemName.ToLower()) {
     GameObject newItem = Instantiate(mei).gameObject;
     Item myNewItem = newItem.GetComponent<Item>();
     newItem.transform.SetParent(myGameManager.itemMount.transform, false);
     newItem.transform.position = myGameManager.itemMount.transform.position;
     newItem.transform.localScale = Vector3.zero;
     currentFloatingItem = myNewItem;
     currItemScale = 0f;
     myGameManager.myAudioManager.PlayPoolAudio(myNewItem.showAudioPool);

     foreach (TextMeshPro aText in myNewItem.allTextObjects) {//lets do lookup pairs
      aText.text = myGameManager.mySaveManager.ReturnLookup("sentence", aText.text);
     }
     foreach (TextMeshPro aStaticText in myNewItem.allStaticTextObjects) {//lets do lookup pairs
      aStaticText.text = myGameManager.mySaveManager.ReturnLookup("sentence", aStaticText.text);
     }
     break;
    }
   }
   StartCoroutine("DelayedShowItem");


  }
 }
 /// <summary>
 /// After 0.1 s the item slides to the mount and scales to 1.
 /// </summary>
 IEnumerator DelayedShowItem() {
  yield return new WaitForSeconds(0.1f);
  targetItemOffset = new Vector3(0f, 0f, 0f);
  targetItemScale = 1f;
 }
 /// <summary>
 /// Starts the hide animation only when an item exists.
 /// </summary>
 public void HideItem  () {
  if (currentFloatingItem != null) {
   StartCoroutine("DelayedHideItem");
   isItemActive = false;
  }
 }
 /// <summary>
 /// Shrinks and drops the item, destroys it after 0.5 s, and resets the scale target for the next
 /// item. It destroys whichever item is current at that moment.
 /// </summary>
 IEnumerator DelayedHideItem() {
  targetItemScale = 0f;
  targetItemOffset = new Vector3(0, -5, 0);
  yield return new WaitForSeconds(0.5f);
  Destroy(currentFloatingItem.gameObject);
  currentFloatingItem = null;
  targetItemScale = 1f;
 }
 /// <summary>
 /// Case-insensitive lookup by name in allCryptScripts; returns null when nothing matches.
 /// </summary>
 public CryptmasterScript ReturnCMS(string _scriptName) {
  CryptmasterScript script = null;
  foreach (CryptmasterScript cmsScript in allCryptScripts) {
   if (cmsScript.name.ToLower() == _scriptName.ToLower()) {
    script = cmsScript;
    break;
   }
  }
  return script;
 }
 /// <summary>
 /// Queue entry: the script, whether it starts at step 0 (isFirst), and whether it runs as a
 /// background script. CheckScriptStack's interrupt rules read the last flag.
 /// </summary>
 [Serializable]
 public class CMSStack {
  public CryptmasterScript myCryptScript;
  public bool isFirst;
  public bool isBackgroundScript;
 }

}
