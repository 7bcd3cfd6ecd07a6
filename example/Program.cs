using System;
using System.IO;

/// <summary>
/// Starts the game on the engine stand-in and plays the touch screen from standard input:
/// `click NAME`, `set NAME VALUE`, `wait SECONDS`, one a line.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        var dataPath = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "game-data-" + Guid.NewGuid().ToString("N"));
        Host.Setup(dataPath);
        Host.Start();
        Console.WriteLine("data folder: " + dataPath);
        Console.WriteLine(Host.Screen());
        string line;
        while ((line = Console.In.ReadLine()) != null)
        {
            if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            Console.WriteLine(Host.Play(line));
            Console.WriteLine(Host.Screen());
        }
        UnityEngine.Engine.Quit();
        return 0;
    }
}
