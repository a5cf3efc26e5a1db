/*
 * Checks start-up by stepping frames through GameStart and reading the log (allLog) and the screen
 * lines. The game runs through static GameStart calls, so parallel tests would share one game; the
 * assembly attribute turns test parallelization off.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BootTests : GameTest
{
    [Fact]
    public void BootShowsTheCreditsThenTheMainMenu()
    {
        // 300 frames reach the credits. 600 more replace them with the main menu's entries, and no
        // logged line may mention an exception.
        GameStart.Frames(300);
        Assert.Contains("LOADING IN: ENG", allLog);
        Assert.Contains(allLog, _l => _l.StartsWith("RUNNING CRYPTMASTER! VERSION: "));
        Assert.Contains(GameStart.Screen(), _l => _l.StartsWith("creditText: "));
        GameStart.Frames(600);
        List<string> screen = GameStart.Screen();
        Assert.Contains(screen, _l => _l.StartsWith("entry: eyboard"));
        Assert.Contains(screen, _l => _l.StartsWith("entry: oypad"));
        Assert.DoesNotContain(screen, _l => _l.StartsWith("creditText: "));
        Assert.DoesNotContain(allLog, _l => _l.Contains("Exception"));
    }

    [Fact]
    public void SecondBootKeepsTheDynamicLoadablesAndRewritesADeletedOne()
    {
        GameStart.Frames(120);
        Assert.Contains(allLog, _l => _l.StartsWith("Cannot find dynamic loadable, writing new one: Language_UNI.txt"));
        // Only the predictive file is deleted. The second boot from the same folder must therefore
        // skip the language file and write the predictive one again.
        File.Delete(Path.Combine(myData, "Predictive_UNI.txt"));
        GameStart.Boot(myData);
        GameStart.Frames(120);
        Assert.Contains("Found loadable: Language_UNI.txt skipping!", allLog);
        Assert.Contains(allLog, _l => _l.StartsWith("Cannot find dynamic loadable, writing new one: Predictive_UNI.txt"));
        Assert.True(File.Exists(Path.Combine(myData, "Predictive_UNI.txt")));
    }
}
