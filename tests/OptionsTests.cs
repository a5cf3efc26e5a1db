/*
 * Opens the options menu from the start screen and changes settings with the arrow keys. It then
 * checks what is written to the data files, what is applied to the running game and what is loaded
 * after GameStart.Boot restarts on the same data folder. Language changes are checked through the
 * translated menu and version text after the game reloads itself.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The options menu (SetupOptionsMenu, GameOption, OptionsSlider) and what SaveOptions / SetOptions do with it.
public class OptionsTests : GameTest
{
    public OptionsTests()
    {
        GameStart.Frames(900);
        // Enter picks the keyboard, and Enter on the selected Options entry opens the options
        // menu.
        Type("<enter>", "<wait 60>", "<enter>", "<wait 90>");
    }

    [Fact]
    public void ChangedOptionsAreSavedAppliedAndLoadedAtTheNextStart()
    {
        Type("<left>", "<wait 40>");
        Assert.Contains("optionText: Language", GameStart.Screen());
        Type("<down>", "<wait 40>", "<down>", "<wait 40>", "<left>", "<wait 40>", "<left>", "<wait 40>", "<up>", "<wait 40>", "<up>", "<wait 40>", "<right>", "<wait 120>");
        Assert.Contains("optionText: Speech volume", GameStart.Screen());
        Type("<down>", "<wait 40>", "<left>", "<wait 40>", "<up>", "<wait 40>", "<right>", "<wait 120>", "<down>", "<wait 40>", "<right>", "<wait 40>");
        Type("<down>", "<wait 40>", "<down>", "<wait 40>", "<right>", "<wait 40>");
        GameOption resolution = Object.FindObjectOfType<MenuManager>().ReturnGameOption("[RESOLUTION]");
        // The resolution slider's selected entry must match the current screen size, written as
        // width x height.
        Assert.Equal(UnityEngine.Screen.width + "x" + UnityEngine.Screen.height, resolution.mySlider.allTranslatedOptions[resolution.currentlySelectedOption]);
        Type("<down>", "<wait 40>", "<down>", "<wait 40>", "<right>", "<wait 40>", "<right>", "<wait 40>");
        Type("<down>", "<wait 40>", "<right>", "<wait 40>", "<esc>", "<wait 60>");
        // Escape leaves the menu and saves: turn-based goes to Language_UNI.txt, and speech volume
        // and quality go to LocalSettings.txt.
        Assert.Contains("[TURNBASED]/True/", File.ReadAllLines(Path.Combine(myData, "Language_UNI.txt")));
        Assert.Contains("[SPEECHVOLUME]/60/", File.ReadAllLines(Path.Combine(myData, "Data", "LocalSettings.txt")));
        Assert.Contains("[QUALITY]/3/", File.ReadAllLines(Path.Combine(myData, "Data", "LocalSettings.txt")));
        // Quality 3 is applied at once as well.
        Assert.Equal(3, QualitySettings.qualityLevel);
        GameStart.Boot(myData);
        GameStart.Frames(300);
        SaveManager save = Object.FindObjectOfType<SaveManager>();
        Assert.True(save.turnBased);
        Assert.Equal(60f, save.speechVolume);
        // After the restart, the saved True shows as option index 0 of the turn-based slider.
        Assert.Equal(0, save.myGameManager.myMenuManager.ReturnGameOption("[TURNBASED]").currentlySelectedOption);
        GameStart.Frames(600);
        StartGame();
        // Colour option 1 tints each area by its macro map node: the crypt keeps the base, the tomb (warped to from the reveal tile) is warm.
        Assert.Contains("camera: field of view 72, tint RGBA(1.00, 1.00, 1.00, 1.00)", GameStart.Screen());
        WalkToTheReveal();
        Type("tomb", "<enter>", "<wait 60>", "<up>", "<wait 300>");
        Assert.Contains("camera: field of view 72, tint RGBA(1.00, 0.90, 0.80, 1.00)", GameStart.Screen());
    }

    [Fact]
    public void SpanishReloadsTheGameInSpanishAndEnglishBringsItBack()
    {
        // Down to Language and Right to the next language; the game reloads in Spanish over 900
        // frames, and Enter then picks the keyboard again.
        Type("<down>", "<wait 40>", "<right>", "<wait 900>", "<enter>", "<wait 60>");
        Assert.Contains("entry: pciones", GameStart.Screen());
        Assert.Contains("versionText: Versión  1.0 ", GameStart.Screen());
        // The instance Screen() is searched as one text, so this checks that the Spanish hint
        // labels and their keys appear in this order.
        Assert.Contains("KEYNAME: CONFIRMAR|hintKey: ESC|KEYNAME: ATRÁS|hintKey: TAB|KEYNAME: MAPA", Screen());
        // Back in options, Left on Language returns to English, which is saved as ENG.
        Type("<enter>", "<wait 90>", "<down>", "<wait 40>", "<left>", "<wait 900>");
        Assert.Contains("versionText: Version  1.0 ", GameStart.Screen());
        Assert.Contains("[LANGUAGE]/ENG/", File.ReadAllLines(Path.Combine(myData, "Language_UNI.txt")));
    }
}
