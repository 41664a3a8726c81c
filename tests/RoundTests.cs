using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

/// A round on templeofthewind: Allies spawn at x=-5, Axis at x=5 (spawn z=2, flag z=7, goal z=12).
[Collection("game")]
public class RoundTests : IDisposable
{
	readonly string name = PlayerInfo.playerName;
	public void Dispose() { Game.Home(); Global.desiredTeam = 1; PlayerInfo.playerName = name; }

	/// Hosts templeofthewind through the host screen with these limits.
	static Level Host(int port, int flagLimit, float respawn = 10, int killLimit = 30)
	{
		Game.Home();
		Game.Host(port, () =>
		{
			Game.Do("type " + Controls.After("Flag Score Limit") + " " + flagLimit);
			Game.Do("type " + Controls.After("Kill Score Limit") + " " + killLimit);
			Game.Do("type " + Controls.After("Respawn Time") + " " + respawn);
		});
		Game.Until(() => Global.loadingIsDone && Level.flags.Length == 2);
		return Global.ReturnLevelScript();
	}
	/// Spawns through the Player screen and waits for the next wave.
	static Player Spawn(int team)
	{
		Global.desiredTeam = team;
		Game.Do("click Player");
		Game.Do("click Spawn");
		Game.Until(() => Global.ReturnMyPlayer() && !Me.dead);
		return Me;
	}
	/// Lets the game run for this long in real time (the other copy's pace).
	static void Pass(double seconds) { for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(10)) Program.Frames(0.02f); }
	static Player Me { get { return Global.ReturnMyPlayer().GetComponent<Player>(); } }
	static GameFlag Flag(int team) { return Level.flags.Select(f => f.GetComponent<GameFlag>()).First(f => f.team == team); }
	static string Chat { get { return (string)typeof(ChatBox).GetField("chatContent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(GameObject.FindWithTag("Menu").GetComponent<ChatBox>()); } }

	[Fact]
	public void AClientTakesTheHostTeamsFlagAndScoresAndTheRoundEndsOnBoth()
	{
		PlayerInfo.playerName = "Host"; // copies on one machine share the Steam name, which the server turns away
		Host(26610, 1);
		Spawn(1);
		using var client = new Copy("round-client");
		client.Join();
		foreach (var c in new[] { "click Player", "wait 1", "click Allies", "wait 1", "click Axis", "wait 1", "click Spawn" }) client.Type(c);
		Player them = null;
		Game.Until(() => (them = GameObject.FindGameObjectsWithTag("Axis").Select(g => g.GetComponent<Player>()).FirstOrDefault(p => p && !p.dead)) != null, 60);
		Assert.True(Vector3.Distance(new Vector3(5, 1, 2), them.transform.position) < 0.5f, "spawned at " + them.transform.position);
		// The client walks forward to its flag's row, then sideways along it to the host team's flag, back, and on into its goal.
		void Step(string key, float hold, Func<bool> until) { for (int i = 0; i < 8 && !until(); i++) { client.Type("hold " + key + " " + hold); Pass(2); } Assert.True(until(), key + " " + them.transform.position); }
		Step("W", 0.25f, () => them.transform.position.z > 6.2);
		Step("A", 0.5f, () => Flag(1).carrier == them.networkView.viewID);
		Assert.Contains(Game.Screen(), t => t.Contains("has the ALLIES flag!"));
		Step("D", 0.5f, () => them.transform.position.x > 4);
		Step("W", 0.5f, () => Level.gameEnded);
		Assert.Equal(1, Level.axisScore);
		Assert.Contains(them.playerName + " captured the ALLIES flag!", Chat);
		Game.Until(() => Game.Shows("Axis wins!"));
		client.Type("screen");
		Assert.True(client.Says("Axis wins!"));
		// Then the next map of the cycle loads, on the client too.
		Game.Until(() => !Level.gameEnded && Global.loadingIsDone);
		Assert.True(client.Says("Changing level..."));
	}

	[Fact]
	public void ASpectatorStopsWhenTheMenuOpensWhileAKeyIsHeld()
	{
		Host(26612, 5);
		Game.Do("click Spectate", 1);
		var me = Global.ReturnMyPlayer().transform;
		Game.Do("hold W 2");
		Game.Do("key Escape", 2);
		Assert.True(Game.Shows("SPECTATE"));
		var at = me.position;
		Game.Do("wait 1", 1);
		Assert.True(Vector3.Distance(at, me.position) < 0.5f, at + " to " + me.position);
		Game.Do("key Escape"); // the menu closed again, as the other tests leave it
	}

	[Fact]
	public void CapturesAndKillsAddToOneTeamScoreAndEachLimitEndsTheRound()
	{
		var level = Host(26611, 2, 1, 2);
		var me = Spawn(1);
		Global.desiredTeam = 2;
		level.SpawnAIPlayer();
		Player bot = null;
		void Kill()
		{
			Game.Until(() => (bot = GameObject.FindGameObjectsWithTag("Axis").Select(g => g.GetComponent<Player>()).FirstOrDefault(p => p && !p.dead)) != null);
			// Damage type 3 kills whatever the robot's random upgrade (armour) is.
			bot.RequestHit(9999, 3, me.networkView.viewID);
			Program.Frames(0.1f);
			Assert.True(bot.dead);
		}
		// On a map with flags a kill is worth nothing (killValue 0); it is only announced.
		Kill();
		Assert.Equal(0, Level.killValue);
		Assert.Equal(0, Level.alliesScore);
		Assert.Contains(me.playerName + " killed " + bot.playerName + ".", Chat);
		// A capture below the flag limit scores and sends the flag home, out of play for 5 seconds.
		var axisFlag = Flag(2);
		level.networkView.RPC("CaptureFlag", RPCMode.All, axisFlag.myId, axisFlag.startPos, axisFlag.startRot, me.playerName, Level.alliesScore + Level.flagValue);
		Program.Frames(0.1f);
		Assert.Equal(1, Level.alliesScore);
		Assert.False(Level.gameEnded || axisFlag.enabled || axisFlag.collider.enabled);
		Game.Do("wait 1", 5);
		Assert.True(axisFlag.enabled && axisFlag.collider.enabled);
		// On a map without flags a kill is worth 1: this one brings the same team score to the kill limit.
		Level.killValue = 1;
		Kill();
		Game.Until(() => Game.Shows(Language.alliesWin));
		Assert.True(Level.gameEnded);
		Assert.Equal(new[] { 1, 0, 2, 0 }, new[] { Level.alliesTotal, Level.axisTotal, Level.alliesScore, Level.axisScore });
		Assert.False(me.dead);
	}

	[Fact]
	public void ADeadPlayerComesBackAtTheNextWaveAndADroppedFlagGoesHome()
	{
		Host(26612, 5, 5);
		var me = Spawn(1);
		var axisFlag = Flag(2);
		// Touching the enemy flag takes it; the drop key drops it.
		me.rigidbody.position = axisFlag.transform.position;
		Program.Frames(0.2f);
		Assert.Equal(me.networkView.viewID, axisFlag.carrier);
		Game.Do("key F");
		Assert.Equal(NetworkViewID.unassigned, axisFlag.carrier);
		Assert.Contains(me.playerName + " dropped the AXIS flag!", Chat);
		// Falling out of the map with it: the world kill box kills, and the flag drops where the player died.
		Game.Do("wait 1", 1.5f);
		me.rigidbody.position = axisFlag.transform.position;
		Program.Frames(0.2f);
		Assert.Equal(me.networkView.viewID, axisFlag.carrier);
		me.rigidbody.position = new Vector3(20, 0, 0);
		Game.Until(() => me.dead);
		var died = Time.timeSinceLevelLoad;
		Assert.Contains(me.playerName + " hit the ground too hard.", Chat);
		Assert.True(axisFlag.carrier == NetworkViewID.unassigned && axisFlag.transform.position.y < -400);
		Game.Until(() => Game.Shows("Next wave: " + Level.respawnTimeString) && Level.respawnTimeString != "");
		// Back at the first wave (every 5 seconds from the level's start) that comes 3 seconds or more after death.
		Game.Until(() => !me.dead);
		var back = Time.timeSinceLevelLoad;
		Assert.InRange(back % 5, 0, 0.2f);
		Assert.InRange(back - died, 3, 8.1f);
		Assert.True(Vector3.Distance(new Vector3(-5, 1, 2), me.transform.position) < 0.5f, "respawned at " + me.transform.position);
		Assert.Equal(100, me.health);
		// The dropped flag is returned when its time runs out.
		Game.Until(() => axisFlag.transform.position == axisFlag.startPos);
		Assert.Contains("The AXIS flag was returned!", Chat);
	}
}
