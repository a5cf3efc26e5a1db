/*
 * Reads two tag-driven text assets, one named by the given prefix plus "ENG" and one by the prefix
 * plus "SPA", and fills matching English and Spanish lookup lists on this manager and on the spell
 * manager. Each non-empty line is split on '/', its first field is a bracketed tag that picks the
 * record to build, and the later fields fill that record; several fields are split again on
 * commas. Most tags append new records, but [RESPONSE] and [SPELLLOOKUP] write into entries the
 * spell manager already holds, so its allResponses and allSpells lists must be filled before this
 * runs. The Spanish pass also reads a [TILE] tag that the English pass has no case for. After both
 * passes finish, hasLoadedLang is set.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
public partial class SaveManager : MonoBehaviour
{



    /// <summary>
    /// Lines look like "[TAG]/field1/field2/...", and a tag that matches no case is skipped. Fields
    /// are indexed by position with no length check, so a line with fewer fields than its tag reads
    /// throws IndexOutOfRangeException and ends the load partway. The lists are only appended to
    /// here and never cleared, so a second call adds every record again.
    /// </summary>
    public void LoadStaticLangs(string _forwardString, string loadType)
    {
        // One line buffer serves both the English and the Spanish pass.
        string line;
        // The English asset is fetched by name: with _forwardString "Lang_", the text of the
        // loadable "Lang_ENG" is read.
        using (StringReader reader = new StringReader(myGameManager.ReturnLoadable(_forwardString + "ENG").targetFile.text))
        {
            // ReadLine returns null at the end of the text, which ends the loop; a final line with
            // no newline is still read.
            while ((line = reader.ReadLine()) != null)
            {
                // Only truly empty lines are skipped; a line of spaces reaches the switch, matches
                // no tag and is ignored.
                if (line != "")
                {
                    char[] splitSpace = { '/' };
                    // Split keeps empty fields, so "[SFX]/hit/" gives ["[SFX]", "hit", ""], and a
                    // '/' inside field text would shift every later field.
                    string[] parts = line.ToString().Split(splitSpace);
                    char[] splitSpace2 = { ',' };
                    char[] splitSpace3 = { '|' }; //vertical bar
                    // Tags are compared exactly and case-sensitively, so "[sfx]" would not match
                    // "[SFX]".
                    switch (parts[0])
                    {
                        case "[SFX]":
                            AudioVolumes myAudioVolume = new AudioVolumes();
                            myAudioVolume.audioName = parts[1];
                            // The volume text in the third field is parsed to a float through the
                            // game manager's helper, with "SFX" passed as the second argument.
                            myAudioVolume.audioVolume = myGameManager.FloatTryParse(parts[2],"SFX");
                            engAudioVolumes.Add(myAudioVolume);

                            break;

                        case "[POOLPROPERTY]":
                            AudioPoolProperties myPoolProperties = new AudioPoolProperties();
                            // The pool name is lowercased before it is stored, so anything matched
                            // against engAudioPoolProperties by name must compare in lowercase.
                            myPoolProperties.poolName = parts[1].ToLower();
                            // The third and fourth fields are parsed as booleans and the fifth as
                            // an int, each through the game manager's parse helpers.
                            myPoolProperties.isLinear = myGameManager.BoolTryParse(parts[2], "LINEAR1");
                            myPoolProperties.makeRandomAfterRepeats = myGameManager.BoolTryParse(parts[3], "LINEAR2");
                            myPoolProperties.repeatCount = myGameManager.IntTryParse(parts[4], "LINEAR3");
                            engAudioPoolProperties.Add(myPoolProperties);
                            break;

                        case "[POOL]":

                            // The word list comes from the fourth field; with "a,,b," the comma
                            // split gives "a", "", "b", "", and the check below keeps only "a" and
                            // "b".
                            string[] splitWord = parts[3].ToString().Split(splitSpace2);
                            SpellManager.WordPool myWordPool = new SpellManager.WordPool();
                            myWordPool.detectionString = parts[1];
                            // When the detection string is the literal text "null", the override
                            // audio name is set to an empty string and the third field is not
                            // read; otherwise the third field is used.
                            if (parts[1] == "null")
                            {
                                myWordPool.overridePoolAudioName ="";
                            }
                            else
                            {
                                myWordPool.overridePoolAudioName = parts[2];
                            }
                                
                            foreach (string word in splitWord)
                            {
                                if (word != "")
                                {
                                    myWordPool.allWords.Add(word);
                                }
                            }
                            // English word pools are stored on the spell manager rather than on
                            // this class.
                            myGameManager.mySpellManager.engWordPools.Add(myWordPool);
                            break;

                        case "[NAMELIST]":
                            // A [NAMELIST] line holds a key in the second field and a comma list
                            // of names in the third.
                            NameList myEnemyName = new NameList();
                            myEnemyName.enemyName = parts[1];
                            string[] splitName = parts[2].ToString().Split(splitSpace2);
                            foreach (string word in splitName)
                            {
                                if (word != "")
                                {
                                    // Each name goes through RemovedNonUsed before it is stored;
                                    // [SPEECHLOOKUP] and [CHEST] entries do not.
                                    myEnemyName.allEnemyNames.Add(RemovedNonUsed(word));
                                }
                            }
                            
                            // [NAMELIST], [FOOD] and [POTION] records all go into engNameLists, so
                            // one list holds all three kinds.
                            engNameLists.Add(myEnemyName);
                            break;

                        case "[STARTPRED]":

                            // Starting phrases are a comma list in the second field, and empty
                            // entries are dropped.
                            string[] splitPred = parts[1].ToString().Split(splitSpace2);
                            foreach (string phrase in splitPred)
                            {
                                if (phrase != "")
                                {
                                    engPredictiveTextStart.Add(phrase);
                                }
                            }
                            break;

                        case "[SPEECHLOOKUP]":
                            // [SPEECHLOOKUP] reuses the NameList record: the key goes in enemyName
                            // and the comma-split words in allEnemyNames, stored as written.
                            NameList mySpeechName = new NameList();
                            mySpeechName.enemyName = parts[1];
                            string[] splitSpeech = parts[2].ToString().Split(splitSpace2);
                            foreach (string word in splitSpeech)
                            {
                                if (word != "")
                                {
                                    mySpeechName.allEnemyNames.Add(word);
                                }
                            }
                            engSpeechLists.Add(mySpeechName);
                            break;

                        case "[CHEST]":
                            NameList myChestName = new NameList();
                            myChestName.enemyName = parts[1];
                            // Chest words are lowercased as they are stored, so they can be
                            // compared with lowercased input.
                            string[] splitChest = parts[2].ToString().Split(splitSpace2);
                            foreach (string word in splitChest)
                            {
                                if (word != "")
                                {
                                    myChestName.allEnemyNames.Add(word.ToLower());
                                }
                            }
                            engChestWordLookup.Add(myChestName);
                            break;

                        case "[FOOD]":
                            NameList myFoodName = new NameList();
                            // A [FOOD] record has a lowercased key, one name passed through
                            // RemovedNonUsed, and a lowercased description from the fourth field.
                            myFoodName.enemyName = parts[1].ToLower();
                            myFoodName.allEnemyNames.Add(RemovedNonUsed(parts[2]));
                            myFoodName.description = parts[3].ToLower();
                            engNameLists.Add(myFoodName);
                            break;

                        case "[POTION]":
                            NameList myPotionName = new NameList();
                            // A [POTION] record matches [FOOD], except that its single name is
                            // only lowercased and does not go through RemovedNonUsed.
                            myPotionName.enemyName = parts[1].ToLower();
                            myPotionName.allEnemyNames.Add(parts[2].ToLower());
                            myPotionName.description = parts[3].ToLower();
                            engNameLists.Add(myPotionName);
                            break;

                        case "[WARP]":
                            WarpList myWarp = new WarpList();
                            // The two warp names are lowercased for lookup, while the three
                            // display texts in fields four to six keep their case.
                            myWarp.baseWarpName = parts[1].ToLower();
                            myWarp.warpName = parts[2].ToLower();
                            myWarp.locationText = parts[3];
                            myWarp.locationHeaderText = parts[4];
                            myWarp.warpDescriptionLong = parts[5];
                            engWarpLists.Add(myWarp);
                            break;
                        case "[QUESTHINT]":
                            // [QUESTHINT] and [HINT] lines share one ten-field layout and differ
                            // only in the fixed groupName ("quests" or "hints") and the list they
                            // go into.
                            QuestList myQuestLog = new QuestList();
                            myQuestLog.groupName = "quests";
                            myQuestLog.baseName = parts[1];
                            myQuestLog.displayName = parts[2];
                            // The fourth field is parsed as an int for optionsCount; the remaining
                            // fields are stored as raw text.
                            myQuestLog.optionsCount = myGameManager.IntTryParse(parts[3], "QUESTHINT");
                            myQuestLog.optionalDesc = parts[4];
                            myQuestLog.optionalSubText = parts[5];
                            myQuestLog.prefabName = parts[6];
                            myQuestLog.flagCheck = parts[7];
                            myQuestLog.optionalScript = parts[8];
                            myQuestLog.optionalUIUseContext = parts[9];
                            engQuestLists.Add(myQuestLog);
                            break;


                        case "[HINT]":
                            // Same ten-field layout as [QUESTHINT], tagged with the group "hints"
                            // and stored in engHintLists.
                            QuestList myHint = new QuestList();
                            myHint.groupName = "hints";
                            myHint.baseName = parts[1];
                            myHint.displayName = parts[2];
                            myHint.optionsCount = myGameManager.IntTryParse(parts[3], "NORMALHINT");
                            myHint.optionalDesc = parts[4];
                            myHint.optionalSubText = parts[5];
                            myHint.prefabName = parts[6];
                            myHint.flagCheck = parts[7];
                            myHint.optionalScript = parts[8];
                            myHint.optionalUIUseContext = parts[9];
                            engHintLists.Add(myHint);
                            break;


                        case "[RESPONSE]":

                            // Unlike most tags, empty entries from this comma split are not
                            // filtered, so a trailing comma adds an empty string to the response
                            // words.
                            string[] splitRes = parts[2].ToString().Split(splitSpace2);

                          
                            // No record is created here: the words are appended to each existing
                            // response whose groupName matches the second field, ignoring case. If
                            // no group matches, the line has no effect; if two groups match, both
                            // get the words.
                            foreach (SpellManager.CryptMasterResponses curResponse in myGameManager.mySpellManager.allResponses)
                            {
                                if (curResponse.groupName.ToLower() == parts[1].ToLower())
                                {
                                    foreach (string responseWord in splitRes)
                                    {
                                        curResponse.engWords.Add(responseWord);
                                    }
                                }
                            }

                            break;

                        case "[TUMBLER]":
                            TumblerList myTumbler = new TumblerList();
                            myTumbler.tumblerName = parts[1];
                            myTumbler.tumblerWord = parts[2];
                            myTumbler.allTumblerList = parts[3];
                            engTumblerLists.Add(myTumbler);
                            break;

                        case "[SPELLLOOKUP]":

                            // Each spell whose name matches the second field, ignoring case, has
                            // its English detection name, description and flavor overwritten. If
                            // several lines name the same spell, the last one wins, and a name
                            // matching no spell is ignored.
                            foreach (SpellManager.SpellStats curSpellStat  in myGameManager.mySpellManager.allSpells)
                            {
                                if (parts[1].ToLower() == curSpellStat.spellName.ToLower())
                                {
                                    // The detection name goes through RemovedNonUsed, while the
                                    // description and flavor are only lowercased.
                                    curSpellStat.engDetectionName = RemovedNonUsed(parts[2]);
                                    curSpellStat.engDescription = parts[3].ToLower();
                                    curSpellStat.engFlavor = parts[4].ToLower();
                                }
                            }

                            break;

                        case "[MONSTERCARDS]":
                            // Exactly the second, third and fourth fields are added, three strings
                            // for each line, so the line needs at least four fields.
                            for (int i = 1; i < 4; i++)
                            {
                                engMonstersCards.Add(parts[i]);
                            }
                            break;

                        case "[AUDIOPOOL]":

                            // An [AUDIOPOOL] line gives a pool name and a comma list of clip
                            // names, and each name is resolved to a loaded AudioClip.
                            string[] splitAudioPool = parts[2].ToString().Split(splitSpace2);
                            AudioPool myAudioPool = new AudioPool();
                            myAudioPool.audioName = parts[1];
                            foreach (string add in splitAudioPool)
                            {
                                // didAdd marks whether the speech list already supplied the clip,
                                // so the generic list is searched only when the speech list has no
                                // match.
                                bool didAdd = false;
                                foreach (AudioClip addAudH1 in engSpeachAudio)
                                {
                                    // Clip names match ignoring case, and the first match is
                                    // taken; "Hello" in the line finds a clip named "hello".
                                    if(addAudH1.name.ToLower() == add.ToLower())
                                    {
                                        myAudioPool.allAudio.Add(addAudH1);
                                        didAdd = true;
                                        break;
                                    }
                                    
                                }
                                // A name found in neither list is skipped silently, so a pool can
                                // end up with fewer clips than the names on its line.
                                if(didAdd == false)
                                {
                                    foreach (AudioClip addAudH1 in engGenericAudio)
                                    {
                                        if (addAudH1.name.ToLower() == add.ToLower())
                                        {
                                            myAudioPool.allAudio.Add(addAudH1);
                                            break;
                                        }

                                    }
                                }
                            }
                            // The pool is added even if none of its names resolved, which leaves
                            // it with an empty clip list.
                            engAudioPools.Add(myAudioPool);
                            break;

                        case "[WORDLOOKUP]":
                            // Word, quote, tooltip, sentence, name and world-text lookups all
                            // share the two-field WordLookup layout (English text, then native
                            // text) and differ only in the list they go into.
                            WordLookup myWord = new WordLookup();
                            myWord.ENGWord = parts[1];
                            myWord.nativeWord = parts[2];
                            engWordLookup.Add(myWord);
                            break;
                        case "[QUOTELOOKUP]":
                            WordLookup myQuote = new WordLookup();
                            myQuote.ENGWord = parts[1];
                            myQuote.nativeWord = parts[2];
                            engQuoteLookups.Add(myQuote);
                            break;

                        case "[MENUOPTION]":
                            OptionsLookup myLookup = new OptionsLookup();
                            myLookup.baseName = parts[1];
                            myLookup.description = parts[2];

                            // Menu option words come from the fourth field's comma list, and empty
                            // entries are kept.
                            string[] splitLookup = parts[3].ToString().Split(splitSpace2);
                            foreach (string add in splitLookup)
                            {
                                myLookup.allOptionsWords.Add(add);
                            }
                            engOptionsLookup.Add(myLookup);
                            break;

                        case "[TOOLTIPWORDLOOKUP]":
                            WordLookup myTooltipWord = new WordLookup();
                            myTooltipWord.ENGWord = parts[1];
                            myTooltipWord.nativeWord = parts[2];
                            engWordTooltipLookup.Add(myTooltipWord);
                            break;

                        case "[WORDSOUND]":
                            // A [WORDSOUND] line stores four raw text fields, and the record goes
                            // on the spell manager's English list.
                            SpellManager.WordSounds myLines = new SpellManager.WordSounds();
                            myLines.wordSoundName = parts[1];
                            myLines.wordSoundPool = parts[2];
                            myLines.wordSoundTextPool = parts[3];
                            myLines.optionalSpellEffect = parts[4];

                            myGameManager.mySpellManager.engWordSounds.Add(myLines);
                            break;

                        case "[PREDBASE]":

                            // Each baseline phrase goes into both the baseline list and the
                            // no-skill list, so the two start with the same contents.
                            string[] splitPredBase = parts[1].ToString().Split(splitSpace2);
                            foreach (string phrase in splitPredBase)
                            {
                                if (phrase != "")
                                {
                                    engBaselinePhrases.Add(phrase);
                                    engNoSkillPhrases.Add(phrase);
                                }
                            }
                            break;

                        case "[PREDCHEST]":
                            // Chest and conversation phrase lists follow the same pattern: a comma
                            // list in the second field, with empty entries dropped.
                            string[] splitPredChest = parts[1].ToString().Split(splitSpace2);
                            foreach (string phrase in splitPredChest)
                            {
                                if (phrase != "")
                                {
                                    engLastUsedChestPhrases.Add(phrase);
                                }
                            }
                            break;

                        case "[PREDCONVERSATION]":
                            string[] splitPredConversation = parts[1].ToString().Split(splitSpace2);
                            foreach (string phrase in splitPredConversation)
                            {
                                if (phrase != "")
                                {
                                    engLastUsedConversationPhrases.Add(phrase);
                                }
                            }
                            break;

                        case "[SENTENCELOOKUP]":
                            WordLookup mySentence = new WordLookup();
                            mySentence.ENGWord = parts[1];
                            mySentence.nativeWord = parts[2];
                            engSentenceLookup.Add(mySentence);
                            break;

                        case "[NAMELOOKUP]":
                            WordLookup myNameWord = new WordLookup();
                            myNameWord.ENGWord = parts[1];
                            myNameWord.nativeWord = parts[2];
                            engNameLookup.Add(myNameWord);

                            break;
                        case "[NODETAG]":
                            // A minimap node has a lowercased map name, int x and y from the third
                            // and fourth fields, raw node text, and a float scale from the sixth
                            // field.
                            MiniMapNodes myNode = new MiniMapNodes();
                            myNode.mapName = parts[1].ToLower();
                            myNode.mapX = myGameManager.IntTryParse(parts[2], "nodetag01");
                            myNode.mapY = myGameManager.IntTryParse(parts[3], "nodetag02");
                            myNode.nodeText = parts[4];
                            myNode.scaler = myGameManager.FloatTryParse(parts[5], "nodetag03");
                            engMiniMapNodes.Add(myNode);
                            break;
                        case "[WORLDTEXTLOOKUP]":
                            WordLookup myWorldText = new WordLookup();
                            myWorldText.ENGWord = parts[1];
                            myWorldText.nativeWord = parts[2];
                            engWorldTextLookup.Add(myWorldText);
                            break;
                    }

                }
            }
            reader.Close();

        }


        // The Spanish pass reads the same line format with the same cases, filling the spa lists;
        // a change to one tag's field layout has to be made in both switches or the two languages
        // will read it differently.
        using (StringReader reader = new StringReader(myGameManager.ReturnLoadable(_forwardString + "SPA").targetFile.text))
        {
            while ((line = reader.ReadLine()) != null)
            {
                if (line != "")
                {
                    char[] splitSpace = { '/' };
                    string[] parts = line.ToString().Split(splitSpace);
                    char[] splitSpace2 = { ',' };
                    char[] splitSpace3 = { '|' }; //vertical bar
                    switch (parts[0])
                    {
                        case "[SFX]":
                            AudioVolumes myAudioVolume = new AudioVolumes();
                            myAudioVolume.audioName = parts[1];
                            myAudioVolume.audioVolume = myGameManager.FloatTryParse(parts[2], "SFX");
                            spaAudioVolumes.Add(myAudioVolume);

                            break;

                        case "[POOLPROPERTY]":
                            AudioPoolProperties myPoolProperties = new AudioPoolProperties();
                            myPoolProperties.poolName = parts[1].ToLower();
                            myPoolProperties.isLinear = myGameManager.BoolTryParse(parts[2], "LINEAR1");
                            myPoolProperties.makeRandomAfterRepeats = myGameManager.BoolTryParse(parts[3], "LINEAR2");
                            myPoolProperties.repeatCount = myGameManager.IntTryParse(parts[4], "LINEAR3");
                            spaAudioPoolProperties.Add(myPoolProperties);
                            break;

                        case "[POOL]":

                            string[] splitWord = parts[3].ToString().Split(splitSpace2);
                            SpellManager.WordPool myWordPool = new SpellManager.WordPool();
                            myWordPool.detectionString = parts[1];
                            if (parts[1] == "null")
                            {
                                myWordPool.overridePoolAudioName = "";
                            }
                            else
                            {
                                myWordPool.overridePoolAudioName = parts[2];
                            }
                            foreach (string word in splitWord)
                            {
                                if (word != "")
                                {
                                    myWordPool.allWords.Add(word);
                                }
                            }
                            // Spanish word pools go to the spell manager's spa list, next to the
                            // English ones.
                            myGameManager.mySpellManager.spaWordPools.Add(myWordPool);
                            break;

                        case "[NAMELIST]":
                            NameList myEnemyName = new NameList();
                            myEnemyName.enemyName = parts[1];
                            string[] splitName = parts[2].ToString().Split(splitSpace2);
                            foreach (string word in splitName)
                            {
                                if (word != "")
                                {
                                    myEnemyName.allEnemyNames.Add(RemovedNonUsed(word));
                                }
                            }
                            
                            spaNameLists.Add(myEnemyName);
                            break;

                        case "[STARTPRED]":

                            string[] splitPred = parts[1].ToString().Split(splitSpace2);
                            foreach (string phrase in splitPred)
                            {
                                if (phrase != "")
                                {
                                    spaPredictiveTextStart.Add(phrase);
                                }
                            }
                            break;


                        case "[SPEECHLOOKUP]":
                            NameList mySpeechName = new NameList();
                            mySpeechName.enemyName = parts[1];
                            string[] splitSpeech = parts[2].ToString().Split(splitSpace2);
                            foreach (string word in splitSpeech)
                            {
                                if (word != "")
                                {
                                    mySpeechName.allEnemyNames.Add(word);
                                }
                            }
                            spaSpeechLists.Add(mySpeechName);

                            break;

                        case "[CHEST]":
                            NameList myChestName = new NameList();
                            myChestName.enemyName = parts[1];
                            string[] splitChest = parts[2].ToString().Split(splitSpace2);
                            foreach (string word in splitChest)
                            {
                                if (word != "")
                                {
                                    myChestName.allEnemyNames.Add(word.ToLower());
                                }
                            }
                            spaChestWordLookup.Add(myChestName);
                            break;

                        case "[FOOD]":
                            NameList myFoodName = new NameList();
                            myFoodName.enemyName = parts[1].ToLower();
                            myFoodName.allEnemyNames.Add(RemovedNonUsed(parts[2]));
                            myFoodName.description = parts[3].ToLower();
                            // As in English, Spanish [NAMELIST], [FOOD] and [POTION] records all
                            // share spaNameLists.
                            spaNameLists.Add(myFoodName);
                            break;

                        case "[POTION]":
                            NameList myPotionName = new NameList();
                            myPotionName.enemyName = parts[1].ToLower();
                            myPotionName.allEnemyNames.Add(parts[2].ToLower());
                            myPotionName.description = parts[3].ToLower();
                            spaNameLists.Add(myPotionName);
                            break;

                        case "[WARP]":
                            WarpList myWarp = new WarpList();
                            myWarp.baseWarpName = parts[1].ToLower();
                            myWarp.warpName = parts[2].ToLower();
                            myWarp.locationText = parts[3];
                            myWarp.locationHeaderText = parts[4];
                            myWarp.warpDescriptionLong = parts[5];
                            spaWarpLists.Add(myWarp);
                            break;

                        case "[QUESTHINT]":
                            QuestList myQuestLog = new QuestList();
                            myQuestLog.groupName = "quests";
                            myQuestLog.baseName = parts[1];
                            myQuestLog.displayName = parts[2];
                            myQuestLog.optionsCount = myGameManager.IntTryParse(parts[3], "QUESTHINT");
                            myQuestLog.optionalDesc = parts[4];
                            myQuestLog.optionalSubText = parts[5];
                            myQuestLog.prefabName = parts[6];
                            myQuestLog.flagCheck = parts[7];
                            myQuestLog.optionalScript = parts[8];
                            myQuestLog.optionalUIUseContext = parts[9];
                            spaQuestLists.Add(myQuestLog);
                            break;


                        case "[HINT]":
                            QuestList myHint = new QuestList();
                            myHint.groupName = "hints";
                            myHint.baseName = parts[1];
                            myHint.displayName = parts[2];
                            myHint.optionsCount = myGameManager.IntTryParse(parts[3], "NORMALHINT");
                            myHint.optionalDesc = parts[4];
                            myHint.optionalSubText = parts[5];
                            myHint.prefabName = parts[6];
                            myHint.flagCheck = parts[7];
                            myHint.optionalScript = parts[8];
                            myHint.optionalUIUseContext = parts[9];
                            spaHintLists.Add(myHint);
                            break;


                        case "[RESPONSE]":

                            string[] splitRes = parts[2].ToString().Split(splitSpace2);


                            // This is the same group match as the English pass, but the words go
                            // into each matching response's spaWords.
                            foreach (SpellManager.CryptMasterResponses curResponse in myGameManager.mySpellManager.allResponses)
                            {
                                if (curResponse.groupName.ToLower() == parts[1].ToLower())
                                {
                                    foreach (string responseWord in splitRes)
                                    {
                                        curResponse.spaWords.Add(responseWord);
                                    }
                                }
                            }

                            break;

                        case "[TUMBLER]":
                            TumblerList myTumbler = new TumblerList();
                            myTumbler.tumblerName = parts[1];
                            myTumbler.tumblerWord = parts[2];
                            myTumbler.allTumblerList = parts[3];
                            spaTumblerLists.Add(myTumbler);
                            break;

                        case "[SPELLLOOKUP]":

                            // Matching spells get their Spanish detection name, description and
                            // flavor; the English fields set in the first pass are left as they
                            // are.
                            foreach (SpellManager.SpellStats curSpellStat in myGameManager.mySpellManager.allSpells)
                            {
                                if (parts[1].ToLower() == curSpellStat.spellName.ToLower())
                                {
                                    curSpellStat.spaDetectionName = RemovedNonUsed(parts[2]);
                                    curSpellStat.spaDescription = parts[3].ToLower();
                                    curSpellStat.spaFlavor = parts[4].ToLower();
                                }
                            }

                            break;

                        case "[MONSTERCARDS]":
                            for (int i = 1; i < 4; i++)
                            {
                                spaMonstersCards.Add(parts[i]);
                            }
                            break;

                        case "[AUDIOPOOL]":
                          
                            string[] splitAudioPool = parts[2].ToString().Split(splitSpace2);
                            AudioPool myAudioPool = new AudioPool();
                            myAudioPool.audioName = parts[1];
                            foreach (string add in splitAudioPool)
                            {
                                bool didAdd = false;
                                // The Spanish clip lookup tries spaSpeachAudio first, then
                                // spaGenericAudio, using the same case-insensitive first-match
                                // rule.
                                foreach (AudioClip addAudH1 in spaSpeachAudio)
                                {
                                    // Null entries in the Spanish speech clip list are passed over
                                    // instead of being read for a name.
                                    if (addAudH1 != null)
                                    {
                                        if (addAudH1.name.ToLower() == add.ToLower())
                                        {
                                            myAudioPool.allAudio.Add(addAudH1);
                                            didAdd = true;
                                            break;
                                        }

                                    }
                                }
                                // The generic list is searched only when no speech clip matched
                                // this name.
                                if (didAdd == false)
                                {
                                    foreach (AudioClip addAudH1 in spaGenericAudio)
                                    {
                                        if (addAudH1.name.ToLower() == add.ToLower())
                                        {
                                            myAudioPool.allAudio.Add(addAudH1);
                                            break;
                                        }

                                    }
                                }
                            }
                            spaAudioPools.Add(myAudioPool);
                            break;

                        case "[WORDLOOKUP]":
                            WordLookup myWord = new WordLookup();
                            myWord.ENGWord = parts[1];
                            myWord.nativeWord = parts[2];
                            spaWordLookup.Add(myWord);
                            break;
                        case "[QUOTELOOKUP]":
                            WordLookup myQuote = new WordLookup();
                            myQuote.ENGWord = parts[1];
                            myQuote.nativeWord = parts[2];
                            spaQuoteLookups.Add(myQuote);
                            break;

                        case "[MENUOPTION]":
                            OptionsLookup myLookup = new OptionsLookup();
                            myLookup.baseName = parts[1];
                            myLookup.description = parts[2];

                            string[] splitLookup = parts[3].ToString().Split(splitSpace2);
                            foreach (string add in splitLookup)
                            {
                                myLookup.allOptionsWords.Add(add);
                            }
                            spaOptionsLookup.Add(myLookup);
                            break;

                        case "[TOOLTIPWORDLOOKUP]":
                            WordLookup myTooltipWord = new WordLookup();
                            myTooltipWord.ENGWord = parts[1];
                            myTooltipWord.nativeWord = parts[2];
                            spaWordTooltipLookup.Add(myTooltipWord);
                            break;

                        case "[WORDSOUND]":
                            SpellManager.WordSounds myLines = new SpellManager.WordSounds();
                            myLines.wordSoundName = parts[1];
                            myLines.wordSoundPool = parts[2];
                            myLines.wordSoundTextPool = parts[3];
                            myLines.optionalSpellEffect = parts[4];

                            myGameManager.mySpellManager.spaWordSounds.Add(myLines);
                            break;

                        case "[PREDBASE]":

                            string[] splitPredBase = parts[1].ToString().Split(splitSpace2);
                            foreach (string phrase in splitPredBase)
                            {
                                if (phrase != "")
                                {
                                    // As in English, each phrase goes into both the baseline and
                                    // the no-skill list.
                                    spaBaselinePhrases.Add(phrase);
                                    spaNoSkillPhrases.Add(phrase);
                                }
                            }
                            break;

                        case "[PREDCHEST]":
                            string[] splitPredChest = parts[1].ToString().Split(splitSpace2);
                            foreach (string phrase in splitPredChest)
                            {
                                if (phrase != "")
                                {
                                    spaLastUsedChestPhrases.Add(phrase);
                                }
                            }
                            break;

                        case "[PREDCONVERSATION]":
                            string[] splitPredConversation = parts[1].ToString().Split(splitSpace2);
                            foreach (string phrase in splitPredConversation)
                            {
                                if (phrase != "")
                                {
                                    spaLastUsedConversationPhrases.Add(phrase);
                                }
                            }
                            break;

                        case "[SENTENCELOOKUP]":
                            WordLookup mySentence = new WordLookup();
                            mySentence.ENGWord = parts[1];
                            mySentence.nativeWord = parts[2];
                            spaSentenceLookup.Add(mySentence);
                            break;

                        case "[NAMELOOKUP]":
                            WordLookup myNameWord = new WordLookup();
                            myNameWord.ENGWord = parts[1];
                            myNameWord.nativeWord = parts[2];
                            spaNameLookup.Add(myNameWord);
                            break;

                        case "[NODETAG]":
                            MiniMapNodes myNode = new MiniMapNodes();
                            myNode.mapName = parts[1].ToLower();
                            myNode.mapX = myGameManager.IntTryParse(parts[2], "nodetag01");
                            myNode.mapY = myGameManager.IntTryParse(parts[3], "nodetag02");
                            myNode.nodeText = parts[4];
                            myNode.scaler = myGameManager.FloatTryParse(parts[5], "nodetag03");
                            spaMiniMapNodes.Add(myNode);
                            break;

                        case "[WORLDTEXTLOOKUP]":
                            WordLookup myWorldText = new WordLookup();
                            myWorldText.ENGWord = parts[1];
                            myWorldText.nativeWord = parts[2];
                            spaWorldTextLookup.Add(myWorldText);
                            break;
                        // [TILE] is handled only in the Spanish pass; it sets per-level text
                        // overrides keyed by the full level string in the second field.
                        case "[TILE]":
                           
                            // DeconstructLevelString breaks the level string into parts, whose
                            // first three are used below as the level name, x and y; they are only
                            // read if no entry already exists.
                            List<string> splitTiles = DeconstructLevelString(parts[1]);
                            bool foundExisting = false;
                            // Every existing entry with the same full level string has only its
                            // top text replaced; its position and other overrides stay as first
                            // loaded, and all later fields on a repeated line are ignored.
                            foreach (ExternalLevelLookup existingLevel in spaExternalLevelLookups)
                            {

                                if (existingLevel.fullLevelString == parts[1])
                                {
                                    foundExisting = true;
                                    existingLevel.topTextOverride = parts[2];
                                }
                            }
                            // A new entry is made only for a level string not seen before, so each
                            // level string ends up with one record, or more only if the list
                            // already held duplicates.
                            if (foundExisting == false)
                            {
                                ExternalLevelLookup myTile = new ExternalLevelLookup();
                                myTile.fullLevelString = parts[1];
                                myTile.levelName = splitTiles[0];
                                // The second and third parts of the level string are parsed as
                                // ints for the tile position.
                                myTile.xPos = myGameManager.IntTryParse(splitTiles[1], "newext1");
                                myTile.yPos = myGameManager.IntTryParse(splitTiles[2], "newext1");
                                myTile.topTextOverride = parts[2];
                                // The active, enemy-name and hidden-word overrides go through
                                // RemovedNonUsed, while the top text from the third field is
                                // stored as written.
                                myTile.activeOverride = RemovedNonUsed(parts[3]);
                                myTile.enemyNameOverride = RemovedNonUsed(parts[4]);
                                myTile.hiddenWordOverride = RemovedNonUsed(parts[5]);
                                spaExternalLevelLookups.Add(myTile);
                            }
                            break;
                    }

                }
            }
            reader.Close();
        }


        // The flag is set only after both files are fully read; an exception in either pass leaves
        // it unchanged.
        hasLoadedLang = true;
    }
}
