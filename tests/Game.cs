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
	public static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
	public Game()
	{
		CopyMaps(Folder);
		Environment.CurrentDirectory = Folder;
		Environment.SetEnvironmentVariable("MASTERSERVER_DIR", Path.Combine(Folder, "masterserver"));
		Environment.SetEnvironmentVariable("STEAM_STANDIN_DIR", Path.Combine(Folder, "steam"));
		Program.Start(new string[0]);
		Program.Frames(8);
	}
	/// Puts the shipped maps into a copy's Maps/ folder.
	public static void CopyMaps(string folder)
	{
		Directory.CreateDirectory(Path.Combine(folder, "Maps"));
		foreach (var map in Directory.GetFiles(Path.Combine(Root, "Maps"))) File.Copy(map, Path.Combine(folder, "Maps", Path.GetFileName(map)), true);
	}
	/// Hosts templeofthewind through the host screen on this port, after the other fields that settings types.
	public static void Host(int port, Action settings = null)
	{
		Do("click Host Game");
		Do("type " + Controls.After("Port") + " " + port);
		settings?.Invoke();
		if (!Global.mapCycle.Contains("templeofthewind")) Do("click templeofthewind");
		Do("click Launch");
		Do("click Yes", 5);
	}
	/// Brings the game back to a fresh main menu, as a test's starting point.
	public static void Home()
	{
		if (Network.peerType != NetworkPeerType.Disconnected) { Network.Disconnect(200); Program.Frames(1); }
		Application.LoadLevel("mainmenu");
		Program.Frames(5);
	}
	/// Runs the game until it happens (other copies answer in real time), failing with the screen after the time runs out.
	public static void Until(Func<bool> done, int seconds = 60)
	{
		for (var end = DateTime.Now.AddSeconds(seconds); !done(); Thread.Sleep(10)) { Assert.True(DateTime.Now < end, "timed out at: " + string.Join(" | ", Screen())); Program.Frames(0.05f); }
	}
	/// Types a command as the player does, then lets the game run for a while.
	public static void Do(string command, float seconds = 0.5f) { Program.Run(command); Program.Frames(seconds); }
	public static string[] Screen() { return GUI.last.Select(c => c.text).ToArray(); }
	public static bool Shows(string text) { return GUI.last.Any(c => string.Equals(c.text, text, StringComparison.OrdinalIgnoreCase)); }
}

/// Another running copy of the game, started as the player starts it, in a folder of its own.
public sealed class Copy : IDisposable
{
	readonly Process process;
	readonly System.Text.StringBuilder output = new System.Text.StringBuilder();
	public readonly string Folder;
	public Copy(string name, params string[] args)
	{
		Folder = Path.Combine(Game.Folder, name);
		Game.CopyMaps(Folder);
		var info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "host.dll") + "\" " + string.Join(" ", args))
		{ WorkingDirectory = Folder, RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
		info.Environment["MASTERSERVER_DIR"] = Path.Combine(Game.Folder, "masterserver");
		info.Environment["STEAM_STANDIN_DIR"] = Path.Combine(Game.Folder, "steam");
		process = Process.Start(info);
		process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
		process.BeginOutputReadLine();
	}
	public string Output { get { lock (output) return output.ToString(); } }
	public void Type(string command) { process.StandardInput.WriteLine(command); }
	/// Joins the first server that Join Game lists, as the player does.
	public void Join() { foreach (var c in new[] { "wait 8", "click Join Game", "wait 2", "click 17", "wait 1", "click Join", "wait 1", "click Yes", "wait 5" }) Type(c); }
	/// Waits until the copy has printed the text (or the time runs out) and says whether it did.
	public bool Says(string text, int seconds = 30)
	{
		for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(100)) if (Output.Contains(text)) return true;
		return false;
	}
	public int Exit(int seconds = 30) { process.WaitForExit(seconds * 1000); return process.HasExited ? process.ExitCode : -1; }
	public void Dispose() { if (!process.HasExited) process.Kill(true); process.Dispose(); }
}

public static class Controls
{
	/// The index of the first control after the label with this text (a field's label comes just before it).
	public static int After(string label) { return GUI.last.FindIndex(c => c.text == label) + 1; }
}
