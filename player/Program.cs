// The player: starts the game and runs frames in real time while it reads typed commands, one a line.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Boot.Start(Options.Parse(args));
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            while (!Engine.QuitRequested)
            {
                if (lines.TryTake(out var line))
                {
                    Console.WriteLine("> " + line);
                    Console.Write(Commands.Execute(line));
                }
                else if (lines.IsCompleted) break;
                else Runner.Frame();
            }
            if (Engine.QuitRequested) Console.WriteLine("Application quit.");
            return 0;
        }
    }
}
