using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Boots the game's scenes through the start's builders, as `dotnet run --project example` does.
public class BootTests : IDisposable
{
    readonly string myData = Path.Combine(Path.GetTempPath(), "cryptmaster-test-" + Guid.NewGuid().ToString("N"));
    readonly List<string> allLog = new List<string>();

    public BootTests()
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

    [Fact]
    public void BootLoadsTheLanguageAndWritesTheLoadables()
    {
        GameStart.Frames(300);
        Assert.Contains("LOADING IN: ENG", allLog);
        Assert.Contains(allLog, _l => _l.StartsWith("RUNNING CRYPTMASTER! VERSION: "));
        Assert.True(File.Exists(Path.Combine(myData, "Language_UNI.txt")));
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<GameManager>());
    }
}
