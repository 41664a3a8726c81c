// The start: loads the first scene and runs the game's frames at about 60 a second, taking the
// player's typed commands from standard input, one a line, each answered on standard output.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Program
{
	static readonly BlockingCollection<string> commands = new BlockingCollection<string>();
	static float waitUntil;

	public static int Main(string[] args)
	{
		Start(args);
		var reader = new Thread(() => { string line; while ((line = Console.ReadLine()) != null) commands.Add(line); }) { IsBackground = true };
		reader.Start();
		var clock = Stopwatch.StartNew();
		long frames = 0;
		while (!Engine.quit)
		{
			if (Time.time >= waitUntil && commands.TryTake(out var line)) Run(line);
			Engine.Frame();
			frames++;
			var ahead = frames * 1000 / 60 - clock.ElapsedMilliseconds;
			if (ahead > 0) Thread.Sleep((int)ahead);
		}
		return 0;
	}

	/// Registers the prefabs and scenes and loads the first scene, as the player does when starting the game.
	public static void Start(string[] args)
	{
		Scenes.development = args.Contains("-development");
		Prefabs.Register();
		Engine.levels = Scenes.names;
		Engine.sceneBuilder = Scenes.Build;
		Engine.LoadLevelNow("launcher");
	}

	/// Runs frames for the given game seconds without waiting for the clock (tests).
	public static void Frames(float seconds) { for (var end = Time.time + seconds; Time.time < end && !Engine.quit;) Engine.Frame(); }

	/// Prints an object and its active children, indented, with tag and world position.
	static void List(Transform t, string indent)
	{
		Console.WriteLine(indent + t.name + " [" + t.tag + "] " + t.position);
		foreach (Transform child in t) if (child.gameObject.activeSelf) List(child, indent + "  ");
	}

	/// Carries out one typed command; what it changes takes effect on the next frame.
	public static void Run(string line)
	{
		var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		string arg = words.Length > 1 ? words[1] : "", rest = words.Length > 2 ? words[2] : "";
		switch (words[0])
		{
			case "screen":
				for (int i = 0; i < GUI.last.Count; i++)
				{
					var c = GUI.last[i];
					Console.WriteLine(i + " " + c.kind + (c.enabled ? "" : " (disabled)") + " " + c.text.Replace("\n", " ") + (c.value == null || c.value is string ? "" : " = " + c.value));
				}
				Console.WriteLine("-- " + GUI.last.Count + " controls");
				break;
			case "click":
				// By text: the first enabled control with it, else the first one.
				Predicate<GUI.Control> named = c => string.Equals(c.text, (arg + " " + rest).Trim(), StringComparison.OrdinalIgnoreCase);
				int at = int.TryParse(arg, out var n) ? n : GUI.last.FindIndex(c => c.enabled && named(c)) is var e && e >= 0 ? e : GUI.last.FindIndex(named);
				if (at < 0 || at >= GUI.last.Count) { Console.WriteLine("no control " + arg + " " + rest); break; }
				GUI.clickAt = at;
				Console.WriteLine("clicked " + at + " " + GUI.last[at].kind + " " + GUI.last[at].text);
				break;
			case "type":
				GUI.typeAt = int.Parse(arg); GUI.typed = rest;
				Console.WriteLine("typed into " + arg);
				break;
			case "key":
			case "hold":
				var key = (KeyCode)Enum.Parse(typeof(KeyCode), arg, true);
				Input.Press(key, words[0] == "hold" ? float.Parse(rest, CultureInfo.InvariantCulture) : 0);
				Console.WriteLine((words[0] == "hold" ? "holding " : "pressed ") + key);
				break;
			case "mouse":
				Input.MoveMouse(float.Parse(arg, CultureInfo.InvariantCulture), float.Parse(rest, CultureInfo.InvariantCulture));
				Console.WriteLine("mouse at " + arg + " " + rest);
				break;
			case "objects":
				foreach (var go in Engine.SceneObjects().Where(g => g.activeInHierarchy && g.transform.parent == null)) List(go.transform, "");
				break;
			case "wait":
				waitUntil = Time.time + float.Parse(arg, CultureInfo.InvariantCulture);
				Console.WriteLine("waiting " + arg + "s");
				break;
			case "load":
				Application.LoadLevel(arg);
				Console.WriteLine("loading " + arg);
				break;
			case "quit":
				Application.Quit();
				break;
			default:
				Console.WriteLine("commands: screen, click N|TEXT, type N TEXT, key KEY, hold KEY SECONDS, mouse X Y, objects, wait SECONDS, load SCENE, quit");
				break;
		}
	}
}
