/*
 * Switches the active localized content, and saves player settings and progress as slash-delimited
 * text files in the persistent data folder. SetLanguageLists points every shared "all..." lookup,
 * audio list and SpellManager text at its English or Spanish counterpart, so the rest of the game
 * only reads the "all..." references. UpdateOptions copies one menu option into its field and then
 * always calls SaveOptions. SaveOptions rewrites Language_UNI.txt and LocalSettings.txt and hands
 * the full option set to SetOptions. SaveGameplay writes progress to Language_Gameplay.txt and
 * then reloads names and links in the overworld, inventory and menus. ClearAllSaves empties the
 * progress files and the in-memory progress through a coroutine, guarded so only one clear runs at
 * a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.UI;


public partial class SaveManager : MonoBehaviour
{
    /// <summary>
    /// Points every shared lookup at the set for currLang, which must match "ENG" or "SPA" exactly,
    /// including case. Any other code falls through both branches and leaves the current language
    /// in place. The two branches mirror each other, so a new localized list needs an assignment in
    /// each; otherwise a language switch would keep the old language's version of that list.
    /// </summary>
    private void SetLanguageLists(string currLang)
    {
        if(currLang == "ENG")
        {
            allSpeachAudio = engSpeachAudio;
            allGenericAudio = engGenericAudio;
            allPlayerSpeachAudio = engPlayerSpeachAudio;
            allWordLookup = engWordLookup;
            allSentenceLookup = engSentenceLookup;
            allNameLookup = engNameLookup;
            allWordTooltipLookup = engWordTooltipLookup;
            allWorldTextLookup = engWorldTextLookup;
            allQuoteLookups = engQuoteLookups;
            allOptionsLookup = engOptionsLookup;
            allAudioPools = engAudioPools;
            allAudioPoolProperties = engAudioPoolProperties;
            allNameLists = engNameLists;
            allChestWordLookup = engChestWordLookup;
            allSpeechLists = engSpeechLists;
            allWarpLists = engWarpLists;
            allHintLists = engHintLists;
            allQuestLists = engQuestLists;
            allTumblerLists = engTumblerLists;
            allMiniMapNodes = engMiniMapNodes;
            baselinePhrases = engBaselinePhrases;
            lastUsedSkills = engLastUsedSkills;
            lastUsedChestPhrases = engLastUsedChestPhrases;
            lastUsedConversationPhrases = engLastUsedConversationPhrases;
            noSkillPhrases = engNoSkillPhrases;
            // Word sounds belong to SpellManager, so they are switched here together with this
            // class's own lists.
            myGameManager.mySpellManager.allWordSounds = myGameManager.mySpellManager.engWordSounds;

            //loop through all the translation lookups and retranslate
            allExternalLevelLookups.Clear();

            // Each response set keeps one word list per language, and its active list is switched
            // here so responses follow the chosen language.
            foreach (SpellManager.CryptMasterResponses cryptResponses in myGameManager.mySpellManager.allResponses)
            {
                cryptResponses.allWords = cryptResponses.engWords;
            }

            myGameManager.mySpellManager.allWordPools = myGameManager.mySpellManager.engWordPools;

            // A translated spell field replaces the active one only when it is non-empty. An empty
            // translation leaves the text the spell already has, so a spell without a translation
            // keeps its current wording.
            foreach (SpellManager.SpellStats currSpell in myGameManager.mySpellManager.allSpells)
            {
                if (currSpell.engDetectionName != string.Empty)
                {
                    currSpell.spellDetectionName = currSpell.engDetectionName;
                }

                if (currSpell.engDescription != string.Empty)
                {
                    currSpell.spellDescription = currSpell.engDescription;
                }

                if (currSpell.engFlavor != string.Empty)
                {
                    currSpell.spellFlavor = currSpell.engFlavor;
                }
            }

            // The card table is read in groups of three entries: detection name, display name,
            // description. For example, entries "bat", "Bat", "A bat" at index 0 would match a
            // saved card whose detection name is "BAT" or "bat". That card's display name becomes
            // RemovedNonUsed("Bat") and its description becomes "a bat".
            for (int i = 0; i < engMonstersCards.Count; i+=3)
            {
                // Every saved card is checked against each triple, so cards sharing a detection
                // name all receive the same text. A card with no matching triple keeps its old
                // text. If several triples match one card, the last one wins.
                foreach (Inventory.CollectableItem currInGameCollectable in savedCardLookup)
                {
                    if (engMonstersCards[i].ToLower() == currInGameCollectable.collectableDetectionName.ToLower())
                    {
                        currInGameCollectable.collectableDisplayName = RemovedNonUsed(engMonstersCards[i + 1]);
                        currInGameCollectable.CollectableDescription = engMonstersCards[i + 2].ToLower();
                    }
                }
            }
        }
        else if (currLang == "SPA")
        {
            allSpeachAudio = spaSpeachAudio;
            allGenericAudio = spaGenericAudio;
            allPlayerSpeachAudio = spaPlayerSpeachAudio;
            allWordLookup = spaWordLookup;
            allSentenceLookup = spaSentenceLookup;
            allNameLookup = spaNameLookup;
            allWordTooltipLookup = spaWordTooltipLookup;
            allWorldTextLookup = spaWorldTextLookup;
            allQuoteLookups = spaQuoteLookups;
            allOptionsLookup = spaOptionsLookup;
            allAudioPools = spaAudioPools;
            allAudioPoolProperties = spaAudioPoolProperties;
            allNameLists = spaNameLists;
            allChestWordLookup = spaChestWordLookup;
            allSpeechLists = spaSpeechLists;
            allWarpLists = spaWarpLists;
            allHintLists = spaHintLists;
            allQuestLists = spaQuestLists;
            allTumblerLists = spaTumblerLists;
            allMiniMapNodes = spaMiniMapNodes;
            baselinePhrases = spaBaselinePhrases;
            lastUsedSkills = spaLastUsedSkills;
            lastUsedChestPhrases = spaLastUsedChestPhrases;
            lastUsedConversationPhrases = spaLastUsedConversationPhrases;
            noSkillPhrases = spaNoSkillPhrases;
            myGameManager.mySpellManager.allWordSounds = myGameManager.mySpellManager.spaWordSounds;

            //loop through all the translation lookups and retranslate
            allExternalLevelLookups = spaExternalLevelLookups;

            foreach (SpellManager.CryptMasterResponses cryptResponses in myGameManager.mySpellManager.allResponses)
            {
                cryptResponses.allWords = cryptResponses.spaWords;
            }

            myGameManager.mySpellManager.allWordPools = myGameManager.mySpellManager.spaWordPools;

            // The same non-empty rule as in English applies. A blank Spanish field keeps the
            // spell's current text, which may be English from an earlier switch or the spell's
            // starting value.
            foreach (SpellManager.SpellStats currSpell in myGameManager.mySpellManager.allSpells)
            {
                if (currSpell.spaDetectionName != string.Empty)
                {
                    currSpell.spellDetectionName = currSpell.spaDetectionName;
                }

                if (currSpell.spaDescription != string.Empty)
                {
                    currSpell.spellDescription = currSpell.spaDescription;
                }

                if (currSpell.spaFlavor != string.Empty)
                {
                    currSpell.spellFlavor = currSpell.spaFlavor;
                }
            }

            // These are triples laid out like the English table; the description is lowercased
            // here too, so its stored case is lost.
            for (int i = 0; i < spaMonstersCards.Count; i += 3)
            {
                foreach (Inventory.CollectableItem currInGameCollectable in savedCardLookup)
                {
                    if (spaMonstersCards[i].ToLower() == currInGameCollectable.collectableDetectionName.ToLower())
                    {
                        currInGameCollectable.collectableDisplayName = RemovedNonUsed(spaMonstersCards[i + 1]);
                        currInGameCollectable.CollectableDescription = spaMonstersCards[i + 2].ToLower();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies one option change from the options menu to its field, then always saves every
    /// option, even when optionName matches no case. Most toggles compare the selected slider
    /// label, lowercased, with a fixed word such as "on". Any other label, including a translated
    /// one, sets the flag false. Only options whose label is read get a parsed or compared value;
    /// the others store currentlySelectedOption itself.
    /// </summary>
    public void UpdateOptions(GameOption _gameOption)
    {
        switch (_gameOption.optionName)
        {
            case "[RESOLUTION]":
                // Resolution, quality, draw distance, FOV, color and speech auto mode store the
                // selected index, not its label. The saved number is therefore only meaningful
                // with the slider's option order.
                resolution = _gameOption.currentlySelectedOption;
                break;
            case "[QUALITY]":
                quality = _gameOption.currentlySelectedOption;
                break;
            case "[DRAWDISTANCE]":
                drawDistance = _gameOption.currentlySelectedOption;
                break;
            case "[FOV]":
                FOVLevel = _gameOption.currentlySelectedOption;
                break;
            case "[FULLSCREEN]":
                // Fullscreen is true only when the label reads "fullscreen" in any case; every
                // other label clears it.
                if (_gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption].ToLower() == "fullscreen")
                {
                    fullscreen = true;
                }
                else
                {
                    fullscreen = false;
                }
                break;
            case "[TURNBASED]":
                // Turn-based mode is on only for a label equal to "turnbased", ignoring case.
                if (_gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption].ToLower() == "turnbased")
                {
                    turnBased = true;
                }
                else
                {
                    turnBased = false;
                }
                break;
            case "[BLUR]":
                // From here most toggles follow one pattern: a label of "on" in any case sets the
                // flag, and anything else clears it.
                if (_gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption].ToLower() == "on")
                {
                    enableBlurEffects = true;
                }
                else
                {
                    enableBlurEffects = false;
                }
                break;
            case "[MISCSOUNDS]":
                if (_gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption].ToLower() == "on")
                {
                    enableFoodSounds = true;
                }
                else
                {
                    enableFoodSounds = false;
                }
                break;
            case "[HEADBOB]":
                if (_gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption].ToLower() == "on")
                {
                    headBob = true;
                }
                else
                {
                    headBob = false;
                }
                break;
            case "[MAPROTATION]":
                if (_gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption].ToLower() == "on")
                {
                    mapRotation = true;
                }
                else
                {
                    mapRotation = false;
                }
                break;
            case "[SCREENSHAKE]":
                if (_gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption].ToLower() == "on")
                {
                    screenShake = true;
                }
                else
                {
                    screenShake = false;
                }
                break;
            case "[INSTANTSNAP]":
                if (_gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption].ToLower() == "on")
                {
                    instantSnapRotate = true;
                }
                else
                {
                    instantSnapRotate = false;
                }
                break;
            case "[SUBTITLES]":
                // Subtitles are forced on while the test bot is outside release mode and enforces
                // subtitles, whatever the slider shows. SaveOptions then writes true, so the
                // forced value is stored.
                if (_gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption].ToLower() == "on" || 
                    (myGameManager.myTestBot.releaseMode == false && myGameManager.myTestBot.enforceSubtitles == true))
                {
                    subtitles = true;
                }
                else
                {
                    subtitles = false;
                }
                break;
            case "[MINIMAP]":
                if (_gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption].ToLower() == "on")
                {
                    useMiniMap = true;
                }
                else
                {
                    useMiniMap = false;
                }
                break;
            case "[SPEECHVOLUME]":
                // Volumes and other decimal settings are parsed from the label text through
                // FloatTryParse, with the option's tag as the second argument. That method decides
                // what happens with text that cannot be parsed.
                speechVolume = myGameManager.FloatTryParse(_gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption], "SPEECHVOLUME");
                break;
            case "[AMBIENTVOLUME]":
                ambientVolume = myGameManager.FloatTryParse(_gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption], "AMBIENTVOLUME");
                break;
            case "[MUSICVOLUME]":
                musicVolume = myGameManager.FloatTryParse(_gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption], "MUSICVOLUME");
                break;
            case "[MINIMAPFADE]":
                minimapFade = myGameManager.FloatTryParse(_gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption], "MINIMAPFADE");
                break;
            case "[LANGUAGE]":
                print(_gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption].ToLower());
                // foundALanguage lets the English check double as the fallback. "spanish" or "spa"
                // sets SPA and marks it found, so the second test fails. "english", "eng", or any
                // unrecognised label such as "french", leaves it false and sets ENG. This case
                // does not call SetLanguageLists, so the active lists stay as they are until that
                // method runs.
                bool foundALanguage = false;

                if (_gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption].ToLower() == "spanish" ||
                    _gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption].ToLower() == "spa")
                {
                    language = "SPA";
                    foundALanguage = true;
                }

                if (_gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption].ToLower() == "english" ||
                    _gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption].ToLower() == "eng" ||
                    foundALanguage == false)
                {
                    language = "ENG";
                }

                break;
            case "[HINTS]":
                if (_gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption].ToLower() == "on")
                {
                    hints = true;
                }
                else
                {
                    hints = false;
                }
                break;
            case "[SKULLHINTS]":
                if (_gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption].ToLower() == "on")
                {
                    skullHints = true;
                }
                else
                {
                    skullHints = false;
                }
                break;
            case "[SKIPDIALOG]":
                if (_gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption].ToLower() == "on")
                {
                    skipDialog = true;
                }
                else
                {
                    skipDialog = false;
                }
                break;
            case "[POINTER]":
                if (_gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption].ToLower() == "on")
                {
                    isPointerOn = true;
                }
                else
                {
                    isPointerOn = false;
                }
                // The pointer choice is copied to the test bot's useMouse, so that flag always
                // matches this toggle.
                myGameManager.myTestBot.useMouse = isPointerOn;
                break;
            case "[CARDS]":
                // Card count and finger count are whole numbers parsed from the label with
                // IntTryParse.
                cards = myGameManager.IntTryParse(_gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption], "CARDS");
                break;
            case "[FINGERS]":
                fingerCount = myGameManager.IntTryParse(_gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption], "FINGERS");
                break;
            case "[COLOR]":
                colorProfile = _gameOption.currentlySelectedOption;
                break;
            case "[PREDICTIVE]":
                if (_gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption].ToLower() == "on")
                {
                    predictive = true;
                }
                else
                {
                    predictive = false;
                }
                break;
            case "[SPEECHON]":
                if(_gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption].ToLower() == "on")
                {
                    // This flag is set through myGameManager.mySaveManager rather than directly on
                    // this instance. SaveOptions and ExternallySaveOptions then read doesUseSpeech
                    // from this instance.
                    myGameManager.mySaveManager.doesUseSpeech = true;
                }
                else
                {
                    myGameManager.mySaveManager.doesUseSpeech = false;
                }
                break;
            case "[SPEECHAUTO]":
                speechAutoMode = _gameOption.currentlySelectedOption;
                break;
            case "[JOYSENSITIVITY]":
                joypadSensitivity = myGameManager.FloatTryParse(_gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption], "JOYSENSITIVITY");
                break;
            case "[ENTERTOCOLLECT]":
                if (_gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption].ToLower() == "on")
                {
                    enterToCollect = true;
                }
                else
                {
                    enterToCollect = false;
                }
                break;
            case "[MOVESPEED]":
                importMoveSpeed = myGameManager.FloatTryParse(_gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption], "MOVESPEED");
                // Turns the imported slider value into a multiplier. An import of 50 gives 50/100
                // + 0.5 = 1.0, 0 gives 0.5 and 100 gives 1.5. SaveOptions writes only
                // importMoveSpeed; actualMoveSpeed is always derived from it.
                actualMoveSpeed = (importMoveSpeed / 100.0f) + 0.5f;
                break;
            case "[TWITCH]":
                if (_gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption].ToLower() == "on")
                {
                    twitchOn = true;
                }
                else
                {
                    twitchOn = false;
                }
                break;
            case "[TWITCHOAUTH]":
                // The twitch OAuth and room strings come from optionalSaveString, not the slider.
                // SaveOptions does not write them to Language_UNI.txt; they are passed on only
                // through the SetOptions call in ExternallySaveOptions.
                twitchOAuth = _gameOption.optionalSaveString;
                break;
            case "[TWITCHROOM]":
                twitchRoom = _gameOption.optionalSaveString;
                break;
            case "[TUTORIAL]":
                if (_gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption].ToLower() == "on")
                {
                    tutorialOn = true;
                }
                else
                {
                    tutorialOn = false;
                }
                break;
            case "[TUTORIALCONTROL]":
                if (_gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption].ToLower() == "on")
                {
                    tutorialControlOn = true;
                }
                else
                {
                    tutorialControlOn = false;
                }
                break;
            case "[TWITCHSPEED]":
                    twitchSpeed = myGameManager.FloatTryParse(_gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption], "TWITCHSPEED");
                break;
            case "[TWITCHSAMEVOTE]":
                if (_gameOption.mySlider.allSliderOptions[_gameOption.currentlySelectedOption].ToLower() == "on")
                {
                    twitchSameVote = true;
                }
                else
                {
                    twitchSameVote = false;
                }
                break;
        }
        // Every call ends here, so each single option change rewrites both settings files and
        // calls SetOptions.
        SaveOptions();
    }

    /// <summary>
    /// Starts clearing all gameplay progress unless a clear is already running.
    /// isClearingInProgress is set before the coroutine starts and reset only at its end, so
    /// repeated calls during a clear are ignored. _doesReloadGame reloads the whole game
    /// afterwards, doesBackup makes backups first, and doesEditorReload calls EditorReload on the
    /// world manager.
    /// </summary>
    public void ClearAllSaves(bool _doesReloadGame, bool doesBackup, bool doesEditorReload)
    {
        if (isClearingInProgress == false)
        {
            isClearingInProgress = true;
            print("WARNING: CLEARING ALL GAMEPLAY SAVES!");
            StartCoroutine(DelayedClearAllSaves(_doesReloadGame, doesBackup, doesEditorReload));
        }
    }

    /// <summary>
    /// Runs the clear across frames so it can wait for a backup. The steps run in a fixed order:
    /// back up, truncate the progress files, reset in-memory progress, optionally reload, and
    /// process persistent food last.
    /// </summary>
    private IEnumerator DelayedClearAllSaves(bool _doesReloadGame, bool doesBackup, bool doesEditorReload)
    {
        myGameManager.isClearingSaves = true;

        if (doesBackup == true)
        {
            myGameManager.CreateBackupFiles();

            // Waits one frame at a time until something resets myGameManager.isClearingSaves to
            // false. If that never happens, the coroutine never reaches the truncation below and
            // no file is cleared.
            while (myGameManager.isClearingSaves == true)
            {
                yield return null;
            }
        }

        string filePath = null;

        // Each file is rewritten only if it already exists. CreateText truncates an existing file,
        // so a missing file stays missing rather than being created empty.
        filePath = Application.persistentDataPath + "/Predictive_UNI.txt";
        if (System.IO.File.Exists(filePath) == true)
        {
            using (System.IO.StreamWriter sWriter = System.IO.File.CreateText(filePath))
            {
                sWriter.WriteLine("");
                sWriter.Close();
            }
        }

        // The gameplay file is not left empty. It is rewritten with one BASENAME line per
        // character, using myBaseName, whereas SaveGameplay writes myName. After a clear the file
        // therefore holds base names, for example "[BASENAME]/2/X" for character 2 with base name
        // X.
        filePath = Application.persistentDataPath + "/Language_Gameplay.txt";
        if (System.IO.File.Exists(filePath) == true)
        {
            using (System.IO.StreamWriter sWriter = System.IO.File.CreateText(filePath))
            {
                foreach (CharacterHUD currHUD in myGameManager.allCharacterUI)
                {
                    sWriter.WriteLine("[BASENAME]/" + currHUD.myID.ToString() + "/" + currHUD.myBaseName);
                }

                sWriter.Close();
            }
        }

        // Only the flags file whose name includes currSaveFileID is cleared; for an ID of 3 that
        // is SaveFlags3.txt, and files for other IDs are left alone.
        filePath = Application.persistentDataPath + "/SaveFlags" + currSaveFileID.ToString() + ".txt";
        if (System.IO.File.Exists(filePath) == true)
        {
            using (System.IO.StreamWriter sWriter = System.IO.File.CreateText(filePath))
            {
                sWriter.WriteLine("");
                sWriter.Close();
            }
        }

        filePath = Application.persistentDataPath + "/Persistent_UNI.txt";
        if (System.IO.File.Exists(filePath) == true)
        {
            using (System.IO.StreamWriter sWriter = System.IO.File.CreateText(filePath))
            {
                sWriter.WriteLine("");
                sWriter.Close();
            }
        }

        // Resets the in-memory progress that matches the emptied files, so a later save does not
        // write back the old save point or companion.
        companionName = "";
        ingameTime = 100;
        allExternalFlags.Clear();
        allSavePoints.Clear();

        currentSavePoint = null;
        hasSavePoint = false;

        myGameManager.myAudioManager.PlayGenericAudio("cursorReady01");
        myGameManager.partySkillLevel = 0;
        hasLoadedPersistentFood = false;

        allPreBugs.Clear();
        allPostBugs.Clear();
        allPreFish.Clear();
        allPostFish.Clear();

        print("CLEARING SAVES COMPLETE!");

        // Reloading happens after all state is reset, so the reload sees the cleared data. An
        // editor reload, if also requested, runs after it.
        if (_doesReloadGame == true)
        {
            myGameManager.ReloadEntireGame();
        }

        if (doesEditorReload == true)
        {
            myGameManager.myWorldManager.EditorReload();
        }

        // Persistent food is processed on every clear, after any reload. The in-progress flag is
        // released only after that, so a new clear cannot start part-way through.
        myGameManager.myMiniGameManager.ProcessPersistentFood();

        isClearingInProgress = false;
    }

    /// <summary>
    /// Writes current progress to Language_Gameplay.txt as one tagged line per item, with fields
    /// separated by "/". It runs only when canLoadGameplay is true and no save is in progress, and
    /// currentlySaving blocks re-entry while it runs. If the file does not exist, nothing is
    /// written, but names and links are still reloaded and a backup can still run.
    /// </summary>
    public void SaveGameplay(bool _doesBackup = false, bool async = false)
    {
        if (canLoadGameplay == true && currentlySaving == false)
        {
            string filePath = Application.persistentDataPath + "/Language_Gameplay.txt";
            currentlySaving = true;
            string rapCardString = "";

            // Each card is followed by a slash, so a hand of "a" and "b" becomes "a/b/" and the
            // line reads "[CARDSHAND]/a/b/". An empty hand gives "[CARDSHAND]/".
            foreach (string currString in myGameManager.myInventory.myCardHand)
            {
                rapCardString += currString + "/";
            }

            print("WARNING: SAVING GAMEPLAY DATA!");

            if (System.IO.File.Exists(filePath) == true)
            {
                using (System.IO.StreamWriter sWriter = System.IO.File.CreateText(filePath))
                {
                    // Numbers and booleans use their default string form, so flags appear as
                    // "True" or "False".
                    sWriter.WriteLine("[CARDSHAND]/" + rapCardString);
                    sWriter.WriteLine("[SOULS]/" + myGameManager.myManaContainer.myCount.ToString());
                    sWriter.WriteLine("[SWEARJAR]/" + swearJarCount.ToString());

                    foreach (CharacterHUD currHUD in myGameManager.allCharacterUI)
                    {
                        sWriter.WriteLine("[BASENAME]/" + currHUD.myID.ToString() + "/" + currHUD.myName);
                    }

                    // Every saved card is written with its collected state, so the file lists the
                    // full card set rather than only the collected cards.
                    foreach (Inventory.CollectableItem currCollectable in savedCardLookup)
                    {
                        sWriter.WriteLine("[CARDREV]/" + currCollectable.collectableDetectionName + "/" + currCollectable.hasCollected);
                    }

                    // The ingredient, quest and hint scrolls share one layout: detection name,
                    // collected flag and ingredientCount.
                    foreach (Inventory.CollectableItem currCollectable in myGameManager.myInventory.ReturnInventoryScroll("ingredients").allCollectableItems)
                    {
                        sWriter.WriteLine("[INGREV]/" + currCollectable.collectableDetectionName + "/" + currCollectable.hasCollected + "/" + currCollectable.ingredientCount);
                    }

                    foreach (Inventory.CollectableItem currCollectable in myGameManager.myInventory.ReturnInventoryScroll("quests").allCollectableItems) //QUESTREV
                    {
                        sWriter.WriteLine("[QUESTREV]/" + currCollectable.collectableDetectionName + "/" + currCollectable.hasCollected + "/" + currCollectable.ingredientCount);
                    }

                    foreach (Inventory.CollectableItem currCollectable in myGameManager.myInventory.ReturnInventoryScroll("hints").allCollectableItems) //HINTREV
                    {
                        sWriter.WriteLine("[HINTREV]/" + currCollectable.collectableDetectionName + "/" + currCollectable.hasCollected + "/" + currCollectable.ingredientCount);
                    }

                    foreach (Inventory.CollectableItem currCollectable in myGameManager.myInventory.ReturnInventoryScroll("potions").allCollectableItems) //POTIONREV
                    {
                        // Revealed potion letters are joined with no separator, so the file keeps
                        // them in the order they have in allRevealedPotionLetters.
                        string currPotionString = "";

                        foreach (string currLetter in currCollectable.allRevealedPotionLetters)
                        {
                            currPotionString += currLetter;
                        }

                        sWriter.WriteLine("[POTIONREV]/" + currCollectable.collectableDetectionName + "/" + currCollectable.hasCollected + "/" + currPotionString);
                    }

                    foreach (string currLine in lastSavedRapLines) //RAPLINE
                    {
                        sWriter.WriteLine("[RAPLINE]/" + currLine);
                    }

                    foreach (string currWord in lastSavedRapWords) //RAPWORD
                    {
                        sWriter.WriteLine("[RAPWORD]/" + currWord);
                    }

                    sWriter.WriteLine("[RAPPER]/" + lastRapperName);

                    // A save point is written only when one exists and has a non-empty level name;
                    // otherwise the file has no SAVEPOINT line at all.
                    if (currentSavePoint != null && currentSavePoint.levelName != "")
                    { 
                        sWriter.WriteLine("[SAVEPOINT]/" + currentSavePoint.xPos + "/" + currentSavePoint.yPos + "/" + currentSavePoint.lookDir + "/" + currentSavePoint.levelName + "/" + currentSavePoint.blockStartupScript);
                    }

                    sWriter.WriteLine("[FISHING]/" + myGameManager.mySaveManager.doesHaveFishingRod);
                    sWriter.WriteLine("[BUGS]/" + myGameManager.mySaveManager.doesHaveBugCatcher);
                    sWriter.WriteLine("[POLICE]/" + myGameManager.mySaveManager.doesHavePoliceBook);
                    sWriter.WriteLine("[CARDGAME]/" + myGameManager.mySaveManager.doesHaveCardsUnlocked);
                    sWriter.WriteLine("[SOULSTONE]/" + isManaOrbVisible);
                    sWriter.WriteLine("[COLLECTABLECONTAINER]/" + isCollectableIconVisible);
                    sWriter.WriteLine("[BONUSCARDS]/" + bonusCards);
                    sWriter.WriteLine("[COMPANION]/" + companionName);
                    sWriter.WriteLine("[PORTABLECAULDRON]/" + hasPortableCauldron);
                    sWriter.WriteLine("[PARTYLEVEL]/" + myGameManager.partySkillLevel);

                    foreach (CharacterHUD currCharaHUD in myGameManager.allCharacterUI)
                    {
                        int currSpellCount = 0;
                        string finalRevealedLetters = "";

                        // Only the first spell container of each character is scanned, and only
                        // revealed letters are kept, joined in order. A character with no revealed
                        // letters gets no REVEALED line.
                        foreach (SpellLetter currLetter in currCharaHUD.allSpellContainers[0].allSpellLetters)
                        {
                            if (currLetter.hasRevealed == true)
                            {
                                finalRevealedLetters += currLetter.myBaseText;
                            }
                        }

                        if (finalRevealedLetters != "")
                        {
                            sWriter.WriteLine("[REVEALED]/" + currCharaHUD.myID + "/" + finalRevealedLetters + "/" + currCharaHUD.currentSpellName);
                        }

                        foreach (string currSkillName in currCharaHUD.allCurrentSpellNames)
                        {
                            // Each current spell name is reduced to its raw skill name and
                            // lowercased before writing. The stored number is 0 when
                            // isNextSkillUnLocked(rawSkillName, 1) is true, and 1 otherwise.
                            string rawSkillName = myGameManager.mySpellManager.ReturnRawSkillName(currSkillName.ToLower(), true).ToLower();

                            if (currCharaHUD.isNextSkillUnLocked(rawSkillName, 1) == true)
                            {
                                sWriter.WriteLine("[SKILL]/" + rawSkillName + "/" + (int)0);
                            }
                            else
                            {
                                sWriter.WriteLine("[SKILL]/" + rawSkillName+ "/" + (int)1);
                            }

                            currSpellCount++;
                        }
                    }

                    // Every location node on every overworld disc is written with its revealed and
                    // hidden flags, in disc order and then node order.
                    foreach (OverworldDisc currDisc in myGameManager.myOverworld.allDiscs)
                    {
                        foreach (OverworldNode currNode in currDisc.allLocationNodes)
                        {
                            sWriter.WriteLine("[MAPNODE]/" + currNode.myBaseName + "/" + currNode.hasRevealed + "/" + currNode.isHidden);
                        }
                    }

                    sWriter.Close();
                }
            }

            // After saving, the overworld, inventory and menu reload their names and links in this
            // order. This runs on every save that passes the guard, even when the file was
            // missing.
            myGameManager.myOverworld.LoadNamesAndLinks();
            myGameManager.myInventory.LoadNamesAndLinks();
            myGameManager.myMenuManager.LoadNamesAndLinks();

            // The backup is optional and runs after the names and links are reloaded.
            if (_doesBackup == true && myGameManager != null)
            {
                myGameManager.BackupSaveFiles();
            }

            print("finished saving!");
            currentlySaving = false;
        }
    }

    /// <summary>
    /// Writes every option to Language_UNI.txt in the persistent data folder, then a subset to
    /// LocalSettings.txt, then passes the full set on through ExternallySaveOptions. Each line is a
    /// tag, a value and a trailing slash, for example "[FULLSCREEN]/True/". Each file is rewritten
    /// only if it already exists.
    /// </summary>
    public void SaveOptions()
    {
        string filePath = Application.persistentDataPath + "/Language_UNI.txt";
        string rapCardString = "";

        foreach (string currString in myGameManager.myInventory.myCardHand)
        {
            rapCardString += "/" + currString;

        }

        print("SAVING OPTIONS!");

        if (System.IO.File.Exists(filePath) == true)
        {
            using (System.IO.StreamWriter sWriter = System.IO.File.CreateText(filePath))
            {
                sWriter.WriteLine("[QUALITY]/" + quality + "/");
                sWriter.WriteLine("[DRAWDISTANCE]/" + drawDistance + "/");
                sWriter.WriteLine("[RESOLUTION]/" + resolution + "/");
                sWriter.WriteLine("[FULLSCREEN]/" + fullscreen + "/");
                sWriter.WriteLine("[TURNBASED]/" + turnBased + "/");
                sWriter.WriteLine("[BLUR]/" + enableBlurEffects + "/");
                sWriter.WriteLine("[MISCSOUNDS]/" + enableFoodSounds + "/");
                sWriter.WriteLine("[SUBTITLES]/" + subtitles + "/");
                sWriter.WriteLine("[MINIMAP]/" + useMiniMap + "/");
                sWriter.WriteLine("[SPEECHVOLUME]/" + speechVolume + "/");
                sWriter.WriteLine("[AMBIENTVOLUME]/" + ambientVolume + "/");
                sWriter.WriteLine("[MUSICVOLUME]/" + musicVolume + "/");
                sWriter.WriteLine("[MINIMAPFADE]/" + minimapFade + "/");
                sWriter.WriteLine("[LANGUAGE]/" + language + "/");
                sWriter.WriteLine("[HINTS]/" + hints + "/");
                sWriter.WriteLine("[SKULLHINTS]/" + skullHints + "/");
                sWriter.WriteLine("[SKIPDIALOG]/" + skipDialog + "/");
                sWriter.WriteLine("[CARDS]/" + cards + "/");
                sWriter.WriteLine("[FINGERS]/" + fingerCount + "/");
                sWriter.WriteLine("[COLOR]/" + colorProfile + "/");
                sWriter.WriteLine("[PREDICTIVE]/" + predictive + "/");
                sWriter.WriteLine("[SPEECHON]/" + doesUseSpeech + "/");
                sWriter.WriteLine("[FOV]/" + FOVLevel + "/");
                sWriter.WriteLine("[HEADBOB]/" + headBob + "/");
                sWriter.WriteLine("[MAPROTATION]/" + mapRotation + "/");
                sWriter.WriteLine("[SCREENSHAKE]/" + screenShake + "/");
                sWriter.WriteLine("[INSTANTSNAP]/" + instantSnapRotate + "/");
                sWriter.WriteLine("[SPEECHAUTO]/" + speechAutoMode + "/");
                sWriter.WriteLine("[JOYSENSITIVITY]/" + joypadSensitivity + "/");
                sWriter.WriteLine("[ENTERTOCOLLECT]/" + enterToCollect + "/");
                sWriter.WriteLine("[MOVESPEED]/" + importMoveSpeed + "/");
                sWriter.WriteLine("[TWITCH]/" + twitchOn + "/");
                sWriter.WriteLine("[TUTORIAL]/" + tutorialOn + "/");
                sWriter.WriteLine("[TUTORIALCONTROL]/" + tutorialControlOn + "/");
                sWriter.WriteLine("[TWITCHSPEED]/" + twitchSpeed + "/");
                sWriter.WriteLine("[TWITCHSAMEVOTE]/" + twitchSameVote + "/");
                // UpdateOptions never sets these last four values, so they keep whatever other
                // code assigned to them.
                sWriter.WriteLine("[BLOCKSPEECH]/" + isSystemBlockingSpeech + "/");
                sWriter.WriteLine("[AUTOPLAYKEYBOARD]/" + autoStartKeyboard + "/");
                sWriter.WriteLine("[AUTOPLAYJOYPAD]/" + autoStartJoypad + "/");
                sWriter.WriteLine("[CREDITSEND]/" + isShowingEndCredits + "/");

                sWriter.Close();
            }
        }

        // This file sits under Application.dataPath, the game's data folder, not the persistent
        // folder. It holds only quality, draw distance, resolution, fullscreen, FOV, color and the
        // three volumes.
        string filePathLocal = Application.dataPath + "/LocalSettings.txt";

        if (System.IO.File.Exists(filePathLocal) == true)
        {
            using (System.IO.StreamWriter sWriter = System.IO.File.CreateText(filePathLocal))
            {
                sWriter.WriteLine("[QUALITY]/" + quality + "/");
                sWriter.WriteLine("[DRAWDISTANCE]/" + drawDistance + "/");
                sWriter.WriteLine("[RESOLUTION]/" + resolution + "/");
                sWriter.WriteLine("[FULLSCREEN]/" + fullscreen + "/");
                sWriter.WriteLine("[FOV]/" + FOVLevel + "/");
                sWriter.WriteLine("[COLOR]/" + colorProfile + "/");
                sWriter.WriteLine("[SPEECHVOLUME]/" + speechVolume + "/");
                sWriter.WriteLine("[AMBIENTVOLUME]/" + ambientVolume + "/");
                sWriter.WriteLine("[MUSICVOLUME]/" + musicVolume + "/");

                sWriter.Close();
            }
        }

        // Runs on every save, even when neither file exists.
        ExternallySaveOptions();
    }

    /// <summary>
    /// Passes the current option fields to SetOptions in one call. This includes values written to
    /// neither text file, such as xRes, yRes, hideCanvas, the autoSpeech settings,
    /// requiresSpeechButton and the twitch OAuth and room strings. The argument order must match
    /// SetOptions' parameter list, since many neighbouring arguments share a type and a swap would
    /// still compile.
    /// </summary>
    public void ExternallySaveOptions()
    {
        SetOptions(quality, drawDistance, fullscreen, subtitles, speechVolume, ambientVolume, musicVolume, language, hints, cards, colorProfile, 
            importMoveSpeed, xRes, yRes, hideCanvas, resolution, autoSpeechWorld, autoSpeechCombat, autoSpeechTalk, joypadSensitivity, enterToCollect, 
            predictive, twitchOn, twitchOAuth, twitchRoom, twitchSpeed, twitchSameVote, tutorialOn, enableBlurEffects, isPointerOn, skipDialog, 
            requiresSpeechButton, doesUseSpeech, tutorialControlOn, useMiniMap, minimapFade, turnBased, skullHints, FOVLevel, instantSnapRotate, 
            headBob, mapRotation, screenShake, fingerCount, enableFoodSounds, speechAutoMode);
    }
}
