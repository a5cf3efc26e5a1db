/*
 * Checks two scripted event sequences in a started game. Typing rumble after a step up sets a
 * boulder rolling, and it hits the party and pushes it back. Typing farewell runs the ending's
 * fades and shows the horned king. Setup matches the other game tests: 900 frames, a GameManager
 * lookup, then StartGame.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// World events in a started game: the boulder a script's event sets rolling, and the ending sequence's events.
public class WorldEventTests : GameTest
{
    readonly GameManager myGame;

    public WorldEventTests()
    {
        GameStart.Frames(900);
        myGame = Object.FindObjectOfType<GameManager>();
        StartGame();
    }

    [Fact]
    public void TheActivatedBoulderRollsToThePartyAndPushesItBack()
    {
        Type("<up>", "<wait 120>", "rumble", "<enter>", "<wait 60>");
        Boulder boulder = Object.FindObjectOfType<Boulder>();
        Assert.True(boulder.canActivate);
        // Right after activation, the boulder has moved below z 46 but has not yet hit. After 300
        // more frames it has hit, the party is back in room (1, 0) and the boulder is disabled.
        Assert.True(boulder.transform.position.z < 46f);
        Assert.DoesNotContain("boulder hit!", allLog);
        Type("<wait 300>");
        Assert.Contains("THE BOULDER HITS THE PARTY", allLog);
        Assert.Equal((1, 0), (myGame.myCurrentMapPiece.xPos, myGame.myCurrentMapPiece.yPos));
        Assert.False(boulder.gameObject.activeSelf);
    }

    [Fact]
    public void TheEndingsEventsFadeInTheCityAndShowTheHornedKing()
    {
        MenuManager menu = myGame.myMenuManager;
        Type("farewell", "<enter>", "<wait 80>");
        Assert.True(menu.isEndFaderActive);
        Assert.Contains("endTitle: The End (dim)", GameStart.Screen());
        Type("<wait 80>");
        Assert.True(menu.fadeInEndCity);
        // The end fader's color sits at alpha 0.5 here and reaches 1 after another 80 frames.
        // After 200 more frames, the city fade-in flag is off and the rig is hornedking01.
        Assert.Equal(new Color(1f, 1f, 1f, 0.5f), menu.endFaderColorLerp);
        Type("<wait 80>");
        Assert.Equal(new Color(1f, 1f, 1f, 1f), menu.endFaderColorLerp);
        Type("<wait 200>");
        Assert.Contains("post end effect", allLog);
        Assert.True(menu.isHornedKingVisible);
        Assert.False(menu.fadeInEndCity);
        Assert.Equal("hornedking01", myGame.myCryptMaster.ingameRig.rigName);
    }
}
