/*
 * Reads a language or options text file from Unity's persistent data folder and loads it into
 * SaveManager and other game managers. Each line is one record: fields split on '/', with field 0
 * a bracketed tag that picks the handler; some handlers split a field again on ','. Settings are
 * assigned directly, progress records update inventory, map, card and save-point state, and
 * localisation records fill lookup lists. The loadType argument only chooses which collections are
 * emptied before reading; every tag is handled whatever the loadType. After reading, _isUni
 * chooses between reloading characters and spells or writing the options back out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public partial class SaveManager : MonoBehaviour
{
    /// <summary>
    /// Builds the path by plain concatenation, so _forwardString must carry any separator and
    /// prefix; for example _forwardString "/lang_" with currLang "fr" reads persistentDataPath +
    /// "/lang_fr.txt". loadType is compared case-sensitively to "core", "predictive", "gameplay"
    /// and "audio"; any other value clears nothing but the file is still parsed.
    /// </summary>
    public void LoadExternalLang(string currLang, bool _isUni, string _forwardString, string loadType)
	{
		// A "core" load empties the word pools, audio pools and the word, sentence, name, tooltip,
		// script, world-text, code and quote lookups, plus each response group's words, so the
		// file rebuilds them rather than adding to stale entries. Collections not cleared in this
		// method, such as allNameLists, allWarpLists or allRhymingLookup, are appended to whatever
		// they already hold.
		if (loadType == "core")
		{
			myGameManager.mySpellManager.allWordPools.Clear();
			allAudioPools.Clear();
			allWordLookup.Clear();
			allSentenceLookup.Clear();
			allNameLookup.Clear();
			allWordTooltipLookup.Clear();
			allScriptWordLookup.Clear();
			allWorldTextLookup.Clear();
			allCodeWordLoopup.Clear();
			allQuoteLookups.Clear();
			// Only the word lists inside each response group are emptied; the groups themselves
			// stay, because [RESPONSE] lines add words to existing groups by name and never create
			// new ones.
			foreach (var allResponse in myGameManager.mySpellManager.allResponses)
			{
				allResponse.allWords.Clear();
			}
		}
		if (loadType == "predictive")
		{
			allPredictiveText.Clear();
		}
		// The card hand and saved rap lines and words are cleared only here, so [CARDSHAND],
		// [RAPLINE] and [RAPWORD] records read under any other loadType append to what those lists
		// already held.
		if (loadType == "gameplay")
		{
			myGameManager.myInventory.myCardHand.Clear();
			lastSavedRapLines.Clear();
			lastSavedRapWords.Clear();
		}
		if (loadType == "audio")
		{
			allAudioVolumes.Clear();
		}
		string path = Application.persistentDataPath + _forwardString + currLang + ".txt";
		// When the file is missing, only a message is printed and the tail below still runs, after
		// the collections for loadType have already been emptied.
		if (File.Exists(path))
		{
			using StreamReader streamReader = File.OpenText(path);
			string text;
			// Lines are processed in file order, so later records can override earlier ones; for
			// example, a second [QUALITY] line replaces the first.
			while ((text = streamReader.ReadLine()) != null)
			{
				// Only truly empty lines are skipped. A line of spaces, or any unrecognised tag,
				// falls through the switch with no default case and is ignored.
				if (text == "")
				{
					continue;
				}
				char[] separator = new char[1] { '/' };
				// No field can itself contain '/'. Each handler indexes its fields directly, so a
				// line with fewer fields than its handler reads raises IndexOutOfRangeException
				// and ends the whole load.
				string[] array = text.ToString().Split(separator);
				char[] separator2 = new char[1] { ',' };
				switch (array[0])
				{
				// The simple settings tags read one value from field 1; the string passed as the
				// second argument to the parse helpers is only a label handed to them.
				case "[QUALITY]":
					quality = myGameManager.IntTryParse(array[1], "QUALITY");
					break;
				case "[DRAWDISTANCE]":
					drawDistance = myGameManager.IntTryParse(array[1], "DRAWDISTANCE");
					break;
				case "[FOV]":
					FOVLevel = myGameManager.IntTryParse(array[1], "FOV");
					break;
				case "[HEADBOB]":
					headBob = myGameManager.BoolTryParse(array[1], "HEADBOB");
					break;
				case "[MAPROTATION]":
					mapRotation = myGameManager.BoolTryParse(array[1], "MINIMMAPROTATION");
					break;
				case "[SCREENSHAKE]":
					screenShake = myGameManager.BoolTryParse(array[1], "SCREENSHAKE");
					break;
				case "[INSTANTSNAP]":
					instantSnapRotate = myGameManager.BoolTryParse(array[1], "INSTASNAP");
					break;
				case "[BLUR]":
					enableBlurEffects = myGameManager.BoolTryParse(array[1], "BLUR");
					break;
				case "[MISCSOUNDS]":
					enableFoodSounds = myGameManager.BoolTryParse(array[1], "MISCSOUNDS");
					break;
				case "[RESOLUTION]":
					resolution = myGameManager.IntTryParse(array[1], "RESOLUTION");
					break;
				case "[CANVAS]":
					hideCanvas = myGameManager.BoolTryParse(array[1], "CANVAS");
					break;
				case "[FULLSCREEN]":
					fullscreen = myGameManager.BoolTryParse(array[1], "FULLSCREEN");
					break;
				case "[TURNBASED]":
					turnBased = myGameManager.BoolTryParse(array[1], "TURNBASED");
					break;
				case "[SUBTITLES]":
					subtitles = myGameManager.BoolTryParse(array[1], "SUBTITLES");
					break;
				case "[JOYSENSITIVITY]":
					joypadSensitivity = myGameManager.FloatTryParse(array[1], "JOYSENSITIVITY");
					break;
				case "[ENTERTOCOLLECT]":
					enterToCollect = myGameManager.BoolTryParse(array[1], "ENTERTOCOLLECT");
					break;
				case "[MINIMAP]":
					useMiniMap = myGameManager.BoolTryParse(array[1], "MINIMAP");
					break;
				case "[SPEECHVOLUME]":
					speechVolume = myGameManager.FloatTryParse(array[1], "SPEECHVOLUME");
					break;
				case "[AMBIENTVOLUME]":
					ambientVolume = myGameManager.FloatTryParse(array[1], "AMBIENTVOLUME");
					break;
				case "[MUSICVOLUME]":
					musicVolume = myGameManager.FloatTryParse(array[1], "MUSICVOLUME");
					break;
				case "[MINIMAPFADE]":
					minimapFade = myGameManager.FloatTryParse(array[1], "MINIMAPFADE");
					break;
				case "[COLOR]":
					colorProfile = myGameManager.IntTryParse(array[1], "COLOR");
					break;
				case "[CARDS]":
					cards = myGameManager.IntTryParse(array[1], "CARDS");
					break;
				case "[FINGERS]":
					fingerCount = myGameManager.IntTryParse(array[1], "FINGERS");
					break;
				case "[MOVESPEED]":
					importMoveSpeed = myGameManager.IntTryParse(array[1], "MOVESPEED");
					// Maps the stored integer to a speed multiplier: 0 gives 0.5, 50 gives 1.0 and
					// 100 gives 1.5.
					actualMoveSpeed = importMoveSpeed / 100f + 0.5f;
					break;
				case "[SPEECHON]":
					doesUseSpeech = myGameManager.BoolTryParse(array[1], "SPEECHON");
					break;
				case "[CREDITSEND]":
					isShowingEndCredits = myGameManager.BoolTryParse(array[1], "CREDITSEND");
					break;
				case "[SPEECHAUTO]":
					speechAutoMode = myGameManager.IntTryParse(array[1], "SPEECHAUTO");
					break;
				case "[LANGUAGE]":
					// While blockLangSwapping is set, a [LANGUAGE] record is read but leaves the
					// current language unchanged.
					if (!blockLangSwapping)
					{
						language = array[1];
					}
					break;
				case "[HINTS]":
					hints = myGameManager.BoolTryParse(array[1], "HINTS");
					break;
				case "[SKULLHINTS]":
					skullHints = myGameManager.BoolTryParse(array[1], "SKULLHINTS");
					break;
				case "[SKIPDIALOG]":
					skipDialog = myGameManager.BoolTryParse(array[1], "SKIPDIALOG");
					break;
				case "[TWITCH]":
					twitchOn = myGameManager.BoolTryParse(array[1], "TWITCH");
					// The Unity object truth test is false for a missing or destroyed component,
					// so the chat and IRC objects are toggled only when they exist.
					if (myGameManager.mySaveManager.myTwitchChat)
					{
						myGameManager.mySaveManager.myTwitchChat.gameObject.SetActive(twitchOn);
					}
					if (myGameManager.mySaveManager.myTwitchIRC)
					{
						myGameManager.mySaveManager.myTwitchIRC.gameObject.SetActive(twitchOn);
					}
					// When enabled, chat processing starts as part of this load. When disabled,
					// the Twitch UI is hidden, even when the chat components are absent.
					if (twitchOn)
					{
						if (myGameManager.mySaveManager.myTwitchChat)
						{
							myGameManager.mySaveManager.myTwitchChat.Process(_isActiveOnLoad: true);
						}
					}
					else
					{
						myGameManager.myTwitchUI.gameObject.SetActive(value: false);
					}
					break;
				case "[TWITCHVOTE]":
					twitchAutoVote = myGameManager.BoolTryParse(array[1], "TWITCHVOTE");
					break;
				case "[TWITCHSPEED]":
					twitchSpeed = myGameManager.FloatTryParse(array[1], "TWITCHSPEED");
					break;
				case "[TWITCHSAMEVOTE]":
					twitchSameVote = myGameManager.BoolTryParse(array[1], "TWITCHSAMEVOTE");
					break;
				case "[AUTOPLAYKEYBOARD]":
					autoStartKeyboard = myGameManager.BoolTryParse(array[1], "AUTOPLAYKEYBOARD");
					break;
				case "[AUTOPLAYJOYPAD]":
					autoStartJoypad = myGameManager.BoolTryParse(array[1], "AUTOPLAYJOYPAD");
					break;
				case "[BLOCKSPEECH]":
				{
					isSystemBlockingSpeech = myGameManager.BoolTryParse(array[1], "BLOCKSPEECH");
					// Only a true value sets the warning; a false value leaves any existing
					// warning message in place.
					if (isSystemBlockingSpeech)
					{
						myGameManager.myMenuManager.warningMessage = "WARNING: SPEECH DETECTION DISABLED!";
					}
					break;
				}
				case "[SKILL]":
					// The flag in field 2 is inverted into the follow-up argument: "0" gives
					// _doesFollowUp true and any other value gives false.
					if (myGameManager.IntTryParse(array[2], "SKILL") == 0)
					{
						AddLoadedSkill(array[1], _doesFollowUp: true);
					}
					else
					{
						AddLoadedSkill(array[1], _doesFollowUp: false);
					}
					break;
				case "[REVEALED]":
					AddRevealedChars(myGameManager.IntTryParse(array[1], "REVEALED"), array[2], array[3]);
					break;
				case "[PREFISH]":
				{
					// The four fish and bug cases share one pattern. They split field 1 on commas,
					// drop empty entries so trailing commas add nothing, and append to the
					// existing list. Each of them marks persistent food as loaded.
					string[] array11 = array[1].ToString().Split(separator2);
					string[] array12 = array11;
					foreach (string text6 in array12)
					{
						if (text6 != "")
						{
							allPreFish.Add(text6);
						}
					}
					hasLoadedPersistentFood = true;
					break;
				}
				case "[POSTFISH]":
				{
					string[] array9 = array[1].ToString().Split(separator2);
					string[] array10 = array9;
					foreach (string text5 in array10)
					{
						if (text5 != "")
						{
							allPostFish.Add(text5);
						}
					}
					hasLoadedPersistentFood = true;
					break;
				}
				case "[PREBUG]":
				{
					string[] array7 = array[1].ToString().Split(separator2);
					string[] array8 = array7;
					foreach (string text4 in array8)
					{
						if (text4 != "")
						{
							allPreBugs.Add(text4);
						}
					}
					hasLoadedPersistentFood = true;
					break;
				}
				case "[POSTBUG]":
				{
					string[] array5 = array[1].ToString().Split(separator2);
					string[] array6 = array5;
					foreach (string text3 in array6)
					{
						if (text3 != "")
						{
							allPostBugs.Add(text3);
						}
					}
					hasLoadedPersistentFood = true;
					break;
				}
				case "[PERSCRIPT]":
				{
					// The record must have exactly two comma parts, original and replacement;
					// otherwise nothing is renamed, though the persistent-food flag below is still
					// set.
					string[] array2 = array[1].ToString().Split(separator2);
					if (array2 != null && array2.Length == 2)
					{
						foreach (PersistentScriptTier allPersistentScriptTier in allPersistentScriptTiers)
						{
							foreach (PersistentScript persistentScript in allPersistentScriptTier.allPersistentScripts)
							{
								// Matching ignores case and covers every tier with no early exit,
								// so all scripts sharing that base name are renamed. A replacement
								// equal to the base name is skipped. For example, "Door,DoorAlt"
								// sets persistentScriptName to "dooralt".
								if (persistentScript.baseScriptName.ToLower() == array2[0].ToLower() && persistentScript.baseScriptName.ToLower() != array2[1].ToLower())
								{
									persistentScript.persistentScriptName = array2[1].ToLower();
								}
							}
						}
					}
					hasLoadedPersistentFood = true;
					break;
				}
				case "[SOULS]":
				{
					// The counter is first set to the saved value and then raised to startMinSouls
					// if lower, while lastSaveSoulCount keeps the unclamped value. For example, a
					// saved 2 with a minimum of 5 shows 5 but records 2.
					int num = myGameManager.IntTryParse(array[1], "SOULS");
					myGameManager.myManaContainer.myCount = num;
					myGameManager.myManaContainer.UpdateCounter();
					if (myGameManager.myManaContainer.myCount < myGameManager.startMinSouls)
					{
						myGameManager.myManaContainer.myCount = myGameManager.startMinSouls;
					}
					myGameManager.myManaContainer.UpdateCounter();
					myGameManager.canDieFromNoSouls = true;
					lastSaveSoulCount = num;
					break;
				}
				case "[SWEARJAR]":
				{
					int num2 = myGameManager.IntTryParse(array[1], "SWEARJAR");
					swearJarCount = num2;
					break;
				}
				case "[SFX]":
				{
					// Audio volume entries are appended one per record; the list is emptied only
					// by an "audio" load.
					AudioVolumes audioVolumes = new AudioVolumes();
					audioVolumes.audioName = array[1];
					audioVolumes.audioVolume = myGameManager.FloatTryParse(array[2], "SFX");
					allAudioVolumes.Add(audioVolumes);
					break;
				}
				case "[POOLPROPERTY]":
				{
					// A pool property needs five fields: name, which is lowercased, linear flag,
					// random-after-repeats flag and repeat count.
					AudioPoolProperties audioPoolProperties = new AudioPoolProperties();
					audioPoolProperties.poolName = array[1].ToLower();
					audioPoolProperties.isLinear = myGameManager.BoolTryParse(array[2], "LINEAR1");
					audioPoolProperties.makeRandomAfterRepeats = myGameManager.BoolTryParse(array[3], "LINEAR2");
					audioPoolProperties.repeatCount = myGameManager.IntTryParse(array[4], "LINEAR3");
					allAudioPoolProperties.Add(audioPoolProperties);
					break;
				}
				case "[CARDREV]":
					AddSavedCardLookup(array[1], myGameManager.BoolTryParse(array[2], "CARDREV02"));
					break;
				case "[INGREV]":
				{
					// The ingredient, quest and hint cases look up the named scroll and update
					// only the first item whose detection name matches exactly, with case
					// counting; an unmatched name changes nothing.
					foreach (Inventory.CollectableItem allCollectableItem in myGameManager.myInventory.ReturnInventoryScroll("ingredients").allCollectableItems)
					{
						if (allCollectableItem.collectableDetectionName == array[1])
						{
							allCollectableItem.hasCollected = myGameManager.BoolTryParse(array[2], "INGREV");
							allCollectableItem.ingredientCount = myGameManager.IntTryParse(array[3], "INGREV1");
							break;
						}
					}
					break;
				}
				case "[QUESTREV]":
				{
					foreach (Inventory.CollectableItem allCollectableItem2 in myGameManager.myInventory.ReturnInventoryScroll("quests").allCollectableItems)
					{
						if (allCollectableItem2.collectableDetectionName == array[1])
						{
							allCollectableItem2.hasCollected = myGameManager.BoolTryParse(array[2], "QUESTREV");
							allCollectableItem2.ingredientCount = myGameManager.IntTryParse(array[3], "QUESTREV1");
							break;
						}
					}
					break;
				}
				case "[HINTREV]":
				{
					foreach (Inventory.CollectableItem allCollectableItem3 in myGameManager.myInventory.ReturnInventoryScroll("hints").allCollectableItems)
					{
						if (allCollectableItem3.collectableDetectionName == array[1])
						{
							allCollectableItem3.hasCollected = myGameManager.BoolTryParse(array[2], "HINTREV");
							allCollectableItem3.ingredientCount = myGameManager.IntTryParse(array[3], "HINTREV1");
							break;
						}
					}
					break;
				}
				case "[POTIONREV]":
				{
					// Field 3 is split into single characters, so "abc" becomes "a", "b" and "c".
					// They are appended to the first matching potion's revealed letters without
					// clearing earlier ones.
					List<string> list = new List<string>();
					string text2 = array[3];
					for (int i = 0; i < text2.Length; i++)
					{
						char c = text2[i];
						list.Add(c.ToString());
					}
					foreach (Inventory.CollectableItem allCollectableItem4 in myGameManager.myInventory.ReturnInventoryScroll("potions").allCollectableItems)
					{
						if (allCollectableItem4.collectableDetectionName != array[1])
						{
							continue;
						}
						allCollectableItem4.hasCollected = myGameManager.BoolTryParse(array[2], "POTIONREV");
						foreach (string item in list)
						{
							allCollectableItem4.allRevealedPotionLetters.Add(item);
						}
						break;
					}
					break;
				}
				case "[BASENAME]":
				{
					// Field 1 is parsed again for every character HUD, and every HUD with that ID
					// gets the new name.
					foreach (CharacterHUD item2 in myGameManager.allCharacterUI)
					{
						if (item2.myID == myGameManager.IntTryParse(array[1], "BASENAME"))
						{
							item2.myName = array[2];
						}
					}
					break;
				}
				case "[TILE]":
				{
					// DeconstructLevelString runs before the duplicate check, so its result needs
					// at least three entries (name, x, y) even when the record only updates an
					// existing lookup.
					List<string> list2 = DeconstructLevelString(array[1]);
					bool flag = false;
					foreach (ExternalLevelLookup allExternalLevelLookup in allExternalLevelLookups)
					{
						if (allExternalLevelLookup.fullLevelString == array[1])
						{
							flag = true;
							allExternalLevelLookup.topTextOverride = array[2];
						}
					}
					// A known level string only has its top text replaced; its other overrides and
					// coordinates keep their earlier values.
					if (flag)
					{
						break;
					}
					ExternalLevelLookup externalLevelLookup = new ExternalLevelLookup();
					externalLevelLookup.fullLevelString = array[1];
					externalLevelLookup.levelName = list2[0];
					externalLevelLookup.xPos = myGameManager.IntTryParse(list2[1], "newext1");
					externalLevelLookup.yPos = myGameManager.IntTryParse(list2[2], "newext1");
					externalLevelLookup.topTextOverride = array[2];
					externalLevelLookup.activeOverride = RemovedNonUsed(array[3]);
					externalLevelLookup.enemyNameOverride = RemovedNonUsed(array[4]);
					externalLevelLookup.hiddenWordOverride = RemovedNonUsed(array[5]);
					allExternalLevelLookups.Add(externalLevelLookup);
					break;
				}
				case "[FISHING]":
					myGameManager.mySaveManager.doesHaveFishingRod = myGameManager.BoolTryParse(array[1], "FISHING");
					break;
				case "[BUGS]":
					myGameManager.mySaveManager.doesHaveBugCatcher = myGameManager.BoolTryParse(array[1], "BUGS");
					break;
				case "[POLICE]":
					myGameManager.mySaveManager.doesHavePoliceBook = myGameManager.BoolTryParse(array[1], "POLICE");
					break;
				case "[CARDGAME]":
					myGameManager.mySaveManager.doesHaveCardsUnlocked = myGameManager.BoolTryParse(array[1], "CARDGAME");
					break;
				case "[SOULSTONE]":
					isManaOrbVisible = myGameManager.BoolTryParse(array[1], "SOULSTONE");
					break;
				case "[COLLECTABLECONTAINER]":
					isCollectableIconVisible = myGameManager.BoolTryParse(array[1], "COLLECTABLECONTAINER");
					break;
				case "[BONUSCARDS]":
					bonusCards = myGameManager.IntTryParse(array[1], "BONUSCARDS");
					break;
				case "[COMPANION]":
					companionName = array[1];
					break;
				case "[PORTABLECAULDRON]":
					hasPortableCauldron = myGameManager.BoolTryParse(array[1], "PORTABLECAULDRON");
					break;
				case "[PARTYLEVEL]":
					myGameManager.partySkillLevel = myGameManager.IntTryParse(array[1], "PARTYSKILLLEVEL");
					break;
				case "[SAVEPOINT]":
				{
					SavePoint savePoint = new SavePoint();
					savePoint.xPos = myGameManager.IntTryParse(array[1], "SAVEPOINT01");
					savePoint.yPos = myGameManager.IntTryParse(array[2], "SAVEPOINT02");
					savePoint.lookDir = myGameManager.IntTryParse(array[3], "SAVEPOINT03");
					savePoint.levelName = array[4];
					savePoint.blockStartupScript = myGameManager.BoolTryParse(array[5], "SAVEPOINT03");
					// A record with a level name replaces all save points with this one. With an
					// empty level name, the existing save point is kept when hasSavePoint is
					// already true from earlier; otherwise the save state is reset to a first
					// load.
					if (savePoint.levelName != "")
					{
						allSavePoints.Clear();
						allSavePoints.Add(savePoint);
						currentSavePoint = savePoint;
						hasSavePoint = true;
						isFirstLoadSavePoint = false;
					}
					if (!hasSavePoint)
					{
						allSavePoints.Clear();
						currentSavePoint = null;
						hasSavePoint = false;
						isFirstLoadSavePoint = true;
					}
					break;
				}
				case "[MAPNODE]":
				{
					// The break leaves only the inner loop, so the first matching node on each
					// disc is updated rather than just the first one overall.
					foreach (OverworldDisc allDisc in myGameManager.myOverworld.allDiscs)
					{
						foreach (OverworldNode allLocationNode in allDisc.allLocationNodes)
						{
							if (allLocationNode.myBaseName == array[1])
							{
								allLocationNode.hasRevealed = myGameManager.BoolTryParse(array[2], "MAPNODE");
								allLocationNode.isHidden = myGameManager.BoolTryParse(array[3], "MAPHIDDEN");
								break;
							}
						}
					}
					break;
				}
				case "[CARDSHAND]":
				{
					// Every field after the tag is one card, and empty fields are skipped; for
					// example, "[CARDSHAND]/a/b//c" adds a, b and c.
					int num3 = 0;
					string[] array3 = array;
					string[] array4 = array3;
					foreach (string text7 in array4)
					{
						if (num3 > 0 && text7 != "")
						{
							myGameManager.myInventory.myCardHand.Add(text7);
						}
						num3++;
					}
					break;
				}
				case "[POOL]":
				{
					string[] array13 = array[3].ToString().Split(separator2);
					SpellManager.WordPool wordPool = new SpellManager.WordPool();
					wordPool.detectionString = array[1];
					// The audio override is blanked when the detection string in field 1 is the
					// literal "null"; otherwise field 2 is used. Field 3 with the comma-separated
					// words is still required.
					if (array[1] == "null")
					{
						wordPool.overridePoolAudioName = "";
					}
					else
					{
						wordPool.overridePoolAudioName = array[2];
					}
					string[] array14 = array13;
					foreach (string text8 in array14)
					{
						if (text8 != "")
						{
							wordPool.allWords.Add(text8);
						}
					}
					myGameManager.mySpellManager.allWordPools.Add(wordPool);
					break;
				}
				case "[NAMELIST]":
				{
					// Name lists hold the key in enemyName and the comma-separated values in
					// allEnemyNames, empty entries dropped. [FOOD] and [POTION] records also go
					// into allNameLists, with one value each plus a description.
					NameList nameList = new NameList();
					nameList.enemyName = array[1];
					string[] array15 = array[2].ToString().Split(separator2);
					string[] array16 = array15;
					foreach (string text9 in array16)
					{
						if (text9 != "")
						{
							nameList.allEnemyNames.Add(RemovedNonUsed(text9));
						}
					}
					allNameLists.Add(nameList);
					break;
				}
				case "[STARTPRED]":
				{
					string[] array17 = array[1].ToString().Split(separator2);
					string[] array18 = array17;
					foreach (string text10 in array18)
					{
						if (text10 != "")
						{
							allPredictiveTextStart.Add(text10);
						}
					}
					break;
				}
				case "[SPEECHLOOKUP]":
				{
					// Speech lookups keep their values with case unchanged, while chest words
					// below are lowercased.
					NameList nameList2 = new NameList();
					nameList2.enemyName = array[1];
					string[] array19 = array[2].ToString().Split(separator2);
					string[] array20 = array19;
					foreach (string text11 in array20)
					{
						if (text11 != "")
						{
							nameList2.allEnemyNames.Add(text11);
						}
					}
					allSpeechLists.Add(nameList2);
					break;
				}
				case "[CHEST]":
				{
					NameList nameList3 = new NameList();
					nameList3.enemyName = array[1];
					string[] array21 = array[2].ToString().Split(separator2);
					string[] array22 = array21;
					foreach (string text12 in array22)
					{
						if (text12 != "")
						{
							nameList3.allEnemyNames.Add(text12.ToLower());
						}
					}
					allChestWordLookup.Add(nameList3);
					break;
				}
				case "[FOOD]":
				{
					NameList nameList8 = new NameList();
					nameList8.enemyName = array[1].ToLower();
					nameList8.allEnemyNames.Add(RemovedNonUsed(array[2]));
					nameList8.description = array[3].ToLower();
					allNameLists.Add(nameList8);
					break;
				}
				case "[POTION]":
				{
					NameList nameList9 = new NameList();
					nameList9.enemyName = array[1].ToLower();
					nameList9.allEnemyNames.Add(array[2].ToLower());
					nameList9.description = array[3].ToLower();
					allNameLists.Add(nameList9);
					break;
				}
				case "[WARP]":
				{
					WarpList warpList = new WarpList();
					warpList.baseWarpName = array[1].ToLower();
					warpList.warpName = array[2].ToLower();
					warpList.locationText = array[3];
					warpList.locationHeaderText = array[4];
					warpList.warpDescriptionLong = array[5];
					allWarpLists.Add(warpList);
					break;
				}
				case "[QUESTHINT]":
				{
					// A quest or hint record needs ten fields, indices 0 to 9. The two cases
					// differ only in the fixed group name and the list they fill.
					QuestList questList = new QuestList();
					questList.groupName = "quests";
					questList.baseName = array[1];
					questList.displayName = array[2];
					questList.optionsCount = myGameManager.IntTryParse(array[3], "QUESTHINT");
					questList.optionalDesc = array[4];
					questList.optionalSubText = array[5];
					questList.prefabName = array[6];
					questList.flagCheck = array[7];
					questList.optionalScript = array[8];
					questList.optionalUIUseContext = array[9];
					allQuestLists.Add(questList);
					break;
				}
				case "[HINT]":
				{
					QuestList questList2 = new QuestList();
					questList2.groupName = "hints";
					questList2.baseName = array[1];
					questList2.displayName = array[2];
					questList2.optionsCount = myGameManager.IntTryParse(array[3], "NORMALHINT");
					questList2.optionalDesc = array[4];
					questList2.optionalSubText = array[5];
					questList2.prefabName = array[6];
					questList2.flagCheck = array[7];
					questList2.optionalScript = array[8];
					questList2.optionalUIUseContext = array[9];
					allHintLists.Add(questList2);
					break;
				}
				case "[BANNED]":
				{
					// Unlike most list cases, banned words are not filtered for empty entries, so
					// a trailing comma adds an empty string.
					string[] array23 = array[1].ToString().Split(separator2);
					string[] array24 = array23;
					foreach (string text13 in array24)
					{
						allBannedWords.Add(text13);
					}
					break;
				}
				case "[RESPONSE]":
				{
					string[] array25 = array[2].ToString().Split(separator2);
					// Words are added to every response group whose name matches field 1 ignoring
					// case, again without skipping empty entries.
					foreach (SpellManager.CryptMasterResponses allResponse in myGameManager.mySpellManager.allResponses)
					{
						if (!(allResponse.groupName.ToLower() == array[1].ToLower()))
						{
							continue;
						}
						string[] array26 = array25;
						foreach (string text14 in array26)
						{
							allResponse.allWords.Add(text14);
						}
					}
					break;
				}
				case "[TUMBLER]":
				{
					TumblerList tumblerList = new TumblerList();
					tumblerList.tumblerName = array[1];
					tumblerList.tumblerWord = array[2];
					tumblerList.allTumblerList = array[3];
					allTumblerLists.Add(tumblerList);
					break;
				}
				case "[SPELLLOOKUP]":
				{
					// Every spell whose name matches ignoring case gets the detection name,
					// description and flavor; the description and flavor are lowercased.
					foreach (SpellManager.SpellStats allSpell in myGameManager.mySpellManager.allSpells)
					{
						if (array[1].ToLower() == allSpell.spellName.ToLower())
						{
							allSpell.spellDetectionName = RemovedNonUsed(array[2]);
							allSpell.spellDescription = array[3].ToLower();
							allSpell.spellFlavor = array[4].ToLower();
						}
					}
					break;
				}
				case "[MONSTERCARDS]":
				{
					// Only cards already in savedCardLookup when this line is read are renamed; a
					// card name not yet present changes nothing.
					foreach (Inventory.CollectableItem item3 in savedCardLookup)
					{
						if (array[1].ToLower() == item3.collectableDetectionName.ToLower())
						{
							item3.collectableDisplayName = RemovedNonUsed(array[2]);
							item3.CollectableDescription = array[3].ToLower();
						}
					}
					break;
				}
				case "[AUDIOPOOL]":
				{
					string[] array27 = array[2].ToString().Split(separator2);
					AudioPool audioPool = new AudioPool();
					audioPool.audioName = array[1];
					string[] array28 = array27;
					foreach (string text15 in array28)
					{
						// Each comma-separated name is looked up ignoring case in speech audio
						// first and then in generic audio, so speech wins when both hold a clip
						// with that name. Names found in neither are silently left out of the
						// pool.
						bool flag2 = false;
						foreach (AudioClip speachAudio in allSpeachAudio)
						{
							if (speachAudio.name.ToLower() == text15.ToLower())
							{
								audioPool.allAudio.Add(speachAudio);
								flag2 = true;
								break;
							}
						}
						if (flag2)
						{
							continue;
						}
						foreach (AudioClip genericAudio in allGenericAudio)
						{
							if (genericAudio.name.ToLower() == text15.ToLower())
							{
								audioPool.allAudio.Add(genericAudio);
								break;
							}
						}
					}
					allAudioPools.Add(audioPool);
					break;
				}
				case "[SCRIPTWORDLOOKUP]":
				{
					WordLookup wordLookup = new WordLookup();
					wordLookup.ENGWord = array[1];
					// Script word lookups keep every comma part as a native word, including empty
					// ones, unlike the single-value lookups below.
					string[] array29 = array[2].ToString().Split(separator2);
					string[] array30 = array29;
					foreach (string text16 in array30)
					{
						wordLookup.allNativeWords.Add(text16);
					}
					allScriptWordLookup.Add(wordLookup);
					break;
				}
				case "[WORDLOOKUP]":
				{
					WordLookup item = new WordLookup
					{
						ENGWord = array[1],
						nativeWord = array[2]
					};
					allWordLookup.Add(item);
					break;
				}
				case "[QUOTELOOKUP]":
				{
					WordLookup item2 = new WordLookup
					{
						ENGWord = array[1],
						nativeWord = array[2]
					};
					allQuoteLookups.Add(item2);
					break;
				}
				case "[MENUOPTION]":
				{
					OptionsLookup optionsLookup = new OptionsLookup();
					optionsLookup.baseName = array[1];
					optionsLookup.description = array[2];
					string[] array31 = array[3].ToString().Split(separator2);
					string[] array32 = array31;
					foreach (string text17 in array32)
					{
						optionsLookup.allOptionsWords.Add(text17);
					}
					allOptionsLookup.Add(optionsLookup);
					break;
				}
				case "[TOOLTIPWORDLOOKUP]":
				{
					allWordTooltipLookup.Add(new WordLookup
					{
						ENGWord = array[1],
						nativeWord = array[2]
					});
					break;
				}
				case "[MINIJOYWORDLOOKUP]":
				{
					// This record goes into allWordTooltipLookup, the same list as
					// [TOOLTIPWORDLOOKUP].
					allWordTooltipLookup.Add(new WordLookup
					{
						ENGWord = array[1],
						nativeWord = array[2]
					});
					break;
				}
				case "[WORDSOUND]":
				{
					SpellManager.WordSounds wordSounds = new SpellManager.WordSounds();
					wordSounds.wordSoundName = array[1];
					wordSounds.wordSoundPool = array[2];
					wordSounds.wordSoundTextPool = array[3];
					wordSounds.optionalSpellEffect = array[4];
					myGameManager.mySpellManager.allWordSounds.Add(wordSounds);
					break;
				}
				case "[PREDBASE]":
				{
					// Each base phrase is added both to baselinePhrases and to noSkillPhrases.
					string[] array33 = array[1].ToString().Split(separator2);
					string[] array34 = array33;
					foreach (string text18 in array34)
					{
						if (text18 != "")
						{
							baselinePhrases.Add(text18);
							noSkillPhrases.Add(text18);
						}
					}
					break;
				}
				case "[PREDCHEST]":
				{
					string[] array35 = array[1].ToString().Split(separator2);
					string[] array36 = array35;
					foreach (string text19 in array36)
					{
						if (text19 != "")
						{
							lastUsedChestPhrases.Add(text19);
						}
					}
					break;
				}
				case "[PREDCONVERSATION]":
				{
					string[] array37 = array[1].ToString().Split(separator2);
					string[] array38 = array37;
					foreach (string text20 in array38)
					{
						if (text20 != "")
						{
							lastUsedConversationPhrases.Add(text20);
						}
					}
					break;
				}
				case "[SENTENCELOOKUP]":
				{
					allSentenceLookup.Add(new WordLookup
					{
						ENGWord = array[1],
						nativeWord = array[2]
					});
					break;
				}
				case "[NAMELOOKUP]":
				{
					allNameLookup.Add(new WordLookup
					{
						ENGWord = array[1],
						nativeWord = array[2]
					});
					break;
				}
				case "[RHYMINGLOOKUP]":
				{
					allRhymingLookup.Add(new WordLookup
					{
						ENGWord = array[1],
						nativeWord = array[2]
					});
					break;
				}
				case "[NODETAG]":
				{
					// A node tag needs six fields: map name, lowercased, integer x and y, the text
					// and a float scaler.
					MiniMapNodes miniMapNodes = new MiniMapNodes();
					miniMapNodes.mapName = array[1].ToLower();
					miniMapNodes.mapX = myGameManager.IntTryParse(array[2], "nodetag01");
					miniMapNodes.mapY = myGameManager.IntTryParse(array[3], "nodetag02");
					miniMapNodes.nodeText = array[4];
					miniMapNodes.scaler = myGameManager.FloatTryParse(array[5], "nodetag03");
					allMiniMapNodes.Add(miniMapNodes);
					break;
				}
				case "[WORLDTEXTLOOKUP]":
				{
					allWorldTextLookup.Add(new WordLookup
					{
						ENGWord = array[1],
						nativeWord = array[2]
					});
					break;
				}
				case "[PAYNTEXT]":
				{
					allPaynWordLookup.Add(new WordLookup
					{
						ENGWord = array[1],
						nativeWord = array[2]
					});
					break;
				}
				case "[CODELOOKUP]":
				{
					allCodeWordLoopup.Add(new WordLookup
					{
						ENGWord = array[1],
						nativeWord = array[2]
					});
					break;
				}
				case "[ALTSCRIPT]":
				{
					AltLanguageScript item4 = new AltLanguageScript
					{
						origScript = array[1],
						altScript = array[2]
					};
					allAltLanguageScripts.Add(item4);
					break;
				}
				case "[PREDICTIVE_ENT]":
					// Predictive entries are the only records cleared by a "predictive" load.
					allPredictiveText.Add(array[1]);
					break;
				case "[POINTER]":
				{
					isPointerOn = myGameManager.BoolTryParse(array[1], "POINTER");
					// The pointer setting is mirrored into the test bot's mouse flag whenever it
					// is read.
					myGameManager.myTestBot.useMouse = isPointerOn;
					break;
				}
				case "[TUTORIAL]":
				{
					bool tutorialOn = myGameManager.BoolTryParse(array[1], "TUTORIAL");
					this.tutorialOn = tutorialOn;
					break;
				}
				case "[TUTORIALCONTROL]":
				{
					bool tutorialControlOn = myGameManager.BoolTryParse(array[1], "TUTORIALCONTROL");
					this.tutorialControlOn = tutorialControlOn;
					break;
				}
				case "[RAPWORD]":
					lastSavedRapWords.Add(array[1]);
					break;
				case "[RAPLINE]":
					lastSavedRapLines.Add(array[1]);
					break;
				case "[RAPPER]":
					lastRapperName = array[1];
					break;
				}
			}
			// Close is also covered by the using declaration, which disposes the reader when this
			// block exits.
			streamReader.Close();
		}
		else
		{
			MonoBehaviour.print("ERROR: CANNOT FIND " + path);
		}
		// A normal language load marks the language loaded and rebuilds character and spell data
		// from the fresh lookups. A _isUni load instead writes the options back out and marks that
		// file loaded.
		if (!_isUni)
		{
			hasLoadedLang = true;
			ReloadCharacters();
			ReloadSpellData();
		}
		else
		{
			ExternallySaveOptions();
			hasUNILoaded = true;
		}
	}
}
