/*
 * Drives the main menu from the start screen with key input and reads the outcome from the screen
 * lines and the log. Entry labels appear in the screen lines without their first letter, and a
 * trailing "(dim)" marks an entry that is not selected.
 */
using System.Collections.Generic;
using Xunit;

// The main menu (MenuManager, JoypadSelector, MenuBacker) as the player drives it from the keyboard.
public class MenuTests : GameTest
{
    public MenuTests()
    {
        GameStart.Frames(900);
    }

    [Fact]
    public void EnterChoosesTheKeyboardAndArrowsMoveTheSelection()
    {
        Type("<enter>", "<wait 60>");
        List<string> screen = GameStart.Screen();
        Assert.Contains("entry: ptions", screen);
        Assert.Contains("entry: eal-time (dim)", screen);
        // Right moves the selection from Options to Real-time, swapping which of the two entries
        // is dim.
        Type("<right>", "<wait 40>");
        screen = GameStart.Screen();
        Assert.Contains("entry: ptions (dim)", screen);
        Assert.Contains("entry: eal-time", screen);
        Type("<right>", "<wait 40>", "<right>", "<wait 40>");
        Assert.Contains("entry: urn-based", GameStart.Screen());
    }

    [Fact]
    public void BackReturnsToTheStartAndTheGameStartsFromTheMenu()
    {
        // Enter picks the keyboard; then Left and Enter reset the controls and return to the
        // keyboard choice.
        Type("<enter>", "<wait 60>", "<left>", "<wait 40>", "<enter>", "<wait 60>");
        Assert.Contains("WARNING: SETTING CONTROLS TO: reset", allLog);
        Assert.Contains(GameStart.Screen(), _l => _l.StartsWith("entry: eyboard"));
        Type("<enter>", "<wait 60>", "<right>", "<wait 40>", "<enter>", "<wait 120>");
        Assert.Contains(allLog, _l => _l.StartsWith("STARTED GAME PROCESS!"));
    }

    [Fact]
    public void EscapeInGamePausesAndQuitToMenuReloadsTheMenu()
    {
        StartGame();
        Type("<esc>", "<wait 60>");
        Assert.Contains("entry: esume", GameStart.Screen());
        Type("<enter>", "<wait 60>");
        Assert.DoesNotContain(GameStart.Screen(), _l => _l.StartsWith("entry: esume"));
        // Escape, two Rights and Enter choose quit to menu; the boot message logged a second time
        // shows that the menu scene was loaded again.
        Type("<esc>", "<wait 60>", "<right>", "<wait 30>", "<right>", "<wait 30>", "<enter>", "<wait 400>");
        Assert.Equal(2, allLog.FindAll(_l => _l.StartsWith("RUNNING CRYPTMASTER!")).Count);
        Assert.Contains(GameStart.Screen(), _l => _l.StartsWith("entry: eyboard"));
        StartGame();
        Assert.Contains("view: (10, -1) facing N", GameStart.Screen());
        // North to (1,1) and (1,2), then west onto (0,2), where the save point is made.
        Type("<up>", "<wait 120>", "<up>", "<wait 120>", "<left>", "<wait 60>", "<up>", "<wait 200>");
        Assert.Contains("saveText: SAVE POINT CREATED!", GameStart.Screen());
        Type("<esc>", "<wait 60>", "<right>", "<wait 30>", "<right>", "<wait 30>", "<enter>", "<wait 400>");
        // The party spawns at the save point, while the 2 passed to this start still sets
        // turn-based mode.
        StartGame(2);
        Assert.Contains("SPAWNING WITH SAVE POINT!", allLog);
        Assert.Contains("view: (1, 20) facing W", GameStart.Screen());
        Assert.True(UnityEngine.Object.FindObjectOfType<SaveManager>().turnBased);
    }

    [Fact]
    public void EscapeOnTheStartScreenQuits()
    {
        // Type returns a bool, which is expected to be false after Escape on the start screen.
        Assert.False(Type("<esc>", "<wait 10>"));
    }
}
