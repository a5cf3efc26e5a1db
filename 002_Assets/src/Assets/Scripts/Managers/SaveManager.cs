/*
 * Holds the rest of SaveManager's state: the serializable record types it keeps in lists, the
 * option, speech, load and gameplay fields, and the localized lookup lists. Many of these lists
 * come as an all list beside eng and spa lists. The class also clears Steam achievements and
 * records virtual-keyboard predictions. ReturnVKState classifies the current moment as base,
 * chest, conversation or combat, and RegisterVKPrediction files each new phrase into the matching
 * recent-phrase list.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Windows.Speech;
using Steamworks;

public partial class SaveManager : MonoBehaviour
{
	/// <summary>
	/// Acts only when the storefront name is "steam" (compared without case) and Steam accepts the
	/// stats request.
	/// </summary>
	public void ClearSteamAchievements()
	{
		if (storefrontName.ToLower() == "steam")
		{
			if (SteamUserStats.RequestCurrentStats())
			{
				foreach (Achievements achievement in allAchievements)
				{
					// The initialization check runs once per achievement. When Steam is not
					// initialized, every achievement is skipped, but StoreStats is still called.
					if (!SteamManager.Initialized)
					{
						continue;
					}
					SteamUserStats.ClearAchievement(achievement.achievementName);
					print("clearing achievement: " + achievement.achievementName);
				}
				SteamUserStats.StoreStats();
			}
		}
	}

	/// <summary>
	/// Pairs a Windows keyword recognizer with the word list it belongs to.
	/// </summary>
	[Serializable]
	public class SpeechChunks
	{
		public KeywordRecognizer myKeywordRecognizer;

		public List<string> allWords = new List<string>();
	}

	/// <summary>
	/// This class has no [Serializable] attribute, so Unity will not show or save its fields in the
	/// inspector.
	/// </summary>
	public class SpeechModifiedWord
	{
		public string baseWord;

		public string modifiedWord;
	}

	[Serializable]
	public class DynamicCheck
	{
		public List<string> checkFlags = new List<string>();

		public List<string> activationScript = new List<string>();
	}

	[Serializable]
	public class CheckData
	{
		public List<string> allCheckData = new List<string>();
		public List<CryptmasterScript> allTriggerScripts = new List<CryptmasterScript>();
		public List<string> eventSteps = new List<string>();
	}

	/// <summary>
	/// A flag defined in the inspector. ActivateFlag and ModifyInternalFlags find it by flagName
	/// without case.
	/// </summary>
	[Serializable]
	public class SaveFlag
	{
		[Header("Flag Details")]
		public string flagName;
		public List<string> associatedFlagPools;
		public List<string> associatedManualActivations;
		public List<string> flagCheckToModify;

		[Header("Flag Values")]
		public float storedVal;
		public bool storedBool;
		public string storedString;
		public bool hasTriggered;
		public bool isActive;

		[Header("Optional Values")]
		public bool forceUpdate;
		public bool doesRepeat;
		public bool onlyDetectsIngame;
		public bool onlyDetectsOnTalking;
		public bool onlyDetectsOnItem;

		/// <summary>
		/// The Range attribute limits only the inspector slider; code can still assign any value.
		/// </summary>
		[Range(0.1f, 100f)]
		public float chanceOfSpawning;

		public bool isDelayTriggered;

		[Range(0.1f, 100f)]
		public float delayRunTime;
		public string optionalEncounterName;
		public string actualTypedWord;
		public string actualSpell;
		public string enemyName;
		public string itemName;
		public string NPCName;
		public bool addValEverySecond;

		/// <summary>
		/// doesResetOnMenu selects the flag for ResetAll and resetsOnWarp for WarpReset. Both
		/// resets copy isActiveOnReset into isActive.
		/// </summary>
		[Header("Save Details")]
		public bool doesResetOnMenu;
		public bool isActiveOnReset;
		public bool resetsOnWarp;

		public List<CheckData> allChecks = new List<CheckData>();
	}

	/// <summary>
	/// CreateSavePoint treats two points as the same when levelName, xPos and yPos match.
	/// </summary>
	[Serializable]
	public class SavePoint
	{
		public int xPos;
		public int yPos;
		public string levelName;
		public int lookDir;
		public bool blockStartupScript;
	}

	/// <summary>
	/// A flag of name plus three values. In the external flag file the fields appear in the order
	/// name, bool, value, string, separated by '/'.
	/// </summary>
	[Serializable]
	public class SmplFlag
	{
		public string storedName;
		public bool storedBool;
		public float storedVal;
		public string storedString;
	}

	[Serializable]
	public class ExternalLevelLookup
	{
		public string fullLevelString;
		public string levelName;
		public int xPos;
		public int yPos;
		public string activeOverride;
		public string topTextOverride;
		public string hiddenWordOverride;
		public string enemyNameOverride;

		public List<string> worldWordOverride = new List<string>();
	}

	[Serializable]
	public class AltLanguageScript
	{
		public string origScript;
		public string altScript;
	}

	/// <summary>
	/// mapName is stored lowercased. The counts start at the world manager's spawn maximums and
	/// UpdateFoodSupply keeps them at 0 or above.
	/// </summary>
	[Serializable]
	public class FoodSupply
	{
		public string mapName;
		public int currentFoodCount;
		public int currentFishCount;
	}

	[Serializable]
	public class AudioPool
	{
		public string audioName;
		public List<AudioClip> allAudio = new List<AudioClip>();
	}

	/// <summary>
	/// ENGWord is the key ReturnLookup matches. nativeWord is what it returns, and allNativeWords
	/// holds the alternatives the "scriptword" reverse lookup accepts.
	/// </summary>
	[Serializable]
	public class WordLookup
	{
		public string ENGWord;
		public string nativeWord;
		public List<string> allNativeWords = new List<string>();
	}

	[Serializable]
	public class OptionsLookup
	{
		public string baseName;
		public string description;
		public List<string> allOptionsWords = new List<string>();
	}

	[Serializable]
	public class AudioVolumes
	{
		public string audioName;
		public float audioVolume;
	}

	[Serializable]
	public class AudioPoolProperties
	{
		public string poolName;
		public bool isLinear;
		public bool makeRandomAfterRepeats;
		public int repeatCount;
		public int currentRepeatCount;
		public int currentLinearState;
	}

	[Serializable]
	public class NameList
	{
		public string enemyName;
		public string description;
		public List<string> allEnemyNames = new List<string>();
	}

	[Serializable]
	public class WarpList
	{
		public string baseWarpName;
		public string warpName;
		public string locationText;
		public string locationHeaderText;
		public string warpDescriptionLong;
	}

	[Serializable]
	public class QuestList
	{
		public string baseName;
		public string groupName;
		public string displayName;
		public int optionsCount;
		public string optionalDesc;
		public string optionalSubText;
		public string prefabName;
		public string flagCheck;
		public string optionalScript;
		public string optionalUIUseContext;
	}

	[Serializable]
	public class SymbolList
	{
		public string EngSymbol;
		public Sprite symbolSprite;
	}

	[Serializable]
	public class TumblerList
	{
		public string tumblerName;
		public string tumblerWord;
		public string allTumblerList;
	}

	[Serializable]
	public class ExternalWeb
	{
		public string websiteBaseName;
		public string websiteURL;
	}

	[Serializable]
	public class MiniMapNodes
	{
		public string mapName;
		public int mapX;
		public int mapY;
		public float scaler;
		public string nodeText;
	}

	[Serializable]
	public class PersistentScriptTier
	{
		public string tierName;

		public List<PersistentScript> allPersistentScripts = new List<PersistentScript>();
	}

	[Serializable]
	public class PersistentScript
	{
		public string baseScriptName;
		public string persistentScriptName;
	}

	/// <summary>
	/// achievementName is the identifier passed to Steam when achievements are cleared.
	/// </summary>
	[Serializable]
	public class Achievements
	{
		public string achievementName;
		public string PS4_ID;
		public string PS5_ID;
		public string xbox_ID;
		public bool hasUnlocked;
	}

	[Serializable]
	public class RiddleCheck
	{
		public string riddleScriptName;
		public int numberOfTimesRun;
	}

	public GameManager myGameManager;
	public TwitchChat myTwitchChat;
	public TwitchIRC myTwitchIRC;
	public DictationRecognizer dictationRecognizer;

	[Header("Options")]
	public string language = "ENG";
	public int quality;
	public int drawDistance;
	public int resolution;
	public int xRes;
	public int yRes;
	public bool fullscreen;
	public int FOVLevel;
	/// <summary>
	/// Derived from FOVLevel in SetOptions, in steps of 6 from 0 to 24.
	/// </summary>
	public float FOVLevelActual;
	public int colorProfile;
	public int cards;
	public int fingerCount;
	public float speechVolume;
	public float ambientVolume;
	public float musicVolume;
	public float minimapFade;
	public float joypadSensitivity;
	public float importMoveSpeed;
	public float actualMoveSpeed;
	/// <summary>
	/// Set by SetOptions as the move-speed slider value divided by 10.
	/// </summary>
	public float rotationalSpeed;
	/// <summary>
	/// Set to 9999999 when instant snap is on, otherwise 1.0.
	/// </summary>
	public float instantRotateSpeed;
	public bool subtitles;
	public bool hints;
	public bool skullHints;
	public bool turnBased;
	public bool predictive;
	public bool headBob;
	public bool screenShake;
	public bool mapRotation;
	public bool instantSnapRotate;
	public bool enableBlurEffects;
	public bool enableFoodSounds;
	public bool hideCanvas;
	public bool useMiniMap;
	public bool minimapToggle;
	public bool enterToCollect;
	public bool skipDialog;
	public bool tutorialOn;
	public bool tutorialControlOn;
	public bool isPointerOn;
	public bool autoStartKeyboard;
	public bool autoStartJoypad;
	public bool isShowingEndCredits;
	public bool twitchOn;
	public string twitchOAuth = "";
	public string twitchRoom = "";
	public float twitchSpeed;
	public bool twitchSameVote;
	public bool twitchAutoVote;

	[Header("Speech")]
	public bool doesUseSpeech;
	public bool requiresSpeechButton;
	public bool autoSpeechWorld;
	public bool autoSpeechCombat;
	public bool autoSpeechTalk;
	public bool doesSystemSupportSpeech;
	public bool isSystemBlockingSpeech;
	public bool isDictationActive;
	public bool isHighlightingEar;
	public string prevBaseSpeechGuess = "";
	public string prevPrelimSpeechGuess = "";
	public float startCurrTimeBegin;
	public float speechLastEndTime;
	public float speechCurrTime;
	public float speechBarScaler;

	[Header("Load State")]
	public bool isFirstLoad;
	public bool isFirstLoadSavePoint;
	public bool canLoadGameplay;
	public bool hasLoadedGameplay;
	public bool hasLoadedLang;
	public bool hasUNILoaded;
	public bool hasLoadedPersistentFood;
	public bool blockLangSwapping;
	public bool blockVRLoad;
	public bool doesUseVR;
	public bool currentlySaving;
	public bool isClearingInProgress;
	public bool hasCreatedTwitchController;
	public bool hasDisplayedCredits;
	/// <summary>
	/// The slot number is appended to the external flags file name, so each slot has its own file.
	/// </summary>
	public int currSaveFileID;
	/// <summary>
	/// Compared without case against "steam" before any Steam call.
	/// </summary>
	public string storefrontName = "";
	public string currentGameModeName = "";
	public int editorTileDisplayGroup;
	public int editorWallDisplayGroup;

	[Header("Gameplay State")]
	public SavePoint currentSavePoint;
	public bool hasSavePoint;
	public int ingameTime = 100;
	public int activeSoulCount;
	public int lastSaveSoulCount;
	/// <summary>
	/// Grows only by the souls actually paid, which can be less than the amount asked for.
	/// </summary>
	public int swearJarCount;
	public int swearJarMinShow;
	public int bonusCards;
	public string companionName = "";
	public bool doesHaveFishingRod;
	public bool doesHaveBugCatcher;
	public bool doesHavePoliceBook;
	public bool doesHaveCardsUnlocked;
	public bool hasPortableCauldron;
	public bool isManaOrbVisible;
	public bool isCollectableIconVisible;
	public bool doesAutoLootAll;
	public string lastRapperName = "";
	public List<string> lastSavedRapLines = new List<string>();
	public List<string> lastSavedRapWords = new List<string>();
	public ExternalLevelLookup defaultExternalLookup;

	[Header("Audio")]
	public AudioClip noClipFound;
	public List<VoiceProfile> allVoiceProfiles = new List<VoiceProfile>();
	/// <summary>
	/// ReturnSpeachAudio searches this list before allGenericAudio. ReloadSpellData reads
	/// allPlayerSpeachAudio.
	/// </summary>
	public List<AudioClip> allSpeachAudio = new List<AudioClip>();
	public List<AudioClip> engSpeachAudio = new List<AudioClip>();
	public List<AudioClip> spaSpeachAudio = new List<AudioClip>();
	public List<AudioClip> allGenericAudio = new List<AudioClip>();
	public List<AudioClip> engGenericAudio = new List<AudioClip>();
	public List<AudioClip> spaGenericAudio = new List<AudioClip>();
	public List<AudioClip> allPlayerSpeachAudio = new List<AudioClip>();
	public List<AudioClip> engPlayerSpeachAudio = new List<AudioClip>();
	public List<AudioClip> spaPlayerSpeachAudio = new List<AudioClip>();

	public List<string> langExtentions = new List<string>();

	public List<string> blockedKeywords = new List<string>();

	protected string word = "null";

	[Header("Internal Flags")]
	public List<SaveFlag> allFlags = new List<SaveFlag>();

	[Header("External Flags")]
	public List<SmplFlag> allExternalFlags = new List<SmplFlag>();

	[Header("Script Flags")]
	public List<SmplFlag> allScriptFlags = new List<SmplFlag>();

	[Header("Save Points")]
	public List<SavePoint> allSavePoints = new List<SavePoint>();

	[Header("Word Lookup (Editor)")]
	public List<WordLookup> allWordLookup = new List<WordLookup>();

	public List<WordLookup> engWordLookup = new List<WordLookup>();

	public List<WordLookup> spaWordLookup = new List<WordLookup>();

	public List<WordLookup> allSentenceLookup = new List<WordLookup>();

	public List<WordLookup> engSentenceLookup = new List<WordLookup>();

	public List<WordLookup> spaSentenceLookup = new List<WordLookup>();

	public List<WordLookup> allNameLookup = new List<WordLookup>();

	public List<WordLookup> engNameLookup = new List<WordLookup>();

	public List<WordLookup> spaNameLookup = new List<WordLookup>();

	public List<WordLookup> allWordTooltipLookup = new List<WordLookup>();

	public List<WordLookup> engWordTooltipLookup = new List<WordLookup>();

	public List<WordLookup> spaWordTooltipLookup = new List<WordLookup>();

	/// <summary>
	/// Used only by the "scriptword" reverse lookup, which checks each entry's allNativeWords.
	/// </summary>
	public List<WordLookup> allScriptWordLookup = new List<WordLookup>();

	public List<WordLookup> allWorldTextLookup = new List<WordLookup>();

	public List<WordLookup> engWorldTextLookup = new List<WordLookup>();

	public List<WordLookup> spaWorldTextLookup = new List<WordLookup>();

	public List<WordLookup> allCodeWordLoopup = new List<WordLookup>();

	public List<WordLookup> allPaynWordLookup = new List<WordLookup>();

	public List<WordLookup> allRhymingLookup = new List<WordLookup>();

	public List<WordLookup> allQuoteLookups = new List<WordLookup>();

	public List<WordLookup> engQuoteLookups = new List<WordLookup>();

	public List<WordLookup> spaQuoteLookups = new List<WordLookup>();

	public List<ExternalLevelLookup> allExternalLevelLookups = new List<ExternalLevelLookup>();

	public List<ExternalLevelLookup> spaExternalLevelLookups = new List<ExternalLevelLookup>();

	public List<OptionsLookup> allOptionsLookup = new List<OptionsLookup>();

	public List<OptionsLookup> engOptionsLookup = new List<OptionsLookup>();

	public List<OptionsLookup> spaOptionsLookup = new List<OptionsLookup>();

	public List<string> engMonstersCards = new List<string>();

	public List<string> spaMonstersCards = new List<string>();

	[Header("Alternate Language Scripts")]
	public List<AltLanguageScript> allAltLanguageScripts = new List<AltLanguageScript>();

	[Header("Persistent Food")]
	public List<FoodSupply> allFoodSupply = new List<FoodSupply>();

	public List<string> allPreFish = new List<string>();

	public List<string> allPostFish = new List<string>();

	public List<string> allPreBugs = new List<string>();

	public List<string> allPostBugs = new List<string>();

	[Header("Persistent")]
	public List<string> allBannedWords = new List<string>();

	public List<Inventory.CollectableItem> savedCardLookup = new List<Inventory.CollectableItem>();

	[Header("Persistent Audio")]
	public List<AudioPool> allAudioPools = new List<AudioPool>();

	public List<AudioPool> engAudioPools = new List<AudioPool>();

	public List<AudioPool> spaAudioPools = new List<AudioPool>();

	/// <summary>
	/// Set by SetOptions and used directly as the SPEECHAUTO option's selected index.
	/// </summary>
	public int speechAutoMode = 1;

	[Header("Portrait Raw Imgs")]
	public List<RenderTexture> allRTs = new List<RenderTexture>();

	public List<RenderTexture> allStaticRTs = new List<RenderTexture>();

	[Header("Predictive Text")]
	public List<string> allPredictiveSkills = new List<string>();

	public List<string> allPredictiveText = new List<string>();

	public List<string> allPredictiveTextStart = new List<string>();

	public List<string> engPredictiveTextStart = new List<string>();

	public List<string> spaPredictiveTextStart = new List<string>();

	[Header("Audio Volumes")]
	public List<AudioVolumes> allAudioVolumes = new List<AudioVolumes>();

	public List<AudioVolumes> engAudioVolumes = new List<AudioVolumes>();

	public List<AudioVolumes> spaAudioVolumes = new List<AudioVolumes>();

	[Header("Audio Pool Properties")]
	public List<AudioPoolProperties> allAudioPoolProperties = new List<AudioPoolProperties>();

	public List<AudioPoolProperties> engAudioPoolProperties = new List<AudioPoolProperties>();

	public List<AudioPoolProperties> spaAudioPoolProperties = new List<AudioPoolProperties>();

	[Header("Name Lists")]
	public List<NameList> allNameLists = new List<NameList>();

	public List<NameList> engNameLists = new List<NameList>();

	public List<NameList> spaNameLists = new List<NameList>();

	public List<NameList> allChestWordLookup = new List<NameList>();

	public List<NameList> engChestWordLookup = new List<NameList>();

	public List<NameList> spaChestWordLookup = new List<NameList>();

	public List<NameList> allSpeechLists = new List<NameList>();

	public List<NameList> engSpeechLists = new List<NameList>();

	public List<NameList> spaSpeechLists = new List<NameList>();

	[Header("Warp/Hint/Quest Lists")]
	public List<WarpList> allWarpLists = new List<WarpList>();

	public List<WarpList> engWarpLists = new List<WarpList>();

	public List<WarpList> spaWarpLists = new List<WarpList>();

	public List<QuestList> allHintLists = new List<QuestList>();

	public List<QuestList> engHintLists = new List<QuestList>();

	public List<QuestList> spaHintLists = new List<QuestList>();

	public List<QuestList> allQuestLists = new List<QuestList>();

	public List<QuestList> engQuestLists = new List<QuestList>();

	public List<QuestList> spaQuestLists = new List<QuestList>();

	[Header("Symbol List")]
	public List<SymbolList> allSymbolLists = new List<SymbolList>();

	[Header("Tumbler List")]
	public List<TumblerList> allTumblerLists = new List<TumblerList>();

	public List<TumblerList> engTumblerLists = new List<TumblerList>();

	public List<TumblerList> spaTumblerLists = new List<TumblerList>();

	[Header("External Websites")]
	public List<ExternalWeb> allExtexternalWebsites = new List<ExternalWeb>();

	[Header("MiniMapNodes Websites")]
	public List<MiniMapNodes> allMiniMapNodes = new List<MiniMapNodes>();

	public List<MiniMapNodes> engMiniMapNodes = new List<MiniMapNodes>();

	public List<MiniMapNodes> spaMiniMapNodes = new List<MiniMapNodes>();

	[Header("Persistent Chests")]
	public List<PersistentScriptTier> allPersistentScriptTiers = new List<PersistentScriptTier>();

	[Header("Achievements")]
	public List<Achievements> allAchievements = new List<Achievements>();

	[Header("Riddle Hint Checks")]
	public List<RiddleCheck> allRiddleChecks = new List<RiddleCheck>();

	[Header("VirtualJoypad Predictions")]
	public List<string> baselinePhrases = new List<string>();

	public List<string> engBaselinePhrases = new List<string>();

	public List<string> spaBaselinePhrases = new List<string>();

	public List<string> lastUsedSkills = new List<string>();

	public List<string> engLastUsedSkills = new List<string>();

	public List<string> spaLastUsedSkills = new List<string>();

	public List<string> lastUsedChestPhrases = new List<string>();

	public List<string> engLastUsedChestPhrases = new List<string>();

	public List<string> spaLastUsedChestPhrases = new List<string>();

	public List<string> lastUsedConversationPhrases = new List<string>();

	public List<string> engLastUsedConversationPhrases = new List<string>();

	public List<string> spaLastUsedConversationPhrases = new List<string>();

	public List<string> noSkillPhrases = new List<string>();

	public List<string> engNoSkillPhrases = new List<string>();

	public List<string> spaNoSkillPhrases = new List<string>();

	/// <summary>
	/// Adds the skill as given, at most once, unless IsSkillMemory reports its raw name as a memory
	/// skill.
	/// </summary>
	public void AddVKPredictiveSkill(string _skillName)
	{
		string text = myGameManager.mySpellManager.ReturnRawSkillName(_skillName.ToLower(), true);
		if (!myGameManager.mySpellManager.IsSkillMemory(text) && !lastUsedSkills.Contains(_skillName))
		{
			lastUsedSkills.Add(_skillName);
		}
	}

	/// <summary>
	/// Returns "base" unless the game and Cryptmaster exist. A running script gives "chest" when it
	/// spawns an item, otherwise "conversation". A loaded enemy is checked last and overrides both
	/// with "combat".
	/// </summary>
	public string ReturnVKState()
	{
		string result = "base";
		if ((bool)myGameManager && (bool)myGameManager.myCryptMaster)
		{
			if (myGameManager.myCryptMaster.isCryptmasterRunningOrAttemptingToRun() && (bool)myGameManager.myCryptMaster.currentCryptScript)
			{
				if (myGameManager.myCryptMaster.currentCryptScript.doesSpawnItem)
				{
					result = "chest";
				}
				else
				{
					result = "conversation";
				}
			}
			if ((bool)myGameManager.currentlyLoadedEnemy)
			{
				result = "combat";
			}
		}
		return result;
	}

	/// <summary>
	/// Each state has its own recent-phrase list, and a phrase is added only if it is not already
	/// there.
	/// </summary>
	public void RegisterVKPrediction(string _prediction)
	{
		string text = ReturnVKState();
		print("registering prediction: " + text + "  prediction:  " + _prediction);
		if (text == "base" && !baselinePhrases.Contains(_prediction))
		{
			baselinePhrases.Add(_prediction);
		}
		if (text == "chest" && !lastUsedChestPhrases.Contains(_prediction))
		{
			lastUsedChestPhrases.Add(_prediction);
		}
		if (text == "conversation" && !lastUsedConversationPhrases.Contains(_prediction))
		{
			lastUsedConversationPhrases.Add(_prediction);
		}
		// In combat, only known predictive skills that are not memory skills are recorded, into
		// lastUsedSkills.
		if (text == "combat" && allPredictiveSkills.Contains(_prediction))
		{
			string text2 = myGameManager.mySpellManager.ReturnRawSkillName(_prediction.ToLower(), true);
			if (!myGameManager.mySpellManager.IsSkillMemory(text2) && !lastUsedSkills.Contains(_prediction))
			{
				lastUsedSkills.Add(_prediction);
			}
		}
	}
}
