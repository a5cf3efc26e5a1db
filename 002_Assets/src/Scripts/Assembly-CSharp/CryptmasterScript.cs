using Rewired;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Editor-authored conversation script: named event steps joined by nextStep and warp names.
/// DebugScript validates the steps and AutoCreate rebuilds them from autofill word pools.
/// </summary>
[Serializable]
public class CryptmasterScript : MonoBehaviour
{   //GAME VARIABLES


    [Header("Spawn Type")]      //Unity Editor Labels
    public bool doesRunInBackground = false;                        //RUN AS BACKGROUND
    public bool doesSpawnCryptMaster = false;                       //RUN AS CHEST
    public bool doesSpawnItem = false;                              //RUN AS ITEM WITH CHEST BOX


    [Header("Visuals & Audio")]                                     //Unity Editor Labels
    public string overrideMusic;                                    //FORCES A MUSIC FILE TO BE USED UPON THE START OF THIS SCRIPT
    public bool neverOverrideBackdrop = false;                      //STOPS THE CRYPTMASTER VISUAL EFFECTS FROM OVERRIDING ANY OTHER BACKDROP ACTIVE
    public bool CryptMasterFakeBackground = false;                  //CM WILL USE A SKYBLOCKERCLONE FOR VISUAL BACKDROPS INSTEAD OF SKYBLOCKER
    public bool neverPauseMovement = false;
    public bool refreshScriptTileAtEnd = false;                     //REFRESHES THE CRYPTMASTER ICON AT THE END OF THE SCRIPT
    public bool spawnItemBox = false;                               //IS SPAWNING AN ITEM WITH A BOX?
    public bool forceChestCollection = false;                       //DO NOT USE OBVIOUSLY
    [Range(0,10)] public float backdropFadeInDelay = 0;             //CRYPTMASTER & ITEM BOX: AMOUNT OF SECONDS THE CRYPTMASTER SCRIPT WILL WAIT BEFORE FADING IN VISUALS/INTRO SCRIPT
    [Range(.001f, 1)] public float fadeInSpeed;                     //CRYPTMASTER: THE SPEED AT WHICH THE VISUALS WILL FADE IN
    [Range(.1f, 1)] public float scaleSpeed;                        //CRYPTMASTER & BACKGROUND: THE TIME THE CRYPTMASTER MODEL TAKES TO SCALE IN
    public bool doesBlockMusic = false;                             //BLOCKS THE MUSIC ON THE CM SCRIPT AND RETAINS IT ON THE LAST CM SCRIPT
    public bool doesBlockWordSounds = false;                        //BLOCKS WORD SOUND EFFECTS
    public bool doesForceVOAudio = false;                           //FORCES CRYPTMASTER TO TALK EVEN WHILE MICROPHONE EVENTS ARE OCCURING 
    public string startingSoundEffectPool;                          //OVERRIDE SOUND EFFECT POOL FROM DEFAULT!
    public bool instantFadeOut = false;                             //CM / BACKGROUND: CRYPTMASTER SCRIPT DISAPPEARS AFTER IT FINISHES WITHOUT A FADE EFFECT
    public bool spawnFromBottom = false;                            //CM / BACKGROUND: RISE UP FROM THE GROUND
    public bool spawnFromTop = false;                               //CM / BACKGROUND: RISE DOWN FROM THE CEILING
    public bool doesBlockFinalItemClip = false;                     //ITEM BOX: WILL NOT RUN THE FINAL ITEM CLIP FROM ITEM?

    public Vector3 startHeadOffset = new Vector3(0, 0, 0);          //LERPS TO THIS POSITON ON SCRIPT START: STOPS ON SCRIPT FINISHING!
    public Vector3 startHeadTilt = new Vector3(0, 0, 0);            //LERPS TO THIS ROTATION ON SCRIPT START: STOPS ON SCRIPT FINISHING!
    public bool doesHideRigOnStart = false;                         //HIDES THE CRYPTMASTER GAMEOBJECT ON START, 


    [Header("NPC Name Intro Effects")]
    public bool showNPCName = false;                                //DISPLAYS THE NPC NAME, REQUIRES A PARTICLE SYSTEM TO BE SPAWNED & THE NAME AND PARTICLE SYSTEM TO BE ASSIGNED!!
    public GameObject myNPCEffectPrefab;                            //THE PARTICLES THAT WILL DISPLAY THE NAME!


    [Header("Speech")]
    public bool useSpeechListOnly = false;                          //DISABLE ALL BUT THE SPEECH LIST AND OVERRIDE AUDIO FOR THIS CRYPTMASTER


    [Header("Auto Rotate on Script Start")]                         //Unity Editor Labels
    [Range(0, 3)] public int autoRotateDirection;                   //DIRECTION OF WHICH TO MODIFY
    public bool doesAutoRotate = false;                             //DOES THIS OBJECT RETAIN ITS ROTATION AFTER EVENT STEPS CHANGE ITS TARGET ROTATION?



    [Header("Item Guessing Game")]
    public string itemRef;                                          //IS THIS AN ITEM REF? SHOULD THIS REFERENCE THE ITEM BOX?

    [Header("Tumbler Game")]
    public string tumblerRef;                                       //THE DETECTION NAME THAT WILL DETERMINE THE LETTERS OF THE TUMBLER - ONLY USED IF USING DOORTANGLE

    [Header("Progress Bar/Minigame Auto Progress")]
    public string progressFailStep;                                 //CAN AUTO PROGRESS TUMBLER/NPC GAMES. THIS IS THE STEP NAME IF YOU FAIL!
    public string progressSucessStep;                               //CAN AUTO PROGRESS TUMBLER/NPC GAMES. THIS IS THE STEP NAME IF YOU SUCEED!

    public string cardsFailStep;                                    //CAN AUTO PROGRESS TUMBLER/NPC GAMES. THIS IS THE STEP NAME IF YOU FAIL!
    public string cardsSucessStep;                                  //CAN AUTO PROGRESS TUMBLER/NPC GAMES. THIS IS THE STEP NAME IF YOU SUCEED!



    [Header("Spawnable Visual Item")]
    public string SpawnItemNamePrefab;                              //Cannot be used with an Item RIG


    [Header("Face Rig")]
    public string currentRig;                                       //FORCE CHANGE THE RIG! LEAVE BLANK FOR HORIZONTAL TUMBLER!




    [Header("AUTO GENERATION OPTIONS")]
    [Range(0, 10)] public int numberOfQuestionStates;
    /// <summary>
    /// Range limits only the inspector slider. Keep at least one intro and one end state: the last
    /// of each is where the generated chain links onward or closes.
    /// </summary>
    [Range(1, 10)] public int numberOfIntroStates;
    [Range(1, 10)] public int numberOfEndStates;
    public bool isCryptmasterNPC = false;
    public bool isCryptmasterObject = false;
    public CryptmasterScript consoleVersion;


    public List<string> additionalSpeechPool = new List<string>();


    [Header("Event Steps")]     //Unity Editor Labels
    public List<EventStep> allEventSteps = new List<EventStep>();



    //EDITOR FUNCTIONS
    public void DebugScript()
    {
        // Needs a scene object named exactly GAME_MANAGER carrying a GameManager. Otherwise Find
        // returns null and this line throws before any check runs.
        var myTempManager = GameObject.Find("GAME_MANAGER").GetComponent<GameManager>();

        int myQuestionCount = 0;
        int talkingCount = 0;
        int exitStateCount = 0;
        int errorCount = 0;
        int warningCount = 0;

        string usedPools = "";
        string usedWordsLetters = "";
        List<string> alreadyUsedWords = new List<string>();
        List<string> alreadyUsedPools = new List<string>();

        // Clips from every group and folder are flattened once, so each step's clip lookup is a
        // single case-insensitive name scan.
        List<AudioClip> allAudioFilesFound = new List<AudioClip>();
        foreach (var speechGroup in myTempManager.myAudioManager.allAudioGroups)
        {
            foreach (var groupContext in speechGroup.allSpeachAudioFolders)
            {
                foreach (var item in groupContext.allClips)
                {
                    allAudioFilesFound.Add(item);
                }

            }
        }


        //PERFORM THIS ON STEP EVENT:
        foreach (var item in allEventSteps)
        {
            //INCREMENT COUNTER VARIABLES
            if (item.isTalking)
            {
                talkingCount++;
            }

            if (item.isQuestion)
            {
                myQuestionCount++;
            }

            if (item.closeOnAudioEnd)
            {
                exitStateCount++;
            }



            //ERROR CHECK!
            bool hasAudioFile = false;

            //CHECK ALL AUDIO SPEECH LOCATIONS FOR A MATCHING FILE!
            foreach (var clip in allAudioFilesFound)
            {
                if (item.clipName.ToLower() == clip.name.ToLower())
                {
                    hasAudioFile = true;
                    break;
                }
            }

            //CHECK FOR MISSING AUDIO FILE IF NOT USING OVERRIDE CLIPS
            if (!hasAudioFile && item.clipName != "" && item.useOverrideClips == false)
            {
                // Reported only when clipName is non-empty and override clips are off. Steps using
                // an override pool skip the file check entirely.
                Debug.Log("USER ERROR: CANNOT FIND AUDIO FILE: " + item.clipName.ToLower());
                errorCount++;
            }


            //Debug: DOES RUN IN BACKGROUND ERROR!
            if (doesRunInBackground)
            {
                // Background scripts may contain no question steps at all.
                if (item.isQuestion)
                {
                    Debug.Log("USER ERROR: CANNOT HAVE QUESTIONS IN 'DOESRUNINBACKGROUND' IN: " + gameObject.name + " STEP NAME: " + item.stepName);
                    errorCount++;
                }
            }


            //Warning: Issue with event steps:
            if (item.isTalking && item.nextStep == "" && !item.closeOnAudioEnd)
            {
                // A talking step may leave nextStep empty only when it closes on audio end.
                Debug.Log("USER ERROR: 'ISTALKING' STEP HAS BEEN ASSIGNED WITHOUT 'NEXTSTEP' IN: " + gameObject.name + " STEP NAME: " + item.stepName);
                errorCount++;
            }

            //Warning: Issue with event steps:
            if (!item.isTalking && !item.isQuestion)
            {
                Debug.Log("USER WARNING: 'ISTALKING' & 'ISQUESTION' ARE NOT ACTIVATED, PLEASE ACTIVATE ONE: " + gameObject.name + " STEP NAME: " + item.stepName);
                warningCount++;
            }

            // Interrupting before confirm needs both a non-zero wait and a step to redirect to.
            if (item.interuptsBeforeConfirmSeconds && item.interuptSecondsMax == 0)
            {
                Debug.Log("USER ERROR: 'INTERUPT BEFORE CONFIRM' HAS A VALUE OF 0! " + gameObject.name + " STEP NAME: " + item.stepName);
                errorCount++;
            }
            if (item.interuptsBeforeConfirmSeconds && item.interuptStep == "")
            {
                Debug.Log("USER ERROR: 'INTERUPT BEFORE CONFIRM' REQUIRES AN INTERUPT STEP! " + gameObject.name + " STEP NAME: " + item.stepName);
                errorCount++;
            }

            // Minigame steps must leave both audio-end flags off.
            if (item.showTumblerGame || item.showCardGame || item.showPotionCreation)
            {
                if (item.advanceOnAudioEnd || item.closeOnAudioEnd || (item.advanceOnAudioEnd && item.closeOnAudioEnd))
                {
                    Debug.Log("USER ERROR: CANNOT START A MINIGAME AND ADVANCE ON AUDIO END OR CLOSE ON AUDIO END! " + gameObject.name + " STEP NAME: " + item.stepName);
                    errorCount++;
                }
            }

            if (item.isTalking && item.isQuestion)
            {
                Debug.Log("USER ERROR: 'ISTALKING' & 'ISQUESTION' ARE BOTH ACTIVATED! PLEASE UNACTIVATE ONE: " + gameObject.name + " STEP NAME: " + item.stepName);
                errorCount++;
            }

            //Warning: Issue with event steps:
            if (item.isQuestion)
            {
                // Every question needs at least one typed string that is exactly "null"
                // (case-sensitive, in any of its options). Every option's warp target must name an
                // existing step, compared case-insensitively.
                bool foundNull = false;
                foreach (var typeoptions in item.typeableStrings)
                {
                    var warpName = typeoptions.warpStepName.ToLower();
                    bool foundStep = false;
                    foreach (var typable in typeoptions.typeableString)
                    {
                        if (typable == "null")
                        {
                            foundNull = true;
                        }
                    }

                    foreach (var testState in allEventSteps)
                    {
                        if (testState.stepName.ToLower() == warpName)
                        {
                            foundStep = true;
                            break;
                        }
                    }
                    if (!foundStep)
                    {
                        Debug.Log("USER ERROR: STATE: " + warpName + " DOES NOT EXIST IN QUESTION STATE: " + item.stepName + " IN " + gameObject.name);
                        errorCount++;
                    }
                }

                if (!foundNull)
                {
                    Debug.Log("USER ERROR: DOES NOT HAVE A NULL IN TYPEABLE STRINGS : " + item.stepName + " IN " + gameObject.name);
                    errorCount++;
                }
            }

            // Every talking step must either advance or close when its audio ends; setting both is
            // rejected further down.
            if (item.isTalking && !item.advanceOnAudioEnd && !item.closeOnAudioEnd)
            {
                Debug.Log("USER ERROR: 'ISTALKING' STEP HAS BEEN ASSIGNED WITHOUT 'ADVANCEONAUDIOEND' OR 'CLOSEONAUDIOEND' IN " + item.stepName + " IN " + gameObject.name);
                errorCount++;
            }

            if (item.isTalking)
            {
                if (item.revealCaratBeforeAudio)
                {
                    Debug.Log("USER ERROR: CANNOT USE 'REVEAL CAROT BEFORE AUDIO' ON A TALKING EVENT! " + item.stepName + " IN " + gameObject.name);
                    errorCount++;
                }
            }
            // A talking step needs a clipName, or an overrideClipPool when useOverrideClips is
            // set.
            if ((item.isTalking && item.clipName == "" && item.useOverrideClips == false) || (item.isTalking && item.overrideClipPool == "" && item.useOverrideClips == true))
            {
                Debug.Log("USER WARNING: NO AUDIO FILE ASSIGNED TO 'ISTALKING' EVENT! " + item.stepName + " IN " + gameObject.name);
                errorCount++;
            }



            if (item.isQuestion)
            {
                // A question needs at least one option, and a non-question may have none.
                if (item.typeableStrings.Count <= 0)
                {
                    Debug.Log("USER ERROR: CANNOT HAVE A QUESTION STATE WITH NO TYPEABE STRINGS! " + item.stepName + " IN " + gameObject.name);
                    errorCount++;
                }
            }
            if (!item.isQuestion)
            {
                if (item.typeableStrings.Count > 0)
                {
                    Debug.Log("USER ERROR: CANNOT HAVE A TALKING STATE WITH TYPEABLE STRINGS! " + item.stepName + " IN " + gameObject.name);
                    errorCount++;
                }
            }
            // Only an advancing talking step has its nextStep resolved. An unresolved target
            // counts as a warning, not an error.
            if (item.isTalking && item.advanceOnAudioEnd)
            {
                bool foundNextState = false;
                //CHECK ANOTHER EVENT STEP TO LOOK FOR THE NEXT STEP... IF IT IS NOT THERE BREAK
                foreach (var text in allEventSteps)
                {
                    if (item.nextStep.ToLower() == text.stepName.ToLower())
                    {
                        foundNextState = true;
                        break;
                    }
                }

                //IF NOT, THROW ERROR
                if (!foundNextState)
                {
                    Debug.Log("USER WARNING: 'NEXT STEP' ASSIGNED CANNOT BE FOUND IN SCRIPT! " + item.stepName + " IN " + gameObject.name);
                    warningCount++;
                }


            }

            if (item.advanceOnAudioEnd && item.closeOnAudioEnd)
            {
                Debug.Log("USER ERROR: 'ADVANCEONAUDIOEND' AND 'CLOSEONAUDIOEND' ACTIVE IN " + item.stepName + " IN " + gameObject.name);
                errorCount++;
            }



            if (item.isQuestion)
            {
                foreach (var typeoption in item.typeableStrings)
                {
                    if (typeoption.warpStepName == "")
                    {
                        Debug.Log("USER ERROR: WARP STEP HAS NO ENTRY!" + item.stepName + " IN " + gameObject.name);
                        errorCount++;
                    }
                    foreach (var typeoptionsList in typeoption.typeableString)
                    {
                        char[] delimiterChars = { '/' };

                        var detectionParse = typeoptionsList.ToString().Split(delimiterChars); //SPLIT THE WORDS

                        if (detectionParse[0] == "")
                        {
                            Debug.Log("USER ERROR: TYPEABLE STRING HAS NO DETECTION TEXT! " + item.stepName + " IN " + gameObject.name);
                            errorCount++;
                        }
                        else if (detectionParse[0] == "*")
                        {
                            if (detectionParse.Length <= 1)
                            {
                                Debug.Log("USER ERROR: TYPEABLE STRING WITH '*/' PREFACE NEEDS ADDITIONAL SCRIPT! " + item.stepName + " IN " + gameObject.name);
                                errorCount++;
                            }
                            else if (!alreadyUsedWords.Contains(detectionParse[1]))
                            {
                                usedWordsLetters = usedWordsLetters + " , " + detectionParse[1];
                                alreadyUsedWords.Add(detectionParse[1]);
                            }


                        }
                        else if (!alreadyUsedPools.Contains(detectionParse[0]))
                        {
                            usedPools = usedPools + " , " + detectionParse[0];
                            alreadyUsedPools.Add(detectionParse[0]);
                        }

                        if (detectionParse.Length > 2)
                        {
                            Debug.Log("USER ERROR: TYPEABLE STRING CONTAINS TOO MANY '/' ENTRIES! " + item.stepName + " IN " + gameObject.name);
                            errorCount++;
                        }

                    }
                }
            }
        }


        // Findings are only logged: nothing is thrown, blocked or changed on the component.
        Debug.Log("----------------------------------------------------------------------------------------------------------------");
        Debug.Log("TOTAL QUESTIONS: " + myQuestionCount + "     TOTAL EXIT STATES: " + exitStateCount + "     TOTAL TALKING STATES: " + talkingCount);
        Debug.Log("TOTAL ERRORS: " + errorCount + "     TOTAL WARNINGS: " + warningCount);
        Debug.Log("ALL POOLS USED: " + usedPools);
        Debug.Log("ALL SINGULAR WORDS/LETTERS USED: " + usedWordsLetters);
        Debug.Log("END OF DEBUGGING - HAVE A NICE DAY");
        Debug.Log("----------------------------------------------------------------------------------------------------------------");
    }

    /// <summary>
    /// Rebuilds allEventSteps from the counts and the autofill pools. Example, not background, with
    /// 2 intro, 1 question and 2 end states: introState0 → introState1 → introQuestion0. Each pool
    /// answer gets its own talking step, which returns to introQuestion0 by default. Then
    /// finalQuestion0, finalFail0 → endState0 → endState1, which closes.
    /// </summary>
    public void AutoCreate()
    {
        var myTempManager = GameObject.Find("GAME_MANAGER").GetComponent<GameManager>();
        List<SpellManager.WordPool> autofillStrings = new List<SpellManager.WordPool>();

        //SET AUTOFILLSTRINGS IF THIS IS TRUE!
        if (doesRunInBackground == false && doesSpawnCryptMaster == false && doesSpawnItem == false)
        {
            // This switch to background mode stays on the component after generation.
            doesRunInBackground = true;
            Debug.Log("USER WARNING: CHANGING TO 'DOESRUNINBACKGROUND'");
        }
        // These blocks are not exclusive. With several flags set, the item pools assigned last win
        // and doesBlockMusic is forced on.
        if (doesRunInBackground == true)
        {
            autofillStrings = myTempManager.mySpellManagerEditor.allAutoFillCM;
            fadeInSpeed = ((float)0.5);
            scaleSpeed = ((float)0.5);
        }
        if (doesSpawnCryptMaster == true)
        {
            fadeInSpeed = ((float)0.5);
            scaleSpeed = ((float)0.5);
            if (isCryptmasterObject)
            {
                autofillStrings = myTempManager.mySpellManagerEditor.allAutoFillItem;
            }
            else if (isCryptmasterNPC)
            {
                autofillStrings = myTempManager.mySpellManagerEditor.allAutoFillNPC;
            }
            else
            {
                autofillStrings = myTempManager.mySpellManagerEditor.allAutoFillCM;
            }


        }
        if (doesSpawnItem == true)
        {
            autofillStrings = myTempManager.mySpellManagerEditor.allAutoFillItem;


            //FORCE DOES BLOCK MUSIC WHEN ON THIS VERSION OF SCRIPT
            doesBlockMusic = true;
        }

        // Every existing step is discarded before regeneration, including hand-edited ones.
        allEventSteps.Clear(); //F O R C E   C L E A R !!

        //CREATE ALL STEP NAMES:
        string nextQuestionState = "introQuestion0";
        string endQuestionState = "endState0";
        bool endState = false;


        //IF NOT RUNNING AS BACKGROUND, CREATE STANDARD
        if (doesRunInBackground == false)
        {
            //INTRO STATES:
            for (int i = 0; i < numberOfIntroStates; i++)
            {
                //COUNT EQUALS: SET NEXT INTRO STATE

                if (i == numberOfIntroStates - 1)//-1 BECAUSE COUNTING STARTS AT 0
                {
                    //INTRO STATES COMPLETE, TIME TO MOVE ON TO THE NEXT QUESTION!
                    if (numberOfQuestionStates <= 0)
                    {
                        // With no question states, the intro chain jumps straight to the first end
                        // state.
                        nextQuestionState = "endState0";
                    }
                    else
                    {
                        nextQuestionState = "introQuestion0";
                    }
                }
                else
                {
                    nextQuestionState = "introState" + (i + 1).ToString(); //INTROSTATE0/NEXTQUESTIONSTATE0 == INTROSTATE1
                }

                // Only the first intro step opens the chest, and only on an item script with
                // spawnItemBox set.
                bool showCMBox = false;
                if (doesSpawnItem == true)
                {
                    if (spawnItemBox == true)
                    {
                        if (i == 0)
                        {
                            showCMBox = true;
                        }
                    }
                }

                AddEventStep(false, true, null, "introState" + i.ToString(), nextQuestionState, true, false, showCMBox, false, myTempManager, "introPool", i, false, false);
            }







            //QUESTION STATES
            for (int i = 0; i < numberOfQuestionStates; i++)
            {
                // The question's options warp to detectionString plus the question index, the same
                // names the talking steps below receive. Example: pool "smellState" under question
                // 1 warps to "smellState1".
                AddEventStep(true, false, autofillStrings, "introQuestion" + i.ToString(), "", false, false, false, false, myTempManager, "whatWillPool", i, false, true);


                //NOW PULL LIST FROM THE AUTOFILL STRINGS AND CREATE POSSIBLE CHOICES: END STATE 0, SMELL STATE, TASTE STATE
                foreach (var typable in autofillStrings)
                {
                    // By default an answer's talking step leads back to the question it answers.
                    var nextStepState = "introQuestion" + i.ToString();
                    bool doesSmell = false;
                    bool doesDictContainNull = false;
                    //CHECK SPECIFIC NAMES TO FORCE MINIGAME TYPES!
                    if (typable.detectionString.ToLower() == "itemnamereveal")
                    {
                        // Detection strings are matched here case-insensitively, while the
                        // generated step names keep the pool's original casing.
                        nextStepState = "endState0";
                    }
                    // A failed item name goes to the single final question, whatever question
                    // index it came from.
                    if (typable.detectionString.ToLower() == "itemnamefail")
                    {
                        nextStepState = "finalQuestion0";
                    }
                    // Smell and taste answers raise the chest to the face.
                    if (typable.detectionString.ToLower() == "smellstate" || typable.detectionString.ToLower() == "tastestate")
                    {
                        doesSmell = true;
                    }
                    // A null answer plays the dictionary instead of a clip, except on NPC scripts.
                    if (typable.detectionString.ToLower() == "nullstate" && isCryptmasterNPC == false)
                    {
                        doesDictContainNull = true;
                    }

                    AddEventStep(false, true, null, typable.detectionString + i.ToString(), nextStepState, true, false, false, doesSmell, myTempManager, typable.overridePoolAudioName, i, doesDictContainNull, true);

                }
            }


            //FINAL GUESS
            if (numberOfQuestionStates > 0)
            {
                // The final guess accepts "itemname", warping to itemNameReveal0, or "null",
                // warping to finalFail0. finalFail0 then advances to endState0.
                SpellManager.WordPool itemNameReveal = new SpellManager.WordPool(); //TYPEOPTION
                itemNameReveal.detectionString = "itemNameReveal";
                itemNameReveal.allWords.Add("itemname");

                SpellManager.WordPool finalTypeFail = new SpellManager.WordPool(); //EXIT
                finalTypeFail.detectionString = "finalFail";
                finalTypeFail.allWords.Add("null");

                List<SpellManager.WordPool> finalQuestionStringList = new List<SpellManager.WordPool>();
                finalQuestionStringList.Add(itemNameReveal);
                finalQuestionStringList.Add(finalTypeFail);

                AddEventStep(true, false, finalQuestionStringList, "finalQuestion" + 0.ToString(), "", false, false, false, false, myTempManager, "lastGuessPool", 0, false, true);
                AddEventStep(false, true, null, "finalFail" + 0.ToString(), "endState0", true, false, false, false, myTempManager, "finalFailPool", 0, false, false);
            }
        }
        else //CASE: RUN AS BACKGROUND: CREATE INTRO STATES ONLY!
        {
            // Background scripts get only a linear intro chain ending at endState0. No question or
            // final-guess steps are made.
            for (int i = 0; i < numberOfIntroStates; i++)
            {
                //COUNT EQUALS: SET NEXT INTRO STATE

                if (i == numberOfIntroStates - 1)//-1 BECAUSE COUNTING STARTS AT 0
                {
                    //INTRO STATES COMPLETE, NO QUESTIONS IN BACKGROUND MODE, TIME TO MOVE ON TO THE END STATE!
                    nextQuestionState = "endState0";
                }
                else
                {
                    nextQuestionState = "introState" + (i + 1).ToString(); //INTROSTATE0/NEXTQUESTIONSTATE0 == INTROSTATE1
                }



                AddEventStep(false, true, null, "introState" + i.ToString(), nextQuestionState, true, false, false, false, myTempManager, "introPool", i, false, false);
            }
        }

        //END STATES! CREATE A SERIES BASED OFF THE !COUNTER
        for (int i = 0; i < numberOfEndStates; i++)
        {
            // The last end state has an empty nextStep and closes on audio end instead of
            // advancing. Every earlier one advances to the next index. Example, 3 end states:
            // endState0 → endState1 → endState2, which closes.
            if (i == numberOfEndStates - 1)
            {
                endQuestionState = "";
                endState = true;

                //LEAVE NEXTSTEP BLANK TO CLOSE THE SCRIPT!
            }
            else
            {
                endQuestionState = "endState" + (i + 1).ToString();
                endState = false;
            }

            AddEventStep(false, true, null, "endState" + i.ToString(), endQuestionState, !endState, endState, false, false, myTempManager, "exitPool", i, false, false);
        }


        Debug.Log("AUTO GENERATION COMPLETE!");

    }



    /// <summary>
    /// Builds one step and appends it. Every generated step copies clipName from the GameManager,
    /// so DebugScript's file check depends on that value.
    /// </summary>
    private void AddEventStep(bool _isQuestion, bool _isTalking, List<SpellManager.WordPool> allTypeable, string _stepName, string _nextStep, bool _doesAdvance, bool _doesClose, bool _doesShowCMBox, bool _doesRaiseBox, GameManager myTempManager, string _overridePoolClipName, int _counter, bool _doesHaveDict, bool doesQuestionCreate)
    {
        EventStep item = new EventStep();

        item.isQuestion = _isQuestion;
        item.isTalking = _isTalking;
        item.stepName = _stepName;
        item.nextStep = _nextStep;
        item.advanceOnAudioEnd = _doesAdvance;
        item.closeOnAudioEnd = _doesClose;
        item.clipName = myTempManager.clipName;
        item.openCMChest = _doesShowCMBox;
        item.raiseChestToFace = _doesRaiseBox;
        item.playDictionaryInsteadOfClip = _doesHaveDict;

        // An empty pool name leaves useOverrideClips false, so the step relies on clipName alone.
        if (_overridePoolClipName != "")
        {
            item.overrideClipPool = _overridePoolClipName;
            item.useOverrideClips = true;
        }

        //TYPEABLE STEP, NEEDS OPTIONS
        if ((allTypeable != null) && _isQuestion == true && doesQuestionCreate == true)
        {
            // Options are built only for question steps with doesQuestionCreate set and a non-null
            // pool list. Each warp gets _counter appended, e.g. pool "tasteState" at counter 0
            // warps to "tasteState0".
            foreach (var letters in allTypeable)
            {
                TypeOptions newTypeOption = new TypeOptions();
                newTypeOption.warpStepName = letters.detectionString + _counter.ToString();

                // Words go into a new list owned by this option, so adding to or removing from the
                // pool's list later does not change the step.
                foreach (string word in letters.allWords)
                {
                    newTypeOption.typeableString.Add(word);
                }

                item.typeableStrings.Add(newTypeOption);
            }
        }

        allEventSteps.Add(item);
    }

    /// <summary>
    /// Unlike AddEventStep, the warp name is used exactly as given, with no index suffix.
    /// </summary>
    private void GenerateTypeOptions(List<string> _typeableStrings, string _warpName, EventStep _original)
    {
        TypeOptions newTypeOption = new TypeOptions();
        foreach (string letter in _typeableStrings)
        {
            newTypeOption.typeableString.Add(letter);
        }

        newTypeOption.warpStepName = _warpName;

        _original.typeableStrings.Add(newTypeOption);
    }

    /// <summary>
    /// Replaces a step's options with every autofill pool for its spawn type. With both flags set,
    /// the second clear discards the CM options and only the item options remain.
    /// </summary>
    private void AutoFill(EventStep _original, GameManager myTempManager)
    {
        if (doesSpawnCryptMaster == true)
        {
            Debug.Log("DEBUG: SPAWNING CRYPTMASTER TYPE");
            _original.typeableStrings.Clear();

            foreach (var typeable in myTempManager.mySpellManagerEditor.allAutoFillCM) //GET ALL CM STRINGS
            {
                GenerateTypeOptions(typeable.allWords, typeable.detectionString, _original);
            }
        }
        if (doesSpawnItem == true)
        {
            Debug.Log("DEBUG: SPAWNING ITEM TYPE");
            _original.typeableStrings.Clear();
            foreach (var typeable in myTempManager.mySpellManagerEditor.allAutoFillItem) //GET ALL ITEM STRINGS
            {
                GenerateTypeOptions(typeable.allWords, typeable.detectionString, _original);
            }
        }
    }

    //CLASS OBJECTS

    [Serializable]
    public class EventStep
    {
        /// <summary>
        /// One node of the step graph, reached by its stepName from another step's nextStep,
        /// interuptStep or option warp.
        /// </summary>
        [Header("Step Details")]    //Unity Editor Labels
        public string stepName;
        //INDICATOR OF STEP TYPE
        public bool isQuestion;
        public bool isTalking;
        [Header("Audio & Effects")]    //Unity Editor Labels

        //AUDIO CLIP NAME
        public string clipName;
        public bool useOverrideClips;
        public string overrideClipPool;
        [Space(15)] public bool skipAudioClipOnFirstPlay = false;    //ONLY ON ADVANCE MODELS CURRENTLY!

        [Space(15)] public bool playDictionaryInsteadOfClip = false;
        public bool playDictionaryBeforeClip = false;
        public bool playWorldDictionary = false;

        public bool LaughBeforeAudio = false;
        public bool laughAfterAudio = false;
        public string laughNameString;                      //TAKES LIST COUNT TO PULL CORRECT MP3!


        //GAMEOBJECTS
        public bool openCMChest = false;                    //CLOSES CM BOX IF TRUE
        public bool raiseChestToFace = false;               //RUNS ON LARGER WITH OPEN BOX ONLY! ON CLOSE, IT WILL LERP BACK TO POSITION!

        //CONSOLE MODE OVERRIDES
        public bool blockShhhEffect = false;                //ADDED FOR EDGE CASES ONLY
        public bool blockWordSoundActivation = false;       //ADDED FOR EDGE CASES ONLY

        //MINIGAMES
        public bool showCardGame = false;                   //DEPRICATED: UNUSED!
        public bool showPotionCreation = false;             //DEPRICATED: UNUSED!
        public bool showRapBattle = false;                  //DEPRICATED UNUSED!
        public bool readLastRap = false;                    //DEPRICATED UNUSED!
        public bool showTumblerGame = false;
        public bool forceItemGuess = false;                 //PROGRESS TO ENDSTATE REGARDLESS LOGIC

        [Header("Damage")]                                  //Unity Editor Labels
        public bool dealDamageToPlayers = false;                    //DEALTS DAMAGE ON STEP START
        public string deathState;                                   //DEATH EFFECTS ON STEP START

        [Header("Saved Responses")]
        public bool doesSavePrevResponse = false;                   //READ OR ADD TO LIST OF PREV RESPONSES
        public string flagSaveName;                         //READ OR ADD TO LIST OF PREV RESPONSES

        //FACIAL EXPRESSIONS
        [Header("Facial Expressions")]                      //Unity Editor Labels
        public bool makeCMAngryBefore = false;              //0
        public bool makeCMAngryAfter = false;               //0
        public bool makeCMHappyBefore = false;              //1
        public bool makeCMHappyAfter = false;               //1
        public bool makeCMDisgustedBefore = false;          //2
        public bool makeCMDisgustedAfter = false;           //2
        public bool makeCMNodBefore = false;                //3
        public bool makeCMNodAfter = false;                 //3
        public bool makeCMShakeBefore = false;              //4
        public bool makeCMShakeAfter = false;               //4

        public Vector3 additionalHeadTilt;                  //ADDITIONAL HEAD TILT FOR THIS EVENT STEP

        public Vector3 additionalHeadOffset;                //ADDITIONAL HEAD OFFSET FOR THIS EVENT STEP            



        [Header("[IS_QUESTION] Details")]                   //Unity Editor Labels
        //TEXT ENTRY
        public bool attemptToGuessItemName = false;
        public bool revealCaratBeforeAudio = false;         //Shows the typecarat after the audio clip!? a bit oxymoronic...
        public bool acceptSingleLetter = false;             //A SINGLE LETTER PRESS WILL ADVANCE THE TEXT ENTRY
        public bool interuptsBeforeConfirmSeconds = false;  //LETTERS INTERUPT CM BEFORE ENTRY! REDIRECTS TO TIMEOUT STEP IF USER DOES NOT ANSWER IN TIME! LEAVE CLOSED FOR NO WORDS!
        public bool doesTextEntryPlayFailEffect = false;    //PLAYS A FAIL EFFECT AFTER INTERUPT IF STATE IS ENTERED
        public float interuptSecondsMax = 0;                //HOW MANY SECONDS TO WAIT BEFORE INTERUPTING
        public string interuptStep;                     //INTERUPT STATE 
        public bool activateProgressBar = false;

        [Header("[IS_TALKING] Details")]                    //Unity Editor Labels
        //EVENTS
        public string nextStep;                        //WHAT IS THE NEXT STEP IN THE EVENT?
        public bool advanceOnAudioEnd;                      //ADVANCE AFTER FILE DOES HAS FINISHED PLAYING
        public bool closeOnAudioEnd;                        //END SUBROUTINE WHEN CLIP HAS FINISHED PLAYING
        public string runStep;                     //IF FINAL STATE OF CURRENT SCRIPT IS REACHED THEN SAVE RUNNING TO TRUE


        [Header("Scripts")]                                 //Unity Editor Labels
        //SCRIPTS - WHAT LINES WILL BE SPOKEN?
        public List<string> eventStrings = new List<string>();

        //SCRIPTS - TYPEABLE SCRIPTS!
        public List<TypeOptions> typeableStrings = new List<TypeOptions>();

        [Header("Flag Settings (Will Run if True)")]                        //Unity Editor Labels
        public List<string> allFlagNames = new List<string>();              //ADD AND TEST FOR THIS LIST. IF LIST IS EMPTY THEN BYPASS IT
    }

    [Serializable]
    public class TypeOptions
    {

        /// <summary>
        /// Must be non-empty and match an existing stepName, compared case-insensitively.
        /// </summary>
        public string warpStepName;

        public List<string> typeableString = new List<string>();
    }
}
