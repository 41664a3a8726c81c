/*
 * Tests that the in-process game joins servers hosted by other copies and is refused where it
 * should be. Host writes server.txt, mapcycle.txt and banned.txt into a copy's folder before
 * starting that copy, then drives its host screen. Listed waits until the master server lists the
 * port. Pick joins from the server list, and Direct joins through the direct dialog. Dialog checks
 * that a refusal shows on the main menu and stays until OK.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

/// The in-process game joins servers hosted by other copies (as "Joiner": copies on one machine share the Steam name).
[Collection("game")]
public class JoinTests : IDisposable
{
	/// <summary>
	/// The values are captured before the constructor changes the name, so Dispose can restore
	/// them.
	/// </summary>
	readonly string name = PlayerInfo.playerName, version = Global.currentGameVersion;
	public JoinTests() { Game.Home(); PlayerInfo.playerName = "Joiner"; }
	public void Dispose()
	{
		// The game quits only if a test left it connected or away from the main menu.
		if (Network.peerType != NetworkPeerType.Disconnected || Application.loadedLevelName != "mainmenu") { Global.QuitGame(false); Program.Frames(2); }
		PlayerInfo.playerName = name; Global.currentGameVersion = version; Global.kicked = 0;
	}

	/// A copy that hosts through its host screen, with this server.txt (and banned.txt).
	static Copy Host(string server, int port, string password = "", int maxPlayers = 8, string banned = "")
	{
		var dir = Directory.CreateDirectory(Path.Combine(Game.Folder, server)).FullName;
		// publish=True is what lets Listed find the server on the master server.
		File.WriteAllText(Path.Combine(dir, "server.txt"), $"name={server}\nmessage=Hi\npassword={password}\nport={port}\nmaxPlayers={maxPlayers}\nflagScoreLimit=5\nkillScoreLimit=30\ntimeLimit=30\nrespawnTime=10\nmaxSpectators=6\npublish=True\ndedicated=False\nautoBalance=True\nloadSharedMaps=False");
		File.WriteAllText(Path.Combine(dir, "mapcycle.txt"), "templeofthewind");
		File.WriteAllText(Path.Combine(dir, "banned.txt"), banned);
		var copy = new Copy(server);
		// The first wait gives the new process time to reach its main menu.
		foreach (var c in new[] { "wait 8", "click Host Game", "wait 1", "click Launch", "wait 1", "click Yes" }) copy.Type(c);
		return copy;
	}
	/// <summary>
	/// The list is requested again on each poll, so a server that starts late still shows up.
	/// </summary>
	static void Listed(int port) { Game.Until(() => { MasterServer.RequestHostList(Global.gameString); return MasterServer.PollHostList().Any(h => h.port == port); }); }
	static bool OnMenu() { return Application.loadedLevelName == "mainmenu" && Network.peerType == NetworkPeerType.Disconnected && Game.Shows("JOIN GAME"); }
	static void Pick(string server)
	{
		Game.Do("click Join Game");
		Game.Until(() => Game.Screen().Any(t => t.Contains(server)));
		// This clicks the control just before the first text that contains the server's name.
		Game.Do("click " + (Array.FindIndex(Game.Screen(), t => t.Contains(server)) - 1));
		Game.Do("click Join");
		Game.Do("click Yes");
	}
	static void Direct(int port, string password = "")
	{
		Game.Do("click Join Game");
		Game.Do("click Direct");
		Game.Do("type " + Controls.After("IP Address:") + " 127.0.0.1");
		Game.Do("type " + Controls.After("Port:") + " " + port);
		Game.Do("type " + Controls.After("Password:") + " " + password);
		// This clicks the control right after the password field.
		Game.Do("click " + (Controls.After("Password:") + 1));
	}
	/// The dialog shows on the main menu and stays until OK.
	static void Dialog(string text)
	{
		Game.Until(() => Game.Shows(text) && Game.Shows("JOIN GAME"));
		// One more frame shows whether the dialog stays rather than showing for a single frame.
		Program.Frames(1);
		Assert.True(Game.Shows(text));
		Game.Do("click OK");
		Assert.True(OnMenu() && !Game.Shows(text));
	}

	[Fact]
	public void AClientJoinsAListedServerAndBothListThePlayer()
	{
		using var server = Host("Join Server", 26220);
		Listed(26220);
		Pick("Join Server");
		Game.Until(() => Network.isClient && Application.loadedLevelName == "gamelevel" && Game.Shows("LEAVE GAME"));
		Game.Do("click Spectate");
		// Spectate joins the game, and the server then lists the name among its spectators.
		Game.Until(() => Global.ReturnSpectatorPlayerNames().Contains("Joiner"));
		// Tab is pressed twice, with a wait, before the copy prints its screen.
		foreach (var c in new[] { "key Tab", "wait 1", "key Tab", "wait 1", "screen" }) server.Type(c);
		Assert.True(server.Says("Label Joiner"));
		Game.Do("key Tab");
		Assert.True(Game.Shows("Joiner"));
		Game.Do("click Leave Game");
		Game.Do("click Yes");
		Game.Until(OnMenu);
	}

	[Fact]
	public void AWrongPasswordAndAFullServerAreRefused()
	{
		using Copy locked = Host("Locked Server", 26221, password: "secret"), full = Host("Full Server", 26222, maxPlayers: 1);
		Listed(26221); Listed(26222);
		Pick("Locked Server");
		Game.Do("type " + Controls.After("Enter password:") + " wrong");
		Game.Do("click OK");
		Dialog("Password incorrect.");
		Direct(26222);
		Dialog("Server is full.");
	}

	[Fact]
	public void TheServerTurnsAwayABannedAddressAnotherVersionAndATakenName()
	{
		using Copy banning = Host("Banning Server", 26223, banned: "Joiner 127.0.0.1"), other = Host("Other Server", 26224);
		Listed(26223); Listed(26224);
		Direct(26223);
		Dialog("You are banned from this server.");
		// The host copy reports its own version, 1.0, to a client whose version differs.
		Global.currentGameVersion = "0.9";
		Direct(26224);
		Dialog("Server version: 1.0");
		Global.currentGameVersion = version;
		// This takes the host copy's name, so the server refuses it as taken.
		PlayerInfo.playerName = Environment.UserName; // the host copy's name
		Direct(26224);
		Dialog(Language.nameInUse);
	}

	[Fact]
	public void AClearedPortFieldKeepsTheDirectDialog()
	{
		Game.Do("click Join Game");
		Game.Do("click Direct");
		// An empty port is typed with almost no frames after it.
		Game.Do("type " + Controls.After("Port:") + " ", 0.01f);
		Assert.True(Game.Shows("Join") && Game.Shows("Cancel"));
		Assert.Equal(0, Global.directPort);
		// The port is set back for the tests that follow.
		Global.directPort = 25565;
	}

	[Fact]
	public void NoServerThereCannotBeJoinedAndAServerGoingAwayLosesTheConnection()
	{
		// Nothing listens on this port yet, so the connection fails.
		Direct(26225);
		Dialog("Can't connect to server.");
		using (Host("Going Server", 26225))
		{
			Listed(26225);
			Direct(26225);
			Game.Until(() => Network.isClient && Game.Shows("LEAVE GAME"));
		}
		Dialog("Connection lost.");
	}
}
