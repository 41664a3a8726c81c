/*
 * Connects Unity's legacy networking callbacks to the game's chat, menus and level script. When a
 * client joins, it resets Global.kicked, sends its version and name to the server and starts the
 * level's client coroutine. Disconnects and failed connections wait half a second, store a code in
 * Global.kicked and load the main menu. On the server, players who join or leave are cleaned up
 * and the server is published again. PerformConnectionTest calls TestConnection every 0.3 seconds
 * until that method sets Global.doneConnectionTest and Global.useNat.
 */
using UnityEngine;
using System.Collections;
using System;
using Boo.Lang.Runtime;

public class Networking : MonoBehaviour {

	public ChatBox chatScript;
	public MainMenu mainMenuScript;
	public DialogBox dialogScript;
	
	private string testMessage = "Test in progress";
	/// <summary>
	/// probingPublicIP and testTimer carry the blocked-port NAT probe from one poll of
	/// TestConnection to the next.
	/// </summary>
	private bool probingPublicIP = false;
	private ConnectionTesterStatus connectionTestResult = ConnectionTesterStatus.Undetermined;
	private float testTimer;
		
	void Start()
	{
		// Until a connection test has finished, NAT is assumed to be needed only when the machine
		// has no public address; TestConnection overwrites this later.
		if(!Global.doneConnectionTest) Global.useNat = !Network.HavePublicAddress ();
	}
	
	void OnConnectedToServer () {
		Global.kicked = 0;
		chatScript.ClearChat();
		// Only the server gets the version and name check, and it also receives the player's
		// external IP.
		networkView.RPC("VersionAndNameCheck", RPCMode.Server, Global.currentGameVersion, PlayerInfo.playerName, Network.player.externalIP);
		networkView.RPC("SendChat", RPCMode.Others, "<i>" + PlayerInfo.playerName + " joined the game.</i>");
		StartCoroutine(Global.ReturnLevelScript().ClientStart());
	}
	
	void OnServerInitialized () {
		// There is one name slot per allowed player; the host's own name is stored under index -1.
		Global.players = new string[ServerInfo.maxPlayers];
		Global.SetPlayer(-1, PlayerInfo.playerName);
	}
	
	System.Collections.IEnumerator OnDisconnectedFromServer (NetworkDisconnection info) {
		// The half-second wait lets the disconnect finish before the main menu is loaded.
		yield return new WaitForSeconds(0.5f);
		switch(info)
		{
			case NetworkDisconnection.Disconnected:	break;
			// Only a lost connection shows a dialog, opened by the main menu once loaded (loading
			// closes any dialog open before); a normal disconnect goes back to the menu quietly.
			case NetworkDisconnection.LostConnection:	Global.kicked = 10; break;
		}
		Debug.Log ("Disconnected.");
		chatScript.ClearChat();

		if(Application.loadedLevelName != "mainmenu") Global.LoadLevel("mainmenu");
	}
	
	void OnPlayerConnected (NetworkPlayer player) {
		if(Network.isServer)
		{
			Global.CleanupPlayer(player);
			Global.PublishServer();
		}
	}
	
	void OnPlayerDisconnected (NetworkPlayer player) {
		if(Network.isServer)
		{
			// Once the game has ended, a leaving player gets no cleanup here.
			if(!Level.gameEnded)
			{
				// If the player's object still exists, its flags are dropped through its network
				// view ID before the cleanup.
				if(Global.ReturnPlayer(player)) Global.ReturnLevelScript().RequestDropFlag(Global.ReturnPlayer(player).networkView.viewID, Vector3.zero); //Remove Flags
				Global.CleanupPlayer(player);
				Global.PublishServer();
				// The player's slot index comes from parsing NetworkPlayer.ToString(), and setting
				// an empty name clears that slot.
				Global.SetPlayer(Global.StringToInt(player.ToString()), string.Empty);
				StartCoroutine(Global.ReturnLevelScript().RemovePlayerMaps());
			}
		}
	}
		
	System.Collections.IEnumerator OnFailedToConnect (NetworkConnectionError error) {
		// Only clients react, using the same half-second wait and main-menu load as the disconnect
		// path, with codes 6 to 9.
		if(!Network.isServer)
		{
			yield return new WaitForSeconds(0.5f);
			
			switch(error)
			{
				case NetworkConnectionError.InvalidPassword:			Global.kicked = 6; break;
				case NetworkConnectionError.TooManyConnectedPlayers:	Global.kicked = 7; break;
				case NetworkConnectionError.ConnectionBanned:			Global.kicked = 8; break;
				default:												Global.kicked = 9; break;
			}
			if(Application.loadedLevelName != "mainmenu") Global.LoadLevel("mainmenu");
		}
	}
	
	void OnFailedToConnectToMasterServer (NetworkConnectionError info) {
	}
	void OnMasterServerEvent (MasterServerEvent msEvent) {
	}
	void OnApplicationQuit() {
		MasterServer.UnregisterHost();
		// The 200 is a timeout in milliseconds for telling connections before closing.
		Network.Disconnect(200);
	}
	
	//Nat
	IEnumerator PerformConnectionTest() {
		// Dialog 31 stays open until TestConnection finishes the test and closes the dialog box.
		mainMenuScript.Dialog(31);
		while(!Global.doneConnectionTest)
		{
			TestConnection();
			yield return new WaitForSeconds(0.3f);
		}
	}
		
	public void TestConnection () {
		// Network.TestConnection returns Undetermined while its test is still running, so the loop
		// keeps polling.
		connectionTestResult = Network.TestConnection();	
		switch (connectionTestResult)
		{
		// An error ends the test but keeps the useNat value that Start chose.
		case ConnectionTesterStatus.Error: testMessage = "Problem determining NAT capabilities"; Global.doneConnectionTest = true; break;
			
		case ConnectionTesterStatus.Undetermined: testMessage = "Undetermined NAT capabilities"; Global.doneConnectionTest = false; break;
					
		case ConnectionTesterStatus.PublicIPIsConnectable:
			testMessage = "Directly connectable public IP address.";
			Global.useNat = false;
			Global.doneConnectionTest = true;
		break;
			
		// On the first poll that sees a blocked port, a NAT test starts and a ten-second deadline
		// is set. Later polls that still see a blocked port give up once that deadline passes and
		// turn NAT on. For example, if the blocked port is first seen at Time.time 5, the deadline
		// is 15, and the first poll after 15 ends the test.
		case ConnectionTesterStatus.PublicIPPortBlocked:
			testMessage = "Non-connectable public IP address (port " +ServerInfo.port+" blocked), running a server is impossible.";
			Global.useNat = false;
			if (!probingPublicIP)
			{
				connectionTestResult = Network.TestConnectionNAT();
				probingPublicIP = true;
				testTimer = Time.time + 10;
			}
			else if (Time.time > testTimer)
			{
				probingPublicIP = false;
				Global.useNat = true;
				Global.doneConnectionTest = true;
			}
		break;
			
		// Neither flag changes here, so polling continues.
		case ConnectionTesterStatus.PublicIPNoServerStarted:
			testMessage = "Public IP address but server not initialized, it must be started to check server accessibility. Restart connection test when ready.";
		break;
				
		case ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted:
			testMessage = "Limited NAT punchthrough capabilities. Cannot connect to all types of NAT servers. Running a server is ill advised as not everyone can connect.";
			Global.useNat = true;
			Global.doneConnectionTest = true;
		break;
				
		case ConnectionTesterStatus.LimitedNATPunchthroughSymmetric:
			testMessage = "Limited NAT punchthrough capabilities. Cannot connect to all types of NAT servers. Running a server is ill advised as not everyone can connect.";
			Global.useNat = true;
			Global.doneConnectionTest = true;
		break;
				
		case ConnectionTesterStatus.NATpunchthroughAddressRestrictedCone:
		case ConnectionTesterStatus.NATpunchthroughFullCone:
			testMessage = "NAT punchthrough capable. Can connect to all servers and receive connections from all clients. Enabling NAT punchthrough functionality.";
			Global.useNat = true;
			Global.doneConnectionTest = true;
		break;
			
		default: testMessage = "Error in test routine, got " + connectionTestResult; break;
		}
		
		// The message is logged and the dialog closed only on the poll that finishes the test.
		if(Global.doneConnectionTest)
		{
			Debug.Log (testMessage);
			dialogScript.CloseDialogBox();
		}
	}
}
