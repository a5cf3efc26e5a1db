/*
 * Turns strings into spawned letter objects and keeps them in step with typing: AddWorldText,
 * SpawnUISpellText and the Generate methods instantiate letters and file them into the lists
 * below, which later methods recolour, move and destroy. UpdatePrediction and UpdateAZText
 * renumber typed and predicted letters and place the caret, while UpdateWorldWords,
 * UpdateActiveWords and UpdateMurderLine mark matching prefixes. Update lerps caret, scroll and
 * spell-letter visuals every frame, with SlowLoop choosing jitter targets each second. Loot and
 * level-up choices spawn in StartHover or SkillLevelup and resolve in coroutines that release
 * myGameManager's block flags after fixed delays.
 */
using System.Collections;
using System.Collections.Generic;
using HighlightingSystem;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Linq;
using Random = UnityEngine.Random;
using UnityEngine.SceneManagement;

public class TextManager : MonoBehaviour
{
	public List<TextWord> allWords = new List<TextWord>();
	public List<TextWord> allSavableWords = new List<TextWord>();
	/// <summary>
	/// Enemy murder-word letters appended by GenerateEnemyName, one per character.
	/// UpdateMurderLine, RevealMurderWord and ResetPredictionLine walk them in order, so list order
	/// is the word's letter order.
	/// </summary>
	public List<SpellLetter> allMurderWords = new List<SpellLetter>();
	/// <summary>
	/// Same role for the letters from GenerateSynsMurderWord; UpdateMurderLine fills them with the
	/// typed text from index 0, just as it does allMurderWords.
	/// </summary>
	public List<SpellLetter> allSynMurderWords = new List<SpellLetter>();

	public GameManager myGameManager;
	/// <summary>
	/// Letters showing the current completion. UpdatePrediction destroys and respawns the whole
	/// list on every call, and UpdateAZText hides the leading ones that the typed letters already
	/// cover.
	/// </summary>
	[Header("AnimatedLetters")]
	public List<AnimatedLetter> allAnimatedPredictiveLetters = new List<AnimatedLetter>();
	/// <summary>
	/// Rebuilt by SetWorldText from the food letters of the wall the player faces;
	/// HideAllWordText(true) acts on this list only.
	/// </summary>
	public List<AnimatedLetter> allStandingAnimatedWorldLetters = new List<AnimatedLetter>();
	/// <summary>
	/// Letters the player has typed, in typing order, added by SpawnUISpellText when not
	/// predictive. Its Count drives caret placement, which HUD spell letters Update lifts, and
	/// which predictive letters are hidden.
	/// </summary>
	public List<AnimatedLetter> allAnimatedWorldLetters = new List<AnimatedLetter>();
	public List<AnimatedLetter> allShakerLetters = new List<AnimatedLetter>();
	/// <summary>
	/// Current loot or level-up letter choices. StartHover and SkillLevelup destroy and refill the
	/// list, and DelayedLevelUp and ClearLootingDelayed empty it once a choice resolves.
	/// </summary>
	public List<AnimatedLetter> allLootLetters = new List<AnimatedLetter>();
	/// <summary>
	/// Every letter AddWorldText spawns, whatever its type, so several other lists hold subsets of
	/// it. ClearAllWorldText destroys them all, and UpdateAZText scans the list for world-word
	/// letters.
	/// </summary>
	public List<AnimatedLetter> allWorldText = new List<AnimatedLetter>();
	public List<AnimatedLetter> allMiniGameText = new List<AnimatedLetter>();
	public List<AnimatedLetter> tempFoodList = new List<AnimatedLetter>();
	public List<AnimatedLetter> npcNameList = new List<AnimatedLetter>();
	public List<AnimatedLetter> allLocationText = new List<AnimatedLetter>();
	public GameObject worldTextContainer;
	/// <summary>
	/// Multiplier on the caret's target scale in Update: 1 normally, 2 for 0.2 seconds after
	/// PulseCarat.
	/// </summary>
	public float textCaratPulser = 1;
	[Header("Variables")]
	public string savedFullString;
	public float textSpacer;
	public GameObject blitText;
	public float spacer;
	public float characterMaxLine;
	public Vector2 basePos;
	public bool isCombatLooting;
	/// <summary>
	/// Multiplies dangerLetterScale when Update lerps the danger letter container's scale.
	/// </summary>
	public float dangerLetterMulit;
	[Header("SpellLetters")]
	public Vector3 spellLetterRot;
	/// <summary>
	/// Random jitter target set by SlowLoop every second; spellLetterAddRotLerp eases toward it at
	/// rate Time.deltaTime and is added to spellLetterRot.
	/// </summary>
	public Vector3 spellLetterAddRot;
	public Vector3 spellLetterAddRotLerp;
	public Material worldTextMat;
	public Material worldTextHighlightMat;
	public Material worldTextSelectedMat;
	public Material worldTextEmptyMat;
	public Material worldTextUnselectedMat;
	public Material worldActiveWordMat;
	public Material worldTextUnselectedMatItalics;
	public Material worldActiveWordMatItalics;
	public Material confirmedTextMatItalics;
	public Material predictiveMat;
	public Material unconfirmedTextMat;
	public Material confirmedTextMat;
	public GameObject worldWordBackingPrefab;
	public GameObject miniGameTextContainer;
	[Header("FoodATOZ")]
	public GameObject AtoZPrefab;
	public GameObject atozContainer;
	[Header("TopText")]
	public bool blockTopContainer;
	public bool tempBlockTopContainer;
	public ManaContainer miniManaContainer;
	public int currentCost;
	public GameObject topTextBacking;
	public GameObject topTextLeftBone;
	public GameObject topTextRightBone;
	public GameObject topTextLeftSubBone;
	public GameObject topTextRightSubBone;
	/// <summary>
	/// Resting local positions of the scroll's sub-bones, captured in Start. SlowLoop sets the Targ
	/// fields within 0.1 of them on each axis, and Update drifts the bones toward those targets.
	/// </summary>
	Vector3 leftSubBoneBasePos;
	Vector3 rightSubBoneBasePos;
	Vector3 leftSubBoneBasePosTarg;
	Vector3 rightSubBoneBasePosTarg;
	/// <summary>
	/// Target half-width of the scroll backing, set by SetWorldText; Update forces it to 42 in
	/// middle-text mode and clamps it to 24..35 otherwise.
	/// </summary>
	float backingWidthTarg;
	public float topTextBackingOffset;
	public float topTextBackingHeight;
	public bool isScrollOpen;
	public bool isScrollDisplaying;
	public bool topTextBackingActive;
	public Vector3 topTextDisabledOffset;
	public GameObject dangerLetterContainer;
	public float dangerLetterScale;
	/// <summary>
	/// Describe the last map script run; CheckAutoScriptReload reads them, with X and Y of -1
	/// meaning no coordinate was given.
	/// </summary>
	public bool lastScriptDoesRefreshScriptAtEnd;
	public int lastScriptX;
	public int lastScriptY;
	public string lastMapScriptName;
	[Header("Visible Banned Words")]
	public GameObject bannedWordContainer;
	public string dynamicBanString;
	public GameObject BannedOutline;
	[Header("Location Text")]
	public string currMapLoc;
	public TextMeshProUGUI locationText;
	[Header("SubText")]
	public AnimatedLetter worldAnimatedLetterMount;
	public AnimatedLetter worldAnimatedLetterMountEnd;
	public TextMeshPro topText;
	public TextMeshPro bottomText;
	public TextMeshPro middleText;
	/// <summary>
	/// Pools for ReturnAtoAZTargeted, ReturnAtoZVowel and ReturnAtoAZNonImportant. Each must hold
	/// at least one entry, because on an empty list the random index 0 is out of range.
	/// </summary>
	public List<string> allTargetedReturnLetters = new List<string>();
	public List<string> allNonImportantLetters = new List<string>();
	public List<string> allVowelLetters = new List<string>();
	public bool usingMiddleText = false;
	public int frontCounter;
	public int backCounter;
	public bool isAddingText;
	public float addCounter;

	[Header("New Location Text")]
	public GameObject newLocationTextContainer;
	public TextMeshPro locationTextHeader;
	public bool isLocationOn;
	public bool isLocationHeaderLarge;
	[Header("Looting/Leveling")]
	public GameObject lootTextContainer;
	public MenuScrollController myLootScroll;

	[Header("Predictive Text")]
	public string currentPrediction;
	public string basePrediction;

	[Header("Memory Prompt")]
	public bool isMemoryActive;
	public GameObject memoryContainer;
	public TextMeshPro memoryText;

	/// <summary>
	/// inputTextScaleMulti feeds the caret scale in Update and each typed letter's
	/// additionalSpellScaler; inputTextSpaceMulti scales the 0.075 spacing used for typed letters
	/// and the caret.
	/// </summary>
	[Header("Input Text Scale")]
	public float inputTextScaleMulti;
	public float inputTextSpaceMulti;
	public float inputTextSpacerOffsetY;
	/// <summary>
	/// Names ReturnRespawnName picks from when no name list entry fits the group and length; must
	/// not be empty.
	/// </summary>
	[Header("Input Text Scale")]
	public List<string> allFallbackNames = new List<string>();

	private void Start()
	{
		// Cache the sub-bones' resting positions before SlowLoop uses them to build jitter
		// targets. SlowLoop first runs one second later, then every second.
		leftSubBoneBasePos = topTextLeftSubBone.transform.localPosition;
		rightSubBoneBasePos = topTextRightSubBone.transform.localPosition;
		InvokeRepeating("SlowLoop", 1f,1f);
		// Parks the scroll backing far above the view; Update later eases it to
		// topTextDisabledOffset.y or to a mount-relative spot.
		topTextBacking.transform.position = new Vector3(0f, 9999f, 0f);
	}
	void SlowLoop()
	{
		// Picks new random targets once a second, and Update eases toward them slowly (rate 1 for
		// rotation, 0.5 for bones), so the scroll and spell text drift rather than jump. Example:
		// a bone resting at (1,2,0) gets a target between (0.9,1.9,-0.1) and (1.1,2.1,0.1).
		spellLetterAddRot = new Vector3(Random.Range(-3f, 3f),Random.Range(-2f, 2f),Random.Range(-1f, 1f));
		leftSubBoneBasePosTarg = leftSubBoneBasePos + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) / 10f;
		rightSubBoneBasePosTarg = rightSubBoneBasePos + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) / 10f;
	}
	public void PulseDangerLetter()
	{
		StartCoroutine(DelayedPulseDanger());
	}
	IEnumerator DelayedPulseDanger()
	{
		// Update eases the container toward dangerLetterScale times dangerLetterMulit, so setting
		// 8 and then 4 after 0.2 seconds gives a short swell; overlapping pulses each restore 4 on
		// their own timer.
		dangerLetterScale = 8;
		yield return new WaitForSeconds(0.2f);
		dangerLetterScale = 4f;
	}
	public string ReturnRespawnName(string _respawnGroup, int _levelLength)
    {
		// Gathers every name from the save manager's lists whose enemyName matches the group
		// ignoring case and whose length is from one shorter to two longer than _levelLength. For
		// _levelLength 5 that admits lengths 4 through 7. Names from several matching lists are
		// pooled together.
		_respawnGroup = _respawnGroup.ToLower();
		string retString = "";
		List<string> allPotentialActualEnemies = new List<string>();
		
		foreach (SaveManager.NameList potentialEnemyList in myGameManager.mySaveManager.allNameLists)
        {
	        if (potentialEnemyList.enemyName.ToLower() == _respawnGroup.ToLower())
	        {
		        foreach (string potentialEnemyName in potentialEnemyList.allEnemyNames)
		        {
			        if (potentialEnemyName.Length >= _levelLength - 1 && potentialEnemyName.Length <= _levelLength + 2)
			        {
				        allPotentialActualEnemies.Add(potentialEnemyName);
			        }
		        }
	        }
        }
		// Either pool gets a uniform pick; Random.Range with int bounds excludes the upper bound,
		// so every index from 0 to Count-1 can come up.
		if(allPotentialActualEnemies.Count <= 0)
        {
			retString = allFallbackNames[Random.Range(0,allFallbackNames.Count)];
        }
        else
        {
			retString = allPotentialActualEnemies[Random.Range(0, allPotentialActualEnemies.Count)];
        }
		string retStringWithSubstituteArticle = "";
        foreach (char letter in retString)
        {
	        if (letter.ToString() == "?")
	        {
		        retStringWithSubstituteArticle += "/a/";
	        }
	        else
	        {
		        retStringWithSubstituteArticle += letter.ToString();
	        }
        }
		return retString;
    }
	public void ResetPredictionLine()
    {
		// Blanks the guess text on murder, item and movement letters alike, leaving their base
		// text and reveal state untouched.
		foreach(SpellLetter predictiveLetter in allMurderWords)
        {
			predictiveLetter.myGuessText.text = "";
        }
		foreach (SpellLetter predictiveLetter in myGameManager.allItemLetters)
		{
			predictiveLetter.myGuessText.text = "";
		}
		foreach (SpellLetter predictiveLetter in myGameManager.allMovementLetters)
		{
			predictiveLetter.myGuessText.text = "";
		}
	}
	
	public void CheckAutoScriptReload()
    {
		// Needs both a game manager and a loaded level file; without them neither the reload nor
		// the reset of lastMapScriptName happens.
		if (myGameManager && myGameManager.currentLevelFile)
		{
			// this won't break the game if we didn't pass in an x and y (both at -1)!
			if (lastScriptX>=0 && lastScriptY>=0 && lastMapScriptName == myGameManager.currentLevelFile.levelName && lastScriptDoesRefreshScriptAtEnd)
			{
				print("WARNING: auto refreshing script via script header!");
				// Resets only the first active map piece found at the stored coordinate; null
				// entries are skipped.
				foreach (MapPiece alteredMapPiece in myGameManager.myWorldManager.allActiveMapPieces)
				{
					if (alteredMapPiece && alteredMapPiece.xPos == lastScriptX && alteredMapPiece.yPos == lastScriptY)
					{
						alteredMapPiece.Reset();
						break;
					}
				}
			}
			else
			{
				// Any failed condition, including a different level or the refresh flag being off,
				// clears the stored script name, so later calls cannot match until a new script
				// sets it again.
				lastMapScriptName = "";
			}
		}
	}
	public void UpdateSpeechPrediction(string _currText, bool _isTwitch, bool _doesPlayAudio)
    {
		// Converts recognised speech into typed input. Each heard character is mapped through the
		// lookup table: first to an entry whose actualChar matches it ignoring case, otherwise to
		// the first entry that lists it among its replacement strings. Characters matching neither
		// are dropped. For input "Ab!" where only a and b have entries, actualEnteredText becomes
		// "ab".
		bool hasSpeechEntry = false;
		string actualEnteredText = "";
		string extraText = _currText;
		foreach(char heardChar in _currText)
        {
			string lowerChar = heardChar.ToString().ToLower();
			bool hasFoundChar = false;
			foreach (SpellManager.AZLookup azl in myGameManager.mySpellManager.allAZLookup)
			{

				if (lowerChar == azl.actualChar.ToLower() && lowerChar != null && azl != null)
				{
					hasSpeechEntry = true;
					hasFoundChar = true;
					actualEnteredText += azl.actualChar.ToLower() ;
					break;
				}
			}
			if(!hasFoundChar)
            {
				
				string prunedChar = heardChar.ToString().ToLower();
				foreach (SpellManager.AZLookup azl in myGameManager.mySpellManager.allAZLookup)
				{
					foreach(string replacementString in azl.allReplacementStrings)
                    {
						// The break only leaves the replacement list, so the !hasFoundChar guard
						// is what stops later lookup entries from appending a second character.
						if (replacementString.ToLower() == prunedChar.ToLower() && !hasFoundChar)
						{
							hasSpeechEntry = true;
							hasFoundChar = true;
							actualEnteredText += azl.actualChar.ToLower();
							break;
						}
					}
					
				}
			}
		}

		// The current spell entry is broken and replaced only when at least one character mapped;
		// speech with nothing usable leaves the typed state alone.
		if (hasSpeechEntry)
        {
			myGameManager.BreakSpellText(false);
			myGameManager.FalseEnterSpell(0f,_doesPlayAudio);
			// Clearing the caret block lets UpdateCarat show the caret again right away.
			myGameManager.caratBlockTimer = 0f;
			
			extraText = actualEnteredText;
			// Feeds the converted characters one by one through EnterKey as if typed; the
			// coroutine then refreshes the letter display with the whole string.
			foreach (char heardChar in extraText)
			{
				string lowerChar = heardChar.ToString().ToLower();
				foreach (SpellManager.AZLookup azl in myGameManager.mySpellManager.allAZLookup)
				{
					if (lowerChar == azl.actualChar.ToLower() && lowerChar != null && azl != null)
					{
						myGameManager.EnterKey(lowerChar, true);
						break;
					}
				}
			}




			StartCoroutine(DelayedSpeechEnter(actualEnteredText,_isTwitch));
        }
    }
	public void BreakSpellEntryText(float _breakDelayed)
    {
		// Leaves spell mode and discards the typed characters. FalseEnterSpell gets the caller's
		// delay with audio on, whereas UpdateSpeechPrediction passes zero delay and its own audio
		// flag.
		myGameManager.isInSpellMode = false;
		myGameManager.BreakSpellText(false);
		myGameManager.allTypedSpellChars.Clear();
		myGameManager.FalseEnterSpell(_breakDelayed,true);
		myGameManager.blockSpellStart = -1f;
    }
	IEnumerator DelayedSpeechEnter(string _currText, bool _isTwitch)
    {
		print("entering speech text: " + _currText);
		// Empty text skips the display refresh entirely.
		if(_currText != "")
        {
			UpdateAZText(_currText, false, false, 0);
			yield return new WaitForSeconds(0.1f);
		}
	}
	public void UpdatePrediction(string _currText)
    {
		// Picks a completion for the typed text. Outside crypt-master mode the predictive skills
		// list is searched first, inside it the predictive text list; when the first search finds
		// nothing, the other list is tried. With crypt-master mode on and "fi" typed, a hit in
		// allPredictiveText wins over any skill starting with "fi".
		bool hasSkillPrediction = false;
		string actualPrediction = "";
        if (!myGameManager.myCryptMaster.isCryptMasterActivated)
        {
            hasSkillPrediction = false;
			string potentialPredictiveSpellConversion = CheckPredictionList(myGameManager.mySaveManager.allPredictiveSkills, _currText);
			actualPrediction = potentialPredictiveSpellConversion;

		}
		else
        {
			hasSkillPrediction = true;
			string potentialText = CheckPredictionList(myGameManager.mySaveManager.allPredictiveText, _currText);
			actualPrediction = potentialText;
		}

		if(actualPrediction == "")
        {
			if(hasSkillPrediction)
				actualPrediction = CheckPredictionList(myGameManager.mySaveManager.allPredictiveSkills, _currText);
			else
				actualPrediction = CheckPredictionList(myGameManager.mySaveManager.allPredictiveText, _currText);
		}

		// Copies the GameObjects out first, so the list is already empty when Destroy is issued.
		List<GameObject> allLetters = new List<GameObject>();
		foreach(AnimatedLetter currLetter in allAnimatedPredictiveLetters)
        {
			allLetters.Add(currLetter.gameObject);
        }
		allAnimatedPredictiveLetters.Clear();
		foreach(GameObject currLetter in allLetters)
        {
			Destroy(currLetter.gameObject);
        }


		// Spawns the whole predicted word, typed prefix included, with one letter per character
		// that has a lookup entry; UpdateAZText later hides the prefix letters behind the typed
		// ones. An empty prediction leaves no predictive letters.
		foreach(char c in actualPrediction)
        {
			string lowerChar = c.ToString().ToLower();
			foreach(SpellManager.AZLookup azl in myGameManager.mySpellManager.allAZLookup)
            {
				if(lowerChar == azl.actualChar.ToLower() && lowerChar != null && azl != null)
				{
					SpawnUISpellText(lowerChar, azl,true,_currText);
					break;
				}
			}
        }
		// Both fields are stored after spawning, so UpdateAZText sees the new prediction on its
		// next call.
		basePrediction = _currText;
		currentPrediction = actualPrediction;
    }
	public void UpdateWorldWords(string _fullstring)
    {

		// Highlights the typed prefix on the first potential fish only. All its letters go to the
		// unselected material, then letters from the start turn confirmed while each matches the
		// typed character ignoring case. With fish letters B,A,S,S and "bat" typed, B and A
		// confirm and the walk stops at S.
		if (myGameManager.myMiniGameManager.allPotentialFish.Count > 0)
        {
			int storedCount = 0;
			if (myGameManager.myMiniGameManager.allPotentialFish[0])
            {
				foreach (AnimatedLetter myAnimatedLetter in myGameManager.myMiniGameManager.allPotentialFish[0].allAnimatedLetters)
				{
					myAnimatedLetter.myRend.sharedMaterial = worldTextUnselectedMat;
				}

				foreach (AnimatedLetter myAnimatedLetter in myGameManager.myMiniGameManager.allPotentialFish[0].allAnimatedLetters)
				{
					// Typed text shorter than the word ends the walk; the remaining letters stay
					// unselected.
					if (storedCount >= _fullstring.Length)
						break;

					if (_fullstring[storedCount].ToString().ToUpper() == myAnimatedLetter.storedChar.ToUpper())
					{
						myAnimatedLetter.myRend.sharedMaterial = confirmedTextMat;
						storedCount += 1;
					}
					else
						break;
				}
			}
		}

		// Each text node on the faced wall is matched on its own from typed index 0, so the same
		// prefix can light several nodes.
		if (myGameManager.potentialMapWall != null && myGameManager.potentialMapWall.myBugContainer)
        {
			
			foreach (BugCollectionContainer.WallTextNodes myTextNode in myGameManager.potentialMapWall.myBugContainer.allWallNodes)
			{
				int storedCount = 0;
				foreach (AnimatedLetter myAnimatedLetter in myTextNode.allAnimatedLetters)
				{
					myAnimatedLetter.myRend.sharedMaterial = worldTextUnselectedMat;
				}

				foreach (AnimatedLetter myAnimatedLetter in myTextNode.allAnimatedLetters)
				{
					if (storedCount >= _fullstring.Length)
						break;

					if (_fullstring[storedCount].ToString().ToUpper() == myAnimatedLetter.storedChar.ToUpper())
					{
						myAnimatedLetter.myRend.sharedMaterial = confirmedTextMat;
						storedCount += 1;
					}
					else
						break;
				}
			}
		}
	}


	public void SetupVisibleBannedWords(string _BanList)
    {
		// Snapshots the previous letters and empties the list before AddWorldText refills it, so
		// the layout loop below places only letters from this call.
		List<GameObject> allVisibleFood = new List<GameObject>();
		foreach (AnimatedLetter currLetter in allVisibleBannedLetters)
		{
			if (currLetter)
				allVisibleFood.Add(currLetter.gameObject);
		}
		allVisibleBannedLetters.Clear();


		// The keyword banlist, in any case, is replaced by dynamicBanString.
		if(_BanList.ToLower() == "banlist")
        {
			_BanList = dynamicBanString;
        }
		AddWorldText(_BanList, null, "bannedWord", null, null, null, null, Vector3.zero, null, null);

		// Lays the letters in a row centred on the container, 0.17 apart: offset = i*0.17 -
		// n*0.17/2 + 0.085. For four letters that gives -0.255, -0.085, 0.085 and 0.255.
		int selectCount = 0;
		float writeSpeed = 0.17f;
		foreach (AnimatedLetter currLetter in allVisibleBannedLetters)
		{
			Transform currTrans = currLetter.transform;
			currTrans.parent = bannedWordContainer.transform;
			currTrans.position = bannedWordContainer.transform.position + new Vector3(selectCount * writeSpeed - allVisibleBannedLetters.Count * writeSpeed / 2f + writeSpeed / 2f, 0f, 0f);
			selectCount++;
		}
		BannedOutline.SetActive(true);
	}
	public void UnloadBannedLetters()
	{
		// Only hides the outline; the banned letters are not destroyed here.
		BannedOutline.SetActive(false);
	}
	

	public void UpdateActiveWords(string _fullstring)
    {
		// Same prefix walk as UpdateWorldWords, applied to the current map piece's active-word
		// letters: all reset to the active material at scale 1, and matched leading letters switch
		// to confirmed and grow to 1.2. Pieces without active-word letters are left alone.
		if (myGameManager.myCurrentMapPiece && myGameManager.myCurrentMapPiece.allAnimatedActiveWordLetters.Count > 0)
        {
			int storedCount = 0;
			
			foreach (AnimatedLetter myAnimatedLetter in myGameManager.myCurrentMapPiece.allAnimatedActiveWordLetters)
			{
				myAnimatedLetter.myRend.sharedMaterial = worldActiveWordMat;
				myAnimatedLetter.baseScale = Vector3.one * 1f;
			}

			foreach (AnimatedLetter myAnimatedLetter in myGameManager.myCurrentMapPiece.allAnimatedActiveWordLetters)
			{ 
				if (storedCount >= _fullstring.Length)
					return;

				if (_fullstring[storedCount].ToString().ToUpper() == myAnimatedLetter.storedChar.ToUpper())
				{
					myAnimatedLetter.myRend.sharedMaterial = confirmedTextMat;
					myAnimatedLetter.baseScale = Vector3.one * 1.2f;
					storedCount += 1;
				}
				else
					break;
			}
		}
	}
	string CheckPredictionList(List<string> _checkList, string _currText)
    {
		// Returns the first entry, in list order, that starts with _currText, compared character
		// by character and case-sensitively; entries shorter than the text are skipped. With
		// ["fire","fireball"], "fir" gives "fire" and "fireb" gives "fireball". Empty text never
		// sets isValid, so it returns "" rather than the first entry.
		string retString = "";
		foreach(string currSpell in _checkList)
        {
			bool isValid = false;
			if(_currText.Length <= currSpell.Length)
            {
				for(int i = 0; i < _currText.Length;i++)
                {
					if (_currText[i] == currSpell[i])
						isValid = true;
					else
					{
						isValid = false;
						break;
					}
                }
            }
			if(isValid)
            {
				retString = currSpell;
				break;
            }
        }
		
		return retString;
    }
	void Update()
	{
		
		// Caret scale target: x = textEntryScaler/2 + 0.85 + inputTextScaleMulti/3, y and z = 1 +
		// inputTextScaleMulti, all times textCaratPulser. With scaler 0 and multiplier 0 that is
		// (0.85,1,1), doubled during a pulse; the lerp at rate 15 eases toward it.
		myGameManager.textEntrySpacer.transform.localScale = Vector3.Lerp(myGameManager.textEntrySpacer.transform.localScale, new Vector3(1f * (myGameManager.textEntryScaler / 2f ) + 0.85f + (inputTextScaleMulti) / 3f, 1f + (inputTextScaleMulti), 1f + (inputTextScaleMulti)) * textCaratPulser, Time.deltaTime * 15f);


		// During combat the caret is re-placed every frame from the typed letter count, so it
		// follows the letters even between UpdateAZText calls.
		if (myGameManager.currentlyLoadedEnemy)
		{
			UpdateCarat(myGameManager.myTextManager.allAnimatedWorldLetters.Count, 0.075f);
		}

		dangerLetterContainer.transform.localScale = Vector3.Lerp(dangerLetterContainer.transform.localScale, Vector3.one * dangerLetterScale * dangerLetterMulit, Time.deltaTime * 15f);


		// The memory prompt slides between y 0 when shown and y 10 when hidden, at depth 22.
		if (isMemoryActive)
        {
			memoryContainer.transform.position = Vector3.Lerp(memoryContainer.transform.position, new Vector3(0f,0f,22f), Time.deltaTime * 11f);
		}
		else
        {
			memoryContainer.transform.position = Vector3.Lerp(memoryContainer.transform.position, new Vector3(0f, 10f, 22f), Time.deltaTime * 11f);
		}


		// The header's alpha eases at rate Time.deltaTime toward opaque or clear, so
		// DelayedShowLocation's flag gives a slow fade rather than a cut.
		if (isLocationOn)
        {
			locationTextHeader.color = Color.Lerp(locationTextHeader.color, new Color(1f, 1f, 1f, 1f), Time.deltaTime);
		}
        else
        {
			locationTextHeader.color = Color.Lerp(locationTextHeader.color, new Color(1f, 1f, 1f, 0f), Time.deltaTime);
		}


		// Open and displayed scroll: the bones spread to x = ±(backingWidthTarg*4 + 2), e.g. ±122
		// for width 30, and drop to y = -24 * topTextBackingHeight, which is 0 or -2.4 for the two
		// heights used. Text fades in at rate 4.
		if (isScrollOpen && isScrollDisplaying)
		{
			if (usingMiddleText)
				backingWidthTarg = 42f;
			else
            {
				// Widths outside middle-text mode are clamped to 24..35, so short texts still get
				// a minimum scroll and long ones are capped.
				if (backingWidthTarg < 24)
					backingWidthTarg = 24;
				if (backingWidthTarg > 35)
					backingWidthTarg = 35;
			}
				
			bottomText.color = Color.Lerp(bottomText.color, new Color(0.9f, 0.9f, 0.9f, 1f), Time.deltaTime * 4f);
			topText.color = Color.Lerp(topText.color, new Color(0.9f, 0.9f, 0.9f, 1f), Time.deltaTime * 4f);
			topTextLeftBone.transform.localPosition = Vector3.Lerp(topTextLeftBone.transform.localPosition, new Vector3(backingWidthTarg * 4f + 2f, topTextBackingHeight + topTextBackingHeight * -25f, 0f), Time.deltaTime * 11f);
			topTextRightBone.transform.localPosition = Vector3.Lerp(topTextRightBone.transform.localPosition, new Vector3(-backingWidthTarg * 4f - 2f, topTextBackingHeight + topTextBackingHeight * -25f, 0f), Time.deltaTime * 11f);

			topTextLeftSubBone.transform.localPosition = Vector3.Lerp(topTextLeftSubBone.transform.localPosition, leftSubBoneBasePosTarg, Time.deltaTime * 0.5f);
			topTextRightSubBone.transform.localPosition = Vector3.Lerp(topTextRightSubBone.transform.localPosition, rightSubBoneBasePosTarg, Time.deltaTime * 0.5f);
		}
		else
		{
			bottomText.color = Color.Lerp(bottomText.color, new Color(0.9f, 0.9f, 0.9f, 0f), Time.deltaTime * 4f);
			topText.color = Color.Lerp(topText.color, new Color(0.9f, 0.9f, 0.9f, 0f), Time.deltaTime * 4f);
			// Closed scroll: the text fades out and the backing slides vertically to
			// topTextDisabledOffset.y, keeping its x and z.
			topTextBacking.transform.position = Vector3.Lerp(topTextBacking.transform.position, new Vector3(topTextBacking.transform.position.x, topTextDisabledOffset.y, topTextBacking.transform.position.z), Time.deltaTime * 22f);
		}
		if (allAnimatedWorldLetters.Count > 0)
            spellLetterRot = Vector3.Lerp(spellLetterRot, new Vector3(0, 0,0), Time.deltaTime * 6);
        else
		{
			spellLetterRot = Vector3.Lerp(spellLetterRot, new Vector3(4, 0,0), Time.deltaTime * 6);
		}

		spellLetterAddRotLerp = Vector3.Lerp(spellLetterAddRotLerp, spellLetterAddRot, Time.deltaTime * 1);
		Quaternion myRot = Quaternion.Euler(spellLetterRot + spellLetterAddRotLerp);

		// For every HUD, the first spell container's letters are split at the typed count: the
		// first N rise to y 1 and the rest sit at y -2, both shifted by the HUD's filledOffsetVar.
		// With 3 typed and 5 letters, indices 0 to 2 rise. All take the shared jittered rotation.
		int totalIndex = 0;
		foreach (CharacterHUD charHUD in myGameManager.allCharacterUI)
        {
			totalIndex = 0;
			foreach (SpellLetter currSpell in charHUD.allSpellContainers[0].allSpellLetters)
			{
				if (totalIndex >= allAnimatedWorldLetters.Count)
					currSpell.transform.localPosition = new Vector3(currSpell.transform.localPosition.x, -2f + charHUD.filledOffsetVar, currSpell.transform.localPosition.z);
				else
					currSpell.transform.localPosition = new Vector3(currSpell.transform.localPosition.x, 1f + charHUD.filledOffsetVar, currSpell.transform.localPosition.z);

				currSpell.myGuessText.transform.rotation = myRot;
				currSpell.myText.transform.rotation = myRot;
				totalIndex += 1;
			}
		}


		// Item letters follow the same split while chest item guessing runs, without any HUD
		// offset.
		if(myGameManager.myCryptMaster.isCryptMasterActivated && myGameManager.myCryptMaster.isChestItemGuessingActive && myGameManager.allItemLetters.Count > 0)
        {
			totalIndex = 0;
			foreach (SpellLetter currSpellLetter in myGameManager.allItemLetters)
			{
				if (totalIndex >= allAnimatedWorldLetters.Count)
					currSpellLetter.transform.localPosition = new Vector3(currSpellLetter.transform.localPosition.x, -2f, currSpellLetter.transform.localPosition.z);
				else
					currSpellLetter.transform.localPosition = new Vector3(currSpellLetter.transform.localPosition.x, 1, currSpellLetter.transform.localPosition.z);
				currSpellLetter.myGuessText.transform.rotation = myRot;
				currSpellLetter.myText.transform.rotation = myRot;
				totalIndex += 1;
			}
		}

		// World text faces the camera by copying its pitch and roll and negating its yaw.
		myGameManager.myTextManager.worldTextContainer.transform.rotation = Quaternion.Euler(myGameManager.myCameraObj.transform.eulerAngles.x, -myGameManager.myCameraObj.transform.eulerAngles.y, myGameManager.myCameraObj.transform.eulerAngles.z);

		// Runs last so mount-based placement uses this frame's scroll state.
		UpdateActiveWordsIngame();
	}
	public void ResetTopText()
    {
		// Clears the three flags that keep the scroll and backing shown; Update and
		// UpdateActiveWordsIngame then ease them away.
		usingMiddleText = false;
		isScrollDisplaying = false;
		topTextBackingActive = false;
	}
	void UpdateActiveWordsIngame()
    {
		
		// Middle-text mode pins the backing at (0,11,45) with no rotation and returns early, so
		// none of the mount-following below applies while it is on.
		middleText.gameObject.SetActive(usingMiddleText);
		if (usingMiddleText)
        {
			
			topText.transform.localScale = Vector3.Lerp(topText.transform.localScale, Vector3.one * 1f, Time.deltaTime * 25f);
			topTextBacking.transform.localScale = Vector3.Lerp(topTextBacking.transform.localScale, Vector3.one, Time.deltaTime * 12f);
			topTextBackingActive = true;
			topTextBacking.transform.position = new Vector3(0f, 11f, 45f);
			topTextBacking.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
			topTextLeftBone.transform.localScale = new Vector3(1f, 1f + topTextBackingHeight, 1f) * 41f;
			topTextRightBone.transform.localScale = new Vector3(1f, 1f + topTextBackingHeight, 1f) * 41f;
			return;
		}

		// The top text appears only while the first active-word letter is both world-visible and
		// updating; otherwise it collapses to zero at once rather than easing.
		if (worldAnimatedLetterMount)
		{
			if (worldAnimatedLetterMount.isWorldVisible && worldAnimatedLetterMount.isUpdating)
			{
				topText.transform.localScale = Vector3.Lerp(topText.transform.localScale, Vector3.one * 1f, Time.deltaTime * 25f);
				topTextBacking.transform.localScale = Vector3.Lerp(topTextBacking.transform.localScale, Vector3.one, Time.deltaTime * 12f);
				topTextBackingActive = true;

			}
			else
			{
				topText.transform.localScale = Vector3.zero;
				topTextBackingActive = false;
			}
		}
		else
        {
			topTextBackingActive = false;
			topText.transform.localScale = Vector3.zero;
		}
		// The end letter drives the bottom text and the mini mana counter, which sits 2 right and
		// 1.4 up from it in both branches and only changes scale between 1.3 and 0.
		if (worldAnimatedLetterMountEnd)
		{
			if (worldAnimatedLetterMountEnd.isWorldVisible)
			{
				bottomText.transform.localScale = Vector3.Lerp(bottomText.transform.localScale, Vector3.one * 1f, Time.deltaTime * 10f);
				miniManaContainer.transform.position = worldAnimatedLetterMountEnd.transform.position + new Vector3(2f, 1.4f, 0f);
				miniManaContainer.transform.localScale = Vector3.Lerp(miniManaContainer.transform.localScale, Vector3.one * 1.3f, Time.deltaTime * 10f);

			}
			else
			{
				bottomText.transform.localScale = Vector3.Lerp(bottomText.transform.localScale, Vector3.one * 0f, Time.deltaTime * 10f);
				miniManaContainer.transform.position = worldAnimatedLetterMountEnd.transform.position + new Vector3(2f, 1.4f, 0f);
				miniManaContainer.transform.localScale = Vector3.Lerp(miniManaContainer.transform.localScale, Vector3.zero, Time.deltaTime * 10f);
			}
			// A non-empty first world word pushes the texts apart: top text goes to the mount
			// midpoint plus 1.3 - (-1)/3, about 1.63, instead of 1.3, bottom text to -2.2 instead
			// of -1.2, and the bones grow 10% taller.
			float worldWordOffset = 0;
			topTextBackingHeight = 0f;
			if (myGameManager.myCurrentMapPiece && myGameManager.myCurrentMapPiece.allWorldWords.Count > 0 && myGameManager.myCurrentMapPiece.allWorldWords[0] != "")
            {
				worldWordOffset = -1f;
				topTextBackingHeight = 0.1f;
			}
			

			// Uses the start mount without its own check, so whatever sets
			// worldAnimatedLetterMountEnd also has to set worldAnimatedLetterMount; SetWorldText
			// assigns both in the same loop.
			topText.transform.position = (worldAnimatedLetterMount.transform.position + worldAnimatedLetterMountEnd.transform.position) / 2f + new Vector3(0f, 1.3f - worldWordOffset / 3f, 0f);
			topText.transform.rotation = worldAnimatedLetterMountEnd.transform.rotation;

			bottomText.transform.position = (worldAnimatedLetterMount.transform.position + worldAnimatedLetterMountEnd.transform.position) / 2f + new Vector3(0f, - 1.2f + worldWordOffset, 0f);
			bottomText.transform.rotation = worldAnimatedLetterMountEnd.transform.rotation;
			// The backing follows the word's midpoint only while the scroll is open and
			// displaying; in every other case it eases off to the disabled height.
			if (topTextBackingActive)
            {
				if (isScrollOpen && isScrollDisplaying)
				{
					topTextBacking.transform.position = (worldAnimatedLetterMount.transform.position + worldAnimatedLetterMountEnd.transform.position) / 2f + new Vector3(0f, topTextBackingOffset, 0f);
					topTextBacking.transform.rotation = worldAnimatedLetterMountEnd.transform.rotation;
				}
				else
                {
					topTextBacking.transform.position = Vector3.Lerp(topTextBacking.transform.position, new Vector3(topTextBacking.transform.position.x, topTextDisabledOffset.y, topTextBacking.transform.position.z), Time.deltaTime * 22f);
				}
			}
			else
            {
				topTextBacking.transform.position = Vector3.Lerp(topTextBacking.transform.position, new Vector3(topTextBacking.transform.position.x, topTextDisabledOffset.y, topTextBacking.transform.position.z), Time.deltaTime * 22f);
			}
			// Bone scale is 41 on x and z and 41*(1+topTextBackingHeight) on y, that is 41 or
			// 45.1.
			topTextLeftBone.transform.localScale = new Vector3(1f, 1f + topTextBackingHeight, 1f) * 41f;
			topTextRightBone.transform.localScale = new Vector3(1f, 1f+topTextBackingHeight,1f) * 41f;

		}

	}
	public void GenerateEnemyName(string murderString)
	{
		// Stores the lowercase word for matching, then spawns one black, upper-cased SpellLetter
		// per character, 40 apart at y 22 above the enemy letter container. x = i*40 - length*20,
		// so four letters land at -80, -40, 0 and 40. Letters are appended to allMurderWords
		// without clearing it first.
		myGameManager.currentMurderWord = murderString.ToLower();
		int storedVal = 0;
		float spacer = 40;
		foreach (char c in murderString)
		{
			GameObject wordObj = Instantiate(myGameManager.spellLetterPrefab).gameObject;
			SpellLetter sl = wordObj.GetComponent<SpellLetter>();
			wordObj.transform.parent = myGameManager.enemyLetterContainer.transform;
			wordObj.transform.position = new Vector3(storedVal * spacer - murderString.Length * (spacer / 2), 22, 0) + myGameManager.enemyLetterContainer.transform.position;
			wordObj.transform.localScale = Vector3.one * 0.7f;
			wordObj.transform.name = "MurderWord";

			sl.myBaseText = c.ToString().ToUpper();
			sl.myColor = Color.black;
			allMurderWords.Add(sl);
			sl.isMurderWord = true;
			sl.additionalScale = 1.4f;
			sl.UpdateVisuals();
			sl.myText.color = sl.myColor;
			sl.myText.text = sl.myBaseText;


			storedVal += 1;
		}
	}
	public float GetCellSize(int _cellCount)
    {
		// Per-letter cell width by word length: 22.7 for up to 7 letters, then 19.57, 17.5, 15.6
		// and 14.2 for 8 to 11. Any longer count falls through every check and returns 0.
		float adder = 0f;
		if (_cellCount <= 7)
        {
			adder = 22.7f;
		}
		if(_cellCount == 8)
        {
			adder = 19.57f;
		}
		if(_cellCount == 9)
        {
			adder = 17.5f;
		}
		if(_cellCount == 10)
        {
			adder = 15.6f;
		}
		if(_cellCount == 11)
        {
			adder = 14.2f;
		}
		return adder;
	}
	public void GenerateSynsMurderWord(string murderString)
	{
		int storedVal = 0;
		// Spacing is 1.9 cells, e.g. 9 letters give 17.5*1.9 = 33.25. Letters run rightward from
		// the second HUD's mount (allCharacterUI[1] must exist), starting at the mount rather than
		// centred on it.
		float spacer = GetCellSize(murderString.Length) * 1.9f;
		GameObject useAllCharMount = myGameManager.allCharacterUI[1].murderWordMount;
		foreach (char c in murderString)
		{
			GameObject wordObj = Instantiate(myGameManager.spellLetterPrefab).gameObject;
			SpellLetter sl = wordObj.GetComponent<SpellLetter>();
			wordObj.transform.parent = useAllCharMount.transform;
			wordObj.transform.position = new Vector3(storedVal * spacer, 0, 0) + useAllCharMount.transform.position;
			wordObj.transform.localScale = Vector3.one * 0.7f;
			wordObj.transform.name = "SynMurderWord";

			sl.myBaseText = c.ToString().ToUpper();
			sl.myColor = Color.black;
			allSynMurderWords.Add(sl);
			sl.isMurderWord = true;
			sl.additionalScale = 1f;
			sl.UpdateVisuals();
			sl.myText.color = sl.myColor;
			sl.myText.text = sl.myBaseText;


			storedVal += 1;
		}
	}
	public Vector3 ReturnTMPPosition(TextMeshProUGUI _text, string _pos, GameObject _targObj)
    {
		// Reads a bottom corner of the last character in the text's info, so the text must hold at
		// least one character; any _pos other than left or right returns Vector3.zero.
		Vector3 retPos = Vector3.zero;
		if(_pos == "left")
        {
			Vector3 localCoords = _text.textInfo.characterInfo[_text.textInfo.characterCount - 1].bottomLeft;
			Vector3 worldCoord = _text.transform.TransformPoint(localCoords);
			retPos = localCoords;
		}
		if (_pos == "right")
		{
			Vector3 localCoords = _text.textInfo.characterInfo[_text.textInfo.characterCount - 1].bottomRight;
			retPos = _text.transform.TransformPoint(localCoords);
		}

		return retPos;
	}

	void GenerateLetter(Enemy selectedEnem, string _elementType, int totalCount, string _charLetter)
    {
		// Spawns one enemy name letter at zero scale. Elements fire, ice and armour turn on their
		// backing; armour also shows and stores "?" instead of the letter.
		if (totalCount < 19)
		{
			GameObject newLetter = Instantiate(myGameManager.nameLetterPrefab).gameObject;
			NameDefinition ns = newLetter.GetComponent<NameDefinition>();
			newLetter.transform.SetParent(myGameManager.enemyLetterContainer.transform, false);
			newLetter.transform.localScale = Vector3.zero;
			ns.baseScaler = 1.3f;
			ns.storedText = _charLetter;
			ns.myText.text = _charLetter.ToUpper();
			ns.isActive = true;
			ns.myElement = _elementType;
			if (_elementType == "fire")
			{
				ns.fireBacking.gameObject.SetActive(true);
				_charLetter = "?";
			}
			if (_elementType == "ice")
			{
				ns.iceBacking.gameObject.SetActive(true);
				_charLetter = "?";
			}
			if (_elementType == "armour")
			{
				ns.armorBacking.gameObject.SetActive(true);
				ns.storedText = "?";
				ns.myText.text = "?";
				_charLetter = "?";
			}
			// Every new letter counts as active; ModifyEnemyName rebuilds the name from the active
			// list.
			myGameManager.allEnemyLetters.Add(ns);
			myGameManager.allEnemyLettersActive.Add(ns);
			ns.isEnemy = true;
			ns.hasRevealed = true;
			ns.UpdateVisuals();
			// While a murder word is set, the name letters exist but stay hidden.
			if (myGameManager.currentMurderWord != "")
			{
				newLetter.SetActive(false);
			}





			// Only plain letters extend the enemy's real and lootable names, so an armour letter
			// adds nothing: building "g?b" yields actualName "gb".
			if (_elementType == "" && _charLetter != "?")
            {
				selectedEnem.actualName = selectedEnem.actualName + _charLetter;
				selectedEnem.battleLootableName = selectedEnem.battleLootableName + _charLetter;
			}
		}
	}
	public void SetupEnemyName(Enemy selectedEnem, string _enemName)
	{
		// Snapshots the old letters' GameObjects first, because the lists are cleared before the
		// destroy loop runs.
		List<GameObject> allFood = new List<GameObject>();
		int counter = 0;
		float nameSpacer;

		foreach (NameDefinition currLetter in myGameManager.allEnemyLetters)
        {
			allFood.Add(currLetter.gameObject);
        }

		// Optional sub text goes through the save manager's sentence lookup; an empty value hides
		// the label.
		if (selectedEnem.optionalSubText != "")
        {
			myGameManager.enemyOptionalName.text = myGameManager.mySaveManager.ReturnLookup("sentence", selectedEnem.optionalSubText);
			myGameManager.enemyOptionalName.gameObject.SetActive(true);
        }
		else
        {
			myGameManager.enemyOptionalName.gameObject.SetActive(false);
		}
			

		myGameManager.allEnemyLetters.Clear();
		myGameManager.allEnemyLettersActive.Clear();
		foreach (GameObject currFood in allFood)
        {
			Destroy(currFood.gameObject);
        }
			
		
		nameSpacer = 30f;

		// Rebuilds only while the currently loaded enemy is alive, whichever enemy was passed in;
		// otherwise the old letters are simply removed.
		if (myGameManager.currentlyLoadedEnemy != null && !myGameManager.currentlyLoadedEnemy.hasDied)
		{
			selectedEnem.actualName = "";
			selectedEnem.battleLootableName = "";
			print(_enemName);
			char[] seperator = new char[1] { '/' };

			// Slashes only split the input and are dropped, so "gob/lin" spawns g, o, b, l, i, n;
			// each "?" becomes an armour letter.
			foreach (string dividedElement in _enemName.Split(seperator))
			{
				foreach (char c in dividedElement)
				{
					if(c.ToString() == "?")
					{
						GenerateLetter(selectedEnem, "armour", counter, "?");
					}
					else
					{
						GenerateLetter(selectedEnem, "", counter, c.ToString());
					}
					
				}
			}
			// The looting name is filled from the first build and kept on later rebuilds.
			if (selectedEnem.actualLootingName == "")
			{
				selectedEnem.actualLootingName = selectedEnem.battleLootableName;
			}
			// hook up the positions after finishing the name
			counter = 0;
			float mouseOffset = 0f;
			if (myGameManager.currentlyLoadedEnemy.UsesMurderWord)
			{

				if (myGameManager.myTextManager.allMurderWords.Count > 0)
				{
					mouseOffset = myGameManager.myTextManager.allMurderWords[0].transform.position.x;
				}
			}
			else
			{
				// Without a murder word, letters are centred 30 apart: x = i*30 - n*15 + 15,
				// giving -45, -15, 15 and 45 for four letters. The hourglass then goes 150 left of
				// the first letter, or of the first murder letter when a murder word is used.
				foreach (NameDefinition currLetter in myGameManager.allEnemyLetters)
				{
					currLetter.transform.localPosition = new Vector3(counter * nameSpacer - myGameManager.allEnemyLetters.Count * nameSpacer / 2 + nameSpacer / 2, 0, 0);
					if (counter == 0)
					{
						mouseOffset = currLetter.transform.position.x;
					}
					counter += 1;
				}
			}
			myGameManager.myCombatManager.hourglass.transform.position = new Vector3(mouseOffset - 150f, myGameManager.myCombatManager.hourglass.transform.position.y, myGameManager.myCombatManager.hourglass.transform.position.z);
		}


	}
	public void RevealMurderWord(string revealDamage)
    {
		// Every murder letter whose base text matches a damage character is revealed, so
		// duplicates all light up: revealing "a" on BANANA reveals three letters. The reveal sound
		// plays once per letter that was still hidden, so repeating a character later is silent.
		foreach (char revealLetter in revealDamage)
		{
			foreach (SpellLetter potentialLetter in allMurderWords)
			{
				if (potentialLetter.myBaseText.ToLower() == revealLetter.ToString().ToLower())
				{
					if (!potentialLetter.hasRevealed)
						myGameManager.myAudioManager.PlayPoolAudio("letterRevealPool");
					print(revealLetter.ToString() + " murderword");
					potentialLetter.hasRevealed = true;
					potentialLetter.RevealPulse();
				}
			}
		}
	}
	public void UpdateMurderLine(string fullstring)
    {
		// Typed text is written position by position into the murder letters' guess text,
		// upper-cased. Unrevealed letters are blanked first; revealed letters past the typed
		// length keep their old guess. With "ca" typed on four letters, letters 0 and 1 show C and
		// A.
		int storedLetter = 0;
		fullstring = fullstring.ToUpper();
		foreach (SpellLetter potentialLetter in allMurderWords)
		{
			if(!potentialLetter.hasRevealed)
				potentialLetter.myGuessText.text = "";
		}
		foreach (SpellLetter currLetter in allMurderWords)
		{
			if(storedLetter < fullstring.Length)
            {
				string currChar = fullstring[storedLetter].ToString();
				currLetter.myGuessText.text = currChar;
				storedLetter += 1;
			}
		}

		// The synonym letters get the same treatment, again from typed index 0.
		storedLetter = 0;
		foreach (SpellLetter potentialLetter in allSynMurderWords)
		{
			if (!potentialLetter.hasRevealed)
				potentialLetter.myGuessText.text = "";
		}
		foreach (SpellLetter currLetter in allSynMurderWords)
		{
			if (storedLetter < fullstring.Length)
			{
				string currChar = fullstring[storedLetter].ToString();
				currLetter.myGuessText.text = currChar;
				storedLetter += 1;
			}
		}
	}

	public void SpawnUISpellText(string _char, SpellManager.AZLookup az, bool isPredicitve, string _origText)
	{
		// Characters whose lookup entry has no mesh spawn nothing. The letter starts at zero scale
		// at the spell text container, on the TextRender layer.
		if (az.letterMesh != null)
		{
			GameObject wordObj = Instantiate(az.letterMesh).gameObject;
			AnimatedLetter anim = wordObj.GetComponent<AnimatedLetter>();


			wordObj.transform.parent = myGameManager.spellTextContainer.transform;
			wordObj.transform.localScale = Vector3.zero; ;
			wordObj.transform.rotation = myGameManager.spellTextContainer.transform.rotation;

			wordObj.transform.position = myGameManager.spellTextContainer.transform.position;

			myGameManager.ChangeLayersRecursively(wordObj.transform, "TextRender");

			// Renderer.material returns a per-renderer copy, so this blend value stays on this
			// letter; the sharedMaterial swap for predictive letters below replaces that copy.
			anim.myRend.material.SetFloat("_TexBlend", 0f);
			anim.myGameManager = myGameManager;
			anim.storedChar =  _char;
			anim.additionalSpellScaler = inputTextScaleMulti;
			anim.baseScale = Vector3.one;
			anim.isUpdating = true;
			// Spacing matches the 0.075 base that UpdateAZText and UpdateCarat use, scaled by
			// inputTextSpaceMulti.
			anim.spacer = 0.075f * inputTextSpaceMulti;
			if (isPredicitve)
			{
				anim.myRend.sharedMaterial = predictiveMat;
				allAnimatedPredictiveLetters.Add(anim);
				anim.isPreditive = true;
			}
			else
			{
				allAnimatedWorldLetters.Add(anim);
				anim.isPreditive = false;
			}



			// Each spawned letter refreshes the crypt master's typing timer to 2.
			if (myGameManager.myCryptMaster.isCryptMasterActivated) {
				myGameManager.myCryptMaster.isTyping = 2f;
			}


		}
	}

	/// <summary>
	/// Filled by AddWorldText for bannedWord letters and laid out by SetupVisibleBannedWords.
	/// </summary>
	public List<AnimatedLetter> allVisibleBannedLetters = new List<AnimatedLetter>();

	public void SetWorldText()
	{
		
		// Rebuilds what is shown for the map piece entered or faced, so the standing list and the
		// top text are reset before anything is decided.
		allStandingAnimatedWorldLetters.Clear();
		topText.gameObject.SetActive(false);

		// Set true in the active editor or when there is no current map piece, and then the whole
		// refresh below is skipped.
		bool isShowLetters = false;
		// don't show
		if((myGameManager.myTestBot.showEditor && myGameManager.myEditManager.isActive) || myGameManager.myCurrentMapPiece == null)
        {
			isShowLetters = true;
        }

		if (!isShowLetters)
		{
			// Letters of the piece just left are reset so they do not linger.
			if (myGameManager.oldMapPiece != null)
			{
				if (myGameManager.oldMapPiece.myActiveWord != "")
                {
					foreach (AnimatedLetter myAnimatedLetter in myGameManager.oldMapPiece.allAnimatedActiveWordLetters)
					{
						myAnimatedLetter.Reset();
					}
				}

				foreach (MapWall currWall in myGameManager.oldMapPiece.allWalls)
				{
					if (currWall.myBugContainer)
					{
						foreach (BugCollectionContainer.WallTextNodes myTextNode in currWall.myBugContainer.allWallNodes)
						{
							foreach (AnimatedLetter myAnimatedLetter in myTextNode.allAnimatedLetters)
							{
								myAnimatedLetter.Reset();
							}
						}
					}
				}
			}
			
			isScrollDisplaying = false;
			miniManaContainer.gameObject.SetActive(false);
			// Plain caption case: no active word, no container, nothing activated, and an override
			// text. It shows as middle text unless world words exist or the player faces a
			// direction whose only-show flag is set; the code pairs InverseMapVal results 0 to 3
			// with the north, south, east and west flags.
			if (!myGameManager.myCurrentMapPiece.hasActivatedActiveWord && myGameManager.myCurrentMapPiece.myActiveWord == "" && myGameManager.myCurrentMapPiece.myCollectionContainer == null && myGameManager.myCurrentMapPiece.topTextOverride != "")
            {
				bool confirmMiddleText = false;

				if (myGameManager.myCurrentMapPiece.allWorldWords.Count > 0 && myGameManager.myCurrentMapPiece.allWorldWords[0] != "")
					confirmMiddleText = true;

				if((myGameManager.InverseMapVal(myGameManager.lookDirection) == 0 && myGameManager.myCurrentMapPiece.myNode.onlyShowTextNorth) || (myGameManager.InverseMapVal(myGameManager.lookDirection) == 1 && myGameManager.myCurrentMapPiece.myNode.onlyShowTextSouth)|| (myGameManager.InverseMapVal(myGameManager.lookDirection) == 2 && myGameManager.myCurrentMapPiece.myNode.onlyShowTextEast) || (myGameManager.InverseMapVal(myGameManager.lookDirection) == 3 && myGameManager.myCurrentMapPiece.myNode.onlyShowTextWest))
                {
					confirmMiddleText = true;
					usingMiddleText = false;
                }
					
				if (!confirmMiddleText)
                {
					if(myGameManager.myCurrentMapPiece.topTextOverride != null && myGameManager.myCurrentMapPiece.topTextOverride != "")
                    {
						middleText.text = myGameManager.myCurrentMapPiece.topTextOverride.ToUpper();
						usingMiddleText = true;
						isScrollDisplaying = true;
						
						UpdateActiveWordsIngame();
					}
				}
			}
			// Shows the active word or an unsolved world word unless middle text already took
			// over. The flag test below groups as (flags present and active word set and both of
			// the first entry's first two flags pass) or no active word, so a flag entry needs at
			// least two flags.
			if ((!myGameManager.myCurrentMapPiece.hasActivatedActiveWord && myGameManager.myCurrentMapPiece.myActiveWord != "" && !usingMiddleText) || (
				(myGameManager.myCurrentMapPiece.allWorldWords.Count > 0 && !myGameManager.myCurrentMapPiece.hasSolvedWorldWord
				&& !usingMiddleText && !myGameManager.myCurrentMapPiece.hasActivatedActiveWord)))
			{
				
				// make sure that if this is an active word map piece, that it has no flags, or that the flags pass
				if ((myGameManager.myCurrentMapPiece.myNode.allActiveWordFlags.Count > 0 && myGameManager.myCurrentMapPiece.myActiveWord != "") && (myGameManager.mySaveManager.CheckFlag(myGameManager.myCurrentMapPiece.myNode.allActiveWordFlags[0].allFlags[0]) && myGameManager.mySaveManager.CheckFlag(myGameManager.myCurrentMapPiece.myNode.allActiveWordFlags[0].allFlags[1])) || myGameManager.myCurrentMapPiece.myActiveWord == "")
                {
					// now check the directions, make sure we are facing the right way!
					if ((myGameManager.myCurrentMapPiece.myCollectionContainer != null && myGameManager.InverseMapVal(myGameManager.lookDirection) == myGameManager.myCurrentMapPiece.myNode.containerDirection) || (myGameManager.myCurrentMapPiece.myMapNPC != null && myGameManager.InverseMapVal(myGameManager.lookDirection) == myGameManager.myCurrentMapPiece.NPCNodePosition) || (myGameManager.myCurrentMapPiece.allWorldWords.Count > 0 && !myGameManager.myCurrentMapPiece.hasSolvedWorldWord && myGameManager.myCurrentMapPiece.myCollectionContainer != null && myGameManager.InverseMapVal(myGameManager.lookDirection) == myGameManager.myCurrentMapPiece.myNode.containerDirection))
					{
						// Getting here also needs a container with the player facing the node's
						// container direction, or an NPC with the player facing its position. The
						// first letter becomes the top-text mount and the last the bottom-text
						// mount; a one-letter word is both.
						int storedLetter = 0;
					
						bool isActiveWordCheck = false;

						isScrollDisplaying = true;



						if (myGameManager.myCurrentMapPiece.allWorldWords.Count > 0 && myGameManager.myCurrentMapPiece.allWorldWords[0] != "")
							isActiveWordCheck = true;




						// The mana cost counter shows only for active words, not for world words.
						if (myGameManager.myCurrentMapPiece.myNode.manaCost > 0 && !isActiveWordCheck)
                        {
							miniManaContainer.gameObject.SetActive(true);
							miniManaContainer.myCount = myGameManager.myCurrentMapPiece.myNode.manaCost;
							miniManaContainer.GetTarget();
							miniManaContainer.UpdateCounter(0);
                        }
						foreach (AnimatedLetter myAnimatedLetter in myGameManager.myCurrentMapPiece.allAnimatedActiveWordLetters)
						{
							myAnimatedLetter.gameObject.SetActive(true);
							myAnimatedLetter.Show();
							myAnimatedLetter.baseScale = Vector3.one;





							if (storedLetter == 0)
							{
								
								worldAnimatedLetterMount = myAnimatedLetter;
								topText.gameObject.SetActive(true);
							}
							if (storedLetter == myGameManager.myCurrentMapPiece.allAnimatedActiveWordLetters.Count - 1)
							{
								worldAnimatedLetterMountEnd = myAnimatedLetter;
								bottomText.gameObject.SetActive(true);
							}
							isAddingText = true;
							storedLetter += 1;
						}
					}
				}				
			}

			// Only the wall the player faces gets CheckWalls with the orb visibility and is marked
			// mined. Its food letters are shown only while food is present and not escaped and the
			// player has the bug catcher and a visible mana orb. Every other wall gets
			// CheckWalls(false).
			foreach (MapPiece mp in myGameManager.myWorldManager.allActiveMapPieces)
			{
				foreach (MapWall currWall in mp.allWalls)
				{
					if (currWall == myGameManager.potentialMapWall)
					{
						if (currWall.myBugContainer)
						{

							currWall.CheckWalls(myGameManager.mySaveManager.isManaOrbVisible);
							currWall.hasMinedWall = true;
							
							foreach (BugCollectionContainer.WallTextNodes myTextNode in myGameManager.potentialMapWall.myBugContainer.allWallNodes)
							{
								if (myTextNode.myFoodObject != null && !myTextNode.myFoodObject.hasEscaped && myGameManager.mySaveManager.doesHaveBugCatcher && myGameManager.mySaveManager.isManaOrbVisible)
								{
									foreach (AnimatedLetter myAnimatedLetter in myTextNode.allAnimatedLetters)
									{
										if (myAnimatedLetter != null)
										{
											allStandingAnimatedWorldLetters.Add(myAnimatedLetter);
											myAnimatedLetter.Show();
										}
									}
								}
							}
						}
					}
					else
					{
						currWall.CheckWalls(false);
					}
				}
			}
			
			List<string> allTextString = new List<string>();
			List<string> allSubTextString = new List<string>();
			char[] seperator = new char[1] { ' ' };

			// Splits the override at spaces: words before the first marker go to the top text and
			// words after it to the bottom, and the marker itself is dropped. Markers are the
			// active word or $ when there is an active word, and @ when there are world words.
			// "Open the $ chest" gives top "OPEN THE " and bottom "CHEST ".
			if(myGameManager.myCurrentMapPiece.topTextOverride != null && myGameManager.myCurrentMapPiece.topTextOverride != "")
            {
				string[] divText = myGameManager.myCurrentMapPiece.topTextOverride.ToUpper().Split(seperator);
				bool hasHitSub = false;
				foreach (string str in divText)
				{
					bool subTextCheck = false;
					if (myGameManager.myCurrentMapPiece.myActiveWord.Length > 0)
					{
						if (str.ToLower() == myGameManager.myCurrentMapPiece.myActiveWord.ToLower() || str.ToLower() == "$")
						{
							hasHitSub = true;
							subTextCheck = true;
						}
					}
	                    
					if(myGameManager.myCurrentMapPiece.allWorldWords.Count > 0 && str.ToLower() == "@")
                    {
						hasHitSub = true;
						subTextCheck = true;
					}

					if (!subTextCheck)
					{
						if (!hasHitSub)
							allTextString.Add(str);
						else
							allSubTextString.Add(str);
					}
				}

                string fullString = "";
                string subTextfullString = "";
				foreach(string str in allTextString)
                {
					fullString += str + " ";
                }
				foreach (string str in allSubTextString)
				{
					subTextfullString += str + " ";

				}
				topText.text = fullString;
				bottomText.text = subTextfullString;
				


				if (usingMiddleText)
				{
					backingWidthTarg = 30f;
				}
				else
                {
					// Scroll width is the longer text length plus 2; an active word longer than
					// that replaces it with its own length divided by 1.5. "OPEN THE " (9) and
					// "CHEST " (6) give 11, which Update then raises to the 24 minimum.
					float longestWord = 0;
					float downwardTextOffset = 0f;

					if (subTextfullString.Length > fullString.Length)
						longestWord = subTextfullString.Length;
					else
						longestWord = fullString.Length;

					if (myGameManager.myCurrentMapPiece.myActiveWord.Length > longestWord)
						longestWord = myGameManager.myCurrentMapPiece.myActiveWord.Length/1.5f;

					// Missing bottom text shifts the backing up 0.5 and missing top text shifts it
					// down 0.5; when both are empty the later check wins with -0.5.
					if(subTextfullString == "")
						downwardTextOffset = 0.5f;	
					if(fullString == "")
						downwardTextOffset = -0.5f;

					topTextLeftBone.transform.localPosition = Vector3.zero;
					topTextRightBone.transform.localPosition = Vector3.zero;
					topTextBackingOffset = downwardTextOffset;
					backingWidthTarg = longestWord + 2;
					
				
					
				}
				frontCounter = 0;
				backCounter = 0;
				isScrollOpen = true;
				UpdateActiveWordsIngame();

				// A pending automatic move is queued and its request flag cleared, so it fires on
				// a single SetWorldText call.
				if (myGameManager.autoQueMovement)
				{
					myGameManager.canQueMovement = true;
					myGameManager.isQueingMovement = true;
					myGameManager.queMovementDir = myGameManager.autoQueMovementDir;
					myGameManager.autoQueMovement = false;
				}
			}
		}
	}

	public void CollectAllWorldLetters(bool _isEating, List<AnimatedLetter> _collectList, bool _isSingular, int _countAdder)
	{
		StartCoroutine(CollectAllWorldLettersDelayed(_isEating, _collectList, _isSingular, _countAdder));
	}
	public void ClearPrediction(string currentPrediction)
    {
		
		// List.Remove drops only the first matching entry, in lowercase form; the empty prediction
		// and display refresh then clear the predicted letters.
		if (myGameManager.mySaveManager.allPredictiveText.Contains(currentPrediction.ToLower()))
		{
			print("clearing prediction");
			myGameManager.mySaveManager.allPredictiveText.Remove(currentPrediction.ToLower());
		}



		UpdatePrediction("");
		UpdateAZText("", false, false, 0);
	}

	IEnumerator CollectAllWorldLettersDelayed(bool _isEating, List<AnimatedLetter> _collectList, bool _isSingular, int _countAdder)
	{
		// Movement is blocked and the camera pushed forward for the whole collection; only the
		// eating path unblocks movement here.
		myGameManager.blockMovement = true;
		myGameManager.cameraForwardPush = 2f;
		topText.gameObject.SetActive(false);
		bottomText.gameObject.SetActive(false);
		
		List<GameObject> allDesFood = new List<GameObject>();

		if (_isEating)
        {
			// Eating adds _countAdder per letter, e.g. 5 letters at 2 add 10, and all letters lerp
			// out in the same frame; otherwise they lerp out 0.02 seconds apart.
			myGameManager.myManaContainer.Collect(_countAdder * _collectList.Count);
			if (_collectList.Count > 0)
			{
				foreach (AnimatedLetter myAnimatedLetter in _collectList)
				{
					myAnimatedLetter.LerpOut();
				}
			}
			foreach (CharacterHUD myHUD in myGameManager.allCharacterUI)
            {
				myHUD.myPortraitHead.myAnimator.SetTrigger("SkillLearn");
			}
        }
        else
        {
			if (_collectList.Count > 0)
			{
				foreach (AnimatedLetter myAnimatedLetter in _collectList)
				{
					myAnimatedLetter.LerpOut();
					yield return new WaitForSeconds(0.02f);
				}
			}
		}

		

		// Unless a single letter is collected, every food object on the faced wall is killed and
		// unlinked from its node.
		if(myGameManager.potentialMapWall != null && !_isSingular && myGameManager.potentialMapWall.myBugContainer)
        {
			foreach (BugCollectionContainer.WallTextNodes myTextNode in myGameManager.potentialMapWall.myBugContainer.allWallNodes)
			{
				if (myTextNode.myFoodObject != null)
                {
					myTextNode.myFoodObject.Kill();
					myTextNode.myFoodObject = null;
                }
			}
		}
		// Clears the caller's own list object, not a copy.
		_collectList.Clear();

		if (_isEating)
		{
			myGameManager.blockMovement = false;
		}
		// The forward push ends 0.2 seconds after collection.
		yield return new WaitForSeconds(0.2f);
		myGameManager.cameraForwardPush = 0f;
		yield return new WaitForSeconds(0.4f);
		foreach(GameObject currFood in allDesFood)
        {
			Destroy(currFood.gameObject);
		}
	}

	public void ModifyEnemyName(Enemy _enemy, string _effectName, string _modA, string _modB)
    {
		// Builds the displayed name from the active letters' stored text, so armour letters
		// contribute "?". One effect then edits it: addtitle and addstartletter prepend _modA,
		// addendletter appends it, doubleletter doubles each match ("goblin" with l gives
		// "gobllin"), removelettersoftype drops matches, convertletter changes only the first
		// match to lowercase _modB and convertlettersoftype changes all. Letter comparisons ignore
		// case.
		string fullEnemyName = "";
		string newEnemyName = "";
		bool hasChangedName = false;
		if (_enemy != null)
		{
			foreach (NameDefinition currLetter in myGameManager.allEnemyLettersActive)
			{
				fullEnemyName += currLetter.storedText;
			}
			switch (_effectName)
			{
				// addletters
				case "addtitle":
					newEnemyName = _modA + fullEnemyName;
					hasChangedName = true;
					break;
				case "doubleletter":
					foreach (char letter in fullEnemyName)
					{
						if (letter.ToString().ToLower() == _modA.ToLower())
						{
							newEnemyName += letter.ToString() + letter.ToString();
						}
						else
							newEnemyName += letter.ToString();

						hasChangedName = true;

					}
					break;
				// Scrambles the displayed letters directly and never sets hasChangedName, so no
				// rebuild follows and the enemy's actualName is untouched.
				case "chaosrename":
					foreach (NameDefinition currLetter in myGameManager.allEnemyLetters)
					{
						currLetter.storedText = myGameManager.mySpellManager.allAZLookup[Random.Range(0, myGameManager.mySpellManager.allAZLookup.Count)].actualChar.ToLower();
						currLetter.myText.text = currLetter.storedText;
					}
					break;
				case "addstartletter":
					newEnemyName = _modA + fullEnemyName;
					hasChangedName = true;
					break;
				case "addendletter":
					newEnemyName = fullEnemyName + _modA;
					hasChangedName = true;
					break;

				// removeletters
				case "removelettersoftype":
					// Effects that loop over the name set hasChangedName inside the loop, so an
					// empty current name leaves the enemy unchanged.
					foreach (char letter in fullEnemyName)
					{
						if (letter.ToString().ToLower() != _modA.ToLower())
						{
							newEnemyName += letter.ToString();
						}
						hasChangedName = true;
					}
					break;
				// "ab" becomes "a", while a one-letter name becomes empty, and an empty result on
				// the loaded enemy kills it below.
				case "removeendletter":
					int storedVal = 0;
					newEnemyName = "";
					if (fullEnemyName.Length > 1)
					{
						foreach (char letter in fullEnemyName)
						{
							if (storedVal < fullEnemyName.Length - 1)
							{
								newEnemyName += letter.ToString();
							}
							storedVal += 1;
						}
					}
					hasChangedName = true;
					break;
				case "removestartletter":
					int storedVal2 = 0;

					foreach (char letter in fullEnemyName)
					{
						if (storedVal2 != 0)
						{
							newEnemyName += letter.ToString();
						}
						storedVal2 += 1;
					}
					hasChangedName = true;
					break;

				case "convertletter":
					bool doesNameHaveStorage = false;
					foreach (char letter in fullEnemyName)
					{
						if (letter.ToString().ToLower() == _modA.ToLower() && !doesNameHaveStorage)
						{
							newEnemyName += _modB.ToLower();
							doesNameHaveStorage = true;
						}
						else
							newEnemyName += letter.ToString();

						hasChangedName = true;
					}
					break;
				case "convertlettersoftype":
					foreach (char letter in fullEnemyName)
					{
						if (letter.ToString().ToLower() == _modA.ToLower())
						{
							newEnemyName += _modB.ToLower();
						}
						else
							newEnemyName += letter.ToString();

						hasChangedName = true;
					}
					break;
				default:
					break;
			}

			// The loaded enemy is rebuilt through SetupEnemyName, which respawns its letters; any
			// other enemy only has actualName replaced.
			if (hasChangedName)
            {
				if(_enemy == myGameManager.currentlyLoadedEnemy)
                {
					if(newEnemyName.Length > 0)
						myGameManager.myTextManager.SetupEnemyName(_enemy, newEnemyName);
					else
					{
						myGameManager.myCombatManager.KillEnemy(myGameManager.currentlyLoadedEnemy, true);
					}

                }
				else
					_enemy.actualName = newEnemyName;
			}
			
		}
	}

	public void AddWorldText(string _fulltext, GameObject _spawnObject, string _spawnType, MapWall _currWall, BugCollectionContainer.WallTextNodes _currWallText = null, MapPiece _currMapPiece = null, CharacterHUD _optionalChar = null, Vector3 _posOffset = default,FishController _optionalFishController = null, FoodObject _optionalFoodObject = null)
	{
		// Spawns one AnimatedLetter per character that has a lookup entry with a mesh. Other
		// characters spawn nothing but still advance the index, so for "a b" with no space entry
		// the a gets index 0, the b index 2, and both record text length 3.
		int storedValue = 0;
		int spacer = _fulltext.Length;

		int _counter = 0;
		Vector3 fishPosInitial = Vector3.zero;
		foreach (char c in _fulltext)
		{
			
			string currentChar = c.ToString();

			foreach (SpellManager.AZLookup azl in myGameManager.mySpellManager.allAZLookup)
			{
				if (currentChar.ToLower() == azl.actualChar.ToLower() && currentChar != null && azl != null)
				{
					if (azl.letterMesh != null)
					{
						GameObject wordObj = Instantiate(azl.letterMesh).gameObject;
						AnimatedLetter anim = wordObj.GetComponent<AnimatedLetter>();
						wordObj.transform.localScale = Vector3.one;

						RaycastMouse rc = wordObj.GetComponent<RaycastMouse>();
						if (rc)
                        {
							rc.raycastAdditionalVar = _spawnType;
                        }
						

						// The layer depends on type: minigame text goes on TextRender, banned
						// words on UI and everything else on Cryptmaster; npcname and skillup set
						// the layer again below.
						if (_spawnType == "minigame")
                        {
							myGameManager.ChangeLayersRecursively(wordObj.transform, "TextRender");
						}
                        else if (_spawnType == "bannedWord")
                        {
							myGameManager.ChangeLayersRecursively(wordObj.transform, "UI");
                        }
                        else
                        {
							myGameManager.ChangeLayersRecursively(wordObj.transform, "Cryptmaster");
                        }
							
						// Parents to the world text container and ends at its position; several
						// type branches re-parent afterwards.
						wordObj.transform.parent = worldTextContainer.transform;
						wordObj.transform.position = new Vector3(_counter - spacer / 2f,  myGameManager.myCameraObj.transform.position.y, 0);
						anim.myRend.gameObject.SetActive(true);
						anim.myRend.sharedMaterial = worldActiveWordMat;
						wordObj.transform.localScale = Vector3.zero;
						wordObj.transform.position = worldTextContainer.transform.position;
						anim.myGameManager = myGameManager;
						anim.storedChar = currentChar;
						anim.myCurrWorldX = storedValue;
						anim.myWorldTextLength = spacer;
						anim.isWorldText = true;
						anim.worldMountObject = _spawnObject;
						anim.posOffset = _posOffset;
						
						anim.worldLerpSpeed = Random.Range(20f,22f);
						anim.myMapPiece = _currMapPiece;
						// get highlighter
						anim.myHighlighter = anim.GetComponent<Highlighter>();
						
						// Each type needs its own optional argument: food needs _currWallText,
						// skillup needs _spawnObject and _optionalChar, npcname, minigame and
						// location need _spawnObject, chest, npc, skill and worldword need
						// _currMapPiece, and fish needs _optionalFishController.
						if(_spawnType == "food")
                        {
							anim.baseScale = Vector3.one * 0.6f;
							_currWallText.allAnimatedLetters.Add(anim);
							anim.additionalTextSpacing = -0.4f;
						}

						if (_spawnType == "skillup")
						{
							anim.baseScale = Vector3.one * 0.025f;
							anim.isMenu = true;
							anim.isUpdating = false;
							anim.isWorldText = false;
							anim.additionalTextSpacing = 22f;
							anim.myCurrWorldX = storedValue;
							anim.myWorldTextLength = spacer;
							anim.transform.parent = _spawnObject.transform;
							
							anim.startPos = anim.transform.position + new Vector3(0, -55,30);
							_optionalChar.skillLetters.Add(anim);
							anim.menuLerpSpeed = Random.Range(9f, 17f);
							anim.worldMountObject = _spawnObject;
							myGameManager.ChangeLayersRecursively(anim.transform, "UI");
						}
						if (_spawnType == "npcname")
						{
							myGameManager.ChangeLayersRecursively(wordObj.transform, "TextRender");
							anim.baseScale = Vector3.one * 1f;
							anim.isMenu = true;
							anim.isUpdating = false;
							anim.isWorldText = false;
							anim.additionalTextSpacing = 1f;
							anim.myCurrWorldX = storedValue;
							anim.myWorldTextLength = spacer;
							anim.transform.parent = _spawnObject.transform;

							anim.startPos = anim.transform.position + _posOffset;
							anim.menuLerpSpeed = Random.Range(9f, 17f);
							anim.worldMountObject = _spawnObject;
                            anim.myRend.material.SetColor("_Tint", new Color(0, 0,0,1));
							npcNameList.Add(anim);
						}
						if (_spawnType == "minigame")
						{
							anim.baseScale = Vector3.one * 0.1f;

							anim.isMenu = false;
							anim.isMinigame = true;
							anim.isUpdating = false;
							anim.isWorldText = false;
							anim.transform.parent = _spawnObject.transform;

							anim.startPos = anim.transform.position + _posOffset;

							allMiniGameText.Add(anim);
							anim.menuLerpSpeed = Random.Range(8f, 16f);
							anim.worldMountObject = _spawnObject;
						}
						if (_spawnType == "fish" && _optionalFishController)
						{
							anim.baseScale = Vector3.one * 2f;
							_optionalFishController.allAnimatedLetters.Add(anim);
							anim.additionalTextSpacing = 1;
							anim.posOffset = _posOffset + fishPosInitial;
						}
						// Active-word letters are registered on the map piece, which records the
						// spawn type; SetWorldText later shows them and picks the first and last
						// as mounts.
						if (_spawnType == "chest"|| _spawnType == "npc" || _spawnType == "skill")
                        {
							anim.isActiveText = true;
							anim.isTopText = true;
							anim.baseScale = Vector3.one * 1f;
							anim.myRend.sharedMaterial = worldActiveWordMat;
							_currMapPiece.allAnimatedActiveWordLetters.Add(anim);
							_currMapPiece.activeLetterSpawnType = _spawnType;
						}
						if(_spawnType == "worldword")
                        {
							anim.isActiveText = true;
							anim.isTopText = true;
							anim.baseScale = Vector3.one * 0.7f;
							anim.myRend.sharedMaterial = worldActiveWordMat;
							_currMapPiece.allAnimatedActiveWordLetters.Add(anim);
							_currMapPiece.activeLetterSpawnType = _spawnType;

							// Each world-word letter gets its own backing object parented to it.
							GameObject wordBacking = Instantiate(worldWordBackingPrefab);
							wordBacking.transform.parent = anim.transform;
							wordBacking.transform.position = anim.transform.position;
							anim.myWorldWordBacking = wordBacking.GetComponent<WorldWordBacking>();
							wordBacking.transform.localScale = Vector3.one;
						}
						// Banned letters are the only type not zeroed after Reset below; their
						// scale comes from the 0.08 set in this branch.
						if(_spawnType == "bannedWord")
                        {
							anim.baseScale = Vector3.one * 0.11f;
							anim.isWorldText = false;
							anim.additionalRot = new Vector3(0, -90, 0);
							anim.transform.localScale = Vector3.one * 0.08f;
							anim.myRend.material.SetFloat("_adder", -0.2f);
							anim.isVisibleDangerWord = true;
							anim.myBacking.SetActive(false);
							allVisibleBannedLetters.Add(anim);
							anim.isTopMenu = true;
							anim.worldMountObject = _spawnObject;
							anim.isUpdating = false;
							anim.myHighlighter.enabled = false;
							anim.myRend.material.SetFloat("_adder", 0.7f);
							anim.myRend.material.SetColor("_Tint", Color.white);
						}
						// Loot and level-up letters live under lootTextContainer and differ only
						// in flags and backing size.
						if (_spawnType == "loot" || _spawnType == "levelup")
                        {
							anim.baseScale = Vector3.one * 3f;
							allLootLetters.Add(anim);
							anim.isWorldText = false;
							anim.additionalRot = new Vector3(0, -90, 0);
							


							anim.gameObject.transform.parent = lootTextContainer.transform;
							if (_spawnType == "levelup")
                            {
								anim.myRend.material.SetFloat("_adder", -0.2f);
								anim.isLevelUp = true;
								anim.myBacking.transform.localScale = Vector3.one * 0.7f;
							}
							else
                            {
								anim.isLootText = true;
                            }
						}
						if (_spawnType == "location")
                        {
							if(isLocationHeaderLarge)
								anim.baseScale = Vector3.one * 0.2f;
							else
                            {
								anim.baseScale = Vector3.one * 0.16f;
							}

							anim.isMenu = false;
							anim.isMinigame = true;
							anim.isUpdating = false;
							anim.isWorldText = false;
							anim.isLocationText = true;
							anim.transform.parent = _spawnObject.transform;

							anim.startPos = anim.transform.position + _posOffset;

							allLocationText.Add(anim);
							anim.menuLerpSpeed = Random.Range(6f,7f);
							anim.worldMountObject = _spawnObject;
						}


						anim.Reset();
						if (_spawnType != "bannedWord")
						{
							anim.transform.localScale = Vector3.zero;
						}

						// World-word letters hide their renderer; UpdateAZText feeds them their
						// current letter instead.
						if (_spawnType == "worldword")
                        {
							anim.isWorldWord = true;
							anim.myRend.gameObject.SetActive(false);
						}
						// Every spawned letter also lands in allWorldText, whatever its type.
						allWorldText.Add(anim);
					}
					break;
				}
			}
			_counter += 1;
			storedValue += 1;
		}


        // Marks the wall node processed once its letters exist.
        if (_spawnType == "food")
        {
			_currWallText.hasProcessedText = true;
        }
	}
	public void HideAllWordText(bool _isShow)
	{
		// The flag is applied inverted and to different lists: true sets isWorldVisible false on
		// the standing wall letters only, while false sets it true on every letter in
		// allWorldText.
		if (_isShow)
		{
			foreach (AnimatedLetter currLetter in allStandingAnimatedWorldLetters)
			{
				if (currLetter != null)
				{
					currLetter.isWorldVisible = !_isShow;

				}
			}
		}
		else
		{
			foreach (AnimatedLetter currLetter in allWorldText)
			{
				if (currLetter != null)
				{
					currLetter.isWorldVisible = !_isShow;

				}
			}
		}
	}
	public void SetLootText(string _lootText, float _hideDelay, bool _doesAutoHide, int _lootLength, bool _isLooting)
	{
		// Empty text does nothing at all, not even the fingers or scroll. Otherwise the scroll
		// opens, and with auto-hide an Invoke closes it after _hideDelay seconds.
		if(_lootText != "")
        {
			myGameManager.lootPromptText.text = _lootText;
			myGameManager.ShowFingers(true, _isLooting, _lootLength);
			HideLootText(true);

			if (_doesAutoHide)
			{
				Invoke("DelayedHideLootText", _hideDelay);
			}
		}
	}

	void DelayedHideLootText()
	{
		HideLootText(false);
	}

	void HideLootText(bool _isShow)
	{
		myLootScroll.isOpen = _isShow;
		
	}

	public string ReturnAtoAZ()
	{
		// Concatenates the lowercase characters of lookup entries that are language-neutral (empty
		// specificLang) or tagged with the save's language ignoring case, in lookup order; this
		// string is the choice set for level-up letters.
		string retString = "";
		foreach(SpellManager.AZLookup azl in myGameManager.mySpellManager.allAZLookup)
        {
			if(azl.specificLang == "" || (azl.specificLang != "" && azl.specificLang.ToLower() == myGameManager.mySaveManager.language.ToLower()))
            {
				retString += azl.actualChar.ToLower();
			}
				
		}
		return retString;
	}
	public string ReturnAtoAZTargeted()
	{
		// Random entry from the pool, lowercased; an empty entry is replaced by a, so a non-empty
		// pool never yields an empty string.
		string allCharsString = allTargetedReturnLetters[Random.Range(0, allTargetedReturnLetters.Count)].ToLower();
		if (allCharsString == "")
			allCharsString = "a";
		return allCharsString;
	}
	public string ReturnAtoZVowel()
	{
		string allCharsString = allVowelLetters[Random.Range(0, allVowelLetters.Count)].ToLower();
		if (allCharsString == "")
			allCharsString = "a";
		return allCharsString;
	}
	public string ReturnAllAtoZVowel()
	{
		// Joins the vowel pool as stored, without lowercasing.
		string retString = "";
		foreach (string azl in allVowelLetters)
		{
			retString += azl;
		}
		return retString;
	}
	public string ReturnAtoAZNonImportant()
	{
		string allCharsString = allNonImportantLetters[Random.Range(0, allNonImportantLetters.Count)].ToLower();
		if (allCharsString == "")
			allCharsString = "a";
		return allCharsString;
	}
	public string ReturnAllAtoAZNonImportant()
	{
		string retString = "";
		foreach (string azl in allNonImportantLetters)
		{
			retString += azl;
		}
		return retString;
	}
	public string savedCurrLootNameBase = "";
	public string savedCurrLootName = "";
	public void StartHover(string _enemyName, bool _isLoot = true, CharacterHUD _character = null, bool _isPostBattle = false, bool _doesAllowLooting = true)
	{
		// Sets up either a loot pick or a skill level-up; savedCurrLootName is reset on every
		// call.
		string otherString = "";
		bool isInvalidParams = false;
		bool hasSwapState = false;
		savedCurrLootName = "";
		
		// With looting disallowed nothing is spawned, and controls are unlocked through the combat
		// manager at the end.
		if (_doesAllowLooting)
        {
			if (_isLoot)
				isCombatLooting = _isPostBattle;
			myGameManager.isInSpellMode = false;
			UpdateAZText("", false, false, 0);
			// Loot path: the tooltip switches to loot, a post-battle drop announces the enemy name
			// for 11 seconds (otherwise the empty text makes SetLootText do nothing), and the
			// letters offered come from the word lookup of _enemyName.
			if (_isLoot)
			{
				myGameManager.myToolTip.SetTooltipState("loot");
				if (_isPostBattle)
				{
					SetLootText(_enemyName.ToUpper() + " " + myGameManager.mySaveManager.ReturnLookup("sentence", "has Dropped") + "...", 11, true, _enemyName.Length, true);
				}
				else
					SetLootText("", 11, true, _enemyName.Length, true);
				myGameManager.isLooting = true;
				otherString = myGameManager.mySaveManager.ReturnLookup("word", _enemyName);
				isInvalidParams = true;

			}
			else

			{
				
				
				int storedCount = _character.allCurrentSpellNames.Count;
				bool hasSkillLevel = false;
				
				// A character can level while it has fewer current spell names than its spell
				// count minus one; with 3 spells that means 0 or 1 names.
				if (storedCount < _character.allSpells.Count - 1)
				{
					hasSkillLevel = true;
				}

				print(hasSkillLevel + " " + hasSwapState);
				if(hasSkillLevel)
                {
					if (hasSwapState)
					{
						_character.GenerateTempName("a");
						myGameManager.isLevelingUp = true;
						myGameManager.storedLevelUpChar = _character;
						savedCurrLootNameBase = _character.myName.ToUpper();
						
						SetLootText(_character.myName + " " + myGameManager.mySaveManager.ReturnLookup("sentence", "adds a letter to their name") + "!", 15, false, 26, false);
						otherString = ReturnAtoAZ();
						isInvalidParams = true;
						myGameManager.myAudioManager.PlayPoolAudio("levelupPool");
					}
                    else
                    {
						// Direct level path: the skill extends immediately, the prompt auto-hides
						// after 15 seconds, and no letter choice is spawned, so controls unlock at
						// the end.
						_character.ExtendSkillLevel(true, false,"");
						SetLootText(_character.myName + " " + myGameManager.mySaveManager.ReturnLookup("sentence", "adds a letter to their name") + "!", 15, true, 26, false);
						isInvalidParams = false;
						myGameManager.storedLevelUpChar = _character;
						_character.myPortraitHead.myAnimator.SetTrigger("SkillLearn");
						print("gainng skill");
					}
				}
				

			}
		}
		


		// A choice is pending: actions, movement and typing stay blocked until DelayedLevelUp or
		// ClearLootingDelayed releases them. Old loot letters are destroyed before the new ones
		// spawn, and hover starts at index 0 for loot or 13 for level-up.
		if (isInvalidParams)
		{
			
			myGameManager.blockActions = true;
			myGameManager.blockMovement = true;
			myGameManager.isBlockingTyping = true;

			myGameManager.currentHover = 0; // first index
			List<GameObject> allFood = new List<GameObject>();
			foreach (AnimatedLetter currLetter in allLootLetters)
			{
				if (currLetter)
					allFood.Add(currLetter.gameObject);
			}
			allLootLetters.Clear();
			foreach (GameObject currFood in allFood)
			{
				Destroy(currFood.gameObject);
			}
			if (_isLoot)
				AddWorldText(otherString, lootTextContainer, "loot", null, null, null, null, Vector3.zero, null, null);
			else
            {
				AddWorldText(otherString, lootTextContainer, "levelup", null, null, null, null, Vector3.zero, null, null);
				myGameManager.currentHover = 13;
			}
			foreach (AnimatedLetter currLetter in allLootLetters)
			{
				currLetter.Show();
			}
		}
		else
        {
			myGameManager.myCombatManager.UnlockControlsAfterCombat();
		}
	}

	public void ShowNewLocationText(string _locationName, string _locationHeader, bool _isLarge)
	{
		isLocationHeaderLarge = _isLarge;
		StartCoroutine(DelayedShowLocation(_locationName, _locationHeader));
	}
	IEnumerator DelayedShowLocation(string _locationName, string _locationHeader)
    {
		// Destroys the previous location letters, translates both strings through the sentence
		// lookup and spawns the name letters with a 0.5 upward start offset. The header fades in
		// while isLocationOn; after 4 seconds it fades out, and one second later the letters
		// shrink to zero scale, staying in the list until the next call.
		List<GameObject> allFood = new List<GameObject>();
		foreach (AnimatedLetter currLetter in allLocationText)
		{
			if (currLetter)
				allFood.Add(currLetter.gameObject);
		}
		allLocationText.Clear();



		_locationName = myGameManager.mySaveManager.ReturnLookup("sentence", _locationName);
		_locationHeader = myGameManager.mySaveManager.ReturnLookup("sentence", _locationHeader);
		foreach (GameObject currFood in allFood)
		{
			Destroy(currFood.gameObject);
		}
		
		locationTextHeader.text = "-" + _locationHeader + "-";
		isLocationOn = true;
		print("ADDING NEW LOCATION TEXT: " + _locationName);
		AddWorldText(_locationName, newLocationTextContainer, "location", null, null, null, null, new Vector3(0,0.5f,0), null, null);
		yield return new WaitForSeconds(4f);
		isLocationOn = false;
		yield return new WaitForSeconds(1f);

		foreach(AnimatedLetter letter in allLocationText)
        {
            if (letter)
            {
				letter.baseScale = Vector3.zero;
			}
				
        }

	}
	public void SkillLevelup(CharacterHUD _character)
    {
		// Always offers a letter choice: the character gets a temporary name seeded with a, the
		// prompt stays until closed, and the full language alphabet from ReturnAtoAZ is spawned as
		// level-up letters.
		string otherString = "";
		myGameManager.isInSpellMode = false;
		UpdateAZText("", false, false, 0);

			_character.GenerateTempName("a");
			myGameManager.isLevelingUp = true;
			myGameManager.storedLevelUpChar = _character;
			



			SetLootText(_character.myName + " " + myGameManager.mySaveManager.ReturnLookup("sentence", "has Leveled Up!  Select a New Letter!"), 15, false, 26, false);
			otherString = ReturnAtoAZ();

		
		bool isInvalidParams = true;
        print("gainng letter");
		if (isInvalidParams)
		{
			// set name prompt
			if(myGameManager.mySaveManager.CheckFlag("ext-null/0/firstnameletter01/"))
            {
				myGameManager.mySaveManager.AddExternalFlags("firstnameletter01", 0f, true,"Y", false);
				myGameManager.myToolTip.SetTooltipState("levelup");
			}
            if (_character)
            {
				savedCurrLootNameBase = _character.myName;
            }
				
			myGameManager.blockActions = true;
			myGameManager.blockMovement = true;
			myGameManager.isBlockingTyping = true;

			// The battle music track is swapped for the level-up cue; DelayedLevelUp switches back
			// to the map music.
			myGameManager.myAudioManager.StopOrchestralAudio("battle");
			myGameManager.myAudioManager.SetBattleAudio("levelup01",true);
			myGameManager.myAudioManager.PlayOrchestralAudio("battle");
			

			// Same block-and-respawn sequence as StartHover's choice path, ending with hover at
			// index 13.
			myGameManager.currentHover = 0; // first index
			List<GameObject> allFood = new List<GameObject>();
			foreach (AnimatedLetter currLetter in allLootLetters)
			{
				if (currLetter)
					allFood.Add(currLetter.gameObject);
			}
			allLootLetters.Clear();
			foreach (GameObject currFood in allFood)
			{
				Destroy(currFood.gameObject);
			}
			AddWorldText(otherString, lootTextContainer, "levelup", null, null, null, null, Vector3.zero, null, null);
			myGameManager.currentHover = 13;
			foreach (AnimatedLetter currLetter in allLootLetters)
			{
				currLetter.Show();
			}
		}
		else
        {
			myGameManager.myCombatManager.UnlockControlsAfterCombat();
		}
	}

	/// <summary>
	/// Method to update your ABCs, this is the primary text logic
	/// </summary>
	/// <param name="reduceString"></param>
	public void UpdateAZText(string reduceString, bool isReset, bool isCast, float _caratDelay = 0)
	{
		// In predictive mode with a prediction, every index check below uses the predicted word
		// rather than reduceString.
		float spacer = 0.075f;
		int storedVal = 0;
		string charCount = reduceString;
		if (myGameManager.mySaveManager.predictive && currentPrediction != "")
        {
			charCount = currentPrediction;
		}
			
		if (allWorldText.Count > 0)
		{
			
			// World-word letters of the current map piece each receive the character at their
			// running index among those letters, or empty past its end. With prediction "fire" and
			// five such letters, letters 0 to 3 get f, i, r, e and letter 4 gets nothing.
			foreach (AnimatedLetter currLetter in allWorldText)
			{
				if(currLetter != null && currLetter.isWorldWord && currLetter.myMapPiece && myGameManager.myCurrentMapPiece && currLetter.myMapPiece == myGameManager.myCurrentMapPiece)
				{
					currLetter.currentWorldWordLetter = "";
					if (storedVal < charCount.Length)
					{
						currLetter.currentWorldWordLetter = charCount[storedVal].ToString();
					}
					
					currLetter.UpdateCheckComplete(storedVal, charCount.Length);
					storedVal += 1;
				}
			}
		}

		
		storedVal = 0;

		if (allAnimatedWorldLetters.Count > 0)
		{
			// Typed letters are renumbered from 0, skipping destroyed ones, so positions close up.
			foreach (AnimatedLetter currLetter in allAnimatedWorldLetters)
			{
				if (currLetter != null)
				{
					
					currLetter.myCurrX = storedVal;
					currLetter.UpdateCheckComplete(storedVal, charCount.Length);
					storedVal += 1;
				}
			}
		}

		if (myGameManager.mySaveManager.predictive)
        {
			if (allAnimatedPredictiveLetters.Count > 0)
			{
				storedVal = 0;
				// Predictive letters at indices below the typed count are hidden, so the
				// prediction continues after what was typed: 2 typed and a 5-letter prediction
				// show letters 2 to 4.
				foreach (AnimatedLetter currLetter in allAnimatedPredictiveLetters)
				{
					if (currLetter != null)
					{
						if(storedVal < allAnimatedWorldLetters.Count)
                        {
							currLetter.gameObject.SetActive(false);
                        }
                        else
                        {
							currLetter.gameObject.SetActive(true);
                        }
						
						currLetter.myCurrX = storedVal;
						currLetter.UpdateCheckComplete(storedVal, allAnimatedPredictiveLetters.Count);
						storedVal += 1;
					}
				}
			}
		}
		if (myGameManager.myTestBot.useVirtualKeyboard)
        {
			myGameManager.spellTextContainer.transform.position = myGameManager.virtualKeyboardOffset;
        }
        else
        {
			myGameManager.spellTextContainer.transform.position = myGameManager.standardOffset;
		}
			
		// storedVal ends as the predictive letter count when any exist, else as the typed count,
		// so the caret index points past the predicted word.
		UpdateCarat(storedVal, spacer);
	}
	public void PulseCarat()
    {
		// Started by method name, so StopCoroutine with the same string can stop it.
		StartCoroutine("PulseCaratDelayed");
	}
	IEnumerator PulseCaratDelayed()
    {
		// Update multiplies the caret's target scale by this, so the caret doubles for 0.2
		// seconds.
		textCaratPulser = 2;
		yield return new WaitForSeconds(0.2f);
		textCaratPulser = 1;
	}
	void UpdateCarat(int _xPos, float _spacing)
    {
		// The caret hides when the test bot hides canvases without forcing the caret, outside game
		// state 1, or while typing is blocked or caratBlockTimer is positive; otherwise it shows
		// only in spell mode.
		if (myGameManager.myTestBot.hideCanvases && !myGameManager.myTestBot.forceShowCaratOnCanvas)
		{
			myGameManager.textEntrySpacer.SetActive(false);
		}
		else
        {
			if (myGameManager.MainGameState == 1)
			{
				// is typing disable
				if (myGameManager.isBlockingTyping || myGameManager.isScriptisBlockingTyping || myGameManager.caratBlockTimer > 0f)
				{
					myGameManager.textEntrySpacer.SetActive(false);
				}
				else
				{
					myGameManager.textEntrySpacer.SetActive(myGameManager.isInSpellMode);
					// x = _xPos*s - count*s/2 + s/2 with s = _spacing*inputTextSpaceMulti,
					// centring on the typed row. For s 0.075 and three typed letters the formula
					// gives -0.075, 0 and 0.075 for positions 0 to 2, and 0.15 for position 3, one
					// slot past the last.
					myGameManager.textEntrySpacer.transform.position = myGameManager.spellTextContainer.transform.position + new Vector3(_xPos * (_spacing * inputTextSpaceMulti) - allAnimatedWorldLetters.Count * (_spacing * inputTextSpaceMulti) / 2f + (_spacing * inputTextSpaceMulti) / 2f, inputTextSpacerOffsetY, 0);
					myGameManager.textEntryRend.material.SetFloat("_Fader", myGameManager.textEntryScaler + 0.3f);
					myGameManager.textEntryRend.material.SetFloat("_GlowFader", myGameManager.textEntryScaler / 2f);
				}
			}
			else
			{
				myGameManager.textEntrySpacer.SetActive(false);
			}
		}
		

		
		

		// A hidden caret is parked on the container so it reappears there rather than at a stale
		// spot.
		if (!myGameManager.textEntrySpacer.activeInHierarchy)
        {
			myGameManager.textEntrySpacer.transform.position = myGameManager.spellTextContainer.transform.position;
		}
	}

	public void ClearAllWorldText()
	{
		// Destroys every world letter. Other lists and map pieces may still reference them;
		// Unity's overloaded == makes those references compare equal to null afterwards, so the
		// null checks elsewhere skip them.
		if (allWorldText.Count > 0)
		{
			List<GameObject> allFood = new List<GameObject>();
			foreach (AnimatedLetter currLetter in allWorldText)
			{
				if(currLetter != null)
					allFood.Add(currLetter.gameObject);
			}

			allWorldText.Clear();


			foreach (GameObject currFood in allFood)
			{
				Destroy(currFood.gameObject);
			}
		}
	}


	public void Loot(List<AnimatedLetter> _l, bool _doesAllowLevelups)
	{
		StartCoroutine(DelayedLoot(_l,_doesAllowLevelups));
	}

	public void LevelUp(AnimatedLetter _l, CharacterHUD _char)
	{
		StartCoroutine(DelayedLevelUp(_l, _char));
	}


    IEnumerator DelayedLevelUp(AnimatedLetter _l, CharacterHUD _char)
    {
		// A name still equal to its base name marks the character's first level-up, which adds
		// spoken lines at the end.
		bool isFirstLevel = false;
		string actualChar = _l.storedChar.ToLower();
		if(_char.myName == _char.myBaseName)
        {
			print("WARNING: first levelup detected!");
			isFirstLevel = true;
        }

		
		myGameManager.myAudioManager.StopOrchestralAudio("battle");
		// Needs currentLevelFile, whose music track replaces the battle track.
		myGameManager.myAudioManager.SetMapAudio(myGameManager.currentLevelFile.musicName.ToLower());
		// reset all opther
		foreach(AnimatedLetter l in allLootLetters)
        {
			if(l != _l)
            {
				l.Reset();
				l.myRend.gameObject.SetActive(false);
				l.myBacking.SetActive(false);
			}
            else
            {
				l.isLerpingOut = true;
			}
        }

		// Timeline: after 0.1 seconds the letter fills the temporary name and movement and typing
		// unlock; after 0.4 more the looting and levelling flags clear; after 0.2 more the loot
		// letters are destroyed; after another 0.2 the first-level lines play.
		yield return new WaitForSeconds(0.1f);
		_char.FillInTempName(_l.storedChar.ToLower());
		
		myGameManager.blockMovement = false;
		myGameManager.isBlockingTyping = false;
		
		yield return new WaitForSeconds(0.4f);
		_l.Reset();
		myGameManager.isLooting = false;
		myGameManager.isLevelingUp = false;
		myGameManager.blockActions = false;
		myGameManager.hasSelectedHover = false;
		HideLootText(false);
		yield return new WaitForSeconds(0.2f);

		_char.myPortraitHead.myAnimator.SetBool("isSkillsActive", false);

		List<GameObject> allFood = new List<GameObject>();
		foreach (AnimatedLetter currLetter in allLootLetters)
		{
			allFood.Add(currLetter.gameObject);
		}

		allLootLetters.Clear();
		foreach (GameObject currFood in allFood)
		{
			Destroy(currFood.gameObject);
		}

		yield return new WaitForSeconds(0.2f);
		if (isFirstLevel)
		{
			
			// Orchestral volume drops to 0 while the lines play and returns to 1 two seconds after
			// the temporary name is cleared.
			myGameManager.myAudioManager.myOrchestralVolume = 0f;
			AudioClip useFirstLevelClip = myGameManager.myAudioManager.ReturnSpeechAudio(_char.myName);
			if (useFirstLevelClip)
			{
				myGameManager.myAudioManager.SetVoiceProfile("cryptmaster01");
				// play first response clip
				myGameManager.myAudioManager.PlayVOClip(useFirstLevelClip);
				// Waits for the first clip plus 0.1 seconds; the crypt master then speaks a pool
				// clip with the name and a question mark as its text.
				yield return new WaitForSeconds(useFirstLevelClip.length + 0.1f);

				// play next clip
				AudioClip secondFirstLevelClip = myGameManager.myAudioManager.ReturnPoolOrGeneric("firstNamePool");
				if (secondFirstLevelClip)
				{
					myGameManager.myCryptMaster.SetTalkingClips(secondFirstLevelClip.name, _char.myName+"? ", "", true,true);
					yield return new WaitForSeconds(secondFirstLevelClip.length);
				}
			}
		}
		_char.levelUpTempName = null;
		yield return new WaitForSeconds(2f);
		myGameManager.myAudioManager.myOrchestralVolume = 1f;
		// The fingers hide only if no new loot or level-up started during the wait; the game is
		// saved and combat state rechecked either way.
		if (!myGameManager.isLooting && !myGameManager.isLevelingUp)
		{
			myGameManager.ShowFingers(false, false, 1);
		}
		myGameManager.mySaveManager.SaveGameplay(false, false);
		myGameManager.myCombatManager.CheckCombatStartorEnd();
	}


	IEnumerator DelayedLoot(List<AnimatedLetter> lg, bool _doesAllowLevelups)
	{
		// For each chosen letter every other loot letter is dismissed: during combat looting they
		// lerp out as world text, otherwise they are disabled and reset.
		myGameManager.myAudioManager.PlayPoolAudio("genericItemCollectPool");
		bool hasCompleted = false;
		int counterVar = 0;
		foreach (AnimatedLetter _l in lg)
		{
			foreach (AnimatedLetter currLetter in allLootLetters)
			{
				if (currLetter != _l)
				{
					if (isCombatLooting)
					{
						currLetter.isLerpingOut = true;
						currLetter.isWorldText = true;
					}
					else
					{
						currLetter.gameObject.SetActive(false);
						currLetter.Reset();
					}
				}
			}

			// Only the spawn for the last chosen letter asks SpawnCollectedLettersDelayed to save.
			counterVar += 1;
			if (counterVar == lg.Count)
				hasCompleted = true;

			// The chosen letter's world position is converted to a UI position so the collected
			// letters, at font size 78, start where it was shown.
			var screenPos = myGameManager.UpdateUIPos(_l.transform.position, myGameManager.cmCamera);
			SpawnGenericLetters(_l.storedChar.ToLower(), screenPos, 78, hasCompleted);

			_l.Reset();
		}
		yield return new WaitForSeconds(0.1f);
		if(isCombatLooting && myGameManager.mySaveManager.isManaOrbVisible)
        {
			// Orb size follows the last enemy's name length clamped to 2..14: a 20-letter name
			// gives 14, a one-letter name 2.
			myGameManager.SpawnOrbSpirit(myGameManager.lastEnemyPos, Mathf.Clamp(myGameManager.lastEnemyName.Length, 2, 14), 1);
		}
		ClearLooting();
	}
	public void ClearLooting()
    {
		StartCoroutine(ClearLootingDelayed());
	}
	IEnumerator ClearLootingDelayed()
    {
		// Clears the loot flags and destroys the letters at once, but releases movement, typing
		// and actions only after 1.7 seconds; 2 seconds later the fingers hide unless new looting
		// has started.
		myGameManager.isLooting = false;
		myGameManager.isLevelingUp = false;
		myGameManager.hasSelectedHover = false;
		HideLootText(false);
		List<GameObject> allFood = new List<GameObject>();
		foreach (AnimatedLetter currLetter in allLootLetters)
		{
			if (currLetter)
				allFood.Add(currLetter.gameObject);
		}
		allLootLetters.Clear();
		foreach (GameObject currFood in allFood)
		{
			Destroy(currFood.gameObject);
		}


		yield return new WaitForSeconds(1.7f);


		myGameManager.blockMovement = false;
		myGameManager.isBlockingTyping = false;
		myGameManager.blockActions = false;

		yield return new WaitForSeconds(2f);
		if (!myGameManager.isLooting && !myGameManager.isLevelingUp)
        {
			myGameManager.ShowFingers(false, true, 1);
        }

		myGameManager.myCombatManager.CheckCombatStartorEnd();
	}

	public void SetLocationText(string _mapName)
	{
		// Compares lowercased level names with _mapName as passed, so _mapName must already be
		// lowercase to match. Levels with no display name, or with the one already shown, are
		// skipped; the first other match sets the text and stops.
		foreach (LevelFile currScript in myGameManager.myCryptMaster.allLoadableLevels)
		{
			if (currScript.name.ToLower() == _mapName && currMapLoc != currScript.displayLevelName && currScript.displayLevelName != "")
			{
				locationText.text = "TO "+currScript.displayLevelName.ToUpper();
				currMapLoc = currScript.displayLevelName;
				break;
			}
		}
	}
	public void ClearLocationTextOverlay()
    {
		// Unlike DelayedShowLocation's fade, the header turns clear immediately; the letters
		// shrink but are not destroyed.
		locationText.text = "";
		foreach (AnimatedLetter currLetter in allLocationText)
		{
            if(currLetter)
            {
				currLetter.baseScale = Vector3.zero;
			}
		}
		locationTextHeader.color = new Color(1, 1, 1, 0);
		isLocationOn = false;
	}
    /// <summary>
    /// LOOT LETTERS
    /// </summary>
    /// <param name="_itemName"></param>
    public void SpawnGenericLetters(string _itemName, Vector2 spawnPoint, int _fontsize,bool _doesSave)
	{
		// For each item character one untargeted letter spawns, plus one per matching character in
		// each living HUD's current spell name, aimed at the spell letter at that index. Item "ab"
		// with spell name "bab" adds an a aimed at index 1 and two b letters aimed at 0 and 2. All
		// start at the same spawn point.
		_itemName = _itemName.ToLower();
		int _fontsizeVar = _fontsize;
		foreach (char c in _itemName)
		{
			Vector2 useSpawnPoint = Vector2.zero;


			useSpawnPoint = spawnPoint;
			CollectedLetter col = CreateCollectedLetter(c, null, 0);
			col.transform.localPosition = useSpawnPoint;
			col.myText.fontSize = _fontsizeVar;
			foreach (CharacterHUD myHUD in myGameManager.allCharacterUI)
			{
				if (myHUD.isDead == false)
				{
					int charCounter = 0;
					foreach (char currChar in myHUD.currentSpellName)
					{
						if (currChar.ToString().ToLower() == c.ToString().ToLower())
						{
							CollectedLetter col2 = CreateCollectedLetter(currChar, myHUD, charCounter);
							col2.transform.localPosition = useSpawnPoint;
							col2.myText.fontSize = _fontsizeVar;
							col2.transform.localScale = Vector3.one;
						}
						charCounter += 1;
					}
				}
			}

		}
		// The coroutine animates and later destroys every letter in the shared collect list, not
		// just these.
		StartCoroutine(SpawnCollectedLettersDelayed(_itemName, _doesSave));
	}
	CollectedLetter CreateCollectedLetter(char z, CharacterHUD h, int currChar)
    {
		// Every letter is registered in the game manager's collect list, which
		// SpawnCollectedLettersDelayed walks.
		GameObject col2 = Instantiate(myGameManager.collectLetterPrefab.gameObject);
		CollectedLetter colLetter2 = col2.GetComponent<CollectedLetter>();
		myGameManager.allCollectLetters.Add(colLetter2);

		
		col2.transform.SetParent(myGameManager.collectLetterContainer.transform, false);

		if (h != null)
        {
			// A target is set only for a living HUD that has spell containers and more skills to
			// gain; the spell letter link also needs the index to be within its first container.
			if (h.allSpellContainers.Count > 0 && !h.hasNoMoreSkills && !h.isDead)
			{
				colLetter2.myTargetHUD = h;
				colLetter2.myGameManager = myGameManager;
				if(h.allSpellContainers[0].allSpellLetters.Count > currChar)
					colLetter2.myTargSpellLetter = h.allSpellContainers[0].allSpellLetters[currChar];
			}
		}

		col2.transform.localScale = Vector3.zero;
		colLetter2.myText.text = z.ToString().ToUpper();
		colLetter2.myLetter = z;
		return colLetter2;
	}
    public void SpawnCollectedLetters(string _itemName, bool _spawnFromTop, Vector2 _positionOverride, float _fontScale, bool _lockToTopCenter, bool _doesSave)
	{
		// Start position per character, by the first rule that applies: when item letters exist,
		// the matching item letter's guess position, clearing that letter's text and reveal
		// (characters past the item letters then start at the origin); otherwise the override,
		// then y 999 when spawning from the top, else the origin.
		int lettercount = 0;
		int currentcount = 0;
		float _fontScaleVar = 0;
		_fontScaleVar = _fontScale;
		foreach (char c in _itemName)
		{
			lettercount += 1;
		}
		foreach (char c in _itemName)
		{
			Vector3 positionVar = Vector3.zero;
			if (myGameManager.allItemLetters.Count > 0)
			{
				if (currentcount < myGameManager.allItemLetters.Count)
				{

					positionVar = myGameManager.allItemLetters[currentcount].myGuessText.transform.position;
					myGameManager.allItemLetters[currentcount].hasRevealed = false;
					myGameManager.allItemLetters[currentcount].myText.text = "";
				}
			}
			else if (_positionOverride != Vector2.zero)
				positionVar = _positionOverride;
			else if (_spawnFromTop)
				positionVar = new Vector3(0, 999, 0);
			else
				positionVar = new Vector3(0, 0, 0);
			CollectedLetter col = CreateCollectedLetter(c, null, 0);
			col.transform.position = positionVar;
			col.myText.fontSize = _fontScaleVar;
			foreach (CharacterHUD myHUD in myGameManager.allCharacterUI)
			{
				int charCounter = 0;
				// Unlike SpawnGenericLetters, this skips HUDs with no more skills or an empty
				// spell name.
				if (!myHUD.isDead && !myHUD.hasNoMoreSkills && myHUD.currentSpellName.Length > 0 && myHUD.currentSpellName != "")
				{
					foreach (char currChar in myHUD.currentSpellName)
					{
						if (currChar.ToString().ToLower() == c.ToString().ToLower())
						{
							CollectedLetter col2 = CreateCollectedLetter(currChar, myHUD, charCounter);
							col2.transform.position = positionVar;
							col2.myText.fontSize = _fontScaleVar;
						}
						charCounter += 1;
					}
				}
			}
			currentcount += 1;
		}


		StartCoroutine(SpawnCollectedLettersDelayed(_itemName,_doesSave));
	}
	IEnumerator SpawnCollectedLettersDelayed(string _itemName,bool _doesSave)
	{
		// Timeline over the shared collect list: 0.2 s, then hover and fade in; 0.8 s, then
		// targeted letters start tracking; 0.7 s, then each item character in turn activates its
		// matching letters 0.8 s apart, fading untargeted ones; 0.5 s, then remaining non-tracking
		// letters fade; 3 s, then an optional save; 4 s, then every collect letter is destroyed. A
		// 3-letter item takes 11.6 seconds.
		yield return new WaitForSeconds(0.2f);

		foreach (CollectedLetter currLetter in myGameManager.allCollectLetters)
		{
			currLetter.isHoveringOnScreen = true;
			currLetter.isFadingIn = true;
		}

		yield return new WaitForSeconds(0.8f); ;
		foreach (CollectedLetter currLetter in myGameManager.allCollectLetters)
		{
			currLetter.isHoveringOnScreen = false;
			if(currLetter.myTargSpellLetter != null)
				currLetter.isTracking = true;
			else
				currLetter.isTracking = false;
		}
		yield return new WaitForSeconds(0.7f);
		// A repeated character activates the same letters again on its turn.
		foreach (char c in _itemName)
		{
			foreach (CollectedLetter currLetter in myGameManager.allCollectLetters)
			{
				if (currLetter.myLetter.ToString().ToLower() == c.ToString().ToLower())
				{
					currLetter.isActive = true;
					currLetter.isFadingIn = false;
					if (currLetter.myTargetHUD == null)
					{
						currLetter.isFadingIn = false;
						currLetter.isFadingOut = true;
					}
				}
			}
			yield return new WaitForSeconds(0.8f);

		}
		yield return new WaitForSeconds(0.5f);
		foreach (CollectedLetter currLetter in myGameManager.allCollectLetters)
		{
			if (!currLetter.isTracking)
				currLetter.isFadingOut = true;
		}
		yield return new WaitForSeconds(3f);
		if(_doesSave)
			myGameManager.mySaveManager.SaveGameplay(false, false);
		yield return new WaitForSeconds(4f);
		
		// Destroys the whole shared list, including letters a later call added meanwhile.
		List<GameObject> allFood = new List<GameObject>();
		foreach (CollectedLetter currLetter in myGameManager.allCollectLetters)
		{
			allFood.Add(currLetter.gameObject);
		}
		myGameManager.allCollectLetters.Clear();
		foreach (GameObject currFood in allFood)
		{
			Destroy(currFood.gameObject);
		}
	}
	public void GenerateItemName(string _itemName, bool _doesFill)
	{
		// Letters are centred 32 apart, x = i*32 - length*16 + 16 (three letters: -32, 0, 32), and
		// spawned 500 above the base position they keep in itemBasePos. With _doesFill the name is
		// written in grey and stored lowercase as base text.
		float spacer = 32f;
		for (int i = 0; i < _itemName.Length; i++)
		{
			GameObject wordObj = Instantiate(myGameManager.itemLetterPrefab).gameObject;
			SpellLetter sl = wordObj.GetComponent<SpellLetter>();
			sl.isItem = true;
			wordObj.transform.parent = myGameManager.itemNameContainer.transform;
			wordObj.transform.localPosition = new Vector3(_itemName.Length / 2f * (-(spacer)) + i * spacer + spacer / 2f, 0, 0) + new Vector3(0f, 500f, 0f);
			sl.itemBasePos = new Vector3(_itemName.Length / 2f * (-(spacer)) + i * spacer + spacer / 2f, 0, 0);
			wordObj.transform.localScale = Vector3.one * 1;

			myGameManager.allItemLetters.Add(sl);


			if (_doesFill)
			{
				sl.myGuessText.text = _itemName[i].ToString().ToUpper();
				sl.myText.text = _itemName[i].ToString().ToUpper();
				sl.myGuessText.color = new Color(0.8f, 0.8f, 0.8f,1);
				sl.myBaseText = _itemName[i].ToString().ToLower();
			}
		}
	}
	public void WorldWordName(string _itemName, GameObject _parent)
	{
		// Records the move word, then places letters centred 40 apart at 0.75 scale, x = i*40 -
		// length*20 + 20, starting 500 above their stored base. They join allMovementLetters,
		// which ClearWorldWords and ResetPredictionLine use.
		myGameManager.currentMoveWordName = _itemName;
		for (int i = 0; i < _itemName.Length; i++)
		{
			GameObject wordObj = Instantiate(myGameManager.itemLetterPrefab).gameObject;
			SpellLetter sl = wordObj.GetComponent<SpellLetter>();
			wordObj.transform.parent = _parent.transform;
			wordObj.transform.localPosition = new Vector3(_itemName.Length / 2f * (-40f) + i * 40f + 20f, 0, 0) + new Vector3(0f, 500f, 0f);
			sl.itemBasePos = new Vector3(_itemName.Length / 2f * (-40f) + i * 40f + 20f, 0, 0);
			wordObj.transform.localScale = Vector3.one * 0.75f;

			myGameManager.allMovementLetters.Add(sl);
		}
	}
	public void ClearWorldWords()
	{
		// Destroys the movement letters together with their parent object when one is set, and
		// clears the move word name.
		List<GameObject> allFood = new List<GameObject>();
		foreach (SpellLetter currLetter in myGameManager.allMovementLetters)
		{
			allFood.Add(currLetter.gameObject);
		}
        if (myGameManager.movementLetterParent != null)
        {
			allFood.Add(myGameManager.movementLetterParent);
		}
			
		myGameManager.allMovementLetters.Clear();
		myGameManager.currentMoveWordName = "";
		foreach (GameObject currFood in allFood)
		{
			Destroy(currFood.gameObject);
		}
	}
	public void ClearItemName()
	{
		// Destroys all item letters; SpawnCollectedLetters and ResetPredictionLine read this same
		// list.
		List<GameObject> allFood = new List<GameObject>();
		foreach (SpellLetter currLetter in myGameManager.allItemLetters)
		{
			allFood.Add(currLetter.gameObject);
		}
		myGameManager.allItemLetters.Clear();
		foreach (GameObject currFood in allFood)
		{
			Destroy(currFood.gameObject);
		}
	}


	public string StringConverter(string _baseSpellName, string _baseString, string _conversionType, bool _returnBase, string _checkString, string _checkStringExtra)
	{
		// Converts between a typed string and a base spell name. With _returnBase the typed string
		// is decoded and, for doubles, mirror and both extratext types, returned only if it equals
		// _baseSpellName, else empty; without it the string is checked or passed through. Unknown
		// types pass _baseString through.
		string returnString = "";
		switch (_conversionType)
		{
			case "doubles":

				if (_returnBase)
				{
					string retString = "";
					bool isReverse = true;
					string lastString = "";
					bool hasFail = false;
					// Keeps even-index characters and requires each odd-index one to repeat its
					// predecessor, with an even total length: "ffiirree" decodes to "fire", while
					// "ffiir" and "ffiz" give empty.
					for (int z = 0; z < _baseString.Length; z++)
					{

						if (isReverse)
						{
							retString += _baseString[z].ToString();
							lastString = _baseString[z].ToString();
							print(retString);
						}

						else
						{
							if (_baseString[z].ToString() != lastString)
							{
								hasFail = true;
								returnString = "";
								break;
							}

						}
						isReverse = !isReverse;
					}

					if (retString == _baseSpellName && !hasFail && isReverse)
					{
						returnString = retString;
					}
				}
				else
					returnString = _baseString;

				break;
			// Case-sensitive: with _checkString a and _checkStringExtra o, the base direction
			// turns "cot" into "cat" and the other direction turns "cat" into "cot".
			case "swapletter":
				if (_returnBase)
				{
					string retString3 = "";
					for (int z = 0; z < _baseString.Length; z++)
					{
						if (_baseString[z].ToString() == _checkStringExtra)
						{
							retString3 += _checkString;
						}
						else
						{
							retString3 += _baseString[z].ToString();
						}
					}
					returnString = retString3;
				}
				else


				{
					string retString4 = "";
					for (int z = 0; z < _baseString.Length; z++)
					{
						if (_baseString[z].ToString() == _checkString)
						{
							retString4 += _checkStringExtra;
						}
						else
						{
							retString4 += _baseString[z].ToString();
						}
					}
					returnString = retString4;
				}
				break;
			// Reverses the string, so "erif" decodes to "fire".
			case "mirror":
				if (_returnBase)
				{
					string retString2 = "";
					for (int z = 0; z < _baseString.Length; z++)
					{
						retString2 = _baseString[z].ToString() + retString2;
					}
					if (retString2 == _baseSpellName)
						returnString = retString2;
				}
				else
					returnString = _baseString;
				break;
			// Decoding drops as many trailing characters as _checkString has, so "fireXY" with
			// "xy" gives "fire". Otherwise the string is returned only if it ends with
			// _checkString ignoring case; shorter strings or a mismatch give empty.
			case "extratextend":
				if (_returnBase)
				{
					string retString2 = "";
					for (int z = 0; z < _baseString.Length - _checkString.Length; z++)
					{
						retString2 = retString2 + _baseString[z].ToString();
					}
					if (retString2 == _baseSpellName)
						returnString = retString2;
				}
				else
                {
					bool isActiveLetterCheck = false;
					List<string> allExtraTextString = new List<string>();
					foreach (char lett in _checkString)
					{
						allExtraTextString.Add(lett.ToString().ToLower());
					}
					int countNum = _baseString.Length - _checkString.Length;
					if (countNum < 0)
						break;

					foreach (string lett in allExtraTextString)
					{
						if (_baseString[countNum].ToString().ToLower() != lett)
						{
							isActiveLetterCheck = true;
							break;
						}
						countNum++;
					}
					if (isActiveLetterCheck)
						break;
					returnString = _baseString;
				}
				break;
			// Same rule at the start of the string: decoding drops the leading characters, and
			// otherwise the string must begin with _checkString ignoring case.
			case "extratextfront":
				if (_returnBase)
				{
					string retString2 = "";
					for (int z = 0; z < _baseString.Length; z++)
					{
						if (z >= _checkString.Length)
						{
							retString2 = retString2 + _baseString[z].ToString();
						}
					}
					if (retString2 == _baseSpellName)
						returnString = retString2;
				}
                else
                {
					bool isTrapLetterCheck = false;
					List<string> allExtraTextString = new List<string>();
					foreach (char lett in _checkString)
					{
						allExtraTextString.Add(lett.ToString().ToLower());
					}
					int countNum = 0;
					if (_baseString.Length < _checkString.Length)
						break;

					foreach (string lett in allExtraTextString)
					{
						if (_baseString[countNum].ToString().ToLower() != lett)
						{
							isTrapLetterCheck = true;
							break;
						}
						countNum++;
					}
					if (isTrapLetterCheck)
						break;
					returnString = _baseString;
				}
				break;
			default:
				returnString = _baseString;
				break;
		}

		return returnString;
	}

}
