/*
 * Drives the game through typed tokens to check combat and the skills that act in the world. Each
 * class's constructor runs 900 frames and finds the GameManager. Tests then walk the party with
 * arrow tokens, learn or cast skills by typing a name and "<enter>", and read the log (allLog),
 * the screen text and the manager's fields. Skills follow the SKILLS table in Scenes.Typing: smite
 * takes two letters off an enemy, and a cast's event prints "NAME CASTS SKILL". Fights run in mode
 * 1, where the hourglass counter grows during waits, or mode 2, where typed keys advance it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Combat with the crypt's skeleton ("bones" at (1,4), behind the door): meeting it, its turns, hurting and killing it, the loot, a game over.
public class CombatTests : GameTest
{
    readonly GameManager myGame;

    /// <summary>
    /// xUnit builds a new instance for every test, so this wait and lookup happen before each one.
    /// </summary>
    public CombatTests()
    {
        GameStart.Frames(900);
        myGame = Object.FindObjectOfType<GameManager>();
    }

    // Starts a real-time (1) or turn-based (2) game, learns the skills asked (GRIM's "smite", GELDA's "ward") and walks over the lever's
    // save point and through the door to the skeleton: it fights on the tile south of it or on its own.
    void WalkToTheSkeleton(int _mode, params string[] _skills)
    {
        StartGame(_mode);
        foreach (string skill in _skills) Type(skill, "<enter>", "<wait 300>");
        Type("<up>", "<wait 120>", "<up>", "<wait 120>", "<left>", "<wait 60>", "<up>", "<wait 120>", "<right>", "<wait 60>", "<right>", "<wait 60>");
        Type("<up>", "<wait 120>", "<left>", "<wait 60>", "<up>", "<wait 120>", "<up>", "<wait 120>");
    }

    [Fact]
    public void MeetingTheSkeletonStartsCombatWithItsNameMusicAndHourglass()
    {
        WalkToTheSkeleton(1);
        Assert.Equal("skeleton(Clone)", myGame.currentlyLoadedEnemy.name);
        Assert.Contains("enemyName: B|enemyName: O|enemyName: N|enemyName: E|enemyName: S", Screen());
        Assert.Contains("enemyDamage: 2", Screen());
        Assert.Equal("battle01", myGame.myAudioManager.allOrchestralMusic[2].clip.name);
        Assert.True(myGame.myCombatManager.isHourglassActive);
        // The counter is read before a 60-token wait. In real-time mode it must grow by 10 to 20
        // over that wait, with no input at all.
        float counter = myGame.myCombatManager.battleCounter;
        Type("<wait 60>");
        Assert.InRange(myGame.myCombatManager.battleCounter - counter, 10f, 20f);
    }

    [Fact]
    public void WhenTheHourglassFillsTheSkeletonHitsAMembersName()
    {
        WalkToTheSkeleton(1);
        CharacterHUD target = myGame.myCombatManager.enemyTargetPlayer;
        int health = target.nameHP;
        // After the hit, the target's nameHP drops by 2 and its HUD keeps only its first nameHP
        // letters. For example, a four-letter name at 4 HP would show its first two letters.
        Type("<wait 600>");
        Assert.Contains("hitting" + target.myBaseName, allLog);
        Assert.Equal(health - 2, target.nameHP);
        Assert.Equal(target.myBaseName.Substring(0, health - 2), string.Concat(GameStart.Screen().Where(_l => _l.StartsWith(target.myBaseName + ": ")).Select(_l => _l.Last())));
    }

    [Fact]
    public void ACastSkillKnocksLettersOffTheEnemysNameUnlessItsShieldBlocksALetter()
    {
        // Learning ward gives member 2 a skill containing a W while the skeleton's shield blocks W
        // letters. Typing ward must then start no cast and leave all five letters.
        WalkToTheSkeleton(1, "smite", "ward");
        Assert.Contains("ward", myGame.allCharacterUI[2].allCurrentSpellNames);
        Assert.Contains("enemySpecial: ITS SHIELD BLOCKS ANY  ' W '  LETTERS!", Screen());
        allLog.Clear();
        Type("ward", "<enter>", "<wait 60>");
        Assert.DoesNotContain("attempting to cast ward", allLog);
        Assert.Equal(5, myGame.allEnemyLettersActive.Count);
        // smite is allSpells[0], with enemyDamage 2, so the five letters drop to three and E is
        // gone.
        Type("smite", "<enter>", "<wait 60>");
        Assert.Contains("GRIM CASTS SMITE", allLog);
        Assert.Equal(3, myGame.allEnemyLettersActive.Count);
        Assert.Contains("enemyName: B|enemyName: O|enemyName: N", Screen());
        Assert.DoesNotContain("enemyName: E", Screen());
    }

    [Fact]
    public void KillingTheSkeletonDropsItsLettersAndACardAndThePickedLetterIsLooted()
    {
        // In the turn-based fight, three smites take the five letters to 3, then 1, then none. The
        // third smite kills the skeleton, and no enemy turn is logged at any point.
        WalkToTheSkeleton(2, "smite");
        Type("smite", "<enter>", "<wait 60>", "smite", "<enter>", "<wait 60>", "smite", "<enter>", "<wait 200>");
        Assert.DoesNotContain("processing enemy battle turn", allLog);
        Assert.Null(myGame.currentlyLoadedEnemy);
        Assert.True(myGame.allEnemies[0].isDead);
        // The kill is stored as an external flag named by the level and the skeleton's tile, (1,4)
        // in the crypt.
        Assert.Contains(myGame.mySaveManager.allExternalFlags, _f => _f.storedName == "enemy-crypt-1-4");
        Assert.True(myGame.isLooting);
        Assert.Contains("lootPromptText: BONES has Dropped...", Screen());
        Assert.Contains("letter: B|letter: O|letter: N|letter: E|letter: S", Screen());
        Assert.Contains("collectionText: TAB Card Collected!", Screen());
        Assert.Contains(myGame.mySaveManager.savedCardLookup, _c => _c.collectableDetectionName == "tab" && _c.hasCollected);
        // Souls are read before taking the loot. One step right from B selects O, and confirming
        // must add 5 souls and reveal an O in a member's first skill.
        int souls = myGame.myManaContainer.myCount;
        Type("<right>", "<wait 30>", "<enter>", "<wait 300>");
        Assert.False(myGame.isLooting);
        Assert.DoesNotContain("lootPromptText", Screen());
        Assert.Equal(souls + 5, myGame.myManaContainer.myCount);
        Assert.Contains(myGame.allCharacterUI.SelectMany(_c => _c.allSpellContainers[0].allSpellLetters), _l => _l.myBaseText == "o" && _l.hasRevealed);
    }

    [Fact]
    public void LearningASkillThatGainsALetterLetsTheMemberPickOneForHisName()
    {
        StartGame();
        // glow is MORDRED's first skill, which Scenes.Typing marks as a level break. Learning it
        // opens the letter choice.
        Type("glow", "<enter>", "<wait 300>");
        Assert.True(myGame.isLevelingUp);
        Assert.Contains("lootPromptText: MORDRED has Leveled Up!  Select a New Letter!", Screen());
        Assert.Contains("letter: A|letter: B|letter: C", Screen());
        // Two steps right and Enter pick the letter. The expected pick is P, which makes the name
        // eight letters long with nameHP 8, and the HUD rows end in D then P.
        Type("<right>", "<wait 30>", "<right>", "<wait 30>", "<enter>", "<wait 300>");
        Assert.False(myGame.isLevelingUp);
        Assert.DoesNotContain("lootPromptText", Screen());
        CharacterHUD mordred = myGame.allCharacterUI[3];
        Assert.Equal(("mordredp", 8), (mordred.myName.ToLower(), mordred.nameHP));
        Assert.Contains("MORDRED: D|MORDRED: P", Screen());
    }

    [Fact]
    public void AllDeadIsAGameOverAndThePartyWakesAtTheSavePointWithFullHealth()
    {
        // Mode 2 starts the counter at 0, and each typed key adds turnBasedAdder, so four x's give
        // 4 × turnBasedAdder.
        WalkToTheSkeleton(2);
        Assert.Equal(0f, myGame.myCombatManager.battleCounter);
        Type("xxxx");
        Assert.Equal(4 * myGame.myCombatManager.turnBasedAdder, myGame.myCombatManager.battleCounter, 0.01f);
        int mostDead = 0;
        // Up to 15 rounds of seventeen x's and Enter run the fight until the game over is logged.
        // mostDead keeps the highest number of members seen dead at 0 HP at once, and it must
        // reach three.
        for (int i = 0; i < 15 && !allLog.Contains("EVERYONE IS DEAD, GAMEOVER"); i++)
        {
            Type("xxxxxxxxxxxxxxxxx", "<enter>", "<wait 100>");
            mostDead = System.Math.Max(mostDead, myGame.allCharacterUI.Count(_c => _c.isDead && _c.nameHP == 0));
        }
        Assert.True(mostDead >= 3);
        // The fallen message must come after the game over. The party then wakes at the save
        // point, (1, 20) facing west, with every nameHP equal to its name's length and no enemy on
        // screen.
        Type("<wait 600>");
        Assert.Contains("THE PARTY HAS FALLEN", allLog);
        Assert.True(allLog.IndexOf("EVERYONE IS DEAD, GAMEOVER") < allLog.IndexOf("THE PARTY HAS FALLEN"));
        Assert.Contains("SPAWNING WITH SAVE POINT!", allLog);
        Assert.Contains("view: (1, 20) facing W", Screen());
        Assert.All(myGame.allCharacterUI, _c => Assert.Equal(_c.myName.Length, _c.nameHP));
        Assert.Contains("GRIM: G|GRIM: R|GRIM: I|GRIM: M", Screen());
        Assert.DoesNotContain("enemyName", Screen());
    }
}

// The tomb's special enemies, reached by the warp to the tomb and the corridor east of its start: the lich, a boss behind a murder word,
// at its end, and a swarm north of its first tile.
public class TombEnemyTests : GameTest
{
    readonly GameManager myGame;

    public TombEnemyTests()
    {
        GameStart.Frames(900);
        myGame = Object.FindObjectOfType<GameManager>();
        // Each test begins in the tomb's corridor. smite is learned, WalkToTheReveal is followed
        // by typing the location name tomb, and the later moves lead east of the tomb's start.
        StartGame();
        Type("smite", "<enter>", "<wait 300>");
        WalkToTheReveal();
        Type("tomb", "<enter>", "<wait 60>", "<up>", "<wait 300>");
        Type("<right>", "<wait 60>", "<up>", "<wait 120>");
    }

    [Fact]
    public void ACastSkillRevealsTheBosssMurderWordAndTypingTheWordKillsIt()
    {
        // One more step north meets the lich. Before any cast, its murder word mute shows no
        // letters, and no enemy name is shown.
        Type("<up>", "<wait 120>");
        Assert.Equal("lich(Clone)", myGame.currentlyLoadedEnemy.name);
        Assert.Equal("mute", myGame.currentMurderWord);
        Assert.DoesNotContain("skillLetter", Screen());
        Assert.DoesNotContain("enemyName", Screen());
        // The dim letters are those that mute shares with smite (M, T, E). U is not in smite, so
        // it stays hidden, and the cast alone doesn't kill the lich.
        Type("smite", "<enter>", "<wait 60>");
        Assert.Contains("GRIM CASTS SMITE", allLog);
        Assert.Contains("skillLetter: M (dim)|skillLetter: T (dim)|skillLetter: E (dim)", Screen());
        Assert.DoesNotContain("skillLetter: U", Screen());
        Assert.False(myGame.currentlyLoadedEnemy.isDead);
        Type("mute", "<enter>", "<wait 200>");
        Assert.Contains("Boss Murder sucess!mute", allLog);
        Assert.Null(myGame.currentlyLoadedEnemy);
        Assert.True(myGame.isLooting);
        Assert.Contains("lootPromptText: LICH has Dropped...", Screen());
    }

    [Fact]
    public void TheSwarmsLettersFlyAroundItAndTypingTheirNameKillsIt()
    {
        Type("<left>", "<wait 60>", "<up>", "<wait 180>");
        Assert.Equal("swarm(Clone)", myGame.currentlyLoadedEnemy.name);
        Assert.Equal("gnats", myGame.currentPassiveMurderWord);
        Assert.Equal("GNATS", string.Concat(myGame.currentlyLoadedEnemy.allSwarmObjects.Select(_s => _s.myChar)));
        Assert.Contains("swarmLetter: G|swarmLetter: N|swarmLetter: A|swarmLetter: T|swarmLetter: S", Screen());
        // The pattern accepts the five letters in any order, because the special text shows them
        // jumbled.
        Assert.Matches("enemySpecial: THE SWARM IS ' [GNATS ]+ ' IN A JUMBLE", Screen());
        Type("gnats", "<enter>", "<wait 200>");
        Assert.Contains("Boss Murder sucess!gnats", allLog);
        Assert.Null(myGame.currentlyLoadedEnemy);
        Assert.Contains("lootPromptText: SWARM has Dropped...", Screen());
        Assert.DoesNotContain("swarmLetter", Screen());
    }

    [Fact]
    public void TheCrabClicksItsWordLetterByLetterAndTypingTheWordSolvesIt()
    {
        CrabLanguage crab = myGame.allEnemies.Find(_e => _e.myCrabLanguage).myCrabLanguage;
        Assert.Equal("claw", crab.myWord);
        // A 0 clicks on the right (pan 1), a 1 on the left (pan 0); each letter ends with the return click in the middle (pan 0.5).
        string heard = "";
        // Over 2400 frames the pan is sampled once per frame. A symbol is added only when it
        // differs from the last one, so a click held for many frames counts once, and the expected
        // run must appear somewhere in the result.
        for (int i = 0; i < 2400; i++)
        {
            GameStart.Frames(1);
            string sound = crab.myAudioSource.panStereo == 1f ? "0" : crab.myAudioSource.panStereo == 0f ? "1" : "/";
            if (!heard.EndsWith(sound)) heard += sound;
        }
        Assert.Contains("/010/10/0/101/010/", heard);
        Type("claw", "<enter>", "<wait 60>");
        Assert.Contains("THE CRAB FALLS SILENT", allLog);
        Assert.True(crab.hasSolved);
    }
}

// Skills that act in the world and the chest monster, around the crypt's tile north of the lever: it grants the party's second skill level
// (GRIM's "zap", JOAN's "corgi" and GELDA's "trap" are their third skills) and its chest springs a chest monster when opened.
public class WorldSkillTests : GameTest
{
    readonly GameManager myGame;

    public WorldSkillTests()
    {
        // Each test begins on the tile north of the lever, reached by this fixed route, with no
        // skill learned yet.
        GameStart.Frames(900);
        myGame = Object.FindObjectOfType<GameManager>();
        StartGame();
        Type("<up>", "<wait 120>", "<up>", "<wait 120>", "<left>", "<wait 60>");
        Type("<up>", "<wait 120>", "<right>", "<wait 60>", "<up>", "<wait 120>");
    }

    // Learns the member's three skills on the level-granting tile, then steps back to the lever and east to the tile two south of the
    // skeleton, facing it.
    void LearnAndFaceTheSkeleton(params string[] _skills)
    {
        foreach (string skill in _skills) Type(skill, "<enter>", "<wait 300>");
        Type("<down>", "<wait 120>", "<right>", "<wait 60>", "<up>", "<wait 120>", "<left>", "<wait 60>");
    }

    [Fact]
    public void AThrownSkillFliesAlongTheViewAndItsHitStartsTheFight()
    {
        LearnAndFaceTheSkeleton("smite", "cleave", "zap");
        Assert.Contains("zap", myGame.allCharacterUI[0].allCurrentSpellNames);
        Assert.Null(myGame.currentlyLoadedEnemy);
        float start = myGame.myCameraObj.transform.position.z;
        // After a short wait, the newest thrown object is the bolt. It must not be aimed at a
        // fought enemy yet, must have moved 5 to 100 units in z from the camera's start, and its
        // raycast must have found the skeleton.
        Type("zap", "<enter>", "<wait 5>");
        Thrown bolt = myGame.allThrown[myGame.allThrown.Count - 1];
        Assert.False(bolt.isTargettingEnemy);
        Assert.InRange(bolt.transform.position.z - start, 5f, 100f);
        Assert.Contains("confirmed raycast on enemy!", allLog);
        // Once the bolt lands, the fight begins. Assert.False(bolt) relies on UnityEngine.Object's
        // bool test, which is false for a destroyed object.
        Type("<wait 60>");
        Assert.Equal("skeleton(Clone)", myGame.currentlyLoadedEnemy.name);
        Assert.False(bolt);
        Assert.Contains("enemyName: B|enemyName: O|enemyName: N|enemyName: E|enemyName: S", Screen());
    }

    [Fact]
    public void ALaidTrapCatchesTheEnemyItReachesAndHurtsIt()
    {
        LearnAndFaceTheSkeleton("ward", "bulwark", "trap");
        Assert.Null(myGame.currentlyLoadedEnemy);
        // Seeding Unity's random generator with 1 makes the trap's random accuracy the same on
        // every run. The inaccurate trapping and the one-letter loss (five letters to four) then
        // repeat each time.
        Random.InitState(1);
        Type("trap", "<enter>", "<wait 120>");
        Assert.Contains("SPAWNING TRAP: beartrap01", allLog);
        Assert.Contains("trapping inaccurately", allLog);
        Assert.Equal("skeleton(Clone)", myGame.currentlyLoadedEnemy.name);
        Assert.True(myGame.allTraps[myGame.allTraps.Count - 1].hasActivated);
        Assert.Equal(4, myGame.allEnemyLettersActive.Count);
    }

    [Fact]
    public void TheSummonedCorgiJoinsThePartyFollowsItCatchesTheFoughtEnemyAndIsThereAtTheNextStart()
    {
        Type("mend", "<enter>", "<wait 300>", "cure", "<enter>", "<wait 300>", "corgi", "<enter>", "<wait 300>");
        Assert.Contains("SPAWNING TRAP: Companion_Corgi", allLog);
        Assert.Contains("companion: CORGI", Screen());
        LearnAndFaceTheSkeleton();
        Trap corgi = myGame.myCompanion;
        // After the walk the corgi must be within 6 units of the party, which shows it followed.
        Assert.InRange(Vector3.Distance(corgi.transform.position, myGame.partySubController.transform.position), 0f, 6f);
        Type("<up>", "<wait 120>", "<up>", "<wait 120>");
        Assert.Equal("skeleton(Clone)", myGame.currentlyLoadedEnemy.name);
        // Nothing is trapped before corgi is typed in the fight. Typing it makes the companion
        // catch the skeleton, and it stays listed on the HUD.
        Assert.DoesNotContain("trapping inaccurately", allLog);
        Type("corgi", "<enter>", "<wait 120>");
        Assert.Contains("trapping inaccurately", allLog);
        Assert.True(myGame.myCompanion.hasActivated);
        Assert.Contains("companion: CORGI", Screen());
        // The companion is written to Language_Gameplay.txt in the data folder. A fresh boot from
        // that folder must start the next game with the corgi.
        Assert.Contains("[COMPANION]/Companion_Corgi", System.IO.File.ReadAllLines(System.IO.Path.Combine(myData, "Language_Gameplay.txt")));
        GameStart.Boot(myData);
        GameStart.Frames(900);
        StartGame();
        Assert.Contains("companion: CORGI", Screen());
        Assert.Equal("corgi", Object.FindObjectOfType<GameManager>().myCompanion.companionName);
    }

    [Fact]
    public void OpeningTheChestSpringsAChestMonsterToFightWhoseArmourLetterRegrows()
    {
        Type("smite", "<enter>", "<wait 300>", "<left>", "<wait 60>");
        Assert.Contains("closed: CHEST (CLOSED)", Screen());
        Type("open", "<enter>", "<wait 120>");
        Assert.Contains("spawning chest monster enemy type: 1", allLog);
        Assert.Contains("subtitle: GREEDY HANDS. THE CHEST BITES BACK.", Screen());
        Assert.Equal("chestmonster01(Clone)", myGame.currentlyLoadedEnemy.name);
        Assert.Equal("mimic", myGame.currentlyLoadedEnemy.actualName);
        Assert.DoesNotContain("CHEST (CLOSED)", Screen());
        Assert.Contains("enemyName: M|enemyName: I|enemyName: M|enemyName: I|enemyName: C", Screen());
        Assert.True(myGame.myCombatManager.isHourglassActive);
        // The sixth active letter has the armour element. smite can't match that element, the log
        // says HP may regenerate, and the letters end as m, i, m, i and a ?.
        Assert.Equal("armour", myGame.allEnemyLettersActive[5].myElement);
        Type("smite", "<enter>", "<wait 60>");
        Assert.Contains("cannot match element, allowing hp to regen", allLog);
        Assert.Equal(new[] { "m", "i", "m", "i", "?" }, myGame.allEnemyLettersActive.Select(_l => _l.storedText));
    }
}
