/*
 * Checks that the hint key label follows the chosen controls, switching from ENTER to A once a
 * joypad start press sets the controls.
 */
using Xunit;

// The control hints (MiniJoypad -> MenuManager.ProcessMiniButton) follow the controls chosen at the start.
public class HintTests : GameTest
{
    public HintTests()
    {
        GameStart.Frames(900);
    }

    [Fact]
    public void KeyboardShowsKeysAndJoypadShowsButtons()
    {
        Type("<enter>", "<wait 60>");
        Assert.Contains("hintKey: ENTER", GameStart.Screen());
        Assert.Contains("KEYNAME: CONFIRM", GameStart.Screen());
        Type("<left>", "<wait 40>", "<enter>", "<wait 60>");
        // The button is held for one frame and then released, which Rewired reads as a single
        // press.
        Rewired.ReInput.players.GetPlayer(0).SetButton("startjoypad", true);
        GameStart.Frames(1);
        Rewired.ReInput.players.GetPlayer(0).SetButton("startjoypad", false);
        GameStart.Frames(60);
        Assert.Contains("WARNING: SETTING CONTROLS TO: joypad", allLog);
        Assert.Contains("hintKey: A", GameStart.Screen());
        Assert.DoesNotContain("hintKey: ENTER", GameStart.Screen());
    }
}
