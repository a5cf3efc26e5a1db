// Runs Cryptmaster from the command line: stdin is the keyboard, stdout the game's log and screen.
using System;
using System.IO;

public static class Program
{
    public static int Main(string[] _args)
    {
        string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".cryptmaster");
        for (int i = 0; i < _args.Length - 1; i++)
        {
            if (_args[i] == "--data") data = _args[i + 1];
        }
        Scenes.isEditor = Array.IndexOf(_args, "--editor") >= 0;
        SteamManager.Initialized = Array.IndexOf(_args, "--steam") >= 0;
        Directory.CreateDirectory(data);
        GameStart.Boot(data);
        string line;
        while ((line = Console.In.ReadLine()) != null)
        {
            if (!GameStart.Run(line, Console.Out)) return 0;
        }
        GameStart.Frames(10);
        return 0;
    }
}
