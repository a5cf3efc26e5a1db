/*
 * Evaluates string-encoded flag conditions and fires scripted events from them, and also handles
 * speech dictation, the build and local settings files, VR switching and achievements. Game code
 * feeds values into internal flags through RunningInternalFlag; CheckAllFlags then tests each
 * active flag's check groups with CheckFlag and either processes event keys at once or schedules
 * trigger scripts through the DelayedRun coroutine. CheckFlag is the shared parser that every
 * other check in this class calls, reading allFlags, allExternalFlags and allScriptFlags.
 * Dictation is opened by StartSpeech, and its recognizer callbacks route hypotheses and results
 * into TranslateSpeechText until CloseDictationEngine unsubscribes them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Windows.Speech;
using UnityEngine.SceneManagement;
using Rewired.ControllerExtensions;
using Rewired.Demos;
using UnityEngine.XR.Management;
using Rewired.Integration.UnityUI;
using Steamworks;
using Valve.VR;




public partial class SaveManager : MonoBehaviour
{
    /// <summary>
    /// Adds addVal to the storedVal of active flags whose prerequisite checks pass and whose
    /// filters all match the given event. Every filter argument is matched exactly, so passing ""
    /// for a filter that a flag has set counts as a mismatch: a flag with actualSpell "fire" called
    /// with actualSpell "" gets nothing. A manual activation credits at most one flag per call,
    /// while a pool match can credit several flags in one pass.
    /// </summary>
    public void RunningInternalFlag(string activePool, string manualActivation, string actualWord, string actualSpell, string enemyName, string itemName, string npcName, bool isCMActive, int addVal)
    {
        foreach (SaveManager.SaveFlag currFlag in this.allFlags)
        {
            // Every entry in flagCheckToModify must pass CheckFlag; an empty list passes, and so
            // does an empty string, because CheckFlag returns true for "".
            bool _isPassingCheck = true;
            foreach(string preCheck in currFlag.flagCheckToModify)
            {
                if (!this.CheckFlag(preCheck))
                {
                    _isPassingCheck = false;
                    break;
                }
            }
            if (currFlag.isActive && _isPassingCheck)
            {
                // Starts as a match, and each filter below can only clear it, never set it back.
                bool flag = true;
                // An empty filter on the flag means any value is accepted; a non-empty one needs
                // exact, case-sensitive equality with the argument.
                if (currFlag.actualSpell != "" && currFlag.actualSpell != actualSpell)
                {
                    flag = false;
                }
                if (currFlag.actualTypedWord != "" && currFlag.actualTypedWord != actualWord)
                {
                    flag = false;
                }
                if (currFlag.enemyName != "" && currFlag.enemyName != enemyName)
                {
                    flag = false;
                }
                if (currFlag.itemName != "" && currFlag.itemName != itemName)
                {
                    flag = false;
                }
                if (currFlag.NPCName != "" && currFlag.NPCName != npcName)
                {
                    flag = false;
                }
                // onlyDetectsIngame rejects calls made while isCMActive is true and
                // onlyDetectsOnTalking requires it, so a flag with both set never matches.
                if (currFlag.onlyDetectsIngame && isCMActive)
                {
                    flag = false;
                }
                if (currFlag.onlyDetectsOnTalking && !isCMActive)
                {
                    flag = false;
                }
                if (currFlag.onlyDetectsOnItem && !this.myGameManager.myCryptMaster.isChestItemGuessingActive)
                {
                    flag = false;
                }
                // This test does not depend on the flag, so while currentlyLoadedEnemy tests true,
                // no flag in the whole pass gets a value or triggers CheckAllFlags.
                if (this.myGameManager.currentlyLoadedEnemy)
                {
                    flag = false;
                }
                // Manual activations are compared case-insensitively against every entry the flag
                // lists, and the first hit ends the inner search.
                if (flag && manualActivation != "")
                {
                    bool manualFlagFound = false;
                    foreach (string mAct in currFlag.associatedManualActivations)
                    {
                        print(mAct.ToLower() + "  " + manualActivation.ToLower() + " " + currFlag.flagName);
                        if (mAct.ToLower() == manualActivation.ToLower())
                        {
                            manualFlagFound = true;
                            break;
                        }
                    }

                    if (manualFlagFound && currFlag.isActive)
                    {
                        print("ADDING TO MANUAL ACTIVATION VALUE " + currFlag.flagName);
                        // The return ends the whole scan, so flags after this one get nothing from
                        // this call, and this flag's pool and forceUpdate steps are skipped as
                        // well.
                        currFlag.storedVal += addVal;
                        return;
                    }
                }

                // The break after the first matching pool entry means a flag that lists the same
                // pool twice still gets addVal only once per call.
                if (flag && activePool != "")
                {
                    foreach (string p in currFlag.associatedFlagPools)
                    {
                        if (p.ToLower() == activePool.ToLower() && currFlag.isActive)
                        {
                            print("ADDING TO VALUE " + p.ToLower());
                            currFlag.storedVal += addVal;
                            break;
                        }
                    }
                }
                // Runs on a filter match alone, even if no pool or manual value was added. With
                // several forceUpdate flags, CheckAllFlags runs once for each of them in the same
                // call.
                if(flag && currFlag.forceUpdate)
                {
                    CheckAllFlags(true);
                }
            }
        }
    }

    /// <summary>
    /// Returns true when this pass processed a non-empty event key or scheduled a delayed trigger
    /// script. Once that happens, every later flag is skipped by the wantsFlagTheseChecks guard, so
    /// at most one flag acts per call, although that flag can fire several of its check groups.
    /// </summary>
    public bool CheckAllFlags(bool saveAsync = false)
    {
        bool wantsFlagTheseChecks = false;

        bool criteriaBlocking = false;

        // Called on every call, before the blocking test, so it runs even when no flag is
        // evaluated.
        SaveExternalFlags(saveAsync);

        // While a crypt master script is running or being started, responses are accepted, or
        // chest item guessing is active, no flag is tested and the method returns false.
        if (myGameManager.myCryptMaster.isCryptmasterRunningOrAttemptingToRun() || myGameManager.myCryptMaster.acceptsResponses || myGameManager.myCryptMaster.isChestItemGuessingActive)
        {
            criteriaBlocking = true;
        }
        
        if (!criteriaBlocking)
        {
            foreach (SaveManager.SaveFlag currFlag in this.allFlags)
            {
                // Declared once per flag and never set back to true, so after one check group
                // fails, every later group of the same flag is treated as failed too.
                bool checksMet = true;

                if (!wantsFlagTheseChecks && currFlag.isActive)
                {
                    // Inside one group every string must pass CheckFlag; a single failing string
                    // marks the group as failed.
                    foreach (SaveManager.CheckData cd in currFlag.allChecks)
                    {
                        bool alreadyFailedCheck = false;
                        foreach (string _flag in cd.allCheckData)
                        {
                            if (!alreadyFailedCheck && !this.CheckFlag(_flag))
                            {
                                checksMet = false;
                                alreadyFailedCheck = true;
                                break;
                            }
                        }

                        bool alwaysSpawn = false;
                        // Random.Range with integers returns 0 to 99, and the roll is made again
                        // for each group. With chanceOfSpawning 30, rolls 0 to 30 pass, which is
                        // 31 in 100; a value of 99 or more always passes. Only trigger scripts are
                        // gated by it; event steps are not.
                        if(UnityEngine.Random.Range(0, 100) <= currFlag.chanceOfSpawning)
                        {
                            alwaysSpawn = true;
                        }

                        bool eventSpawned = false;
                        if (checksMet)
                        {
                            // Event steps run at once, with no roll and no delay. eventSpawned is
                            // set even for an empty key, but only a non-empty key sets the return
                            // value, so a flag whose keys are all empty is retired without
                            // stopping the later flags.
                            if (cd.eventSteps.Count > 0 && currFlag.isActive)
                            {
                                foreach (string eventKey in cd.eventSteps)
                                {
                                    if (eventKey != "")
                                    {
                                        this.myGameManager.myEventManager.ProcessEvent(eventKey);
                                        wantsFlagTheseChecks = true;
                                    }
                                    eventSpawned = true;
                                }
                            }
                        }

                        // isDelayTriggered stops the same flag from being scheduled again while
                        // its coroutine is still waiting. When a group has both event steps and
                        // trigger scripts, its events run here and run again inside DelayedRun
                        // after the script.
                        if (checksMet && cd.allTriggerScripts.Count > 0 && currFlag.isActive && !currFlag.isDelayTriggered && !myGameManager.myCryptMaster.isCryptmasterRunningOrAttemptingToRun() && alwaysSpawn)
                        {
                            StartCoroutine(DelayedRun(cd, currFlag));
                            currFlag.isDelayTriggered = true;
                            wantsFlagTheseChecks = true;
                        }

                        // A non-repeating flag is retired and marked triggered. A repeating flag
                        // keeps its active state and has its stored value, bool and string
                        // cleared, so it must build up its value again before it can pass value
                        // checks.
                        if (eventSpawned)
                        {
                            if (!currFlag.doesRepeat)
                            {
                                currFlag.isDelayTriggered = false;
                                currFlag.isActive = false;
                                currFlag.hasTriggered = true;
                            }
                            else
                            {
                                currFlag.storedVal = 0;
                                currFlag.storedBool = false;
                                currFlag.storedString = "";
                            }
                        }
                    }
                }
            }
        }

        return wantsFlagTheseChecks;
    }

    /// <summary>
    /// Waits delayRunTime seconds of scaled time, then runs one random trigger script if the game
    /// manager reports nothing blocking. If something blocks, it waits one second and starts a
    /// fresh coroutine, which waits delayRunTime again. With delayRunTime 2, the first attempt
    /// comes at 2 seconds and each retry follows 3 seconds after the previous one.
    /// </summary>
    IEnumerator DelayedRun(SaveManager.CheckData _cd, SaveManager.SaveFlag _s)
    {
        yield return new WaitForSeconds(_s.delayRunTime);

        if (!myGameManager.IsBlockedCheck(true, false))
        {
            // The integer Random.Range excludes its upper bound, so with three scripts the index
            // is 0, 1 or 2. An empty script list would leave no valid index.
            myGameManager.myCryptMaster.ProcessScript( _cd.allTriggerScripts[UnityEngine.Random.Range(0, _cd.allTriggerScripts.Count)], true, true);

            // The flag is marked triggered and inactive before its events run, so any flag check
            // made while those events are processed already sees it as done.
            _s.isDelayTriggered = false;
            _s.hasTriggered = true;
            _s.isActive = false;

            print("TRIGGERING FLAG: " + _s.flagName);

            foreach (string eventKey2 in _cd.eventSteps)
            {
                if (eventKey2 != "")
                {
                    this.myGameManager.myEventManager.ProcessEvent(eventKey2);
                }
            }

            // Repeating flags are re-armed here: their value is cleared and they become active
            // again. storedBool and storedString are left as they are, unlike the reset in
            // CheckAllFlags.
            if (_s.doesRepeat)
            {
                _s.storedVal = 0;
                _s.hasTriggered = false;
                _s.isDelayTriggered = false;
                _s.isActive = true;
            }
        }
        else
        {
            // Retry flag
            yield return new WaitForSeconds(1f);
            // The retry is a new coroutine, not a loop, so the flag stays marked as
            // delay-triggered and cannot be scheduled again while it waits.
            StartCoroutine(DelayedRun(_cd, _s));
        }
    }

    /// <summary>
    /// Tests every dynamic check on each NPC, then on each world audio source, and processes the
    /// non-empty activation scripts of each check that passes. No state records that a check has
    /// fired, so its scripts run again on every call while its conditions hold.
    /// </summary>
    public void CheckDynamicObjectFlags()
    {
        foreach (NPC eachNPC in myGameManager.allNPCs)
        {
            foreach (DynamicCheck _d in eachNPC.allDynamicChecks)
            {             
                if (RunDynamicFlag(_d) == true)
                {
                    foreach (string eachScript in _d.activationScript)
                    {
                        if (eachScript != "")
                        {
                            myGameManager.myEventManager.ProcessEvent(eachScript);
                        }
                    }
                }
            }
        }

        foreach (WorldAudio _w in myGameManager.myAudioManager.allWorldAudio)
        {
            foreach (DynamicCheck _d in _w.allDynamicChecks)
            {
                if (RunDynamicFlag(_d) == true)
                {
                    foreach (string eachScript in _d.activationScript)
                    {
                        if (eachScript != "")
                        {
                            myGameManager.myEventManager.ProcessEvent(eachScript);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Passes only when every string in checkFlags passes CheckFlag; a check with no strings always
    /// passes.
    /// </summary>
    bool RunDynamicFlag(DynamicCheck _d)
    {
        bool _areChecksMet = true;
        foreach (string checkFlag in _d.checkFlags)
        {
            if (CheckFlag(checkFlag) == false)
            {
                _areChecksMet = false;
                break;
            }
        }

        return _areChecksMet;
    }

    /// <summary>
    /// Parses a lowercased condition of the form method/argument/type with an optional fourth part,
    /// and returns whether it holds. An empty string counts as passed, and more than four parts
    /// pauses the editor and returns false. Callers must supply at least three parts. Example:
    /// "int-valgreater/3/kills" reads method int-valgreater, argument 3 and type kills, and holds
    /// when the internal flag named kills has a storedVal above 3.
    /// </summary>
    public bool CheckFlag(string currCheck)
    {
        bool result = false;
        currCheck = currCheck.ToLower(); // ignore case
        if (currCheck != "")
        {
            char[] _parser = new char[1]
            {
                '/'
            };

            string[] _modifiedFlag = currCheck.Split(_parser);

            if (_modifiedFlag.Length > 4)
            {
                print("ERROR: CHECKFLAG() REQUIRES 3 PARAMETERS! " + currCheck);
                Debug.Break();
                return result;
            }

            // This is the original header flag, which NEVER changes--- required for if/else
            string _method = _modifiedFlag[0].ToLower();
            // The second part is parsed as a float for the numeric comparisons and for the hint
            // settings below.
            float _argument = this.myGameManager.FloatTryParse(_modifiedFlag[1].ToLower(), "CheckFlag");
            string _argLword = _modifiedFlag[1].ToLower();
            string _type = _modifiedFlag[2].ToLower();
            string _argument2 = "";

            // With at most four parts, this loop collects no more than the fourth part. Trim then
            // removes the trailing slash, so "a/b/c/done" gives "done".
            for (int j = 3; j < _modifiedFlag.Length; j++)
            {
                _argument2 += _modifiedFlag[j] + "/";
            }

            // The expected string is lowercased, while storedString is compared case-sensitively,
            // so a stored value with capital letters never equals it.
            _argument2 = _argument2.ToLower().Trim('/');

            SaveManager.SmplFlag sampFlag = null;
            SaveManager.SaveFlag saveFlag = null;

            // Lookups by name ignore case and take the first match in each list. Script flags are
            // searched after external ones, so when a name exists in both lists, the script flag
            // wins.
            foreach (SaveManager.SmplFlag tsf in this.allExternalFlags)
            {
                if (tsf.storedName.ToLower() == _type)
                {
                    sampFlag = tsf;
                    break;
                }
            }

            foreach (SaveManager.SmplFlag tsf in this.allScriptFlags)
            {
                if (tsf.storedName.ToLower() == _type)
                {
                    sampFlag = tsf;
                    break;
                }
            }

            foreach (SaveManager.SaveFlag tm in this.allFlags)
            {
                if (tm.flagName.ToLower() == _type)
                {
                    saveFlag = tm;
                    break;
                }
            }
           
            // The int- methods are used only when an internal flag with this name exists. The
            // triggered and active methods rescan allFlags, so any entry with the name can satisfy
            // them, while the value methods use only the first entry found.
            if (saveFlag != null)
            {
                // VERIFY MY API FLAG IS SET
                // TYPE, CHECKTYPE, BOOLPARAM
                switch (_method)
                {
                    // "!int-null" holds whenever the internal flag exists, and "int-null" holds
                    // only when it does not.
                    case "!int-null":
                        result = true;
                        break;
                    case "int-triggered":
                        foreach (SaveManager.SaveFlag fc in allFlags)
                        {
                            if (fc.flagName.ToLower() == _type && fc.hasTriggered == true)
                            {
                                result = true;
                                break;
                            }
                        }
                        break;
                    case "!int-triggered":
                        foreach (SaveManager.SaveFlag fc in allFlags)
                        {
                            if (fc.flagName.ToLower() == _type && fc.hasTriggered == false)
                            {
                                result = true;
                                break;
                            }
                        }
                        break;
                    case "int-active":
                        foreach (SaveManager.SaveFlag fc in allFlags)
                        {
                            if (fc.flagName.ToLower() == _type && fc.isActive == true)
                            {
                                result = true;
                                break;
                            }
                        }
                        break;
                    case "!int-active":
                        foreach (SaveManager.SaveFlag fc in allFlags)
                        {
                            if (fc.flagName.ToLower() == _type && fc.isActive == false)
                            {
                                result = true;
                                break;
                            }
                        }
                        break;
                    case "int-valgreater":
                        // Example: "int-valgreater/3/kills" is true for a storedVal of 4 and false
                        // for 3. A second part that is not a number still goes through
                        // FloatTryParse.
                        if (saveFlag.storedVal > _argument)
                        {
                    
                            result = true;
                        }
                        break;
                    case "int-vallower":
                        if (saveFlag.storedVal < _argument)
                        {
                            result = true;
                        }
                        break;
                    case "int-valequal":
                        if (saveFlag.storedVal == _argument)
                        {
                            result = true;
                        }
                        break;
                    case "int-stringequal":

                        if (saveFlag.storedString == _argument2)
                        {                      
                            result = true;
                        }
                        break;
                    case "!int-stringequal":

                        if (saveFlag.storedString != _argument2)
                        {
                            result = true;
                        }
                        break;
                    case "int-istrue":
                        if (saveFlag.storedBool == true)
                        {
                            result = true;
                        }
                        break;
                    case "!int-istrue":
                        if (saveFlag.storedBool == false)
                        {
                            result = true;
                        }
                        break;
                }
            }
            else
            {
                if (_method == "int-null")
                {
                    result = true;
                }
            }

            // The ext- and src- methods do the same thing with whichever simple flag was found, so
            // "ext-istrue" on a name that exists only among the script flags still reads that
            // script flag.
            if (sampFlag != null)
            {
               
                switch (_method)
                {
                    case "!ext-null":
                        result = true;
                        break;
                    case "ext-stringequal":

                        if (sampFlag.storedString == _argument2)
                        {
                            result = true;
                        }
                        break;
                    case "!ext-stringequal":

                        if (sampFlag.storedString != _argument2)
                        {
                            result = true;
                        }
                        break;
                    case "ext-istrue":
                        if (sampFlag.storedBool == true)
                        {
                            result = true;
                        }
                        break;
                    case "!ext-istrue":
                        if (sampFlag.storedBool == false)
                        {
                            result = true;
                        }
                        break;
                    case "ext-valgreater":

                        if (sampFlag.storedVal > _argument)
                        {
                            result = true;
                        }
                        break;
                    case "ext-vallower":
                        if (sampFlag.storedVal < _argument)
                        {
                            result = true;
                        }
                        break;
                    case "ext-valequal":
                        if (sampFlag.storedVal == _argument)
                        {
                            result = true;
                        }
                        break;
                    case "!src-null":
                        result = true;
                        break;
                    case "src-stringequal":

                        if (sampFlag.storedString == _argument2)
                        {
                            result = true;
                        }
                        break;
                    case "!src-stringequal":

                        if (sampFlag.storedString != _argument2)
                        {
                            result = true;
                        }
                        break;
                    case "src-istrue":
                        if (sampFlag.storedBool == true)
                        {
                            result = true;
                        }
                        break;
                    case "!src-istrue":
                        if (sampFlag.storedBool == false)
                        {
                            result = true;
                        }
                        break;
                    case "src-valgreater":
                        if (sampFlag.storedVal > _argument)
                        {
                            result = true;
                        }
                        break;
                    case "src-vallower":
                        if (sampFlag.storedVal < _argument)
                        {
                            result = true;
                        }
                        break;
                    case "src-valequal":
                        if (sampFlag.storedVal == _argument)
                        {
                            result = true;
                        }
                        break;
                }
            }
            else
            {
                   // "ext-null" holds when no external or script flag has this name, even if an
                   // internal flag with it exists.
                   if (_method == "ext-null")
                {
                    result = true;
                }
            }

            // The remaining conditions are evaluated only when the type names no flag of any kind.
            // If a flag were named english, "lang/0/english" would go down the flag paths above
            // and return false.
            if (sampFlag == null && saveFlag == null)
            {
                switch (_method)
                {
                    // The language to compare sits in the third part, so the second part is
                    // unused; "lang/0/english" holds when language is English in any case.
                    case "lang":
                        if (this.language.ToLower() == _type.ToLower())
                        {
                            result = true;
                            break;
                        }
                        result = false;
                        break;
                    case "!lang":
                        if (this.language.ToLower() != _type.ToLower())
                        {
                            result = true;
                            break;
                        }
                        result = false;
                        break;
                    // Starts true and turns false as soon as any character's learned spell equals
                    // the lowercased raw skill name or the type. The break leaves only the inner
                    // loop, but nothing sets the result back to true.
                    case "!skillunlocked":
                        result = true;
                        string _skillID = myGameManager.mySpellManager.ReturnRawSkillName(_type, true).ToLower();

                        foreach (CharacterHUD ch in myGameManager.allCharacterUI)
                        {
                            foreach (string skillLearned in ch.allCurrentSpellNames)
                            {
                                if (skillLearned == _skillID || skillLearned == _type)
                                {
                                    result = false;
                                    break;
                                }
                            }
                        }
                        break;
                    case "skillunlocked":
                        result = false;
                        foreach (CharacterHUD ch in myGameManager.allCharacterUI)
                        {
                            if (ch.allCurrentSpellNames.Contains(_type) || ch.allCurrentSpellNames.Contains(myGameManager.mySpellManager.ReturnRawSkillName(_type, true)))
                            {
                                result = true;
                            }
                        }
                        break;
                    // A second part of 1 requires hints on and 0 requires them off; any other
                    // number makes the condition false.
                    case "hintson":
                        if ((_argument == 1 && hints) || (_argument == 0 && !hints))
                        {
                            result = true;
                        }
                        break;
                    case "skullhintson":
                        if ((_argument == 1 && skullHints) || (_argument == 0 && !skullHints))
                        {
                            result = true;
                        }
                        break;
                    // The soul count is compared with the third part, parsed as an integer:
                    // "soulsgreater/0/10" holds when myCount is 11 or more.
                    case "soulsgreater":
                        if (myGameManager.myManaContainer.myCount > myGameManager.IntTryParse(_type, "soulsgreater"))
                        {
                            result = true;
                        }
                        else
                        {
                            result = false;
                        }
                        break;
                    case "soulslower":
                        if (myGameManager.myManaContainer.myCount < myGameManager.IntTryParse(_type, "soulslower"))
                        {
                            result = true;
                        }
                        else
                        {
                            result = false;
                        }
                        break;
                    case "hasportablecauldron":
                        result = hasPortableCauldron;
                        break;
                    case "checkpotionfilled":
                        result = myGameManager.mySaveManager.CheckPotionFilled(_type);
                        break;
                    case "!checkpotionfilled":
                        result = !myGameManager.mySaveManager.CheckPotionFilled(_type);
                        print("here " + result.ToString());
                        break;
                    case "!demo":
                        result = !myGameManager.myTestBot.isInDemoMode;
                        break;
                    case "demo":
                        result = myGameManager.myTestBot.isInDemoMode;
                        break;
                    // The break leaves the result at its initial false, so the condition holds
                    // only when the current platform's name is not exactly "pc".
                    case "!platformpc":
                        if (myGameManager.myMenuManager.allPlatforms[myGameManager.myMenuManager.currentPlatform].platformName == "pc")
                        {
                            break;
                        }
                        result = true;
                        break;
                    case "platformpc":
                        if (myGameManager.myMenuManager.allPlatforms[myGameManager.myMenuManager.currentPlatform].platformName != "pc")
                        {
                            break;
                        }
                        result = true;
                        break;
                }
            }
        }
        else
        {
            // An empty condition passes, so empty entries in any check list never block a flag.
            result = true;
        }
        return result;
    }
    

    /// <summary>
    /// Looks only at external flags and needs an exact, case-sensitive name, unlike CheckFlag.
    /// Returns "" when the name is missing, which cannot be told apart from an empty stored string.
    /// </summary>
    public string ReturnFlagString(string _flagName)
    {
        string returnString = ""; ;

        foreach (SaveManager.SmplFlag external in myGameManager.mySaveManager.allExternalFlags)
        {
            if (external.storedName == _flagName)
            {
                returnString = external.storedString;
                break;
            }
        }

        return returnString;
    }

    /// <summary>
    /// Looks only at script flags and needs an exact name; a missing flag returns 0, the same as a
    /// stored value of 0.
    /// </summary>
    public float ReturnSRCFlagVal(string _flagName)
    {
        float returnVal = 0;

        foreach (SaveManager.SmplFlag external in myGameManager.mySaveManager.allScriptFlags)
        {
            if (external.storedName == _flagName)
            {
                returnVal = external.storedVal;
                break;
            }
        }
        return returnVal;
    }

    /// <summary>
    /// Appends one lookup entry for each monster card, in list order, and marks the first
    /// minCardCount of them as collected. With minCardCount 3, the cards at index 0, 1 and 2 start
    /// collected. Existing entries are not cleared first.
    /// </summary>
    void SetupSaveCardLookup()
    {
        int actualCardIndex = 0;
        foreach (MiniGameManager.MonsterCards mc in myGameManager.myMiniGameManager.allMonsterCards)
        {
            Inventory.CollectableItem newCard = new Inventory.CollectableItem();
            newCard.collectableDetectionName = mc.detectionName;

            if(actualCardIndex < myGameManager.myMiniGameManager.minCardCount)
            {
                newCard.hasCollected = true;
            }
            
            this.savedCardLookup.Add(newCard);
            actualCardIndex++;
        }
    }

    /// <summary>
    /// Works only while a crypt script with a non-empty itemRef is current. The first call for a
    /// riddle only records it; each later call raises its run count and passes that count to
    /// AutoFillFirstItemLetter, so letter hints begin on the second call.
    /// </summary>
    public void ActivateRiddleHint()
    {
        if(myGameManager.myCryptMaster.currentCryptScript && myGameManager.myCryptMaster.currentCryptScript.itemRef != "")
        {
            bool leaveCheck = false;
            foreach(RiddleCheck rc in allRiddleChecks)
            {
                if (rc.riddleScriptName == myGameManager.myCryptMaster.currentCryptScript.itemRef)
                {
                    leaveCheck = true;
                    rc.numberOfTimesRun += 1;
                    myGameManager.AutoFillFirstItemLetter(true, rc.numberOfTimesRun);
                    break;
                }
            }


            if (!leaveCheck)
            {
                RiddleCheck rc = new RiddleCheck();
                rc.riddleScriptName = myGameManager.myCryptMaster.currentCryptScript.itemRef;

                allRiddleChecks.Add(rc);
            }
        }
    }

    /// <summary>
    /// Matches by exact name and updates every matching entry, since the loop has no break. A new
    /// entry is appended only when none matched.
    /// </summary>
    void AddSavedCardLookup(string _collectableDetectionName, bool _hasCollected)
    {
        bool alreadyHasCard = false;
        foreach (Inventory.CollectableItem eachItem in savedCardLookup)
        {
            if (eachItem.collectableDetectionName == _collectableDetectionName)
            {
                eachItem.hasCollected = _hasCollected;
                alreadyHasCard = true;
            }
        }

        if (!alreadyHasCard)
        {
            Inventory.CollectableItem newCard = new Inventory.CollectableItem();
            newCard.collectableDetectionName = _collectableDetectionName;
            newCard.hasCollected = _hasCollected;

            this.savedCardLookup.Add(newCard);
        }
    }

    /// <summary>
    /// For each monster card with a saved entry of the same name (ignoring case), copies the
    /// display name and rebuilds the effect description by replacing each '%' with damage text. The
    /// result is written back to both the card and the saved entry, so the '%' markers are used up,
    /// and a later call finds none left to replace.
    /// </summary>
    public void UpdateMonsterCardsFromSavedLookup()
    {
        foreach (MiniGameManager.MonsterCards mc in myGameManager.myMiniGameManager.allMonsterCards)
        {
            foreach (Inventory.CollectableItem eachItem in savedCardLookup)
            {
                if(eachItem.collectableDetectionName.ToLower() == mc.detectionName.ToLower())
                {
                    mc.translatedName = eachItem.collectableDisplayName;

                    List<string> finalDesc = new List<string>();

                    string _displayDesc = eachItem.CollectableDescription;

                    int spriteIndex = 0;

                    // With a damage or heal tag, spriteIndex counts the tags passed before the
                    // match, and each '%' becomes the damage plus a sprite tag at one less than
                    // that count. With tags a, b, c and the card using c, spriteIndex is 2 and the
                    // inserted tag reads sprite=1. If no tag matches, finalDesc stays empty and
                    // the description becomes "".
                    if (mc.tagDamageHealMod != "")
                    {
                        foreach (MiniGameManager.CardTag ct in myGameManager.myMiniGameManager.allCardTags)
                        {
                            if (ct.cardTagName == mc.tagDamageHealMod)
                            {
                                foreach (char _d in _displayDesc)
                                {
                                    if (_d.ToString() == "%")
                                    {
                                        finalDesc.Add(mc.endEffectDamage.ToString() + " +<sprite=" + (spriteIndex - 1).ToString() + ">");
                                    }
                                    else
                                    {
                                        finalDesc.Add(_d.ToString());
                                    }
                                }
                               break;
                            }
                            spriteIndex++;
                        }
                    }
                    else
                    {
                        foreach (char _d in _displayDesc)
                        {
                            if (_d.ToString() == "%")
                            {
                                char[] _parser = new char[1]
                                {
                                    '/'
                                };

                                // An effect type whose first slash part is "selfdamage" puts its
                                // second part in place of the damage number; such a value must
                                // therefore contain a slash.
                                string[] _modifiedFlag = mc.endEffectType.ToString().Split(_parser);
                                bool addedSpecialText = false;
                                if (_modifiedFlag.Length > 0)
                                {
                                    if (_modifiedFlag[0] == "selfdamage")
                                    {
                                        finalDesc.Add(_modifiedFlag[1].ToString());
                                        addedSpecialText = true;
                                    }
                                }

                                if (!addedSpecialText)
                                {
                                    finalDesc.Add(mc.endEffectDamage.ToString());
                                }
                            }
                            else
                            {
                                finalDesc.Add(_d.ToString());
                            }
                        }
                    }

                   

                    string finalDescString = "";
                    foreach (string desc in finalDesc)
                    {
                        finalDescString += desc;
                    }

                    mc.cardEndEffectDesc = finalDescString;
                    eachItem.CollectableDescription = finalDescString;
                }
            }
        }
    }

    //Open or Close Dictation based on Boolean
    public void StartSpeech(bool _doesStart)
    {
        //If Using speech, Open the Dictation
        if (doesUseSpeech && !isSystemBlockingSpeech)
        {
            // StartDictationEngine and CloseDictationEngine each check doesSystemSupportSpeech
            // again, so this call can still do nothing on systems without speech support.
            if (_doesStart)
            {
                print("starting speech setup!");
                StartDictationEngine();
            }
            else
            {
                print("closing speech setup!");
                CloseDictationEngine(false);
            }
        }
    }

    /// <summary>
    /// Lowercases the heard text, removes spaces and compares it with every alias in
    /// allSpeechLists, mapping a match to that list's enemyName. A hypothesis that matches shows
    /// the name as a prediction and stores it as the preliminary guess. A final result that matches
    /// a different name is shown and clears the guess. A final result equal to the guess shows
    /// nothing new: "big rat" heard twice, with alias "bigrat" for Rat, shows Rat only on the
    /// hypothesis.
    /// </summary>
    private void TranslateSpeechText(string _text, bool _isFinal)
    {
        _text = _text.ToLower();

        print("attempting to converting speech input: " + _text + "  " + (_isFinal).ToString());

        bool speakingEnemy = false;
        string _removedSpacesInput = "";
        // Removes every space before matching, so the aliases must be written without spaces.
        foreach(char c in _text)
        {
            if(c.ToString() != " ")
            {
                _removedSpacesInput += c.ToString().ToLower();
            }
        }

        foreach (NameList nl in allSpeechLists)
        {
            foreach (string _enemyName in nl.allEnemyNames)
            {
                if (_enemyName.ToLower() == _removedSpacesInput)
                {
                    print("converting speech input: " + _removedSpacesInput + " to " + nl.enemyName);
                   

                    // Stored on every alias match, before the branches, so the fallback below
                    // never shows the raw text of a phrase that matched an alias.
                    this.prevBaseSpeechGuess = _text;
                    if (!_isFinal)
                    {
                        this.prevPrelimSpeechGuess = nl.enemyName.ToLower();
                        this.myGameManager.myTextManager.UpdateSpeechPrediction(nl.enemyName, false, _isFinal);
                        speakingEnemy = true;
                        // The break leaves only the inner alias loop, so later name lists are
                        // still checked and can also match the same input.
                        break;
                    }
                    else if (this.prevPrelimSpeechGuess != nl.enemyName.ToLower())
                    {
                        this.prevPrelimSpeechGuess = nl.enemyName.ToLower();
                        this.myGameManager.myTextManager.UpdateSpeechPrediction(nl.enemyName, false, _isFinal);
                        speakingEnemy = true;
                        prevPrelimSpeechGuess = "";
                        break;
                    }
                    else
                    {
                        _removedSpacesInput = nl.enemyName.ToLower();
                        break;
                    }
                }
            }
        }
        // Text that matched no alias is shown as typed, unless it equals the text of the most
        // recent alias match.
        if (!speakingEnemy)
        {
            if (_text.ToLower() != this.prevBaseSpeechGuess)
            {
                this.myGameManager.myTextManager.UpdateSpeechPrediction(_text.ToLower(), false, _isFinal);
            }
        }
    }
       
    
    void DictationRecognizer_OnDictationHypothesis(string _text)
    {

        // PulseEar runs before the text is handled, so the bar flashes even when nothing is
        // recognised.
        this.PulseEar();
        this.TranslateSpeechText( _text, false);
    }

    void PulseEar()
    {
        // Set to 1 to show speech activity; CloseDictationEngine, Start and failed completions set
        // it back to 0.5.
        myGameManager.myMenuManager.speechBarColor = 1f;
    }

    /// <summary>
    /// Marks a time window for the listening bar that lasts AutoSilenceTimeoutSeconds plus half a
    /// second, measured in unscaled time so that pausing does not stop it. With the 1.2 seconds set
    /// in StartDictationEngine, starting at t=10 the window ends at 11.7. It reads
    /// dictationRecognizer, so it must be called while the recognizer exists.
    /// </summary>
    void ShowEar(bool _isShowing)
    {
        isHighlightingEar = _isShowing;
        if (_isShowing)
        {
            startCurrTimeBegin = Time.unscaledTime;
            speechLastEndTime = Time.unscaledTime + dictationRecognizer.AutoSilenceTimeoutSeconds + 0.5f;
            speechCurrTime = Time.unscaledTime;
        }
    }

    /// <summary>
    /// While the ear is shown, speechBarScaler is the share of the window used up, in percent: 0.85
    /// seconds into a 1.7 second window gives 50. The value is not clamped, so it goes past 100
    /// once the window ends, and it keeps its last value after ShowEar(false).
    /// </summary>
    void Update()
    {
        if(isHighlightingEar)
        {          
            speechCurrTime = Time.unscaledTime;

            float currTime = speechCurrTime - startCurrTimeBegin;
            float maxTime = speechLastEndTime - startCurrTimeBegin;

            speechBarScaler = (currTime / maxTime) * 100f;
        }
    }

    void DictationRecognizer_OnDictationComplete(DictationCompletionCause completionCause)
    {
        // Normal completion fails the first test, so a finished phrase leaves the recognizer as it
        // is. Any other cause dims the bar and closes the engine.
        if (completionCause != DictationCompletionCause.Complete && !isSystemBlockingSpeech && doesSystemSupportSpeech)
        {
            myGameManager.myMenuManager.speechBarColor = 0.5f;
            switch (completionCause)
            {
                case DictationCompletionCause.AudioQualityFailure:
                case DictationCompletionCause.TimeoutExceeded:
                case DictationCompletionCause.PauseLimitExceeded:
                case DictationCompletionCause.MicrophoneUnavailable:

                    CloseDictationEngine(false);
                    break;

                // Only network failures and unknown errors force the recognizer to be disposed;
                // the other causes let CloseDictationEngine decide from its status.
                case DictationCompletionCause.NetworkFailure:
                case DictationCompletionCause.UnknownError:

                    CloseDictationEngine(true);
                    break;

                case DictationCompletionCause.Canceled:
                    CloseDictationEngine(false);
                    break;

                case DictationCompletionCause.Complete:
                    CloseDictationEngine(false);
                    break;
            }
        }
    }

    void DictationRecognizer_OnDictationResult(string _text, ConfidenceLevel confidence)
    {
        this.PulseEar();
        this.TranslateSpeechText(_text, true);
    }

    /// <summary>
    /// Turns speech off for the session, so StartSpeech does nothing until doesUseSpeech is set to
    /// true again. The recognizer is not stopped or unsubscribed here.
    /// </summary>
    void DictationRecognizer_OnDictationError(string error, int hresult)
    {
        doesUseSpeech = false;
        isDictationActive = false;
        print("WARNING: Deactivating speech detection!");
    }

    void OnApplicationQuit()
    {
       // Forces disposal so the recognizer is released on exit.
       CloseDictationEngine(true);
    }

    public void ClearCurrentSpeech()
    {
        // Stops the current session without forcing disposal, leaving it to CloseDictationEngine
        // to decide from the recognizer's status.
        if(doesUseSpeech && doesSystemSupportSpeech)
            this.CloseDictationEngine(false);
    }


    /// <summary>
    /// Creates the recognizer only when none exists, and starts it only if its status is Stopped or
    /// Failed. Each call adds one more subscription to each handler and each CloseDictationEngine
    /// call removes one, so start and close must alternate, or every phrase is handled twice.
    /// </summary>
    private void StartDictationEngine()
    {
        if (doesSystemSupportSpeech)
        {
            if (dictationRecognizer == null)
            {
                dictationRecognizer = new DictationRecognizer();
            }

            if (dictationRecognizer.Status == SpeechSystemStatus.Stopped || dictationRecognizer.Status == SpeechSystemStatus.Failed)
            {
                dictationRecognizer.Start();
            }

            //Attach to event handler
            dictationRecognizer.DictationHypothesis += DictationRecognizer_OnDictationHypothesis;
            dictationRecognizer.DictationResult += DictationRecognizer_OnDictationResult;
            dictationRecognizer.DictationComplete += DictationRecognizer_OnDictationComplete;
            dictationRecognizer.DictationError += DictationRecognizer_OnDictationError;

            // Both silence timeouts are set after Start is called, and the auto-silence value also
            // sets the length of the bar window in ShowEar.
            dictationRecognizer.AutoSilenceTimeoutSeconds = 1.2f;
            dictationRecognizer.InitialSilenceTimeoutSeconds = 1.2f;

            isDictationActive = true;

            ShowEar(true);
        }
    }

    /// <summary>
    /// Always marks dictation inactive and dims the bar. With a recognizer present, it removes the
    /// handlers, stops it if it is running, and disposes it when its status already reads Stopped
    /// or Failed, or when _doesDispose is true; otherwise the instance is kept for
    /// StartDictationEngine to reuse. The ear is hidden only when a recognizer existed.
    /// </summary>
    private void CloseDictationEngine(bool _doesDispose)
    {
        isDictationActive = false;
        myGameManager.myMenuManager.speechBarColor = 0.5f;
        if (dictationRecognizer != null && doesSystemSupportSpeech)
        {
            dictationRecognizer.DictationHypothesis -= DictationRecognizer_OnDictationHypothesis;
            dictationRecognizer.DictationComplete -= DictationRecognizer_OnDictationComplete;
            dictationRecognizer.DictationResult -= DictationRecognizer_OnDictationResult;
            dictationRecognizer.DictationError -= DictationRecognizer_OnDictationError;

            if (dictationRecognizer.Status == SpeechSystemStatus.Running)
            {
                dictationRecognizer.Stop();
            }

            if ((dictationRecognizer.Status == SpeechSystemStatus.Stopped || dictationRecognizer.Status == SpeechSystemStatus.Failed) || _doesDispose)
            {
                dictationRecognizer.Dispose();
                dictationRecognizer = null;
            }

            ShowEar(false);           
        }
    }


    void Start()
    {
        // Speech support is read from PhraseRecognitionSystem.isSupported, and every dictation
        // method checks this value before touching the recognizer.
        doesSystemSupportSpeech = PhraseRecognitionSystem.isSupported;

        myGameManager.myMenuManager.speechBarColor = 0.5f;

        // BuildSettings.txt is read here with File.OpenText, so the file must exist when the
        // component starts.
        CheckBuildFiles();
    }

    /// <summary>
    /// Changes the resolution only for the steam storefront, once SteamManager is initialized, and
    /// only when IsSteamRunningOnSteamDeck returns true.
    /// </summary>
    void SetSteamDeckResolution()
    {
        if(storefrontName.ToLower() == "steam")
        {
            if (SteamManager.Initialized)
            {
                if (SteamUtils.IsSteamRunningOnSteamDeck() == true)
                {
                    print("WARNING: Running game on steamdeck, setting resolution to native");
                    resolution = 0; // native
                }
                else
                {
                    print("WARNING: Not running on steamdeck!");
                }
            }
        }
    }

    /// <summary>
    /// Rewrites BuildSettings.txt with the VR line first, written as "[VR]/True" or "[VR]/False",
    /// and keeps every other old line while dropping earlier VR lines, then reloads the whole game.
    /// The old lines must be read before File.CreateText truncates the file. Nothing happens while
    /// blockVRLoad is set.
    /// </summary>
    public void SetBuildFiles(bool _vrTrue)
    {
        if (!blockVRLoad)
        {
            string _path = Application.dataPath + "/BuildSettings.txt";
            string[] _oldLines = File.Exists(_path) ? File.ReadAllLines(_path) : new string[0];
            using (StreamWriter sw = File.CreateText(_path))
            {
                sw.WriteLine("[VR]/" + _vrTrue.ToString());
                foreach (string _line in _oldLines)
                {
                    if (!_line.StartsWith("[VR]/"))
                    {
                        sw.WriteLine(_line);
                    }
                }
                sw.Close();
            }

            myGameManager.ReloadEntireGame();
        }
    }

    /// <summary>
    /// Reads LocalSettings.txt as "[KEY]/value" lines into quality, draw distance, field of view,
    /// resolution and fullscreen. Unknown keys and empty lines are ignored, and a key that appears
    /// again overrides the earlier value. File.OpenText throws if the file does not exist.
    /// </summary>
    void CheckLocalSettings()
    {
        using (StreamReader sr = File.OpenText(Application.dataPath + "/LocalSettings.txt"))
        {
            string s;
            while ((s = sr.ReadLine()) != null)
            {
                if (s != "")
                {
                    char[] _parser = new char[1]
                    {
                        '/'
                    };

                    string[] _modifiedFlag = s.ToString().Split(_parser);

                    switch (_modifiedFlag[0])
                    {
                        case "[QUALITY]":
                            this.quality = myGameManager.IntTryParse(_modifiedFlag[1], "QUALITY");
                            break;
                        case "[DRAWDISTANCE]":
                            this.drawDistance = myGameManager.IntTryParse(_modifiedFlag[1], "DRAWDISTANCE");
                            break;
                        case "[FOV]":
                            this.FOVLevel = myGameManager.IntTryParse(_modifiedFlag[1], "FOV");
                            break;
                        case "[RESOLUTION]":
                            this.resolution = myGameManager.IntTryParse(_modifiedFlag[1], "RESOLUTION");
                            break;
                        case "[FULLSCREEN]":
                            this.fullscreen = myGameManager.BoolTryParse(_modifiedFlag[1], "FULLSCREEN");
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads "[VR]/value" and "[STOREFRONT]/name" lines from BuildSettings.txt; later lines
    /// override earlier ones. doesUseVR changes only when a VR line is present, and the storefront
    /// is set up only when a name was read and the game manager reference is set.
    /// </summary>
    void CheckBuildFiles()
    {
        string _path = Application.dataPath + "/BuildSettings.txt";

            bool _vrTrue = false;
            string _storefrontLoggedIn = "";
            using (StreamReader sr = File.OpenText(_path))
            {
                string s;
                while ((s = sr.ReadLine()) != null)
                {
                if (s != "")
                    {
                            char[] _parser = new char[1]
                            {
                            '/'
                            };

                            string[] _modifiedFlag = s.ToString().Split(_parser);

                            switch (_modifiedFlag[0])
                            {
                            case "[VR]":
                                _vrTrue = myGameManager.BoolTryParse(_modifiedFlag[1], "VRBUILD");
                                doesUseVR = _vrTrue;
                                break;
                            case "[STOREFRONT]":
                                _storefrontLoggedIn = _modifiedFlag[1];
                                break;
                            }

                    }
                }
            }

            print("DETECTED NO VR ENABLED VIA BuildSettings.TXT! DISABLING!");

            if(_storefrontLoggedIn != "")
            {
                if(myGameManager)
                    myGameManager.SetupStorefront(_storefrontLoggedIn);
            }
    }
    
    /// <summary>
    /// Does nothing while blockVRLoad is set; otherwise switches VR in a coroutine, so the change
    /// finishes over several frames.
    /// </summary>
    public virtual void SetVrMode(bool goToVrMode)
    {
        if (!blockVRLoad)
        {
            StartCoroutine(SetVR(goToVrMode));
        }
    }

    /// <summary>
    /// To turn VR on, it initializes the XR loader and then waits frame by frame until a loader is
    /// active or loadingTime reaches 10, which is about 600 frames at 60 fps. loadingTime adds up
    /// scaled deltaTime, so a timeScale below 1 makes the wait longer. Without a loader the VR
    /// cameras are reset; with one, the subsystems and SteamVR are started. Turning VR off
    /// deinitializes the loader and then stops the subsystems.
    /// </summary>
    IEnumerator SetVR(bool goToVrMode)
    {
        if (goToVrMode)
        {
            yield return XRGeneralSettings.Instance.Manager.InitializeLoader();

            float loadingTime = 0;
            while(XRGeneralSettings.Instance.Manager.activeLoader == null && loadingTime < 10)
            {
                loadingTime += Time.deltaTime;
                yield return null;
            }

            if(XRGeneralSettings.Instance.Manager.activeLoader == null)
            {
                myGameManager.ResetVRCameras();
            }
            else
            {
                XRGeneralSettings.Instance.Manager.StartSubsystems();
                SteamVR.Initialize();
            }
            
        }
        else
        {
            XRGeneralSettings.Instance.Manager.DeinitializeLoader();
            XRGeneralSettings.Instance.Manager.StopSubsystems();
        }
    }

    /// <summary>
    /// Finds the achievement by name, ignoring case, and unlocks it using the spelling in
    /// allAchievements. This happens only on the steam storefront, with SteamManager initialized
    /// and RequestCurrentStats returning true; StoreStats then sends the change. An unknown name
    /// does nothing, and the first match ends the search whatever the storefront is.
    /// </summary>
    public void GetAchievement(string _achievementName)
    {
        foreach (Achievements _a in allAchievements)
        {
            if (_a.achievementName.ToLower() == _achievementName.ToLower())
            {
                if (storefrontName.ToLower() == "steam")
                {
                    if (SteamManager.Initialized)
                    {
                        if (SteamUserStats.RequestCurrentStats())
                        {
                            SteamUserStats.SetAchievement(_a.achievementName);
                            SteamUserStats.StoreStats();
                        }
                    }
                }
                break;
            }
        }
    }
}
