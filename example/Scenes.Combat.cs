// The main scene's combat parts: the skeleton's inspector values, the battle UI (hourglass, the enemy's name letters, its damage),
// the battle music, the party members' name letters (their health), the loot pick after a kill, and the "all dead" script of a game over;
// and the tomb's special enemies (a boss behind a murder word, a swarm, a crab that speaks in binary).
using TMPro;
using UnityEngine;

public static partial class Scenes
{
    static partial void BuildCombat(GameManager _gm)
    {
        // THE ENEMY: the crypt's skeleton waits on its tile (seek range 0), fights whoever meets it and hits one member for 2 a turn;
        // its shield blocks any skill with a W; killed, it drops the "tab" card (one not in the starting collection) into the inventory.
        Enemy skeleton = _gm.myCryptmasterPrefab.GetComponent<CryptMaster>().allEnemyPrefabs[0].GetComponent<Enemy>();
        skeleton.doesAttack = skeleton.canMove = skeleton.canBeAttacked = true;
        skeleton.attackDamage = 2;
        skeleton.doesHaveShield = true;
        skeleton.myEnemyShield = (EnemyShield)Child(skeleton.gameObject, "SHIELD", typeof(EnemyShield));
        skeleton.allItemSpawners.Add(new Enemy.ItemSpawner { spawnItemName = "tab", spawnItemChance = 100f });
        skeleton.myEnemyShield.allShieldLetters.Add(new EnemyShield.ShieldLetter { myShieldChar = "w", myShieldText = (TextMeshPro)Child(skeleton.myEnemyShield.gameObject, "shieldLetter", typeof(TextMeshPro)) });
        AudioManager audio = _gm.myAudioManagerPrefab.GetComponent<AudioManager>();
        audio.allStandardBattle.Add("battle01");
        audio.allBattleOrchestral.Add(new AudioClip { name = "battle01", length = 60f });

        // THE BATTLE UI: shown while the hourglass runs; the enemy's name letters and its damage on the UI layer.
        CombatManager combat = _gm.GetComponentInChildren<CombatManager>();
        _gm.enemyBattleContainer = (RectTransform)Child(new GameObject("BATTLE"), "ENEMYBATTLE", typeof(RectTransform));
        combat.hourGlassController = Child(_gm.enemyBattleContainer.gameObject, "HOURGLASS", typeof(Transform)).gameObject;
        combat.enemyCombatNameController = Child(_gm.enemyBattleContainer.gameObject, "ENEMYNAME", typeof(Transform)).gameObject;
        _gm.enemyLetterContainer = Child(combat.enemyCombatNameController, "LETTERS", typeof(Transform)).gameObject;
        combat.damageText = (TextMeshPro)Child(combat.hourGlassController, "enemyDamage", typeof(TextMeshPro));
        combat.damageText.gameObject.layer = LayerMask.NameToLayer("UI");
        _gm.specialTextContainer = Child(_gm.enemyBattleContainer.gameObject, "SPECIAL", typeof(Transform)).gameObject;
        combat.enemySpecialText = (TextMeshProUGUI)Child(_gm.specialTextContainer, "enemySpecial", typeof(TextMeshProUGUI));
        _gm.nameLetterPrefab = NameLetter("ENEMYLETTER", "enemyName");

        // THE PARTY: each member's name is a row of letters, one a point of health.
        foreach (CharacterHUD member in _gm.allCharacterUI)
        {
            member.myNamePrefab = member.myNamePrefab ? member.myNamePrefab : NameLetter("NAMELETTER_" + member.myBaseName, member.myBaseName);
            member.headMesh = member.headMesh ? member.headMesh : Child(member.gameObject, "HEAD", typeof(SkinnedMeshRenderer)).gameObject;
        }

        // THE LOOT: the dead enemy's letters in front of the camera, its prompt on the loot scroll (hidden as the scroll closes), one finger to
        // pick with, the picked letter flying to the skills, souls as orbs.
        TextManager text = _gm.GetComponentInChildren<TextManager>();
        text.myLootScroll = (MenuScrollController)Child(text.gameObject, "LOOTSCROLL", typeof(MenuScrollController));
        text.myLootScroll.middleObj = Child(text.myLootScroll.gameObject, "SCROLL", typeof(Transform)).gameObject;
        text.myLootScroll.openVal = 1f;
        _gm.lootPrompt = Child(text.myLootScroll.middleObj, "LOOTPROMPT", typeof(RectTransform)).gameObject;
        _gm.lootPromptText = (TextMeshProUGUI)Child(_gm.lootPrompt, "lootPromptText", typeof(TextMeshProUGUI));
        text.lootTextContainer = Child(_gm.worldCamera.gameObject, "LOOTTEXT", typeof(Transform)).gameObject;
        text.lootTextContainer.transform.localPosition = new Vector3(0f, 0f, 3f);
        _gm.allFingers.Add(new GameManager.Fingers { lootWorldObj = Child(text.gameObject, "FINGER", typeof(Animator)).gameObject });
        _gm.allFingers[0].myAnimator = _gm.allFingers[0].lootWorldObj.GetComponent<Animator>();
        CollectedLetter collected = (CollectedLetter)Prefab("COLLECTEDLETTER", typeof(CollectedLetter)).GetComponent(typeof(CollectedLetter));
        collected.myText = (TextMeshProUGUI)Child(collected.gameObject, "collectedLetter", typeof(TextMeshProUGUI));
        _gm.collectLetterPrefab = collected.gameObject;
        OrbSpirit orb = (OrbSpirit)Prefab("ORBSPIRIT", typeof(OrbSpirit)).GetComponent(typeof(OrbSpirit));
        orb.myGameManager = _gm;
        _gm.orbSpiritPrefab = orb.gameObject;

        // THE LEVEL-UP: learning MORDRED's "glow" (a skill of the typing part) adds a letter of the player's choice to his name.
        SpellManager.SpellStats glow = _gm.spellManagerPrefab.GetComponent<SpellManager>().allSpells.Find(_s => _s.spellName == "glow");
        if (glow != null) glow.doesGainSkillLetter = true;

        // GAME OVER: the Cryptmaster's "all dead" script, whose game over event reloads at the save point.
        CryptmasterScript dead = (CryptmasterScript)Prefab("alldead01", typeof(CryptmasterScript)).GetComponent(typeof(CryptmasterScript));
        dead.allEventSteps.Add(Talk("dead", "cmdead01", "", "print/THE PARTY HAS FALLEN", "gameover"));
        _gm.allDeadScripts.Add(dead);
        BuildWorldSkills(_gm);
    }

    // SKILLS THAT ACT IN THE WORLD: GRIM's "zap" throws a bolt along the view (a hit on an enemy's ray catcher starts the fight) or at the
    // fought enemy; GELDA's "trap" throws a bear trap that catches the enemy it touches (both third skills, of the party's second level,
    // which the tile north of the lever grants); that tile's chest hides a chest monster.
    static void BuildWorldSkills(GameManager _gm)
    {
        CryptMaster cm = _gm.myCryptmasterPrefab.GetComponent<CryptMaster>();
        SpellManager spells = _gm.spellManagerPrefab.GetComponent<SpellManager>();
        foreach ((int member, string skill) in new[] { (0, "zap"), (1, "summoncorgi01"), (2, "trap") })
        {
            spells.allCharacterSpells[member].allSpells.Add(skill);
            spells.allCharacterSpells[member].allEditorSpells.Add(skill);
            spells.allSpells.Add(new SpellManager.SpellStats { spellName = skill, delayedRevealTriggerTime = 0f, eventSteps = { "print/" + _gm.allCharacterUI[member].myName + " CASTS " + skill.ToUpper() } });
        }
        Thrown bolt = (Thrown)Prefab("BOLT", typeof(Thrown)).GetComponent(typeof(Thrown));
        _gm.allThrownPrefabs.Add(bolt.gameObject);
        Trap trap = (Trap)Prefab("beartrap01", typeof(Trap)).GetComponent(typeof(Trap));
        trap.isTrap = trap.doesUseDamageCaps = trap.doesUpdate = trap.canUpdate = true;
        trap.myRigid = trap.gameObject.AddComponent<Rigidbody>();
        BoxCollider jaws = trap.gameObject.AddComponent<BoxCollider>();
        jaws.isTrigger = true;
        jaws.size = Vector3.one * 4f;
        cm.allTrapObjects = new[] { trap.gameObject, BuildCompanion() };

        // The skeleton's ray catcher: the box a thrown bolt's ray and a trap hit (the skeleton at its full size, not shrunk to nothing).
        Enemy skeleton = cm.allEnemyPrefabs[0].GetComponent<Enemy>();
        skeleton.baseSize = 1f;
        EnemyDetector catcher = (EnemyDetector)Child(skeleton.gameObject, "RAYCATCHER", typeof(EnemyDetector));
        catcher.myEnemy = skeleton;
        catcher.tag = "EnemyRaycatcher";
        catcher.gameObject.AddComponent<BoxCollider>().size = new Vector3(8f, 20f, 8f);

        // THE CHEST MONSTER: opening the chest ("open") runs its script, whose "spawnmimic" event makes the chest a fighting chest monster;
        // its name (the language file's name list) ends in an armour letter '?', which a skill's hit does not break but regrows.
        CollectionContainer chest = Chest("chest01");
        cm.allContainers = Appended(cm.allContainers, chest.gameObject);
        Enemy mimic = (Enemy)Prefab("chestmonster01", typeof(Enemy)).GetComponent(typeof(Enemy));
        mimic.enemyName = "chestmonster01";
        mimic.doesAttack = mimic.canBeAttacked = true;
        mimic.attackDamage = 1;
        cm.allEnemyPrefabs = Appended(cm.allEnemyPrefabs, mimic.gameObject);
        CryptmasterScript spring = Script(cm, "mimic01", 0f);
        spring.allEventSteps.Add(Talk("spring", "cmmimic01", "", "spawnmimic"));
        LevelFile crypt = cm.allLoadableLevels.Find(_l => _l.levelName == "crypt");
        crypt.allLevelNodes.Find(_n => _n.xPos == 0 && _n.yPos == 2).upWall = null;
        LevelNode node = Room(crypt, 0, 3, "wall", null, "wall", "wall");
        node.containerPrefabName = "chest01";
        node.containerDirection = 2;
        node.activeWord = "open";
        node.eventStrings.Add("upskilllevel/1");
        node.allActiveWordFlags.Add(new LevelNode.saveFlags { allFlags = { "int-null/0/none", "int-null/0/none" } });
        TileScript(node, spring.name);
    }

    // THE COMPANION: JOAN's third skill "corgi" (summoncorgi01) makes the corgi the party's companion, a trap laid at the party that follows
    // it, keeps behind it in a fight, and charges the fought enemy when summoned in one, catching it. The save keeps it ([COMPANION]), and it
    // is laid again whenever the level builds.
    static GameObject BuildCompanion()
    {
        Trap corgi = (Trap)Prefab("Companion_Corgi", typeof(Trap)).GetComponent(typeof(Trap));
        corgi.isCompanion = corgi.isTrap = corgi.doesUseDamageCaps = corgi.doesUpdate = corgi.canUpdate = corgi.doesMove = true;
        corgi.companionName = "corgi";
        corgi.moveSpeed = 40f;
        corgi.rotLerpSpeed = 5f;
        corgi.companionDelayBeforeAttack = 0.5f;
        corgi.companionDelayAfterAttack = 3f;
        corgi.myRigid = corgi.gameObject.AddComponent<Rigidbody>();
        corgi.myRigid.drag = 10f;
        BoxCollider jaws = corgi.gameObject.AddComponent<BoxCollider>();
        jaws.isTrigger = true;
        jaws.size = Vector3.one * 4f;
        ((TextMeshPro)Child(corgi.gameObject, "companion", typeof(TextMeshPro))).text = "CORGI";
        return corgi.gameObject;
    }

    // THE TOMB'S BOSS: a corridor east of the tomb's start leads to the lich, whose name stays hidden behind its murder word: a cast skill
    // reveals the word's letters it shares, and typing the word kills the lich. Called by the warp part once the tomb is built.
    static void BuildTombBoss(GameManager _gm, LevelFile _tomb)
    {
        CryptMaster cm = _gm.myCryptmasterPrefab.GetComponent<CryptMaster>();
        Enemy lich = (Enemy)Prefab("lich", typeof(Enemy)).GetComponent(typeof(Enemy));
        lich.enemyName = "lich";
        lich.doesAttack = lich.canMove = lich.canBeAttacked = true;
        lich.attackDamage = 1;
        lich.UsesMurderWord = true;
        lich.allMurderWords.Add("mute");
        cm.allEnemyPrefabs = Appended(cm.allEnemyPrefabs, lich.gameObject);
        _gm.spellLetterPrefab.GetComponent<SpellLetter>().baseScale = Vector3.one;
        _tomb.startNode.rightWall = null;
        for (int x = 1; x <= 2; x++)
        {
            Room(_tomb, x, 0, "wall", "wall", null, x == 2 ? "wall" : null);
        }
        _tomb.allLevelNodes[_tomb.allLevelNodes.Count - 1].enemyName = "lich";
        _tomb.allLevelNodes[_tomb.allLevelNodes.Count - 1].enemyDisplayName = "lich";

        // THE SWARM: north of the corridor's first tile, a swarm whose letters (a name from the language file's "swarm" name list) fly
        // around it; typing that name is its passive murder word.
        Enemy swarm = (Enemy)Prefab("swarm", typeof(Enemy)).GetComponent(typeof(Enemy));
        swarm.enemyName = "swarm";
        swarm.doesAttack = swarm.canMove = swarm.canBeAttacked = true;
        swarm.attackDamage = 1;
        swarm.doesUseSwarm = true;
        swarm.swarmNamePool = "swarm";
        swarm.swarmObjectMount = Child(swarm.gameObject, "SWARMMOUNT", typeof(Transform)).gameObject;
        SwarmMesh part = (SwarmMesh)Prefab("SWARMPART", typeof(SwarmMesh)).GetComponent(typeof(SwarmMesh));
        part.myText = (TextMeshPro)Child(part.gameObject, "swarmLetter", typeof(TextMeshPro));
        swarm.mySwarmPartPrefab = part.gameObject;
        cm.allEnemyPrefabs = Appended(cm.allEnemyPrefabs, swarm.gameObject);
        _tomb.allLevelNodes.Find(_n => _n.xPos == 1).upWall = null;
        LevelNode nest = Room(_tomb, 1, 1, "wall", null, "wall", "wall");
        nest.enemyName = nest.enemyDisplayName = "swarm";

        // THE CRAB: south of the tomb's start, a crab that stays put and clicks a secret word (from the language file's "crabword" pool)
        // letter by letter in binary (a 0 on the right, a 1 on the left, a return click after each letter); typing the word within its
        // hearing solves it and runs its tile's enemy script.
        Enemy crab = (Enemy)Prefab("crab", typeof(Enemy)).GetComponent(typeof(Enemy));
        crab.enemyName = "crab";
        crab.doesRunDeathScriptOnWord = true;
        crab.runscriptContactRange = 15f;
        crab.myCrabLanguage = (CrabLanguage)Child(crab.gameObject, "CRABLANGUAGE", typeof(CrabLanguage));
        crab.myCrabLanguage.myAudioSource = crab.myCrabLanguage.gameObject.AddComponent<AudioSource>();
        crab.myCrabLanguage.myWordPool = "crabword";
        crab.myCrabLanguage.timerDelay = 0.3f;
        cm.allEnemyPrefabs = Appended(cm.allEnemyPrefabs, crab.gameObject);
        MiniGameManager mini = _gm.GetComponentInChildren<MiniGameManager>();
        mini.crabAPool = "crabAPool";
        mini.crabBPool = "crabBPool";
        mini.crabReturnPool = "crabReturnPool";
        mini.crabVictoryPool = "crabVictoryPool";
        foreach (string clip in new[] { "crabclicka01", "crabclickb01", "crabreturn01", "crabvictory01" })
        {
            _gm.saveManagerPrefab.GetComponent<SaveManager>().engSpeachAudio.Add(new AudioClip { name = clip, length = 0.2f });
        }
        foreach ((string letter, string bits) in new[] { ("c", "010"), ("l", "10"), ("a", "0"), ("w", "101") })
        {
            mini.allBinaryLookup.Add(new MiniGameManager.BinaryLookup { binaryCharacter = letter, binaryString = bits });
        }
        LevelNode shore = Room(_tomb, 0, -1, null, "wall", "wall", "wall");
        shore.enemyName = shore.enemyDisplayName = "crab";
        shore.enemyCannotMove = true;
        shore.enemyRawScript.Add("print/THE CRAB FALLS SILENT");
    }

    // A name letter (NameDefinition): the enemy's and the party members' names are rows of these.
    static GameObject NameLetter(string _name, string _textName)
    {
        NameDefinition letter = (NameDefinition)Prefab(_name, typeof(NameDefinition)).GetComponent(typeof(NameDefinition));
        letter.myText = (TextMeshPro)Child(letter.gameObject, _textName, typeof(TextMeshPro));
        letter.myText.gameObject.layer = LayerMask.NameToLayer("UI");
        letter.myHitEffect = (ImageAnimation)Child(letter.gameObject, "HIT", typeof(ImageAnimation));
        return letter.gameObject;
    }
}
