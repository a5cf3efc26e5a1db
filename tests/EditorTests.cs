/*
 * Boots with a steam storefront line in the build settings and the editor flag set only for the
 * boot frames. It then starts a game and waits in the crypt. Tests drive the edit panel with keys
 * and mouse lines and read the edit manager's level data, which stays apart from the game's until
 * F9 reloads. Other tests cover the screenshot and export buttons, the debug menu reached from the
 * exit menu, Steam achievements that depend on initialization, and the debug keys while the panel
 * is shut.
 */
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

// The developers' tools, started as with the --editor flag on a Steam build: the level editor, the level screenshot, the language export and the debug menu.
public class EditorTests : GameTest
{
    /// <summary>
    /// Both are found after the boot; the Node helper reads the edit manager's level file, not the
    /// game's.
    /// </summary>
    readonly GameManager myGame;
    readonly EditManager myEdit;

    public EditorTests()
    {
        File.AppendAllText(Path.Combine(myData, "Data", "BuildSettings.txt"), "[STOREFRONT]/steam\n");
        // The flag is set only around the boot frames so the game reads it at start; clearing it
        // afterwards keeps this static flag out of other tests' boots.
        Scenes.isEditor = true;
        GameStart.Frames(900);
        Scenes.isEditor = false;
        myGame = Object.FindObjectOfType<GameManager>();
        myEdit = myGame.myEditManager;
        // Picks the menu entry to the right and waits 900 frames for the crypt to load.
        Type("<right>", "<wait 40>", "<enter>", "<wait 900>");
    }

    /// <summary>
    /// Finds the node at the given grid position in the editor's level file; First throws when
    /// there is none.
    /// </summary>
    LevelNode Node(int _x, int _y)
    {
        return myEdit.currentLevelFile.allLevelNodes.First(_n => _n.xPos == _x && _n.yPos == _y);
    }

    [Fact]
    public void F1OpensThePanelAndAClickOnTheWallPaletteSetsTheFacedWall()
    {
        Assert.DoesNotContain("toptext0: THE CRYPT", GameStart.Screen());
        // The mouse rests over the wall palette, so the mouseOver line names it before any click.
        Type("<f1>", "<wait 10>", "<mouse 665 256>", "<wait 2>");
        Assert.Contains("toptext0: THE CRYPT", GameStart.Screen());
        Assert.Contains("mouseOver: mossywall", GameStart.Screen());
        Type("<mouse0>", "<wait 2>");
        Assert.Equal("mossywall", Node(1, 0).upWall);
        // The change lands only in the editor's copy; the game's node at (1, 0) keeps its wall.
        Assert.NotEqual("mossywall", myGame.currentLevelFile.allLevelNodes.First(_n => _n.xPos == 1 && _n.yPos == 0).upWall);
        Assert.Equal("mossywall", myEdit.allClickables.Single(_c => _c.isSelected).myWall.name);
        // The second click selects a map piece and writes its custom name into the node's
        // override.
        Type("<mouse 640 464>", "<mouse0>", "<wait 2>");
        Assert.Equal("room", myEdit.allClickables.Single(_c => _c.isSelected).myMapPiece.customMapName);
        Assert.Equal("room", Node(1, 0).overrideMapName);
        // After a right turn, a click at the same palette spot writes 'wall' into rightWall, so
        // the faced side decides which wall changes.
        Type("<f1>", "<wait 2>", "<right>", "<wait 60>", "<mouse 665 256>", "<mouse0>", "<wait 2>");
        Assert.Equal("wall", Node(1, 0).rightWall);
    }

    [Fact]
    public void TheFormsValuesGoIntoTheNodeTheHelperCompletesAndF9Reloads()
    {
        int rooms = myGame.myWorldManager.allActiveMapPieces.Count;
        // Nine backspaces clear the nine characters of THE CRYPT; an emptied toptext1 reads back
        // as mana cost 0 once focus moves to toptext.
        Type("<f1>", "<wait 10>", "<click toptext0>", "<backspace*9>", "THE TOMB<enter>", "<click toptext1>", "<backspace>", "<click toptext>", "<wait 10>");
        Assert.Equal(("THE TOMB", 0), (Node(1, 0).textLine, Node(1, 0).manaCost));
        Type("<click toptext1>", "12<enter>", "<click toptext>", "<wait 10>");
        Assert.Equal(12, Node(1, 0).manaCost);
        // A right click on the raw field opens a completion list that includes createsavepoint.
        Type("<click raw>", "<mouse1>", "<wait 2>");
        Assert.Contains("completion(Clone): createsavepoint", GameStart.Screen());
        // Clicking a completion and then the script field leaves addsouls/5 as the first event
        // string and closes the list.
        Type("<click completion(Clone)>", "<click rawscript>", "<wait 10>");
        Assert.Equal("addsouls/5", Node(1, 0).eventStrings[0]);
        Assert.DoesNotContain("completion(Clone): createsavepoint", GameStart.Screen());
        // F9 reloads from the editor point, and the active room count must match the count taken
        // before the edits.
        Type("<f9>", "<wait 300>");
        Assert.Contains("RELOADING WITH EDITOR POINT!", allLog);
        Assert.Equal(rooms, myGame.myWorldManager.allActiveMapPieces.Count);
    }

    [Fact]
    public void TheScreenshotButtonWritesTheLevelsPng()
    {
        Type("<f1>", "<wait 10>", "<click screenshot>", "<wait 2>");
        // The screenshot lands under the data folder's MapFiles/WarpRenders as crypt.png, and the
        // panel stays open.
        Assert.True(File.Exists(Path.Combine(myData, "Data", "Resources", "MapFiles", "WarpRenders", "crypt.png")));
        Assert.Contains("toptext0: THE CRYPT", GameStart.Screen());
    }

    [Fact]
    public void TheExportWritesOnlyIntoTheLogFilesThatExist()
    {
        Type("<f1>", "<wait 10>", "<click export>", "<wait 2>");
        // With neither log file present, the export logs an error for the missing VO log and
        // creates no output file; once both exist as empty files, it fills them.
        Assert.Contains("ERROR: CANNOT FIND " + myData + "/MISSING_VO_LOG.txt", allLog);
        Assert.False(File.Exists(Path.Combine(myData, "OUTPUT_ENG.txt")));
        File.WriteAllText(Path.Combine(myData, "OUTPUT_ENG.txt"), "");
        File.WriteAllText(Path.Combine(myData, "MISSING_VO_LOG.txt"), "");
        Type("<click export>", "<wait 2>");
        Assert.Contains(File.ReadAllLines(Path.Combine(myData, "OUTPUT_ENG.txt")), _l => _l.StartsWith("[TILE]/crypt-1-0/THE CRYPT/"));
        Assert.Contains("[AUDIO-MISSING!-SPA]/cmwake01", File.ReadAllLines(Path.Combine(myData, "MISSING_VO_LOG.txt")));
        Assert.Contains(File.ReadAllLines(Path.Combine(myData, "VO_ENG.txt")), _l => _l.StartsWith("cmwake01/0/"));
    }

    [Fact]
    public void TheDebugMenuEntriesRunFromTheExitMenu()
    {
        // Opens the exit menu, moves three steps right and confirms, then steps right _entry times
        // and confirms, returning the joined screen text.
        string Debug(int _entry)
        {
            Type("<esc>", "<wait 60>", "<right>", "<wait 30>", "<right>", "<wait 30>", "<right>", "<wait 30>", "<enter>", "<wait 100>");
            for (int i = 0; i < _entry; i++) Type("<right>", "<wait 40>");
            Type("<enter>", "<wait 100>");
            return Screen();
        }
        Assert.Contains("perfStats: FPS: 60, frame: 16.7 ms", Debug(0));
        // One frame with a 1/30 s step makes the stats read 30 FPS and 33.3 ms; the step is set
        // back at once for the later waits.
        UnityHost.frameStep = 1f / 30f;
        Type("<wait 1>");
        UnityHost.frameStep = 1f / 60f;
        Assert.Contains("perfStats: FPS: 30, frame: 33.3 ms", Screen());
        // Entries 1 and 2 set the buffer scale to 100% and 75% at 960 x 540.
        Assert.Contains("resolution: 960 x 540, buffers 100%", Debug(1));
        Assert.Contains("resolution: 960 x 540, buffers 75%", Debug(2));
        Assert.Contains("fpsText: FPS:", Debug(3));
        Debug(4);
        // Either the manager's reference or the scene's instance must report activation.
        Assert.True(myGame.myCryptMaster.isCryptMasterActivated || Object.FindObjectOfType<CryptMaster>().isCryptMasterActivated);
        Debug(5);
        // Entry 5 turns shadow casting off on every renderer in the scene.
        Assert.All(Object.FindObjectsOfType<Renderer>(), _r => Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.Off, _r.shadowCastingMode));
        // Resolution and buffer scale are engine-wide, so both are put back here.
        UnityEngine.Screen.SetResolution(1920, 1080, FullScreenMode.FullScreenWindow);
        ScalableBufferManager.ResizeBuffers(1f, 1f);
    }

    [Fact]
    public void AchievementsReachSteamOnlyWhenItRuns()
    {
        // The achieved list is static and shared, so it is cleared first.
        SteamUserStats.allAchieved.Clear();
        // While Steam is not initialized, a step forward and F3 produce neither an achievement nor
        // a clearing line.
        Type("<up>", "<wait 120>", "<f3>", "<wait 2>");
        Assert.Empty(SteamUserStats.allAchieved);
        Assert.DoesNotContain(allLog, _l => _l.StartsWith("clearing achievement"));
        // Initialized is set inside try and reset in finally, so a failed assertion cannot leave
        // it on.
        SteamManager.Initialized = true;
        try
        {
            // Down, an F9 reload and a step up earn FIRST_SOULS, logged exactly once with the
            // Steam prefix.
            Type("<down>", "<wait 60>", "<f9>", "<wait 120>", "<up>", "<wait 60>");
            Assert.Equal(new[] { "FIRST_SOULS" }, SteamUserStats.allAchieved);
            Assert.Equal(new[] { "Steam: achievement set: FIRST_SOULS" }, allLog.Where(_l => _l.StartsWith("Steam:")));
            // F3 then clears it, both in the log and in the achieved list.
            Type("<f3>", "<wait 2>");
            Assert.Contains("clearing achievement: FIRST_SOULS", allLog);
            Assert.Contains("Steam: achievement cleared: FIRST_SOULS", allLog);
            Assert.Empty(SteamUserStats.allAchieved);
        }
        finally
        {
            SteamManager.Initialized = false;
        }
        Assert.Equal("1.57", Steamworks_Utility.GetSteamworksVersion());
    }

    [Fact]
    public void TheDebugKeysGiveSoulsHideTheHudFlyAndLevelSkillsWhileThePanelIsShut()
    {
        CharacterHUD grim = myGame.allCharacterUI[0];
        int skills = grim.allCurrentSpellNames.Count;
        // With the panel open, F2 and alpha6 change neither souls nor skills.
        Type("<f1>", "<wait 2>", "<f2>", "<alpha6>", "<f1>", "<wait 2>");
        Assert.Equal((0, skills), (myGame.myManaContainer.myCount, grim.allCurrentSpellNames.Count));
        // With the panel shut, the same keys give 500 souls and one more skill; F8 hides the souls
        // digits and GRIM lines, and a second F8 shows them again.
        Type("<f2>", "<alpha6>", "<wait 10>", "<f8>", "<wait 2>");
        Assert.Equal((500, skills + 1), (myGame.myManaContainer.myCount, grim.allCurrentSpellNames.Count));
        Assert.DoesNotContain(GameStart.Screen(), _l => _l.StartsWith("soulsDigit") || _l.StartsWith("GRIM:"));
        Type("<f8>", "<wait 2>");
        Assert.Contains("soulsDigit0: 5", GameStart.Screen());
        Assert.Contains("GRIM: G", GameStart.Screen());
        string view = GameStart.Screen()[0];
        Vector3 party = myGame.myCameraObj.transform.position;
        // F11 starts the fly camera; the free Y axis and up move it more than one unit past the
        // party camera, while the party camera's position stays unchanged.
        Type("<f11>", "<joy joypadFreeY 1>", "<wait 60>", "<joy joypadFreeY 0>", "<up>", "<wait 60>");
        Assert.True(myGame.myFlyCamera.transform.position.z > myGame.myCameraObj.transform.position.z + 1f);
        Assert.Equal(party, myGame.myCameraObj.transform.position);
        Assert.Equal("view: (10, 33) facing N", GameStart.Screen()[0]);
        // Holding the view axis for 120 frames turns the view line to face E, and the souls digits
        // stay hidden while flying.
        Type("<joy joypadviewX 1>", "<wait 120>", "<joy joypadviewX 0>");
        Assert.Equal("view: (10, 33) facing E", GameStart.Screen()[0]);
        Assert.DoesNotContain(GameStart.Screen(), _l => _l.StartsWith("soulsDigit"));
        // A second F11 shuts the fly camera's parent, so up moves the party again and the view
        // line changes.
        Type("<f11>", "<up>", "<wait 90>");
        Assert.False(myGame.flyCameraParent.activeSelf);
        Assert.NotEqual(view, GameStart.Screen()[0]);
    }
}
