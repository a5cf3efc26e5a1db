/*
 * Saves progress by playing or by calling SaveManager directly (Collect, SaveGameplay,
 * CreateSavePoint). It then reads the gameplay, backup, platform save and build-settings files in
 * the data folder. GameStart.Boot restarts on that folder to check what a second start loads and
 * writes.
 */
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

// Saving and loading progress (SaveManager, GameManager's loadables and backups, AGSaveLoadManager, BuildSettings.txt), two starts on one data folder.
public class SaveTests : GameTest
{
    public SaveTests()
    {
        GameStart.Frames(900);
    }

    SaveManager Save()
    {
        // Looked up at each call rather than kept, so after a restart it returns the SaveManager
        // found at that time.
        return Object.FindObjectOfType<SaveManager>();
    }

    string Gameplay()
    {
        return File.ReadAllText(Path.Combine(myData, "Language_Gameplay.txt"));
    }

    [Fact]
    public void ASavePointKeepsThePartysTileAndSoulsForTheNextStart()
    {
        StartGame();
        // From (1,0): north to (1,1) and (1,2), then west onto the save point at (0,2).
        Type("<up>", "<wait 120>", "<up>", "<wait 120>", "<left>", "<wait 60>", "<up>", "<wait 200>");
        Assert.Contains("saveText: SAVE POINT CREATED!", GameStart.Screen());
        // The record holds the tile 0, 2 and the level name; souls are saved as 5.
        Assert.Contains("[SAVEPOINT]/0/2/0/crypt/True", Gameplay());
        Assert.Contains("[SOULS]/5", Gameplay());
        GameStart.Boot(myData);
        GameStart.Frames(900);
        Type("<enter>", "<wait 60>");
        Assert.Contains("top: Continue (dim)", GameStart.Screen());
        // Right selects Continue, which was dim until then; it spawns the party at the save point
        // with its 5 souls.
        Type("<right>", "<wait 40>", "<enter>", "<wait 900>");
        Assert.Contains("SPAWNING WITH SAVE POINT!", allLog);
        Assert.Contains("view: (1, 20) facing W", GameStart.Screen());
        Assert.Contains("soulsDigit0: 5", GameStart.Screen());
        Assert.Equal(new[] { "GRIM", "JOAN", "GELDA", "MORDRED" }, Save().myGameManager.allCharacterUI.Select(_c => _c.myName));
    }

    [Fact]
    public void AStartWithoutAGameplaySaveWritesAFreshOne()
    {
        // 37 souls are collected and saved, then the file is deleted: the next start must write a
        // new file and begin at 0, not at 37.
        Save().myGameManager.myManaContainer.Collect(37);
        Save().SaveGameplay();
        File.Delete(Path.Combine(myData, "Language_Gameplay.txt"));
        GameStart.Boot(myData);
        GameStart.Frames(900);
        Assert.Contains(allLog, _l => _l.StartsWith("Cannot find dynamic loadable, writing new one: Language_Gameplay.txt"));
        Assert.Equal(0, Save().myGameManager.myManaContainer.myCount);
        Save().SaveGameplay();
        Assert.Contains("[SOULS]/0", Gameplay());
    }

    [Fact]
    public void ClearSavesInTheOptionsMakesTheNextStartAFirstStart()
    {
        Save().myGameManager.myManaContainer.Collect(37);
        // Gives the clear a save point to move into the old backup.
        Save().CreateSavePoint("crypt", 2, 3, 1, false, false);
        Type("<enter>", "<wait 60>");
        Assert.Contains("top: Continue (dim)", GameStart.Screen());
        Type("<enter>", "<wait 90>");
        // Thirteen Downs reach the clear-saves entry, which Enter runs.
        for (int i = 0; i < 13; i++) Type("<down>", "<wait 30>");
        Type("<enter>", "<wait 450>");
        Assert.Contains("CLEARING SAVES COMPLETE!", allLog);
        Assert.Contains(GameStart.Screen(), _l => _l.StartsWith("creditText: "));
        // After the clear, the gameplay file holds only the four base names, one per line.
        Assert.Equal("[BASENAME]/0/GRIM\n[BASENAME]/1/JOAN\n[BASENAME]/2/GELDA\n[BASENAME]/3/MORDRED\n", Gameplay());
        // The cleared save point keeps the 2, 3, 1 and false of the CreateSavePoint call above.
        Assert.Contains("[SAVEPOINT]/2/3/1/crypt/False", File.ReadAllText(Path.Combine(myData, "Data", "Language_Gameplay_OLD_BACKUP.txt")));
        Type("<wait 600>", "<enter>", "<wait 60>");
        // With no save, the top entry is Begin rather than Continue.
        Assert.Contains("top: Begin (dim)", GameStart.Screen());
        Assert.Equal(0, Save().myGameManager.myManaContainer.myCount);
    }

    [Fact]
    public void ASavePointBacksUpTheMarkedLoadables()
    {
        Save().CreateSavePoint("crypt", 2, 3, 1, false, false);
        string backup = Path.Combine(myData, "Data", "Language_Gameplay_BACKUP.txt");
        // The gameplay backup is a full copy; the UNI file is backed up and VO_ENG is not.
        Assert.Equal(Gameplay(), File.ReadAllText(backup));
        Assert.True(File.Exists(Path.Combine(myData, "Data", "Language_UNI_BACKUP.txt")));
        Assert.False(File.Exists(Path.Combine(myData, "Data", "VO_ENG_BACKUP.txt")));
        // A second save point overwrites the backup with the new tile.
        Save().CreateSavePoint("crypt", 4, 3, 1, false, false);
        Assert.Contains("[SAVEPOINT]/4/3/1/crypt/False", File.ReadAllText(backup));
    }

    [Fact]
    public void APlatformSaveQueuedBeforeTheCreditsEndIsWrittenAfterThem()
    {
        GameStart.Boot(myData);
        // The log is cleared so the save message is checked only from this boot.
        allLog.Clear();
        GameStart.Frames(300);
        // Queued 300 frames in, the file does not exist until the options are saved, which happens
        // within the next 600 frames.
        AGSaveLoadManager.Instance.QueueSave(new QueuedOperation("Saves/Platform.sav", Encoding.UTF8.GetBytes("[SOULS]/7")));
        Assert.False(File.Exists(Path.Combine(myData, "Saves", "Platform.sav")));
        GameStart.Frames(600);
        Assert.Contains("SAVING OPTIONS!", allLog);
        Assert.Equal("[SOULS]/7", File.ReadAllText(Path.Combine(myData, "Saves", "Platform.sav")));
    }

    [Fact]
    public void DeleteOnTheStartScreenTogglesVRInBuildSettingsAndReloads()
    {
        // Delete on the start screen writes VR True and restarts, so the boot message is logged
        // twice.
        Type("<delete>", "<wait 900>");
        Assert.Equal("[VR]/True", File.ReadAllText(Path.Combine(myData, "Data", "BuildSettings.txt")).Trim());
        Assert.Equal(2, allLog.Count(_l => _l.StartsWith("RUNNING CRYPTMASTER!")));
        Assert.True(Save().doesUseVR);
        Assert.Contains(GameStart.Screen(), _l => _l.StartsWith("entry: eyboard"));
    }

    [Fact]
    public void AStorefrontInBuildSettingsIsSetUpAtBoot()
    {
        // A build-settings file naming a storefront must create the storefront manager object and
        // add the storefront to the version text.
        File.WriteAllText(Path.Combine(myData, "Data", "BuildSettings.txt"), "[VR]/False\n[STOREFRONT]/gog\n");
        GameStart.Boot(myData);
        GameStart.Frames(900);
        Assert.NotNull(GameObject.Find("STOREFRONT_MANAGER"));
        Assert.Contains("versionText: Version  1.0 GOG", GameStart.Screen());
        Type("<delete>", "<wait 900>");
        // Toggling VR rewrites the file with the VR line first and keeps the storefront line.
        Assert.Equal(new[] { "[VR]/True", "[STOREFRONT]/gog" }, File.ReadAllLines(Path.Combine(myData, "Data", "BuildSettings.txt")));
        Assert.Contains("versionText: Version  1.0 GOG", GameStart.Screen());
    }
}
