/*
 * Drives one party member's HUD: a name made of letter objects whose live letters are that
 * character's hit points, a spell word made of letter objects that shows the next skill to earn, a
 * cooldown clock, and an animated portrait head. Setup must run once before Update does anything,
 * because Update is gated on hasSetup and uses positions, the head and materials that Setup
 * captures. Damage goes from RecieveDamage to RecieveDamageDelayed, lowers nameHP, and
 * UpdateDamageText then switches off the letters past that count; Heal and the level-up name
 * methods push it back up. Skill progress is an index: the count of allCurrentSpellNames picks the
 * next entry of the ordered allSpells list, and isNextSkillUnLocked gates entries by the party's
 * skill level. Coroutines set targets and timers, and Update eases every visual toward those
 * targets each frame.
 */
using System.Collections;

using System.Collections.Generic;

using UnityEngine;

using Rewired.UI.ControlMapper;

using TMPro;

using UnityEngine.UI;

public class CharacterHUD : MonoBehaviour
{
	public TextMeshProUGUI myNameText;
	public TextMeshProUGUI myDamageText;

	public MiniJoypad myMiniJoypad;

	/// <summary>
	/// Set to 0.7 while LoadSpellDelayed plays its reveal and back to 0 when it finishes or when
	/// ReadyForCombat runs.
	/// </summary>
	public float newSpellFader = 0;
	/// <summary>
	/// Matched against the brain controller's open character, passed to the spell manager on
	/// cooldown reset, and used by LookAtCharacter to choose a head-turn direction; ID 1 also
	/// clears murder words when killed.
	/// </summary>
	public int myID = 0;

	/// <summary>
	/// Target for the portrait's _Darken value; Update eases portraitTintLerp toward it so the
	/// change fades in rather than snapping.
	/// </summary>
	public float portraitTint = 0;
	float portraitTintLerp = 0;
	public Renderer myPortraitRend;

	/// <summary>
	/// Only entry 0 is rebuilt by the spell text methods and read by Setup and
	/// CheckSkillCompletion, so at least one container must exist; Update still walks every
	/// container when it sets letter scale.
	/// </summary>
	public List<SpellSubContainer> allSpellContainers = new List<SpellSubContainer>();
	public PortraitHead myPortraitHead;
	/// <summary>
	/// Extra lift for the HP container: 52 while the spell bar is collapsed, 0 while it is shown.
	/// </summary>
	public float hpBarOffset = 0;
	public bool isBlockingPortraitBar;
	public GameObject murderWordMount;
	/// <summary>
	/// Flipped in sign on every SemiSlowUpdate tick while the spell is fully revealed, so
	/// filledOffset alternates between +5 and -5.
	/// </summary>
	float filledOffsetBase = 5;

	[System.Serializable]
	public class SpellSubContainer
	{
		public string spellName;
		public List<SpellLetter> allSpellLetters = new List<SpellLetter>();
	}

	[Header("LevelUp")]
	public MenuScrollController myMenuScroller;
	/// <summary>
	/// Letters of the spell that were already revealed; GenerateSpellText and GenerateBaseText
	/// re-mark matching letters only while currentSpellName equals savedRevealStringSpell. Matching
	/// is per character and ignores case, so saved "ae" on spell "flame" reveals its a and e.
	/// </summary>
	public string savedRevealString = "";
	public string savedRevealStringSpell = "";
	public NameDefinition levelUpTempName;
	[System.Serializable]
	public class SpellInventory
	{
		public string spellName;
	}
	/// <summary>
	/// Set by CheckMaxSkills; while true, Update collapses the spell bar even out of combat.
	/// </summary>
	public bool hasNoMoreSkills;

	[Header("Spells")]
	public SpellNounObject mySpellNode;
	public GameObject mySpellNodeSpawn;
	/// <summary>
	/// Ordered skill path. The count of allCurrentSpellNames is the index of the next entry to earn
	/// here.
	/// </summary>
	public List<string> allSpells = new List<string>();
	/// <summary>
	/// Lower-case raw names of skills already learned; NewSpellDiscovered adds to it and ignores
	/// duplicates.
	/// </summary>
	public List<string> allCurrentSpellNames = new List<string>();
	/// <summary>
	/// Detection name from the spell manager for currentRawSpellName; this is the word spelled out
	/// by the spell letters.
	/// </summary>
	public string currentSpellName;
	public string currentRawSpellName;
	public int currentSpellCreationName;

	public Sprite completedBacking;
	bool hasFilledCurrentSpell;

	[Header("Name")]
	public string myName = "";
	public string myBaseName = "";
	public GameObject myNamePrefab;
	public GameObject nameContainer;
	/// <summary>
	/// Current hit points, one per letter of myName; title letters are shown but never count as HP.
	/// </summary>
	public int nameHP = 0;
	/// <summary>
	/// Ceiling for Heal, normally myName.Length after GenerateBaseName.
	/// </summary>
	public int totalNameHP = 0;

	public GridLayoutGroup hpLayout;
	public string myTitle = "";
	public TextMeshPro missText;
	/// <summary>
	/// Targets that MissDelayed sets and Update eases the miss text's alpha and scale toward.
	/// </summary>
	float missFader = 0;
	float missScaler = 0;

	public List<NameDefinition> allNameLetters = new List<NameDefinition>();

	public List<AnimatedLetter> skillLetters = new List<AnimatedLetter>();

	float filledOffset = 0;

	public float filledOffsetVar = 0;

	[Header("Combat")]
	public RectTransform leftContainer;
	public RectTransform rightContainer;
	public RectTransform myHPContainer;
	public float offsetMaxRight;
	public float offsetMaxLeft;

	[Header("Skill Modifiers")]
	public bool isDrawingAgro;
	/// <summary>
	/// Counts down 1.2 per second in real time or by turnbasedSubtract per turn; when it reaches
	/// zero Update drops agro and lowers the shield.
	/// </summary>
	public float agroTimer = 0;
	public bool isAvoidingAgro;
	public bool doesAgroEndOnCooldown;
	public bool doesAgroEndOnBeingHit;
	public bool doesDoDamageOnCooldown;
	public int damageOnCooldownAmount;
	public bool doesResetOnCooldown;
	public bool isInvincible;
	public float invincibleTimer = 0;
	public bool doesInvincibleEndOnCooldown;
	public bool doesInvincibleEndOnBeingHit;
	/// <summary>
	/// Shown as "+N" on damageAddObject, cleared on death and, out of combat, once
	/// damageAddCooldown runs out.
	/// </summary>
	public int futureDamageModifier = 0;
	public int futureAttackAmount = 0;
	public GameObject damageAddObject;
	public TextMeshPro damageAddText;
	/// <summary>
	/// Speeds real-time cooldown: the drain is 0.1 + cooldownSpeed/100 per second. With 20, the
	/// drain is 0.3, so a full timer of 1 empties in about 3.3 seconds instead of 10.
	/// </summary>
	public float cooldownSpeed = 0;
	public int cooldownSpeedTurnbased = 0;
	/// <summary>
	/// Lifetime of the cooldownSpeed boost; when it is at or below zero, Update zeroes both speed
	/// fields.
	/// </summary>
	public float cooldownSpeedTimer = 0;
	public Vector3 skillUpTextOffset = Vector3.zero;
	public bool isOnActiveCooldown;

	[Header("NameHighlightDamage")]
	public int currentEnemyPotentialDamage = 0;
	public int currentSkillPotentialDamage = 0;

	[Header("HandFlags")]
	public bool hasResetHands;

	[Header("Audio")]
	public string injuredPool;
	public string deadPool;
	public string laughPool;
	public string idlePool;
	public string conversePool;
	public string gaspPool;
	public string disgustPool;
	public string namePool;

	[Header("CooldownBar")]
	public GameObject cooldownTimerObj;
	public float circularAnimVal = 0;
	public Renderer myCircularRend;
	public Animator myCircularAnimator;
	public Image myCircularRadialImage;

	public Quaternion subtleRot = Quaternion.identity;
	/// <summary>
	/// Extra clock scale that PulseClock toggles between 0.3 and 0 to make the clock throb.
	/// </summary>
	float circularScale = 0;
	public Texture turnbasedCircularTex;
	public Texture realtimeCircularTex;

	[Header("Stats")]

	public float animHeadRot = 0;
	float animHeadRotTarg = 0;
	float headAnimatorSpeed = 1;
	float idleBlendLerp = 0;
	float idleBlend = 0;

	/// <summary>
	/// Last play mode SwapTurnBased saw, so it can tell when the mode has changed.
	/// </summary>
	bool isTurnbased = false;

	public int brainX;
	public int brainY;
	public bool isSpellsOpen;
	public Image healthBar;
	public Image healthBarSubtractor;
	public bool isBlockingMainBar;
	public bool isBlockingHealthBar;
	public bool isQuestionMarked;
	public GameManager myGameManager;
	public PlayerHand myHand;
	public GameObject processButton;
	public GameObject myHead;
	public Vector3 myHeadStartPos;
	float headHoriLerpX = 0;
	float headHoriX = 0;
	public GameObject myHeadWeapon;
	public Vector3 myHeadWeaponPos;
	public GameObject headMesh;
	public SkinnedMeshRenderer myHeadMat;
	public float myHeadMatTint;
	public float myHeadMatTintLerp;
	public float headLerpY = 0;
	public float headTargetY;
	public float hitFlash = 0;
	public Image portraitBacking;
	public float HPLerp = 0;
	public bool isOnCoolDown = false;
	public bool isCooldownShieldBlocking = false;
	/// <summary>
	/// Runs from 1 down toward 0 while on cooldown; the clock shows 1 minus this value as its fill.
	/// </summary>
	public float cooldownTimer = 0;
	public bool canActivate = false;
	public bool isInventory = false;
	public bool isSkillTreeOpen = false;
	public float powerUp = 0;
	public float powerUpLerp = 0;
	public Image powerUpImage;
	public GameObject beingHitObj;
	public TextMeshProUGUI beingHitText;
	public float beingHitScale = 0;
	public bool isBeingHit = false;
	public RectTransform hpRect;
	public GameObject quipTextBar;
	public TextMeshProUGUI myQuipText;
	public bool isQuipTextActive;
	public bool isControlling = false;
	public bool hasCompletedTurn = false;
	public GameObject contentFrame;
	public int battleOrder;
	/// <summary>
	/// Seconds for which the hand stays raised; agro and invincibility hold it at 99 so it never
	/// runs out while they last.
	/// </summary>
	public float tempActivation = 0;
	public TextMeshProUGUI myRealName;
	public TextMeshProUGUI myRealDescription;
	public TextMeshProUGUI myRealAttack;
	public string myRealNameText = null;
	public string myRealDescriptionText = null;
	public RectTransform quipStretch;
	public GameObject quipBottom;
	public RectTransform limitBreakRect;
	public GameObject limitBreakObj;
	Vector3 sublteSkullRot = new Vector3();
	Vector3 smallBrainPos = new Vector3();
	public bool toolTipActive;
	public float tooltipLerp = 0;
	public float quipOffset = 0;
	public string quipTargetString;
	public string currentQuipString;
	public int quipCountText = 0;
	public float endQuip = 0;
	public bool isQuipActive;
	public float talkingTimer = 0;
	public bool isLimitActive = false;
	/// <summary>
	/// limitScaleY is 1 while isLimitActive and near zero otherwise; limitScaleLerpY eases toward
	/// it.
	/// </summary>
	float limitScaleY = 0;
	float limitScaleLerpY = 0;
	public bool hasSetup = false;
	public RectTransform quipTransform;
	public GameObject growBox;
	public GameObject shrinkBox;
	public TextMeshProUGUI growText;
	public TextMeshProUGUI shrinkText;
	public GameObject myDropbox;
	float healthBarColor;
	public float healthBarColorLerp;
	public GameObject myEmptyTextContainer;

	/// <summary>
	/// NewSpellDelayed sets this to 1 and Update drains it by 1 per second, so
	/// AttemptEarlySkillClose cannot close the menu during the first second of a discovery.
	/// </summary>
	float menuScrollerBlocker = 0;

	public RectTransform littleBrain;
	public bool isBigBrainVisible = false;

	public bool isDead = false;
	public RectTransform brainSpark;
	public ImageAnimation myHitEffect;

	public Image targetGlow;
	public Image targetGlowUpper;
	public float targetGlowAlpha = 0;
	public GameObject mySkull;
	public Vector3 skullStartPos;
	public TextMeshPro myDiscoveredText;
	public TextMeshPro mySkillDiscoveredDesc;
	public Renderer backingRend;
	float discoveredTextFade = 0;

	public GameObject worldPortraitContainer;
	public float portraitContainerScale = 0;
	public float portraitBaseScale = 0;
	private float talkingVal = 0;

	[Header("Murder Words")]
	public int multiHitAccumulator = 0;
	float murderAddScaler = 0;

	public bool canDisplayMurderWord;
	public GameObject murderWord;
	public TextMeshPro murderWordText;

	public float multiSubtractor = 0;
	/// <summary>
	/// Drains 0.15 per second while no enemy is loaded; at zero or below, futureDamageModifier is
	/// cleared.
	/// </summary>
	public float damageAddCooldown = 0;

	public Vector3 portraitContainerRot = Vector3.zero;

	/// <summary>
	/// Captures the portrait container's starting scale and rotation, the rest pose that Update
	/// eases back to after PulsePortrait displaces it.
	/// </summary>
	void Start()
	{
		portraitBaseScale = worldPortraitContainer.transform.localScale.x;
		portraitContainerRot = worldPortraitContainer.transform.eulerAngles;
	}

	/// <summary>
	/// One-time initialisation that must run before Update does any work, since Update is gated on
	/// hasSetup. It records layout positions before Update starts moving the containers, hides the
	/// clock, and builds the name and spell letters. Inventory copies skip the head, weapon and
	/// timer setup.
	/// </summary>
	public void Setup()
	{
		headTargetY = 5;
		offsetMaxRight = rightContainer.offsetMax.y;
		offsetMaxLeft = leftContainer.transform.localPosition.y;
		cooldownTimerObj.transform.localScale = Vector3.zero;
		skullStartPos = mySkull.transform.localPosition;
		smallBrainPos = littleBrain.transform.localPosition;

		// Gives each character a head animation speed between 0.8 and 1.5, so different portraits
		// drift out of step.
		headAnimatorSpeed = 1 + Random.Range(-0.2f, 0.5f);
		myPortraitRend.material.SetFloat("_Darken", 1);
		if (!isInventory)
		{
			myHeadMat = headMesh.GetComponent<SkinnedMeshRenderer>();
			healthBarColor = 0.5f;
			myHead = myPortraitHead.myAnimator.gameObject;
			// Update places the head relative to this stored base each frame, adding the
			// horizontal hit shake and the vertical bob.
			myHeadStartPos = myHead.transform.position + new Vector3(0, 0, -75f);
			// SemiSlowUpdate runs every 0.3 seconds and SlowUpdate every second, both only for
			// characters that are not inventory copies.
			InvokeRepeating("SemiSlowUpdate", 0.3f, 0.3f);
			InvokeRepeating("SlowUpdate", 1, 1);
			myHeadWeaponPos = myHeadWeapon.transform.position;
		}
		murderWord.SetActive(canDisplayMurderWord);
		murderWord.transform.localScale = Vector3.zero;

		// Picks the spell to extend from: the first spell when nothing has been learned, otherwise
		// the last learned one. With 3 learned this is allSpells[2]. allSpells must be non-empty
		// and at least as long as the learned list.
		if (allCurrentSpellNames.Count == 0)
		{
			SetStartSkillLevel(allSpells[0]);
		}
		else
		{
			SetStartSkillLevel(allSpells[allCurrentSpellNames.Count - 1]);
		}
		GenerateBaseName();

		// GenerateSpellText creates letters at zero scale; this flag lets each SpellLetter grow
		// itself in.
		foreach (     SpellLetter newSpell    in     allSpellContainers[0].allSpellLetters     )
		{
			newSpell.isScalingIn = true;
		}

		SetupPortraits();
		hasSetup = true;
		// Miss text comes from the save manager's word lookup, upper-cased with "!" added.
		missText.text = myGameManager.mySaveManager.ReturnLookup("word", "miss").ToUpper() + "!";
	}

	public void ResetShield()
	{
		myHand.myAnimator.SetBool("isShield", false);
	}

	public void ResetBattleStats()
	{
		cooldownSpeed = 0;
		futureDamageModifier = 0;
		targetGlowAlpha = 0;
		currentEnemyPotentialDamage = 0;
		currentSkillPotentialDamage = 0;
	}

	/// <summary>
	/// Plays a clip after a delay and animates talking for its length.
	/// </summary>
	public void Emote(AudioClip _targClip, float _delay)
	{
		StartCoroutine(EmoteDelayed(_targClip, _delay));
	}

	IEnumerator EmoteDelayed(AudioClip _targClip, float _delay)
	{
		yield return new WaitForSeconds(_delay);
		// The mouth stops half a second before the clip ends; for a clip shorter than 0.5 seconds
		// the timer starts negative and no talking is shown.
		talkingTimer = _targClip.length - 0.5f;
		myGameManager.myAudioManager.PlayClip(_targClip);
	}

	/// <summary>
	/// Chooses the next skill to earn, allSpells[allCurrentSpellNames.Count], and looks up its
	/// detection name in the spell manager, ignoring case. When every skill is learned or
	/// _doesLoadBlank is true, both current names keep their old values. If no stats entry matches,
	/// the raw name changes but currentSpellName does not.
	/// </summary>
	void SetSpellName(bool _doesLoadBlank)
	{
		if (allSpells.Count > allCurrentSpellNames.Count && !_doesLoadBlank)
		{
			var x = 0;
			currentRawSpellName = allSpells[allCurrentSpellNames.Count];
			foreach (     SpellManager.SpellStats newSpell      in    myGameManager.mySpellManager.allSpells   )
			{
				if (newSpell.spellName.ToLower() == currentRawSpellName.ToLower())
				{
					currentSpellName = newSpell.spellDetectionName;
					break;
				}
				x++;
			}
		}
	}

	/// <summary>
	/// Rebuilds the name letters from title plus name, but only while myName is shorter than 11
	/// characters. It always resets both HP values to myName.Length, which also restores full HP
	/// whether or not a rebuild happened.
	/// </summary>
	public void GenerateBaseName()
	{
		if (myName.Length < 11)
		{
			var storeText = "";
			if (allNameLetters.Count > 0)
			{
				foreach (char letter in myName)
				{
					storeText += letter;
				}
			}

			if (allNameLetters.Count > 0)
			{
				// The objects are gathered before the list is cleared so the list never holds
				// letters that are being destroyed.
				List<GameObject> allNameGameobjects = new List<GameObject>();
				foreach (NameDefinition letterObj in allNameLetters)
				{
					allNameGameobjects.Add(letterObj.gameObject);
				}

				allNameLetters.Clear();

				foreach (GameObject n in allNameGameobjects)
				{
					Destroy(n.gameObject);
				}
			}

			var offsetFixer = myTitle.Length;
			string tempName = myTitle + myName;
			// Cell width comes from the text manager for the full length, title included; cell
			// height is fixed at 22.
			var cellsize = myGameManager.myTextManager.GetCellSize(tempName.Length);
			hpLayout.cellSize = new Vector2(cellsize, 22);

			foreach (char letter in tempName)
			{
				GameObject letterObj = (GameObject)Instantiate(myNamePrefab).gameObject;
				NameDefinition myDefinition = letterObj.GetComponent<NameDefinition>();

				allNameLetters.Add(myDefinition);

				// SetParent with worldPositionStays false keeps the prefab's local layout under
				// the grid container.
				myDefinition.transform.SetParent(nameContainer.transform, false);
				myDefinition.myCharacter = this;

				myDefinition.myText.text = letter.ToString().ToUpper();
				myDefinition.storedText = letter.ToString();
				myDefinition.isActive = true;
			}

		}

		// Title letters are excluded, so HP equals the length of the bare name.
		nameHP = myName.Length;
		totalNameHP = nameHP;
	}

	/// <summary>
	/// Level-up preview: it rebuilds the letters as title + name + _addChar without changing
	/// myName, and raises nameHP by one so the added letter counts as live. levelUpTempName ends up
	/// holding the last letter created. FillInTempName is meant to follow and commit the character.
	/// </summary>
	public void GenerateTempName(string _addChar)
	{
	    if (myName.Length < 11)
    	{
            var storeText = "";

	       if (allNameLetters.Count > 0)
	       {
	            foreach (NameDefinition letter in allNameLetters)
	            {
	                storeText += letter.storedText;
	            }
	        }

	        if (allNameLetters.Count > 0)
	        {
	        		List <GameObject>allNameGameobjects = new List<GameObject>();
	        		foreach (NameDefinition letterObj in allNameLetters)
	        		{
	        			allNameGameobjects.Add(letterObj.gameObject);
	        		}

	           allNameLetters.Clear();

 	           foreach (GameObject n in allNameGameobjects)
 	           {
 	               Destroy(n.gameObject);
 	           }
	        }

			var offsetFixer = myTitle.Length;
			string tempName = myTitle + myName + _addChar;
			var cellsize = 0f;
			// Cell width steps down as the preview grows: 7 or fewer letters give 22.7, 8 give
			// 19.57, 9 give 17.5, 10 give 15.6 and 11 give 14.2.
			if (tempName.Length <= 7)
			{
				cellsize = 22.7f;
			}
			if (tempName.Length == 8)
			{
				cellsize = 19.57f;
			}
			if (tempName.Length == 9)
			{
				cellsize = 17.5f;
			}
			if (tempName.Length == 10)
			{
				cellsize = 15.6f;
			}
			if (tempName.Length == 11)
			{
				cellsize = 14.2f;
			}

			hpLayout.cellSize = new Vector2(cellsize, 22);

            foreach (char letter in tempName)
	        {
	            GameObject letterObj = (GameObject)Instantiate(myNamePrefab).gameObject;
	            NameDefinition myDefinition = letterObj.GetComponent<NameDefinition>();

	            allNameLetters.Add(myDefinition);

	            myDefinition.transform.parent = nameContainer.transform;
	            myDefinition.myCharacter = this;

	            myDefinition.myText.text = letter.ToString().ToUpper();
	            myDefinition.storedText = letter.ToString();
	            myDefinition.isActive = true;
				levelUpTempName = myDefinition;
	        }
			nameHP++;
	    }
	}

	/// <summary>
	/// Commits the previewed character. totalNameHP first copies the nameHP raised by
	/// GenerateTempName, then GenerateBaseName rebuilds and resets both values to the new length.
	/// For example, "ANNA" at 4 HP, previewed with "S", becomes "ANNAS" at 5 out of 5.
	/// </summary>
	public void FillInTempName(string _addChar)
	{
		myName += _addChar;
		totalNameHP = nameHP;
		UpdateDamageText(false);
		GenerateBaseName();
	}

	/// <summary>
	/// Heal clamps to totalNameHP, so healing by the full name length refills HP and also revives a
	/// dead character.
	/// </summary>
	public void ResetHealth()
	{
		Heal(myName.Length);
	}

	/// <summary>
	/// Destroys the letters in container 0 and, unless _doesLoadBlank is true, spells
	/// currentSpellName left to right inside rightContainer. Longer words are packed tighter and
	/// shifted left. For a 10-letter word sizeFixer is 1, spacing is 18, the word shifts 24 left
	/// and x scale is about 0.63. For 5 letters sizeFixer is 0.5, spacing is 21, there is no shift
	/// and x scale is about 0.72.
	/// </summary>
	public void GenerateSpellText(bool _doesLoadBlank)
	{
		List<GameObject> allLetters = new List<GameObject>();
		foreach (     SpellLetter    containerObj    in    allSpellContainers[0].allSpellLetters    )
		{
			allLetters.Add(containerObj.gameObject);
		}

		allSpellContainers[0].allSpellLetters.Clear();
		foreach (GameObject n in allLetters)
		{
			Destroy(n);
		}

		if (!_doesLoadBlank)
		{
			var currPos = 0;
			// sizeFixer is the word length divided by 10; it shrinks both spacing and scale as the
			// word grows.
			float sizeFixer = (float)currentSpellName.Length / 10;
			Vector2 positionOffset = Vector2.zero;
			if (currentSpellName.Length > 8)
			{
				positionOffset = new Vector2((currentSpellName.Length - 8) * 12, 0);
			}

			foreach (char letter in currentSpellName)
			{
				GameObject letterObj = (GameObject)Instantiate(myGameManager.spellLetterPrefab).gameObject;
				SpellLetter currLetter = letterObj.GetComponent<SpellLetter>();

                letterObj.transform.parent = rightContainer.transform;
				letterObj.transform.localPosition = rightContainer.offsetMin - positionOffset + new Vector2(currPos * (24 - sizeFixer * 6) - 9, 64);
				// Letters start invisible; they appear once isScalingIn is set by Setup or
				// LoadSpellDelayed.
				letterObj.transform.localScale = Vector3.zero; 
				currLetter.baseScale = new Vector3(0.8f - sizeFixer / 6, 0.7f, 0.7f);
				currLetter.myChar = this;
				currLetter.myBaseText = letter.ToString();
				currLetter.myText.text = letter.ToString();
				// basePos records the computed slot so each letter can animate relative to it.
				currLetter.basePos = currLetter.transform.localPosition;
				// The memory flag depends only on the word, so every letter of one spell gets the
				// same value.
				currLetter.isMemory = myGameManager.mySpellManager.IsSkillMemory(myGameManager.mySpellManager.ReturnRawSkillName(currentSpellName, true));

				allSpellContainers[0].allSpellLetters.Add(currLetter);
				                currLetter.UpdateVisuals();
				currPos++;

			}

			// Restores reveal state after the rebuild; see savedRevealString for the matching
			// rule.
			foreach (     SpellLetter revealLetter    in    allSpellContainers[0].allSpellLetters     )
			{
				if (savedRevealString != "" && currentSpellName == savedRevealStringSpell)
				{
					foreach (char letter in savedRevealString)
					{
						if (revealLetter.myBaseText.ToLower() == letter.ToString().ToLower())
						{
							revealLetter.hasRevealed = true;
							revealLetter.UpdateVisuals();

						}
					}
				}
			}
			currPos = 0;
		}
	}

	/// <summary>
	/// Rebuilds the spell letters like GenerateSpellText, without the memory flag or the blank
	/// option. It also sets myName to the stored text of every current name letter, title letters
	/// included, plus _addChar. Both HP values are set to 0, so the closing UpdateDamageText
	/// switches off every letter past the title.
	/// </summary>
	public void GenerateBaseText(string _addChar)
	{
		var storeText = "";

		if (allNameLetters.Count > 0)
		{
			foreach (NameDefinition letter in allNameLetters)
			{
				storeText += letter.storedText;
			}
		}

		List<GameObject> allLetters = new List<GameObject>();
		foreach (     SpellLetter containerObj    in    allSpellContainers[0].allSpellLetters    )
		{
			allLetters.Add(containerObj.gameObject);
		}

		allSpellContainers[0].allSpellLetters.Clear();
		foreach (GameObject n in allLetters)
		{
			Destroy(n);
		}


		var count = 0;
		float sizeFixer = (float)currentSpellName.Length / 10;
		Vector2 positionOffset = Vector2.zero;
		if (currentSpellName.Length > 8)
		{
			positionOffset = new Vector2((currentSpellName.Length - 8) * 12, 0);
		}

		nameHP = 0;
		myName = (storeText) + _addChar;
		totalNameHP = nameHP;

		foreach (char letter in currentSpellName)
		{
			GameObject letterObj = (GameObject)Instantiate(myGameManager.spellLetterPrefab).gameObject;
			SpellLetter currLetter = letterObj.GetComponent<SpellLetter>();
			letterObj.transform.parent = rightContainer.transform;
			letterObj.transform.localPosition = rightContainer.offsetMin - positionOffset + new Vector2(count * (24 - sizeFixer * 6) - 9, 64);
			letterObj.transform.localScale = Vector3.zero; 
			currLetter.baseScale = new Vector3(0.8f - sizeFixer / 6, 0.7f, 0.7f);
			currLetter.myChar = this;
			currLetter.myBaseText = letter.ToString();
			currLetter.myText.text = letter.ToString();
			currLetter.basePos = currLetter.transform.localPosition;
			allSpellContainers[0].allSpellLetters.Add(currLetter);
            currLetter.UpdateVisuals();
			count++;
		}

		foreach (SpellLetter revealLetter in allSpellContainers[0].allSpellLetters)
		{
			if (savedRevealString != "" && currentSpellName == savedRevealStringSpell)
			{
				foreach (char letter in savedRevealString)
				{
					if (revealLetter.myBaseText.ToLower() == letter.ToString().ToLower())
					{
						revealLetter.hasRevealed = true;
						revealLetter.UpdateVisuals();
					}
				}
			}
		}

		UpdateDamageText(false);
	}

	/// <summary>
	/// Finds the first occurrence of _rawSkillName in allSpells and takes the entry offsetter
	/// places later, clamped to the last index. The result is false only when a spell-manager entry
	/// with that name has an assignedLevel above the party's skill level. With [a,b,c], "a" and
	/// offset 1 checks b; "c" and offset 1 clamps back to c itself; offset 0 always checks the
	/// named skill.
	/// </summary>
	public bool isNextSkillUnLocked(string _rawSkillName, int offsetter)
	{
		bool isPossible = true;
		var storeThis = "";
		var countSpell = 0;

		foreach (string newSpell in allSpells)
		{
			if (newSpell == _rawSkillName && countSpell < allSpells.Count + offsetter)
			{
				Mathf.Clamp(countSpell + offsetter, 0, allSpells.Count);
				storeThis = allSpells[Mathf.Clamp(countSpell + offsetter, 0, allSpells.Count - 1)];
				break;
			}
			countSpell++;
		}

		foreach (SpellManager.SpellStats newSpell in myGameManager.mySpellManager.allSpells)
		{
			if (newSpell.spellName == storeThis && newSpell.assignedLevel > myGameManager.partySkillLevel)
			{
				isPossible = false;
				break;
			}
		}
		return isPossible;
	}

	/// <summary>
	/// Returns "max" when the skill after _rawSkillName is locked. Otherwise, if the skill itself
	/// is within party level, it returns its position in allSpells compared with the learned count:
	/// "lower" for already earned, "equal" for the next to earn, and "higher" for beyond that. With
	/// 2 learned and [a,b,c,d], b gives lower, c gives equal and d gives higher. A skill above
	/// party level gets none of these labels.
	/// </summary>
	public string CheckSkillCap(string _rawSkillName)
	{
		var storeThis = "";
		var countSpell = 0;
		bool isPossible = isNextSkillUnLocked(_rawSkillName, 1);
		var canGetNext = allCurrentSpellNames.Count;

		if (isPossible)
		{
			foreach (SpellManager.SpellStats newSpell in myGameManager.mySpellManager.allSpells)
			{
				if (newSpell.spellName == _rawSkillName)
				{
					if (newSpell.assignedLevel <= myGameManager.partySkillLevel)
					{
						foreach (string spell in allSpells)
						{
							if (_rawSkillName == spell)
							{
								if (countSpell < canGetNext)
								{
									storeThis = "lower";
								}
								if (countSpell == canGetNext)
								{
									storeThis = "equal";
								}
								if (countSpell > canGetNext)
								{
									storeThis = "higher";
								}
							}
							countSpell++;
						}
					}
				}
			}
		}
		else 
		{
			storeThis = "max";
		}
		return storeThis;
	}

	/// <summary>
	/// Extends from the given spell when its successor is unlocked, otherwise from the last learned
	/// spell (index 0 when none are learned).
	/// </summary>
	public void SetStartSkillLevel(string _currSpellName)
	{
		bool isCheck = isNextSkillUnLocked(_currSpellName, 1);
		if (isCheck)
		{
			ExtendSkillLevel(false, false, _currSpellName);
		}
		else
		{
			ExtendSkillLevel(false, false, allSpells[Mathf.Max(allCurrentSpellNames.Count - 1, 0)]);
		}
	}

	/// <summary>
	/// The spell shown comes from SetSpellName, which reads the learned count, so _currSpellName
	/// only decides isCheck and which spell NewSpell announces. NewSpell is told to pause when the
	/// successor is locked. CheckMaxSkills runs last so the bar visibility reflects the new current
	/// spell.
	/// </summary>
	public void ExtendSkillLevel(bool _doesLevel, bool _doesLoadNext, string _currSpellName)
	{
		bool isCheck = isNextSkillUnLocked(_currSpellName, 1);

		CheckSkillCap(_currSpellName);

		SetSpellName(false);
		GenerateSpellText(false);
		if (_doesLoadNext)
		{
			NewSpell(_currSpellName, !isCheck);
		}

		CheckMaxSkills();
	}

	/// <summary>
	/// Uses offset 0, so the check is on currentRawSpellName itself. When that skill is above party
	/// level, hasNoMoreSkills becomes true and Update hides the spell bar.
	/// </summary>
	public void CheckMaxSkills()
	{
		if (isNextSkillUnLocked(currentRawSpellName, 0))
		{
			hasNoMoreSkills = false;
		}
		else
		{
			hasNoMoreSkills = true;
		}
	}

	/// <summary>
	/// Compares lower-cased raw skill names, so a skill already learned under any casing is
	/// ignored. Only the first allSpells.Count learned entries are compared. A new skill is stored
	/// lower-cased, which advances the index SetSpellName reads, and the reveal animation starts.
	/// </summary>
	public void NewSpellDiscovered(string _spellName, bool _doesAutoLoadNew, bool _isInstant, string _optionalRevealString, bool _doesPauseAfterLoading, bool _doesShowBrainIcon)
	{
		var hasSpell = false;
		var countDown = 0;
		var currentSkillName = myGameManager.mySpellManager.ReturnRawSkillName(_spellName, true).ToLower();

		foreach (string newSpell in allCurrentSpellNames)
		{
			if (countDown < allSpells.Count)
			{
				if (myGameManager.mySpellManager.ReturnRawSkillName(newSpell, true).ToLower() == currentSkillName)
				{
					hasSpell = true;
					break;
				}
				countDown++;
			}
		}
		if (!hasSpell)
		{
			allCurrentSpellNames.Add((currentSkillName).ToLower());
			LoadNewSpell(_isInstant, _optionalRevealString, _doesPauseAfterLoading);
		}



		CheckMaxSkills();
	}

	public void LoadNewSpell(bool _isInstant, string _optionalRevealString, bool _doesPauseAfterLoading)
	{
		StartCoroutine(LoadSpellDelayed(_isInstant, _optionalRevealString, _doesPauseAfterLoading));
	}

	/// <summary>
	/// Timed reveal of the next spell word. Waits are 0.1, 1.6, 0.3, 0.7 and 5 seconds, and all of
	/// them are multiplied by 0 when _isInstant is true. The main bar is blocked before the letters
	/// are rebuilt and unblocked afterwards, so the word is swapped while hidden and then scales
	/// in. The big brain only shows in the non-instant case.
	/// </summary>
	IEnumerator LoadSpellDelayed(bool _isInstant, string _optionalRevealString, bool _doesPauseAfterLoading)
	{
		int multi = 1;
		if (_isInstant)
		{
			multi = 0;
		}
		else
		{
			isBigBrainVisible = true;
		}
		yield return new WaitForSeconds(0.1f * multi);
		newSpellFader = 0.7f;
		yield return new WaitForSeconds(1.6f * multi);
		isBlockingMainBar = true;
		yield return new WaitForSeconds(0.3f * multi);
		SetSpellName(false);
		GenerateSpellText(false);
		yield return new WaitForSeconds(0.7f * multi);
		isBlockingMainBar = false;
		foreach (     SpellLetter    letter    in    allSpellContainers[0].allSpellLetters    )
		{
			letter.isScalingIn = true;	
		}

		yield return new WaitForSeconds(5f * multi);
		isBigBrainVisible = false;
		newSpellFader = 0;
		myGameManager.mySaveManager.CheckAllFlags(false);
	}

	/// <summary>
	/// Runs every 0.3 seconds: it picks a new head-bob target between -6 and 6, flips
	/// healthBarColor, picks a clock tilt of up to 5 degrees per axis, and rechecks spell
	/// completion.
	/// </summary>
	void SemiSlowUpdate()
	{
		headTargetY = Random.Range(6f, -6f);
		healthBarColor *= -1f;
		subtleRot = Quaternion.Euler(new Vector3(Random.Range(-10f, 10f), Random.Range(-10f, 10f), Random.Range(-10f, 10f)) / 2);
		CheckSkillCompletion();
	}

	/// <summary>
	/// True when every letter in container 0 is revealed; an empty container also counts as filled.
	/// While filled, filledOffset swings between +5 and -5 on each tick; otherwise it rests at 0.
	/// </summary>
	void CheckSkillCompletion()
	{
		bool output = true;
		foreach (     SpellLetter revealLetter    in    allSpellContainers[0].allSpellLetters     )
		{
			if (!revealLetter.hasRevealed)
			{
				output = false;
				break;
			}
		}
		hasFilledCurrentSpell = output;
		if (!hasFilledCurrentSpell)
		{
			filledOffset = 0;
		}
		else
		{
			filledOffsetBase *= -1;
			filledOffset = filledOffsetBase;
		}

		CheckMaxSkills();
	}

	/// <summary>
	/// Runs once a second and picks a new idle-blend target between 0 and 1 and a new skull wobble
	/// of up to 15 degrees per axis.
	/// </summary>
	void SlowUpdate()
	{
		idleBlend = Random.Range(0f, 1f);
		sublteSkullRot = new Vector3(Random.Range(-15f, 15f), Random.Range(-15f, 15f), Random.Range(-15f, 15f));
	}

	/// <summary>
	/// Inventory copies never record the skill tree as open.
	/// </summary>
	public void ActivateSkillTree(bool isActive)
	{
		if (!isInventory)
		{
			isSkillTreeOpen = isActive;
		}
	}

	/// <summary>
	/// Ends the cooldown and clears the temporary defences: invincibility, agro, agro avoidance and
	/// damage on cooldown. It zeroes the miss text targets and lowers the shield when a hand and
	/// animator exist, then lets the spell manager apply its cooldown-reset skills for this
	/// character.
	/// </summary>
	public void ResetCooldown()
	{
		tempActivation = 0;
		isInvincible = false;
		isDrawingAgro = false;
		isAvoidingAgro = false;
		isOnCoolDown = false;
		doesDoDamageOnCooldown = false;
		cooldownTimer = 0;
		missFader = 0;
		missScaler = 0;
		StopCoroutine(MissDelayed());
		if (myHand)
		{
			if (myHand.myAnimator)
			{
				myHand.myAnimator.SetBool("isShield", false);
			}
		}
		myGameManager.mySpellManager.CheckResetCooldownSkills(myID);
	}

	/// <summary>
	/// A boost replaces the current one only when it is at least as strong; an equal boost just
	/// renews the duration. With 30 active, a 20 is ignored and a 30 restarts the timer.
	/// </summary>
	public void SetCooldownSpeed(int _cooldownSpeed, float _cooldownSpeedLength)
	{
		if (cooldownSpeed <= _cooldownSpeed)
		{
			cooldownSpeed = _cooldownSpeed;
			cooldownSpeedTimer = _cooldownSpeedLength;
		}
	}

	/// <summary>
	/// Hides the big brain, clears the spell fader and picks the clock texture for the current play
	/// mode.
	/// </summary>
	public void ReadyForCombat()
	{
		isBigBrainVisible = false;
		newSpellFader = 0;
		if (myGameManager.mySaveManager.turnBased)
		{
			myCircularRend.material.SetTexture("_diffuse", turnbasedCircularTex);
		}
		else
		{
			myCircularRend.material.SetTexture("_diffuse", realtimeCircularTex);
		}
	}

	/// <summary>
	/// Besides swapping the clock texture, it restarts the cooldown at 1 whenever the mode differs
	/// from the last one seen. Because isTurnbased starts false, the first call in turn-based mode
	/// counts as a change.
	/// </summary>
	public void SwapTurnBased()
	{
		if (myGameManager.mySaveManager.turnBased)
		{
			myCircularRend.material.SetTexture("_diffuse", turnbasedCircularTex);
		}
		else
		{
			myCircularRend.material.SetTexture("_diffuse", realtimeCircularTex);
		}

		if (myGameManager.mySaveManager.turnBased != isTurnbased)
		{
			isTurnbased = myGameManager.mySaveManager.turnBased;
			cooldownTimer = 1;
		}
	}

	/// <summary>
	/// Called per turn in turn-based play. _multi scales only the cooldown step; the speed and agro
	/// timers lose one step each. Values may end below zero, and Update handles them as expired.
	/// </summary>
	public void UpdateTurnBasedStats(int _multi)
	{
		if (cooldownTimer > 0)
		{
			cooldownTimer -= myGameManager.turnbasedSubtract * _multi;
		}
		if (cooldownSpeedTimer > 0)
		{
			cooldownSpeedTimer -= myGameManager.turnbasedSubtract;
		}
		if (agroTimer > 0)
		{
			agroTimer -= myGameManager.turnbasedSubtract;
		}
	}

	/// <summary>
	/// Started by name so the pulse runs as a separately tracked coroutine.
	/// </summary>
	public void PulseMurderWord()
	{
		StartCoroutine("DelayedPulseMuderWord");
	}

	/// <summary>
	/// Adds 0.4 to the murder word's target scale for 0.2 seconds.
	/// </summary>
	IEnumerator DelayedPulseMuderWord()
	{

		murderAddScaler = 0.4f;
		yield return new WaitForSeconds(0.2f);
		murderAddScaler = 0;
	}

	/// <summary>
	/// Per-frame easing of every HUD element toward the targets set elsewhere, plus the real-time
	/// countdowns for cooldown, speed boost, agro, damage add and multi-hit. Does nothing until
	/// Setup has set hasSetup.
	/// </summary>
	void Update()
	{
		if (hasSetup)
		{
			HighlightHealthDamage();

			worldPortraitContainer.transform.rotation = Quaternion.Lerp(worldPortraitContainer.transform.rotation, Quaternion.Euler(portraitContainerRot), Time.deltaTime * 5f);
			worldPortraitContainer.transform.localScale = Vector3.Lerp(worldPortraitContainer.transform.localScale, Vector3.one * (portraitBaseScale + portraitContainerScale), Time.deltaTime * 24f);
			portraitTintLerp = Mathf.Lerp(portraitTintLerp, portraitTint, Time.deltaTime * 3);
			myPortraitRend.material.SetFloat("_Darken", portraitTintLerp);

			missText.color = new Color(1, 1, 1, Mathf.Lerp(missText.color.a, missFader, Time.deltaTime * 12));
			missText.transform.localScale = Vector3.Lerp(missText.transform.localScale, new Vector3(-missScaler, missScaler, missScaler) * 0.1f, Time.deltaTime * 12);

			filledOffsetVar = Mathf.Lerp(filledOffsetVar, filledOffset, Time.deltaTime * 1);

			menuScrollerBlocker -= 1 * Time.deltaTime;

			var tempToggle = false;

			if (isOnCoolDown)
			{
				if (!myGameManager.mySaveManager.turnBased && !myGameManager.isIngamePaused("battle"))
				{
					// Real-time cooldown drain; it is frozen in turn-based mode and while the
					// battle is paused.
					cooldownTimer -= (0.1f + cooldownSpeed / 100) * Time.deltaTime;
				}
				tempToggle = true;

				// Turn-based cooldown ends once the timer is below half a turn step, real-time
				// once it is below zero. With a step of 0.25, a turn-based timer ends below 0.125.
				// It then re-checks effects for the currently typed spell and resets.
				if (cooldownTimer < myGameManager.turnbasedSubtract/2 && myGameManager.mySaveManager.turnBased || cooldownTimer < 0 && !myGameManager.mySaveManager.turnBased)
				{
					isOnCoolDown = false;
					myGameManager.CheckEffects(myGameManager.currentTypedSpell);
					ResetCooldown();
				}

				if (isDead)
				{
					tempToggle = false;
				}

			}
			else
			{
				tempToggle = false;
			}

			if (isDead)
			{
				futureDamageModifier = 0;
				multiHitAccumulator = 0;
			}

			damageAddText.text = "+" + futureDamageModifier;
			if (futureDamageModifier > 0)
			{
				damageAddObject.transform.localScale = Vector3.Lerp(damageAddObject.transform.localScale, Vector3.one, Time.deltaTime * 11);
			}
			else
			{
				damageAddObject.transform.localScale = Vector3.Lerp(damageAddObject.transform.localScale, Vector3.zero, Time.deltaTime * 11);
			}

			// Damage bonus decay only happens with no enemy loaded, so a bonus earned in combat
			// lasts until the fight ends.
			if (!myGameManager.currentlyLoadedEnemy)
			{
				if (futureDamageModifier > 0)
				{
					if (damageAddCooldown > 0)
					{
						damageAddCooldown -= Time.deltaTime * 0.15f;
					}
					else
					{
						futureDamageModifier = 0;
					}
				}
			}

			if (canDisplayMurderWord)
			{
				if (multiHitAccumulator > 0)
				{
					murderWord.transform.localScale = Vector3.Lerp(murderWord.transform.localScale, Vector3.one * (1 + murderAddScaler), Time.deltaTime * 11);
				}
				else
				{
					murderWord.transform.localScale = Vector3.Lerp(murderWord.transform.localScale, Vector3.zero, Time.deltaTime * 11);
				}
				murderWordText.text = "+" + multiHitAccumulator;

				if (!myGameManager.currentlyLoadedEnemy)
				{
					if (multiHitAccumulator > 0)
					{
						if (multiSubtractor <= 0)
						{
							multiHitAccumulator-= 1;
							multiSubtractor = 0.3f;
						}
						else
						{
							multiSubtractor -= Time.deltaTime * 0.5f;
						}
					}
				}
			}



			// The clock is shown only while on cooldown and alive, enlarged by any PulseClock
			// throb.
			if (tempToggle)
			{
				cooldownTimerObj.transform.localScale = Vector3.Lerp(cooldownTimerObj.transform.localScale, new Vector3(1 + circularScale, 1 + circularScale, 0.3f + circularScale / 2), Time.deltaTime * 25);
			}
			else
			{
				cooldownTimerObj.transform.localScale = Vector3.Lerp(cooldownTimerObj.transform.localScale, Vector3.zero, Time.deltaTime * 25);
			}
			cooldownTimerObj.transform.rotation = Quaternion.Lerp(cooldownTimerObj.transform.rotation, subtleRot, Time.deltaTime * 0.4f);


			if (cooldownSpeedTimer <= 0)
			{
				cooldownSpeed = 0;
				cooldownSpeedTurnbased = 0;
			}
			else
			{
				if (!myGameManager.mySaveManager.turnBased)
				{
					cooldownSpeedTimer -= 1.2f * Time.deltaTime;
				}
			}

			// Agro keeps the hand raised until its timer runs out, then drops agro and lowers the
			// shield.
			if (isDrawingAgro)
			{
				if (!myGameManager.mySaveManager.turnBased)
				{
					agroTimer -= 1.2f * Time.deltaTime;
				}
				if (agroTimer <= 0)
				{
					isDrawingAgro = false;
					tempActivation = 0;
					myHand.myAnimator.SetBool("isShield", false);
				}
				else
				{
					tempActivation = 99;
				}
			}

			if (isInvincible)
			{
				myHand.myAnimator.SetBool("isShield", true);
				tempActivation = 99;
			}

			targetGlow.color = Color.Lerp(targetGlow.color, new Color(1, 1, 1, targetGlowAlpha), Time.deltaTime * 5);
			targetGlowUpper.color = targetGlow.color;

			// The little brain shows only when the 1234 prompts are allowed and the crypt master
			// is inactive; it grows and sparks when this character's brain panel is the open one.
			if (!myGameManager.block1234 && myGameManager.canShow1234 && !myGameManager.myCryptMaster.isCryptMasterActivated)
			{
				if (myID == myGameManager.myBrainController.currentCharOpenID && myGameManager.myBrainController.isActive)
				{
					littleBrain.transform.localScale = Vector3.Lerp(littleBrain.transform.localScale, Vector3.one * 1.3f, Time.deltaTime * 25);
					brainSpark.transform.localScale = Vector3.Lerp(brainSpark.transform.localScale, Vector3.one * 1.5f, Time.deltaTime * 8);
				}
				else
				{
					littleBrain.transform.localScale = Vector3.Lerp(littleBrain.transform.localScale, Vector3.one, Time.deltaTime * 25);
					brainSpark.transform.localScale = Vector3.Lerp(brainSpark.transform.localScale, Vector3.zero, Time.deltaTime * 25);
				}
			}
			else
			{
				littleBrain.transform.localScale = Vector3.Lerp(littleBrain.transform.localScale, Vector3.zero, Time.deltaTime * 25);
				brainSpark.transform.localScale = Vector3.Lerp(brainSpark.transform.localScale, Vector3.zero, Time.deltaTime * 25);
			}

			if (isBigBrainVisible)
			{
				littleBrain.transform.localPosition = Vector3.Lerp(littleBrain.transform.localPosition, smallBrainPos + new Vector3(0,8,0), Time.deltaTime * 5);
				brainSpark.transform.localScale = Vector3.Lerp(brainSpark.transform.localScale, Vector3.one * 2, Time.deltaTime * 2);
			}
			else
			{
				littleBrain.transform.localPosition = Vector3.Lerp(littleBrain.transform.localPosition, smallBrainPos, Time.deltaTime * 5);
				if (!isSpellsOpen)
				{
					brainSpark.transform.localScale = Vector3.Lerp(brainSpark.transform.localScale, Vector3.one * 0.0001f, Time.deltaTime * 2);
				}
			}
			// The spark spins by one degree every frame.
			brainSpark.transform.rotation = Quaternion.Euler(new Vector3(brainSpark.transform.eulerAngles.x,brainSpark.transform.eulerAngles.y,brainSpark.transform.eulerAngles.z + 1));

			if (myMenuScroller.isOpen)
			{
				myDiscoveredText.color = new Color(myDiscoveredText.color.r, myDiscoveredText.color.g, myDiscoveredText.color.b, Mathf.Lerp(myDiscoveredText.color.a, discoveredTextFade, Time.deltaTime * 4));
			}

			// The clock animation is paused and scrubbed by hand to 1 minus cooldownTimer. A timer
			// of 0.25 shows the clip and radial fill at 0.75.
			float tempInt = Mathf.Clamp(1f - cooldownTimer, 0, 1);
			myCircularAnimator.speed = 0;
			if (myCircularAnimator.gameObject.activeInHierarchy)
			{
				myCircularAnimator.Play("clockloop01", 0, tempInt);
			}
			myCircularRadialImage.fillAmount = tempInt;
			headHoriLerpX = Mathf.Lerp(headHoriLerpX, headHoriX, Time.deltaTime * 5);

			float tempNameRightAlpha = 0f;
			// With an enemy loaded, the bar blocked or the character dead, the spell bar collapses
			// to 45 below its bottom edge, the HP bar rises 52, and the spell letters shrink to
			// zero. Out of combat the cooldown is forced off every frame.
			if (myGameManager.currentlyLoadedEnemy != null || isBlockingMainBar || isDead)
			{
				rightContainer.offsetMax = Vector2.Lerp(rightContainer.offsetMax, new Vector2(rightContainer.offsetMax.x, rightContainer.offsetMin.y - 45), Time.deltaTime * 12);
				hpBarOffset = 52;
				myHitEffect.gameObject.SetActive(false);
				cooldownTimerObj.SetActive(true);
				targetGlow.transform.localEulerAngles = new Vector3(targetGlow.transform.localEulerAngles.x, targetGlow.transform.localEulerAngles.y, targetGlow.transform.localEulerAngles.z + 0.4f);
				targetGlowUpper.transform.localEulerAngles = new Vector3(targetGlowUpper.transform.localEulerAngles.x, targetGlowUpper.transform.localEulerAngles.y, targetGlowUpper.transform.localEulerAngles.z + 0.2f);
				tempNameRightAlpha = 0f;
			}
			else
			{
				if (hasNoMoreSkills)
				{
					rightContainer.offsetMax = Vector2.Lerp(rightContainer.offsetMax, new Vector2(rightContainer.offsetMax.x, rightContainer.offsetMin.y - 45), Time.deltaTime * 12);
					tempNameRightAlpha = 0f;
					hpBarOffset = 52;
				}
				else
				{
					rightContainer.offsetMax = Vector2.Lerp(rightContainer.offsetMax, new Vector2(rightContainer.offsetMax.x, offsetMaxRight), Time.deltaTime * 12);
					tempNameRightAlpha = 1f;
					hpBarOffset = 0;
				}
				cooldownTimerObj.SetActive(false);
				isOnCoolDown = false;
				cooldownTimer = 0;
			}

			// tempNameRightAlpha is 0 or 1 and is used as each spell letter's additional scale,
			// hiding the letters while the bar is collapsed.
			foreach (SpellSubContainer container in allSpellContainers)
			{
				foreach (SpellLetter testLetter in container.allSpellLetters)
				{
					testLetter.additionalScale = tempNameRightAlpha;
				}
			}

			// The HP container follows 5 above the spell bar's top edge plus hpBarOffset, or parks
			// at y -100 while isBlockingHealthBar is set.
			var tempPositionBasis = Vector2.one * 0.000001f;
			if (isBlockingHealthBar)
			{
				tempPositionBasis = new Vector2(28, -100);
			}
			else
			{
				tempPositionBasis = new Vector2(28, rightContainer.offsetMax.y + 5 + hpBarOffset);
			}
			myHPContainer.transform.localPosition = Vector2.Lerp(myHPContainer.transform.localPosition, tempPositionBasis, Time.deltaTime * 32);

			// The portrait bar drops 100 below its rest height and shrinks while on cooldown, dead
			// or blocked.
			if (isOnCoolDown || isDead || isBlockingPortraitBar)
			{
				leftContainer.transform.localPosition = Vector2.Lerp(leftContainer.transform.localPosition, new Vector2(leftContainer.transform.localPosition.x, (offsetMaxLeft - 100)), Time.deltaTime * 12);
				leftContainer.transform.localScale = Vector3.Lerp(leftContainer.transform.localScale, Vector3.zero, Time.deltaTime * 3);
			}
			else
			{
				leftContainer.transform.localPosition = Vector2.Lerp(leftContainer.transform.localPosition, new Vector2(leftContainer.transform.localPosition.x, offsetMaxLeft), Time.deltaTime * 12);
				leftContainer.transform.localScale = Vector3.Lerp(leftContainer.transform.localScale, Vector3.one, Time.deltaTime * 3);
			}

			// The skull appears only for a dead character whose health bar is not blocked.
			if (!isBlockingHealthBar && isDead)
			{
				mySkull.transform.localScale = Vector3.Lerp(mySkull.transform.localScale, Vector3.one * 0.6f, Time.deltaTime * 2);
				mySkull.transform.localPosition = Vector3.Lerp(mySkull.transform.localPosition, skullStartPos, Time.deltaTime * 5);
				mySkull.gameObject.SetActive(true);
			}
			else
			{
				mySkull.transform.localScale = Vector3.Lerp(mySkull.transform.localScale, Vector3.zero, Time.deltaTime * 12);
				mySkull.transform.localPosition = Vector3.Lerp(mySkull.transform.localPosition, skullStartPos + new Vector3(0, offsetMaxLeft, 0), Time.deltaTime * 5);
				mySkull.gameObject.SetActive(false);
			}

			mySkull.transform.rotation = Quaternion.Lerp(mySkull.transform.rotation, Quaternion.Euler(sublteSkullRot), Time.deltaTime * 0.2f);

			talkingTimer -= 1 * Time.deltaTime;

			if (isDead)
			{
				myHeadMatTint = 0.05f;
			}
			else
			{
				myHeadMatTint = 1;
			}
			myHeadMatTintLerp = Mathf.Lerp(myHeadMatTintLerp, myHeadMatTint, Time.deltaTime * 25);
			myHeadMat.material.SetFloat("_Tint", myHeadMatTintLerp);

			if (isLimitActive)
			{
				limitScaleY = 1;
			}
			else
			{
				limitScaleY = 0.000001f;
			}

			if (talkingTimer > 0)
			{
				myPortraitHead.myAnimator.SetBool("isTalking", true);
				talkingVal = Mathf.Lerp(talkingVal, 1, Time.deltaTime * 22);
			}
			else
			{
				myPortraitHead.myAnimator.SetBool("isTalking", false);
				talkingVal = Mathf.Lerp(talkingVal, 0, Time.deltaTime * 8);
			}
			myPortraitHead.myAnimator.SetFloat("talkingVal", talkingVal);

			// Two-stage smoothing: LookAtCharacter pushes animHeadRot to 0 or 1, it drifts back to
			// the centre value 0.5, and animHeadRotTarg follows it faster. This gives a glance
			// that settles back to the centre.
			animHeadRotTarg = Mathf.Lerp(animHeadRotTarg, animHeadRot, Time.deltaTime * 6 * headAnimatorSpeed);
			animHeadRot = Mathf.Lerp(animHeadRot, 0.5f, Time.deltaTime * 0.5f * headAnimatorSpeed);
			myPortraitHead.myAnimator.SetFloat("headRot", animHeadRotTarg);

			idleBlendLerp = Mathf.Lerp(idleBlendLerp, idleBlend, Time.deltaTime * 0.6f);
			myPortraitHead.myAnimator.SetFloat("idleBlend", idleBlendLerp);

			myHead.transform.position = new Vector3(myHeadStartPos.x + headHoriLerpX, myHeadStartPos.y + headLerpY, myHeadStartPos.z);
			myHead.transform.rotation = Quaternion.Euler(new Vector3(0, 180, headHoriLerpX * 2));

			// Head bob follows the random target only while the party is not at its target and the
			// save's head-bob option is on; otherwise it settles to 0.
			if (!myGameManager.isAtTarget && myGameManager.mySaveManager.headBob)
			{
				headLerpY = Mathf.Lerp(headLerpY, headTargetY, Time.deltaTime * 15);
			}
			else
			{
				headLerpY = Mathf.Lerp(headLerpY, 0, Time.deltaTime * 15);
			}

			limitScaleLerpY = Mathf.Lerp(limitScaleLerpY, limitScaleY, Time.deltaTime * 15);
			tempActivation -= 1 * Time.deltaTime;

			// The hand sits at 0.15 while tempActivation lasts and at -0.40 afterwards; the head
			// weapon follows the hand's eased height.
			if (tempActivation > 0)
			{
				myHand.verticalHandOffset = 0.15f;
			}
			else
			{
				myHand.verticalHandOffset = -0.40f;
			}

			myHeadWeapon.transform.position = myHeadWeaponPos + new Vector3(0, myHand.verticalHandLerp * 40 - 50 + headLerpY / 2, 0);
			myHeadWeapon.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -24 + myHand.verticalHandLerp * 40));

			// hitFlash brightens the portrait backing and fades back toward black.
			portraitBacking.color = new Color(hitFlash, hitFlash, hitFlash, 1);
			hitFlash = Mathf.Lerp(hitFlash, 0, Time.deltaTime * 12);
		}
	}
		

	/// <summary>
	/// Shows "?" on every name letter, or restores each letter from its stored text.
	/// </summary>
	public void IsQuestionMarked(bool isActive)
	{
		if (isActive)
		{
			foreach (NameDefinition letter in allNameLetters)
			{
				letter.myText.text = "?";
			}

		}
		else
		{
			foreach (NameDefinition letter in allNameLetters)
			{
				letter.myText.text = letter.storedText.ToUpper();
			}
		}
	}

	/// <summary>
	/// Two throbs of the clock over 0.6 seconds.
	/// </summary>
	public void PulseClock()
	{
		StartCoroutine("PulseClockDelayed");
	}

	IEnumerator PulseClockDelayed()
	{
		circularScale = 0.3f;
		yield return new WaitForSeconds(0.15f);
		circularScale = 0;
		yield return new WaitForSeconds(0.15f);
		circularScale = 0.3f;
		yield return new WaitForSeconds(0.15f);
		circularScale = 0;
		yield return new WaitForSeconds(0.15f);
	}

	public void Cooldown(bool isCoolingDown)
	{
		isOnCoolDown = isCoolingDown;
	}


	/// <summary>
	/// Invincibility or the test bot's combat block turns a hit into a hand impact only. Otherwise,
	/// damage-on-cooldown deals damageOnCooldownAmount to the loaded enemy, and reset-on-cooldown
	/// is used up on the first hit taken during cooldown, ending the cooldown if the character is
	/// still alive.
	/// </summary>
	public void RecieveDamage(int _damage)
	{
		if (!isInvincible && !myGameManager.myTestBot.doesBlockCombat)
		{
			if (doesDoDamageOnCooldown)
			{
				if (isOnCoolDown)
				{
					if (myGameManager.currentlyLoadedEnemy)
					{
						myGameManager.currentlyLoadedEnemy.RecieveDamage(damageOnCooldownAmount, 0f, 0f, 0f, true, "", "", false);
					}
				}
			}

			if (doesResetOnCooldown)
			{
				if (isOnCoolDown)
				{
					if (!isDead)
					{
						print("resetting cooldown from charHUD");
						ResetCooldown();
						myGameManager.myEventManager.PlayEmote(myBaseName, 2.5f, "name");
					}
					doesResetOnCooldown = false;
				}
			}
			StartCoroutine(RecieveDamageDelayed(_damage));
		}
		else
		{
			myHand.verticalHandOffset = 0.3f;
			myHand.Impact();
		
		}
	}

	/// <summary>
	/// HP drops at once and is clamped at 0; death is triggered only once because isDead is checked
	/// first. The lost letters are hidden 0.7 seconds later, after the hit animation, and
	/// isBeingHit stays set for 2 more seconds.
	/// </summary>
	IEnumerator RecieveDamageDelayed(int _damage)
	{
		nameHP -= _damage;
		if (nameHP <= 0)
		{
			nameHP = 0;
		}

		myPortraitHead.myAnimator.SetTrigger("isWounded");

		isBeingHit = true;
		if (!isDead)
		{
			if (nameHP <= 0)
			{
				KillCharacter(true);
			}
		}
		myGameManager.ShakeCamera(0.3f, 1.0f);
		myHitEffect.StartAnim();

		if (myGameManager.currentlyLoadedEnemy)
		{
			myGameManager.mySpellManager.SpawnEffect(myHand.effectsMount, "hitEffectPlayer", 1, "Cryptmaster", Vector3.zero);	
		}
		StartCoroutine(PulsePortrait());


		headHoriX = Random.Range(-10f, 10f);
		yield return new WaitForSeconds(0.1f);
		myGameManager.myAudioManager.PlayPoolAudio(injuredPool);
		yield return new WaitForSeconds(0.4f);
		headHoriX = 0;
		yield return new WaitForSeconds(0.2f);

		UpdateDamageText(true);

		yield return new WaitForSeconds(2f);
		isBeingHit = false;
	}

	/// <summary>
	/// Tilts the portrait to -12 degrees and enlarges it for 0.6 seconds, then sets the rest
	/// rotation to (0,180,0).
	/// </summary>
	IEnumerator PulsePortrait()
	{
		portraitContainerScale = 0.03f;
		portraitContainerRot = new Vector3(-12, 180, 0);
		yield return new WaitForSeconds(0.6f);
		portraitContainerRot = new Vector3(0, 180, 0);
		portraitContainerScale = 0;
	}

	/// <summary>
	/// Letters at indices of nameHP plus title length or higher are switched off, and the letter
	/// exactly at that index plays a hit effect. With a 2-letter title and nameHP 3, indices 0 to 4
	/// stay on and index 5 flashes. At full HP the index equals the count, so nothing flashes.
	/// </summary>
	public void UpdateDamageText(bool doesHaveEffect)
	{
		for (var i = 0; i < allNameLetters.Count; i++)
		{
			if (i >= nameHP + myTitle.Length)
			{
				allNameLetters[i].isActive = false;
			}
			else
			{

				allNameLetters[i].isActive = true;
			}

			if (i == nameHP + myTitle.Length)
			{
				allNameLetters[i].myHitEffect.StartAnim();
			}
		}
	}

	/// <summary>
	/// Also revives when passed false. isOnCoolDown mirrors death, so a dead character keeps the
	/// portrait bar hidden. Character 1 also clears the combat manager's murder words.
	/// </summary>
	public void KillCharacter(bool _isDead)
	{
		if (_isDead)
		{
			myGameManager.myAudioManager.PlayPoolAudio(deadPool);
			myGameManager.myAudioManager.PlayPoolAudio("oneDeadPool");
		}
		canActivate = !_isDead;
		isDead = _isDead;
		isControlling = !_isDead;
		isOnCoolDown = _isDead;
		if (myID == 1)
		{
			myGameManager.myCombatManager.ClearSynsMurderWords();
		}
	}

	/// <summary>
	/// Revives a dead character first, then adds HP. totalNameHP is capped at the letter count and
	/// nameHP at totalNameHP, so 2 of 5 healed by 10 gives 5.
	/// </summary>
	public void Heal(int _healAmount)
	{
		if (isDead)
		{
			KillCharacter(false);
			nameHP += _healAmount;
		}
		else
		{
			nameHP += _healAmount;
		}
		if (totalNameHP > allNameLetters.Count)
		{
			totalNameHP = allNameLetters.Count;
		}
		if (nameHP > totalNameHP)
		{
			nameHP = totalNameHP;
		}
		myGameManager.mySpellManager.SpawnEffect(myPortraitHead.particleMount, "heal01", 2.5f, "UIRenderer", Vector3.zero);
		
		UpdateDamageText(false);
	}

	/// <summary>
	/// Locks the character out and starts its cooldown.
	/// </summary>
	public void EndCharTurn()
	{
		canActivate = false;
		isControlling = false;
		isOnCoolDown = true;
	}

	/// <summary>
	/// The miss text restarts from zero scale each time so it pops in; Update mirrors it on x and
	/// scales it by 0.1.
	/// </summary>
	public void MissAttack()
	{
		missScaler = 0;
		missText.transform.localScale = Vector3.zero;
		StartCoroutine(MissDelayed());
	}

	/// <summary>
	/// Miss text grows to 1.1, settles to 0.8 after a second, and fades out two seconds later.
	/// </summary>
	IEnumerator MissDelayed()
	{
		missFader = 1;
		missScaler = 1.1f;
		yield return new WaitForSeconds(1);
		missScaler = 0.8f;
		yield return new WaitForSeconds(2);
		missFader = 0;
	}

	/// <summary>
	/// A portrait extra is shown only when every one of its reveal flags is set in the save;
	/// checking stops at the first unset flag, and an extra with no flags stays hidden.
	/// </summary>
	public void SetupPortraits()
	{
		foreach (      PortraitHead.PortraitExtra extra    in    myPortraitHead.allPortraitExtras     )
		{
			var isReveal = false;
			foreach (var flag in extra.startRevealFlags)
			{
				isReveal = myGameManager.mySaveManager.CheckFlag(flag.ToLower());
				if (!isReveal)
				{
					break;
				}
			}
			extra.myExtra.SetActive(isReveal);
		}
	}

	/// <summary>
	/// Counts across the whole letter list, title letters included. Active letters whose index is
	/// at or beyond nameHP minus both predicted damages are targeted, and inactive letters are
	/// always targeted. With nameHP 6 and predictions of 2 and 1, indices 0 to 2 stay untargeted.
	/// </summary>
	public void HighlightHealthDamage()
	{
		
		var count = 0;
		foreach (      NameDefinition letter    in      allNameLetters     )
		{
			if (letter.isActive)
			{
				if (count < nameHP - (currentEnemyPotentialDamage + currentSkillPotentialDamage))
				{
					letter.Target(false);
				}
				else
				{
					letter.Target(true);
				}
			}
			else
			{
				letter.Target(true);
			}
			count++;
		}
	}



	public void NewSpell(string _castingName, bool _doesPause)
	{
		StartCoroutine(NewSpellDelayed(_castingName, _doesPause));
	}

	/// <summary>
	/// Called only when the first spell of allSpells is discovered; it adds the first-skill
	/// external flag when the save manager reports the checked flag.
	/// </summary>
	void CheckFirstSkill()
	{
		if (myGameManager.mySaveManager.CheckFlag("ext-null/0/firstskill/"))
		{
			myGameManager.mySaveManager.AddExternalFlags("firstskill", 0, true, "Y", false);
		}
	}

	/// <summary>
	/// Turns the head toward a higher ID with 1 and toward a lower ID with 0; its own ID changes
	/// nothing.
	/// </summary>
	public void LookAtCharacter(int _targetChar)
	{
		if (_targetChar != myID)
		{
			if (_targetChar > myID)
			{
				animHeadRot = 1;
			}
			else
			{
				animHeadRot = 0;
			}
		}
	}

	/// <summary>
	/// Announces a discovered skill, then registers it. It closes old skill letters and blocks
	/// early closing for a second. It finds the skill's stats for the description and memory status
	/// and records non-memory detection names once in the predictive list. The discovery panel
	/// opens only when isMemory is true. The text fades in after a second and the game saves after
	/// 5 more seconds. After another 4.5 seconds the text fades and the panel closes.
	/// </summary>
	public IEnumerator NewSpellDelayed(string _castingName, bool _doesPause)
	{
		print("attempting new spell " + _castingName);
		bool isMemory = false;
		AttemptSkillClose(false);
		menuScrollerBlocker = 1;

		if (_castingName == allSpells[0])
		{
			CheckFirstSkill();
		}
		talkingTimer = 0.3f;
		myDiscoveredText.text = myGameManager.mySaveManager.ReturnLookup("word", "discovered").ToUpper() + "!";
		foreach (      SpellManager.SpellStats newSpell     in    myGameManager.mySpellManager.allSpells    )
		{
			if (newSpell.spellName.ToLower() == _castingName.ToLower())
			{
				mySkillDiscoveredDesc.text = myGameManager.mySaveManager.ReturnLookup("word", newSpell.spellDescription).ToUpper();
				isMemory = !newSpell.doesGainSkillLetter;
				if (!newSpell.isMemory)
				{
					if (!myGameManager.mySaveManager.allPredictiveSkills.Contains(newSpell.spellDetectionName.ToLower()))
					{
						myGameManager.mySaveManager.allPredictiveSkills.Add(newSpell.spellDetectionName.ToLower());
					}
				}
				break;
			}
		}
		myGameManager.myBrainController.charID = myID;

		var skillAssignmentName = myGameManager.mySpellManager.ReturnRawSkillName(_castingName.ToLower(), false).ToLower();

		if (isMemory)
		{
			if (myGameManager.mySpellManager.IsSkillMemory(_castingName))
			{
				myGameManager.myAudioManager.PlayPoolOrGeneric("memorygainedpool");
				myDiscoveredText.text = myGameManager.mySaveManager.ReturnLookup("sentence", "memory discovered!").ToUpper();
				// Alpha starts at 0 so the Update fade toward discoveredTextFade brings the text
				// in, though only while the menu scroller is open.
				myDiscoveredText.color = new Color(0.8f, 0.8f, 0.8f, 0);
				mySkillDiscoveredDesc.color = Color.white;
				backingRend.material.SetColor("_Tint", Color.black);
			} else
			{
				myGameManager.myAudioManager.PlayPoolOrGeneric("skillgainedpool");
				myDiscoveredText.text = myGameManager.mySaveManager.ReturnLookup("sentence", "skill discovered!").ToUpper();
				backingRend.material.SetColor("_Tint", Color.white);
				myDiscoveredText.color = new Color(0.2f, 0.2f, 0.2f, 0);
				mySkillDiscoveredDesc.color = Color.black;
			}
			myGameManager.myTextManager.AddWorldText(skillAssignmentName, myMenuScroller.worldTextMount, "skillup", null, null, null, this, skillUpTextOffset, null, null);
			myMenuScroller.isOpen = true;
		}

		NewSpellDiscovered(_castingName, true, false, "", _doesPause, true);
		myPortraitHead.myAnimator.SetBool("isSkillsActive", true);
		myGameManager.myToolTip.HideAll(true);
		yield return new WaitForSeconds(1f);
		myGameManager.mySaveManager.CheckAllFlags(false);

		discoveredTextFade = 1;
		yield return new WaitForSeconds(5f);
		myGameManager.mySaveManager.SaveGameplay(false, false);
		yield return new WaitForSeconds(4.5f);
		discoveredTextFade = 0;
		myPortraitHead.myAnimator.SetBool("isSkillsActive", false);
		AttemptSkillClose(false);
	}

	/// <summary>
	/// Destroys the spawned skill letters, skipping entries that are already gone, and closes the
	/// menu scroller.
	/// </summary>
	public void AttemptSkillClose(bool forceClose)
	{
		List<GameObject> allLetters = new List<GameObject>();
		foreach (      AnimatedLetter letter    in     skillLetters )
		{
			if (letter != null)
			{
				allLetters.Add(letter.gameObject);
			}
		}

		skillLetters.Clear();
 		foreach (GameObject n in allLetters)
		{
			Destroy(n);
		}

		myMenuScroller.isOpen = false;
	}

	/// <summary>
	/// Closes the menu only after the one-second block set by NewSpellDelayed has drained.
	/// </summary>
	public void AttemptEarlySkillClose()
	{
		if (menuScrollerBlocker <= 0)
		{
			myMenuScroller.isOpen = false;
		}
	}
}
