// The host's part: starts the game and reads the player's commands, one a line, from standard input.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Host.Start(Environment.GetEnvironmentVariable("GAME_SERVER"));
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    lines.Add(line);
                }
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            // Frames run in real time between commands; the end of input quits too.
            while (!Engine.QuitRequested && !lines.IsCompleted)
            {
                if (lines.TryTake(out string line))
                {
                    Console.Write(Host.Execute(line));
                }
                else
                {
                    Host.Frame();
                }
            }
            Host.Quit();
        }
    }
}
