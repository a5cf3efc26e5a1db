// The main scene's minigames: the card table, the tumbler lock and the rap battle, with the crypt tiles whose Cryptmaster scripts start them, a climb begun and ended by tile events, a bug wall, Marco Polo's hiding game and a fishing pond.
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public static partial class Scenes
{
    // The crypt grows east of its event tile E: '.' a passage, 'K' the card table, 'T' a tumbler lock, 'R' the rap battle (each a Cryptmaster
    // script on entering), 'U' the climb's start and 'V' its end (tile events). Walls block, so of the level builder's tiles the new ones open
    // the event tile's east side and the start's west side.
    //   "   R  "  (y = 3)
    //   "   .UV"  (y = 2)
    //   " E..K"  (y = 1)
    //   "BS T "  (y = 0)   'B' (west of the start): the bug wall
    //   "F    "  (y = -1)  'F' (south of the bug tile, whose south side opens): the shore, with the pond 'P' south of it at (0,-2)
    static partial void BuildMinigames(GameManager _gm)
    {
        CryptMaster cm = _gm.myCryptmasterPrefab.GetComponent<CryptMaster>();
        MiniGameManager mini = _gm.GetComponentInChildren<MiniGameManager>();
        // Find returns null if no level is named "crypt", and the next line then throws.
        LevelFile level = cm.allLoadableLevels.Find(_l => _l.levelName == "crypt");
        // Opens the event tile's east side onto the new passage.
        level.allLevelNodes.Find(_n => _n.xPos == 1 && _n.yPos == 1).rightWall = null;
        // Room's sides go north, south, west, east, as the map bears out: this passage keeps its
        // north and south walls.
        Room(level, 2, 1, "wall", "wall", null, null);
        Room(level, 3, 1, null, null, null, null);
        // The tumbler tile opens only north, onto (3,1).
        TileScript(Room(level, 3, 0, null, "wall", "wall", "wall"), "tumblerlock");
        // The card table opens only to the west.
        LevelNode cards = Room(level, 4, 1, "wall", "wall", null, "wall");
        cards.eventStrings.Add("cardcompetitionoff");
        TileScript(cards, "cardgame");
        // BuildCards looks up the "cryptmaster01" face rig, so that rig must already be in
        // allFaceRigs; BuildTumbler adds "lock01" after it.
        BuildCards(_gm, cm, mini);
        BuildTumbler(cm);
        // (3,2) links the card passage, the rap tile to the north and the climb to the east; only
        // its west side is walled.
        Room(level, 3, 2, null, null, "wall", null);
        Room(level, 4, 2, "wall", "wall", null, null).eventStrings.Add("startclimbing");
        Room(level, 5, 2, "wall", "wall", null, "wall").eventStrings.Add("endclimbing");
        TileScript(Room(level, 3, 3, "wall", null, "wall", "wall"), "rapbattle");
        BuildRap(_gm, cm, mini);
        BuildBugs(_gm, cm, level);
        BuildFishing(_gm, cm, mini, level);
        // Must run last: it adds an event to every node and lights nodes by their scripts and the
        // pond's name, so every room must exist first.
        BuildMarcoPolo(_gm, cm, mini, level);
    }

    // FISHING: the pond 'P' (0,-2) is a room the party cannot enter, without walls, whose water is a trigger tagged "Water"; the level allows
    // fishing, so a trout spawns in it (the world's fish supply allows three). Entering the shore 'F' gives the rod and shows the inventory.
    // Facing the pond, typing the trout's name casts the floater (bodies here slow by their drag, there is no gravity: it stops over the
    // pond); the trout swims to it and bites; pulling lands it, an ingredient, and one of its letters.
    static void BuildFishing(GameManager _gm, CryptMaster _cm, MiniGameManager _mini, LevelFile _level)
    {
        _level.allowsFishing = true;
        _gm.GetComponentInChildren<WorldManager>().maxFishSpawns = 3;
        LevelNode shore = Room(_level, 0, -1, null, null, "wall", "wall");
        shore.eventStrings.Add("enablefishingrod");
        shore.eventStrings.Add("showinventory/true");
        LevelNode pondNode = Room(_level, 0, -2, null, null, null, null);
        pondNode.overrideMapName = "pond";
        // alwaysBlockPlayer is what keeps the party off the pond tile.
        MapPiece pond = (MapPiece)Prefab("pond", typeof(MapPiece)).GetComponent(typeof(MapPiece));
        pond.alwaysBlockPlayer = true;
        pond.allFishNodes.Add(Child(pond.gameObject, "fishNode", typeof(Transform)).gameObject);
        pond.myWater = (Water)Child(pond.gameObject, "WATER", typeof(Water));
        // The tag and a trigger box of 10 by 20 by 10 units around the water object make it the
        // pond's water.
        pond.myWater.tag = "Water";
        BoxCollider water = pond.myWater.gameObject.AddComponent<BoxCollider>();
        water.size = new Vector3(10f, 20f, 10f);
        water.isTrigger = true;
        // The returned array replaces the field.
        _cm.allMapPiecePrefabs = Appended(_cm.allMapPiecePrefabs, pond.gameObject);
        FishController trout = (FishController)Prefab("trout", typeof(FishController)).GetComponent(typeof(FishController));
        // Kept equal to the ingredient's detection name below, "trout".
        trout.myName = trout.myDetectionName = "trout";
        trout.myMesh = Child(trout.gameObject, "MESH", typeof(Transform)).gameObject;
        trout.mouthMount = Child(trout.myMesh, "MOUTH", typeof(Transform)).gameObject;
        trout.myRigid = trout.gameObject.AddComponent<Rigidbody>();
        // With no gravity, drag alone brings it to rest.
        trout.myRigid.drag = 3f;
        trout.speed = 0.03f;
        trout.fleeDistance = 16f;
        trout.eatSpeed = 1;
        _cm.allFishControllers.Add(trout);
        _gm.GetComponentInChildren<Inventory>().ReturnInventoryScroll("ingredients").allCollectableItems.Add(new Inventory.CollectableItem { collectableDetectionName = "trout", collectableDisplayName = "Trout", CollectablePrefabName = "ingredient01" });
        FishingDetector floater = (FishingDetector)Child(_mini.gameObject, "FLOATER", typeof(FishingDetector));
        // Drag 2 brings a cast floater to rest over the pond; it stays hidden until cast.
        floater.gameObject.AddComponent<Rigidbody>().drag = 2f;
        floater.gameObject.AddComponent<SphereCollider>();
        floater.gameObject.SetActive(false);
        _mini.fishingFloater = floater.gameObject;
        _mini.castForce = 30f;
        _mini.fishingSpeed = 0.02f;
    }

    // MARCO POLO: the level hides its target in one of its rooms, drawn while it builds (a test seeds Random); entering any room asks whether
    // it is there: a miss pings the polo sound (its pool's one clip), louder the nearer; a hit runs the win script. Polo never hides in a lit
    // room (a landmark on the minimap): the pond, which the party cannot enter, and the rooms whose own Cryptmaster script would block his.
    static void BuildMarcoPolo(GameManager _gm, CryptMaster _cm, MiniGameManager _mini, LevelFile _level)
    {
        // The same clip name in the English and Spanish lists, so either language finds the polo
        // ping.
        _gm.saveManagerPrefab.GetComponent<SaveManager>().engSpeachAudio.Add(new AudioClip { name = "polopool01", length = 1f });
        _gm.saveManagerPrefab.GetComponent<SaveManager>().spaSpeachAudio.Add(new AudioClip { name = "polopool01", length = 1f });
        foreach (LevelNode node in _level.allLevelNodes)
        {
            node.eventStrings.Add("marcopolo");
            // A node is lit if it has its own script or is the pond, and Polo never hides in a lit
            // node.
            node.doesHaveLight = node.startCryptScriptsEditorNames.Count > 0 || node.overrideMapName == "pond";
        }
        CryptmasterScript script = Script(_cm, "marcopolowin", 0f);
        script.allEventSteps.Add(Talk("found", "cmfound01", "", "print/POLO IS FOUND"));
        _mini.marcoPoloWinScript = script;
    }

    // BUGS: the tile west of the start, 'B' at (0,0), has a bug wall to its west whose one node always spawns a beetle (the level allows bugs;
    // whether a bug wall bears food at all is a 1 in 5 draw, so a test seeds Random). Entering the tile gives the bug catcher; typing the
    // beetle's name eats it: an ingredient, and a food creature killed drops soul orbs.
    static void BuildBugs(GameManager _gm, CryptMaster _cm, LevelFile _level)
    {
        _level.allowsBugs = true;
        // Opens the start's west side onto the bug tile.
        _level.startNode.leftWall = null;
        LevelNode bugs = Room(_level, 0, 0, "wall", null, "bugwall", null);
        bugs.eventStrings.Add("enablebugcatcher");
        bugs.eventStrings.Add("showinventory/true");
        bugs.eventStrings.Add("showsoulstone/true");
        _gm.GetComponentInChildren<WorldManager>().maxFoodSpawns = 3;
        MapWall wall = (MapWall)Prefab("bugwall", typeof(MapWall)).GetComponent(typeof(MapWall));
        // Every node spawns food whenever the wall's 1 in 5 draw lets it bear food at all.
        wall.foodSpawnChance = 100;
        wall.myBugContainer = (BugCollectionContainer)Child(wall.gameObject, "BUGS", typeof(BugCollectionContainer));
        wall.myBugContainer.backingObject = wall.myBugContainer.gameObject;
        wall.myBugContainer.allWallNodes.Add(new BugCollectionContainer.WallTextNodes { nodePosition = Child(wall.myBugContainer.gameObject, "NODE", typeof(Transform)).gameObject });
        _cm.allWallPrefabs = Appended(_cm.allWallPrefabs, wall.gameObject);
        FoodObject beetle = (FoodObject)Prefab("beetle", typeof(FoodObject)).GetComponent(typeof(FoodObject));
        // Both names are "beetle", matching the ingredient's detection name below.
        beetle.foodName = beetle.foodDetectionName = "beetle";
        beetle.myRigid = beetle.gameObject.AddComponent<Rigidbody>();
        // Replaces the food list, so the beetle is the only food.
        _cm.allFoodObjects = new[] { beetle.gameObject };
        _gm.GetComponentInChildren<WorldManager>().foodDestroyEffect = Prefab("BUGDEATH", typeof(ParticleSystem));
        _gm.GetComponentInChildren<Inventory>().ReturnInventoryScroll("ingredients").allCollectableItems.Add(new Inventory.CollectableItem { collectableDetectionName = "beetle", collectableDisplayName = "Beetle", CollectablePrefabName = "ingredient01" });
        OrbSpirit orb = (OrbSpirit)Prefab("ORBSPIRIT", typeof(OrbSpirit)).GetComponent(typeof(OrbSpirit));
        orb.myRigid = orb.gameObject.AddComponent<Rigidbody>();
        _gm.orbSpiritPrefab = orb.gameObject;
    }

    // RAP: the Cryptmaster raps one line (BONE, STONE, ...) and asks for its last word; "groan" is judged a rhyme and, confirmed
    // with "yes" ([POOL]/yespool), wins and saves the rhyme's sung clip as the rap's word; "bone" fails and the line is asked again. Its pools
    // are lines of Language_ENG.txt.
    static void BuildRap(GameManager _gm, CryptMaster _cm, MiniGameManager _mini)
    {
        SaveManager save = _gm.saveManagerPrefab.GetComponent<SaveManager>();
        // English clips only; this rapper is the English one.
        foreach (string clip in new[] { "cmrapstart01", "cmrapline01", "cmrapend01", "cmrapguess01", "cmrapgood01", "cmrapsure01", "cmrapfail01", "cmrapagain01", "cmrapgroan01" })
        {
            save.engSpeachAudio.Add(new AudioClip { name = clip, length = 1f });
        }
        CryptmasterScript script = Script(_cm, "rapbattle", 0f);
        script.currentRig = "cryptmaster01";
        script.doesSpawnCryptMaster = true;
        // Must match a stepName below: a win goes to "rapped".
        script.progressSucessStep = "rapped";
        script.allEventSteps.Add(new CryptmasterScript.EventStep { stepName = "rap", showRapBattle = true });
        script.allEventSteps.Add(Talk("rapped", "cmrapped01", "", "print/THE CRYPTMASTER BOWS"));
        // One line: start word bone, middle stone, end alone; the player supplies the rhyme.
        MiniGameManager.RapList line = new MiniGameManager.RapList { clipNameStart = "cmrapline01", clipNameStartFinal = "bone", clipNameEndPool = "rapEndPool", nullClipName = "cmrapagain01", rapEndGuessClip = "cmrapguess01", startRhymeWord = "bone", middleRhymeWord = "stone", endRhymeWord = "alone", rapLineLength = 1 };
        line.allRhymingWords.Add(new MiniGameManager.RhymingWord { followUpClip = "cmrapgood01", finalClip = "cmrapgroan01", rhymeWords = { new MiniGameManager.RhymingWordStat { rhymeWord = "groan" } } });
        line.allRhymingWords.Add(new MiniGameManager.RhymingWord { followUpClip = "rapFailPool", doesFail = true, rhymeWords = { new MiniGameManager.RhymingWordStat { rhymeWord = "bone" } } });
        _mini.allRappers.Add(new MiniGameManager.Rapper { rapperName = "cryptmaster01_eng", rapperSaveName = "cryptrapper", startRappingClip = "cmrapstart01", confirmRhymeClipName = "cmrapsure01", nullClip = "rapRepeatPool", repeatClip = "rapRepeatPool", prefixClip = "rapRepeatPool", continueClip = "rapRepeatPool", tooLongClip = "rapFailPool", finalEndClip = "rapEndPool", CoreBPM = 0.5f, allBeats = { "battle01" }, unknownWordClipName = { "cmrapagain01" }, allRapList = { line } });
    }

    // TUMBLER: a lock (a face rig that is no character) of four tumblers with four letters each; the word and letters are the language file's [TUMBLER] line.
    static void BuildTumbler(CryptMaster _cm)
    {
        CryptmasterScript script = Script(_cm, "tumblerlock", 0f);
        script.currentRig = "lock01";
        script.doesSpawnCryptMaster = true;
        script.tumblerRef = "cryptlock";
        // The success and fail step names match the two Talk steps below.
        script.progressSucessStep = "opened";
        script.progressFailStep = "jammed";
        script.allEventSteps.Add(new CryptmasterScript.EventStep { stepName = "lock", showTumblerGame = true });
        script.allEventSteps.Add(Talk("opened", "cmopened01", "", "print/THE LOCK OPENS"));
        script.allEventSteps.Add(Talk("jammed", "cmjammed01", "", "print/THE LOCK HOLDS"));
        FaceRig rig = (FaceRig)Prefab("lock01", typeof(FaceRig)).GetComponent(typeof(FaceRig));
        rig.rigName = "lock01";
        rig.voiceProfile = "cryptmaster";
        rig.doesSupportTumbling = true;
        Bones(rig);
        // Four tumblers, TUMBLER0 to TUMBLER3, each with four letter texts: 16 texts in all.
        for (int i = 0; i < 4; i++)
        {
            Tumbler tumbler = (Tumbler)Child(rig.gameObject, "TUMBLER" + i, typeof(Tumbler));
            for (int q = 0; q < 4; q++)
            {
                tumbler.allText.Add(CardText(tumbler.gameObject, "tumbler" + i, 1f));
            }
            rig.allTumblers.Add(tumbler);
        }
        _cm.allFaceRigs.Add(rig);
    }

    // CARDS: four monsters spelled from four letters, one opponent (the crypt's own face rig) and the two soul counters.
    static void BuildCards(GameManager _gm, CryptMaster _cm, MiniGameManager _mini)
    {
        CryptmasterScript script = Script(_cm, "cardgame", 0f);
        script.doesSpawnCryptMaster = true;
        // The won and lost step names match the two Talk steps below.
        script.cardsSucessStep = "won";
        script.cardsFailStep = "lost";
        script.allEventSteps.Add(new CryptmasterScript.EventStep { stepName = "deal", showCardGame = true });
        script.allEventSteps.Add(Talk("won", "cmwon01", "", "print/THE CARDS ARE YOURS"));
        script.allEventSteps.Add(Talk("lost", "cmlost01", "", "print/THE CARDS ARE MINE"));
        // Three more monsters after the inventory's two cards; the starting save's hand ([CARDSHAND] in Language_Gameplay) holds four, one for each place on the table.
        foreach (string[] monster in new[] { new[] { "tab", "1", "damage/2" }, new[] { "art", "1", "heal/2" }, new[] { "tar", "2", "damage/1" } })
        {
            // Each row is name, base damage, end effect: "tab" hits for 1 and ends with damage/2.
            _mini.allMonsterCards.Add(new MiniGameManager.MonsterCards { detectionName = monster[0], baseDamage = int.Parse(monster[1]), endEffectType = monster[2] });
        }
        // The opponent (also the rapper): the crypt's face rig, its head a text; rigs hang from the Cryptmaster's head, shown and scaled up
        // while a script has the Cryptmaster spawned.
        _cm.myHeadMesh = Child(_cm.gameObject, "HEADMESH", typeof(Transform)).gameObject;
        _cm.laughingBone = Child(_cm.myHeadMesh, "LAUGHINGBONE", typeof(Transform)).gameObject;
        FaceRig face = _cm.allFaceRigs.Find(_r => _r.rigName == "cryptmaster01");
        CardText(face.gameObject, "cryptmasterHead", 1f).text = "THE CRYPTMASTER";
        // The opponent's cards rat, tab, art and tar use only the letters A, B, R and T below.
        _mini.allCardPlayers.Add(new MiniGameManager.CardPlayer { cardPlayerName = "cryptmaster", rigName = "cryptmaster01", allCardNames = { "rat", "tab", "art", "tar" }, skillChance = 100, secondLetterChance = 0 });
        _mini.tempCardStrings = new List<string> { "A", "B", "R", "T" };
        _mini.defaultCardHealth = 10;
        _mini.allCardEndStings = new List<string> { "cardsWon", "cardsWonCompetition", "cardsLost" };
        _gm.myAudioManagerPrefab.GetComponent<AudioManager>().allCardGameBattle.Add("cards01");
        _mini.cardContainer = new GameObject("CARDS");
        // Hidden until a card game shows it.
        _mini.cardContainer.SetActive(false);
        _mini.cardHandNode = Child(_mini.cardContainer, "HAND", typeof(Transform)).gameObject;
        _mini.cardTableNode = Child(_mini.cardContainer, "TABLE", typeof(Transform)).gameObject;
        _mini.playerManaCards = Souls(_mini.cardContainer, "PLAYERCARDS");
        _mini.enemyManaCards = Souls(_mini.cardContainer, "ENEMYCARDS");
        // Cards are small in the world (a few hundredths of a unit): their texts are scaled up to be read.
        CollectableCard letter = (CollectableCard)Prefab("LETTERCARD", typeof(CollectableCard)).GetComponent(typeof(CollectableCard));
        letter.cardText = CardText(letter.gameObject, "handCard", 40f);
        _mini.cardGamePrefab = letter.gameObject;
        CollectableCard monsterCard = (CollectableCard)Prefab("MONSTERCARD", typeof(CollectableCard)).GetComponent(typeof(CollectableCard));
        monsterCard.attackText = CardText(monsterCard.gameObject, "cardAttack", 20f);
        monsterCard.monsterNameNode = Child(monsterCard.gameObject, "NAME", typeof(Transform)).gameObject;
        monsterCard.monsterNameNode.transform.localScale = Vector3.one * 20f;
        _mini.tileTablePrefab = monsterCard.gameObject;
        _mini.monsterCardTextPrefab = Prefab("monsterLetter", typeof(TextMeshPro));
        // Layer 5 is Unity's built-in UI layer, where CardText also puts every text.
        _mini.monsterCardTextPrefab.layer = 5;
        CardDamagePopup popup = (CardDamagePopup)Prefab("CARDDAMAGE", typeof(CardDamagePopup)).GetComponent(typeof(CardDamagePopup));
        popup.myText = CardText(popup.gameObject, "cardDamage", 15f);
        _mini.cardDamagePopupPrefab = popup.gameObject;
    }

    /// <summary>
    /// Makes a named TextMeshPro child on the UI layer, scaled evenly by _scale.
    /// </summary>
    static TextMeshPro CardText(GameObject _parent, string _name, float _scale)
    {
        TextMeshPro text = (TextMeshPro)Child(_parent, _name, typeof(TextMeshPro));
        text.gameObject.layer = 5;
        text.transform.localScale = Vector3.one * _scale;
        return text;
    }

    // The tile's Cryptmaster script, with its flags (a plain tile runs it on entering).
    static void TileScript(LevelNode _node, string _script)
    {
        _node.startCryptScriptsEditorNames.Add(_script);
        // Added with the script name so both lists stay the same length and pair by index.
        _node.allCryptScriptFlags.Add(new LevelNode.saveFlags { allFlags = { "int-null/0/none", "int-null/0/none" } });
    }
}
