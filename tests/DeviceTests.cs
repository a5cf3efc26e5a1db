using System.Collections.Generic;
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
        Type("<joysticks 2>", "<joysticks 1>", "<wait 5>");
        Assert.DoesNotContain(GameStart.Screen(), _l => _l.StartsWith("warningText"));
        Type("<joy startjoypad>", "<wait 60>", "<joy moveRight>", "<wait 40>", "<joy enter>", "<wait 400>", "<joysticks 0>", "<wait 30>");
        List<string> screen = GameStart.Screen();
        Assert.Contains("warningText: Controller disconnected: connect a controller to continue", screen);
        Assert.Contains("entry: esume", screen);
        Type("<joysticks 1>", "<wait 30>");
        Assert.DoesNotContain(GameStart.Screen(), _l => _l.StartsWith("warningText"));
    }

    [Fact]
    public void SteamVRActionsPressTheGameButtons()
    {
        Type("<vr start>", "<wait 60>");
        Assert.Contains("WARNING: SETTING CONTROLS TO: joypad", allLog);
        Type("<vr east>", "<wait 40>", "<vr east>", "<wait 40>");
        Assert.Contains("entry: urn-based", GameStart.Screen());
        Type("<vr west>", "<wait 40>", "<vr A>", "<wait 120>");
        Assert.Contains(allLog, _l => _l.StartsWith("STARTED GAME PROCESS!"));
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
        Type("<joy moveRight>", "<wait 30>", "<joy enterSingle>", "<wait 30>", "<joy moveUp>", "<wait 30>", "<joy enterSingle>", "<wait 30>");
        Assert.Equal("hy", Typed());
    }

    [Fact]
    public void HeardPhrasesAreLookedUpAndTyped()
    {
        Type("<enter>", "<wait 60>", "<enter>", "<wait 90>", "<right>", "<wait 40>", "<right>", "<wait 40>", "<right>", "<wait 60>", "<down>", "<wait 40>", "<left>", "<wait 40>", "<esc>", "<wait 60>");
        Type("<right>", "<wait 40>", "<enter>", "<wait 400>", "<ctrl>", "<wait 10>", "<say nicks>", "<wait 30>");
        Assert.Contains("converting speech input: nicks to Nix", allLog);
        Assert.Equal("nix", Typed());
        Type("<say hello>", "<wait 30>");
        Assert.Equal("hello", Typed());
        Type("<say 42>", "<wait 30>");
        Assert.Equal("hello", Typed());
    }

    static string Typed()
    {
        return string.Concat(Object.FindObjectOfType<GameManager>().allTypedSpellChars);
    }
}
