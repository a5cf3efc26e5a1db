/*
 * Boots the game, finds its GameManager and drives a started crypt level with key input, then
 * checks the GameManager's state and the lines from GameStart.Screen(). StartGame's argument picks
 * the mode: with 1 turnBased is false, with 2 it is true, as the asserts below show. Moves are
 * traced on the tile grid from the start tile (1,0), facing north.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// A started game: the start level built by WorldManager.GenerateMap, and the party moving through it.
public class LevelTests : GameTest
{
    readonly GameManager myGame;

    public LevelTests()
    {
        // Runs the first 900 frames before the GameManager lookup, so each test's first input
        // comes after that boot.
        GameStart.Frames(900);
        myGame = Object.FindObjectOfType<GameManager>();
    }

    [Fact]
    public void StartingBuildsTheLevelAndRunsItsStartScript()
    {
        StartGame(1);
        Assert.Equal("crypt", myGame.currentLevelFile.levelName);
        // lookDirection 1 is the direction the screen line at the end of this test shows as facing
        // N.
        Assert.Equal((1, 0, 1), (myGame.myCurrentMapPiece.xPos, myGame.myCurrentMapPiece.yPos, myGame.lookDirection));
        Assert.Contains(myGame.myWorldManager.allActiveMapPieces, _p => (_p.xPos, _p.yPos) == (1, 4) && _p.myMapEnemy);
        Assert.Contains(myGame.allActiveBlockers, _b => _b.blockerID == "cryptdoor" && _b.isActive);
        Assert.Contains(myGame.allActiveContainers, _c => (_c.myMapPiece.xPos, _c.myMapPiece.yPos) == (0, 1));
        Assert.Contains(myGame.allNPCs, _n => _n.npcName == "gravekeeper");
        Assert.Contains(myGame.allEnemies, _e => _e.enemyName == "skeleton");
        Assert.Contains(myGame.myAudioManager.allWorldAudio, _w => _w.currentAudio == "drip");
        Assert.Contains("THE CRYPTMASTER STIRS", allLog);
        Assert.False(myGame.mySaveManager.turnBased);
        Assert.Contains("view: (10, -1) facing N", GameStart.Screen());
    }

    [Fact]
    public void TurningWalkingAndWallsAsInTurnBasedMode()
    {
        StartGame(2);
        Assert.True(myGame.mySaveManager.turnBased);
        Type("<right>", "<wait 90>");
        Assert.Contains("view: (9, 0) facing E", GameStart.Screen());
        // Facing east from (1,0), the step is refused and the party stays on (1,0).
        Type("<up>", "<wait 120>");
        Assert.Equal((1, 0), (myGame.myCurrentMapPiece.xPos, myGame.myCurrentMapPiece.yPos));
        Type("<left>", "<wait 90>", "<up>", "<wait 120>");
        Assert.Equal((1, 1), (myGame.myCurrentMapPiece.xPos, myGame.myCurrentMapPiece.yPos));
        Assert.Contains("soulsDigit0: 5", GameStart.Screen());
        // Down steps back to (1,0) without turning: lookDirection is still 1, north.
        Type("<down>", "<wait 120>");
        Assert.Equal((1, 0), (myGame.myCurrentMapPiece.xPos, myGame.myCurrentMapPiece.yPos));
        Assert.Equal(1, myGame.lookDirection);
        // West to (0,0), then north, where the party is held on (0,0).
        Type("<left>", "<wait 90>", "<up>", "<wait 120>", "<right>", "<wait 90>", "<up>", "<wait 120>");
        Assert.Equal((0, 0), (myGame.myCurrentMapPiece.xPos, myGame.myCurrentMapPiece.yPos));
        Assert.Contains("view: (0, -1) facing N", GameStart.Screen());
    }

    [Fact]
    public void TheDoorOpensByAnEventAndTheChestByItsWord()
    {
        StartGame(1);
        // The third step north stops on (1,2), in front of the door.
        Type("<up>", "<wait 120>", "<up>", "<wait 120>", "<up>", "<wait 120>");
        Assert.Equal((1, 2), (myGame.myCurrentMapPiece.xPos, myGame.myCurrentMapPiece.yPos));
        Assert.Contains("doorText: DOOR", GameStart.Screen());
        // Detour west to (0,2), back east to (1,2), then north; the cryptdoor blocker is active
        // before this walk and inactive after it, so (1,3) can be reached.
        Type("<left>", "<wait 60>", "<up>", "<wait 120>", "<right>", "<wait 60>", "<right>", "<wait 60>", "<up>", "<wait 120>", "<left>", "<wait 60>", "<up>", "<wait 120>");
        Assert.DoesNotContain(myGame.allActiveBlockers, _b => _b.blockerID == "cryptdoor" && _b.isActive);
        Assert.Equal((1, 3), (myGame.myCurrentMapPiece.xPos, myGame.myCurrentMapPiece.yPos));
        // Back to (1,2), west to (0,2), south to (0,1), where the container sits, then turn to
        // face west.
        Type("<down>", "<wait 120>", "<left>", "<wait 60>", "<up>", "<wait 120>", "<left>", "<wait 60>", "<up>", "<wait 120>", "<right>", "<wait 60>");
        Assert.Contains("CHEST (CLOSED)", Screen());
        Type("open", "<enter>", "<wait 120>");
        Assert.Contains("opened: CHEST (OPEN)", GameStart.Screen());
    }

    [Fact]
    public void FreeLookTurnsTheViewAndLetsGo()
    {
        StartGame(1);
        // Holding Left Alt with Right for 40 frames turns the view east; once released, it is back
        // north within 60 frames.
        Type("<leftalt+right*40>");
        Assert.Contains("view: (10, -1) facing E", GameStart.Screen());
        Type("<wait 60>");
        Assert.Contains("view: (10, -1) facing N", GameStart.Screen());
        Type("<leftalt+right*40>", "<wait 1>", "<leftalt+right*10>");
        Assert.Contains("view: (10, -1) facing E", GameStart.Screen());
        Assert.InRange(myGame.worldCamera.transform.localEulerAngles.x, 0f, 1f);
        Type("<wait 60>", "<leftalt+up*40>", "<wait 1>", "<leftalt+right*10>");
        // Looking up tilts the camera to a negative pitch, which Unity's localEulerAngles wraps
        // into 0 to 360, so it reads between 280 and 359.
        Assert.InRange(myGame.worldCamera.transform.localEulerAngles.x, 280f, 359f);
    }
}
