/*
 * Runs a single-enemy word battle: an hourglass counter fills over time, and when it passes 100
 * the enemy takes its attack turn, after which the counter resets and the hourglass flips.
 * ProcessBattle drives the counter and the battle HUD; ProcessBattleTurnEnd, AttackEnemy and
 * DelayedBattleCounterReset form the enemy-turn chain. DamageEnemyWord and the murder-word helpers
 * remove enemy letters, and KillEnemy leads through KillEnemyDelayed to ProcessBattleEnd, which
 * either starts the loot/level hover or unlocks controls. Almost all shared state lives on
 * myGameManager, chiefly currentlyLoadedEnemy, which every step rechecks because a kill or a game
 * over can clear it between frames or yields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CombatManager : MonoBehaviour {

	public GameManager myGameManager;

	[Header("Battle")]
	public float battleCounterSlower;
	public TextMeshProUGUI enemySpecialText;
	public Vector3 hourglassPulseScale;
	public Vector3 hourglassPulseScaleTarg;
	/// <summary>
	/// Cleared while DelayedBattleCounterReset flips the hourglass and set again once the counter
	/// has been reset.
	/// </summary>
	public bool hourGlassCanPush;
	public Vector3 hourglassRandRotTarg;
	public Vector3 hourglassRandRot;
	public Renderer hourglassSandTop;
	public Renderer hourglassSandBottom;
	public Renderer hourglassSandTop1;
	public Renderer hourglassSandBottom1;
	public GameObject hourglass;
	public ParticleSystem hourglassSandPFX;
	public Quaternion hourglassRotLerp;
	public Vector3 hourglassRot;
	/// <summary>
	/// Tracks which way up the hourglass is; toggled on each reset to choose the rotation target
	/// and which sand pair is shown.
	/// </summary>
	bool hourglassDefaultPos;
	/// <summary>
	/// Update copies this flag to the hourglass and enemy-name controllers each frame;
	/// CheckEnemyFallback also treats it as "a battle is still showing".
	/// </summary>
	public bool isHourglassActive;
	public GameObject hourGlassController;
	public GameObject enemyCombatNameController;
	public float hourglassZ;
	public float hourglassZTarg;
	public float battleAttackEffect;
	/// <summary>
	/// While true, ProcessBattle stops advancing the counter and CheckForBackspaceCost adds
	/// nothing.
	/// </summary>
	public bool blockBattleCounterAdvance;
	public Vector3 battleContainerStartPos;
	public float attackBlocker;
	public string nextQuestStepName;
	public bool blockEnemyAttack;
	public string savedHitLocation;
	/// <summary>
	/// Set when the enemy turn starts so that ProcessBattleTurnEnd is started once per pass over
	/// 100; AttackEnemy and the failed-turn branch clear it.
	/// </summary>
	public bool BlockTurnProgress;
	public int activeControllingChar;
	public int activeAttackingChar;
	public GameObject enemyHPObj;
	public TextWord targetWord;
	public CharacterHUD enemyTargetPlayer;
	/// <summary>
	/// Hourglass fill; ProcessBattle clamps it to 0..101, so it can exceed 100 and trigger the
	/// enemy turn.
	/// </summary>
	public float battleCounter;
	public float battleCounterLerp;
	public Image battleCounterImage;
	/// <summary>
	/// Derived each ProcessBattle frame as (battleCounterLerp + battleActionAdder) / 100, so a full
	/// counter with no adder gives 1.
	/// </summary>
	public float battleActionCounter;
	public float battleActionLerpCounter;
	public float battleActionAdder;
	public Image battleActionCounterImg;
	public float battleAttackCost;
	public float battleWordCost;
	public float moveNameCost;
	public float enemyWordCost;
	public float storedWordCost;
	public float ragdollResetDistance;
	/// <summary>
	/// Scales the real-time fill rate; with the default 0.6 the rate is 60% of the unscaled value.
	/// </summary>
	public float controllerTimerReducer = 0.6f;

	public float minStrafeRange = 4;

	public TextMeshPro damageText;
	public GameObject damageIcon;
	public GameObject damageSubIcon;
	/// <summary>
	/// Target scale for damageSubIcon; PulseDamageIcon raises it briefly and ProcessBattle lerps
	/// the icon toward it.
	/// </summary>
	public float damageIconScaler;
	/// <summary>
	/// Counter added per character in turn-based mode, before the swarm divider.
	/// </summary>
	public float turnBasedAdder;
	public GameObject damageWeaponIcon;

	/// <summary>
	/// Guards ProcessBattleTurnEnd against starting a second attack in the same loop; AttackEnemy
	/// clears it after its closing delay.
	/// </summary>
	public bool hasEnemyAttackedThisLoop;

	[Header("Syns Murder Word")]
	public AudioManager.DictionaryAudio savedSynsMurderWord;
	public bool isDisplayingSynsMurderWord;

	public bool isBlockingCombat;

	[Header("BattleMusicLoop")]
	public bool isUsingSpecialBattleMusicLoop;

	/// <summary>
	/// Runtime state for one scripted music change: isActive, currentTimer, hasMidActivated and
	/// isPausedandWaiting are reset by EndBattleGraphics, and isActive alone by ProcessBattleEnd.
	/// </summary>
	[System.Serializable]
	public class SpecialBattleMusic {
		public string specialName;
		public string battleMusicLoop;
		public List<string> eventsteps = new List<string>();

		public bool isActive;
		public bool isPausedandWaiting;
		
		public bool doesActivateOnEnd;
		public float endTimer;
		public float currentTimer;

		public bool doesMidActivate;
		public float midActivateTime;
		public bool hasMidActivated;
	}
	public List<SpecialBattleMusic> allSpecialMusic = new List<SpecialBattleMusic>();

	public void PulseHourGlass(){
		StartCoroutine("PulseHourglassDelayed");
	}

	IEnumerator PulseHourglassDelayed(){
		// The pulse is a plain offset that lasts 0.1 s, after which it is zeroed.
		hourglassPulseScale = Vector3.one * 0.2f;
		yield return new WaitForSeconds(0.1f);
		hourglassPulseScale = Vector3.zero;
	}

	/// <summary>
	/// Returns how much swarm losses slow the counter: the initial swarm size divided by the
	/// members not on hit cooldown, in integer division. Example: 10 initial and 3 alive gives 10 /
	/// 3 = 3. It returns 1 with no swarm enemy, no initial amount or no member alive, so callers
	/// can always divide by it.
	/// </summary>
	public float ReturnSwarmDivider(){
		float totalDiff = 1;
		if(myGameManager.currentlyLoadedEnemy && myGameManager.currentlyLoadedEnemy.doesUseSwarm){
			int totalSwarmInitialAmount = myGameManager.currentlyLoadedEnemy.swarmInitialAmount;
			int totalAliveSwarm = 0;
			if(totalSwarmInitialAmount > 0){
				foreach (SwarmMesh swarmObj in myGameManager.currentlyLoadedEnemy.allSwarmObjects){
					if(swarmObj.isHitCooldown == false){
						totalAliveSwarm++;
					}
				}
			}

			if(totalAliveSwarm > 0){
				totalSwarmInitialAmount = totalSwarmInitialAmount / totalAliveSwarm;
				totalDiff = totalSwarmInitialAmount;
			}
		}
		return totalDiff;
	}

	/// <summary>
	/// Strips enemy letters from the last active letter backwards: each of the first _damage active
	/// letters is removed if its element matches _element or it has none, and otherwise
	/// regenerates. The survivors are then re-centred, and the enemy dies once only "armour"
	/// letters or none are left.
	/// </summary>
	public void DamageEnemyWord(int _currentHealth, int _damage, string _element){
		int totalDamageCount = 0;
		List<NameDefinition> deadWord = new List<NameDefinition>();
		List<NameDefinition> amNames = new List<NameDefinition>();
		int totalActiveCount = 0;

		float xSpace = 30;

		foreach (NameDefinition eNameObj in myGameManager.allEnemyLettersActive){
			// Inserting at index 0 reverses the list, so damage starts from the end of the enemy's
			// word.
			amNames.Insert(0, eNameObj);
		}

		foreach (NameDefinition def in amNames){
			if(def && def.isActive && myGameManager.currentlyLoadedEnemy){
				if(myGameManager.currentlyLoadedEnemy.UsesMurderWord == false){
					// totalDamageCount grows for every active letter, whether or not it was hit,
					// so the cap counts positions rather than removed letters; for murder-word
					// enemies nothing here is removed.
					if(totalDamageCount < _damage){
						if(def.myElement == _element || def.myElement == ""){
							print("has element match, dealing full damage");
							if(def.myElement == "armour" && _element == def.myElement){
								myGameManager.myAudioManager.PlayPoolOrGeneric("armorbreakpool");
							}
							def.PulseDamage();
							deadWord.Add(def);
						} else {
							print("cannot match element, allowing hp to regen");
							def.RegenDamage();
						}
					}
				}
				totalDamageCount++;
			}
		}

		// Removal happens after the loop, because removing from allEnemyLettersActive while it is
		// being walked would break the enumeration.
		foreach (NameDefinition def2 in deadWord){
			if(def2){
				myGameManager.allEnemyLettersActive.Remove(def2);
			}
		}

		int totalNonDestructActive = 0;
		foreach (NameDefinition def3 in myGameManager.allEnemyLettersActive){
			// Centres the row at 30 units apart: x = i*30 - n*30/2 + 15. With n = 3 the letters
			// land at -30, 0 and 30.
			def3.transform.localPosition = new Vector3(totalActiveCount * xSpace - myGameManager.allEnemyLettersActive.Count * xSpace / 2 + xSpace/2, 0, 0);
			totalActiveCount++;
			if(def3.myElement != "armour"){
				totalNonDestructActive++;
			}
		}

		// Armour letters do not keep the enemy alive; only a non-armour letter does.
		if(totalNonDestructActive <= 0 && myGameManager.currentlyLoadedEnemy){
			KillEnemy(myGameManager.currentlyLoadedEnemy, true);
		}
	}

	public void FriendshipEnd(Enemy _enem){
		StartCoroutine(DelayedFriendShipEnd(_enem));
	}

	/// <summary>
	/// The 1-second delay lets the friendship moment play before the battle ends, and the map music
	/// is restored whether or not the kill ran.
	/// </summary>
	IEnumerator DelayedFriendShipEnd(Enemy _enem){
		yield return new WaitForSeconds(1);
		if(_enem != null && !myGameManager.currentlyLoadedEnemy.UsesMurderWord){
			KillEnemy(_enem, false);
		}

		myGameManager.myAudioManager.SetMapAudio(myGameManager.currentLevelFile.musicName.ToLower());
	}

	public void KillEnemy(Enemy _enem, bool _doesKill){
		// Only the current enemy can be killed. hasDied stops a second death sequence once the
		// first has finished, and stopping the reset coroutine keeps the hourglass from restarting
		// mid-death.
		if(_enem == myGameManager.currentlyLoadedEnemy){
			myGameManager.currentMurderWord = "";
			myGameManager.currentPassiveMurderWord = "";
			if(_enem.hasDied == false){
				StopCoroutine("DelayedBattleCounterReset");
				StartCoroutine(KillEnemyDelayed(_enem, _doesKill));
			}
		}
	}

	//END ALL COMBAT

	//syns combat
	public void RevealSynsMurderWordLetters(int _revealAmount){
		// Reveals hidden letters of Syn's murder word. The loop reveals up to _revealAmount - 1
		// letters in list order, and then one random letter from the hidden set is revealed.
		// Example: _revealAmount 3 with 5 hidden gives two letters in order, plus a random pick
		// that may fall on one of those two.
		if(isDisplayingSynsMurderWord){
			List<SpellLetter> possibleReveal = new List<SpellLetter>();
			foreach (SpellLetter word in myGameManager.myTextManager.allSynMurderWords){
				if(word.hasRevealed == false){
					possibleReveal.Add(word);
				}
			}

			if(possibleReveal.Count > 0){
				int totalReveal = 0;
				foreach (SpellLetter posReveal in possibleReveal){
					if(totalReveal < _revealAmount - 1){
						if(posReveal.hasRevealed == false){
							posReveal.hasRevealed = true;
							totalReveal++;
						}
					}
				}

				//guarantee there is atleast one reveal
				SpellLetter randomReveal= possibleReveal[UnityEngine.Random.Range(0, possibleReveal.Count)];
				randomReveal.hasRevealed = true;

			}
		}
	}

	public void ClearSynsMurderWords(){
		isDisplayingSynsMurderWord = false;
		// GameObjects are gathered, the list is cleared, and only then are the objects destroyed,
		// so allSynMurderWords never holds destroyed letters.
		List<GameObject> destroySynsMurderLetters = new List<GameObject>();
		foreach (SpellLetter word in myGameManager.myTextManager.allSynMurderWords){
			destroySynsMurderLetters.Add(word.gameObject);
		}
		myGameManager.myTextManager.allSynMurderWords.Clear();
		foreach (GameObject go in destroySynsMurderLetters){
			Destroy(go.gameObject);
		}
	}

	//generated by a modified list
	public void GenerateSynsMurderWords(int _nameLength){
		// Calling this again first discards the word on show, so only one murder word exists at a
		// time.
		if(isDisplayingSynsMurderWord){
			ClearSynsMurderWords();
		}
		
		//generate the murder word
		if(isDisplayingSynsMurderWord == false){
			List<AudioManager.DictionaryAudio> possibleNames = new List<AudioManager.DictionaryAudio>();
			// The length is clamped to 4..9, and a word qualifies when its length is strictly
			// between _nameLength and _nameLength + 4. Example: 2 is raised to 4, so 5- to
			// 7-letter words qualify.
			if(_nameLength < 4){
				_nameLength = 4;
			}
			if(_nameLength > 9){
				_nameLength = 9;
			}

			foreach (AudioManager.DictionaryAudio dict in myGameManager.myAudioManager.allCMDictionary){
				if(dict.dictionaryName.Length > _nameLength){
					if(dict.dictionaryName.Length < (_nameLength + 4)){
						possibleNames.Add(dict);
					}
				}
			}

			if(possibleNames.Count > 0){
				savedSynsMurderWord = possibleNames[UnityEngine.Random.Range(0, possibleNames.Count)];
				isDisplayingSynsMurderWord = true;
			} else {
				// With no word in range, any dictionary entry is taken at random.
				savedSynsMurderWord = myGameManager.myAudioManager.allCMDictionary[UnityEngine.Random.Range(0, myGameManager.myAudioManager.allCMDictionary.Count)];
				isDisplayingSynsMurderWord = true;
			}
			
			if(isDisplayingSynsMurderWord && savedSynsMurderWord != null){
				print("generating syns murder text");
				myGameManager.myTextManager.GenerateSynsMurderWord(savedSynsMurderWord.dictionaryName);
			}
		}
	}

	/// <summary>
	/// The dead-enemy and all-dead checks can be undone: an enemy with doesAttack sets canAttack
	/// back to true. Only the looting/levelling menu check after it, or having no enemy, can still
	/// return false.
	/// </summary>
	public bool CanAttackEnemy(bool _doesCheckMenus){
		bool canAttack = true;
		if(myGameManager.currentlyLoadedEnemy){
			if(myGameManager.currentlyLoadedEnemy.isDead){
				canAttack = false;
			}

			if(myGameManager.haveAllDied){
				canAttack = false;
			}	

			if(myGameManager.currentlyLoadedEnemy.doesAttack){
				canAttack = true;
			}

			if(_doesCheckMenus){
				if(myGameManager.isLooting || myGameManager.isLevelingUp){
					canAttack = false;
				}
			}
		} else {
			canAttack = false;
		}
		return canAttack;
	}

	/// <summary>
	/// Runs one of three endings. A kill of the current enemy plays death audio, clears murder
	/// words, restores map music, runs the enemy's scripts, rolls loot, ends the battle and kills
	/// non-companion traps. A kill of any other enemy only animates and hides it. With _doesKill
	/// false the current enemy is befriended: the battle ends without levelling and the enemy stops
	/// attacking.
	/// </summary>
	IEnumerator KillEnemyDelayed(Enemy _enem, bool _doesKill){
		if(_doesKill){
			if(_enem == myGameManager.currentlyLoadedEnemy){
				_enem.ProcessDeathEffects();
				// Records the enemy's block flag at the current in-game time.
				myGameManager.mySaveManager.AddExternalFlags(_enem.extBlockFlagName, myGameManager.mySaveManager.ingameTime, true, "", true);
				myGameManager.myAudioManager.PlayPoolAudio(_enem.impactPool);
				yield return new WaitForSeconds(_enem.impactPoolDelay);
				myGameManager.myAudioManager.PlayPoolAudio(_enem.deathPool);
				ClearSynsMurderWords();
				ClearEnemyMurderWords();
				isDisplayingSynsMurderWord = false;

				if(myGameManager.allEnemyLetters.Count > 0){
				} else {
					print ("WARNING: CANNOT FIND ENEMY TEXT");
				}

				yield return new WaitForSeconds(1.5f);
				myGameManager.myAudioManager.SetMapAudio(myGameManager.currentLevelFile.musicName.ToLower());

				print ("ending battle");
				if(_enem != null){
					foreach(string scriptKick in _enem.allRawScripts){
						if(scriptKick != ""){
							myGameManager.myEventManager.ProcessEvent(scriptKick);
						}
					}

					//GIVE LOOTS
					foreach(Enemy.ItemSpawner testSpawn in _enem.allItemSpawners){
						// Random.Range with ints returns 0..99, so a spawnItemChance of 25
						// succeeds on 25 of the 100 values.
						if(UnityEngine.Random.Range(0,100) < testSpawn.spawnItemChance){
							bool haveSpawned = false;
							if(testSpawn.spawnsRandomRareCard == true){
								print ("attempting to gift rare card!");
								myGameManager.myInventory.GiftRareCard();
							} else {
								print ("attempting to spawn item: "+testSpawn.spawnItemName);
								Inventory.InventoryScroll potScroll = myGameManager.myInventory.ReturnInventoryScroll("potions");
								// A named item is searched for first among potions and then among
								// saved cards, and is granted only if it has not yet been
								// collected. The break ensures at most one grant per spawner.
								foreach(Inventory.CollectableItem testPot in potScroll.allCollectableItems){
									if(testPot.collectableDetectionName == testSpawn.spawnItemName && haveSpawned == false && testPot.hasCollected == false){
										myGameManager.myInventory.AddCollectable(testSpawn.spawnItemName);
										print("spawning item: "+testSpawn.spawnItemName);
										haveSpawned = true;
										break;
									}
								}

								if(haveSpawned == false){
									//search cards!
									foreach(Inventory.CollectableItem testCard in myGameManager.mySaveManager.savedCardLookup){
										if(testCard.collectableDetectionName == testSpawn.spawnItemName && haveSpawned == false && testCard.hasCollected == false){
											myGameManager.myInventory.AddCollectable(testSpawn.spawnItemName);
											print("spawning item: "+testSpawn.spawnItemName);
											haveSpawned = true;
											break;
										}
									}
								}
							}
						}
					}

					// Levelling and loot are both requested; ProcessBattleEnd opens the hover only
					// if the enemy does not block looting, and otherwise unlocks controls.
					ProcessBattleEnd(_enem.actualLootingName, true, !_enem.doesBlockLooting); //blocks looting on deaths
					_enem.isStrafeActive = false;
					_enem.isStraffing = false;
					_enem.hasDied = true;

					//KILL TRAPS OF ENEMY QUEST ON KILL
					foreach (Trap trapObj in myGameManager.allTraps){
						if(trapObj){
							if(!trapObj.isCompanion){
								trapObj.KillTrap();
							}
						}
					}

					// Cleared last, after ProcessBattleEnd has used the enemy for the end checks.
					myGameManager.currentlyLoadedEnemy = null;
				}
			} else {
				_enem.myAnimator.SetBool("isDead", true);
				myGameManager.myAudioManager.PlayPoolAudio(_enem.impactPool);
				yield return new WaitForSeconds(_enem.impactPoolDelay);
				myGameManager.myAudioManager.PlayPoolAudio(_enem.deathPool);
				_enem.isStrafeActive = false;
				_enem.isStraffing = false;
				_enem.gameObject.SetActive(false);
				_enem.hasDied = true;
			}
		} else {
			print ("has befriended enemy, ending battle!");
			//FRIENDSHIP ENDING!
			//make him passive!
			if(_enem == myGameManager.currentlyLoadedEnemy){
				// Passing _doesLevel false always sends ProcessBattleEnd down the unlock-controls
				// path.
				ProcessBattleEnd(_enem.actualLootingName, false, !_enem.doesBlockLooting); //block looting on murderwords
				_enem.isStrafeActive = false;
				_enem.isStraffing = false;
				_enem.doesAttack = false;
				myGameManager.currentlyLoadedEnemy = null;
				myGameManager.myTextManager.UpdateAZText("", false, false);
			}
		}
	}  
	//TARGET ATTACK FUNCTIONS END

	//damage the target
		//DAMAGE THE RANDOM TARGET!
	public bool DamageRandomCharacter(int _damageAmount){ //returns if there was a person to hit
		// Returns false only when every HUD is marked dead; otherwise one living HUD, chosen at
		// random, takes the damage.
		bool didHit = true;
		List<CharacterHUD> allAlive = new List<CharacterHUD>();
		foreach(CharacterHUD charHUD in myGameManager.allCharacterUI){
			if(charHUD.isDead == false){
				allAlive.Add(charHUD);
			}
		}

		if(allAlive.Count > 0){
			CharacterHUD randomHUD = allAlive[(Random.Range(0, allAlive.Count))];
			randomHUD.RecieveDamage(_damageAmount);
		} else {
			didHit = false;
		}

		return didHit;
	}

	public void EndBattleGraphics(){
		foreach(CharacterHUD charHud in myGameManager.allCharacterUI){
			charHud.ResetBattleStats();
		}
		// Clearing isHourglassActive hides the hourglass and enemy-name controllers through Update
		// on the next frame.
		myGameManager.isInSpellMode = false;
		isHourglassActive = false;
		myGameManager.myVirtualKeyboard.HideAllKeys();
		myGameManager.enemyBattleContainer.gameObject.SetActive(false);
		myGameManager.textEntrySpacer.SetActive(false);
		myGameManager.myTextManager.BreakSpellEntryText(1); //the break hard restarts the text in case we have set an enemy name

		// Special music resets fully here, so a scripted track cannot carry into the next fight.
		foreach (SpecialBattleMusic mus in allSpecialMusic){
			mus.isActive = false;
			mus.currentTimer = 0;
			mus.hasMidActivated = false;
			mus.isPausedandWaiting = false;
		}

		ClearEnemyMurderWords();
		ClearSynsMurderWords();
	}

	void ClearEnemyMurderWords(){
		//delete all previous entries
		if(myGameManager.myTextManager.allMurderWords.Count > 0){
			List<GameObject> destroyMurderLetters = new List<GameObject>();
			foreach (SpellLetter word in myGameManager.myTextManager.allMurderWords){
				destroyMurderLetters.Add(word.gameObject);
			}
			myGameManager.myTextManager.allMurderWords.Clear();
			foreach (GameObject go in destroyMurderLetters){
				Destroy(go.gameObject);
			}
		}
		myGameManager.myTextManager.UpdateMurderLine("");
	}

	//method from PhrasePuzzle
	//THIS METHOD SETS MUSIC AND LOOP AUDIO TO SPECIAL
	public void StartSpecialMusic(string _specialMusicName){
		print ("attempting to starting special music event");
		foreach (SpecialBattleMusic mus in allSpecialMusic){
			// The names are compared case-insensitively. Every matching entry restarts the battle
			// orchestral track with its own loop, and the special-loop flag is set.
			if(mus.specialName.ToLower() == _specialMusicName.ToLower()){
				print ("starting special music event");
				isUsingSpecialBattleMusicLoop = true;
				mus.isActive = true;
				myGameManager.myAudioManager.StopOrchestralAudio("battle");
				myGameManager.myAudioManager.SetBattleAudio(mus.battleMusicLoop, true);
				myGameManager.myAudioManager.PlayOrchestralAudio("battle");
			}
		}
	}

	void ActivateSpecialMidEvent(SpecialBattleMusic _s){
		if(_s.isActive){
			// Runs the entry's event steps in list order and marks it as mid-activated, but only
			// while it is active.
			for(int i = 0; i < _s.eventsteps.Count; i++){
				myGameManager.myEventManager.ProcessEvent(_s.eventsteps[i]);
			}
			_s.hasMidActivated = true;
		}
	}

	void ActivateSpecialMusicEvent(SpecialBattleMusic _s){
		if(_s.isActive){
			for(int i = 0; i < _s.eventsteps.Count; i++){
				myGameManager.myEventManager.ProcessEvent(_s.eventsteps[i]);
			}
			// In turn-based mode the entry waits, paused. In real time the music restarts at once
			// if an enemy is loaded; otherwise the entry is switched off.
			if(myGameManager.mySaveManager.turnBased){
				_s.isPausedandWaiting = true;
			} else {
				_s.isPausedandWaiting = false;
				if(myGameManager.currentlyLoadedEnemy){
					StartSpecialMusic(_s.specialName);
				} else {
					_s.isActive = false; //no enemy, NO BATTLE!
				}
			}
		}
	}

	/// <summary>
	/// Clears every per-battle state: HUD stats and cooldowns, spell cooldowns, battle graphics and
	/// special music. Then it either starts the post-fight hover (only when both _doesLevel and
	/// _doesAllowLootOrLevel are true) or unlocks controls directly.
	/// </summary>
	public void ProcessBattleEnd(string _enemyName, bool _doesLevel, bool _doesAllowLootOrLevel){
		foreach (CharacterHUD charHud in myGameManager.allCharacterUI){
			charHud.ResetBattleStats();
			charHud.ResetCooldown();
		}
		//check if the enemy is part of a kick quest
		if(myGameManager.hasKicked == false){
			// End-of-quest scripts run only if no kick has happened.
			myGameManager.CheckEndofQuestScripts();
		}

		foreach (SpellManager.SpellStats s in myGameManager.mySpellManager.allSpells){
			s.isOnActiveCooldown = false;
		}
		
		EndBattleGraphics();
		if(_doesLevel == true && _doesAllowLootOrLevel == true){ //levels after every combat and allows the loot to be released immiedately
			myGameManager.myTextManager.StartHover(_enemyName, true, null, true, _doesAllowLootOrLevel);
		} else {
			UnlockControlsAfterCombat();
		}

		//reset music next
		isUsingSpecialBattleMusicLoop = false;

		//force reset anything managing special code
		foreach (SpecialBattleMusic mus in allSpecialMusic){
			mus.isActive = false;
		}
		myGameManager.isBlockingBetweenMovement = false;
	}

	/// <summary>
	/// Releases every input block and drops the enemy. CheckCombatStartorEnd then recomputes kick,
	/// flee and attack permissions for the no-enemy case.
	/// </summary>
	public void UnlockControlsAfterCombat(){
		myGameManager.isInSpellMode = false;
		myGameManager.myTextManager.UpdateAZText("", false, false);
		myGameManager.blockMovement = false;
		myGameManager.isBlockingTyping = false;
		myGameManager.isLooting = false;
		myGameManager.isLevelingUp = false;
		myGameManager.blockActions = false;
		myGameManager.block1234 = false;
		myGameManager.currentlyLoadedEnemy = null;
		CheckCombatStartorEnd();	//handle kick stuff
	}

	/// <summary>
	/// Runs every frame, even outside battle, to keep the hourglass UI matching isHourglassActive.
	/// </summary>
	void Update () {
		hourGlassController.SetActive(isHourglassActive);
		enemyCombatNameController.SetActive(isHourglassActive);

		if(myGameManager.currentlyLoadedEnemy){
			// The shown damage is attack minus reduction, clamped to 0..99; for example 5 - 8
			// shows 0, and additionalDamage is not included.
			int totalDamage = Mathf.Clamp(myGameManager.currentlyLoadedEnemy.attackDamage - myGameManager.currentlyLoadedEnemy.damageReduction, 0, 99);
			damageText.text = totalDamage.ToString();
		}
	}

	/// <summary>
	/// Advances one frame of real-time battle: it smooths the counter, fills the sand, turns the
	/// hourglass, keeps the damage icons on the enemy's last letter, and starts the enemy turn once
	/// the counter passes 100. Every step scales by Time.deltaTime, so the smoothing assumes one
	/// call per frame. With no enemy loaded it ends the battle.
	/// </summary>
	public void ProcessBattle() {
		if(myGameManager.isIngamePaused("battle") == false){
			//the counter begins, and increases based on the seconds multiplied by size of word
			battleCounterLerp = Mathf.Lerp(battleCounterLerp, battleCounter, Time.deltaTime * 5);
			
			battleActionCounter = (battleCounterLerp + battleActionAdder)/100;

			battleActionLerpCounter = Mathf.Lerp(battleActionLerpCounter, battleActionCounter, Time.deltaTime * 35);

			hourglassRandRot = Vector3.Lerp(hourglassRandRot, hourglassRandRotTarg, Time.deltaTime * 0.3f);

			//apply to the sand !!
			hourglassSandTop.material.SetFloat("_offset", battleCounter/200);
			hourglassSandBottom.material.SetFloat("_offset", (battleCounter/200) + 0.5f);
			hourglassSandBottom1.material.SetFloat("_offset", (battleCounter/200));
			hourglassSandTop1.material.SetFloat("_offset", (battleCounter/200) + 0.5f);

			//make the hourglass run!
			hourglassZ = Mathf.Lerp(hourglassZ, hourglassZTarg, Time.deltaTime * 22);

			// Only the y angle is driven; hourglassZ eases toward 0 or 180, set by
			// DelayedBattleCounterReset, which makes the hourglass spin over on each reset.
			hourglassRot = new Vector3(hourglassRot.x, hourglassZ, hourglassRot.z);
			hourglassRotLerp = Quaternion.Lerp(hourglassRotLerp, Quaternion.Euler(hourglassRot + hourglassRandRot), Time.deltaTime * 32);

			hourglass.transform.localRotation = hourglassRotLerp;
			
			if(myGameManager.isInSpellCreationMode){
				myGameManager.myToolTip.HideAll(false);
			}

			if(myGameManager.currentlyLoadedEnemy){
				// The entry spacer shows if the enemy is alive or the party is not all dead, in
				// either case only while canvases are not hidden and the carat is not forced.
				if(
					(myGameManager.currentlyLoadedEnemy.isDead == false && myGameManager.myTestBot.hideCanvases == false && myGameManager.myTestBot.forceShowCaratOnCanvas == false) 
					||
					(myGameManager.haveAllDied == false && myGameManager.myTestBot.hideCanvases == false && myGameManager.myTestBot.forceShowCaratOnCanvas == false)
				){
					myGameManager.textEntrySpacer.SetActive(true);
				} else {
					myGameManager.textEntrySpacer.SetActive(false);
				}

				Vector3 damageIconPos = Vector3.zero;
				if(myGameManager.currentlyLoadedEnemy.UsesMurderWord){
					if(myGameManager.myTextManager.allMurderWords.Count > 0){
						// The icon follows the last murder-word letter for murder-word enemies,
						// and otherwise the last active enemy letter; with none left, the sub-icon
						// shrinks to zero.
						damageIconPos = myGameManager.myTextManager.allMurderWords[myGameManager.myTextManager.allMurderWords.Count-1].transform.position;
						damageIcon.transform.position = damageIconPos;
						damageSubIcon.transform.localScale = Vector3.Lerp(damageSubIcon.transform.localScale, Vector3.one * damageIconScaler, Time.deltaTime * 5f);
					} else {
						damageSubIcon.transform.localScale = Vector3.Lerp(damageSubIcon.transform.localScale, Vector3.zero, Time.deltaTime * 12);
					}

					damageWeaponIcon.transform.localScale = Vector3.Lerp(damageWeaponIcon.transform.localScale, Vector3.one * 0.220f, Time.deltaTime * 12);
				} else {
					if(myGameManager.allEnemyLettersActive.Count > 0){
						damageIconPos = myGameManager.allEnemyLettersActive[myGameManager.allEnemyLettersActive.Count-1].transform.position;
						damageIcon.transform.position = damageIconPos;
						damageSubIcon.transform.localScale = Vector3.Lerp(damageSubIcon.transform.localScale, Vector3.one * damageIconScaler, Time.deltaTime * 12);
					} else {
						damageSubIcon.transform.localScale = Vector3.Lerp(damageSubIcon.transform.localScale, Vector3.zero, Time.deltaTime * 12);
					}
					// For normal enemies the weapon icon grows and the text turns white only while
					// the enemy is strafing, which is also when the counter can run.
					if(myGameManager.currentlyLoadedEnemy.isStrafeActive){
						damageText.color = Color.white;
						damageWeaponIcon.transform.localScale = Vector3.Lerp(damageWeaponIcon.transform.localScale, Vector3.one * 0.220f, Time.deltaTime * 12);
					} else {
						damageText.color = Color.black;
						damageWeaponIcon.transform.localScale = Vector3.Lerp(damageWeaponIcon.transform.localScale, Vector3.zero, Time.deltaTime * 12);
					}
				}


				myGameManager.myBrainController.isScrollActive = false;

				battleCounterLerp = Mathf.Clamp(battleCounterLerp, 0, 101);
				battleCounter = Mathf.Clamp(battleCounter, 0, 101);
				if(blockBattleCounterAdvance == false){ //block advance from hammer hit
					if(CanAttackEnemy(true)){
						if(myGameManager.currentlyLoadedEnemy.isStrafeActive){
							if(!myGameManager.mySaveManager.turnBased){
								// Fill rate per second = (18 - clamp(5*(1 - slower), 0, 5)) *
								// controllerTimerReducer / swarm divider. Example: slower 0 gives
								// (18 - 5) * 0.6 = 7.8 per second, about 13 s to pass 100; slower
								// 1 gives 18 * 0.6 = 10.8 per second; a swarm divider of 3 cuts
								// 7.8 to 2.6.
								float counterPerSecond = Mathf.Clamp(5 * (1 - battleCounterSlower), 0, 5); //this is the slower based off the controller!
								battleCounter += ((18 - counterPerSecond) * Time.deltaTime) * controllerTimerReducer / ReturnSwarmDivider();
							}
						}	
					}

					// A negative blockSpellStart lets spell entry and the virtual keyboard come
					// back each frame while the counter is not blocked.
					if(myGameManager.blockSpellStart < 0){
						myGameManager.isInSpellMode = true;
						myGameManager.myVirtualKeyboard.UnhideKeys();
					}
					
				}

				//SEND TO ENEMY STATE
				if(battleCounter > 100 && BlockTurnProgress == false && myGameManager.currentlyLoadedEnemy && myGameManager.currentlyLoadedEnemy.isStrafeActive && !myGameManager.currentlyLoadedEnemy.isDead){
					// BlockTurnProgress is set in the same frame, so the next frame cannot start a
					// second turn-end coroutine.
					StartCoroutine(ProcessBattleTurnEnd());
					BlockTurnProgress = true;
				}
			} else {
				print ("WARNING: NO ENEMY FOUND!");
				ProcessBattleEnd("", false, false);
			}
		}
	}


	/// <summary>
	/// In turn-based mode typing advances the hourglass instead of time: the counter gains
	/// _currCount * turnBasedAdder / swarm divider. For example 3 * 10 / 1 = 30. Passing -1 reduces
	/// every character's cooldown.
	/// </summary>
	public void CheckForBackspaceCost(int _currCount){
		if(blockBattleCounterAdvance == false && myGameManager.currentlyLoadedEnemy){
			if(myGameManager.mySaveManager.turnBased){
				myGameManager.myCombatManager.battleCounter += _currCount * myGameManager.myCombatManager.turnBasedAdder / ReturnSwarmDivider();
				myGameManager.myCombatManager.PulseHourGlass();
				ReduceCharacterCooldownsTurnBased(myGameManager.turnbasedSubtract * 5, -1);
			}
		}
	}

	/// <summary>
	/// Lowers each positive cooldown by 0.2 * _reductionCount, skipping the character whose index
	/// in allCharacterUI equals _blockID; -1 matches none. Cooldowns are not clamped at zero, so
	/// 0.5 reduced by 1 becomes -0.5.
	/// </summary>
	public void ReduceCharacterCooldownsTurnBased(float _reductionCount, int _blockID){
		int charCount = 0;
		print("blocking id"+_blockID);
		foreach (CharacterHUD charHud in myGameManager.allCharacterUI){
			if(charCount != _blockID){
				if(charHud.cooldownTimer > 0){
					charHud.cooldownTimer -= 0.2f * _reductionCount;
				}
			}
			charCount++;
		}
	}

	//FUNCTION TAKEN FROM PUZZLE PHRASE
	public void CheckCombatStartorEnd(){
		// Skippable enemies act like no enemy: the door can be kicked and nothing attacks.
		// Otherwise kicking is off, fleeing follows doesBlockFlee, and attacking follows
		// doesAttack.
		if(myGameManager.currentlyLoadedEnemy != null){
			//case 1. if it's skippable
			if(myGameManager.currentlyLoadedEnemy.isSkippable){
				myGameManager.canKickDoor = true;
				myGameManager.canEnemyAttack = false;
			} else {
				//case 2. if fighting enemy
				//is this enemy blocking fleeing?
				if(myGameManager.currentlyLoadedEnemy.doesBlockFlee){
					myGameManager.canFlee = false;
				} else {
					myGameManager.canFlee = true;
				}
				myGameManager.canKickDoor = false;
				//can he attack defaultly?
				if(myGameManager.currentlyLoadedEnemy.doesAttack){
					myGameManager.canEnemyAttack = true;
				} else {
					myGameManager.canEnemyAttack = false;
				}
			}
		} else {
			myGameManager.canKickDoor = true;
			myGameManager.canEnemyAttack = false;
		}
		// One second later CheckEnemyFallback ends any battle still showing its hourglass with no
		// enemy loaded.
		Invoke("CheckEnemyFallback", 1);
	}

	public void PulseDamageIcon(){
		StartCoroutine("DelayedPulseDamageIcon");
	}

	IEnumerator DelayedPulseDamageIcon(){
		// Bumps the target scale to 0.85 for 0.2 s and then settles it at 0.7; ProcessBattle does
		// the actual easing.
		damageIconScaler = 0.85f;
		yield return new WaitForSeconds(0.200f);
		damageIconScaler = 0.700f;
	}

	/// <summary>
	/// Started by name so that KillEnemy can stop it. It turns the hourglass over, waits 0.25 s for
	/// the spin, swaps which sand pair is visible, toggles hourglassDefaultPos, zeroes the counter
	/// and unblocks advancing. If the enemy has gone or died during the wait, the counter stays
	/// blocked.
	/// </summary>
	IEnumerator DelayedBattleCounterReset(){
		//invert animate hourglass
		hourGlassCanPush = false;
		bool wasHourglassPFXActive = hourglassSandPFX.emission.enabled;
		if(hourglassDefaultPos){
			hourglassZTarg = 180;
		} else {
			hourglassZTarg = 0;
		}
		yield return new WaitForSeconds(0.250f);
		if(myGameManager.currentlyLoadedEnemy){
			if(!myGameManager.currentlyLoadedEnemy.isDead){
				if(myGameManager.myTestBot.hideCanvases){
					hourglass.gameObject.SetActive(false);
				} else {
					if(hourglassDefaultPos){
						hourglassSandBottom.gameObject.SetActive(false);
						hourglassSandTop.gameObject.SetActive(false);
						hourglassSandBottom1.gameObject.SetActive(true);
						hourglassSandTop1.gameObject.SetActive(true);
					} else {
						hourglassSandBottom.gameObject.SetActive(true);
						hourglassSandTop.gameObject.SetActive(true);
						hourglassSandBottom1.gameObject.SetActive(false);
						hourglassSandTop1.gameObject.SetActive(false);
					}
				}
				hourglassDefaultPos = !hourglassDefaultPos;
				blockBattleCounterAdvance = false;
				battleCounter = 0;
				hourGlassCanPush = true;
				// One immediate ProcessBattle call applies the reset state at once instead of
				// waiting for the next frame.
				ProcessBattle();
			}
		}
	}

	IEnumerator ProcessBattleTurnEnd(){
		print ("attempting to end battle turn!");
		//fallback glitch here
		if(myGameManager.currentlyLoadedEnemy){
			
			// If the enemy cannot attack or has already attacked this loop, the flags are cleared
			// instead so that the counter can run again.
			if(myGameManager.currentlyLoadedEnemy.doesAttack && hasEnemyAttackedThisLoop == false){

					print ("processing enemy battle turn");
					myGameManager.canTargetEnemy = false;
					myGameManager.currentlyLoadedEnemy.enemyAnimateSpeed = 1;
					// The 0.25 s wind-up can see the enemy killed, so the check is repeated before
					// the attack starts.
					yield return new WaitForSeconds(0.25f);
					//fallback glitch here
					if(myGameManager.currentlyLoadedEnemy && !myGameManager.currentlyLoadedEnemy.isDead){
						StartCoroutine(AttackEnemy());
					}
			} else {
				print ("failed to end enemies turn!");
				blockBattleCounterAdvance = false;
				BlockTurnProgress = false;
				hasEnemyAttackedThisLoop = false;
			}
		}
	}

	public void ProcessEnemyHitText(string _displayString, float _timeToDisplay){
		myGameManager.hitEnemyText.text = _displayString;
		// Clears the hit text after _timeToDisplay seconds through EndEnenyDamage.
		Invoke("EndEnenyDamage", _timeToDisplay);
	}
	void EndEnenyDamage(){
		myGameManager.hitEnemyText.text = "";
	}

	/// <summary>
	/// Performs the enemy's attack once the game is unpaused. Enemies with a ranged attack always
	/// hit, and melee enemies hit only while strafing. It hits either the chosen target or every
	/// living character, picks a new target, and lets vampire enemies absorb the hit letters. After
	/// 0.75 s it resets the counter and starts the hourglass reset.
	/// </summary>
	IEnumerator AttackEnemy(){
		while(myGameManager.isIngamePaused("battle")){
			yield return null;
		}

		List<string> totalDam = new List<string>();
		if(myGameManager.currentlyLoadedEnemy && !myGameManager.isIngamePaused("battle")){
			if(myGameManager.currentlyLoadedEnemy.doesHaveRangedAttack || (!myGameManager.currentlyLoadedEnemy.doesHaveRangedAttack && myGameManager.currentlyLoadedEnemy.isStrafeActive)){
				myGameManager.currentlyLoadedEnemy.DealDamageVisual(myGameManager.currentlyLoadedEnemy.attackDamage);
				PulseDamageIcon();
				hasEnemyAttackedThisLoop = true;

				//CASE 1. ENEMIES THAT ATTACK SINGLE TARGET
				foreach (CharacterHUD charHud in myGameManager.allCharacterUI){
					if(!charHud.isDead){
						// Single-target enemies hit only enemyTargetPlayer; if that is null and
						// the enemy does not attack all, nobody is hit.
						if(enemyTargetPlayer != null && myGameManager.currentlyLoadedEnemy.doesAttackAll == false && charHud == enemyTargetPlayer){
							// The letter taken is at index nameHP - 1 + title length, clamped to
							// the list, and it is read before the damage lands. Example: a
							// 2-letter title with nameHP 4 gives index 5.
							totalDam.Add(charHud.allNameLetters[Mathf.Clamp(charHud.nameHP-1+charHud.myTitle.Length, 0, charHud.allNameLetters.Count-1)].storedText);
							charHud.RecieveDamage(myGameManager.currentlyLoadedEnemy.attackDamage + myGameManager.currentlyLoadedEnemy.additionalDamage - myGameManager.currentlyLoadedEnemy.damageReduction); //fix added damage
							print ("hitting"+charHud.myBaseName);
							GetNewEnemyTarget();
							break;
						}

						//CASE 2. ENEMIES THAT ATTACKS EVERYONE WITHIN RANGE
						if(myGameManager.currentlyLoadedEnemy.doesAttackAll){
							totalDam.Add(charHud.allNameLetters[Mathf.Clamp(charHud.nameHP-1+charHud.myTitle.Length, 0, charHud.allNameLetters.Count-1)].storedText);
							charHud.RecieveDamage(myGameManager.currentlyLoadedEnemy.attackDamage + myGameManager.currentlyLoadedEnemy.additionalDamage - myGameManager.currentlyLoadedEnemy.damageReduction);
							// The 0.2 s gap spaces the hits on each character, and the enemy may
							// be cleared during it, so the loop stops when that happens.
							yield return new WaitForSeconds(0.2f);
							if(!myGameManager.currentlyLoadedEnemy){
								break;
							}
						}
					}
				}

				//if the original target is dead or not existing, get a new one
				if(enemyTargetPlayer && enemyTargetPlayer.isDead){
					GetNewEnemyTarget();
				}

				//all get new target
				if(myGameManager.currentlyLoadedEnemy && myGameManager.currentlyLoadedEnemy.doesAttackAll){
					GetNewEnemyTarget();
				}

				//fallback glitch here
				if(myGameManager.currentlyLoadedEnemy){
					myGameManager.currentlyLoadedEnemy.isAttacking = false;
				}

				//ABSORB HP CODE HERE
				if(totalDam.Count > 0 && myGameManager.currentlyLoadedEnemy){
					if(myGameManager.currentlyLoadedEnemy.doesVampireHP){
						//first cat the stuff together
						string totalString = "";
						foreach(string singleWord in totalDam){
							// Joins the letters taken from each hit character so they are appended
							// to the enemy's name in one call.
							totalString += singleWord;
						}
						//add the letter(s) on to the enemy
						myGameManager.myTextManager.ModifyEnemyName(myGameManager.currentlyLoadedEnemy, "addendletter", totalString, "");
					}
				}
			}
		}

		//create a bit of a gap to allow for letter destruct animation to be seen
		yield return new WaitForSeconds(0.75f);
		hasEnemyAttackedThisLoop = false;
		print ("resetting combat loop");
		battleCounter = 0;
		battleCounterLerp = 0;
		BlockTurnProgress = false;
		//fallback glitch here
		if(myGameManager.currentlyLoadedEnemy){
			// The reset coroutine is started by name so that KillEnemy can stop it.
			StartCoroutine("DelayedBattleCounterReset");
		}
	}

	/// <summary>
	/// The name lookup uses currentlyLoadedEnemy.actualName, not _targEnemy, so the current enemy
	/// must be set before this is called.
	/// </summary>
	public void StartCombat(Enemy _targEnemy){
		if(_targEnemy){
			//check if the enemy has a name override first...
			myGameManager.myTextManager.SetupEnemyName(_targEnemy, myGameManager.mySaveManager.ReturnLookup("name", myGameManager.currentlyLoadedEnemy.actualName));
		}
	}

	//new target is when we swtich characters basically
	public void GetNewEnemyTarget(){
		// Rebuilds allAliveCharacterUI from nameHP > 0 and clears every glow and damage preview.
		// The target is then chosen at random in priority order: characters drawing agro;
		// otherwise, when some avoid agro and some do not, the ones that do not; otherwise any
		// living character. With nobody alive, enemyTargetPlayer keeps its old value.
		myGameManager.allAliveCharacterUI.Clear();
		bool doProcessNormal = true;
		bool hasFoundAgro = false;
		//before processing these, reset the target graphic!
		foreach (CharacterHUD charHud in myGameManager.allCharacterUI){
			charHud.targetGlowAlpha = 0;
			charHud.currentEnemyPotentialDamage = 0;
			if(charHud.nameHP > 0){
				myGameManager.allAliveCharacterUI.Add(charHud);
			}
		}

		//BASE ON AGRO INSTEAD OF BLISTER AND THORNS

		//CASE 1 - IF AGRO IS ACTIVE
		List<CharacterHUD> allAgroCharacters = new List<CharacterHUD>();
		foreach (CharacterHUD charHud in myGameManager.allAliveCharacterUI){
			if(charHud.isDrawingAgro){
				allAgroCharacters.Add(charHud);
			}
		}
		if(allAgroCharacters.Count > 0){
			doProcessNormal = false;
			enemyTargetPlayer = allAgroCharacters[Random.Range(0, allAgroCharacters.Count)];
			print("agro player "+enemyTargetPlayer.myBaseName);
			hasFoundAgro = true;
		}

		//CASE 2,IF AGRO in NOT ACTIVE, AVOID THESE LIUKE BLISTER AND THORNS
		if(hasFoundAgro == false){
			List<CharacterHUD> avoidAgrophCharacters = new List<CharacterHUD>();
			List<CharacterHUD> normalPlayers = new List<CharacterHUD>();
			foreach (CharacterHUD charHud in myGameManager.allAliveCharacterUI){if(charHud.isAvoidingAgro){avoidAgrophCharacters.Add(charHud);}else{normalPlayers.Add(charHud);}}
			if(avoidAgrophCharacters.Count > 0 && normalPlayers.Count > 0){
				doProcessNormal = false;
				enemyTargetPlayer = normalPlayers[Random.Range(0, normalPlayers.Count)];
			}
		}
		
		//CASE 3, IF NOT USEING AGRO
		if(doProcessNormal){
			if(myGameManager.allAliveCharacterUI.Count > 0){
				enemyTargetPlayer = myGameManager.allAliveCharacterUI[Random.Range(0, myGameManager.allAliveCharacterUI.Count)];
			}
		}

		if(myGameManager.currentlyLoadedEnemy != null && enemyTargetPlayer){
			myGameManager.currentlyLoadedEnemy.SetLookTarget(myGameManager.CMToGameVector(enemyTargetPlayer.myHand.myEnemyLookTarget.transform.position));
			// The previewed damage includes additionalDamage, matching what AttackEnemy deals.
			enemyTargetPlayer.currentEnemyPotentialDamage = myGameManager.currentlyLoadedEnemy.attackDamage + myGameManager.currentlyLoadedEnemy.additionalDamage - myGameManager.currentlyLoadedEnemy.damageReduction;
			//most attacks are single, so highlight this one only!
			if(myGameManager.currentlyLoadedEnemy.doesAttackAll){
				foreach (CharacterHUD charHud in myGameManager.allCharacterUI){
					charHud.targetGlowAlpha = 1;
					charHud.currentEnemyPotentialDamage = myGameManager.currentlyLoadedEnemy.attackDamage + myGameManager.currentlyLoadedEnemy.additionalDamage - myGameManager.currentlyLoadedEnemy.damageReduction;
				}
			} else {
				enemyTargetPlayer.targetGlowAlpha = 1;
			}

			print("new enemy target:"+enemyTargetPlayer.myBaseName);
		}

		// Running the death check after retargeting lets a full wipe trigger GameOver here.
		CheckPlayersAlive();
	}

	/// <summary>
	/// A guard scheduled by CheckCombatStartorEnd: it ends a battle whose hourglass is still active
	/// after the enemy has gone.
	/// </summary>
	void CheckEnemyFallback(){
		if(!myGameManager.currentlyLoadedEnemy && isHourglassActive){
			print ("WARNING: ENDING COMBAT EARLY!");
			ProcessBattleEnd("", false, false);
		}
	}

	public void CheckPlayersAlive(){
		int deadCount = 0;
		foreach (CharacterHUD charHud in myGameManager.allCharacterUI){
			// Characters not yet set up never count as dead, so a party with an unset HUD cannot
			// reach game over here.
			if(charHud.nameHP <= 0 && charHud.hasSetup){
				deadCount++;
			}
		}
		if(deadCount >= myGameManager.allCharacterUI.Count && myGameManager.haveAllDied == false){
			GameOver();
		}
	}

	public void GameOver(){
		print ("EVERYONE IS DEAD, GAMEOVER");
		// haveAllDied is set first, so repeated CheckPlayersAlive calls do not run GameOver again.
		myGameManager.haveAllDied = true;
		// The mana container's count is carried into the save as the active soul count before the
		// warp reset.
		myGameManager.mySaveManager.activeSoulCount = myGameManager.myManaContainer.myCount;
		myGameManager.myVirtualKeyboard.HideAllKeys();
		EndBattleGraphics();
		myGameManager.mySaveManager.WarpReset();
		

		//CLEAR THEM HERE
		myGameManager.GameOverClear();
		
		myGameManager.myTextManager.UpdateAZText("", false, false, 0.1f);

		// Unless overridden, plays the all-dead audio and runs one randomly chosen death script.
		if(!myGameManager.myCryptMaster.overrideGameOver){
			myGameManager.myAudioManager.PlayPoolAudio("allDeadPool");
			myGameManager.myCryptMaster.ProcessScript(myGameManager.allDeadScripts[UnityEngine.Random.Range(0, myGameManager.allDeadScripts.Count)], true, false);
		}
	}
	//ALL DEAD STUFF END
}
