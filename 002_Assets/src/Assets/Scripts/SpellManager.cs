/*
 * Holds the inspector-filled tables for spells, effects, word pools, responses and swear-jar
 * layers, and turns a spell name into animations, audio, status changes, traps, thrown projectiles
 * and damage. A cast enters through CastSpell, which starts DelayedCast and then the Cast
 * coroutine. Cast applies the caster's visuals, runs a per-spell switch and sums the bonus damage,
 * which DelayedEnemyDamage applies after the spell's delay; player damage, heals and event steps
 * follow. Thrown attacks run ThrowAttack, then ThrownAtEnemy, then DelayedThrowHit, while traps
 * run LayTrap into LayTrapDelayed, with TrapEnemy and DelayedTrapEnemy handling a trap that
 * catches an enemy. Spawned effects are kept in allEffectsActive, and Update ages and removes
 * them, while most methods read and write shared state on the GameManager reference (the loaded
 * enemy, the combat manager's counters, the character HUD list), so that reference must be set
 * before Start runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Rewired;
using static Rewired.UI.ControlMapper.ControlMapper;
using System.Linq;


/// <summary>
/// One instance survives scene loads (see Start). The tables below are matched by lowercased names,
/// so when two entries share a name, most lookups find the first one, and CastSpell casts every one
/// of them.
/// </summary>
public class SpellManager : MonoBehaviour
{

    [Header("Spells")]
    public List<AZLookup> allAZLookup = new List<AZLookup>();

    [System.Serializable]
    public class AZLookup
    {
        public string actualChar;
        public AudioClip charClip;
        public AudioClip cmClip;
        public GameObject letterMesh;
        public string specificLang;
        public List<string> allReplacementStrings = new List<string>();
    }
    /// <summary>
    /// One entry per party character. CalculateLevelups walks either allSpells or allEditorSpells
    /// of each entry depending on release mode, and maps each listed detection name back to a
    /// spellName.
    /// </summary>
    public List<CHUDSpellLookup> allCharacterSpells = new List<CHUDSpellLookup>();


    [System.Serializable]
    public class CHUDSpellLookup
    {
        public int ID;
        public string charName;
        /// <summary>
        /// Order matters: where level-break spells sit in this list decides the assignedLevel of
        /// every spell after them.
        /// </summary>
        public List<string> allSpells = new List<string>();
        public List<string> allEditorSpells = new List<string>();
    }
    /// <summary>
    /// Master spell table. Lookups compare spellName or spellDetectionName after ToLower, so the
    /// casing stored in the inspector does not affect matching on this side.
    /// </summary>
    public List<SpellStats> allSpells = new List<SpellStats>();
    [System.Serializable]
    public class SpellStats
    {
        /// <summary>
        /// Lowercased, this is the key for the switch in Cast and for most lookups.
        /// spellDetectionName is the word form: its length is the cast cost, and its letters are
        /// tested against weak spots and immunity.
        /// </summary>
        [Header("Main")]
        public string spellName;
        public string spellDetectionName;
        public string engDetectionName;
        public string spaDetectionName;
        public string spellDescription;
        public string engDescription;
        public string spaDescription;
        public string spellFlavor;
        public string engFlavor;
        public string spaFlavor;
        public string optionalElement;
        public string hitEffect;
        public bool isMemory;
        public bool isFreeCast;

        [Header("LevelUps")]
        public int assignedLevel;
        public bool isLevelBreak;
        public bool doesGainSkillLetter;
        /// <summary>
        /// Runtime guard for CalculateLevelups; once set it stays set, so this spell raises the
        /// level counter at most once.
        /// </summary>
        [HideInInspector]
        public bool hasAddedLevel;

        [Header("Audio")]
        public AudioClip spellNameClip;
        public string spellEffectPool;
        public bool useAudioPool;
        public string overrideAudioPool;
        public string swingAudioPool;



        [Header("Animation")]
        public string handAnimatorBool;
        public string handAnimatorTrigger;
        public float tempActivationTime;
        /// <summary>
        /// Seconds between the cast and the enemy taking damage. It is read only when the cast has
        /// a caster; without one, damage is applied with no wait.
        /// </summary>
        public float damageDelayTime;

        public string handExtraShow;
        public bool doesBlur;
        public bool doesKickFoot;

        [Header("Damage & Healing")]
        public bool isRangedAttack;
        /// <summary>
        /// Applied to party members only when the spell is cast undiscovered. The attack flags
        /// below are checked in the order they appear in Cast, and a random pick from every
        /// character is the fallback.
        /// </summary>
        public int playerDamage;
        public int playerHeal;
        public bool doesHealRevive;
        public int enemyDamage;
        public int soulSteals;
        public bool attacksAllPlayers;
        public bool attacksAllPlayersExceptSelf;
        public bool attacksRandomPlayerExceptSelf;
        public bool attacksSelfOnly;
        public bool healsAllPlayersExceptSelf;
        /// <summary>
        /// Heal targeting flags are checked in this order: all except self, all, self, the specific
        /// index, then a random injured character.
        /// </summary>
        public bool healsAllPlayers;
        public bool healsSelfOnly;
        public bool healsSpecificOnly;
        /// <summary>
        /// Index into the GameManager's allCharacterUI list, not a character's myID.
        /// </summary>
        public int SpecificHealID;
        public bool isPotion;

        [Header("Blocking/Guarding/Invincibility")]
        public bool doesMakeInvincible;
        public float invincibleTimer;
        public bool doesResetOnCooldownEnd;

        [Header("Cooldown")]
        public bool doesResetCooldowns;
        /// <summary>
        /// Positions in allCharacterUI whose cooldowns are reset; dead characters in the list are
        /// skipped.
        /// </summary>
        public List<int> allCooldownResets = new List<int>();

        [Header("Syns Murder Word")]
        public bool doesAddToSynMurderWord;
        /// <summary>
        /// Added to the multi-hit accumulator of the character at index 1 of allCharacterUI. The
        /// murder case later turns that accumulator into bonus damage.
        /// </summary>
        public int muderWordAdder;

        [Header("Shrink")]
        public bool doesShrink;
        /// <summary>
        /// Copied onto the loaded enemy as its damage reduction, size change and reduction
        /// cooldown; used only while an enemy is loaded.
        /// </summary>
        public float shrinkLength;
        public int shrinkDamageReduction;
        public float shrinkVisualSizeReduction;

        [Header("Knockdown/Ragdoll")]
        public float knockbackLength;
        /// <summary>
        /// Percent from 0 to 100. A roll above this value zeroes both knockback length and
        /// strength, so 100 always keeps knockback and 0 almost never does.
        /// </summary>
        public float knockbackChance;
        public float knockbackStrength;

        [Header("Enemy Timer")]
        public bool doesSlowEnemyAttackTimer;
        /// <summary>
        /// Written into the combat manager's battleCounterSlower only when the current value is not
        /// already higher. It is cleared back to 0 after enemyAttackTimerLength plus 0.1 seconds.
        /// </summary>
        public float enemyAttackTimerReduce;
        public float enemyAttackTimerLength;

        [Header("Future Damage")]
        public bool isFutureDamageAccumulative;
        public int futureDamageModifier;
        public bool doesModAffectSelfOnly;
        public bool doesModAffectAll;
        public bool doesModAffectSpecific;
        public int specificModID;
        /// <summary>
        /// Each cast adds at most 6 to the caster's futureAttackAmount. That amount joins the
        /// damage when a stored futureDamageModifier is consumed.
        /// </summary>
        public int futureAttackAccumulative;

        [Header("Timered Heals")]
        public bool isOnActiveCooldown;
        public int timeredHealTargetChar;
        public int timeredHealParentChar;
        public int timeredHealAmount;

        [Header("Damage by Letter")]
        public string letterDamage;
        public int letterDamageAmount;
        public bool damageBasedOnLetterCount;

        [Header("Throw Object")]
        public string thrownObject;

        [Header("Particles")]
        public List<ParticleSystem> myEffects = new List<ParticleSystem>();

        [Header("Script")]
        public float delayedRevealTriggerTime = 3.0f;
        public List<string> revealEventSteps = new List<string>();
        public List<string> eventSteps = new List<string>();
    }
    [System.Serializable]
    public class WordSounds
    {
        public string wordSoundName;
        public string wordSoundPool;
        public string optionalSpellEffect;
        public string wordSoundTextPool;
    }
    [Header("Word Sound Lookup")]
    public List<SpellManager.WordSounds> allWordSounds = new List<WordSounds>();
    public List<SpellManager.WordSounds> engWordSounds = new List<WordSounds>();
    public List<SpellManager.WordSounds> spaWordSounds = new List<WordSounds>();

    /// <summary>
    /// Template that SpawnEffect looks up by effectName. allFlagChecks gate the whole effect, while
    /// allAudioFlagChecks gate only its sounds.
    /// </summary>
    [System.Serializable]
    public class EffectsStats
    {
        public string effectName;
        public GameObject effectPrefab;
        /// <summary>
        /// Compared against EffectsActive.currTime, which grows by 0.25 per second, so a value of 2
        /// keeps the effect for about 8 seconds.
        /// </summary>
        public float destroyTime;
        public List<string> allFlagChecks = new List<string>();
        public List<string> allAudioFlagChecks = new List<string>();
        public List<string> allAudioClips = new List<string>();
        public float audioClipDelay;
        public List<string> eventStep = new List<string>();
    }
    [Header("Effects")]
    public List<EffectsStats> allEffects = new List<EffectsStats>();

    /// <summary>
    /// Runtime record for one spawned effect. Update keeps effectObj at mountObj plus offset until
    /// currTime passes destroyTime.
    /// </summary>
    [System.Serializable]
    public class EffectsActive
    {
        public string effectName;
        public GameObject effectObj;
        public GameObject mountObj;
        public float destroyTime;
        public float currTime;
        public Vector3 offset;
    }
    /// <summary>
    /// Filled only by SpawnEffect and emptied only by RemoveActiveEffect.
    /// </summary>
    [HideInInspector]
    public List<EffectsActive> allEffectsActive = new List<EffectsActive>();


    [System.Serializable]
    public class ActivationWord
    {
        public string activationPool;
        public string activationWord;
        public bool activatesInCombat;
        public bool activatesInGameOnly;
        public bool activatesInEditorOnly;
        public bool activatesEverywhere;
        public bool isFriendShip;
        public bool isSpeechOnly;
        public List<string> checkFlags = new List<string>();
        public List<string> eventStep = new List<string>();
        public List<string> allEnemyFriendshipRaceNames = new List<string>();
    }

    [Header("Activation Words & FriendShip")]
    public List<ActivationWord> allActivationWords = new List<ActivationWord>();
    [System.Serializable]
    public class FavoriteSwearWords
    {
        public string favoriteWordBase;
        public int favoriteWordTypeCount;

        [Header("Will only Play if Top Swear Word")]
        public bool onlyPlayIfFavorite;

        [Header("PASSIVE- REPLACES NORMAL FOLLOW UP SPEACHES")]
        public List<FavoriteSwearScript> allFavoriteScripts = new List<FavoriteSwearScript>();
    }
    [System.Serializable]
    public class FavoriteSwearScript
    {
        public int minFavoriteCount;
        public int maxFavoriteCount;
        public float passivePlayChance;
        public List<CryptmasterScript> allPassiveScripts = new List<CryptmasterScript>();
    }
    [Header("CryptMaster Responses & SwearJar")]

    public List<FavoriteSwearWords> allFavoriteSwearWords = new List<FavoriteSwearWords>();
    /// <summary>
    /// GenerateAllSwearWords copies the allWords list of every group marked isSwearWord into the
    /// first word pool.
    /// </summary>
    public List<CryptMasterResponses> allResponses = new List<CryptMasterResponses>();
    [System.Serializable]
    public class CryptMasterResponses
    {
        public string groupName;
        public bool allowRepeats;

        [Header("Swear/SwearJar")]
        public bool isSwearWord;
        public bool isSoftSwearWord;
        public int swearJarAdder;
        public bool doesIgnoreRepeats;

        //////Words
        public List<string> allWords = new List<string>();
        public List<string> engWords = new List<string>();
        public List<string> spaWords = new List<string>();


        public List<CryptmasterScript> allFollowUpSpeaches = new List<CryptmasterScript>();
    }

    //swear jar

    [System.Serializable]
    public class SwearJar
    {
        public List<SwearJarLayer> allSwearJarLayers = new List<SwearJarLayer>();
    }
    [System.Serializable]
    public class SwearJarLayer
    {
        public int swearJarLevel;
        public int swearJarMinVal;
        public int swearJarMaxVal;
        public bool doesIgnoreSoulStone;
        public float passivePlayChance;
        public string speechCheckFlag;
        public float SpeechPlayChance;

        [Header("SPEECHES - PLAYS WHEN NEW LEVEL IS REACHED")]
        public List<CryptmasterScript> allSpeechScripts = new List<CryptmasterScript>();

        [Header("PASSIVE- REPLACES NORMAL FOLLOW UP SPEACHES")]
        public List<CryptmasterScript> allPassiveScripts = new List<CryptmasterScript>();
    }

    public SwearJar mySwearJar;

    ///Word Pools
    [System.Serializable]
    public class WordPool
    {
        public string detectionString;
        public string overridePoolAudioName;
        public List<string> allWords = new List<string>();
    }
    [Header("Word Pools")]
    public List<WordPool> allWordPools = new List<WordPool>();
    public List<WordPool> engWordPools = new List<WordPool>();
    public List<WordPool> spaWordPools = new List<WordPool>();
    [Header("AutoFill Words")]
    public List<WordPool> allAutoFillCM = new List<WordPool>();
    public List<WordPool> allAutoFillItem = new List<WordPool>();
    public List<WordPool> allAutoFillNPC = new List<WordPool>();






    [System.Serializable]
    public class IntroEffect
    {
        public string effectName;
        public float timerDelay;
        public List<AudioClip> allClips = new List<AudioClip>();
    }
    [Header("Intro Voice Pools")]
    public List<IntroEffect> allIntroVoices = new List<IntroEffect>();

    /// <summary>
    /// Every cross-system call goes through this reference. Start uses it at once through
    /// CalculateLevelups, so it must be assigned before then.
    /// </summary>
    public GameManager myGameManager;
    [HideInInspector]
    private void Start()
    {
        // Keeps this object, and with it the runtime flags stored on its spell entries, alive
        // across scene loads.
        DontDestroyOnLoad(this.gameObject);

        // Levels are computed once here; because hasAddedLevel stays set, a later call would not
        // raise any level again.
        CalculateLevelups();
    }
    public void PrintSkills()
    {
    }

    /// <summary>
    /// Gives every spell in each character's ordered list a level equal to the number of
    /// level-break spells counted before it. The counter restarts at 0 for each character.
    /// </summary>
    public void CalculateLevelups()
    {
        foreach (CHUDSpellLookup c in allCharacterSpells)
        {
            int levelTrack = 0;
            List<string> currSpellList = c.allSpells;
            // Outside release mode the editor list is used instead.
            if (!myGameManager.myTestBot.releaseMode)
            {
                currSpellList = c.allEditorSpells;
            }
            foreach (string p in currSpellList)
            {
                // Each entry is a detection name. With true, ReturnRawSkillName maps it to its
                // spellName; when no spell matches, the entry comes back lowercased.
                string oldDeteName = myGameManager.mySpellManager.ReturnRawSkillName(p, true).ToLower();
                foreach (SpellStats s in allSpells)
                {
                    if (s.spellName.ToLower() == oldDeteName)
                    {
                        // The level is assigned before the increment, so a level-break spell
                        // shares the level of the spells before it and only later spells move up.
                        // Example: a list of a, b (level break), c gives a 0, b 0 and c 1.
                        s.assignedLevel = levelTrack;
                        // hasAddedLevel is never cleared here. A break spell that appears for a
                        // second character therefore no longer raises the level for that
                        // character.
                        if (s.isLevelBreak && !s.hasAddedLevel)
                        {
                            s.hasAddedLevel = true;
                            levelTrack++;
                            // The inner loop stops only after a level rise; otherwise scanning
                            // continues, and every entry with the same name gets the level.
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ages every tracked effect and keeps it on its mount.
    /// </summary>
    void Update()
    {
        if (allEffectsActive.Count > 0)
        {
            foreach (EffectsActive e in allEffectsActive)
            {
                // Entries whose object was already destroyed elsewhere are skipped, and their
                // timer does not advance.
                if (e.effectObj != null)
                {
                    // Time advances at a quarter of real time, so destroyTime counts in steps of
                    // four seconds: 1.5 means about 6 seconds.
                    e.currTime = e.currTime + 0.25f * Time.deltaTime;
                    if (e.currTime > e.destroyTime)
                    {
                        // Removing from the list inside foreach would invalidate the enumerator,
                        // so the loop stops after one removal. Other expired effects go on the
                        // following frames.
                        RemoveActiveEffect(e);
                        break;
                    }
                    else
                    {
                        // An effect without a mount stays where it was spawned.
                        if (e.mountObj != null)
                        {
                            e.effectObj.transform.position = e.mountObj.transform.position + e.offset;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Drops the record from the tracked list and destroys its object; a null record is ignored.
    /// </summary>
    private void RemoveActiveEffect(EffectsActive _removeEffect)
    {
        if (_removeEffect != null)
        {
            allEffectsActive.Remove(_removeEffect);
            Destroy(_removeEffect.effectObj);
        }
    }
    /// <summary>
    /// The cost is the letter count of the spell's detection name, so a six-letter detection name
    /// costs 6. Free-cast spells, unknown names and a party skill level of 0 or less cost 0.
    /// </summary>
    public int ReturnCastCost(string _detectionName)
    {
        int returnInt = 0;
        if (myGameManager.partySkillLevel > 0)
        {
            foreach (SpellStats s in allSpells)
            {
                // Only the stored name is lowercased, so callers must pass the name already in
                // lowercase, or no spell matches and the cost stays 0.
                if (s.spellName.ToLower() == _detectionName)
                {
                    if (s.isFreeCast)
                    {
                        returnInt = 0;
                        break;
                    }
                    else
                    {
                        returnInt = s.spellDetectionName.Length;
                        break;
                    }
                }
            }
        }
        else
        {
            returnInt = 0;
        }
        return returnInt;
    }
    /// <summary>
    /// Converts in either direction: with _returnsCheckingRaw true a detection name becomes its
    /// spellName, and with false a spellName becomes its detection name. When nothing matches, the
    /// input comes back lowercased.
    /// </summary>
    public string ReturnRawSkillName(string _detectionName, bool _returnsCheckingRaw)
    {
        string returnString = _detectionName.ToLower();
        if (_returnsCheckingRaw)
        {
            foreach (SpellStats s in allSpells)
            {
                // The argument is compared as passed, so a mixed-case argument never matches, even
                // though the fallback result is lowercased.
                if (s.spellDetectionName.ToLower() == _detectionName)
                {
                    returnString = s.spellName;
                    break;
                }
            }
        }
        else
        {
            foreach (SpellStats s in allSpells)
            {
                if (s.spellName.ToLower() == _detectionName)
                {
                    returnString = s.spellDetectionName;
                    break;
                }
            }
        }
        return returnString;
    }
    /// <summary>
    /// Case-insensitive lookup by spellName; an unknown name gives false.
    /// </summary>
    public bool IsSkillMemory(string _rawSkillnanme)
    {
        bool returnBool = false;
        _rawSkillnanme = _rawSkillnanme.ToLower();
        foreach (SpellStats s in allSpells)
        {
            if (s.spellName.ToLower() == _rawSkillnanme)
            {
                returnBool = s.isMemory;
                break;
            }
        }
        return returnBool;
    }
    /// <summary>
    /// Case-insensitive lookup by spellName; an unknown name gives false.
    /// </summary>
    public bool IsSkillLevelBreak(string _rawSkillnanme)
    {
        bool returnBool = false;
        _rawSkillnanme = _rawSkillnanme.ToLower();
        foreach (SpellStats s in allSpells)
        {
            if (s.spellName.ToLower() == _rawSkillnanme)
            {
                returnBool = s.isLevelBreak;
                break;
            }
        }
        return returnBool;
    }
    /// <summary>
    /// Case-insensitive lookup by spellName. An unknown name gives level 0, the same as a spell
    /// placed before the first level break.
    /// </summary>
    public int ReturnSkillLevel(string _rawSkillnanme)
    {
        int returnInt = 0;
        _rawSkillnanme = _rawSkillnanme.ToLower();
        foreach (SpellStats s in allSpells)
        {
            if (s.spellName.ToLower() == _rawSkillnanme)
            {
                returnInt = s.assignedLevel;
                break;
            }
        }
        return returnInt;
    }
    /// <summary>
    /// Only the first effect whose name matches is used, whatever the flag results. One failed
    /// check in allFlagChecks skips the prefab, the event steps and the audio alike.
    /// </summary>
    public void SpawnEffect(GameObject _mountObject, string _effectsName, float _effectScale, string _layerName, Vector3 _offset)
    {
        foreach (EffectsStats e in allEffects)
        {
            if (e.effectName.ToLower() == _effectsName.ToLower())
            {
                bool doesContinue = true;
                foreach (string s in e.allFlagChecks)
                {
                    if (!myGameManager.mySaveManager.CheckFlag(s))
                    {
                        doesContinue = false;
                        break;
                    }
                }
                if (doesContinue)
                {
                    // A template without a prefab still runs its event steps and audio.
                    if ((bool)e.effectPrefab)
                    {
                        GameObject newEffect = Instantiate(e.effectPrefab.gameObject) as GameObject;
                        EffectsActive newActive = new EffectsActive();
                        newActive.effectObj = newEffect;
                        newActive.destroyTime = e.destroyTime;
                        newActive.mountObj = _mountObject;
                        allEffectsActive.Add(newActive);
                        // Scale is uniform. The layer is set on the root object only, not on its
                        // children.
                        newEffect.transform.localScale = Vector3.one * _effectScale;
                        newEffect.layer = LayerMask.NameToLayer(_layerName);
                        // The offset is stored so that Update can hold the effect at the mount
                        // position plus this offset every frame.
                        newActive.offset = _offset;
                    }
                    foreach (string s in e.eventStep)
                    {
                        if (s != "")
                        {
                            myGameManager.myEventManager.ProcessEvent(s);
                        }
                    }
                    // Audio has its own flag gate, so an effect can appear but stay silent.
                    bool canPlayAudio2 = true;
                    foreach (string s in e.allAudioFlagChecks)
                    {
                        if (!myGameManager.mySaveManager.CheckFlag(s))
                        {
                            canPlayAudio2 = false;
                            break;
                        }
                    }
                    if (canPlayAudio2)
                    {
                        if (e.allAudioClips.Count > 0)
                        {
                            foreach (string a in e.allAudioClips)
                            {
                                // Every listed pool starts with the same delay, so several clips
                                // overlap.
                                myGameManager.myAudioManager.DelayedPlayPoolAudio(a, e.audioClipDelay);
                            }
                        }
                    }
                    break;
                }
                else
                {
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Appends every word of each swear group to allWordPools[0]. Nothing removes earlier
    /// additions, so a second call duplicates the words.
    /// </summary>
    void GenerateAllSwearWords()
    {
        foreach (CryptMasterResponses c in allResponses)
        {
            if (c.isSwearWord)
            {
                foreach (string s in c.allWords)
                {
                    allWordPools[0].allWords.Add(s);
                }
            }
        }
    }
    /// <summary>
    /// Does not stop at the first match: every spell entry with this name, compared
    /// case-insensitively, starts its own cast. _optionalChar is the caster, and several steps in
    /// Cast read it without a null check, so those spells need a caster.
    /// </summary>
    public void CastSpell(string _spellName, CharacterHUD _optionalChar, Enemy _currEnemy, bool _isDiscovered)
    {
        foreach (SpellStats s in allSpells)
        {
            if (s.spellName.ToLower() == _spellName.ToLower())
            {
                // With castAmount at 1, DelayedCast starts exactly one Cast.
                int castAmount = 1;

                StartCoroutine(DelayedCast(s, _optionalChar, castAmount, s.optionalElement, _isDiscovered));
            }
        }
    }


    /// <summary>
    /// Starts a Cast every 1.5 seconds; with castAmount 3, casts would begin at 0, 1.5 and 3
    /// seconds. The wait after the last cast holds up nothing else.
    /// </summary>
    IEnumerator DelayedCast(SpellStats s, CharacterHUD _optionalChar, int castAmount, string _element, bool _isDiscovered)
    {
        for (int i = 0; i < castAmount; i++)
        {
            StartCoroutine(Cast(s, _optionalChar, 0.01f, _element, _isDiscovered));
            yield return new WaitForSeconds(1.5f);
        }
    }

    /// <summary>
    /// Invoked by name with a delay, so it clears the slow-down to 0 even if another spell has set
    /// it again in the meantime.
    /// </summary>
    void ResetBattleCounter()
    {
        myGameManager.myCombatManager.battleCounterSlower = 0;
    }
    /// <summary>
    /// Waits _delay seconds, then resets the given character's cooldown.
    /// </summary>
    IEnumerator ResetCooldown(CharacterHUD _char, float _delay)
    {
        yield return new WaitForSeconds(_delay);
        _char.ResetCooldown();
    }

    /// <summary>
    /// Applies one spell in a fixed order: caster visuals and statuses, the per-spell switch,
    /// audio, bonus damage and enemy damage, cooldown resets, future-damage bookkeeping, player
    /// damage, heals, particles and event steps. The order matters, because switch cases fill
    /// murderAdder and meddleAdder, which the damage sum reads later.
    /// </summary>
    IEnumerator Cast(SpellStats _castingSpell, CharacterHUD _optionalChar, float _delay, string _element, bool _isDiscovered)
    {
        print("processing cast:"+_castingSpell.spellName);
        // The short wait moves all of the work into a later frame, after CastSpell has returned.
        yield return new WaitForSeconds(_delay);
        // Stays 0 when there is no caster, and damage is then applied without waiting.
        float storedEnemyDamageDelay = 0;

        float _knockdownLength = _castingSpell.knockbackLength;
        float _knockdownStrength = _castingSpell.knockbackStrength;
        bool _isRanged = _castingSpell.isRangedAttack;
        string _hitEffect = _castingSpell.hitEffect;

        int murderAdder = 0;
        int meddleAdder = 0;



        // A float roll from 0 to 100 above knockbackChance removes knockback. With a chance of 30,
        // a roll of 45 clears it, so about 30 percent of casts keep it.
        if (UnityEngine.Random.Range(0f, 100f) > _castingSpell.knockbackChance)
        {
            _knockdownLength = 0;
            _knockdownStrength = 0;
        }
        // Caster presentation and statuses; this whole block is skipped when there is no caster.
        if (_optionalChar)
        {
            if (_castingSpell.handAnimatorTrigger != "")
            {
                _optionalChar.myHand.myAnimator.SetTrigger(_castingSpell.handAnimatorTrigger);
            }
            if (_castingSpell.handAnimatorBool != "")
            {
                _optionalChar.myHand.myAnimator.SetBool(_castingSpell.handAnimatorBool, true);
            }
            if (_castingSpell.swingAudioPool != "")
            {
                myGameManager.myAudioManager.PlayPoolAudio(_castingSpell.swingAudioPool);
            }
            _optionalChar.myHand.ShowWeapon(_castingSpell.handExtraShow);
            if (_castingSpell.doesMakeInvincible)
            {
                _optionalChar.isInvincible = true;
                _optionalChar.invincibleTimer = _castingSpell.invincibleTimer;
            }
            if (_castingSpell.doesSlowEnemyAttackTimer)
            {
                // Only raises the slow-down: a larger value already set by another spell is kept.
                // The scheduled reset still puts it back to 0.
                if (myGameManager.myCombatManager.battleCounterSlower <= _castingSpell.enemyAttackTimerReduce)
                {
                    myGameManager.myCombatManager.battleCounterSlower = _castingSpell.enemyAttackTimerReduce;
                }
                Invoke("ResetBattleCounter", _castingSpell.enemyAttackTimerLength + 0.1f);
            }
            if (_castingSpell.doesKickFoot)
            {
                _optionalChar.myHand.KickFoot();
            }
            if (_castingSpell.doesBlur)
            {
                myGameManager.MiniBlur();
            }
            _optionalChar.tempActivation = _castingSpell.tempActivationTime;

            storedEnemyDamageDelay = _castingSpell.damageDelayTime;
            _optionalChar.hasResetHands = false;

            _optionalChar.myPortraitHead.myAnimator.SetTrigger("talkTrigger");

            _optionalChar.talkingTimer = 1;

            // Every character HUD, the caster's included, turns toward the caster.
            foreach (CharacterHUD c in myGameManager.allCharacterUI)
            {
                c.LookAtCharacter(_optionalChar.myID);
            }
        }

        switch (_castingSpell.spellName.ToLower())
        {

            // Acts only when no enemy is loaded: the cooldown resets after 0.5 seconds and agro
            // and temporary activation are cleared. With an enemy loaded, only the common steps
            // run. The caster is used without a null check.
            case "guard":
                if (!myGameManager.currentlyLoadedEnemy)
                {
                    StartCoroutine(ResetCooldown(_optionalChar, 0.5f));
                    _optionalChar.isDrawingAgro = false;
                    _optionalChar.tempActivation = 0;
                }
                break;
            // Draws enemy attention for 10 seconds and makes the combat manager pick a new target
            // at once.
            case "agro":
                if (_optionalChar)
                {
                    _optionalChar.isDrawingAgro = true;
                    _optionalChar.agroTimer = 10.0f;
                    myGameManager.myCombatManager.GetNewEnemyTarget();
                }
                break;

            // With an enemy loaded, the projectile homes on it and carries 0 damage, because
            // enemyDamage is applied later through the common damage path. Without one, it flies
            // along the camera, and any enemy the raycast finds takes enemyDamage. The offset
            // vector sets how far the projectile wanders.
            case "snipe":
                if (myGameManager.currentlyLoadedEnemy != null)
                {
                    ThrowAttack(1, new Vector3(0.7f, 0.7f, 0.7f), 200, _optionalChar.myHand.weaponMount, true, 100, true, 0, _knockdownLength, _knockdownStrength, _hitEffect, _optionalChar);
                }
                else
                {
                    ThrowAttack(1, new Vector3(0.02f, 0.02f, 0.02f), 200, _optionalChar.myHand.weaponMount, true, 100, false, _castingSpell.enemyDamage, _knockdownLength, _knockdownStrength, _hitEffect, _optionalChar);
                }
                break;
            // Same behaviour as snipe.
            case "snipetwo":
                if (myGameManager.currentlyLoadedEnemy != null)
                {
                    ThrowAttack(1, new Vector3(0.7f, 0.7f, 0.7f), 200, _optionalChar.myHand.weaponMount, true, 100, true, 0, _knockdownLength, _knockdownStrength, _hitEffect, _optionalChar);
                }
                else
                {
                    ThrowAttack(1, new Vector3(0.02f, 0.02f, 0.02f), 200, _optionalChar.myHand.weaponMount, true, 100, false, _castingSpell.enemyDamage, _knockdownLength, _knockdownStrength, _hitEffect, _optionalChar);
                }
                break;
            // Same behaviour as snipe.
            case "snipethree":
                if (myGameManager.currentlyLoadedEnemy != null)
                {
                    ThrowAttack(1, new Vector3(0.7f, 0.7f, 0.7f), 200, _optionalChar.myHand.weaponMount, true, 100, true, 0, _knockdownLength, _knockdownStrength, _hitEffect, _optionalChar);
                }
                else
                {
                    ThrowAttack(1, new Vector3(0.02f, 0.02f, 0.02f), 200, _optionalChar.myHand.weaponMount, true, 100, false, _castingSpell.enemyDamage, _knockdownLength, _knockdownStrength, _hitEffect, _optionalChar);
                }
                break;

            // Turns the caster's stored multi-hit count into bonus damage. With an accumulator of
            // 3, murderAdder becomes 3 and joins dmg below, the accumulator resets to 0, and the
            // jab trigger is set 4 times.
            case "murder":
                if (myGameManager.currentlyLoadedEnemy != null)
                {
                    int addMultiHit = _optionalChar.multiHitAccumulator + 1;

                    murderAdder = _optionalChar.multiHitAccumulator;
                    _optionalChar.multiHitAccumulator = 0;

                    for (int i = 0; i < addMultiHit; i++)
                    {
                        _optionalChar.myHand.myAnimator.SetTrigger("isAttackingJab");
                    }
                }
                break;

            // Fixed slow-down values, cleared 10 seconds later through ResetBattleCounter. Unlike
            // enemyAttackTimerReduce, these overwrite any current value.
            case "sleazy":
                myGameManager.myCombatManager.battleCounterSlower = 0.5f;
                Invoke("ResetBattleCounter", 10);
                break;
            case "sleazytwo":
                myGameManager.myCombatManager.battleCounterSlower = 0.4f;
                Invoke("ResetBattleCounter", 10);
                break;
            case "sleazythree":
                myGameManager.myCombatManager.battleCounterSlower = 0.3f;
                Invoke("ResetBattleCounter", 10);
                break;

            // Always arms the character at index 0 of allCharacterUI, whoever casts. The variants
            // differ only in damageOnCooldownAmount, from 1 to 4.
            case "counter":
                myGameManager.allCharacterUI[0].doesDoDamageOnCooldown = true;
                myGameManager.allCharacterUI[0].damageOnCooldownAmount = 1;
                myGameManager.allCharacterUI[0].doesResetOnCooldown = true;
                break;
            case "countertwo":
                myGameManager.allCharacterUI[0].doesDoDamageOnCooldown = true;
                myGameManager.allCharacterUI[0].damageOnCooldownAmount = 2;
                myGameManager.allCharacterUI[0].doesResetOnCooldown = true;
                break;
            case "counterthree":
                myGameManager.allCharacterUI[0].doesDoDamageOnCooldown = true;
                myGameManager.allCharacterUI[0].damageOnCooldownAmount = 3;
                myGameManager.allCharacterUI[0].doesResetOnCooldown = true;
                break;
            case "counterfour":
                myGameManager.allCharacterUI[0].doesDoDamageOnCooldown = true;
                myGameManager.allCharacterUI[0].damageOnCooldownAmount = 4;
                myGameManager.allCharacterUI[0].doesResetOnCooldown = true;
                break;

            // Pushes the enemy battle counter back by 70, or 50 in turn-based mode, clamped to
            // 1..99. A counter of 80 becomes 10 (30 turn-based), and a counter of 40 becomes 1.
            case "yelltwo":
                int yellTimer = 70;
                if (myGameManager.mySaveManager.turnBased)
                {
                    yellTimer = 50;
                }
                myGameManager.myCombatManager.battleCounter = Mathf.Clamp(myGameManager.myCombatManager.battleCounter - yellTimer, 1, 99);
                break;
            // Same as yelltwo with 100, or 70 in turn-based mode.
            case "yellthree":
                int yellTimer2 = 100;
                if (myGameManager.mySaveManager.turnBased)
                {
                    yellTimer2 = 70;
                }
                myGameManager.myCombatManager.battleCounter = Mathf.Clamp(myGameManager.myCombatManager.battleCounter - yellTimer2, 1, 99);
                break;
            // Same amounts as yelltwo: 70, or 50 in turn-based mode.
            case "confuse":
                int confuseTimer = 70;
                if (myGameManager.mySaveManager.turnBased)
                {
                    confuseTimer = 50;
                }
                myGameManager.myCombatManager.battleCounter = Mathf.Clamp(myGameManager.myCombatManager.battleCounter - confuseTimer, 1, 99);
                break;
            // One trap thrown from the hand with a random impulse between 250 and 700, spawned 3
            // units ahead of the camera and 1 below, after 0.4 seconds. The argument after the
            // name is the trap's damage.
            case "trap":
                LayTrap("beartrap01", UnityEngine.Random.Range(250f, 700f), 1, "hand", 1, 3, new Vector3(0, -1, 0), Vector3.zero, true, 0.4f);
                break;
            case "traptwo":
                LayTrap("beartrap02", UnityEngine.Random.Range(250f, 700f), 2, "hand", 1, 3, new Vector3(0, -1, 0), Vector3.zero, true, 0.4f);
                break;
            case "trapthree":
                LayTrap("bigtrap01", UnityEngine.Random.Range(250f, 700f), 2, "hand", 1, 3, new Vector3(0, -1, 0), Vector3.zero, true, 0.4f);
                break;
            // Both potions set the battle counter straight to 0, with no clamp.
            case "sleeppotion":
                myGameManager.myCombatManager.battleCounter = 0;
                break;
            case "shakepotion":
                myGameManager.myCombatManager.battleCounter = 0;
                break;
            // Spawns at the loaded enemy with force 55; the argument after the cast position is
            // the copy count, and the two vectors are the fixed and random spawn offsets. With no
            // enemy loaded, the trap falls back to a throw from the camera.
            case "summoncrab":

                LayTrap("crabtrap01", 55, 1, "enemy", 2, 12, new Vector3(0, 11, 0), new Vector3(4, 0, 4), true, 0.4f);
                break;

            case "summoncrabstorm":

                LayTrap("crabtrap01", 55, 1, "enemy", 4, 12, new Vector3(0, 11, 0), new Vector3(7, 5, 7), true, 0.4f);
                break;
            case "summonturtle":

                LayTrap("turtletrap01", 55, 2, "enemy", 1, 12, new Vector3(0, 11, 0), new Vector3(0, 0, 0), true, 0.4f);
                break;
            case "summonshark":

                LayTrap("sharktrap01", 55, 3, "enemy", 1, 12, new Vector3(0, 14, 0), new Vector3(2, 0, 2), true, 0.4f);
                break;
            case "summonsalmon":

                LayTrap("salmontrap01", 55, 1, "enemy", 3, 12, new Vector3(0, 22, 0), new Vector3(11, 12, 11), true, 0.4f);
                break;
            case "summonurchin":

                LayTrap("urchintrap01", 55, 1, "enemy", 4, 12, new Vector3(0, 15, 0), new Vector3(4, 4, 4), true, 0.4f);
                break;
            case "summonoctopus":

                LayTrap("octopustrap01", 55, 4, "enemy", 1, 12, new Vector3(0, 11, 0), new Vector3(2, 0, 2), true, 0.4f);
                break;
            // Three trap types at once, two copies of each, all after the same 0.4 second delay.
            case "fishermansbasket":

                LayTrap("urchintrap01", 55, 1, "enemy", 2, 12, new Vector3(0, 15, 0), new Vector3(4, 4, 4), true, 0.4f);
                LayTrap("crabtrap01", 55, 1, "enemy", 2, 12, new Vector3(0, 11, 0), new Vector3(7, 5, 7), true, 0.4f);
                LayTrap("salmontrap01", 55, 1, "enemy", 2, 12, new Vector3(0, 22, 0), new Vector3(8, 12, 8), true, 0.4f);

                break;
            // This yield makes Cast itself wait 0.4 seconds, so every later step of the cast is
            // delayed too. The companion name is then set on the save data, and the world manager
            // sets up companions again.
            case "summoncorgi01":

                yield return new WaitForSeconds(0.4f);

                myGameManager.mySaveManager.companionName = "Companion_Corgi";
                myGameManager.myWorldManager.SetupCompanions();
                break;
            case "summoncorgi02":

                yield return new WaitForSeconds(0.4f);

                myGameManager.mySaveManager.companionName = "Companion_Corgi";
                myGameManager.myWorldManager.SetupCompanions();
                break;

            // Sets cooldown speed on every character, dead ones included.
            case "barefoot":

                foreach (CharacterHUD p in myGameManager.allCharacterUI)
                {
                    p.SetCooldownSpeed(10, 10);
                }
                break;
            // Effects on finger nodes 2 and 3, so the caster's hand needs at least four finger
            // nodes.
            case "soothe":

                SpawnEffect(_optionalChar.myHand.fingerNodes[2], "genericHandMagic02", 0.5f, "Cryptmaster", Vector3.zero);
                SpawnEffect(_optionalChar.myHand.fingerNodes[3], "genericHandMagic02", 0.5f, "Cryptmaster", Vector3.zero);
                break;
            case "soothetwo":

                SpawnEffect(_optionalChar.myHand.fingerNodes[2], "genericHandMagic02", 0.5f, "Cryptmaster", Vector3.zero);
                SpawnEffect(_optionalChar.myHand.fingerNodes[3], "genericHandMagic02", 0.5f, "Cryptmaster", Vector3.zero);
                break;
            case "soothethree":

                SpawnEffect(_optionalChar.myHand.fingerNodes[2], "genericHandMagic02", 0.5f, "Cryptmaster", Vector3.zero);
                SpawnEffect(_optionalChar.myHand.fingerNodes[3], "genericHandMagic02", 0.5f, "Cryptmaster", Vector3.zero);
                break;
            case "soothefour":

                SpawnEffect(_optionalChar.myHand.fingerNodes[2], "genericHandMagic02", 0.5f, "Cryptmaster", Vector3.zero);
                SpawnEffect(_optionalChar.myHand.fingerNodes[3], "genericHandMagic02", 0.5f, "Cryptmaster", Vector3.zero);
                break;

            // Resets the cooldowns of living characters that are on cooldown, except those whose
            // myID is 0 or 2.
            case "inspire":

                foreach (CharacterHUD p in myGameManager.allAliveCharacterUI)
                {
                    if (p.myID != 2 && p.myID != 0 && p.isOnCoolDown)
                    {
                        p.ResetCooldown();
                    }
                }
                break;


            // Only myID 2 is excluded here.
            case "inspiretwo":

                foreach (CharacterHUD p in myGameManager.allAliveCharacterUI)
                {
                    if (p.myID != 2 && p.isOnCoolDown)
                    {
                        p.ResetCooldown();
                    }
                }
                break;

            // Acts only while an enemy is loaded: it marks the shared spell entry, which enables
            // the heal in CheckResetCooldownSkills. Nothing in this class clears the flag again.
            case "timerhealjoro":
                if (myGameManager.currentlyLoadedEnemy)
                {
                    _castingSpell.isOnActiveCooldown = true;
                }
                break;
            case "timerhealsyn":
                if (myGameManager.currentlyLoadedEnemy)
                {
                    _castingSpell.isOnActiveCooldown = true;
                }
                break;
            case "timerhealmaz":
                if (myGameManager.currentlyLoadedEnemy)
                {
                    _castingSpell.isOnActiveCooldown = true;
                }
                break;
            case "timerhealnix":
                if (myGameManager.currentlyLoadedEnemy)
                {
                    _castingSpell.isOnActiveCooldown = true;
                }
                break;
            // Like snipe, but with thrown prefab 0 and an extra hand effect at the weapon mount.
            case "zap":
                SpawnEffect(_optionalChar.myHand.weaponMount, "genericHandMagic01", 0.5f, "Cryptmaster", Vector3.zero);
                if (myGameManager.currentlyLoadedEnemy != null)
                {
                    ThrowAttack(0, new Vector3(0.7f, 0.7f, 0.7f), 200, _optionalChar.myHand.weaponMount, true, 100, true, 0, _knockdownLength, _knockdownStrength, _hitEffect, _optionalChar);
                }
                else
                {
                    ThrowAttack(0, new Vector3(0.02f, 0.02f, 0.02f), 200, _optionalChar.myHand.weaponMount, true, 100, false, _castingSpell.enemyDamage, _knockdownLength, _knockdownStrength, _hitEffect, _optionalChar);
                }
                break;
            case "zaptwo":
                SpawnEffect(_optionalChar.myHand.weaponMount, "genericHandMagic01", 0.5f, "Cryptmaster", Vector3.zero);
                if (myGameManager.currentlyLoadedEnemy != null)
                {
                    ThrowAttack(0, new Vector3(0.7f, 0.7f, 0.7f), 200, _optionalChar.myHand.weaponMount, true, 100, true, 0, _knockdownLength, _knockdownStrength, _hitEffect, _optionalChar);
                }
                else
                {
                    ThrowAttack(0, new Vector3(0.02f, 0.02f, 0.02f), 200, _optionalChar.myHand.weaponMount, true, 100, false, _castingSpell.enemyDamage, _knockdownLength, _knockdownStrength, _hitEffect, _optionalChar);
                }
                break;

            // The enemy effect spawns only while an enemy is loaded, on the enemy's body mount at
            // scale 3.
            case "sizzle":

                SpawnEffect(_optionalChar.myHand.weaponMount, "genericHandMagic03", 0.5f, "Cryptmaster", Vector3.zero);
                SpawnEffect(_optionalChar.myHand.weaponMount, "genericHandMagic01", 0.4f, "Cryptmaster", Vector3.zero);
                if (myGameManager.currentlyLoadedEnemy != null)
                {

                    SpawnEffect(myGameManager.currentlyLoadedEnemy.bodyMount, "sizzle01", 3f, "Terrain", Vector3.zero);
                }
                break;

            // Makes the caster avoid enemy attention. If the enemy is targeting the caster right
            // now, a new target is forced.
            case "aura":


                SpawnEffect(_optionalChar.myHand.weaponMount, "sizzle02", 0.2f, "Cryptmaster", Vector3.zero);
                SpawnEffect(_optionalChar.myHand.weaponMount, "aura01", 0.002f, "Cryptmaster", Vector3.zero);
                SpawnEffect(_optionalChar.myPortraitHead.particleMount, "aura01", 2.5f, "UIRenderer", Vector3.zero);

                _optionalChar.isAvoidingAgro = true;
                if (myGameManager.myCombatManager.enemyTargetPlayer != null)
                {
                    if (myGameManager.myCombatManager.enemyTargetPlayer == _optionalChar)
                    {
                        myGameManager.myCombatManager.GetNewEnemyTarget();
                    }
                }
                break;

            // Same agro change as aura, without the visuals.
            case "hidden":

                _optionalChar.isAvoidingAgro = true;
                if (myGameManager.myCombatManager.enemyTargetPlayer != null)
                {
                    if (myGameManager.myCombatManager.enemyTargetPlayer == _optionalChar)
                    {
                        myGameManager.myCombatManager.GetNewEnemyTarget();
                    }
                }
                break;

            // Same visuals and agro change as aura.
            case "alert":


                SpawnEffect(_optionalChar.myHand.weaponMount, "sizzle02", 0.2f, "Cryptmaster", Vector3.zero);
                SpawnEffect(_optionalChar.myHand.weaponMount, "aura01", 0.002f, "Cryptmaster", Vector3.zero);
                SpawnEffect(_optionalChar.myPortraitHead.particleMount, "aura01", 2.5f, "UIRenderer", Vector3.zero);

                _optionalChar.isAvoidingAgro = true;
                if (myGameManager.myCombatManager.enemyTargetPlayer != null)
                {
                    if (myGameManager.myCombatManager.enemyTargetPlayer == _optionalChar)
                    {
                        myGameManager.myCombatManager.GetNewEnemyTarget();
                    }
                }
                break;

            // Counts every character on cooldown, dead or alive and the caster included, and adds
            // that count to damage; with two on cooldown, meddleAdder is 2.
            case "meddle":

                SpawnEffect(_optionalChar.myHand.weaponMount, "genericHandMagic03", 0.5f, "Cryptmaster", Vector3.zero);
                SpawnEffect(_optionalChar.myHand.weaponMount, "genericHandMagic01", 0.4f, "Cryptmaster", Vector3.zero);
                int meddleCount = 0;
                foreach (CharacterHUD add in myGameManager.allCharacterUI)
                {
                    if (add.isOnCoolDown)
                    {
                        meddleCount++;
                    }
                }
                meddleAdder = meddleCount;
                break;

            // The rattle variants only add hand effects here; any other result comes from the
            // spell's data fields.
            case "rattler":
                SpawnEffect(_optionalChar.myHand.weaponMount, "genericHandMagic03", 0.5f, "Cryptmaster", Vector3.zero);
                SpawnEffect(_optionalChar.myHand.weaponMount, "genericHandMagic01", 0.4f, "Cryptmaster", Vector3.zero);
                break;
            case "rattlec":
                SpawnEffect(_optionalChar.myHand.weaponMount, "genericHandMagic03", 0.5f, "Cryptmaster", Vector3.zero);
                SpawnEffect(_optionalChar.myHand.weaponMount, "genericHandMagic01", 0.4f, "Cryptmaster", Vector3.zero);
                break;
            case "rattlep":
                SpawnEffect(_optionalChar.myHand.weaponMount, "genericHandMagic03", 0.5f, "Cryptmaster", Vector3.zero);
                SpawnEffect(_optionalChar.myHand.weaponMount, "genericHandMagic01", 0.4f, "Cryptmaster", Vector3.zero);
                break;
            case "rattlen":
                SpawnEffect(_optionalChar.myHand.weaponMount, "genericHandMagic03", 0.5f, "Cryptmaster", Vector3.zero);
                SpawnEffect(_optionalChar.myHand.weaponMount, "genericHandMagic01", 0.4f, "Cryptmaster", Vector3.zero);
                break;
            
            case "rattlel":
                SpawnEffect(_optionalChar.myHand.weaponMount, "genericHandMagic03", 0.5f, "Cryptmaster", Vector3.zero);
                SpawnEffect(_optionalChar.myHand.weaponMount, "genericHandMagic01", 0.4f, "Cryptmaster", Vector3.zero);
                break;

            case "rattlez":
                SpawnEffect(_optionalChar.myHand.weaponMount, "genericHandMagic03", 0.5f, "Cryptmaster", Vector3.zero);
                SpawnEffect(_optionalChar.myHand.weaponMount, "genericHandMagic01", 0.4f, "Cryptmaster", Vector3.zero);
                break;

            case "rattled":
                SpawnEffect(_optionalChar.myHand.weaponMount, "genericHandMagic03", 0.5f, "Cryptmaster", Vector3.zero);
                SpawnEffect(_optionalChar.myHand.weaponMount, "genericHandMagic01", 0.4f, "Cryptmaster", Vector3.zero);
                break;

            case "rattleo":
                SpawnEffect(_optionalChar.myHand.weaponMount, "genericHandMagic03", 0.5f, "Cryptmaster", Vector3.zero);
                SpawnEffect(_optionalChar.myHand.weaponMount, "genericHandMagic01", 0.4f, "Cryptmaster", Vector3.zero);
                break;

            case "rattlet":
                SpawnEffect(_optionalChar.myHand.weaponMount, "genericHandMagic03", 0.5f, "Cryptmaster", Vector3.zero);
                SpawnEffect(_optionalChar.myHand.weaponMount, "genericHandMagic01", 0.4f, "Cryptmaster", Vector3.zero);
                break;

            case "rattles":
                SpawnEffect(_optionalChar.myHand.weaponMount, "genericHandMagic03", 0.5f, "Cryptmaster", Vector3.zero);
                SpawnEffect(_optionalChar.myHand.weaponMount, "genericHandMagic01", 0.4f, "Cryptmaster", Vector3.zero);
                break;

            case "rattlea":
                SpawnEffect(_optionalChar.myHand.weaponMount, "genericHandMagic03", 0.5f, "Cryptmaster", Vector3.zero);
                SpawnEffect(_optionalChar.myHand.weaponMount, "genericHandMagic01", 0.4f, "Cryptmaster", Vector3.zero);
                break;

            case "rattlee":
                SpawnEffect(_optionalChar.myHand.weaponMount, "genericHandMagic03", 0.5f, "Cryptmaster", Vector3.zero);
                SpawnEffect(_optionalChar.myHand.weaponMount, "genericHandMagic01", 0.4f, "Cryptmaster", Vector3.zero);
                break;
        }

        // Runs for every spell, including names with no switch case.
        CastSpellAudio(_castingSpell);


        // For enemies that use a murder word, the cast's detection name is passed on so that its
        // letters can be revealed.
        if (myGameManager.currentlyLoadedEnemy)
        {
            if (myGameManager.currentlyLoadedEnemy.UsesMurderWord)
            {
                myGameManager.myTextManager.RevealMurderWord(_castingSpell.spellDetectionName.ToLower());
            }
        }

        // Letter bonus, computed only while an enemy is loaded and letterDamage is set.
        int letterDamageBonus = 0;
        if (_castingSpell.letterDamage != "" && myGameManager.currentlyLoadedEnemy)
        {
            if (_castingSpell.damageBasedOnLetterCount)
            {
                print("Extra damage via letter damage: " + _castingSpell.letterDamage + " to " + myGameManager.currentlyLoadedEnemy.baseName);
                // Counting uses battleLootableName. Each matching character adds
                // letterDamageAmount, so letter o with amount 2 on a name with two o's adds 4.
                string checkString = myGameManager.currentlyLoadedEnemy.battleLootableName;
                for (int i = 0; i < checkString.Length; i++)
                {
                    if (checkString[i].ToString().ToLower() == _castingSpell.letterDamage)
                    {
                        letterDamageBonus = letterDamageBonus + _castingSpell.letterDamageAmount;
                    }
                }
            }
            else
            {
                // A flat bonus, added once, if baseName contains letterDamage; this test is
                // case-sensitive.
                if (myGameManager.currentlyLoadedEnemy.baseName.Contains(_castingSpell.letterDamage))
                {
                    letterDamageBonus = _castingSpell.letterDamageAmount;
                }
            }
        }
        // A stored one-shot modifier is consumed only by spells that deal enemy damage. A modifier
        // of 2 with futureAttackAmount 3 adds 5, and the modifier resets to 0 while
        // futureAttackAmount is kept. The caster is read here without a null check, so from this
        // point on Cast needs a caster.
        int future = 0;
        if (_optionalChar.futureDamageModifier > 0 && _castingSpell.enemyDamage > 0)
        {
            future = _optionalChar.futureDamageModifier + _optionalChar.futureAttackAmount;
            _optionalChar.damageAddCooldown = 1.0f;
            _optionalChar.futureDamageModifier = 0;
        }
        // Skill letters are gained only when no enemy is loaded and the cast is discovered.
        if (!myGameManager.currentlyLoadedEnemy)
        {
            if (_castingSpell.doesGainSkillLetter && _isDiscovered)
            {
                myGameManager.myTextManager.SkillLevelup(_optionalChar);
            }
        }
        // Feeds the character at index 1: pulses its word, adds muderWordAdder to its multi-hit
        // accumulator (later spent by murder), and plays an emote.
        if (_castingSpell.doesAddToSynMurderWord)
        {
            myGameManager.allCharacterUI[1].PulseMurderWord();
            myGameManager.allCharacterUI[1].multiHitAccumulator += _castingSpell.muderWordAdder;
            myGameManager.myEventManager.PlayEmote(myGameManager.allCharacterUI[1].myBaseName, 2.5f, "disgust");
        }

        // Each living character at a listed index gets its cooldown reset and plays an emote.
        if (_castingSpell.doesResetCooldowns)
        {
            foreach(int i in _castingSpell.allCooldownResets)
            {
                if (!myGameManager.allCharacterUI[i].isDead)
                {
                    print("resetting cooldown on "+ myGameManager.allCharacterUI[i].myBaseName);
                    myGameManager.allCharacterUI[i].ResetCooldown();
                    myGameManager.myEventManager.PlayEmote(myGameManager.allCharacterUI[i].myBaseName, 2.5f, "name");
                }
            }
        }
        int specificDamage = 0;
        if (myGameManager.currentlyLoadedEnemy)
        {
            // Weak spots are checked with the detection name. Besides returning damage, this can
            // change the enemy's name, size and timer.
            specificDamage = CheckWeakSpot(_castingSpell.spellDetectionName);

            // Shrink values overwrite whatever reduction the enemy had before.
            if (_castingSpell.doesShrink)
            {
                
                myGameManager.currentlyLoadedEnemy.shrinkSize = _castingSpell.shrinkVisualSizeReduction;
                myGameManager.currentlyLoadedEnemy.damageReduction = _castingSpell.shrinkDamageReduction;
                myGameManager.currentlyLoadedEnemy.damageReductionCooldown = _castingSpell.shrinkLength;
                myGameManager.myCombatManager.PulseDamageIcon();
            }
        }
        // Example: enemyDamage 3, letter bonus 4, weak spot 2, murderAdder 3, future 0 and
        // meddleAdder 2 give 14. The bonuses count only if the total is above 0 and an enemy is
        // loaded.
        int dmg = _castingSpell.enemyDamage + letterDamageBonus + specificDamage + murderAdder + future + meddleAdder;

        if (dmg > 0)
        {
            if (myGameManager.currentlyLoadedEnemy)
            {
                if (myGameManager.currentlyLoadedEnemy)
                {

                    bool _canHit = true;

                    float dist = Vector3.Distance(myGameManager.PartyControllerObj.transform.position, myGameManager.currentlyLoadedEnemy.spineBone.transform.position);
                    // Non-ranged spells connect only while the enemy is strafing or can be
                    // attacked at any range. Otherwise the caster shows a miss and nothing in the
                    // next block runs.
                    if (!_isRanged && !myGameManager.currentlyLoadedEnemy.isStrafeActive && !myGameManager.currentlyLoadedEnemy.canBeAttackedAtAnyRange)
                    {
                        print("cannot hit!  enemy at range!");
                        if (_optionalChar)
                        {
                            _optionalChar.MissAttack();
                        }
                        _canHit = false;
                    }

                    if (_canHit)
                    {
                        // Soul steals go to both the mana cost counter and the mana container, and
                        // only when the hit goes through.
                        if (_castingSpell.soulSteals > 0)
                        {
                            myGameManager.myManaMainCostContainer.myCount = myGameManager.myManaMainCostContainer.myCount + _castingSpell.soulSteals;
                            myGameManager.myManaContainer.Collect(_castingSpell.soulSteals);
                        }
                        // Damage lands after the spell's damage delay. DelayedEnemyDamage then
                        // rechecks immunity, element and murder word against the enemy loaded at
                        // that moment.
                        StartCoroutine(DelayedEnemyDamage(dmg, storedEnemyDamageDelay, _castingSpell.spellName.ToLower(), _element, _knockdownLength, _knockdownStrength, _isRanged, _hitEffect, false));
                    }
                }
            }
        }

        // Each cast adds at most 6, but the running total is not capped here.
        if (_castingSpell.futureAttackAccumulative > 0)
        {
            if (!_optionalChar.isDead)
            {
                _optionalChar.futureAttackAmount += Mathf.Clamp(_castingSpell.futureAttackAccumulative, 0, 6);
            }
        }

        // Hands out futureDamageModifier. Accumulative spells add it to the caster's multi-hit
        // count; otherwise the first set flag among self, all and specific decides who stores it,
        // and the caster is the default.
        if (_castingSpell.futureDamageModifier > 0)
        {
            if (_optionalChar)
            {
                if (!_optionalChar.isDead)
                {
                    if (_castingSpell.isFutureDamageAccumulative)
                    {
                        _optionalChar.multiHitAccumulator += _castingSpell.futureDamageModifier;
                        _optionalChar.damageAddCooldown = 1.0f;
                    }
                    else
                    {
                        if (_castingSpell.doesModAffectSelfOnly)
                        {
                            _optionalChar.futureDamageModifier = _castingSpell.futureDamageModifier;
                            _optionalChar.damageAddCooldown = 1.0f;
                        }
                        else if (_castingSpell.doesModAffectAll)
                        {
                            foreach (CharacterHUD c in myGameManager.allCharacterUI)
                            {
                                c.futureDamageModifier = _castingSpell.futureDamageModifier;
                                c.damageAddCooldown = 1.0f;
                            }
                        }
                        else if (_castingSpell.doesModAffectSpecific)
                        {
                            myGameManager.allCharacterUI[_castingSpell.specificModID].futureDamageModifier = _castingSpell.futureDamageModifier;
                            myGameManager.allCharacterUI[_castingSpell.specificModID].damageAddCooldown = 1.0f;
                        }
                        else
                        {
                            _optionalChar.futureDamageModifier = _castingSpell.futureDamageModifier;
                            _optionalChar.damageAddCooldown = 1.0f;
                        }
                    }
                    // Only the caster's values are clamped to 0..9; characters set through the all
                    // or specific branches keep what was written.
                    _optionalChar.futureDamageModifier = Mathf.Clamp(_optionalChar.futureDamageModifier,0, 9);
                    _optionalChar.multiHitAccumulator = Mathf.Clamp(_optionalChar.multiHitAccumulator, 0, 9);
                }
            }
        }
                
        // Player damage applies only to undiscovered casts.
        if (!_isDiscovered)
        {
            if (_castingSpell.playerDamage > 0)
            {
                // Targets are checked in this order: all but the caster, one random living
                // character other than the caster, everyone (dead included), the caster only, and
                // otherwise one random character from the full list, which may be the caster or a
                // dead one.
                if (_castingSpell.attacksAllPlayersExceptSelf && _optionalChar)
                {
                    foreach (CharacterHUD c in myGameManager.allCharacterUI)
                    {
                        if (c != _optionalChar)
                        {
                            if (!c.isDead)
                            {
                                c.RecieveDamage(_castingSpell.playerDamage);
                            }
                        }
                    }
                }
                else if (_castingSpell.attacksRandomPlayerExceptSelf && _optionalChar)
                {
                    List<CharacterHUD> allRandPicks = new List<CharacterHUD>();
                    foreach (CharacterHUD c in myGameManager.allCharacterUI)
                    {
                        if (c != _optionalChar)
                        {
                            if (!c.isDead)
                            {
                                allRandPicks.Add(c);
                            }
                        }
                    }

                    if (allRandPicks.Count > 0)
                    {
                        // Range with int arguments excludes the upper bound, so any index of the
                        // list can be picked.
                        allRandPicks[UnityEngine.Random.Range(0, allRandPicks.Count)].RecieveDamage(_castingSpell.playerDamage);
                    }
                }
                else if (_castingSpell.attacksAllPlayers)
                {
                    foreach (CharacterHUD c in myGameManager.allCharacterUI)
                    {
                        c.RecieveDamage(_castingSpell.playerDamage);
                    }
                }
                else if (_castingSpell.attacksSelfOnly)
                {
                    _optionalChar.RecieveDamage(_castingSpell.playerDamage);
                }
                else
                {
                    List<CharacterHUD> allRandPicks = new List<CharacterHUD>();
                    foreach (CharacterHUD c in myGameManager.allCharacterUI)
                    {
                        allRandPicks.Add(c);
                    }

                    if (allRandPicks.Count > 0)
                    {
                        allRandPicks[UnityEngine.Random.Range(0, allRandPicks.Count)].RecieveDamage(_castingSpell.playerDamage);
                    }
                }
            }

        }

        // A dead character is healed only when doesHealRevive is set; living ones always qualify.
        if (_castingSpell.playerHeal > 0)
        {
            if (_castingSpell.healsAllPlayersExceptSelf)
            {
                foreach (CharacterHUD c in myGameManager.allCharacterUI)
                {
                    if (c != _optionalChar && ((c.isDead && _castingSpell.doesHealRevive) || !c.isDead))
                    {
                        c.Heal(_castingSpell.playerHeal);
                    }
                }
            }
            else if (_castingSpell.healsAllPlayers)
            {
                foreach (CharacterHUD c in myGameManager.allCharacterUI)
                {
                    if ((c.isDead && _castingSpell.doesHealRevive) || !c.isDead)
                    {
                        c.Heal(_castingSpell.playerHeal);
                    }
                }
            }
            else if (_castingSpell.healsSelfOnly)
            {
                if ((_optionalChar.isDead && _castingSpell.doesHealRevive) || !_optionalChar.isDead)
                {
                    _optionalChar.Heal(_castingSpell.playerHeal);
                }
            }
            else if (_castingSpell.healsSpecificOnly)
            {
                // Index into allCharacterUI.
                CharacterHUD healSpecific = myGameManager.allCharacterUI[_castingSpell.SpecificHealID];
                if ((healSpecific.isDead && _castingSpell.doesHealRevive) || !healSpecific.isDead)
                {
                    healSpecific.Heal(_castingSpell.playerHeal);
                }
            }
            else
            {
                // Random fallback. With revive, dead characters below full name HP are preferred,
                // and any injured character is used only when none is dead; without revive, only
                // living injured characters qualify. Nobody is healed when all are at full HP.
                List<CharacterHUD> allRandPicks = new List<CharacterHUD>();
                if (_castingSpell.doesHealRevive)
                {
                    foreach (CharacterHUD c in myGameManager.allCharacterUI)
                    {
                        if (c.nameHP < c.totalNameHP)
                        {
                            if (c.isDead)
                            {
                                allRandPicks.Add(c);
                            }
                        }
                    }
                    if (allRandPicks.Count <= 0)
                    {
                        foreach (CharacterHUD c in myGameManager.allCharacterUI)
                        {
                            if (c.nameHP < c.totalNameHP)
                            {
                                allRandPicks.Add(c);
                            }
                        }
                    }
                }
                else
                {
                    foreach (CharacterHUD c in myGameManager.allCharacterUI)
                    {
                        if (c.nameHP < c.totalNameHP)
                        {
                            if (!c.isDead)
                            {
                                allRandPicks.Add(c);
                            }
                        }
                    }
                }
                if (allRandPicks.Count > 0)
                {
                    allRandPicks[UnityEngine.Random.Range(0, allRandPicks.Count)].Heal(_castingSpell.playerHeal);
                }
            }
        }

        // Particle systems referenced by the spell play in place; null entries are skipped.
        if (_castingSpell.myEffects.Count > 0)
        {
            foreach (ParticleSystem s in _castingSpell.myEffects)
            {
                if (s != null)
                {
                    s.Play();
                }
            }
        }
        // Discovered casts wait delayedRevealTriggerTime and then run revealEventSteps;
        // undiscovered ones run eventSteps at once. Both run in list order.
        if (_isDiscovered)
        {
            yield return new WaitForSeconds(_castingSpell.delayedRevealTriggerTime);


            for (int i = 0; i < _castingSpell.revealEventSteps.Count; i++)
            {
                myGameManager.myEventManager.ProcessEvent(_castingSpell.revealEventSteps[i]);
            }
        }
        else
        {
            for (int i = 0; i < _castingSpell.eventSteps.Count; i++)
            {
                myGameManager.myEventManager.ProcessEvent(_castingSpell.eventSteps[i]);
            }
        }
    }

    /// <summary>
    /// Heals one random character below full name HP, dead ones included, and skips _avoidableChar
    /// when doesAvoidAvoidChar is set. The chosen character gets heal effects and a portrait
    /// trigger, and the blur runs even when nobody was healed.
    /// </summary>
    void HealRandom(CharacterHUD _avoidableChar, int _healAmount, bool doesAvoidAvoidChar)
    {
        List<CharacterHUD> healables = new List<CharacterHUD>();
        foreach (CharacterHUD c in myGameManager.allCharacterUI)
        {
            if (c.nameHP < c.totalNameHP)
            {
                if ((doesAvoidAvoidChar && _avoidableChar != c) || (!doesAvoidAvoidChar))
                {
                    healables.Add(c);
                }
            }
        }
        if (healables.Count > 0)
        {
            CharacterHUD targetChar = healables[UnityEngine.Random.Range(0, healables.Count)];

            targetChar.Heal(_healAmount);
            SpawnEffect(targetChar.myHand.effectsMount, "heal01", 0.03f, "Cryptmaster", Vector3.zero);
            SpawnEffect(targetChar.myPortraitHead.particleMount, "heal01", 5.0f, "UIRenderer", Vector3.zero);

            targetChar.myPortraitHead.myAnimator.SetTrigger("SkillLearn");
        }
        myGameManager.MiniBlur();
    }

    /// <summary>
    /// Returns extra damage from the first unused weak spot whose letter appears in the spell name,
    /// and applies that spot's other effects. The extra damage counts only when the spell with this
    /// detection name has enemyDamage above 0. Used spots are skipped, and the loop stops after the
    /// first spot that fires, so one cast triggers at most one spot.
    /// </summary>
    public int CheckWeakSpot(string _spellName)
    {
        int returnInt = 0;
        int spellDamage = 0;
        foreach (SpellStats s in allSpells)
        {
            if (s.spellDetectionName.ToLower() == _spellName.ToLower())
            {
                spellDamage = s.enemyDamage;
                break;
            }
        }
        if (myGameManager.currentlyLoadedEnemy)
        {
            if (myGameManager.currentlyLoadedEnemy.useWeakSpotLetters)
            {
                foreach (Enemy.WeakSpot w in myGameManager.currentlyLoadedEnemy.allWeakSpots)
                {
                    // A case-insensitive containment test: a weak spot letter of z fires for any
                    // spell name containing a z.
                    if (_spellName.ToLower().Contains(w.weakSpotLetter.ToLower()))
                    {
                        if (!w.hasBeenUsed)
                        {
                            if (w.doesAddEndLetter)
                            {
                                myGameManager.myTextManager.ModifyEnemyName(myGameManager.currentlyLoadedEnemy, "addstartletter", w.weakSpotLetter, "");
                            }
                            if (w.doesAdditionalDamage)
                            {
                                if (spellDamage > 0)
                                {
                                    returnInt = returnInt + w.extraDamageAmount;
                                }
                            }
                            if (w.doesAddTitle)
                            {
                                // This word is used when no name list matches titleToAdd;
                                // otherwise a random name from the matching list is used.
                                string wordToAdd = "big";
                                foreach (SaveManager.NameList n in myGameManager.mySaveManager.allNameLists)
                                {
                                    if (n.enemyName == w.titleToAdd)
                                    {
                                        wordToAdd = n.allEnemyNames[UnityEngine.Random.Range(0, n.allEnemyNames.Count)];
                                        break;
                                    }
                                }
                                myGameManager.myTextManager.ModifyEnemyName(myGameManager.currentlyLoadedEnemy, "addtitle", wordToAdd, "");
                                if (w.effectAudioPool != "")
                                {
                                    myGameManager.myAudioManager.PlayPoolAudio(w.effectAudioPool);
                                }
                            }
                            if (w.doesChangeSize)
                            {
                                myGameManager.currentlyLoadedEnemy.baseSize = myGameManager.currentlyLoadedEnemy.baseSize + w.sizeModifier;
                            }
                            if (w.doesResetEnemyTimer)
                            {
                                // Sets the battle counter to 100 directly, without the 1..99 clamp
                                // that the spell cases use.
                                myGameManager.myCombatManager.battleCounter = 100;
                            }
                            // Only expiring spots are marked used; the others can fire again on
                            // later casts.
                            if (w.doesExpireAfterUse)
                            {
                                myGameManager.specialTextContainer.SetActive(false);
                                w.hasBeenUsed = true;
                            }
                            // A physics object attached to the spot is released: made
                            // non-kinematic, moved under the world container, and pushed along the
                            // camera with an impulse between 1.5 and 3.
                            if (w.myPhysicsObj)
                            {
                                w.myPhysicsObj.myRigid.isKinematic = false;
                                w.myPhysicsObj.transform.parent = myGameManager.worldContainer.transform;
                                w.myPhysicsObj.myRigid.AddForce(myGameManager.myCameraObj.transform.forward * (5 * UnityEngine.Random.Range(0.3f, 0.6f)),ForceMode.Impulse);
                            }
                            break;
                        }
                    }
                }
            }
        }
        return returnInt;
    }
    /// <summary>
    /// Plays only the audio part of the first spell whose name matches, and reports whether one was
    /// found.
    /// </summary>
    public bool AttemptSpellAudio(string _spellName)
    {
        bool returnBool = false;
        foreach (SpellStats s in allSpells)
        {
            if(s.spellName.ToLower() == _spellName.ToLower())
            {
                CastSpellAudio(s);
                returnBool = true;
                break;
            }
        }
        return returnBool;
    }
    /// <summary>
    /// Two modes. Without useAudioPool, both the effect pool and the name clip play when set. With
    /// it, only a clip drawn from overrideAudioPool plays, and only when that pool returns a clip.
    /// </summary>
    void CastSpellAudio(SpellStats _castingSpell)
    {
        if (_castingSpell.spellEffectPool != "")
        {
            if (!_castingSpell.useAudioPool)
            {
                myGameManager.myAudioManager.PlayPoolOrGeneric(_castingSpell.spellEffectPool);
            }
        }
        if (_castingSpell.spellNameClip != null)
        {
            if (!_castingSpell.useAudioPool)
            {
                myGameManager.myAudioManager.PlayClip(_castingSpell.spellNameClip);
            }
        }
        if (_castingSpell.useAudioPool)
        {
            if (_castingSpell.overrideAudioPool != "")
            {
                AudioClip tempClip = null;
                tempClip = myGameManager.myAudioManager.AssignAudioPool(_castingSpell.overrideAudioPool);
                if (tempClip != null)
                {
                    myGameManager.myAudioManager.PlayClip(tempClip);
                }
            }
        }
    }
    /// <summary>
    /// Applies damage after _waitTime and reads the enemy loaded at that moment, not the one from
    /// cast time.
    /// </summary>
    IEnumerator DelayedEnemyDamage(float _storeDamage, float _waitTime, string _spellName, string _element, float _knockbackLength, float _knockdownStrength, bool _isRanged, string _hitEffect, bool _ragdollAll)
    {
        yield return new WaitForSeconds(_waitTime);
        // The spell name is converted back to its detection name, whose letters are tested against
        // immunity.
        string spellRealName = ReturnRawSkillName(_spellName, false);

        bool _canAttack = true;
        if (myGameManager.currentlyLoadedEnemy)
        {
            if (myGameManager.currentlyLoadedEnemy.isImmuneExcept)
            {
                _canAttack = false;
                string addString = spellRealName;
                for (int i = 0; i < addString.Length; i++)
                {
                    // Each single letter is compared with the whole isImmuneExceptLetters string,
                    // so a match needs that string to be one letter; immunity except a lets
                    // through any detection name that contains an a.
                    if (addString[i].ToString().ToLower() == myGameManager.currentlyLoadedEnemy.isImmuneExceptLetters.ToLower())
                    {
                        _canAttack = true;
                        break;
                    }
                }
                if (!_canAttack)
                {
                    myGameManager.currentlyLoadedEnemy.PulseImmunity();
                }
            }
            // CanAttackEnemy decides whether any damage can land at all.
            if(myGameManager.myCombatManager.CanAttackEnemy(true))
            {
                // Damage is blocked when the enemy's element equals the spell's non-empty element
                // or when the immunity test failed; the shield sound plays instead.
                if ((myGameManager.currentlyLoadedEnemy.isElemental && myGameManager.currentlyLoadedEnemy.myElement == _element && _element != "") || !_canAttack)
                {
                    myGameManager.myAudioManager.PlayPoolOrGeneric(myGameManager.currentlyLoadedEnemy.myShieldAudio);
                    print("Blocking Damage");
                }
                else if (!myGameManager.currentlyLoadedEnemy.UsesMurderWord)
                {
                    // In turn-based mode, a knockback pushes back the battle counter only for
                    // enemies that ragdoll on hit.
                    if (myGameManager.mySaveManager.turnBased)
                    {
                        if (_knockbackLength > 0 && _knockdownStrength > 0)
                        {
                            if (myGameManager.currentlyLoadedEnemy.doesRagdollOnHit)
                            {
                                TurnBasedKnockbackCheck(_knockdownStrength);
                            }
                        }
                    }
                    // The float damage is truncated to int, so 2.9 becomes 2.
                    myGameManager.currentlyLoadedEnemy.RecieveDamage((int)_storeDamage, 0.1f, _knockbackLength, _knockdownStrength, _isRanged, _hitEffect, _element, _ragdollAll);
                    myGameManager.MiniBlur();
                }
            }
        }
    }

    /// <summary>
    /// The counter drops by twice the strength, clamped to 4..20. Strength 5 takes a counter of 50
    /// down to 40; strength 500 still takes off only 20, and the result never falls below 1.
    /// </summary>
    public void TurnBasedKnockbackCheck(float _knockdownStrength)
    {
        float reductionShow = _knockdownStrength * 2f;

        reductionShow = Mathf.Clamp(reductionShow, 4, 20f);

        myGameManager.myCombatManager.battleCounter = Mathf.Clamp(myGameManager.myCombatManager.battleCounter - reductionShow, 1, 99);
    }

    /// <summary>
    /// Splits a hit into _storeDamage delayed hits, each carrying the full _storeDamage value. With
    /// 3 and a delay of 0.4, it waits 0.4 seconds, then three hits start 0.2 seconds apart, each
    /// landing 0.4 seconds after it starts.
    /// </summary>
    IEnumerator MultiDamage(int _storeDamage, string _spellName, string _element, float _storedEnemyDamageDelay, float _knockbackLength, float _knockdownStrength, bool _isRanged, string _hitEffect)
    {
        bool _canHit = true;
        if (myGameManager.currentlyLoadedEnemy)
        {
            // Melee hits against an enemy that is not strafing stop here; canBeAttackedAtAnyRange
            // is not consulted on this path.
            if (!_isRanged && !myGameManager.currentlyLoadedEnemy.isStrafeActive)
            {
                print("cannot hit!  enemy at range!");
                _canHit = false;
            }

            if (_canHit)
            {

                yield return new WaitForSeconds(_storedEnemyDamageDelay);
                for (int i = 0; i < _storeDamage; i++)
                {
                    yield return new WaitForSeconds(_storedEnemyDamageDelay/2);
                    StartCoroutine(DelayedEnemyDamage(_storeDamage, _storedEnemyDamageDelay, _spellName.ToLower(), _element, _knockbackLength, _knockdownStrength, _isRanged, _hitEffect, false));
                }
            }
        }
    }

    /// <summary>
    /// Throws the potion whose collectable detection name matches, using the collectable prefab
    /// with the same name, and registers it as a potion trap.
    /// </summary>
    public void ThrowPotion(GameObject _throwNode, float _forceType, string _potionDetectionName)
    {
        foreach (Inventory.CollectableItem i in myGameManager.myInventory.ReturnInventoryScroll("potions").allCollectableItems)
        {
            if (i.collectableDetectionName == _potionDetectionName)
            {
                foreach (GameObject g in myGameManager.myCryptMaster.allCollectablePrefabs)
                {
                    // Prefab names are lowercased but CollectablePrefabName is compared as stored,
                    // so it must already be lowercase to match.
                    if (g.name.ToLower() == i.CollectablePrefabName)
                    {
                        GameObject newGameObject = Instantiate(g.gameObject) as GameObject;
                        Trap t = newGameObject.gameObject.GetComponent<Trap>();
                        // The potion moves to the TerrainCollider layer, children included, before
                        // it is thrown.
                        myGameManager.ChangeLayersRecursively(t.transform, "TerrainCollider");
                        t.myRigid.isKinematic = false;
                        t.canUpdate = true;
                        t.myGameManager = myGameManager;

                        t.landingPosition = myGameManager.myCurrentMapPiece.standingNode.transform.position;
                        // Starts 3 units ahead of the camera and 1 below, then gets an impulse of
                        // _forceType along the camera.
                        newGameObject.transform.position = myGameManager.myCameraObj.transform.forward * 3 + myGameManager.myCameraObj.transform.position + new Vector3(0, -1 , 0);


                        t.myRigid.AddForce(myGameManager.myCameraObj.transform.forward * _forceType, ForceMode.Impulse);

                        myGameManager.myAudioManager.DelayedPlayGenericAudio("potionthrow01", 0.2f);

                        myGameManager.allPotionTraps.Add(t);

                        t.Process();
                        // Only the prefab search stops here. Further inventory entries with the
                        // same detection name each throw another potion.
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// After _layDelay seconds, spawns _trapAmount copies of the first trap prefab whose name
    /// matches, and places each one by _castPos.
    /// </summary>
    IEnumerator LayTrapDelayed(string _trapType, float _forceType, int _trapDamage, string _castPos, int _trapAmount, float _distFromCam, Vector3 _spawnOffset, Vector3 _randomSpawnOffset, bool _isCastedFromSpell, float _layDelay)
    {
        yield return new WaitForSeconds(_layDelay);
        foreach (GameObject g in myGameManager.myCryptMaster.allTrapObjects)
        {
            if (g.name.ToLower() == _trapType.ToLower())
            {
                for (int i = 0; i < _trapAmount; i++)
                {
                    print("SPAWNING TRAP: " + g.name);
                    GameObject newGameObject = Instantiate(g.gameObject) as GameObject;
                    Trap t = newGameObject.GetComponent<Trap>();
                    t.myGameManager = myGameManager;
                    // landingPosition is always the standing node of the current map piece,
                    // whatever the cast position.
                    t.landingPosition = myGameManager.myCurrentMapPiece.standingNode.transform.position;
                    myGameManager.allTraps.Add(t);
                    t.trapDamage = _trapDamage;
                    newGameObject.transform.parent = myGameManager.worldContainer.transform;
                    // Each axis is drawn separately within plus or minus its range, so a range of
                    // (4,0,4) scatters copies across the horizontal plane only.
                    Vector3 randomOffset = new Vector3(UnityEngine.Random.Range(-_randomSpawnOffset.x, _randomSpawnOffset.x), UnityEngine.Random.Range(-_randomSpawnOffset.y, _randomSpawnOffset.y), UnityEngine.Random.Range(-_randomSpawnOffset.z, _randomSpawnOffset.z));
                    Vector3 camPosAdd = myGameManager.myCameraObj.transform.forward * _distFromCam + myGameManager.myCameraObj.transform.position + _spawnOffset;

                    // Process runs before the position and force below are set.
                    t.Process();
                    // Any other _castPos leaves the trap where it was instantiated, with no force.
                    if (_castPos == "hand")
                    {
                        newGameObject.transform.position = camPosAdd + randomOffset;

                        t.myRigid.AddForce(myGameManager.myCameraObj.transform.forward * _forceType, ForceMode.Impulse);
                    }
                    if (_castPos == "player")
                    {
                        newGameObject.transform.position = myGameManager.partySubController.transform.position + randomOffset + _spawnOffset;

                        t.myRigid.AddForce(myGameManager.myCameraObj.transform.forward * _forceType, ForceMode.Impulse);
                    }
                    if (_castPos == "enemy")
                    {

                        if (myGameManager.currentlyLoadedEnemy)
                        {
                            // At the enemy, the random offset is cut to a fifth for the position
                            // and also drives the push: an offset of (2,0,-1) with force 55 gives
                            // an impulse of (5.5,0,-2.75).
                            newGameObject.transform.position = myGameManager.currentlyLoadedEnemy.hitMount.transform.position + _spawnOffset + randomOffset/5f;

                            t.myRigid.AddForce(randomOffset * _forceType / 20, ForceMode.Impulse);
                        }
                        else
                        {
                            // With no enemy loaded, the trap is thrown as if from the hand.
                            newGameObject.transform.position = camPosAdd + randomOffset;

                            t.myRigid.AddForce(myGameManager.myCameraObj.transform.forward * _forceType, ForceMode.Impulse);
                        }
                    }
                    // A companion trap replaces the current companion and starts attacking at
                    // once.
                    if (t.isCompanion)
                    {
                        myGameManager.myCompanion = t;
                        if (myGameManager.myCompanion)
                        {
                            myGameManager.myCompanion.StartAttack(0);
                        }
                    }

                    // Spawn audio plays unless the pool is empty, or the trap is a companion that
                    // did not come from a spell and no enemy is loaded.
                    if ((t.spawnAudioPool != "" && _isCastedFromSpell) || (t.spawnAudioPool != "" && !t.isCompanion) || (t.spawnAudioPool != "" && t.isCompanion && myGameManager.currentlyLoadedEnemy))
                    {
                        myGameManager.myAudioManager.PlayPoolOrGeneric(t.spawnAudioPool);
                    }
                    // Kills every other trap with the same trapName, including copies spawned
                    // earlier in this same loop, so with _trapAmount 4 only the last copy remains.
                    if (t.doesDeleteOtherClones)
                    {
                        foreach (Trap g2 in myGameManager.allTraps)
                        {
                            if (g2)
                            {
                                if (g2.trapName == t.trapName)
                                {
                                    if (g2 != t)
                                    {
                                        g2.KillTrap();
                                    }
                                }
                            }
                        }
                    }
                }
                // Only the first matching prefab is used.
                break;
            }
        }
    }
    /// <summary>
    /// Public entry that only starts the coroutine; even a call with no delay still goes through
    /// _layDelay.
    /// </summary>
    public void LayTrap(string _trapType, float _forceType, int _trapDamage, string _castPos, int _trapAmount, float _distFromCam, Vector3 _spawnOffset, Vector3 _randomSpawnOffset,bool _isCastedFromSpell, float _layDelay)
    {
        StartCoroutine(LayTrapDelayed(_trapType, _forceType, _trapDamage, _castPos, _trapAmount, _distFromCam,_spawnOffset, _randomSpawnOffset, _isCastedFromSpell, _layDelay));
    }
    /// <summary>
    /// Gatekeeper for a trap hitting an enemy. The enemy must be alive, the trap's minAttackTimer
    /// must have run down, and the trap must not have activated yet; floor traps also need an enemy
    /// that can be trapped.
    /// </summary>
    public void TrapEnemy(Enemy _enemy, int _damageAmount, Trap _currTrap, bool _doesRagdoll)
    {
        if (_enemy && _currTrap)
        {
            bool canTrap = false;
            if (!_enemy.isDead && _currTrap.minAttackTimer <= 0 && !_currTrap.hasActivated)
            {
                if ((_enemy.canBeTrapped && _currTrap.isFloorTrap) || (!_currTrap.isFloorTrap))
                {
                    canTrap = true;
                }
            }

            if (canTrap)
            {
                StartCoroutine(DelayedTrapEnemy(_enemy, _damageAmount, _currTrap, _doesRagdoll));
            }
        }
    }
    /// <summary>
    /// Unless the party is blocked, every character takes the damage, dead ones included.
    /// </summary>
    public void TrapPlayers(int _damageAmount)
    {
        bool isBlocked = myGameManager.IsBlockedCheck(true, true);
        if (!isBlocked)
        {
            foreach (CharacterHUD c in myGameManager.allCharacterUI)
            {
                c.RecieveDamage(_damageAmount);
            }
        }
    }

    /// <summary>
    /// Three ways to qualify, each needing an unactivated trap: a damage-capped trap on an enemy
    /// not yet trap-damaged; a damage-timer trap on the currently loaded enemy; or, with no enemy
    /// loaded, a damage-timer trap on an enemy whose reoccuring timer is below 0 and which has not
    /// taken trap damage.
    /// </summary>
    IEnumerator DelayedTrapEnemy(Enemy _enemy, int _damageAmount, Trap _currTrap, bool _doesRagdoll)
    {
        if ((!_enemy.hasTakenTrapDamage && _currTrap.doesUseDamageCaps && !_currTrap.hasActivated) ||
            (_currTrap.doesUseDamageTimer && _enemy == myGameManager.currentlyLoadedEnemy && !_currTrap.hasActivated) ||
            (_currTrap.doesUseDamageTimer && _enemy.reoccuringDamageTimer < 0 && myGameManager.currentlyLoadedEnemy == null && !_enemy.hasTakenTrapDamage && !_currTrap.hasActivated)
            )
        {
            // With no enemy loaded, the enemy is marked so that capped traps skip it next time.
            if (!myGameManager.currentlyLoadedEnemy)
            {
                _enemy.hasTakenTrapDamage = true;
            }

            // Set before any yield, so repeated triggers during the waits below are rejected.
            _currTrap.hasActivated = true;
            float knockdown = 0f;
            float knockdownStr = 0;
            // Ragdoll traps use knockdown strength 500 with length 0.75.
            if (_doesRagdoll)
            {
                knockdownStr = 500;
                knockdown = 0.75f;
            }
            // With no enemy loaded, this enemy goes to SetEnemy first, and the coroutine waits one
            // frame at a time until some enemy is loaded.
            if (!myGameManager.currentlyLoadedEnemy)
            {
                myGameManager.SetEnemy(myGameManager.myCurrentMapPiece, true, true, _enemy, false);


                while (!myGameManager.currentlyLoadedEnemy)
                {
                    yield return null;
                }
            }
            // Damage applies only if the loaded enemy is this one; otherwise the trap ends without
            // effect but stays activated.
            if (myGameManager.currentlyLoadedEnemy && _enemy && _currTrap && myGameManager.currentlyLoadedEnemy == _enemy)
            {

                _enemy.RecieveDamage(_damageAmount, 0.0f, knockdown, knockdownStr, true, "", "", false);
                _enemy.EnterTrap();

                // The character at characterVampireID is healed by the damage dealt, if alive.
                if (_currTrap.doesVampireHealth)
                {
                    if (!myGameManager.allCharacterUI[_currTrap.characterVampireID].isDead)
                    {
                        print("healing character from vampire trap!");
                        myGameManager.allCharacterUI[_currTrap.characterVampireID].Heal(_damageAmount);
                    }
                }
                // Halves on every activation: a speed of 8 becomes 4, then 2.
                if (_currTrap.doesSlowEnemy)
                {
                    _enemy.MaxMovementSpeed = _enemy.MaxMovementSpeed / 2;
                }

                if (_currTrap.activateAudioPool != "")
                {
                    if (myGameManager.currentlyLoadedEnemy)
                    {
                        myGameManager.myAudioManager.PlayPoolOrGeneric(_currTrap.activateWorldAudioPool);
                    }
                    else
                    {
                        myGameManager.myAudioManager.PlayPoolOrGeneric(_currTrap.activateAudioPool);
                    }
                }
                

                yield return new WaitForSeconds(0.1f);
                // After 0.1 seconds the reoccuring damage timer restarts at 0 and the trap closes;
                // it becomes kinematic only if doesGoKinematicOnActivation is set.
                _enemy.reoccuringDamageTimer = 0;
                _currTrap.myAnimator.SetTrigger("isClosing");
                _currTrap.myRigid.isKinematic = _currTrap.doesGoKinematicOnActivation;

                if (_currTrap.doesSnapToEnemyPos)
                {
                    // Only x and z follow the enemy; the trap keeps its own height.
                    _currTrap.transform.position = new Vector3(_enemy.transform.position.x, _currTrap.transform.position.y, _enemy.transform.position.z);
                }

                if (_currTrap.doesMountOnCollision)
                {
                    if (_currTrap.savedMountBody)
                    {
                        // A weighted average of trap and saved bone: with mountDistanceFromBone 3,
                        // the trap moves three quarters of the way to the bone, then is parented
                        // to it and turned to face it.
                        _currTrap.transform.position = (_currTrap.transform.position + _currTrap.savedMountBody.position * _currTrap.mountDistanceFromBone) / (_currTrap.mountDistanceFromBone + 1);
                        _currTrap.transform.parent = _currTrap.savedMountBody;
                        _currTrap.transform.LookAt(_currTrap.savedMountBody.position);
                        _currTrap.myRigid.isKinematic = true;
                        _currTrap.isMountingToSavedBody = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Public entry that starts DelayedThrowHit with the same arguments.
    /// </summary>
    public void ThrownAtEnemy(Enemy _enemy, int _damageAmount, bool _isAtRange, float _knockdownLength, float _knockdownStrength, string _hitEffect, CharacterHUD _optionalChar)
    {
        StartCoroutine(DelayedThrowHit(_enemy, _damageAmount, _isAtRange, _knockdownLength, _knockdownStrength, _hitEffect, _optionalChar));
    }
    /// <summary>
    /// Resolves a throw reaching _enemy. An enemy with blockCombatActivation is ignored when no
    /// enemy is loaded. Otherwise, with no enemy loaded, the throw only passes this enemy to
    /// SetEnemy and puts the caster on a one-second cooldown, which the caster must exist for.
    /// </summary>
    IEnumerator DelayedThrowHit(Enemy _enemy, int _damageAmount, bool _isAtRange, float _knockdownLength, float _knockdownStrength, string _hitEffect, CharacterHUD _optionalChar)
    {
        bool hasTarg = false;

        bool canAttack = true;
        bool isTrackedImmune = false;
        if (_enemy.blockCombatActivation)
        {
            if (!myGameManager.currentlyLoadedEnemy)
            {
                isTrackedImmune = true;
            }
        }
        if (!isTrackedImmune)
        {

            if (!myGameManager.currentlyLoadedEnemy)
            {
                myGameManager.SetEnemy(myGameManager.myCurrentMapPiece, true, false, _enemy, false);
                canAttack = false;
                _optionalChar.Cooldown(true);
                _optionalChar.isOnCoolDown = true;
                _optionalChar.cooldownTimer = 1.0f;
            }


            if (myGameManager.myCombatManager.CanAttackEnemy(true) && canAttack)
            {
                // A first ranged hit, or any melee hit on an enemy that attacks, deals damage.
                // hasTakenRangedDamage is set in both cases, so later ranged throws at this enemy
                // take the else branch.
                if ((!_enemy.hasTakenRangedDamage && _isAtRange) || (!_isAtRange && _enemy.doesAttack))
                {
                    _enemy.hasTakenRangedDamage = true;

                    if (_damageAmount > 0)
                    {
                        // Damage applies at once, with an empty spell name and no element.
                        StartCoroutine(DelayedEnemyDamage(_damageAmount, 0, "", "", _knockdownLength, _knockdownStrength, false, _hitEffect, false));
                        hasTarg = true;
                    }
                    _optionalChar.Cooldown(true);
                    _optionalChar.isOnCoolDown = true;
                    _optionalChar.cooldownTimer = 1.0f;
                    // After 1.2 seconds the enemy is set again from its own map piece. After
                    // another 0.1 seconds, an enemy that took no damage still gets a zero-damage
                    // hit for the knockback and the hit effect.
                    yield return new WaitForSeconds(1.2f);
                    if (myGameManager.myCombatManager.CanAttackEnemy(true))
                    {
                        myGameManager.SetEnemy(_enemy.myCurrentMapPiece, true, false, _enemy, false);
                    }

                    yield return new WaitForSeconds(0.1f);
                    if (myGameManager.myCombatManager.CanAttackEnemy(true))
                    {
                        if (!hasTarg)
                        {
                            myGameManager.currentlyLoadedEnemy.RecieveDamage(0, 0f, _knockdownLength, _knockdownStrength, true, _hitEffect, "", false);
                        }
                    }
                }
                else
                {
                    // Otherwise, a loaded enemy without a murder word loses one end letter of its
                    // name per damage point, so 3 damage removes 3 letters.
                    if (myGameManager.currentlyLoadedEnemy == _enemy)
                    {
                        if (!_enemy.UsesMurderWord)
                        {
                            for (int i = 0; i < _damageAmount; i++)
                            {
                                myGameManager.myTextManager.ModifyEnemyName(_enemy, "removeendletter", "", "");
                            }
                        }
                    }
                }
            }
            // Enemies that do not attack and took no damage are knocked down as friendly.
            if (!_enemy.doesAttack)
            {
                if (!hasTarg)
                {
                    _enemy.KnockdownFriendlyEnemy();
                }
            }
        }
    }

    /// <summary>
    /// Spawns thrown prefab _thrownPrefab 2.5 units ahead of the camera, then either homes it on
    /// the loaded enemy or fires it along the camera while a raycast decides what it hits. The
    /// projectile carries no damage; damage is settled at once through ThrownAtEnemy or
    /// PhysicsObject.Break.
    /// </summary>
    public void ThrowAttack(int _thrownPrefab, Vector3 _randOffset, float _throwStr, GameObject _mountObj, bool isTrailing, float _maxDist, bool targetEnemy, int _damageAmount, float _knockdownLength, float _knockdownStrength, string _hitEffect, CharacterHUD _optionalChar)
    {

        GameObject mew = Instantiate(myGameManager.allThrownPrefabs[_thrownPrefab].gameObject) as GameObject;

        mew.transform.position = myGameManager.myCameraObj.transform.position + myGameManager.myCameraObj.transform.forward * 2.5f;

        Thrown t = mew.GetComponent<Thrown>();
        myGameManager.allThrown.Add(t);

        // The mount position passes through CMToGameVector. A new helper object at that point,
        // with the camera's rotation, becomes the projectile's tracked start and the anchor of its
        // electric effects.
        Vector3 camMountPos = myGameManager.CMToGameVector(_mountObj.transform.position);

        GameObject newGameObjPos = new GameObject();
        newGameObjPos.transform.position = camMountPos;
        newGameObjPos.transform.rotation = myGameManager.myCameraObj.transform.rotation;

        t.myGameManager = myGameManager;

        t.posTrackedMount = newGameObjPos;

        t.baseTrackedMount = _mountObj;

        // Homing uses the enemy loaded right now; a free throw only stores the camera's forward
        // direction as its target.
        if (targetEnemy)
        {
            t.targettedEnemy = myGameManager.currentlyLoadedEnemy;
            t.isTargettingEnemy = true;
        }
        else
        {
            t.myTarg = myGameManager.myCameraObj.transform.forward;
            t.isTargettingEnemy = false;
        }

        t.mySpeed = _throwStr;

        t.transform.rotation = myGameManager.myCameraObj.transform.rotation;
        t.startPos = newGameObjPos.transform.position;
        t.maxDist = _maxDist;
        t.randomOffset = _randOffset;

        if (t.myElectric.Count > 0)
        {
            foreach (ElectricEffect e in t.myElectric)
            {
                e.transformPointA = newGameObjPos.transform;
            }
        }
        if (targetEnemy)
        {
            // Homing throws are treated as not at range.
            ThrownAtEnemy(t.targettedEnemy, _damageAmount, false, _knockdownLength, _knockdownStrength, _hitEffect, _optionalChar);
        }
        else
        {
            Vector3 floorOffsetRaycast = new Vector3(0, -1, 0);
            myGameManager.throwObjectRaycast.transform.position = myGameManager.myCameraObj.transform.position;
            myGameManager.throwObjectRaycast.transform.rotation = myGameManager.myCameraObj.transform.rotation;

            // Origin and target both sit 1 unit below the camera, so the ray direction is the
            // camera's forward times 12.5, and the ray starts 2.5 units ahead and reaches up to
            // 160 units.
            Vector3 doRaycastOrigin = myGameManager.throwObjectRaycast.transform.position + floorOffsetRaycast + myGameManager.throwObjectRaycast.transform.forward * 2.5f;
            Vector3 doRaycastTarg = myGameManager.throwObjectRaycast.transform.position + floorOffsetRaycast + myGameManager.throwObjectRaycast.transform.forward * 15f - doRaycastOrigin;

            UnityEngine.Ray ray = new UnityEngine.Ray(doRaycastOrigin, doRaycastTarg);

            print("starting raycast!");
            // Hits are sorted nearest first, so the first living enemy, breakable object or
            // blocker in line decides the outcome.
            foreach (RaycastHit hit in Physics.RaycastAll(ray, 160).OrderBy(h => h.distance).ToArray())
            {
                if (hit.transform.tag == "EnemyRaycatcher")
                {

                    EnemyDetector e = hit.transform.GetComponent<EnemyDetector>();
                    if (e)
                    {
                        Enemy tempEnemy = e.myEnemy;
                        if (tempEnemy)
                        {
                            if (!tempEnemy.isDead)
                            {
                                print("confirmed raycast on enemy!");
                                ThrownAtEnemy(tempEnemy, _damageAmount, true, _knockdownLength, _knockdownStrength, _hitEffect, _optionalChar);
                                break;
                            }
                        }
                    }
                }
                if (hit.transform.tag == "PhysicsCollider")
                {
                    // PhysicsCollider objects must have a parent, and that parent's PhysicsObject
                    // takes the break.
                    if (hit.transform.parent.GetComponent<PhysicsObject>() != null)
                    {
                        PhysicsObject p = hit.transform.parent.GetComponent<PhysicsObject>();
                        if (p)
                        {
                            if (p.canBeShot)
                            {
                                // The break direction and origin come from this manager's own
                                // transform, not the camera's.
                                p.Break(transform.forward, _throwStr, transform.position);
                                break;
                            }
                        }
                    }
                }
                // Walls and floors end the search, so nothing behind them is hit.
                if (hit.transform.tag == "WallBlocker" || hit.transform.tag == "FloorBlocker")
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// For every spell flagged isOnActiveCooldown whose timeredHealParentChar equals _charID, heals
    /// the character at index timeredHealTargetChar by timeredHealAmount if it is alive. The flag
    /// is not cleared here, so each call with that ID heals again.
    /// </summary>
    public void CheckResetCooldownSkills(int _charID)
    {
        foreach(SpellStats s in allSpells)
        {
            if (s.isOnActiveCooldown)
            {
                if(s.timeredHealParentChar == _charID)
                {
                    if (!myGameManager.allCharacterUI[s.timeredHealTargetChar].isDead)
                    {
                        myGameManager.allCharacterUI[s.timeredHealTargetChar].Heal(s.timeredHealAmount);
                    }
                }
            }
        }
    }
}
