using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the game through the host, as a player would, with its saved data in a folder of its own,
    /// and keeps what the game logs.
    /// </summary>
    public sealed class TestGame : IDisposable
    {
        public readonly string DataPath;
        public readonly List<string> Log = new List<string>();

        public TestGame(string server = null, string dataPath = null)
        {
            DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "pinquest-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
            // A new start is a new app session: the collection is loaded again.
            typeof(DataSaver).GetField("alreadyLoaded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            Application.logMessageReceived += keep;
            Host.Start(server);
        }

        void keep(string condition, string stackTrace, LogType type)
        {
            Log.Add(type + ": " + condition);
        }

        /// <summary>Runs the commands; gives back what the last one printed.</summary>
        public string Do(params string[] commands)
        {
            return commands.Aggregate("", (output, command) => Host.Execute(command));
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Host.Frame();
            }
        }

        /// <summary>Runs frames until the condition holds, failing after the timeout.</summary>
        public void Until(Func<bool> condition, double seconds = 10)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < end, "timed out");
                Host.Frame();
            }
        }

        public bool Logged(string text)
        {
            return Log.Any(l => l.Contains(text));
        }

        /// <summary>Quits as the player would, and starts the game again on the same saved data.</summary>
        public TestGame Restart(string server = null)
        {
            Do("quit");
            Host.Quit();
            Dispose();
            return new TestGame(server, DataPath);
        }

        public void Dispose()
        {
            Application.logMessageReceived -= keep;
        }
    }
}
