/*
 * Tests of hosting through the host screen and of the checks on server values. Hosting writes
 * server.txt and adds an entry to the master server folder that Game sets up. Leaving the game
 * takes that entry away.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("game")]
public class HostTests
{
	[Fact]
	public void HostingListsTheServerAndLeavingReturnsToTheMainMenu()
	{
		Game.Home();
		// Hosting types into the fields found after these labels before it launches.
		Game.Host(26100, () => { Game.Do("type " + Controls.After("Server Name") + " Test Server"); Game.Do("type " + Controls.After("Max Players") + " 4"); });
		Assert.True(Network.isServer);
		Assert.Equal("gamelevel", Application.loadedLevelName);
		Assert.True(Game.Shows("LEAVE GAME"));
		Assert.Contains("name=Test Server", File.ReadAllLines("server.txt"));
		Assert.Contains("maxPlayers=4", File.ReadAllLines("server.txt"));
		// Every file in the master server folder is read, and one must name the server and its
		// port.
		Assert.Contains(Directory.GetFiles(Path.Combine(Game.Folder, "masterserver")).Select(File.ReadAllText), l => l.Contains("Test Server") && l.Contains("26100"));
		Game.Do("click Leave Game");
		Game.Do("click Yes", 4);
		Assert.False(Network.isServer);
		Assert.True(Game.Shows("JOIN GAME"));
		// After leaving, no file may still name the server.
		Assert.DoesNotContain(Directory.GetFiles(Path.Combine(Game.Folder, "masterserver")).Select(File.ReadAllText), l => l.Contains("Test Server"));
	}

	[Fact]
	public void ServerValuesAreClampedAndTheMapCycleKeepsOnlyMapsThatExist()
	{
		// Each value is out of range. They come back as 0.1, 1024, 1, 1 and 0, as the asserts
		// below check.
		ServerInfo.timeLimit = 0; ServerInfo.maxPlayers = 5000; ServerInfo.flagScoreLimit = 0; ServerInfo.respawnTime = 0; ServerInfo.maxSpectators = -3;
		Global.ClampServerValues();
		Assert.Equal(0.1f, ServerInfo.timeLimit);
		Assert.Equal(1024, ServerInfo.maxPlayers);
		Assert.Equal(1, ServerInfo.flagScoreLimit);
		Assert.Equal(1f, ServerInfo.respawnTime);
		Assert.Equal(0, ServerInfo.maxSpectators);
		// The map cycle is kept here and put back at the end, since it is shared static state.
		ServerInfo.GetServerInfo();
		var kept = Global.mapCycle;
		Global.mapCycle = new[] { "nosuchmap", "templeofthewind" };
		Global.FilterMapCycle();
		// The map that does not exist is dropped.
		Assert.Equal(new[] { "templeofthewind" }, Global.mapCycle);
		// With one map left, the next index after 0 is 0 again.
		Assert.Equal(0, Global.Next(0, Global.mapCycle));
		Global.mapCycle = kept;
	}
}
