using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// Boots the game's scenes through the start's builders into a fresh data folder, as `dotnet run --project example` does.
public abstract class GameTest : IDisposable
{
    protected readonly string myData = Path.Combine(Path.GetTempPath(), "cryptmaster-test-" + Guid.NewGuid().ToString("N"));
    protected readonly List<string> allLog = new List<string>();

    protected GameTest()
    {
        Directory.CreateDirectory(myData);
        GameStart.Boot(myData);
        UnityHost.log = allLog.Add;
    }

    public void Dispose()
    {
        UnityHost.log = Console.WriteLine;
        Directory.Delete(myData, true);
    }

    // From the main menu: chooses the keyboard and starts a real-time game in the crypt.
    protected void StartGame()
    {
        Type("<enter>", "<wait 60>", "<right>", "<wait 40>", "<enter>", "<wait 900>");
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
            if (!GameStart.Run(line, TextWriter.Null)) return false;
        }
        return true;
    }
}
