/*
 * Feeds joypad, controller-count, SteamVR, mouse and speech lines through the same input runner
 * the keyboard tests use. Each test starts after the 900 boot frames run by the constructor.
 * Results come from the captured log, the screen text list and the game manager's typed spell
 * characters, which Typed joins into one string. The pointer test appends a pointer line to its
 * copy of the language file and boots again so the game reads it at start.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The other ways to play: the joypad through Rewired (and its on-screen keyboard), a controller disconnect, SteamVR actions and speech.
public class DeviceTests : GameTest
{
    public DeviceTests()
    {
        GameStart.Frames(900);
    }

    [Fact]
    public void JoypadButtonsPickTheJoypadAndMoveTheMenu()
    {
        Type("<joy startjoypad>", "<wait 60>");
        Assert.Contains("WARNING: SETTING CONTROLS TO: joypad", allLog);
        Type("<joy moveRight>", "<wait 40>");
        Assert.Contains("entry: eal-time", GameStart.Screen());
        Type("<joy moveLeft>", "<wait 40>", "<joy enter>", "<wait 90>");
        Assert.Contains("optionText: Language", GameStart.Screen());
    }

    [Fact]
    public void TheLastControllerUnpluggedShowsTheWarningAndPausesUntilOneIsBack()
    {
        // Going from two controllers to one must not warn, because one is still connected.
        Type("<joysticks 2>", "<joysticks 1>", "<wait 5>");
        Assert.DoesNotContain(GameStart.Screen(), _l => _l.StartsWith("warningText"));
        // The joypad start, a right move and enter start a game; after 400 frames the count drops
        // to zero, which shows the warning together with the 'esume' entry.
        Type("<joy startjoypad>", "<wait 60>", "<joy moveRight>", "<wait 40>", "<joy enter>", "<wait 400>", "<joysticks 0>", "<wait 30>");
        List<string> screen = GameStart.Screen();
        Assert.Contains("warningText: Controller disconnected: connect a controller to continue", screen);
        Assert.Contains("entry: esume", screen);
        Type("<joysticks 1>", "<wait 30>");
        Assert.DoesNotContain(GameStart.Screen(), _l => _l.StartsWith("warningText"));
        // Two rights and enter lead to a second 'RUNNING CRYPTMASTER!' line; the warning must
        // appear again there, and no line naming ControllerDisconnect may be logged.
        Type("<right>", "<wait 30>", "<right>", "<wait 30>", "<enter>", "<wait 400>", "<joysticks 0>", "<wait 30>");
        Assert.Equal(2, allLog.FindAll(_l => _l.StartsWith("RUNNING CRYPTMASTER!")).Count);
        Assert.Contains("warningText: Controller disconnected: connect a controller to continue", GameStart.Screen());
        Assert.DoesNotContain(allLog, _l => _l.Contains("ControllerDisconnect"));
    }

    [Fact]
    public void SteamVRActionsPressTheGameButtons()
    {
        Type("<vr start>", "<wait 60>");
        Assert.Contains("WARNING: SETTING CONTROLS TO: joypad", allLog);
        // Two east actions move the mode choice two steps right onto 'urn-based'; west steps back
        // before A starts the game.
        Type("<vr east>", "<wait 40>", "<vr east>", "<wait 40>");
        Assert.Contains("entry: urn-based", GameStart.Screen());
        Type("<vr west>", "<wait 40>", "<vr A>", "<wait 120>");
        Assert.Contains(allLog, _l => _l.StartsWith("STARTED GAME PROCESS!"));
        Type("<wait 480>", "<vr north>", "<wait 90>");
        // The view line gives position and facing, so each VR action's effect on the party is read
        // from it.
        Assert.Contains("view: (10, 9) facing N", GameStart.Screen());
        Type("<vr east>", "<wait 90>");
        Assert.Contains("view: (9, 10) facing E", GameStart.Screen());
    }

    [Fact]
    public void TheVirtualKeyboardIsBuiltAndTypesTheKeyUnderItsPointer()
    {
        Type("<joy startjoypad>", "<wait 60>", "<joy moveRight>", "<wait 40>", "<joy enter>", "<wait 400>", "<joy enterSingle>", "<wait 60>");
        List<string> screen = GameStart.Screen();
        Assert.Contains("vkey: Q", screen);
        Assert.Contains("vkey: M", screen);
        Assert.Contains("vkey: OPEN", screen);
        Assert.Contains("vkey: FAREWELL", screen);
        // Each enterSingle after a move types the key under the pointer: right gives h, then up
        // gives y.
        Type("<joy moveRight>", "<wait 30>", "<joy enterSingle>", "<wait 30>", "<joy moveUp>", "<wait 30>", "<joy enterSingle>", "<wait 30>");
        Assert.Equal("hy", Typed());
        // A short push on the free X axis moves the pointer one key further, so the next press
        // adds o.
        Type("<joy joypadFreeX 1>", "<wait 20>", "<joy joypadFreeX 0>", "<wait 30>", "<joy enterSingle>", "<wait 30>");
        Assert.Equal("hyo", Typed());
    }

    [Fact]
    public void WithThePointerOnALeftClickTypesTheKeyUnderTheMouse()
    {
        File.WriteAllText(Path.Combine(myData, "Language_UNI.txt"), File.ReadAllText(Path.Combine(Scenes.dataFolder, "Language_UNI.txt")) + "[POINTER]/True/\n");
        GameStart.Boot(myData);
        Type("<wait 900>", "<joy startjoypad>", "<wait 60>", "<joy moveRight>", "<wait 40>", "<joy enter>", "<wait 400>");
        Type("<mouse 308 418>", "<mouse0>", "<wait 30>", "<mouse 444 418>", "<mouse0>", "<wait 30>");
        Assert.Equal("qe", Typed());
        // A click where no key lies adds nothing, so the text stays 'qe'.
        Type("<mouse 40 680>", "<mouse0>", "<wait 30>");
        Assert.Equal("qe", Typed());
    }

    [Fact]
    public void HeardPhrasesAreLookedUpAndTyped()
    {
        Type("<enter>", "<wait 60>", "<enter>", "<wait 90>", "<right>", "<wait 40>", "<right>", "<wait 40>", "<right>", "<wait 60>", "<down>", "<wait 40>", "<left>", "<wait 40>", "<esc>", "<wait 60>");
        // The say lines come after ctrl; the phrase 'nicks' is logged as converted to Nix and
        // typed in lower case.
        Type("<right>", "<wait 40>", "<enter>", "<wait 400>", "<ctrl>", "<wait 10>", "<say nicks>", "<wait 30>");
        Assert.Contains("converting speech input: nicks to Nix", allLog);
        Assert.Equal("nix", Typed());
        Type("<say hello>", "<wait 30>");
        Assert.Equal("hello", Typed());
        // A number phrase types nothing, so the text stays 'hello'.
        Type("<say 42>", "<wait 30>");
        Assert.Equal("hello", Typed());
    }

    static string Typed()
    {
        return string.Concat(Object.FindObjectOfType<GameManager>().allTypedSpellChars);
    }
}
