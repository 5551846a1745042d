// The start: boots the game headless and plays it from typed lines on stdin.
//   dotnet example/bin/Debug/net10.0/Example.dll --data <folder>
//   click <path> | drag <path> <path> | wait <seconds> | look [path] | host <what> <arg1> <arg2> [extra] | quit
// Paths go from a root ("Canvas/MenuBarBottom/ButtonUndo"); cards are "card:QH", "card:10S", "card:AD".
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        int i = Array.IndexOf(args, "--data");
        string data = i >= 0 && i + 1 < args.Length ? args[i + 1] : Path.Combine(Path.GetTempPath(), "sol-data");
        Start.Boot(Path.GetFullPath(data));
        EngineLoop.Run(0.5f);
        string line;
        while ((line = Console.ReadLine()) != null && Run(line.Trim()))
        {
        }
        return 0;
    }

    /// Runs one command; false on quit.
    public static bool Run(string line)
    {
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }
        Console.WriteLine("> " + line);
        switch (words[0])
        {
            case "click":
            case "drag":
                bool found = words[0] == "click" ? words.Length == 2 && Start.Click(words[1])
                    : words.Length == 3 && Start.Drag(words[1], words[2]);
                if (!found)
                {
                    Console.WriteLine("no active object at " + string.Join(" ", words, 1, words.Length - 1));
                }
                // Short enough that four taps fit in two seconds.
                EngineLoop.Run(0.25f);
                break;
            case "wait":
                float seconds;
                if (words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                {
                    EngineLoop.Run(seconds);
                }
                break;
            case "host":
                // What the Android app would send: host <what> <arg1> <arg2> [extra].
                if (words.Length >= 4)
                {
                    int what = int.Parse(words[1]);
                    if (what == 4005 || what == 4016)
                    {
                        Console.WriteLine("purchases are answered by the billing stand-in, which answers unpaid");
                    }
                    else
                    {
                        AndroidHost.Host.Send(what, int.Parse(words[2]), int.Parse(words[3]), words.Length > 4 ? string.Join(" ", words, 4, words.Length - 4) : string.Empty);
                    }
                }
                EngineLoop.Run(0.25f);
                break;
            case "look":
                Console.Write(Start.Look(words.Length > 1 ? line.Substring(line.IndexOf(' ') + 1).Trim() : null));
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("commands: click <path> | drag <path> <path> | wait <seconds> | look [path] | host <what> <arg1> <arg2> [extra] | quit");
                break;
        }
        return true;
    }
}
