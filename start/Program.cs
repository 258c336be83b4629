/*
 * Plays the Unity player's part: builds the scene over the data folder beside the program, then
 * runs frames at 60 a second while it takes commands from standard input (see Commands), until
 * quit, the end of input, or the game asks to quit.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// The data folder is the program's own, or the one given.
    /// </summary>
    public static void Main(string[] args)
    {
        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        Scene.realTime = true;
        Scene.Build(args.Length > 0 ? args[0] : AppContext.BaseDirectory);
        while (!EngineLoop.QuitRequested)
        {
            if (lines.TryTake(out string line))
            {
                try { if (!Commands.Run(line)) break; }
                catch (Exception e) { Console.WriteLine(e.Message); }
            }
            else if (lines.IsCompleted) break;
            else Scene.Frame();
        }
        Scene.realTime = false;
        Scene.Quit();
    }
}
