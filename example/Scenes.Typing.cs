// The main scene's typing parts: the spell manager's alphabet (a letter mesh a character, the typed line and the world words are made of),
// the party's skills (SpellManager data; their typed names, descriptions and flavours come from the language files' [SPELLLOOKUP] lines),
// the letters of a member's next skill on the HUD, the skill discovered pop-up (on the member's scroll), the brain screen's nodes, prediction,
// the Cryptmaster's answers to unknown words, and a world word on the crypt's soul tile.
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public static partial class Scenes
{
    // THE PARTY'S SKILLS: two a member, the second a level later (the first is a level break); one attack, one heal, one guard, one event each.
    static readonly string[][] SKILLS =
    {
        new[] { "smite", "cleave" },
        new[] { "mend", "cure" },
        new[] { "ward", "bulwark" },
        new[] { "glow", "blaze" },
    };

    static partial void BuildTyping(GameManager _gm)
    {
        SpellManager spells = _gm.spellManagerPrefab.GetComponent<SpellManager>();
        for (char c = 'a'; c <= 'z'; c++)
        {
            GameObject letter = Prefab("LETTER_" + char.ToUpper(c), typeof(AnimatedLetter));
            letter.AddComponent<Rigidbody>();
            letter.GetComponent<AnimatedLetter>().myRend = letter.AddComponent<MeshRenderer>();
            TextMeshPro text = (TextMeshPro)Child(letter, "letter", typeof(TextMeshPro));
            text.text = char.ToUpper(c).ToString();
            text.transform.localScale = Vector3.one * 20f;
            AudioClip sound = new AudioClip { name = "cm_" + c, length = 0.1f };
            spells.allAZLookup.Add(new SpellManager.AZLookup { actualChar = c.ToString(), letterMesh = letter, cmClip = sound });
        }
        for (int i = 0; i < SKILLS.Length; i++)
        {
            spells.allCharacterSpells.Add(new SpellManager.CHUDSpellLookup { ID = i, charName = _gm.allCharacterUI[i].myName, allSpells = new List<string>(SKILLS[i]), allEditorSpells = new List<string>(SKILLS[i]) });
            foreach (string skill in SKILLS[i])
            {
                spells.allSpells.Add(new SpellManager.SpellStats { spellName = skill, isLevelBreak = skill == SKILLS[i][0], delayedRevealTriggerTime = 0f, eventSteps = { "print/" + _gm.allCharacterUI[i].myName + " CASTS " + skill.ToUpper() } });
            }
        }
        spells.allSpells[0].enemyDamage = 2;
        spells.allSpells[2].playerHeal = 2;
        spells.allSpells[2].healsAllPlayers = true;
        spells.allSpells[4].doesMakeInvincible = true;
        spells.allSpells[4].invincibleTimer = 3f;
        spells.allSpells[6].isFreeCast = true;
        spells.allSpells[6].eventSteps.Add("addsouls/1");

        SpellLetter hudLetter = (SpellLetter)Prefab("SPELLLETTER", typeof(SpellLetter)).GetComponent(typeof(SpellLetter));
        hudLetter.myText = (TextMeshProUGUI)Child(hudLetter.gameObject, "skillLetter", typeof(TextMeshProUGUI));
        hudLetter.myGuessText = (TextMeshProUGUI)Child(hudLetter.gameObject, "skillGuess", typeof(TextMeshProUGUI));
        hudLetter.additionalScale = 1f;
        _gm.spellLetterPrefab = hudLetter.gameObject;
        foreach (CharacterHUD member in _gm.allCharacterUI)
        {
            member.myMenuScroller.middleObj = Child(member.myMenuScroller.gameObject, "SCROLL", typeof(Transform)).gameObject;
            member.myMenuScroller.openVal = 1f;
            member.myDiscoveredText = (TextMeshPro)Child(member.myMenuScroller.middleObj, "discoveredText", typeof(TextMeshPro));
            member.mySkillDiscoveredDesc = (TextMeshPro)Child(member.myMenuScroller.middleObj, "discoveredDesc", typeof(TextMeshPro));
            member.myDiscoveredText.gameObject.layer = member.mySkillDiscoveredDesc.gameObject.layer = LayerMask.NameToLayer("UI");
        }

        SaveManager save = _gm.saveManagerPrefab.GetComponent<SaveManager>();
        save.predictive = true;
        foreach (string pool in new[] { "cmJibberishPool", "nullpool" })
        {
            AudioClip clip = new AudioClip { name = pool.ToLower() + "01", length = 1f };
            save.engSpeachAudio.Add(clip);
            save.spaSpeachAudio.Add(clip);
        }

        _gm.GetComponentInChildren<SubtitleManager>().unloadTime = 0.1f;
        _gm.canShow1234 = true;
        BuildBrain(_gm.GetComponentInChildren<BrainController>());

        foreach (LevelNode node in _gm.myCryptmasterPrefab.GetComponent<CryptMaster>().allLoadableLevels[0].allLevelNodes)
        {
            if (node.eventStrings.Contains("addsouls/5"))
            {
                node.eventStrings.Add("orbon");
                node.eventStrings.Add("upskilllevel/1");
                node.worldWords.Add("cryptword");
                node.blockDirection = -1;
            }
        }
    }

    // THE BRAIN SCREEN: one row of nodes (a member's skills in order), each with its name, its level and a lock.
    static void BuildBrain(BrainController _brain)
    {
        _brain.totalX = 4;
        _brain.totalY = 1;
        _brain.spacing = new Vector3(2f, 2f, 0f);
        _brain.spellTextScaler = 1f;
        BrainNode node = (BrainNode)Prefab("BRAINNODE", typeof(BrainNode)).GetComponent(typeof(BrainNode));
        node.mySkillNameText = (TextMeshPro)Child(node.gameObject, "brainSkill", typeof(TextMeshPro));
        node.myLevelBacking = Child(node.gameObject, "LEVELBACKING", typeof(Transform)).gameObject;
        node.myLevelText = (TextMeshPro)Child(node.myLevelBacking, "brainLevel", typeof(TextMeshPro));
        node.myLockIcon = Child(node.gameObject, "LOCK", typeof(Transform)).gameObject;
        ((TextMeshPro)Child(node.myLockIcon, "brainLock", typeof(TextMeshPro))).text = "LOCKED";
        foreach (TextMeshPro text in node.GetComponentsInChildren<TextMeshPro>(true))
        {
            text.gameObject.layer = LayerMask.NameToLayer("UI");
        }
        _brain.nodePrefab.Add(node.gameObject);
    }
}
