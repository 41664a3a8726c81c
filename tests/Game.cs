// Runs one copy of the game in this test process (its state is static, as the engine's is), in a
// folder of its own, started as the player starts it; and copies in other processes for the network.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

[CollectionDefinition("game", DisableParallelization = true)]
public class GameCollection : ICollectionFixture<Game> { }

public class Game
{
	public static readonly string Folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
	public Game()
	{
		Directory.CreateDirectory(Folder);
		Environment.CurrentDirectory = Folder;
		Environment.SetEnvironmentVariable("MASTERSERVER_DIR", Path.Combine(Folder, "masterserver"));
		Environment.SetEnvironmentVariable("STEAM_STANDIN_DIR", Path.Combine(Folder, "steam"));
		Program.Start(new string[0]);
		Program.Frames(8);
	}
	/// Types a command as the player does, then lets the game run for a while.
	public static void Do(string command, float seconds = 0.5f) { Program.Run(command); Program.Frames(seconds); }
	public static string[] Screen() { return GUI.last.Select(c => c.text).ToArray(); }
	public static bool Shows(string text) { return GUI.last.Any(c => string.Equals(c.text, text, StringComparison.OrdinalIgnoreCase)); }
}
