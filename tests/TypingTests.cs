/*
 * Checks typing in a started game through the spell line, entered words, prediction and the brain
 * screen. Each test first runs 900 frames, finds the GameManager and starts the game. It then
 * types keys with frame waits and reads the typed characters, the save files in myData, the screen
 * and the log. Several tests first learn smite by typing it and waiting 700 frames, and only then
 * cast it, complete it or open its brain page.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Typing in a started game: the spell line, words entered (skills, world words, unknown words), prediction, the brain screen and skill discovery.
public class TypingTests : GameTest
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so each test gets a fresh reference set up
    /// by its own constructor.
    /// </summary>
    readonly GameManager myGame;

    public TypingTests()
    {
        GameStart.Frames(900);
        myGame = Object.FindObjectOfType<GameManager>();
        StartGame();
    }

    [Fact]
    public void LettersGoOnTheSpellLineAndBackspaceRemovesOne()
    {
        // Four letters and a backspace leave "smi". The x is removed both from the typed
        // characters and from the animated world letters.
        Type("smix", "<backspace>", "<wait 10>");
        Assert.Equal("smi", string.Concat(myGame.allTypedSpellChars));
        Assert.Equal(new[] { "S", "M", "I" }, myGame.myTextManager.allAnimatedWorldLetters.Select(_l => _l.GetComponentInChildren<TMPro.TextMeshPro>().text));
        Assert.Contains("letter: S|letter: M|letter: I", Screen());
        Assert.DoesNotContain("letter: X", Screen());
    }

    [Fact]
    public void SkillDiscoveredPopsUpJoinsPredictionAndIsSaved()
    {
        CharacterHUD grim = myGame.allCharacterUI[0];
        // Before smite is learned, it is Grim's current spell name. Once it is discovered and
        // another 400 frames pass, the current spell name moves on to cleave.
        Assert.Equal("smite", grim.currentSpellName);
        Type("smite", "<enter>", "<wait 100>");
        Assert.Contains("smite", grim.allCurrentSpellNames);
        Assert.Contains("smite", myGame.mySaveManager.allPredictiveSkills);
        Assert.Contains("discoveredText: SKILL DISCOVERED!", Screen());
        Assert.Contains("discoveredDesc: STRIKES ONE FOE", Screen());
        Type("<wait 400>");
        Assert.Equal("cleave", grim.currentSpellName);
        // The discovered skill is saved with the value 1 after its name.
        Assert.Contains("[SKILL]/smite/1", File.ReadAllLines(Path.Combine(myData, "Language_Gameplay.txt")));
    }

    [Fact]
    public void ALearnedSkillIsCastAndSpendsSouls()
    {
        // After learning smite and stepping up, the party skill level is 1 and there are 5 souls.
        // The next cast of smite brings the count to 0.
        Type("smite", "<enter>", "<wait 700>", "<up>", "<wait 120>");
        Assert.Equal((1, 5), (myGame.partySkillLevel, myGame.myManaContainer.myCount));
        // Clearing the log means the cast assertions only match lines from the second smite.
        allLog.Clear();
        Type("smite", "<enter>", "<wait 60>");
        Assert.Contains("attempting to cast smite", allLog);
        Assert.Contains("GRIM CASTS SMITE", allLog);
        Assert.Equal(0, myGame.myManaContainer.myCount);
    }

    [Fact]
    public void TheWorldWordIsCollectedAndAnUnknownWordIsAnswered()
    {
        Type("<up>", "<wait 120>", "skull", "<enter>", "<wait 30>");
        Assert.True(myGame.myCurrentMapPiece.hasSolvedWorldWord);
        Assert.Contains("ww-crypt-1-1/True/0//", File.ReadAllLines(Path.Combine(myData, "SaveFlags0.txt")));
        // Seeding Unity's random generator makes the answers to unknown words repeat from run to
        // run. The loop tries up to twelve nonsense words and stops at the first one that shows
        // either answer text.
        Random.InitState(1);
        string answer = null;
        foreach (string word in new[] { "xqz", "qzx", "zzq", "qqx", "xxq", "jqz", "zjq", "qjx", "xjq", "jjq", "qzz", "zqq" })
        {
            Type(word, "<enter>", "<wait 60>");
            answer = GameStart.Screen().FirstOrDefault(_l => _l.Contains("CRYPTMASTER MUTTERS") || _l.Contains("I DO NOT KNOW THAT WORD"));
            if (answer != null) break;
        }
        Assert.NotNull(answer);
        // Whichever answer appears, the spell line is left empty.
        Assert.Empty(myGame.allTypedSpellChars);
    }

    [Fact]
    public void TheSameUnknownWordTwiceGetsTheRepeatAnswer()
    {
        allLog.Clear();
        // Typing the same unknown word twice, with 120 frames between, must take the repeat
        // branch, log no exception and show the AGAIN? subtitle.
        Type("xyzzy", "<enter>", "<wait 120>", "xyzzy", "<enter>", "<wait 60>");
        Assert.Contains("REPEAT NON RESPONSE!", allLog);
        Assert.DoesNotContain(allLog, _l => _l.Contains("Exception"));
        Assert.Contains("subtitle: AGAIN?", Screen());
        Assert.Empty(myGame.allTypedSpellChars);
    }

    [Fact]
    public void WordsEnteredBeforeAreOfferedAgainAndSoAreLearnedSkills()
    {
        Type("xqz", "<enter>", "<wait 60>");
        // An entered unknown word is written to the predictive file. Later, its first two letters
        // predict the whole word and show all three letters.
        Assert.Contains("[PREDICTIVE_ENT]/xqz", File.ReadAllLines(Path.Combine(myData, "Predictive_UNI.txt")));
        Type("xq", "<wait 5>");
        Assert.Equal("xqz", myGame.myTextManager.currentPrediction);
        Assert.Contains("letter: X|letter: Q|letter: Z", Screen());
        Type("<enter>", "<wait 120>", "smite", "<enter>", "<wait 700>");
        allLog.Clear();
        // Two letters of a learned skill followed by enter cast it, so "sm" is completed to smite.
        Type("sm", "<enter>", "<wait 60>");
        Assert.Contains("GRIM CASTS SMITE", allLog);
    }

    [Fact]
    public void TheBrainScreenShowsAMembersSkillsAndEscapeClosesIt()
    {
        // Alpha1 opens the brain screen for the first party member once smite is learned. The
        // smite slot shows its description and a LOCKED marker.
        Type("smite", "<enter>", "<wait 700>", "<Alpha1>", "<wait 60>");
        Assert.True(myGame.myBrainController.isActive);
        Assert.Contains("headerText: SMITE: STRIKES ONE FOE", Screen());
        Assert.Contains("brainSkill: SMITE", Screen());
        Assert.Contains("brainLock: LOCKED", Screen());
        // Moving right to column 1 shows a slot with the header ??? and level 1.
        Type("<right>", "<wait 30>");
        Assert.Equal(1, myGame.myBrainController.xPos);
        Assert.Contains("headerText: ???", Screen());
        Assert.Contains("brainLevel: 1", Screen());
        Type("<esc>", "<wait 60>");
        Assert.False(myGame.myBrainController.isActive);
        Assert.DoesNotContain("brainSkill", Screen());
    }
}
