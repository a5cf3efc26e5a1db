// The main scene's combat parts: the skeleton's inspector values, the battle UI (hourglass, the enemy's name letters, its damage),
// the battle music, the party members' name letters (their health), the loot pick after a kill, and the "all dead" script of a game over.
using TMPro;
using UnityEngine;

public static partial class Scenes
{
    static partial void BuildCombat(GameManager _gm)
    {
        // THE ENEMY: the crypt's skeleton waits on its tile (seek range 0), fights whoever meets it and hits one member for 2 a turn;
        // its shield blocks any skill with a W.
        Enemy skeleton = _gm.myCryptmasterPrefab.GetComponent<CryptMaster>().allEnemyPrefabs[0].GetComponent<Enemy>();
        skeleton.doesAttack = skeleton.canMove = skeleton.canBeAttacked = true;
        skeleton.attackDamage = 2;
        skeleton.doesHaveShield = true;
        skeleton.myEnemyShield = (EnemyShield)Child(skeleton.gameObject, "SHIELD", typeof(EnemyShield));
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

        // THE LOOT: the dead enemy's letters in front of the camera, one finger to pick with, the picked letter flying to the skills, souls as orbs.
        TextManager text = _gm.GetComponentInChildren<TextManager>();
        text.myLootScroll = (MenuScrollController)Child(text.gameObject, "LOOTSCROLL", typeof(MenuScrollController));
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
        dead.allEventSteps.Add(new CryptmasterScript.EventStep { stepName = "dead", isTalking = true, clipName = "cmwake01", closeOnAudioEnd = true, eventStrings = { "print/THE PARTY HAS FALLEN", "gameover" } });
        _gm.allDeadScripts.Add(dead);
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
