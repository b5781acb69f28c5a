using System;
using System.Linq;

/// <summary>
/// dotnet run --project example [--play-games]: opens the start screen, then reads one command a
/// line and prints the screen after it.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        var host = new Host(args.Contains("--play-games"));
        Console.Write(host.Screen());
        string line;
        while (!host.Quit && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (line.Trim().Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            Console.Write(host.Run(line));
        }
    }
}
