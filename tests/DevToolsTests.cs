/*
 * Tests that the developer's test scenes work when opened with the typed load command. Logged
 * catches the console while a command and its frames run. The finally restores the console even if
 * the command throws. Each test loads the main menu again at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("game")]
public class DevToolsTests
{
	/// Runs the typed command and the frames after it, and returns what the game logged meanwhile.
	static string Logged(string command, float seconds)
	{
		var was = Console.Out; var log = new StringWriter();
		Console.SetOut(log);
		try { Game.Do(command, seconds); } finally { Console.SetOut(was); }
		return log.ToString();
	}

	[Fact]
	public void PathfindingFindsTheGoalAroundTheWall()
	{
		Assert.Contains("Found goal.", Logged("load TEST_PATHFINDING", 2));
		// The path is read from the script's private field by reflection.
		var path = (List<Vector3>)typeof(TEST_PATHFINDING).GetField("path", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
			.GetValue(UnityEngine.Object.FindObjectOfType(typeof(TEST_PATHFINDING)));
		// The path runs from the goal at z 12 back to the start at the origin.
		Assert.Equal(new Vector3(0, 0, 12), path[0]);
		Assert.Contains(Vector3.zero, path);
		// No collider lies between any two steps in a row, so the path goes around the wall.
		Assert.All(path.Zip(path.Skip(1)), step => Assert.False(Physics.Linecast(step.First, step.Second)));
		Game.Do("load mainmenu", 3);
	}

	[Fact]
	public void CompressionDemoWritesTheMapBackUnchanged()
	{
		var copy = Path.Combine(Game.Folder, "Maps", "decompress_test.txt");
		try
		{
			// The demo's comparison prints "True" on a line of its own. Lines are trimmed of any
			// trailing carriage return.
			Assert.Contains("True", Logged("load CompressionDemo", 0.5f).Split('\n').Select(l => l.Trim()));
			Assert.Equal(File.ReadAllBytes(Path.Combine(Game.Folder, "Maps", "templeofthewind.txt")), File.ReadAllBytes(copy));
		}
		finally { File.Delete(copy); Game.Do("load mainmenu", 3); }
	}
}
