/*
 * Starts a game on the start tile and types words that the CryptMaster answers with scripts. The
 * tests then check the script steps through the log, plus the subtitles, souls, counters and the
 * SaveFlags0.txt file. OpenTheChest is the shared walk to the chest and its opening; the riddle
 * tests begin with hello typed on the start tile.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Cryptmaster scripts in a started game: the riddle a greeting starts (its answers, subtitles and events), the chest's item-guess game
// and the swear jar.
public class ScriptTests : GameTest
{
    readonly GameManager myGame;

    public ScriptTests()
    {
        GameStart.Frames(900);
        myGame = Object.FindObjectOfType<GameManager>();
        StartGame();
    }

    // Walks from the start onto the chest's tile, facing the chest, and opens it: its item-guess script starts.
    void OpenTheChest()
    {
        // From (1,0): north to (1,1), turn west, step to (0,1), then type open while facing the
        // chest.
        Type("<up>", "<wait 120>", "<left>", "<wait 60>", "<up>", "<wait 120>", "open", "<enter>", "<wait 300>");
    }

    [Fact]
    public void TheRiddleJumpsToEachAnswersStepAndEnds()
    {
        Type("hello", "<enter>", "<wait 200>");
        Assert.Contains("subtitle: WHAT WALKS ON BONES YET NEVER MOVES? IS IT YOU?", GameStart.Screen());
        Type("no", "<enter>", "<wait 90>");
        Assert.Contains("subtitle: NO? THINK AGAIN.", GameStart.Screen());
        Type("<wait 110>", "banana", "<enter>", "<wait 90>");
        Assert.Contains("subtitle: THAT IS NO ANSWER. TRY AGAIN.", GameStart.Screen());
        Type("<wait 110>", "yes", "<enter>", "<wait 200>");
        // The fourth space-separated word of each "of script" log line is the step name: in
        // "CURRENT SCRIPT STATE: win of script: chestguess" it is win. The riddle returns to
        // answer after no and after huh, and ends at yes.
        Assert.Equal(new[] { "ask", "answer", "no", "answer", "huh", "answer", "yes" }, allLog.Where(_l => _l.EndsWith(" of script: riddle")).Select(_l => _l.Split(' ')[3]));
        Assert.False(myGame.myCryptMaster.isCryptMasterActivated);
        // Movement works again once the script has ended.
        Type("<up>", "<wait 120>");
        Assert.Equal((1, 1), (myGame.myCurrentMapPiece.xPos, myGame.myCurrentMapPiece.yPos));
    }

    [Fact]
    public void TheChestsNameWinsAndEachWrongGuessCostsAToken()
    {
        OpenTheChest();
        CryptMaster cm = myGame.myCryptMaster;
        // Five tokens and five item letters, one per letter of skull, the name that wins below.
        Assert.Equal(5, cm.allCounters.Count(_c => _c.isActive));
        Assert.Equal(5, myGame.allItemLetters.Count);
        Type("rat", "<enter>", "<wait 200>");
        // A wrong guess spends one token and shows one item letter.
        Assert.Equal(4, cm.allCounters.Count(_c => _c.isActive));
        Assert.Single(GameStart.Screen(), _l => _l.StartsWith("itemLetter: "));
        Type("skull", "<enter>", "<wait 200>");
        Assert.Contains("CURRENT SCRIPT STATE: win of script: chestguess", allLog);
        // Souls stand at 15 after the win, and the guessing is over.
        Assert.Equal(15, myGame.myManaContainer.myCount);
        Assert.False(cm.isChestItemGuessingActive);
    }

    [Fact]
    public void AWrongGuessAddsARiddleHintThatFillsTheNameFromItsStart()
    {
        OpenTheChest();
        Type("rat", "<enter>", "<wait 260>");
        // The first wrong guess adds a riddle check for cryptchest.
        Assert.Contains(myGame.mySaveManager.allRiddleChecks, _r => _r.riddleScriptName == "cryptchest");
        Type("bat", "<enter>", "<wait 260>");
        Assert.Equal(1, myGame.mySaveManager.allRiddleChecks.Single(_r => _r.riddleScriptName == "cryptchest").numberOfTimesRun);
        // After two wrong guesses, the first two letters S and K are filled.
        Assert.Contains("itemLetter: S (dim)|itemLetter: K (dim)", Screen());
    }

    [Fact]
    public void RunningOutOfTokensGoesToTheFailStep()
    {
        OpenTheChest();
        // Five wrong guesses spend all five tokens.
        foreach (string guess in new[] { "rat", "bat", "cat", "dog", "eel" })
        {
            Type(guess, "<enter>", "<wait 260>");
        }
        Assert.Contains("CURRENT SCRIPT STATE: fail of script: chestguess", allLog);
        Assert.DoesNotContain("CURRENT SCRIPT STATE: win of script: chestguess", allLog);
        Assert.Equal(0, myGame.myCryptMaster.currentCounters);
    }

    [Fact]
    public void ASwearWordIsPaidIntoTheSwearJar()
    {
        Type("hello", "<enter>", "<wait 200>", "yes", "<enter>", "<wait 300>");
        // The riddle's answer leaves 3 souls; the swear takes one, and the jar then shows 1.
        Assert.Equal(3, myGame.myManaContainer.myCount);
        Type("damn", "<enter>", "<wait 260>");
        Assert.Contains("RUNNING SCRIPT: scold", allLog);
        Assert.Equal(2, myGame.myManaContainer.myCount);
        Assert.Contains("swearJarText: 1", GameStart.Screen());
    }

    [Fact]
    public void TheAnswersEventsGiveSoulsAFlagATooltipAnItemAnEmoteAndASavePoint()
    {
        Type("hello", "<enter>", "<wait 200>", "yes", "<enter>", "<wait 60>");
        // 60 frames after yes, the first character is still talking.
        Assert.True(myGame.allCharacterUI[0].talkingTimer > 0f);
        Type("<wait 200>");
        string[] screen = GameStart.Screen().ToArray();
        Assert.Contains("soulsDigit0: 3", screen);
        Assert.Contains("tooltipText: THE CRYPTMASTER HEARS WHAT YOU TYPE", screen);
        Assert.Contains("saveText: SAVE POINT CREATED!", screen);
        // The saved flag line holds the flag name and True.
        Assert.Contains("riddlesolved/True/1/Y/", File.ReadAllText(Path.Combine(myData, "SaveFlags0.txt")));
        Assert.True(myGame.myInventory.ReturnInventoryScroll("quests").allCollectableItems.Find(_i => _i.collectableDetectionName == "bone").hasCollected);
    }

    [Fact]
    public void AFlagSetByKnockingGatesTheRiddleAndAtTheNextStartTheDoor()
    {
        Assert.Contains("doorText: DOOR", GameStart.Screen());
        // Two knocks set the knocked flag and save it to SaveFlags0.txt.
        Type("knock", "<enter>", "<wait 60>", "knock", "<enter>", "<wait 60>");
        Assert.Contains("THE CRYPT HEARS THE KNOCKING", allLog);
        Assert.Contains("knocked/True/1/Y/", File.ReadAllText(Path.Combine(myData, "SaveFlags0.txt")));
        Type("hello", "<enter>", "<wait 200>");
        // With the flag set, the greeting gets the reply for knocking.
        Assert.Contains("subtitle: YOU KNOCKED TWICE. I REMEMBER YOU.", GameStart.Screen());
        GameStart.Boot(myData);
        GameStart.Frames(900);
        StartGame();
        // After the restart the flag is read back, and the door is no longer shown.
        Assert.True(Object.FindObjectOfType<SaveManager>().CheckFlag("ext-istrue/0/knocked"));
        Assert.DoesNotContain("doorText: DOOR", GameStart.Screen());
    }
}
