/*
 * Takes one submitted word and offers it to many possible consumers in a fixed order. EnterSpell
 * first builds the word from the typed letters, a forced cast or the current prediction. It then
 * tries, roughly in turn, rap lines, enemy shield letters, the map piece's active word (through
 * AttemptActiveWord), character skill bars and skill casts, potions, murder words, activation
 * words, fish, bug walls, world words, hidden words, overworld warps and enemy death-script words.
 * After that come battle-counter updates, Cryptmaster string checks, dictionary or filler speech,
 * and predictive-text learning. The local hasCastSpell flag is the shared gate: once a stage sets
 * it, most later stages skip. OpenSkillContainer separately shows or hides the skill panel and can
 * fill it with a named spell's text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Returns true only when the current map piece's active word can fire and the player has
    /// either typed it or pressed enter-to-collect. On success it activates the word and clears the
    /// typed line.
    /// </summary>
    public bool AttemptActiveWord(bool _doesDetectAllDirs, string _spellString)
    {
        bool activeWordSuccess = false;
        // Only the first entry of allActiveWordFlags is read, and only its first two flags; both
        // must be set in the save. An entry with fewer than two flags fails the whole gate. A
        // piece that has already activated its word, or whose word is empty, is also refused.
        if(myCurrentMapPiece.myNode.allActiveWordFlags.Count > 0 && myCurrentMapPiece.myNode.allActiveWordFlags[0].allFlags.Count>1 && mySaveManager.CheckFlag(myCurrentMapPiece.myNode.allActiveWordFlags[0].allFlags[0]) && mySaveManager.CheckFlag(myCurrentMapPiece.myNode.allActiveWordFlags[0].allFlags[1]) && myCurrentMapPiece.hasActivatedActiveWord == false && myCurrentMapPiece.myActiveWord != "")
        {
            // lookDirection goes through InverseMapVal before it is compared with the node's
            // containerDirection or NPCNodePosition. A container or an NPC matching on its own
            // side is enough.
            if ((myCurrentMapPiece.myCollectionContainer != null && InverseMapVal(lookDirection) == myCurrentMapPiece.myNode.containerDirection) || (myCurrentMapPiece.myMapNPC != null && InverseMapVal(lookDirection) == myCurrentMapPiece.NPCNodePosition))
            {

                // The comparison ignores case. CheckEnterToCollect returning true lets the word
                // succeed even when the typed string differs.
                if (_spellString.ToLower() == myCurrentMapPiece.myActiveWord.ToLower() || myControlManager.CheckEnterToCollect())
                {
                    // hasUsedEnter is set before ActivateActiveWord runs, and the typed line is
                    // broken only after activation.
                    hasUsedEnter = true;
                    ActivateActiveWord();
                    activeWordSuccess = true;
                    BreakSpellText(true);
                }
            }

        }
        // Stays false when any flag, direction or word check fails, so EnterSpell keeps trying
        // other consumers.
        return activeWordSuccess;
    }
    /// <summary>
    /// Entry point for a submitted word. An empty _forcedCast means the word comes from the typed
    /// letters, or from the prediction in predictive mode. The many independent stages below share
    /// the hasCastSpell, hasCastSkill and hasWorldInteraction flags to decide which later stages
    /// still run.
    /// </summary>
    public void EnterSpell(string _forcedCast)
    {
        // This field becomes true only when a skill-bar container's letters exactly match the
        // typed letters, in the first character loop below.
        enterSpellSucess = false;

        // totalCasts counts every spell container inspected on HUDs not on cooldown, and
        // failedCasts counts those with a letter mismatch. Their comparison near the end decides
        // whether the typed line is broken as a failure.
        int totalCasts = 0;
        int failedCasts = 0;
        bool hasCastSpell = false;
        bool hasCastSkill = false;
        bool hasCastProfile = false;
        bool hasCast = false;
        bool hasWorldInteraction = false;
        // Stays -1 unless a skill is actually cast. The caster's myID is stored here and later
        // passed to ReduceCharacterCooldownsTurnBased.
        int beginningSkillID = -1;

        string finalizedString = "";

        // A forced cast skips both the typed letters and the prediction.
        if (_forcedCast == "")
        {
            // Joins the typed letter strings in order; for example, "f","i","r","e" gives "fire".
            foreach (string spell in allTypedSpellChars)
            {
                finalizedString = finalizedString + spell;
            }

            // In predictive mode a non-empty prediction replaces what was typed; typed "fi" with
            // prediction "fireball" submits "fireball".
            if (mySaveManager.predictive)
            {
                if (myTextManager.currentPrediction != "")
                {
                    finalizedString = myTextManager.currentPrediction;
                }

            }
        }
        else {
            finalizedString = _forcedCast;
        
        }

        // savedTextEntry keeps the submitted word's original case, while the Cryptmaster copies
        // below are lowercased.
        savedTextEntry = finalizedString;

        print(savedTextEntry);

        // Any queued movement is cancelled by submitting a word.
        isQueingMovement = false;

        myCryptMaster.currentDictionary = finalizedString.ToLower();
        myCryptMaster.currentWordSound = finalizedString.ToLower();

        if (mySaveManager.doesUseSpeech)
        {
            mySaveManager.ClearCurrentSpeech();
        }
        if (mySaveManager)
        {
            // Registers the submitted word with the save manager's prediction handling, whether or
            // not anything later consumes it.
            mySaveManager.RegisterVKPrediction(finalizedString);
        }

        bool hasFailedTextEntry = false;
        // When the running crypt script's current step is a question flagged to play a fail effect
        // on text entry, the entry is shown as a failure and the text line hidden. The rest of the
        // method still runs.
        if (myCryptMaster.currentCryptScript && myCryptMaster.currentCryptScript.allEventSteps[myCryptMaster.currentCryptScriptStep] != null && myCryptMaster.currentCryptScript.allEventSteps[myCryptMaster.currentCryptScriptStep].doesTextEntryPlayFailEffect && myCryptMaster.currentCryptScript.allEventSteps[myCryptMaster.currentCryptScriptStep].isQuestion)
        {
            FalseEnterSpell(1f, true);
            myCryptMaster.HideTextLine(true);

            hasFailedTextEntry = true;
        }

        // The success letter animation starts only when the question-fail case above did not
        // apply. It is started by name, so the string must match the coroutine's method name.
        if (!hasFailedTextEntry)
        {
            StartCoroutine("DelayedAnimatedLetterSucess");
        }

        //reset the movement letter set everytime a change occurs..
        foreach (SpellLetter sl in allMovementLetters)
        {
            sl.hasRevealed = false;
            sl.myText.text = "";
            sl.myBaseText = "";
        }

        // Rap handling advances one state per submission. State 1 processes the line and moves to
        // 2, and hasCastSpell stops the second block from also confirming in the same call. A
        // later submission in state 2 confirms and returns to 0.
        if (myMiniGameManager.isActive && myMiniGameManager.isRapping)
        {
            if (myMiniGameManager.rapResponseState == 1 && !hasCastSpell)
            {
                print("WARNING: PROCESSING RAP!");
                myMiniGameManager.ProcessRap(finalizedString.ToLower());
                myMiniGameManager.rapResponseState = 2;
                hasCastSpell = true;
            }


            if(myMiniGameManager.rapResponseState == 2 && !hasCastSpell)
            {
                print("WARNING: CONFIRMING RAP!");
                myMiniGameManager.ConfirmRapLine(finalizedString.ToLower());
                myMiniGameManager.rapResponseState = 0;
                hasCastSpell = true;
            }

        }

        // Any typed character matching any shield letter, ignoring case, blocks the word. The
        // break leaves only the character loop, so each distinct shield letter found in the word
        // applies its own penalty. With shield letters "a" and "e", "fire" costs one penalty and
        // "aeon" costs two.
        bool isShieldBlocked = false;
        if (currentlyLoadedEnemy && currentlyLoadedEnemy.doesHaveShield && currentlyLoadedEnemy.myEnemyShield)
        {
            foreach (EnemyShield.ShieldLetter shieldLetter in currentlyLoadedEnemy.myEnemyShield.allShieldLetters)
            {
                foreach (char typedChar in finalizedString)
                {
                    if (typedChar.ToString().ToLower() == shieldLetter.myShieldChar.ToLower())
                    {
                        BreakSpellText(false);
                        FalseEnterSpell(0f, true);
                        blockSpellStart = -1f;
                        isShieldBlocked = true;
                        // Each block advances the battle counter by battleTurnAdder divided by the
                        // combat manager's swarm divider, then pulses the hourglass and the
                        // shield.
                        myCombatManager.battleCounter = myCombatManager.battleCounter + (battleTurnAdder / myCombatManager.ReturnSwarmDivider());
                        myCombatManager.PulseHourGlass();
                        currentlyLoadedEnemy.PulseShield();
                        break;
                    }
                }
            }
        }

        // The active word is tried only when movement is not blocked, this is not a special text
        // entry, rap has not consumed the word, and the piece still has an unused active word.
        if (IsBlockedCheck(true, false) == false && isSpecialTextEntry == false && !hasCastSpell && myCurrentMapPiece.hasActivatedActiveWord == false && myCurrentMapPiece.myActiveWord != "")
        {
            hasCastSpell = AttemptActiveWord(true, finalizedString);
        }

        // The word sound is processed for every submission, whether or not any stage consumes it.
        myCryptMaster.ProcessWordSound(myCryptMaster.currentWordSound, true);

        // The skill, potion and murder-word stages need the Cryptmaster to be idle, a normal
        // entry, no shield block, and no earlier consumer.
        if (!myCryptMaster.isCryptmasterRunning() && isSpecialTextEntry == false && !isShieldBlocked && !hasCastSpell)
        {
            foreach (CharacterHUD _charHud in allCharacterUI)
            {
                // Each HUD's containers are first copied into a separate list, and the matching
                // loop walks that copy.
                List<CharacterHUD.SpellSubContainer> cachedContainers = new List<CharacterHUD.SpellSubContainer>();
                foreach (CharacterHUD.SpellSubContainer _ssc in _charHud.allSpellContainers)
                {
                    cachedContainers.Add(_ssc);
                }

                // HUDs on cooldown are not letter-matched. Instead their clock pulses when the
                // submitted word is one of their current spell names.
                if (!_charHud.isOnCoolDown)
                {
                    foreach (CharacterHUD.SpellSubContainer _ssc in cachedContainers)
                    {
                        totalCasts++;

                        // Matching uses allTypedSpellChars, not the submitted word, so a
                        // prediction or forced cast does not change this comparison. With no typed
                        // letters, containers are counted in totalCasts but never in failedCasts.
                        if (allTypedSpellChars.Count > 0)
                        {
                            bool hasMismatch = false;
                            bool hasCompared = false;
                            int sub_ID = 0;
                            // Walks the container's letters against the typed letters by index.
                            // Running out of typed letters is a mismatch that is not counted in
                            // failedCasts. A differing letter is both a mismatch and a failed
                            // cast. Container "fire" with typed "fi" stops at index 2, and with
                            // typed "fade" it fails at index 1.
                            foreach (SpellLetter _sl in _ssc.allSpellLetters)
                            {
                                if (sub_ID >= allTypedSpellChars.Count)
                                {
                                    hasMismatch = true;
                                    break;
                                }

                                if (_ssc.allSpellLetters[sub_ID].myBaseText.ToLower() == allTypedSpellChars[sub_ID].ToLower())
                                {
                                    hasCompared = true;
                                }
                                else
                                {
                                    hasCompared = true;
                                    hasMismatch = true;
                                    failedCasts++;
                                    break;
                                }

                                sub_ID++;
                            }

                            // A container with no mismatch is at least as long as... rather, it is
                            // no longer than the typed word. The HUD must also not be blocking the
                            // main bar and its character must not be dead.
                            if (!hasMismatch && hasCompared && _charHud.isBlockingMainBar == false && _charHud.isDead == false)
                            {
                                // Together with the index check above, this requires equal
                                // lengths. Typed "fires" against container "fire" passes the
                                // letter loop but lands in the else branch, clearing
                                // enterSpellSucess.
                                if (allTypedSpellChars.Count <= _ssc.allSpellLetters.Count)
                                {
                                    enterSpellSucess = true;

                                    string skillName = "";
                                    // Rebuilds the container's full name from its letters and
                                    // reveals every letter as it goes.
                                    foreach (SpellLetter _sl in _ssc.allSpellLetters)
                                    {
                                        skillName = skillName + _sl.myBaseText;

                                        _sl.hasRevealed = true;
                                        _sl.UpdateVisuals();
                                    }

                                    // When the rebuilt name is the HUD's current spell, no enemy
                                    // is loaded and the HUD still has skills, the skill level is
                                    // extended. hasCastProfile then switches off mana charging
                                    // later and is passed to CastSpell. The cast loop below checks
                                    // hasCastSkill, not hasCastSpell, so it can still cast
                                    // afterwards.
                                    if (skillName.ToLower() == _charHud.currentSpellName.ToLower() && currentlyLoadedEnemy == null && _charHud.hasNoMoreSkills == false)
                                    {
                                        _charHud.ExtendSkillLevel(true,true, mySpellManager.ReturnRawSkillName(skillName.ToLower(), true));
                                        hasCastSpell = true;
                                        hasCastProfile = true;
                                    }
                                    // Only the first fully matching container of a HUD is handled.
                                    // The loop over HUDs continues.
                                    break;
                                }
                                else
                                {
                                    enterSpellSucess = false;
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (_charHud.allCurrentSpellNames.Contains(finalizedString.ToLower()))
                    {
                        _charHud.PulseClock();
                    }
                }
            }

            // Second pass over all HUDs that actually casts. hasCastSkill ends it after the first
            // successful cast across all characters.
            foreach (CharacterHUD _charHud in allCharacterUI)
            {
                if (hasCastSkill)
                {
                    break;
                }
                foreach (string allSpellName in _charHud.allSpells)
                {
                    // The spell's raw name and the submitted word go through StringConverter with
                    // the current word-modification settings. The cast continues only when the
                    // result equals that same raw name.
                    string finalText = myTextManager.StringConverter(mySpellManager.ReturnRawSkillName(allSpellName.ToLower(), false), finalizedString.ToLower(), wordModificationType, true, wordModA, wordModB);

                    if (mySpellManager.ReturnRawSkillName(allSpellName.ToLower(), false) == finalText && hasCastSkill == false)
                    {
                        if (_charHud.isOnCoolDown == false)
                        {
                            if (_charHud.nameHP > 0)
                            {
                                string convertedWord = finalText;
                                string finalSkillName = mySpellManager.ReturnRawSkillName(convertedWord, true);

                                if (finalSkillName != "")
                                {
                                    // A non-empty resolved skill name records a "spellEnter"
                                    // internal flag even if the cast is refused by the checks that
                                    // follow.
                                    mySaveManager.RunningInternalFlag("", "spellEnter", "", finalSkillName, "", "", "", myCryptMaster.isCryptMasterActivated,1);
                                }

                                // The resolved name must be one of this HUD's current spell names.
                                if (_charHud.allCurrentSpellNames.Contains(finalSkillName.ToLower()))
                                {
                                    bool canCast = true;

                                    // Clearing previousRepeat means the next submission is never
                                    // treated as a repeat of this one in the Cryptmaster check
                                    // further down.
                                    myCryptMaster.previousRepeat = "";

                                    // An enemy that cannot be attacked refuses every cast. Memory
                                    // skills are refused whenever any enemy is loaded.
                                    if (currentlyLoadedEnemy != null && currentlyLoadedEnemy.canBeAttacked == false)
                                    {
                                        canCast = false;
                                    }

                                    if(mySpellManager.IsSkillMemory(finalSkillName))
                                    {
                                        if (currentlyLoadedEnemy != null)
                                        {
                                            canCast = false;
                                        }
                                    }

                                    if (canCast == true && _charHud.isBlockingMainBar == false)
                                    {

                                        // The caster enters cooldown with cooldownTimer 1 before
                                        // the spell runs. Its containers are therefore skipped by
                                        // the next submission's matching pass.
                                        _charHud.isOnCoolDown = true;
                                        _charHud.cooldownTimer = 1f;

                                        print("attempting to cast " + finalSkillName);
                                        // Recorded for the turn-based cooldown reduction near the
                                        // end of the method.
                                        beginningSkillID = _charHud.myID;

                                        if (mySaveManager.predictive)
                                        {
                                            // The advance equals how many letters the prediction
                                            // added beyond its base, clamped to 0–99. With base
                                            // "fi" and prediction "fireball" it is 6, so the
                                            // counter rises by battleTurnAdder×6/divider and every
                                            // other HUD gets UpdateTurnBasedStats(6).
                                            int finalSpellAdvanceValue = Mathf.Clamp(myTextManager.currentPrediction.Length - myTextManager.basePrediction.Length, 0, 99);

                                            myCombatManager.battleCounter = myCombatManager.battleCounter + (battleTurnAdder * finalSpellAdvanceValue / myCombatManager.ReturnSwarmDivider());

                                            foreach(CharacterHUD _cHUD in allCharacterUI)
                                            {
                                                if(_cHUD != _charHud)
                                                {
                                                    _cHUD.UpdateTurnBasedStats(finalSpellAdvanceValue);
                                                }
                                            }
                                        }

                                        mySaveManager.AddVKPredictiveSkill(finalText);

                                        // hasCastProfile tells CastSpell whether this submission
                                        // also extended the skill level.
                                        mySpellManager.CastSpell(finalSkillName,_charHud,currentlyLoadedEnemy,hasCastProfile);

                                        noCast = false;

                                        hasCastSkill = true;
                                        hasCastSpell = true;

                                        // The cost is looked up from the resolved raw skill name
                                        // of the converted word.
                                        int tempMana = mySpellManager.ReturnCastCost(mySpellManager.ReturnRawSkillName(convertedWord, true));

                                        // Mana is charged only for non-profile casts with a
                                        // positive cost while the mana orb is shown. With too
                                        // little mana, every character takes 1 damage and the full
                                        // cost is still subtracted: cost 3 with 1 mana damages all
                                        // and subtracts 3. Otherwise the cost, clamped to 0–99, is
                                        // subtracted and the orb pulses.
                                        if (!hasCastProfile && tempMana > 0 && mySaveManager.isManaOrbVisible)
                                        {
                                            if (myManaContainer.myCount < tempMana)
                                            {
                                                foreach(CharacterHUD _aLL in allCharacterUI)
                                                {
                                                    _aLL.RecieveDamage(1);
                                                    _aLL.currentSkillPotentialDamage = 1;
                                                }
                                                myManaContainer.SubtractCount(tempMana);
                                            }
                                            else
                                            {
                                                myManaContainer.SubtractCount(Mathf.Clamp(tempMana, 0, 99));
                                                myManaContainer.WhitePulse();
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }

            //casting a potion
            if (!hasCastSpell)
            {
                // Potions match the submitted word against each collected potion's display name,
                // ignoring case. This stage runs in and out of combat.
                foreach (Inventory.CollectableItem idi in myInventory.ReturnInventoryScroll("potions").allCollectableItems)
                {
                    if (finalizedString.ToLower() == idi.collectableDisplayName.ToLower() && idi.hasCollected)
                    {

                        // A filled potion casts the spell whose name equals the potion's detection
                        // name. An empty one plays an empty sound and spawns a "has not been
                        // filled!" prompt instead.
                        if (myInventory.HasFilledPotion(idi.collectableDetectionName))
                        {
                            print("filled:" + idi.collectableDetectionName);

                            foreach (SpellManager.SpellStats spelled in mySpellManager.allSpells)
                            {
                                if (spelled.spellName.ToLower() == idi.collectableDetectionName.ToLower())
                                {

                                    print("casting:" + idi.collectableDetectionName);
                                    // The target is the first character on cooldown. When none is
                                    // cooling down, a random character is picked using
                                    // Random.Range's exclusive upper bound over allCharacterUI.
                                    CharacterHUD randHP = null;

                                    foreach(CharacterHUD _cHUD in allCharacterUI)
                                    {
                                        if (_cHUD.isOnCoolDown)
                                        {
                                            randHP = _cHUD;
                                            break;
                                        }

                                    }
                                    if (randHP == null)
                                    {
                                        randHP = allCharacterUI[UnityEngine.Random.Range(0, allCharacterUI.Count)];
                                    }

                                    mySaveManager.AddVKPredictiveSkill(spelled.spellName);

                                    mySpellManager.CastSpell(spelled.spellName, randHP, currentlyLoadedEnemy,false);
                                    // The potion visual is thrown from the chosen character's hand
                                    // effects mount.
                                    mySpellManager.ThrowPotion(randHP.myHand.effectsMount, 4f,spelled.spellName);
                                
                                    // Outside the test bot's editor view, the potion's revealed
                                    // letters are cleared and a "POTION Used" message is shown.
                                    if (myTestBot.showEditor == false)
                                    {
                                        idi.allRevealedPotionLetters.Clear() ;

                                        myMenuManager.UpdateCollectableText(idi.collectableDisplayName.ToUpper() + " " + mySaveManager.ReturnLookup("sentence","POTION Used"),false);

                                    }
                                    hasCastSpell = true;
                                    hasCastSpell = true;

                                    // Leaves only the spell search. The loop over potions keeps
                                    // going.
                                    break;
                                }
                            }
                        }
                        else
                        {
                            print("cannot cast potion: " + idi);
                            myAudioManager.PlayGenericAudio("potionempty01");

                            myInventory.SpawnCollectableContainer(idi.CollectablePrefabName, idi.collectableDetectionName, idi.collectableDisplayName, "prompt", mySaveManager.ReturnLookup("sentence","has not been filled!"));

                        }
                    }
                }
            }

            //casting a murderword
            {
                // Murder words are checked even when an earlier stage already consumed the word,
                // but only while an enemy is loaded. Three sources count, each compared without
                // case: the passive murder word, the current murder word, and the displayed
                // synonym murder word.
                bool isMurderWord = false;
                if (currentlyLoadedEnemy != null)
                {
                    if (finalizedString.ToLower() == currentPassiveMurderWord.ToLower() && currentPassiveMurderWord != "")
                    {
                        isMurderWord = true;
                    }
                    else if (finalizedString.ToLower() == currentMurderWord.ToLower() && currentMurderWord != "")
                    {
                        isMurderWord = true;

                    }
                    else if(finalizedString.ToLower() == myCombatManager.savedSynsMurderWord.dictionaryName.ToLower() && myCombatManager.isDisplayingSynsMurderWord)
                    {
                        isMurderWord = true;

                    }

                }


                if (isMurderWord)
                {
                    print("Boss Murder sucess!" + finalizedString);

                    noCast = false;

                    hasCastSkill = true;
                    hasCastSpell = true;

                    if (currentlyLoadedEnemy != null)
                    {
                        
                        // Enemies with several murder words advance an index on each success and
                        // die once it passes the last entry. Starting from index 0 with three
                        // words, successes move it to 1, 2, then 3, which exceeds the last index 2
                        // and triggers KillEnemy.
                        if (currentlyLoadedEnemy.useMultipleMurderWords)
                        {
                            
                            currentlyLoadedEnemy.currentMurderWordMultiple = currentlyLoadedEnemy.currentMurderWordMultiple + 1;

                            if (currentlyLoadedEnemy.currentMurderWordMultiple > currentlyLoadedEnemy.multipleMurderWords.Count - 1)
                            {
                                myCombatManager.KillEnemy(currentlyLoadedEnemy, true);

                            }
                            else
                            {

                                if (myTextManager.allMurderWords.Count > 0)
                                {
                                    // The letter objects are collected first, the text manager's
                                    // list is cleared, and only then are the objects destroyed.
                                    List<GameObject> cachedContainers = new List<GameObject>();
                                    foreach (SpellLetter _sl in myTextManager.allMurderWords)
                                    {
                                        cachedContainers.Add(_sl.gameObject);
                                    }

                                    myTextManager.allMurderWords.Clear();

                                    foreach (GameObject _ssc in cachedContainers)
                                    {
                                        Destroy(_ssc.gameObject);
                                    }
                                }

                                if (myCombatManager.isDisplayingSynsMurderWord)
                                {
                                    // Synonym murder words are regenerated with the next murder
                                    // word's length.
                                    myCombatManager.GenerateSynsMurderWords(currentlyLoadedEnemy.multipleMurderWords[currentlyLoadedEnemy.currentMurderWordMultiple].Length);
                                }

                                // The enemy's displayed name becomes the next murder word, looked
                                // up in the "murdername" table.
                                myTextManager.GenerateEnemyName(mySaveManager.ReturnLookup("murdername",currentlyLoadedEnemy.multipleMurderWords[currentlyLoadedEnemy.currentMurderWordMultiple]));
                                
                            }
                        }
                        else
                        {
                            myCombatManager.KillEnemy(currentlyLoadedEnemy, true);
                        }
                    }
                }

                
                if (currentlyLoadedEnemy != null)
                {
                    if (!hasCastSpell)
                    {
                        // Combat activation words cover those flagged for combat or for
                        // everywhere, matched against the looked-up word. Both cast flags are set
                        // on any match, before authorization, so an unauthorized match still
                        // consumes the word.
                        foreach (SpellManager.ActivationWord _actSpell in mySpellManager.allActivationWords)
                        {
                            if ((_actSpell.activatesInCombat || _actSpell.activatesEverywhere))
                            {
                                if (finalizedString.ToLower() == mySaveManager.ReturnLookup("word",_actSpell.activationWord).ToLower())
                                {
                                    print("RUNNING ACTIVATION WORD: " + _actSpell.activationPool);
                                    hasCastSkill = true;
                                    hasCastSpell = true;

                                    
                                    bool isAuthorized = true;
                                    // Editor-only words are refused in release mode, and every
                                    // check flag must be set for the word to run.
                                    if (_actSpell.activatesInEditorOnly && myTestBot.releaseMode)
                                    {
                                        isAuthorized = false;
                                    }

                                    foreach (string _flags in _actSpell.checkFlags)
                                    {

                                        if (!mySaveManager.CheckFlag(_flags))
                                        {
                                            isAuthorized = false;
                                            break;
                                        }

                                    }

                                    if (isAuthorized)
                                    {

                                        // Empty event step strings are skipped, and the others are
                                        // processed in list order.
                                        foreach (string _eventStep in _actSpell.eventStep)
                                        {
                                            if (_eventStep != "")
                                            {
                                                myEventManager.ProcessEvent(_eventStep);

                                            }
                                        }

                                        // Friendship words end combat through FriendshipEnd when
                                        // the loaded enemy's race name is in the word's list,
                                        // ignoring case.
                                        if (_actSpell.isFriendShip)
                                        {
                                            foreach (string toe in _actSpell.allEnemyFriendshipRaceNames)
                                            {
                                                if (currentlyLoadedEnemy && currentlyLoadedEnemy.raceName.ToLower() == toe.ToLower())
                                                {
                                                    print("COMBAT ENDED VIA FRIENDSHIP ACTIVATION WORD!");
                                                    noCast = false;
                                                    hasCastSkill = true;
                                                    hasCastSpell = true;
                                                    myCombatManager.FriendshipEnd(currentlyLoadedEnemy);
                                                    break;
                                                }

                                            }
                                        }

                                        // The search stops only after an authorized word runs. An
                                        // unauthorized match lets later activation words still be
                                        // tried.
                                        break;
                                    }

                                }
                            }
                        }

                    }

                    if (!hasCastSpell)
                    {
                        // Only a word nothing else claimed during combat is tried as a weak-spot
                        // word.
                        mySpellManager.CheckWeakSpot(finalizedString.ToLower());

                    }
                }

            }
        }

        
        // World stages need movement to be unblocked and a normal entry. Most of them also require
        // the Cryptmaster not to be running or attempting to run.
        if(IsBlockedCheck(true,false) == false && isSpecialTextEntry == false)
        {
            if (!hasCastSpell && !myCryptMaster.isCryptmasterRunningOrAttemptingToRun())
            {

                foreach (SpellManager.ActivationWord _actSpell in mySpellManager.allActivationWords)
                {
                    // Words not limited to combat, or allowed everywhere, are considered. Unlike
                    // the combat branch, authorization is checked before the word comparison, so
                    // an unauthorized match does not consume the word.
                    if (!_actSpell.activatesInCombat || _actSpell.activatesEverywhere)
                    {
                        bool isAuthorized = true;
                        if (_actSpell.activatesInEditorOnly && myTestBot.releaseMode)
                        {
                            isAuthorized = false;
                        }

                        if (_actSpell.activatesInGameOnly && myCryptMaster.isCryptmasterRunningOrAttemptingToRun())
                        {
                            isAuthorized = false;
                        }

                        foreach (string _flags in _actSpell.checkFlags)
                        {
                            if (!mySaveManager.CheckFlag(_flags))
                            {
                                isAuthorized = false;
                                break;
                            }
                        }

                        if (isAuthorized && finalizedString.ToLower() == mySaveManager.ReturnLookup("word", _actSpell.activationWord).ToLower())
                        {
                            hasCastSpell = true;
                            print("running activation word: " + _actSpell.activationPool);
                            foreach (string _eventStep in _actSpell.eventStep)
                            {
                                if (_eventStep != "")
                                {
                                    myEventManager.ProcessEvent(_eventStep);
                                }
                            }


                            // Only the first authorized matching activation word runs.
                            break;
                        }

                    }
                }

            }

            if (myMiniGameManager.allPotentialFish.Count > 0 && !myCryptMaster.isCryptmasterRunningOrAttemptingToRun())
            {
                // A fish is addressed only by an exact, case-insensitive match of all its letters.
                // For the letters "carp", "carps" fails on the length check, "car" fails when the
                // index reaches 3, and "carp" passes.
                foreach (FishController _fish in myMiniGameManager.allPotentialFish)
                {
                    bool failAddress = false;
                    int fCounter = 0;
                    foreach (AnimatedLetter _aL in _fish.allAnimatedLetters)
                    {
                        if (finalizedString.Length > _fish.allAnimatedLetters.Count)
                        {
                            failAddress = true;
                            break;
                        }

                        if (fCounter >= finalizedString.Length)
                        {
                            failAddress = true;
                            break;
                        }

                        if (_aL.storedChar.ToLower() != finalizedString[fCounter].ToString().ToLower())
                        {
                            failAddress = true;
                            break;
                        }

                        fCounter += 1;
                    }

                    if (failAddress)
                    {
                        continue;
                    }

                    // Any addressed fish counts as a world interaction, which blocks warping, even
                    // if fishing cannot start.
                    hasWorldInteraction = true;

                    // Aiming starts only when the fish's name matches, fishing may begin, and no
                    // cast or aim is already in progress.
                    if (_fish.allAnimatedLetters.Count > 0 && _fish.myName.ToLower() == finalizedString.ToLower() && myMiniGameManager.canBeginFishing && !myMiniGameManager.isFishing && !myMiniGameManager.isAimingToCast && !myMiniGameManager.isFishing && (IsBlockedCheck(true, false) == false))
                    {
                        myMiniGameManager.ActivateAiming(false);
                        hasCastSpell = true;
                    }
                    // Only the first addressed fish is considered.
                    break;
                }
            }

            if (potentialMapWall != null && mySaveManager.doesHaveBugCatcher == true && !myCryptMaster.isCryptmasterRunningOrAttemptingToRun() && potentialMapWall.myBugContainer != null && potentialMapWall.myBugContainer.allWallNodes.Count > 0)
            {

                // Bug wall nodes use the same exact letter match as fish. Mining needs bugs and
                // food not yet mined and some standing world letters.
                foreach (BugCollectionContainer.WallTextNodes _btn in potentialMapWall.myBugContainer.allWallNodes)
                {
                    bool failAddress = false;
                    int fCounter = 0;
                    foreach (AnimatedLetter _aL in _btn.allAnimatedLetters)
                    {
                        if (finalizedString.Length > _btn.allAnimatedLetters.Count)
                        {
                            failAddress = true;
                            break;
                        }

                        if (fCounter >= finalizedString.Length)
                        {
                            failAddress = true;
                            break;
                        }

                        if (_aL.storedChar.ToLower() != finalizedString[fCounter].ToString().ToLower())
                        {
                            failAddress = true;
                            break;
                        }

                        fCounter += 1;
                    }

                    if (!failAddress && potentialMapWall.myBugContainer && hasMinedBugs == false && potentialMapWall.hasMinedFood == false && potentialMapWall.myBugContainer.allWallNodes.Count > 0 && myTextManager.allStandingAnimatedWorldLetters.Count > 0)
                    {
                        // MineFoodOnWall's result sets both flags. A false result leaves the word
                        // free for later stages, but the node loop still ends here.
                        var reInt = MineFoodOnWall(potentialMapWall, finalizedString, false);
                        hasCastSpell = reInt;
                        hasWorldInteraction = reInt;
                        break;
                    }

                }


            }

        }

        // A special text entry made while fishing is passed on as a lure attempt.
        if (!hasCastSpell && isSpecialTextEntry && !myCryptMaster.isCryptmasterRunningOrAttemptingToRun() && myMiniGameManager.isFishing)
        {
            myMiniGameManager.AttemptFishLure(finalizedString);
        }

        if (!hasCastSpell && isSpecialTextEntry == false && !currentlyLoadedEnemy && !myCryptMaster.isCryptmasterRunningOrAttemptingToRun())
        {
            // World words work only outside combat and compare without case. Any match consumes
            // the word, even on a piece whose world word was already solved.
            foreach (string _str in myCurrentMapPiece.allWorldWords)
            {
                if (finalizedString.ToLower() == _str.ToLower())
                {
                    // The completion script, wall breaking and auto-rotation run only the first
                    // time, while the piece is unsolved and has a script.
                    if (myCurrentMapPiece.myNode.worldWordCompletionScript != null && !myCurrentMapPiece.hasSolvedWorldWord)
                    {
                        hasWorldInteraction = true;
                        myCryptMaster.ProcessScript(myCurrentMapPiece.myNode.worldWordCompletionScript, true,false);

                        foreach (MapWall _mw in myCurrentMapPiece.allWalls)
                        {
                            foreach (PhysicsObject _pO in _mw.allPhysicsObjects)
                            {
                                // Each physics object on every wall of the piece breaks with force
                                // along the wall's negative forward direction, scaled by its
                                // baseForce.
                                _pO.Break(_mw.transform.forward * -1, _pO.baseForce, _mw.transform.position);

                            }
                        }

                        if(myCurrentMapPiece.myNode.autoRotateOnInteraction)
                        {
                            AutoRotateDirection(myCurrentMapPiece.myNode.autoRotateDirection);
                        }
                    }

                    hasCastSpell = true;

                    // Builds a save flag key from the level name and piece coordinates; level
                    // "cave" at x 3, y 5 gives "ww-cave-3-5".
                    string spacedSlot = "ww-" + currentLevelFile.levelName + "-" + myCurrentMapPiece.xPos.ToString() + "-" + myCurrentMapPiece.yPos.ToString();
                    mySaveManager.AddExternalFlags(spacedSlot, 0f, true, "", true);

                    myCurrentMapPiece.hasSolvedWorldWord = true;
                    myAudioManager.PlayPoolOrGeneric("worldWordSolved01");
                    // The player moves forward automatically only when the node asks for it and
                    // they face its blockDirection.
                    if (myCurrentMapPiece.myNode.autoMoveOnWorldWord && lookDirection == myCurrentMapPiece.myNode.blockDirection)
                    {
                        MoveForward();
                    }


                    foreach (AnimatedLetter oS in myCurrentMapPiece.allAnimatedActiveWordLetters)
                    {
                        oS.Explode(3f);
                    }

                    myTextManager.topText.text = "";
                    myTextManager.bottomText.text = "";
                    break;
                }


            }

            // Hidden words need the first two flags of the node's first hidden-word flag entry, or
            // pass freely when there are no entries.
            if (myCurrentMapPiece.hiddenWord != null && myCurrentMapPiece.hiddenWord != "")
            {
                bool hasFlagPass = false;
                if (myCurrentMapPiece.myNode.allHiddenWordFlags.Count > 0)
                {
                    if (mySaveManager.CheckFlag(myCurrentMapPiece.myNode.allHiddenWordFlags[0].allFlags[0]) && mySaveManager.CheckFlag(myCurrentMapPiece.myNode.allHiddenWordFlags[0].allFlags[1]))
                    {
                        hasFlagPass = true;
                    }
                }
                else
                {
                    hasFlagPass = true;
                }

                if (hasFlagPass)
                {


                    // A hiddenWord equal to a word pool's detectionString makes any word in that
                    // pool a trigger. Otherwise only the literal hidden word triggers. Either way
                    // the script runs once per piece, guarded by hasActivatedHiddenWord.
                    bool hasFoundPool = false;
                    SpellManager.WordPool potentialPool = null;
                    foreach (SpellManager.WordPool _wP in mySpellManager.allWordPools)
                    {
                        if (_wP.detectionString.ToLower() == myCurrentMapPiece.hiddenWord.ToLower())
                        {
                            potentialPool = _wP;
                            hasFoundPool = true;
                            break;
                        }
                    }


                    if (hasFoundPool)
                    {
                        foreach (string _hidden in potentialPool.allWords)
                        {
                            if (finalizedString.ToLower() == _hidden.ToLower() && myCurrentMapPiece.hasActivatedHiddenWord == false)
                            {
                                myCryptMaster.ProcessScript(myCurrentMapPiece.myNode.hiddenWordScript, true,false);
                                myCurrentMapPiece.hasActivatedHiddenWord = true;

                                hasCastSpell = true;



                                break;
                            }

                        }

                    }
                    else
                    {
                        if (finalizedString.ToLower() == myCurrentMapPiece.hiddenWord.ToLower() && myCurrentMapPiece.hasActivatedHiddenWord == false)
                        {
                            print(myCurrentMapPiece.hiddenWord.ToLower());

                            myCryptMaster.ProcessScript(myCurrentMapPiece.myNode.hiddenWordScript, true, false);
                            myCurrentMapPiece.hasActivatedHiddenWord = true;

                            hasCastSpell = true;



                        }

                    }
                }
            }

            // && binds tighter than ||, so both halves need no cast, no world interaction and no
            // enemy. The first half adds "level allows warping", and the second adds
            // allowForceWarp. allowForceWarp therefore lets warps happen even on levels that block
            // warping.
            if (hasCastSpell == false && hasWorldInteraction == false && currentlyLoadedEnemy == null && currentLevelFile.blocksWarping == false || hasCastSpell == false && hasWorldInteraction == false && currentlyLoadedEnemy == null && myOverworld.allowForceWarp)
            {

                foreach (OverworldDisc disc in myOverworld.allDiscs)
                {
                    foreach (OverworldNode n in disc.allLocationNodes)
                    {
                        if (n.myLocationName.ToLower() == finalizedString.ToLower())
                        {
                            // Editor-only locations are allowed only outside release mode. In
                            // release mode the location must also have been revealed.
                            if((n.isEditorOnly == true && myTestBot.releaseMode == false) || n.isEditorOnly == false)
                            {
                                if((myTestBot.releaseMode == true && n.hasRevealed == true) || myTestBot.releaseMode == false)
                                {

                                    myOverworld.SpawnWarp(n, myCurrentMapPiece, lookDirection);
                                    hasCastSpell = true;
                                    break;
                                }
                            }



                        }
                    }
                }



            }


            // The submitted word is lowercased, but the looked-up activation word is compared as
            // returned. The enemy must be within its runscriptContactRange of the party and be set
            // to run its death script on a word.
            if (!hasCastSpell)
            {
                foreach (Enemy _pEnemy in allEnemies)
                {

                    if (finalizedString.ToLower() == mySaveManager.ReturnLookup("word",_pEnemy.deathScriptActivationWord.ToLower()))
                    {
                        if (Vector3.Distance(_pEnemy.transform.position, partySubController.transform.position) < _pEnemy.runscriptContactRange)
                        {
                            if (_pEnemy.doesRunDeathScriptOnWord)
                            {
                                _pEnemy.ProcessDeathScript();
                                hasCastSpell = true;
                            }
                        }


                    }
                }
            }

        }


        // In real-time mode, any submission with typed letters that cast no skill advances the
        // battle counter by one turn share, if the hourglass may push.
        if (!hasCastSkill && allTypedSpellChars.Count > 0 && myCombatManager.hourGlassCanPush && mySaveManager.turnBased == false)
        {
            myCombatManager.battleCounter = myCombatManager.battleCounter + (battleTurnAdder / myCombatManager.ReturnSwarmDivider());

            myCombatManager.PulseHourGlass();
        }

        // In turn-based predictive mode the counter advances by the predicted letters not typed,
        // times turnBasedAdder over the swarm divider. With 8 predicted letters and 3 typed, that
        // is 5 shares, and character cooldowns drop by 5 with beginningSkillID passed along.
        if (myTextManager.allAnimatedPredictiveLetters.Count > 0 && mySaveManager.turnBased && mySaveManager.predictive && myCombatManager.CanAttackEnemy(true) && myCombatManager.blockBattleCounterAdvance == false)
        {
            myCombatManager.battleCounter = myCombatManager.battleCounter + ( (myTextManager.allAnimatedPredictiveLetters.Count - allTypedSpellChars.Count) * (myCombatManager.turnBasedAdder / myCombatManager.ReturnSwarmDivider()));

            myCombatManager.PulseHourGlass();
            myCombatManager.ReduceCharacterCooldownsTurnBased(myTextManager.allAnimatedPredictiveLetters.Count - allTypedSpellChars.Count, beginningSkillID);

        }

        if (mySaveManager.predictive)
        {
            myTextManager.ResetPredictionLine();
        }

        // Also true when no containers were inspected, since 0 ≥ 0. Typed letters that matched no
        // skill bar break the spell text as a failure.
        if (allTypedSpellChars.Count > 0 && failedCasts >= totalCasts)
        {
            BreakSpellText(false);
            noCast = false;
        }

        currentTypedSpell = finalizedString;

        if (!hasCastSpell)
        {

            // With the Cryptmaster idle, no response expected, no chest guessing and no enemy, the
            // word goes to the in-game string check. Otherwise it goes to the typeable string
            // check, where a false result is only logged.
            if (!myCryptMaster.isCryptmasterRunningOrAttemptingToRun() && myCryptMaster.acceptsResponses == false && myCryptMaster.isChestItemGuessingActive == false && currentlyLoadedEnemy == null)
            {

                // previousRepeat tracks the last unconsumed word. Submitting the same word again
                // sets hasCast, which keeps previousRepeat pinned further down.
                if (myCryptMaster.previousRepeat != finalizedString.ToLower())
                {
                    hasCastSpell = myCryptMaster.CheckCurrentIngameStrings(finalizedString);
                    myCryptMaster.previousRepeat = finalizedString.ToLower();
                }
                else
                {
                    hasCastSpell = myCryptMaster.CheckCurrentIngameStrings(finalizedString);
                    hasCast = true;
                }
            }
            else
            {
                bool tempfixPrefetch = myCryptMaster.CheckCurrentTypeableStrings(finalizedString);
                if (!tempfixPrefetch)
                {
                    print("ERROR: CANNOT FIND STATE & OR TYPABLE STRING! " + finalizedString);
                }



            }

        }

        // Fallback reactions for words nothing consumed, outside combat with the Cryptmaster idle.
        if (!hasCastSpell && !currentlyLoadedEnemy && !myCryptMaster.isCryptmasterRunningOrAttemptingToRun())
        {
            // English only: Random.Range(0, 6) with ints gives 0–5, so words under 4 letters get a
            // 1-in-6 chance of a jibberish reply.
            if (!hasCastSpell && mySaveManager.language.ToUpper() == "ENG" && UnityEngine.Random.Range(0, 6) == 0 && finalizedString.Length <4)
            {
                hasCastSpell = myCryptMaster.AttemptJibberish(finalizedString);
            }


            // A match on a dictionary entry's plural name swaps in its dictionary name. The
            // non-short-circuit | with isPlural then accepts that same entry.
            if (!hasCastSpell && mySaveManager.language.ToUpper() == "ENG")
            {
                bool isPlural = false;
                string dicConvertedString = finalizedString;

                foreach (AudioManager.DictionaryAudio _dico in myAudioManager.allCMDictionary)
                {
                    if(_dico.pluralName == dicConvertedString)
                    {
                        isPlural = true;
                        dicConvertedString = _dico.dictionaryName.ToLower();
                    }

                    if (_dico.dictionaryName.ToLower() == dicConvertedString.ToLower() | isPlural)
                    {
                        // Random.Range(0, 100) with ints gives 0–99. Values 0–30 pick the start
                        // line (31%), 31–49 the middle (19%), and 50–99 the end (50%).
                        float randOfRand = UnityEngine.Random.Range(0, 100);

                        int match = 0;

                        if (randOfRand > 30 && randOfRand < 50)
                        {
                            match = 1;
                        }

                        if (randOfRand >= 50)
                        {
                            match = 2;
                        }

                        // Audio plays only when the dictionary cooldown is below zero, then
                        // restarts it at 4. A dictionary word still counts as cast while the
                        // cooldown is running.
                        if (myCryptMaster.dictionaryCooldown < 0)
                        {

                            if (match <= 0)
                            {
                                myAudioManager.PlayDelayedDictionary(dicConvertedString, "dictionaryNullStart_" + _dico.dictionaryType, 0);
                            }

                            if (match == 1)
                            {
                                myAudioManager.PlayDelayedDictionary(dicConvertedString, "dictionaryNullMiddle_" + _dico.dictionaryType, 1);
                            }

                            if (match >= 2)
                            {
                                myAudioManager.PlayDelayedDictionary(dicConvertedString,"dictionaryNullEnd_" + _dico.dictionaryType, 2);
                            }

                            myCryptMaster.dictionaryCooldown = 4f;

                        }

                        hasCast = true;
                        hasCastSpell = true;
                        break;

                    }
                }
            }
            else if (!hasCastSpell && UnityEngine.Random.Range(0, 3) == 0)
            {
                hasCastSpell = true;
            }
        
            // A 1-in-4 roll plays a clip from "nullpool" as Cryptmaster speech when the pool
            // returns one.
            if (!hasCastSpell && UnityEngine.Random.Range(0, 4) == 0)
            {
                AudioClip myPhrase = myAudioManager.ReturnPoolAudio("nullpool");

                if (myPhrase)
                {
                    hasCastSpell = true;

                    myCryptMaster.SetTalkingClips(myPhrase.name, "","", true, false);

                }
            }
        }


        if (mySaveManager.predictive)
        {
            bool checkPredict = false;
            foreach (CharacterHUD cHUD in allCharacterUI)
            {
                // Words that are spell names on any HUD, compared with case, are not learned.
                if(cHUD.allSpells.Contains(finalizedString))
                {
                    checkPredict = true;
                    break;
                }
            }
           
            // New words longer than 2 letters are stored. Once the list holds 100 or more, the
            // oldest is dropped first, so it settles at 100 entries.
            if (!mySaveManager.allPredictiveText.Contains(finalizedString.ToLower()) && !checkPredict && finalizedString.Length > 2)
            {
                if (mySaveManager.allPredictiveText.Count > 99)
                {

                    mySaveManager.allPredictiveText.RemoveAt(0);


                }

                mySaveManager.allPredictiveText.Add(finalizedString);

                mySaveManager.WritePredictiveText(finalizedString);

            }
        }

        // A repeated word keeps previousRepeat set, so the next identical submission is again seen
        // as a repeat.
        if (!myCryptMaster.isCryptmasterRunningOrAttemptingToRun() && hasCast)
        {
            myCryptMaster.previousRepeat = finalizedString.ToLower();
        }

        if (!hasCastSpell)
        {

            // In combat, a word nothing consumed plays the null-type sound.
            if (currentlyLoadedEnemy)
            {
                myAudioManager.PlayPoolAudio("nullTypePool");
            }
        }

        // Regardless of outcome, the A–Z text is updated and the spell letter line and typed text
        // are cleared.
        myTextManager.UpdateAZText(finalizedString, false, true, 0f);

        UpdateSpellLetterLine("");
        BreakSpellText(true);


    }
    /// <summary>
    /// Shows or hides the skill panel. With a name given, the first spell matching it, ignoring
    /// case, fills the name and description. No match leaves the previous text in place.
    /// </summary>
    public void OpenSkillContainer(bool _isActive, string _optionalSpellName, bool _isLearningNew)
    {
        skillSubContainer.SetActive(_isActive);

        if (_optionalSpellName != "")
        {
            foreach (SpellManager.SpellStats _stat in mySpellManager.allSpells)
            {
                if (_stat.spellName.ToLower() == _optionalSpellName.ToLower())

                {
                    skillDescription.text = _stat.spellDescription;
                    skillName.text = _stat.spellName;
                    return;
                }
            }
        }

    }

}
