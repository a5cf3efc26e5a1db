using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// Boots the game's scenes through the start's builders into a fresh data folder, as `dotnet run --project example` does.
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Each test instance gets its own data folder, so saves and the language file written by one
    /// test never reach another; Dispose deletes it.
    /// </summary>
    protected readonly string myData = Path.Combine(Path.GetTempPath(), "cryptmaster-test-" + Guid.NewGuid().ToString("N"));
    protected readonly List<string> allLog = new List<string>();

    protected GameTest()
    {
        Directory.CreateDirectory(myData);
        GameStart.Boot(myData);
        // Set after Boot, so allLog holds only what is logged from here on.
        UnityHost.log = allLog.Add;
    }

    public void Dispose()
    {
        // Puts the console back so later logging doesn't land in this disposed test's list.
        UnityHost.log = Console.WriteLine;
        Directory.Delete(myData, true);
    }

    // From the main menu: chooses the keyboard and starts a real-time (1) or turn-based (2) game in the crypt.
    protected void StartGame(int _mode = 1)
    {
        Type("<enter>", "<wait 60>");
        for (int i = 0; i < _mode; i++) Type("<right>", "<wait 40>");
        Type("<enter>", "<wait 900>");
    }

    // From the crypt's start to the tile whose event reveals the tomb (west of the door tile, facing west).
    protected void WalkToTheReveal()
    {
        Type("<up>", "<wait 120>", "<up>", "<wait 120>", "<left>", "<wait 60>", "<up>", "<wait 120>");
    }

    // Runs frames until the game is ready, at most _frames.
    protected static void Until(Func<bool> _ready, int _frames)
    {
        // Runs in batches of 5 frames, so _frames 183 runs 185. The assert checks once more after
        // the last batch.
        for (int i = 0; i < _frames && !_ready(); i += 5)
        {
            GameStart.Frames(5);
        }
        Xunit.Assert.True(_ready());
    }

    // What the screen shows, one text after another.
    protected static string Screen()
    {
        return string.Join("|", GameStart.Screen());
    }

    // Types the lines as the start reads them from stdin; false once the game has quit.
    protected bool Type(params string[] _lines)
    {
        foreach (string line in _lines)
        {
            // The echo is discarded. Lines after the one that quits are never sent.
            if (!GameStart.Run(line, TextWriter.Null)) return false;
        }
        return true;
    }
}
