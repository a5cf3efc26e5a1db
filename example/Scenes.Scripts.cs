// The main scene's Cryptmaster scripts: the voice clips and subtitles their talk steps play, a riddle asked when the party greets the
// Cryptmaster (a question whose answers jump to steps; its last answer runs events), the chest's item-guess game (counter tokens, the
// item's letters) on the chest tile, and free talk (a greeting and a swear word paid into the swear jar). Words, pools, the chest's
// item names and the audio pools are lines of Language_ENG.txt; subtitles are lines of VO_ENG.txt.
// Flags: knocking twice sets an external flag that the riddle's first step and the door's tile check. World events: a boulder north of
// the crypt rolls at the party when "rumble" is said; "farewell" plays the ending.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public static partial class Scenes
{
    // THE VOICE: the clips talk steps play (a step waits for its clip's second to end) and a party member's gasp.
    static readonly string[] CLIPS = { "cmwake01", "cmriddle01", "cmno01", "cmhuh01", "cmyes01", "cmchest01", "cmwrong01", "cmwin01", "cmfail01", "cmrepeat01", "cmswear01", "cmknown01", "cmrumble01",
        "cmend01", "cmcity01", "cmlight01", "cmking01", "cmdead01", "cmfound01", "cmrapped01", "cmopened01", "cmjammed01", "cmwon01", "cmlost01", "cmmimic01" };

    static partial void BuildScripts(GameManager _gm)
    {
        CryptMaster cm = _gm.myCryptmasterPrefab.GetComponent<CryptMaster>();
        SaveManager save = _gm.saveManagerPrefab.GetComponent<SaveManager>();
        SpellManager spells = _gm.spellManagerPrefab.GetComponent<SpellManager>();
        foreach (string clip in CLIPS)
        {
            save.engSpeachAudio.Add(new AudioClip { name = clip, length = 1f });
        }
        save.engSpeachAudio.Add(new AudioClip { name = "joro_gasp01", length = 3f });
        _gm.allCharacterUI[0].gaspPool = "joroGaspPool";
        SubtitleManager subtitles = _gm.GetComponentInChildren<SubtitleManager>();
        subtitles.mySubtitleText = (TextMeshProUGUI)Child(subtitles.gameObject, "subtitle", typeof(TextMeshProUGUI));
        subtitles.unloadTime = 0.1f;

        // THE RIDDLE: asked, then "yes" (a word pool) ends it with its events, "no" (a script word) and anything else ask again.
        CryptmasterScript riddle = Script(cm, "riddle");
        riddle.doesSpawnCryptMaster = true;
        riddle.allEventSteps.Add(Talk("ask", "cmriddle01", "answer"));
        CryptmasterScript.EventStep answer = new CryptmasterScript.EventStep { stepName = "answer", isQuestion = true };
        answer.typeableStrings.Add(new CryptmasterScript.TypeOptions { warpStepName = "yes", typeableString = { "yes" } });
        answer.typeableStrings.Add(new CryptmasterScript.TypeOptions { warpStepName = "no", typeableString = { "*/no" } });
        answer.typeableStrings.Add(new CryptmasterScript.TypeOptions { warpStepName = "huh", typeableString = { "null" } });
        riddle.allEventSteps.Add(answer);
        riddle.allEventSteps.Add(Talk("no", "cmno01", "answer"));
        riddle.allEventSteps.Add(Talk("huh", "cmhuh01", "answer"));
        riddle.allEventSteps.Add(Talk("yes", "cmyes01", "", "addsouls/3", "orbon", "addext-flag/riddlesolved/1/true/Y", "settooltipstate/riddle", "giftitem/bone",
            "emote/joro/0/gasp", "createsavepoint"));

        // FREE TALK: a greeting starts the riddle; a swear word costs a soul into the swear jar and gets a reply; an unknown word entered twice
        // gets the repeat answer.
        spells.allResponses.Add(new SpellManager.CryptMasterResponses { groupName = "greet", allowRepeats = true, allFollowUpSpeaches = { riddle } });
        CryptmasterScript scold = Script(cm, "scold");
        scold.doesSpawnCryptMaster = true;
        scold.allEventSteps.Add(Talk("scold", "cmswear01", ""));
        spells.allResponses.Add(new SpellManager.CryptMasterResponses { groupName = "swear", isSwearWord = true, swearJarAdder = 1, allowRepeats = true, allFollowUpSpeaches = { scold } });
        CryptmasterScript again = Script(cm, "repeat");
        again.doesSpawnCryptMaster = true;
        again.allEventSteps.Add(Talk("again", "cmrepeat01", ""));
        cm.allRepeatScripts.Add(again);
        spells.mySwearJar = new SpellManager.SwearJar { allSwearJarLayers = { new SpellManager.SwearJarLayer { swearJarMaxVal = 999 } } };
        MenuManager menu = _gm.GetComponentInChildren<MenuManager>();
        menu.swearJarText.gameObject.layer = LayerMask.NameToLayer("UI");

        // THE EVENTS' TARGETS: the riddle's tooltip and its gift (a quest item).
        Tooltip tips = _gm.GetComponentInChildren<Tooltip>();
        GameObject tip = Child(menu.mainMenuContainer, "TOOLTIP_RIDDLE", typeof(RectTransform)).gameObject;
        ((TextMeshProUGUI)Child(tip, "tooltipText", typeof(TextMeshProUGUI))).text = "THE CRYPTMASTER HEARS WHAT YOU TYPE";
        tips.allToolTips.Add(new Tooltip.SubToolTip { toolTipName = "riddle", tooltipContainer = tip, IgnoreCryptMaster = true });
        _gm.GetComponentInChildren<Inventory>().ReturnInventoryScroll("quests").allCollectableItems.Add(new Inventory.CollectableItem
        {
            collectableDetectionName = "bone", collectableDisplayName = "Bone", CollectableDescription = "The Cryptmaster's reward for a riddle."
        });

        // THE CHEST: its item-guess game runs when the chest is opened; counters are tokens, the hidden name is a row of letters; a wrong
        // guess adds a riddle hint (the skull hints option): from the second one on, the name's hidden letters fill in from its start.
        CryptmasterScript guess = Script(cm, "chestguess");
        guess.doesSpawnItem = true;
        guess.itemRef = "cryptchest";
        CryptmasterScript.EventStep intro = Talk("intro", "cmchest01", "guess");
        intro.openCMChest = true;
        guess.allEventSteps.Add(intro);
        CryptmasterScript.EventStep ask = new CryptmasterScript.EventStep { stepName = "guess", isQuestion = true, attemptToGuessItemName = true };
        ask.typeableStrings.Add(new CryptmasterScript.TypeOptions { warpStepName = "win", typeableString = { "itemname" } });
        ask.typeableStrings.Add(new CryptmasterScript.TypeOptions { warpStepName = "fail", typeableString = { "itemnamefail" } });
        ask.typeableStrings.Add(new CryptmasterScript.TypeOptions { warpStepName = "wrong", typeableString = { "null" } });
        guess.allEventSteps.Add(ask);
        guess.allEventSteps.Add(Talk("wrong", "cmwrong01", "guess", "addriddlehint"));
        guess.allEventSteps.Add(Talk("win", "cmwin01", "", "addsouls/10"));
        guess.allEventSteps.Add(Talk("fail", "cmfail01", ""));
        LevelNode chest = cm.allLoadableLevels[0].allLevelNodes.Find(_n => _n.containerPrefabName == "chest");
        TileScript(chest, guess.name);
        CounterToken counter = (CounterToken)Prefab("COUNTERTOKEN", typeof(CounterToken)).GetComponent(typeof(CounterToken));
        TextMeshPro mark = (TextMeshPro)Child(counter.gameObject, "counterToken", typeof(TextMeshPro));
        mark.text = "O";
        mark.gameObject.layer = LayerMask.NameToLayer("UI");
        cm.itemCounterPrefab = counter.gameObject;
        _gm.itemCounterContainer = new GameObject("ITEMCOUNTERS");
        _gm.itemContainer = _gm.itemNameContainer = new GameObject("ITEMNAME");
        SpellLetter letter = (SpellLetter)Prefab("ITEMNAMELETTER", typeof(SpellLetter)).GetComponent(typeof(SpellLetter));
        letter.myText = (TextMeshProUGUI)Child(letter.gameObject, "itemLetter", typeof(TextMeshProUGUI));
        letter.myGuessText = (TextMeshProUGUI)Child(letter.gameObject, "itemGuess", typeof(TextMeshProUGUI));
        _gm.itemLetterPrefab = letter.gameObject;

        BuildFlags(_gm, cm, riddle);
        BuildBoulder(_gm, cm, spells);
        BuildEnding(_gm, cm, spells);
    }

    // FLAGS: "knock" (a word pool) counts into an internal flag; the second knock passes its check, whose events add the external flag
    // "knocked" (saved to SaveFlags<n>.txt). With it the riddle starts at another step, and at the next start the door is not there.
    static void BuildFlags(GameManager _gm, CryptMaster _cm, CryptmasterScript _riddle)
    {
        SaveManager save = _gm.saveManagerPrefab.GetComponent<SaveManager>();
        save.allFlags.Add(new SaveManager.SaveFlag
        {
            flagName = "knocks", isActive = true, associatedFlagPools = new List<string> { "knock" }, chanceOfSpawning = 100f,
            allChecks = { new SaveManager.CheckData { allCheckData = { "int-valgreater/1/knocks" }, eventSteps = { "addext-flag/knocked/1/true/Y", "print/THE CRYPT HEARS THE KNOCKING" } } }
        });
        _riddle.allEventSteps[0].allFlagNames.Add("ext-istrue/0/knocked");
        _riddle.allEventSteps[0].runStep = "known";
        _riddle.allEventSteps.Add(Talk("known", "cmknown01", "answer"));
        LevelNode door = _cm.allLoadableLevels[0].allLevelNodes.Find(_n => _n.blockerPrefabName == "door");
        door.allBlockerFlags.Add(new LevelNode.saveFlags { allFlags = { "ext-null/0/knocked", "int-null/0/none" } });
    }

    // THE BOULDER: a container on a closed tile north of the skeleton, turned to face south; "rumble" starts a script whose event
    // activates it. It rolls south and, reaching the party (a "Player" collider), pushes it back a tile.
    static void BuildBoulder(GameManager _gm, CryptMaster _cm, SpellManager _spells)
    {
        CollectionContainer container = (CollectionContainer)Prefab("boulder", typeof(CollectionContainer)).GetComponent(typeof(CollectionContainer));
        container.additionalRotation = new Vector3(0f, 180f, 0f);
        Boulder boulder = (Boulder)Child(container.gameObject, "BOULDER", typeof(Boulder));
        boulder.myContainer = container;
        boulder.myRigid = boulder.gameObject.AddComponent<Rigidbody>();
        boulder.myRigid.isKinematic = true;
        boulder.forceStrength = 0.1f;
        boulder.gameObject.AddComponent<SphereCollider>().isTrigger = true;
        boulder.allEventSteps.AddRange(new[] { "print/THE BOULDER HITS THE PARTY", "pushbackward" });
        container.myBoulder = boulder;
        _cm.allContainers = Appended(_cm.allContainers, container.gameObject);
        LevelFile level = _cm.allLoadableLevels[0];
        LevelNode node = Room(level, 1, 5, "wall", "wall", "wall", "wall");
        node.containerPrefabName = "boulder";
        node.containerDirection = 1;
        node.blockPlayerMovement = true;
        _gm.PartyControllerObj.tag = "Player";
        _gm.PartyControllerObj.AddComponent<SphereCollider>().radius = 2f;
        CryptmasterScript rumble = Script(_cm, "rumble");
        rumble.doesSpawnCryptMaster = true;
        rumble.allEventSteps.Add(Talk("run", "cmrumble01", "", "activateboulder/1/5"));
        _spells.allResponses.Add(new SpellManager.CryptMasterResponses { groupName = "rumble", allowRepeats = true, allFollowUpSpeaches = { rumble } });
    }

    // THE ENDING: "farewell" starts a script whose steps bring down the end fader (with its "The End" title), fade in the city, light it
    // and then show the Horned King's rig.
    static void BuildEnding(GameManager _gm, CryptMaster _cm, SpellManager _spells)
    {
        MenuManager menu = _gm.GetComponentInChildren<MenuManager>();
        menu.endFaderContainer = Child(menu.gameObject, "ENDFADER", typeof(RectTransform)).gameObject;
        menu.endFaderContainer.SetActive(false);
        NPCEffect title = (NPCEffect)Prefab("ENDTITLE", typeof(NPCEffect)).GetComponent(typeof(NPCEffect));
        title.myNameText = (TextMeshPro)Child(title.gameObject, "endTitle", typeof(TextMeshPro));
        title.npcName = "";
        title.npcNameSubText = "the end";
        title.destroyTime = 30f;
        menu.endingNPCEffect = title.gameObject;
        FaceRig king = (FaceRig)Prefab("hornedking01", typeof(FaceRig)).GetComponent(typeof(FaceRig));
        king.rigName = "hornedking01";
        king.voiceProfile = "cryptmaster";
        Bones(king);
        _cm.allFaceRigs.Add(king);
        CryptmasterScript ending = Script(_cm, "ending");
        ending.doesSpawnCryptMaster = true;
        ending.allEventSteps.Add(Talk("end", "cmend01", "city"));
        ending.allEventSteps.Add(Talk("city", "cmcity01", "light"));
        ending.allEventSteps.Add(Talk("light", "cmlight01", "king"));
        ending.allEventSteps.Add(Talk("king", "cmking01", ""));
        ending.allEventSteps[0].eventStrings.Add("endingsequence/1");
        ending.allEventSteps[1].eventStrings.Add("endingsequencestart");
        ending.allEventSteps[2].eventStrings.Add("endingsequenceend");
        ending.allEventSteps[3].eventStrings.Add("endingsequencepost");
        _spells.allResponses.Add(new SpellManager.CryptMasterResponses { groupName = "farewell", allowRepeats = true, allFollowUpSpeaches = { ending } });
    }

    // A Cryptmaster script, registered with the Cryptmaster; its visuals fade and scale in at the given speed.
    static CryptmasterScript Script(CryptMaster _cm, string _name, float _speed = 1f)
    {
        CryptmasterScript script = (CryptmasterScript)Prefab(_name, typeof(CryptmasterScript)).GetComponent(typeof(CryptmasterScript));
        script.fadeInSpeed = _speed;
        script.scaleSpeed = _speed;
        _cm.allCryptScripts.Add(script);
        return script;
    }

    // A talk step: runs its events and plays its clip, then goes on to the next step, or ends the script when there is none.
    static CryptmasterScript.EventStep Talk(string _name, string _clip, string _next, params string[] _events)
    {
        return new CryptmasterScript.EventStep { stepName = _name, isTalking = true, clipName = _clip, nextStep = _next, advanceOnAudioEnd = _next != "", closeOnAudioEnd = _next == "", eventStrings = _events.ToList() };
    }
}
