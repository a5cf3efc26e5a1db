using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

// The minigames, each started as the game starts it: the card table and the tumbler lock by their tiles' Cryptmaster scripts
// (east of the crypt's event tile: the passage (2,1)-(3,1), the cards east of it at (4,1), the lock south of its end at (3,0)).
public class MinigameTests : GameTest
{
    readonly GameManager myGame;
    readonly MiniGameManager myMini;

    public MinigameTests()
    {
        GameStart.Frames(900);
        myGame = Object.FindObjectOfType<GameManager>();
        myMini = myGame.myMiniGameManager;
        Type("<enter>", "<wait 60>", "<right>", "<wait 40>", "<enter>", "<wait 900>", "<up>", "<wait 120>", "<right>", "<wait 60>", "<up>", "<wait 120>", "<up>", "<wait 120>");
    }

    string Hand()
    {
        return string.Join("", myMini.allHandCards.Select(_c => _c.myCardString));
    }

    [Fact]
    public void CardsAreDealtPlayedAnsweredAndWon()
    {
        Type("<up>", "<wait 300>");
        Assert.True(myMini.isCarding);
        Assert.Equal(16, myMini.allHandCards.Count);
        Assert.Equal(4, myMini.allTableCards.Count);
        Assert.Contains("handCard: " + Hand()[0] + " (dim)", GameStart.Screen());
        Assert.Equal((10, 10), (myMini.playerManaCards.myCount, myMini.enemyManaCards.myCount));
        string played = Hand().Substring(0, 2);
        Type("<enter>", "<wait 60>");
        TextMeshPro[] lit = myMini.allTableCards.SelectMany(_c => _c.allTMPMonsterLetters).Where(_l => _l.color == Color.white).ToArray();
        Assert.NotEmpty(lit);
        Assert.All(lit, _l => Assert.Contains(_l.text, played));
        Type("<wait 600>");
        Assert.True(myMini.enemyManaCards.myCount < 10);
        Assert.True(myMini.playerManaCards.myCount < 10);
        Assert.Equal("playerturn", myMini.cardState);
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
        Type("<down>", "<wait 90>");
        Assert.NotEqual(hand, Hand());
        Type("<wait 500>");
        Assert.True(myMini.playerManaCards.myCount < 10);
        Type("<esc>", "<wait 120>");
        Assert.False(myMini.isCarding);
        Assert.Contains("THE CARDS ARE MINE", allLog);
        Assert.DoesNotContain("THE CARDS ARE YOURS", allLog);
    }

    [Fact]
    public void TheTumblersTurnToTheWordAndOpen()
    {
        Type("<right>", "<wait 60>", "<up>", "<wait 300>");
        Assert.True(myMini.isTumbling);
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
        Type("<right>", "<wait 60>", "<up>", "<wait 300>", "<up>", "<wait 30>", "<esc>", "<wait 120>");
        Assert.False(myMini.isTumbling);
        Assert.Contains("THE LOCK HOLDS", allLog);
        Assert.DoesNotContain("THE LOCK OPENS", allLog);
    }
}
