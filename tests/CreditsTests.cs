/*
 * Boots to the credits, then uses screen text and the captured log to check that a key skips them
 * to the menu and that the options menu shows them again.
 */
using Xunit;

// The credits (MenuManager.ShowCredits / SkipCredits): at boot, skipped by a key, and again from the options.
public class CreditsTests : GameTest
{
    [Fact]
    public void AKeySkipsTheBootCredits()
    {
        GameStart.Frames(450);
        Assert.Contains(GameStart.Screen(), _l => _l.StartsWith("creditText: "));
        Type("x", "<wait 150>");
        Assert.Contains("skipping Credits", allLog);
        Assert.Contains(GameStart.Screen(), _l => _l.StartsWith("entry: eyboard"));
    }

    [Fact]
    public void ViewCreditsInTheOptionsShowsThemAgain()
    {
        GameStart.Frames(900);
        Type("<enter>", "<wait 60>", "<enter>", "<wait 90>");
        // Twelve down presses move the pointer onto the entry that the following enter opens as
        // the credits.
        for (int i = 0; i < 12; i++) Type("<down>", "<wait 30>");
        Type("<enter>", "<wait 200>");
        Assert.Contains(GameStart.Screen(), _l => _l.StartsWith("creditText: "));
        Assert.DoesNotContain(GameStart.Screen(), _l => _l.StartsWith("entry: eyboard"));
    }
}
