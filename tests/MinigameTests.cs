/*
 * Walks the party to each minigame's tile and checks the MiniGameManager's flags and counters,
 * together with the screen and the log, as the minigame starts, is played and ends. In
 * MinigameTests the constructor starts a game and walks to the passage's end, so every test there
 * begins on (3,1) facing east. FoodTests and FishingTests start from the start tile instead. Input
 * goes through Type, timed by its wait steps, and Until is used where a test must wait on a
 * condition instead of a fixed wait.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

// The minigames, each started as the game starts it: the card table and the tumbler lock by their tiles' Cryptmaster scripts
// (east of the crypt's event tile: the passage (2,1)-(3,1), the cards east of it at (4,1), the lock south of its end at (3,0),
// the rap battle two tiles north of its end at (3,3), the climb east of the tile between at (4,2) and its end at (5,2)).
public class MinigameTests : GameTest
{
    readonly GameManager myGame;
    readonly MiniGameManager myMini;

    public MinigameTests()
    {
        GameStart.Frames(900);
        myGame = Object.FindObjectOfType<GameManager>();
        myMini = myGame.myMiniGameManager;
        StartGame();
        // North to (1,1), turn east, step to (2,1) and (3,1): the card tile lies ahead, the lock
        // to the south, and the rap and climb tiles to the north.
        Type("<up>", "<wait 120>", "<right>", "<wait 60>", "<up>", "<wait 120>", "<up>", "<wait 120>");
    }

    string Hand()
    {
        // Joins the hand's card strings in hand order; tests compare whole hands with it and take
        // its leading characters.
        return string.Join("", myMini.allHandCards.Select(_c => _c.myCardString));
    }

    [Fact]
    public void CardsAreDealtPlayedAnsweredAndWon()
    {
        // The deal is random: seeded here, so that tiles added to the level (whose generation draws numbers too) leave this hand as it is.
        Random.InitState(0);
        // Stepping east onto (4,1) starts the cards.
        Type("<up>", "<wait 300>");
        Assert.True(myMini.isCarding);
        Assert.Equal(16, myMini.allHandCards.Count);
        Assert.Equal(4, myMini.allTableCards.Count);
        Assert.Contains("handCard: " + Hand()[0] + " (dim)", GameStart.Screen());
        Assert.Contains("cryptmasterHead: THE CRYPTMASTER", GameStart.Screen());
        Assert.Equal((10, 10), (myMini.playerManaCards.myCount, myMini.enemyManaCards.myCount));
        // Taken before Enter: the first two characters of the joined hand. Every table monster
        // letter that turns white after the play must be one of these characters.
        string played = Hand().Substring(0, 2);
        Type("<enter>", "<wait 60>");
        TextMeshPro[] lit = myMini.allTableCards.SelectMany(_c => _c.allTMPMonsterLetters).Where(_l => _l.color == Color.white).ToArray();
        Assert.NotEmpty(lit);
        Assert.All(lit, _l => Assert.Contains(_l.text, played));
        Type("<wait 600>");
        // After 600 frames both sides have spent some of their 10 mana, and the state is back to
        // the player's turn.
        Assert.True(myMini.enemyManaCards.myCount < 10);
        Assert.True(myMini.playerManaCards.myCount < 10);
        Assert.Equal("playerturn", myMini.cardState);
        // Each Enter plays again. The loop stops after eight rounds, so a game that does not end
        // fails the assertion below instead of looping forever.
        for (int i = 0; i < 8 && myMini.isCarding; i++)
        {
            Type("<enter>", "<wait 240>");
        }
        Assert.False(myMini.isCarding);
        Assert.Contains("THE CARDS ARE YOURS", allLog);
    }

    [Fact]
    public void DownReshufflesTheHandAndEscapeLoses()
    {
        Type("<up>", "<wait 300>");
        string hand = Hand();
        // Down deals a different hand, so the joined strings must differ.
        Type("<down>", "<wait 90>");
        Assert.NotEqual(hand, Hand());
        Type("<wait 500>");
        Assert.True(myMini.playerManaCards.myCount < 10);
        // Escape in the middle of the game ends it as a loss, with no win logged.
        Type("<esc>", "<wait 120>");
        Assert.False(myMini.isCarding);
        Assert.Contains("THE CARDS ARE MINE", allLog);
        Assert.Contains("subtitle: YOU LOSE THE CARDS. THEY ARE MINE.", GameStart.Screen());
        Assert.DoesNotContain("THE CARDS ARE YOURS", allLog);
    }

    [Fact]
    public void TheTumblersTurnToTheWordAndOpen()
    {
        // Turning south and stepping onto (3,0) starts the lock.
        Type("<right>", "<wait 60>", "<up>", "<wait 300>");
        Assert.True(myMini.isTumbling);
        // Only the first tumbler is lit: four tumbler0 lines are undimmed, against twelve dim
        // tumbler lines in all.
        Assert.Equal(4, GameStart.Screen().Count(_l => _l.StartsWith("tumbler0: ") && !_l.EndsWith("(dim)")));
        Assert.Equal(12, GameStart.Screen().Count(_l => _l.StartsWith("tumbler") && _l.EndsWith("(dim)")));
        // These seven keys leave the four tumblers on B, O, N and A, read from each tumbler's
        // allStrings at its currTarg; the lock keeps running until the Up that follows.
        Type("<up>", "<wait 30>", "<right>", "<wait 30>", "<up>", "<wait 30>", "<up>", "<wait 30>", "<right>", "<wait 30>", "<down>", "<wait 30>", "<right>", "<wait 30>");
        Assert.Equal("BONA", string.Concat(myGame.myCryptMaster.ingameRig.allTumblers.Select(_t => _t.allStrings[_t.currTarg])));
        Assert.True(myMini.isTumbling);
        Type("<up>", "<wait 120>");
        Assert.False(myMini.isTumbling);
        Assert.Contains("TUMBLER SUCESS!  YOU SUCEEDED!", allLog);
        Assert.Contains("THE LOCK OPENS", allLog);
    }

    [Fact]
    public void EscapeLeavesTheLockShut()
    {
        // Escape, right after one Up, ends the lock before any word is set.
        Type("<right>", "<wait 60>", "<up>", "<wait 300>", "<up>", "<wait 30>", "<esc>", "<wait 120>");
        Assert.False(myMini.isTumbling);
        Assert.Contains("THE LOCK HOLDS", allLog);
        Assert.DoesNotContain("THE LOCK OPENS", allLog);
    }


    bool RapAsks()
    {
        // True while the CryptMaster takes typed responses and the rap's response state is above
        // zero; the test waits on it before typing each line.
        return myGame.myCryptMaster.acceptsResponses && myMini.rapResponseState > 0;
    }

    [Fact]
    public void AFailedRhymeIsAskedAgainAndAConfirmedRhymeWinsAndSaves()
    {
        // North from (3,1) to (3,3) starts the rap.
        Type("<left>", "<wait 60>", "<up>", "<wait 120>", "<up>", "<wait 120>");
        Assert.True(myMini.isRapping);
        Assert.Contains("cryptmasterHead: THE CRYPTMASTER", GameStart.Screen());
        Until(RapAsks, 900);
        // The shown letters spell ALONE, the word to rhyme; each line loses its 8-character
        // "letter: " prefix before they are joined.
        Assert.Equal("ALONE", string.Concat(GameStart.Screen().Where(_l => _l.StartsWith("letter: ")).Select(_l => _l.Substring(8))));
        // bone is refused: the state becomes 1, the log reports both found and failed as True, and
        // the rhyme is asked again.
        Type("bone", "<enter>", "<wait 10>");
        Until(RapAsks, 900);
        Assert.Equal(1, myMini.rapResponseState);
        Assert.Contains("has found has failed: True    True", allLog);
        // groan moves the state to 2, which waits for a confirmation; the win comes only with yes.
        Type("groan", "<enter>", "<wait 10>");
        Until(RapAsks, 900);
        Assert.Equal(2, myMini.rapResponseState);
        Assert.DoesNotContain("THE CRYPTMASTER BOWS", allLog);
        Type("yes", "<enter>", "<wait 120>");
        Assert.False(myMini.isRapping);
        Assert.Contains("THE CRYPTMASTER BOWS", allLog);
        // The win is saved to the gameplay file as a rapper record and a rap word record.
        Assert.Contains("[RAPPER]/cryptrapper", System.IO.File.ReadAllText(System.IO.Path.Combine(myData, "Language_Gameplay.txt")));
        Assert.Contains("[RAPWORD]/cmrapgroan01", System.IO.File.ReadAllLines(System.IO.Path.Combine(myData, "Language_Gameplay.txt")));
    }

    [Fact]
    public void TheClimbStartsAdvancesAndEndsByItsEvents()
    {
        // North to (3,2), then east onto (4,2), starts the climb; the later Up steps on to (5,2),
        // whose event ends it.
        Type("<left>", "<wait 60>", "<up>", "<wait 120>", "<right>", "<wait 60>", "<up>", "<wait 120>");
        Assert.True(myMini.isClimbingActive);
        Assert.True(myMini.climbingContainer.activeSelf);
        Until(() => myMini.currentClimbingHeight > 0f, 400);
        Type("<up>", "<wait 120>");
        Assert.False(myMini.isClimbingActive);
        Assert.False(myMini.climbingContainer.activeSelf);
    }
}

// The minigames met in the crypt's own rooms: the bug wall on the tile west of the start, (0,0), and Marco Polo, asked in every room.
public class FoodTests : GameTest
{
    readonly GameManager myGame;

    public FoodTests()
    {
        GameStart.Frames(900);
        myGame = Object.FindObjectOfType<GameManager>();
    }

    [Fact]
    public void TypingTheBugsNameEatsItAndItsOrbsFly()
    {
        // Whether the bug wall bears food is drawn while the level builds: this seed gives it a beetle.
        Random.InitState(2);
        StartGame();
        // West and forward onto (0,0), facing west.
        Type("<left>", "<wait 60>", "<up>", "<wait 120>");
        BugCollectionContainer.WallTextNodes node = myGame.potentialMapWall.myBugContainer.allWallNodes[0];
        Assert.Equal("beetle", node.myFoodObject.foodName);
        SaveManager.FoodSupply supply = myGame.mySaveManager.allFoodSupply.Find(_f => _f.mapName == "crypt");
        int food = supply.currentFoodCount;
        // A misspelt name eats nothing: the food object stays and no collectable is added.
        Type("beatle", "<enter>", "<wait 60>");
        Assert.NotNull(node.myFoodObject);
        Assert.DoesNotContain("adding collectable: beetle", allLog);
        // Only five frames pass, so the three orb spirits are counted before they fly off; after
        // 200 more frames all are gone and the beetle is in the ingredients scroll.
        Type("beetle", "<enter>", "<wait 5>");
        Assert.Null(node.myFoodObject);
        Assert.Equal(food - 1, supply.currentFoodCount);
        Assert.Equal(3, myGame.allOrbSpirits.Count);
        Type("<wait 200>");
        Assert.Empty(myGame.allOrbSpirits);
        Assert.True(myGame.myInventory.ReturnInventoryScroll("ingredients").allCollectableItems.Find(_i => _i.collectableDetectionName == "beetle").hasCollected);
    }

    // The level hides Polo in a room drawn while it builds: seed 35 hides it at (0,0), seed 0 elsewhere (at (3,1)), where he is found next.
    [Theory]
    [InlineData(35, true)]
    [InlineData(0, false)]
    public void MarcoPoloRunsItsScriptWhereverItHidesAndPingsAMiss(int _seed, bool _found)
    {
        Random.InitState(_seed);
        StartGame();
        // There is no wait after Up: the laugh is polled frame by frame from the step, for up to
        // 180 frames, and polling stops at the first frame it plays.
        Type("<left>", "<wait 60>", "<up>");
        bool pinged = false;
        for (int i = 0; i < 180 && !pinged; i++)
        {
            GameStart.Frames(1);
            pinged = myGame.myAudioManager.laughSource.isPlaying;
        }
        Type("<wait 120>");
        Assert.Equal(_found, myGame.myMiniGameManager.hasFoundPolo);
        Assert.Equal(!_found, pinged);
        Assert.Equal(_found, allLog.Contains("POLO IS FOUND"));
        if (_found) return;
        // From (0,0) facing west: turn north, then east, step to (1,0), turn north to (1,1), then
        // turn east.
        Type("<right>", "<wait 60>", "<right>", "<wait 60>", "<up>", "<wait 120>", "<left>", "<wait 60>", "<up>", "<wait 120>");
        // East to (2,1) and (3,1), where seed 0 hides Polo.
        Type("<right>", "<wait 60>", "<up>", "<wait 120>", "<up>", "<wait 180>");
        Assert.True(myGame.myMiniGameManager.hasFoundPolo);
        Assert.Contains("POLO IS FOUND", allLog);
    }
}

// Fishing at the pond (0,-2), south of the shore (0,-1) below the bug tile; entering the shore gives the rod and shows the inventory.
public class FishingTests : GameTest
{
    [Fact]
    public void TheFishsNameCastsArrowsSteerItBitesAndAPullLandsItWithALetter()
    {
        GameStart.Frames(900);
        GameManager game = Object.FindObjectOfType<GameManager>();
        MiniGameManager mini = game.myMiniGameManager;
        StartGame();
        // West to (0,0), turn south and step onto the shore (0,-1).
        Type("<left>", "<wait 60>", "<up>", "<wait 120>", "<left>", "<wait 60>", "<up>", "<wait 120>");
        // The pond must hold exactly one fish; it is kept to compare by reference later.
        FishController trout = Assert.Single(mini.allPotentialFish);
        Assert.Equal("TROUT", string.Concat(GameStart.Screen().Where(_l => _l.StartsWith("letter: ")).Select(_l => _l.Substring(8))));
        SaveManager.FoodSupply supply = game.mySaveManager.allFoodSupply.Find(_f => _f.mapName == "crypt");
        int fish = supply.currentFishCount;
        // Typing the fish's name casts; steering waits until the floater is in the water and
        // control is given.
        Type("trout", "<enter>");
        Until(() => mini.isFloaterInWater && mini.canControlRigid && mini.minCollectionTimer <= 0f, 180);
        Assert.True(mini.isFishing);
        // Facing south, right is west.
        float x = mini.fishingFloater.transform.position.x;
        Type("<right*20>");
        Assert.True(mini.fishingFloater.transform.position.x < x - 0.05f);
        // Waits until the trout is the fish on the line and its timer has run out; by then it has
        // eaten some of the 5 bait.
        Until(() => mini.potentialFish == trout && mini.onLineTimer <= 0f, 900);
        Assert.True(mini.baitCount < 5);
        Assert.Contains("eating bait!", allLog);
        Type("<up>", "<wait 2>");
        Assert.Same(trout, mini.caughtFish);
        // The letter at the current text counter is read now, before the landing plays out over
        // 200 frames; it must then appear among the collect letters.
        char letter = trout.allAnimatedLetters[mini.fishingTextCounter].storedChar[0];
        Type("<wait 200>");
        Assert.False(mini.isFishing);
        Assert.False(trout.gameObject.activeSelf);
        Assert.True(game.myInventory.ReturnInventoryScroll("ingredients").allCollectableItems.Find(_i => _i.collectableDetectionName == "trout").hasCollected);
        Assert.Equal(fish - 1, supply.currentFishCount);
        Assert.Contains(game.allCollectLetters, _l => _l.myLetter == letter);
    }

}
