/*
 * Holds the server configuration in static fields shared across the program; GetServerInfo
 * overwrites every one of them with fixed defaults, and until it runs the strings are null, the
 * numbers zero and the flags false.
 */
using System;
using UnityEngine;

[Serializable]
public class ServerInfo : MonoBehaviour
{
	[NonSerialized]
	public static string serverName;
	[NonSerialized]
	public static string message;
	[NonSerialized]
	public static string password;
	[NonSerialized]
	public static int port;
	[NonSerialized]
	public static int maxPlayers;
	[NonSerialized]
	public static int flagScoreLimit;
	[NonSerialized]
	public static int killScoreLimit;
	[NonSerialized]
	public static float timeLimit;
	[NonSerialized]
	public static float respawnTime;
	[NonSerialized]
	public static int maxSpectators;
	[NonSerialized]
	public static bool publish;
	[NonSerialized]
	public static bool dedicated;
	[NonSerialized]
	public static bool autoBalance;
	[NonSerialized]
	public static bool loadSharedMaps;

	// Server config info
	public static void GetServerInfo()
	{
		serverName = "CotW Server";
		message = "Message of the day.";
		password = String.Empty;
		port = 25565;
		// By default at most 16 players and 6 spectators.
		maxPlayers = 16;
		flagScoreLimit = 5;
		killScoreLimit = 30;
		timeLimit = 30;
		respawnTime = 10;
		maxSpectators = 6;
		// The defaults describe a published, non-dedicated server with auto-balance on.
		publish = true;
		dedicated = false;
		autoBalance = true;
		loadSharedMaps = false;
	}

	public void Main()
	{
	}
}
