/*
 * Static player identity shared by the whole program; GetPlayerInfo refills it from Global and the
 * network layer, sets ping to 9999 and logs name and ID.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerInfo : MonoBehaviour
{
	[NonSerialized]
	public static string playerName = String.Empty;
	[NonSerialized]
	public static string playerId = String.Empty;
	[NonSerialized]
	public static int license;
	[NonSerialized]
	public static string ip = String.Empty;
	[NonSerialized]
	public static int ping;
	
	// Set player info on client
	public static void GetPlayerInfo()
	{
		playerName = Global.GetPlayerName();
		playerId = Global.GetPlayerID();
		ip = Network.player.externalIP;
		ping = 9999;
		Debug.Log("Name: " + playerName + " / ID: " + playerId);
	}

	public void Main()
	{
	}
}
