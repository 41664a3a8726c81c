/*
 * Tests of the chat and its server commands, played as a player plays them. Say opens the chat
 * field with Return, types into the first text field that the last drawn screen lists, and sends
 * with another Return; Said runs a tenth of a second and then searches the screen's texts. The
 * client side is a Copy in another process, driven by commands written to its input with waits
 * between them. Its printed screen is read back through Says. Dispose returns to the main menu and
 * puts back what a test changed.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

/// The chat: a line goes to every copy; commands answer by the rank that Global.ServerRank gives.
[Collection("game")]
public class ChatTests : IDisposable
{
	/// <summary>
	/// xUnit makes a new instance for each test, so this keeps the name from before each test for
	/// Dispose to restore.
	/// </summary>
	readonly string name = PlayerInfo.playerName;
	public void Dispose() { Game.Home(); PlayerInfo.playerName = name; Global.kicked = 0; }

	/// Opens the chat field, types the line and sends it, as the player does.
	static void Say(string line) { Game.Do("key Return"); Game.Do("type " + GUI.last.FindIndex(c => c.kind == "TextField*") + " " + line); Game.Do("key Return"); }
	/// <summary>
	/// The frames let the sent line reach the screen before the search, which matches any text
	/// containing the words rather than a whole control.
	/// </summary>
	static bool Said(string text) { Program.Frames(0.1f); return Game.Screen().Any(t => t.Contains(text)); }
	/// A fresh main menu, closed so that the chat shows.
	static void Home() { Game.Home(); Game.Do("key Escape"); }

	[Fact]
	public void ALineReachesTheHostWhichListsMapsPlaysMusicAndKicksTheClient()
	{
		// The in-process game hosts as "Host", so its name differs from the client copy's, which
		// is Environment.UserName.
		Game.Home();
		PlayerInfo.playerName = "Host"; // copies on one machine share the Steam name
		Game.Host(26401);
		Game.Do("key Escape");
		using var client = new Copy("chat-client");
		client.Join();
		// Escape closes the copy's menu, and each Return either opens the chat or sends it. "type
		// 1" writes into the copy's control at index 1. The waits give the other process time
		// between keys, and "screen" makes it print what it shows.
		foreach (var c in new[] { "key Escape", "wait 0.5",
			"key Return", "wait 0.5", "type 1 hello all", "wait 0.5", "key Return", "wait 0.5", "key Return", "wait 0.5", "type 1 /kick x", "wait 0.5", "key Return", "wait 0.5", "screen" }) client.Type(c);
		// The host sees the line after the sender's coloured name. The client's own /kick is
		// refused because it lacks the rank.
		Game.Until(() => Said("</color>: hello all"));
		Assert.True(client.Says("You do not have permission to kick players."));
		Say("/maps");
		Assert.True(Said(Global.FormatList(Global.GetMaps())));
		Say("/play 1");
		var music = GameObject.FindWithTag("Music").audio;
		Assert.True(music.clip.name == "1_the_rise_of_the_king" && music.isPlaying);
		// The client copy's name is the machine's user name, so this kicks it. The host then waits
		// until it has no connections.
		Say("/kick " + Environment.UserName);
		Game.Until(() => Network.connections.Length == 0);
		client.Type("wait 2"); client.Type("screen");
		Assert.True(client.Says("You were kicked."));
	}

	[Fact]
	public void BanTurnsAwayTheClientThatTakesTheLastPlace()
	{
		Game.Home();
		PlayerInfo.playerName = "Host";
		// Max Players 2 leaves one place beside the host, and the client takes it.
		Game.Host(26405, () => Game.Do("type " + Controls.After("Max Players") + " 2"));
		Game.Do("key Escape");
		using var client = new Copy("ban-client");
		client.Join();
		Game.Until(() => Network.connections.Length == 1);
		Say("/ban " + Environment.UserName);
		// Both copies run on one machine, so the ban records the loopback address.
		Game.Until(() => Said(Language.banning + " " + Environment.UserName + " @ 127.0.0.1"));
		client.Type("wait 2"); client.Type("screen"); client.Type("click OK");
		Assert.True(client.Says("You were kicked."));
		// The second join is turned away by the ban.
		client.Join(); client.Type("wait 2"); client.Type("screen");
		Game.Until(() => client.Output.Contains("You are banned from this server."));
		// Pardon takes the name out of banned.txt in the shared test folder.
		Global.Pardon(Environment.UserName);
	}

	[Fact]
	public void BanWritesTheBanListOnceAndPardonTakesTheNameOut()
	{
		Home();
		// Banning the same name and address twice must leave exactly one line for it.
		Global.Ban("Cheat", "10.0.0.9"); Global.Ban("Cheat", "10.0.0.9"); Global.Ban("Other", "10.0.0.8");
		Assert.Single(File.ReadAllLines("banned.txt"), "Cheat 10.0.0.9");
		// Commands work only on a server, as CommandsSayWhatIsWrong shows.
		Network.InitializeServer(4, 26403, false);
		Say("/pardon Cheat");
		Assert.True(Said(Language.pardoning + " Cheat"));
		// Only the two names' lines are compared, since banned.txt may hold others.
		Assert.Equal(new[] { "Other 10.0.0.8" }, File.ReadAllLines("banned.txt").Where(l => l.StartsWith("Cheat") || l.StartsWith("Other")));
		Global.Pardon("Other");
	}

	[Fact]
	public void CommandsSayWhatIsWrong()
	{
		Home();
		Say("/maps");
		Assert.True(Said(Language.cantUseCommands));
		Network.InitializeServer(4, 26404, false);
		// An unknown command is named back in capitals.
		Say("/nonsense");
		Assert.True(Said("Command NONSENSE does not exist."));
		Say("/kick");
		Assert.True(Said(Language.specifyPlayer));
		Say("/map");
		Assert.True(Said(Language.specifyMap));
	}
}
