/*
 * Runs one capture-the-flag match over Unity's legacy networking: the server holds the clock,
 * scores and map, and clients mirror them through RPCs sent on this component's networkView. In
 * the game scene, Start sets up the server's repeating tick, sync, respawn and publish loops. On a
 * client it instead requests server settings, player state and the compressed map, then imports
 * the map and asks for flag and pickup state before loading is marked done. Static fields hold
 * match state, the level object arrays and cross-map totals, so they outlive scene reloads and can
 * be read without an instance. Flag, pickup and catapult RPCs address objects by integer index
 * into those arrays, so every peer must hold them in the same order.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;

/// <summary>
/// Most match fields are static and NonSerialized, so Unity neither saves them with the scene nor
/// resets them when the gamelevel scene reloads; ResetLevelVars, Start and the RPC handlers are
/// what change them.
/// </summary>
[Serializable]
public class Level : MonoBehaviour 
{
	/// <summary>
	/// Seconds of match time elapsed. The server overwrites it from Time.timeSinceLevelLoad on each
	/// tick; clients advance it in FixedUpdate and snap it to each SyncTime value plus ping.
	/// </summary>
	[NonSerialized]
	[HideInInspector]
	static public float levelTime;
	[NonSerialized]
	[HideInInspector]
	static public int flagValue = 1;
	[NonSerialized]
	[HideInInspector]
	static public int alliesScore;
	[NonSerialized]
	[HideInInspector]
	static public int axisScore;
	[NonSerialized]
	[HideInInspector]
	static public int alliesTotal;
	[NonSerialized]
	[HideInInspector]
	static public int axisTotal;
	/// <summary>
	/// Remaining match time as HH:MM:SS; the string below holds the seconds left in the current
	/// respawn cycle. TimeStrings rebuilds both.
	/// </summary>
	[NonSerialized]
	[HideInInspector]
	static public string levelTimeString = "";
	[NonSerialized]
	[HideInInspector]
	static public string respawnTimeString = "";
	[NonSerialized]
	static public string serverMapName = "";
	
	/// <summary>
	/// Flag objects indexed by GameFlag.myId; RPCs such as GetFlag and MoveFlag send that index, so
	/// the order must match on every peer. ResetLevelVars leaves an empty array rather than null,
	/// which keeps the Length checks below from throwing.
	/// </summary>
	[NonSerialized]
	[HideInInspector]
	static public GameObject[] flags;
	/// <summary>
	/// Indexed by PickupItem.myId, in the same way as flags.
	/// </summary>
	[NonSerialized]
	[HideInInspector]
	static public GameObject[] pickups;
	[NonSerialized]
	[HideInInspector]
	static public GameObject[] goals;
	/// <summary>
	/// Indexed by the catapultId that the Catapult RPCs receive.
	/// </summary>
	[NonSerialized]
	[HideInInspector]
	static public GameObject[] catapults;
	[NonSerialized]
	[HideInInspector]
	static public int killValue;
	
	/// <summary>
	/// timeLimit is in minutes, since TimeStrings and ServerTick multiply it by 60; respawnTime is
	/// in seconds and is also the modulus for the respawn countdown.
	/// </summary>
	[HideInInspector]
	public int flagScoreLimit;
	[HideInInspector]
	public int killScoreLimit;
	[HideInInspector]
	public float timeLimit;
	[HideInInspector]
	public float respawnTime;
	/// <summary>
	/// Set by GameOver on the server and by EndGame on every peer. While it is true, spawn
	/// requests, queued spawns and the respawn loop do nothing, and ServerTick stops checking the
	/// clock.
	/// </summary>
	[NonSerialized]
	[HideInInspector]
	static public bool gameEnded;
	
	/// <summary>
	/// Makes ClientStart send its data requests only once per Level instance.
	/// </summary>
	private bool clientStarted;
	
	[NonSerialized]
	[HideInInspector]
	static public bool playerHasFlag;
	
	private float serverPing;
	
	public AudioClip returnTeamSound;
	public AudioClip returnOtherSound;
	public AudioClip returnGenericSound;
	public AudioClip scoreTeamSound;
	public AudioClip scoreOtherSound;
	public AudioClip scoreGenericSound;
	public AudioClip winTeamSound;
	public AudioClip winOtherSound;
	public AudioClip winGenericSound;
	public AudioClip stalemateSound;
	public AudioClip countDownSound;
	
	public AudioClip catapultBounceSound;
	public AudioClip catapultDenySound;
 	public AudioClip catapultLandSound;
 	public AudioClip pickupDisableSound;
 	public AudioClip pickupEnableSound;
	
	public AudioClip dingSmallSound;
	public AudioClip dingLargeSound;
	
	public GameObject pointSoundPrefab;
	
	public GameObject worldKillBox;
	
	//PRIVATE SCRIPT REFERENCES
	MainMenu menuScript;
	ChatBox chatScript;
	ScreenShare shareScript;
	Level levelScript;
	/// <summary>
	/// Names gathered by ReplyWithName during RemovePlayerMaps; cleared at the start of each
	/// gathering.
	/// </summary>
	UnityScript.Lang.Array connectedNamesArray = new UnityScript.Lang.Array();
	/// <summary>
	/// Whole seconds left in the current respawnTime cycle of the countdown, from TimeStrings;
	/// QueueSpawnPlayer waits this long before spawning.
	/// </summary>
	int respawnSecs;
	/// <summary>
	/// Ensures the countdown sound plays only once per match, when the last ten seconds begin.
	/// </summary>
	bool countDownStarted;
	
	/// <summary>
	/// Offset added to levelTime only in the periodic ServerSync broadcast, not in the SyncTime
	/// sent to a newly joined client.
	/// </summary>
	public float timeAdjust;
	
	/// <summary>
	/// Raised on the requesting peer by RequestSpawnPlayer and lowered in Start.
	/// </summary>
	[NonSerialized]
	[HideInInspector]
	static public bool spawning;
	
	/// <summary>
	/// Stops SaveMap from writing a second copy during this Level instance.
	/// </summary>
	bool saved;
	
	/// <summary>
	/// Defaults for the match limits. The server replaces them from ServerInfo in Start, and
	/// clients replace them through the ServerVars RPC.
	/// </summary>
	public Level()
	{
		flagScoreLimit = 5;
		killScoreLimit = 30;
		timeLimit = 30f;
		respawnTime = 10f;
	}
	
	public void Start () 
	{
		// Cleared first, so every wait on loadingIsDone holds until this scene's map is in. The
		// charactereditor branch sets it straight back, because no map is imported there.
		Global.loadingIsDone = false;
		((AutoLoad)GetComponent(typeof(AutoLoad))).Loader();

		// The menu, chat and share scripts are looked up only in these two scenes; in other scenes
		// those fields stay null.
		if (Application.loadedLevelName == "gamelevel" || Application.loadedLevelName == "mainmenu") 
		{
			menuScript = Global.ReturnMenuScript();
			chatScript = (ChatBox)menuScript.GetComponent(typeof(ChatBox));
			shareScript = (ScreenShare)menuScript.GetComponent(typeof(ScreenShare));
		}
		
		levelScript = Global.ReturnLevelScript();
		
		// Undoes the music mute and slow motion that EndGame applies before the scene is reloaded.
		Music.Mute(false);
		TimeScale(1);
		SetSpawning(false);

		//If we're in the game level, initialize critical mode vars and kick off all of the proper coroutines.
		if (Application.loadedLevelName == "gamelevel")
		{
			// Passing false keeps alliesTotal and axisTotal, so win counts carry across map
			// changes while scores and level objects are cleared.
			ResetLevelVars(false);
			
			if (Network.isServer)
			{
				// Buffered, so clients that join later still receive the server banner.
				chatScript.networkView.RPC("SendChat", RPCMode.AllBuffered, new object[] {"\n"+ServerInfo.serverName+Global.separator+"\n"+"<i>"+ServerInfo.message+"</i>"+Global.separator});
				chatScript.SendChat("IP/Port: "+Network.player.externalIP+" : "+ServerInfo.port);
				chatScript.SendChat("<i>"+Language.forwardPort+" "+ServerInfo.port+"?"+"</i>");
				if (Global.headless) { chatScript.SendChat(Language.viewCommands); }
				
				countDownStarted = false;
				gameEnded = false;
				
				// The server takes its limits from ServerInfo; clients later receive the same
				// values through SendServerVars and ServerVars.
				flagScoreLimit = ServerInfo.flagScoreLimit;
				killScoreLimit = ServerInfo.killScoreLimit;
				timeLimit = ServerInfo.timeLimit;
				respawnTime = ServerInfo.respawnTime;
				
				alliesScore = 0;
				axisScore = 0;
				
				// ServerTick and ServerSync start at once. RespawnLoop fires every respawnTime
				// seconds, so with 10 the waves fall at 0, 10, 20 seconds. PublishLoop first runs
				// after 90 seconds and then every 90.
				InvokeRepeating("ServerTick", 0, Global.serverTickRate);
				InvokeRepeating("ServerSync", 0, Global.serverSyncRate);
				InvokeRepeating("RespawnLoop", 0, ServerInfo.respawnTime);
				InvokeRepeating("PublishLoop", 90, 90);
				
				// The import and the wait run side by side; WaitUntilLoaded holds until
				// loadingIsDone becomes true.
				StartCoroutine(Global.ImportLevel(Global.mapToLoad));
				StartCoroutine("WaitUntilLoaded");
			}
			
			// A client requests state from the server; a gamelevel scene opened with no connection
			// tries to connect instead.
			if (Network.isClient) 		{ StartCoroutine(ClientStart()); }
			if (Network.peerType == NetworkPeerType.Disconnected)	{ Global.ConnectToServer(); }
		}
		else { ResetLevelVars(true); }

		//Offline ticks, to keep client dependent vars properly ticked when not online.
		if (Application.loadedLevelName == "mainmenu") 
		{
			// The menu background prefers this named map and falls back to a random one if it is
			// missing. OfflineTick then keeps levelTime moving with no server tick.
			if (Global.MapExists("temple_of_the_wind")) {
				StartCoroutine(Global.ImportLevel("temple_of_the_wind"));
			} else {
				StartCoroutine(Global.ImportLevel(Global.RandomMap()));
			}
			InvokeRepeating("OfflineTick", 0, Global.serverTickRate);
		}
		if (Application.loadedLevelName == "leveleditor") {
			InvokeRepeating("OfflineTick", 0, Global.serverTickRate);
		}
		if (Application.loadedLevelName == "charactereditor") {
			Global.loadingIsDone = true;
			InvokeRepeating("OfflineTick", 0, Global.serverTickRate);
		}
	}
	
	/// <summary>
	/// Clears scores and destroys the current flags, pickups and catapults; goals are left as they
	/// are. totalReset also zeroes the cross-map win totals, which Start does for every scene
	/// except gamelevel.
	/// </summary>
	public void ResetLevelVars(bool totalReset)
	{
		//Reset common gameplay variables.
		alliesScore = 0;
		axisScore = 0;
		gameEnded = false;

		//Destroy all levelbased objects, if they exist.
		if (flags != null)
		{
			for (int i=0; i<flags.Length; i++) { UnityEngine.Object.Destroy(flags[i]); }
		}
		if (pickups != null)
		{
			for (int i=0; i<pickups.Length; i++) { UnityEngine.Object.Destroy(pickups[i]); }
		}
		if (catapults != null)
		{
			for (int i=0; i<catapults.Length; i++) { UnityEngine.Object.Destroy(catapults[i]); }
		}
		
		//Reset level object arrays to null.
		flags = null;
		pickups = null;
		catapults = null;
		
		//Initialize level object arrays.
		flags = new GameObject[0];
		pickups = new GameObject[0];
		catapults = new GameObject[0];
		
		//If this is a total reset, reset total score.
		if (totalReset)
		{
			alliesTotal = 0;
			axisTotal = 0;
		}
	}
	
	/// <summary>
	/// Server only. While the map loads, it calls AfterLoaded each frame to refresh the flag
	/// indicators. Once loadingIsDone is true, it makes every client reload gamelevel through
	/// ForceReload, so clients re-request this map, and then publishes the server.
	/// </summary>
	public IEnumerator WaitUntilLoaded()
	{
		while (Global.loadingIsDone == false)
		{
			yield return null;
			AfterLoaded();
		}
		
		networkView.RPC("ForceReload", RPCMode.Others, new object[0]);
		if (Global.testing) { StartSpawnPlayer(); }
		Global.PublishServer();
	}
	
	/// <summary>
	/// Only the four server loops are cancelled; ClientTick and OfflineTick keep running.
	/// </summary>
	public void StopTick()
	{
		//Tick functions need to be cancelled when returning to the main menu or exiting to the desktop.
		CancelInvoke("ServerTick");
		CancelInvoke("ServerSync");
		CancelInvoke("RespawnLoop");
		CancelInvoke("PublishLoop");
	}

	/// <summary>
	/// Sends three requests to the server. The replies arrive as ServerVars, LevelVars and
	/// SyncTime; as ForceBroadcast on each player; and as ReceiveLevelData. It returns an empty
	/// enumerator, so all of this runs at once when StartCoroutine is called.
	/// </summary>
	public IEnumerator ClientStart() {
		if (!clientStarted) {
			clientStarted = true;
			Global.loadingStatus = "RETRIEVING";
			networkView.RPC("SendServerVars", RPCMode.Server, new object[0]); 
			networkView.RPC("SendPlayerVars", RPCMode.Server, new object[0]); 
			networkView.RPC("SendLevelData", RPCMode.Server, new object[0]); 
			InvokeRepeating("ClientTick", 0, Global.clientTickRate);
		}
		return UnityScript.Lang.UnityRuntimeServices.EmptyEnumerator;
	}
	
	//Do not use Update to count time, because timeScale can be altered and screw with the timer.
	public void FixedUpdate()
	{
		// TimeScale sets fixedDeltaTime to 0.02 times the scale, so each step adds scaled time: at
		// 0.4 a step adds 0.008 seconds. On the server, ServerTick overwrites this sum from
		// timeSinceLevelLoad.
		levelTime += Time.fixedDeltaTime;
	}
	
	public void StartSpawnPlayer()
	{
		// The coroutine waits for loadingIsDone, then sends RequestSpawnPlayer to the server, or
		// calls it directly when this peer is the server. StartSpawnSpectator below does the same
		// for spectators.
		StartCoroutine("StartRequestSpawnPlayer");
	}
	
	public IEnumerator StartRequestSpawnPlayer()
	{
		//Wait until all data is loaded, in the case of being in a network ball...
		while (Global.loadingIsDone == false) { yield return null; }
		
		//If this is a client, send a message to the server, otherwise do it right away.
		if (Network.isServer == false) { levelScript.networkView.RPC("RequestSpawnPlayer", RPCMode.Server, new object[] {Network.player}); }
		else { levelScript.RequestSpawnPlayer(Network.player);	}
	}
	
	public void StartSpawnSpectator()
	{
		StartCoroutine("StartRequestSpawnSpectator");
	}
	
	public IEnumerator StartRequestSpawnSpectator()
	{
		//Wait until all data is loaded, in the case of being in a network ball...
		while (Global.loadingIsDone == false) { yield return null; }
		
		//If this is a client, send a message to the server, otherwise do it right away.
		if (Network.isServer == false) { levelScript.networkView.RPC("RequestSpawnSpectator", RPCMode.Server, new object[] {Network.player}); }
		else { levelScript.RequestSpawnSpectator(Network.player);	}
	}

	/// <summary>
	/// Server only. Asks every peer for its name and waits up to five one-second steps until
	/// replies reach the connection count plus one for the server itself, stopping early if the
	/// match ends. With three clients it waits for four names, then hands whatever arrived to
	/// ScreenShare.RemoveDepartedPlayerMaps.
	/// </summary>
	public IEnumerator RemovePlayerMaps()
	{
		if (Network.isServer) {
			connectedNamesArray.Clear();
			levelScript.networkView.RPC("AskForName", RPCMode.All, new object[0]);
			int nameTimer = 0;
			while (nameTimer < 5 && !gameEnded && connectedNamesArray.length < Network.connections.Length+1) { 
				nameTimer++;
				yield return new WaitForSeconds(1);
			}
			string[] connectedNames = connectedNamesArray.ToBuiltin(typeof(string)) as string[];
			shareScript.RemoveDepartedPlayerMaps(connectedNames);
		}
	}
	
	/// <summary>
	/// Sent with RPCMode.All, so the server runs it too and adds its own name directly instead of
	/// sending an RPC to itself.
	/// </summary>
	[RPC] 
	public void AskForName() {
		if (!Network.isServer) {
			levelScript.networkView.RPC("ReplyWithName", RPCMode.Server,new object[] {PlayerInfo.playerName});
		} else {
			levelScript.ReplyWithName(PlayerInfo.playerName);
		}
	}
	
	[RPC] 
	public void ReplyWithName(string connectedPlayerName) {
		connectedNamesArray.Add(connectedPlayerName);
	}
	
	/// <summary>
	/// Counts down from timeLimit minutes. With timeLimit 30 and levelTime 125.5, 1674.5 seconds
	/// remain, giving "00:27:54". With respawnTime 10, 1674.5 % 10 is 4.5, which is truncated to a
	/// respawnSecs of 4.
	/// </summary>
	public void TimeStrings()
	{
		//Construct two strings from gameplay time variables, which will be common across all connected peers.
		TimeSpan stringTime = TimeSpan.FromSeconds((timeLimit * 60) - levelTime);
		levelTimeString = string.Format("{0:D2}:{1:D2}:{2:D2}", stringTime.Hours, stringTime.Minutes, stringTime.Seconds);
		respawnSecs = (int)(stringTime.TotalSeconds % respawnTime);
		respawnTimeString = respawnSecs.ToString();
	}
	
	//Server's frequent tick block.
	public void ServerTick()
	{
		// The server's clock is scene-load time, so it restarts with every gamelevel load.
		levelTime = Time.timeSinceLevelLoad;
		TimeStrings();
		
		if (gameEnded == false)
		{
			// With timeLimit 30, the countdown sound starts at 1790 seconds and GameOver(3), the
			// end type used for running out of time, fires at 1800. After that, gameEnded stops
			// further checks.
			if (levelTime >= (timeLimit * 60) - 10)
			{
				if (countDownStarted == false) 
				{
					countDownStarted = true;
					CountDown();
				}
				
				if (levelTime >= (timeLimit * 60)) { GameOver(3); }
			}
		}
	}
	
	//Offline version of the server's tick function.
	public void OfflineTick()
	{
		// Used in menu and editor scenes so that levelTime still advances without a server.
		levelTime = Time.timeSinceLevelLoad;
	}
	
	//Client tick only cares about time strings, as that's all it syncs.
	public void ClientTick()
	{
		TimeStrings();
	}
	
	public void ServerSync()
	{
		// Broadcast to all peers every serverSyncRate seconds; the server's own copy changes
		// nothing, because SyncTime acts only on clients.
		networkView.RPC("SyncTime", RPCMode.All, new object[] {levelTime + timeAdjust});
	}
	
	public void PublishLoop()
	{
		Global.PublishServer();  //Let's Steam instance know that the server is updated.
	}
	
	[RPC]
	public void SendPlayerVars(NetworkMessageInfo info)
	{
		if (Network.isServer)
		{
			GameObject[] players = Global.ReturnPlayers();
			for (int i=0; i<players.Length; i++) { 
				if (players[i].networkView.isMine) {
					if ((Player)players[i].GetComponent(typeof(Player)))		{ ((Player)players[i].GetComponent(typeof(Player))).ForceBroadcast(); }
					else if ((Spectator)players[i].GetComponent(typeof(Spectator))) { ((Spectator)players[i].GetComponent(typeof(Spectator))).ForceBroadcast(); }
				} else {
					players[i].networkView.RPC("ForceBroadcast", players[i].networkView.owner, new object[0]); 
				}
			}
		}
	}
	
	[RPC]
	public void SendServerVars(NetworkMessageInfo info)
	{
		if (Network.isServer)
		{
			// Replies go only to the asking client; the SyncTime sent here carries plain levelTime
			// without timeAdjust.
			networkView.RPC("ServerVars", info.sender, new object[] {ServerInfo.flagScoreLimit, ServerInfo.killScoreLimit, ServerInfo.timeLimit, ServerInfo.respawnTime});
			networkView.RPC("LevelVars", info.sender, new object[] {gameEnded, alliesScore, axisScore, alliesTotal, axisTotal});
			networkView.RPC("SyncTime", info.sender, new object[] {levelTime});
		}
	}
	
	[RPC]
	public void ServerVars(int serverFlagScoreLimit, int serverKillScoreLimit, float serverTimeLimit, float serverRespawnTime)
	{
		// Guarded so the server's own limits are not replaced by its own broadcast values.
		if (!Network.isServer)
		{
			flagScoreLimit = serverFlagScoreLimit;
			killScoreLimit = serverKillScoreLimit;
			timeLimit = serverTimeLimit;
			respawnTime = serverRespawnTime;
		}
	}
	
	[RPC]
	public void LevelVars(bool levelGameEnded, int levelAlliesScore, int levelAxisScore, int levelAlliesTotal, int levelAxisTotal)
	{
		if (!Network.isServer)
		{
			gameEnded = levelGameEnded;
			alliesScore = levelAlliesScore;
			axisScore = levelAxisScore;
			alliesTotal = levelAlliesTotal;
			axisTotal = levelAxisTotal;
		}
	}
	
	[RPC]
	public void SyncTime(float serverTime)
	{
		if (!Network.isServer)
		{
			// Adds the value from Global.GetPing to the server time; if serverTime is 100 and that
			// value is 0.08, levelTime becomes 100.08.
			serverPing = Global.GetPing();
			levelTime = serverTime + serverPing;
		}
	}
	
	//Timed respawning loop, via server.
	public void RespawnLoop()
	{
		// Every respawnTime seconds, asks each player from ReturnHumanPlayers that has canRespawn
		// set to request a respawn. It calls directly when the server owns that player and sends
		// an RPC to the owner otherwise, so respawns happen in waves.
		if (gameEnded == false)
		{
			GameObject[] players = Global.ReturnHumanPlayers();
			Player player = null;
			for (int i=0; i<players.Length; i++)
			{
				player = (Player)players[i].GetComponent(typeof(Player));
				if (player.canRespawn)
				{
					if (players[i].networkView.isMine) {
						player.ForceRequestRespawn();
					} else {
						players[i].networkView.RPC("ForceRequestRespawn", players[i].networkView.owner, new object[0]);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Sets the static spawning flag on whichever peer receives it.
	/// </summary>
	[RPC]
	public void SetSpawning(bool isSpawning) { spawning = isSpawning; }
	
	[RPC]
	public void RequestSpawnPlayer(NetworkPlayer player)
	{
		// Server only, and ignored after the match ends. A living Player of the requester is
		// killed with a 9999 hit, so RespawnLoop brings it back on the next wave. A dead Player is
		// left for that loop. A requester with no player, or only a spectator, goes to
		// QueueSpawnPlayer.
		if (Network.isServer && gameEnded == false)
		{
			//Prevent double spawning and other special events.
			if (player != Network.player) { networkView.RPC("SetSpawning", player, new object[] {true}); }
			else { SetSpawning(true); }
			
			//Check for existing human player on the server.
			GameObject returnedPlayer = Global.ReturnPlayer(player);
			if (returnedPlayer && (Player)returnedPlayer.GetComponent(typeof(Player))) 
			{
				//Disallow alternate player spawning if player is human and not dead.
				if (((Player)returnedPlayer.GetComponent(typeof(Player))).dead == false) { 
					MonoBehaviour.print("Player already exists as human. Respawning."); 
					((Player)returnedPlayer.GetComponent(typeof(Player))).RequestHit(9999, 0, NetworkViewID.unassigned); 
				}
			}
			else { StartCoroutine(QueueSpawnPlayer(player)); }
		}
	}
	
	public IEnumerator QueueSpawnPlayer(NetworkPlayer player)
	{
		// Waits the respawnSecs value read at this moment, so with 4 seconds left in the cycle the
		// spawn lands 4 seconds later. The match may end during the wait, hence the second
		// gameEnded check.
		yield return new WaitForSeconds(respawnSecs);
		
		if (!gameEnded)
		{
			//Check for existing spectator player on the server.
			GameObject returnedPlayer;
			returnedPlayer = Global.ReturnPlayer(player);
			// A spectator is cleaned up first and then destroyed over the network if cleanup left
			// it in place, so the requester is not left holding both a spectator and a player.
			if (returnedPlayer) { 
				MonoBehaviour.print("Player already exists as spectator. Destroying.");
				Global.CleanupPlayer(player);
				returnedPlayer = Global.ReturnPlayer(player);
				if (returnedPlayer)	    { Network.Destroy(returnedPlayer); }
			}
			
			//Spawn the player on all connections.
			if (player != Network.player)	{ networkView.RPC("SpawnPlayer", player, new object[0]); }
			else							{ SpawnPlayer(); }	
		}
	}

	/// <summary>
	/// Runs on the spawning peer, which owns the Player it instantiates; the Player starts at the
	/// origin in network group 1.
	/// </summary>
	[RPC]
	public void SpawnPlayer()
	{
		//Close the menu UI.
		if (menuScript.enabled) { menuScript.ToggleMenu(); }
	
		//Spawn the player and sync across the network.
		GameObject playerPrefab = (GameObject)Resources.Load("Prefabs/Player", typeof(GameObject));
		Network.Instantiate(playerPrefab, new Vector3(0, 0, 0), Quaternion.identity, 1);
	}
	
	/// <summary>
	/// Server only; the AI player is instantiated and owned by the server.
	/// </summary>
	public void SpawnAIPlayer()
	{
		if (Network.isServer)
		{
			GameObject aiPrefab = (GameObject)Resources.Load("Prefabs/PlayerAI", typeof(GameObject));
			Network.Instantiate(aiPrefab, new Vector3(0, 0, 0), Quaternion.identity, 1);
		}
	}
	
	/// <summary>
	/// Destroys, by view ID, every player whose Player component has robot set.
	/// </summary>
	public void RemoveAllAIPlayers()
	{
		if (Network.isServer)
		{
			GameObject[] allPlayers = Global.ReturnHumanPlayers();
			for (int i=0; i<allPlayers.Length; i++) { if (((Player)allPlayers[i].GetComponent(typeof(Player))).robot) { Network.Destroy(allPlayers[i].networkView.viewID); } }
		}
	}
	
	[RPC]
	public void RequestSpawnSpectator(NetworkPlayer player)
	{
		// Server only. Below ServerInfo.maxSpectators, a current Player first drops any flag it
		// carries, is cleaned up and destroyed, and then a spectator is spawned; an existing
		// spectator is left alone. At or above the cap, the requester gets DenySpawn.
		if (Network.isServer && gameEnded == false)
		{
			//Limit the number of possible spectators on the server.
			int spectatorCount = Global.ReturnSpectatorPlayers().Length;
			if (spectatorCount < ServerInfo.maxSpectators)
			{
				//Check for existing player.
				GameObject returnedPlayer = Global.ReturnPlayer(player);
				if (returnedPlayer) 
				{
					//This section allows mid server changing to spectate status only.
					if ((Player)returnedPlayer.GetComponent(typeof(Player)))
					{
						MonoBehaviour.print("Player already exists as human. Destroying.");
						RequestDropFlag(returnedPlayer.networkView.viewID, Vector3.zero);
						Global.CleanupPlayer(player);
						returnedPlayer = Global.ReturnPlayer(player);
						if (returnedPlayer) { Network.Destroy(returnedPlayer); }
						// Cleared so the spawn below always follows the removal of the human
						// player.
						returnedPlayer = null; 
					}
					else if ((Spectator)returnedPlayer.GetComponent(typeof(Spectator))) { MonoBehaviour.print("Player already exists as spectator. Doing nothing."); }
				}
				
				//If there isn't a player in the returned player slot, spawn the player and sync across the network.
				if (!returnedPlayer) { 
					if (player != Network.player)	{ networkView.RPC("SpawnSpectator", player, new object[0]); }
					else							{ SpawnSpectator(); }	
				}
			}
			else { //Tell the player they were denied spawning.
				if (player != Network.player) { networkView.RPC("DenySpawn", player, new object[0]);}
				else { DenySpawn(); }
			}
		}
	}
	
	[RPC]
	public void DenySpawn()
	{
		//Play a sound effect only for the player who was denied.
		if (menuScript) { menuScript.audio.PlayOneShot(menuScript.interfaceSounds[9]); }
	}
	
	[RPC]
	public void SpawnSpectator()
	{
		//Close the menu UI.
		if (menuScript.enabled) { menuScript.ToggleMenu(); }
	
		GameObject playerPrefab = (GameObject)Resources.Load("Prefabs/Spectator", typeof(GameObject));
		Vector3[] isolatedSpawn = Global.FindSpawnPoint(3);
		Vector3 spawnPos = isolatedSpawn[0];
		Quaternion spawnRot = Quaternion.Euler(isolatedSpawn[1]);
		Network.Instantiate(playerPrefab, spawnPos, spawnRot, 1);
	}
	
	[RPC]
	public void SendLevelData(NetworkMessageInfo info)
	{
		// Sends the whole current map file, compressed with CLZF2, to the asking client along with
		// its map name; ReceiveLevelData reverses this.
		if (Network.isServer)
		{
			byte[] bytesToSend = Global.ReadMapBytes(Global.currentMapName);
			byte[] compressedBytes = CLZF2.Compress(bytesToSend);
			networkView.RPC("ReceiveLevelData", info.sender, new object[] {compressedBytes, Global.currentMapName});
		}
	}
	
	/// <summary>
	/// Copies the received or hosted map from Maps/autosave.txt under the formatted map name. If
	/// that name is taken, it tries suffixes 00 to 98, so "arena" becomes "arena00", then
	/// "arena01". If all 99 names exist, nothing is written and saved stays false.
	/// </summary>
	public void SaveMap()
	{
		string formattedMap = "";
		// The server names the copy after currentMapName; a client uses serverMapName, which
		// ReceiveLevelData sets.
		if (Network.isServer) { formattedMap = Global.FormatMapName(Global.currentMapName); }
		else { formattedMap = Global.FormatMapName(serverMapName); }
		
		string fileScraps = Global.directoryRoot+"Maps/autosave.txt";
		string filePath = Global.directoryRoot+"Maps/"+formattedMap+".txt";
		
		if (saved == false && 
			File.Exists(fileScraps) == true &&
			formattedMap != "")
		{
			//Check for existing map with the same file name. Only does a momentary check, as this is a host function.
			if (File.Exists(filePath) == false)
			{
				File.Copy(fileScraps, filePath);
				saved = true;
				MonoBehaviour.print("Saved: "+formattedMap);
			}
			else
			{
				for (int i=0; i<99; i++)
				{
					//Check for existing map filenames up to 99 times.
					filePath = Global.directoryRoot+"Maps/"+formattedMap+i.ToString("d2")+".txt";
					if (File.Exists(filePath) == false)
					{
						File.Copy(fileScraps, filePath);
						saved = true;
						MonoBehaviour.print("Saved: "+formattedMap+i.ToString("d2"));
						break; //Break out of the loop once a succesful write occurs.
					}
				}
			}
		}
		else
		{
			MonoBehaviour.print("Could not save map: Already saved, no map data, or invalid name.");
		}
	}
	
	[RPC]
	public void ReceiveLevelData(byte[] bytesReceived, string nameReceived)
	{
		// Writes the decompressed map over Maps/autosave.txt and imports it from there, which is
		// also the file SaveMap copies. StartSendGameplayData then waits for the import, so the
		// flag and pickup arrays exist before their state arrives.
		serverMapName = nameReceived;
		byte[] decompressedBytes = CLZF2.Decompress(bytesReceived);
		File.WriteAllBytes(Global.directoryRoot+"Maps/autosave.txt", decompressedBytes);
		StartCoroutine(Global.ImportLevel("autosave"));
		StartCoroutine("StartSendGameplayData");
	}
	
	public IEnumerator StartSendGameplayData()
	{
		while (Global.importingIsDone == false) { yield return null; }
		networkView.RPC("SendGameplayData", RPCMode.Server, new object[0]);
	}
	
	[RPC]
	public void SendGameplayData(NetworkMessageInfo info)
	{
		//Send data (currently only about flags and pickups) to just the new client.
		if (Network.isServer)
		{
			// For each flag, sends its index, pose, carrier, enabled state, whether it has a
			// Rigidbody and whether that body uses gravity. flagPhysics stays false when there is
			// no Rigidbody.
			for (int i=0; i<flags.Length; i++)
			{
				int flagId = ((GameFlag)flags[i].GetComponent(typeof(GameFlag))).myId;
				Vector3 flagPos = flags[i].transform.position;
				Quaternion flagRot = flags[i].transform.rotation;
				NetworkViewID flagCarrier = ((GameFlag)flags[i].GetComponent(typeof(GameFlag))).carrier;
				bool flagEnabled = ((GameFlag)flags[i].GetComponent(typeof(GameFlag))).enabled;
				bool flagRigidbody = (bool)((Rigidbody)flags[i].GetComponent(typeof(Rigidbody)));
				bool flagPhysics = flagRigidbody;
				if (flagRigidbody) { flagPhysics = ((Rigidbody)flags[i].GetComponent(typeof(Rigidbody))).useGravity; }
				networkView.RPC("ReceiveFlagData", info.sender, new object[] {flagId, flagPos, flagRot, flagCarrier, flagEnabled, flagRigidbody, flagPhysics});
			}
			
			for (int i=0; i<pickups.Length; i++)
			{
				int pickupId = ((PickupItem)pickups[i].GetComponent(typeof(PickupItem))).myId;
				bool pickupEnabled = ((PickupItem)pickups[i].GetComponent(typeof(PickupItem))).enabled;
				networkView.RPC("ReceivePickupData", info.sender, new object[] {pickupId, pickupEnabled});
			}
			
			// Sent last, so the client marks loading done only after every flag and pickup message
			// before it.
			networkView.RPC("LoadingIsDone", info.sender, new object[0]);
		}
	}
	
	[RPC]
	public void LoadingIsDone()
	{
		// Ends the client's loading, which releases coroutines waiting on loadingIsDone, such as
		// StartRequestSpawnPlayer, and starts the flag indicators.
		Global.loadingStatus = "DONE";
		Global.loadingIsDone = true;
		AfterLoaded();
	}
	
	public void AfterLoaded()
	{
		FlagIndicators();
	}
	
	[RPC]
	public void ReceiveFlagData(int flagId, Vector3 flagPos, Quaternion flagRot, NetworkViewID flagCarrier, bool flagEnabled, bool flagRigidbody, bool flagPhysics)
	{
		// flagId indexes flags directly, relying on the import having filled the array in the
		// server's order. A loose flag is placed and its body reset: with a Rigidbody that uses
		// gravity, EnableRigidbody(false) and then EnableRigidbody(true) run; without gravity,
		// only false runs. A carried flag is attached to its carrier through GetFlag.
		GameFlag jewel = (GameFlag)flags[flagId].GetComponent(typeof(GameFlag));
		if (flagCarrier == NetworkViewID.unassigned)
		{
			flags[flagId].transform.position = flagPos;
			flags[flagId].transform.rotation = flagRot;
			if (flagRigidbody) { jewel.EnableRigidbody(false); }
			if (flagPhysics) { jewel.EnableRigidbody(true); }
		}
		else { GetFlag(flagId, flagCarrier); }
		if (!flagEnabled) { jewel.DisableComponents(); }
	}
	
	[RPC]
	public void ReceivePickupData(int pickupId, bool pickupEnabled)
	{
		if (!pickupEnabled) { ((PickupItem)pickups[pickupId].GetComponent(typeof(PickupItem))).DisableComponents(); }
	}
	
	//Server only function for changing levels.
	public static void NextLevel()
	{
		if (Network.isServer)
		{
			// Global.Next picks the index after mapNumber in mapCycle; the new map is then loaded
			// through ChangeLevel.
			Global.mapNumber = Global.Next(Global.mapNumber, Global.mapCycle);
			Global.mapToLoad = Global.mapCycle[Global.mapNumber];
			ChangeLevel(Global.mapToLoad);
		}
	}
	
	//Server only function for changing levels.
	public static void ChangeLevel(string levelName)
	{
		if (Network.isServer)
		{
			MonoBehaviour.print("Changing level to "+levelName);
			Global.mapToLoad = levelName;
			// Reloading gamelevel runs Start again, which imports Global.mapToLoad and, once
			// loaded, sends ForceReload to the clients.
			Global.LoadLevel("gamelevel");
		}
	}
	
	//Calls force reload on clients (no network buffering for this one, which should prevent multiple broadcasts on level cycle).
	[RPC]
	public void ForceReload()
	{
		MonoBehaviour.print("Changing level...");
		// Clients reload gamelevel, and their new Level runs ClientStart to fetch the new map.
		Global.LoadLevel("gamelevel");
	}
	
	public static void GameOver(int myEndType)
	{
		// Only the server ends a match, and not while testing. End type 1 counts an allies win and
		// 2 an axis win; other types add to neither total. The EndGame RPC goes to all peers,
		// including the server itself, with the totals and current scores.
		if (Network.isServer && Global.testing == false)
		{
			//Conditionals.
			if (gameEnded == false)
			{
				//Update global game variables.
				gameEnded = true;
				
				if (myEndType == 1)		{ alliesTotal++; }
				else if (myEndType == 2){ axisTotal++; }
				
				string topFlyerName = "";
				int topFlyerTeam = 0;
				
				//Call the end game screen and other shared logic.
				Level levelScript = Global.ReturnLevelScript();
				levelScript.networkView.RPC("EndGame", RPCMode.All, new object[] {myEndType, alliesTotal, axisTotal, alliesScore, axisScore, topFlyerName, topFlyerTeam});
			}
		}
	}
	
	//High Level Shared Logic (minor)
	[RPC]
	public IEnumerator EndGame(int endType, int myAlliesTotal, int myAxisTotal, int myAlliesScore, int myAxisScore, string topFlyer, int topFlyerTeam)
	{
		//Conditionals
		gameEnded = true;
		
		//If the local player is not on the winning team...
		GameObject myPlayer = Global.ReturnMyPlayer();
		// A local Player whose teamNumber differs from endType takes a 9999 hit, routed through
		// the server when this peer is a client. A Player on the winning side gets ShutDown on all
		// peers instead.
		if (myPlayer && (Player)myPlayer.GetComponent(typeof(Player)))
		{
			if (((Player)myPlayer.GetComponent(typeof(Player))).teamNumber != endType) 
			{ 
				//ALLOW the local player to committ suicide...
				if (Network.isServer == false) { myPlayer.networkView.RPC("RequestHit", RPCMode.Server, new object[] {9999, 0, NetworkViewID.unassigned}); }
				else { ((Player)myPlayer.GetComponent(typeof(Player))).RequestHit(9999, 0, NetworkViewID.unassigned); }
			}
			else //PREVENT the local player on the winning team from committing suicide (totally lame)...
			{
				myPlayer.networkView.RPC("ShutDown", RPCMode.All, new object[0]);
			}
		}
		
		//Slow down the game and mute the music.
		Music.Mute(true);
		TimeScale(0.4f);
		
		// End types 3 and 4 have no winner, so every peer hears the stalemate sound; -1 as myTeam
		// selects the generic clip in ScoreAudio.
		if (endType == 3 || endType == 4) { ScoreAudio(-1, -1, stalemateSound, stalemateSound, stalemateSound); }
		if (menuScript) { menuScript.EndGameScreen(endType, myAlliesTotal, myAxisTotal, myAlliesScore, myAxisScore, topFlyer, topFlyerTeam); }
		
		// WaitForSeconds counts scaled time, so at a scale of 0.4 this waits 15 * 0.4 = 6 game
		// seconds, which lasts about 15 real seconds.
		yield return new WaitForSeconds(15 * Time.timeScale);
		TimeScale(1);
		
		//Cycle through maps after a delay.
		if (Network.isServer) { 
			// After the pause, the server picks the next map: a random shared map when sharing is
			// enabled and none is loading yet, the same map again for end type 4, and otherwise
			// the next map in the cycle.
			if (ServerInfo.loadSharedMaps && !shareScript.loadingSharedMap) { shareScript.RandomSharedMap(); }
			else if (endType == 4) { ChangeLevel(Global.mapToLoad); }
			else { NextLevel(); }
		}
	}
	
	// == Gameplay-specific functions below ==
	public static void TimeScale(float tScale)
	{
		// fixedDeltaTime scales with timeScale from a base of 0.02, so physics keeps the same
		// number of steps per real second: 0.02 at 1 and 0.008 at 0.4.
		Time.timeScale = tScale;
		Time.fixedDeltaTime = 0.02f * tScale;
	}
	
	[RPC]
	public IEnumerator DisablePickup(int pickupId)
	{
		// Runs on every peer: all of them hide the pickup and play its sound. Only the server
		// removes the collider and, after Global.itemRespawnTime, tells all peers to EnablePickup.
		// An index beyond the array is ignored.
		if (pickups.Length > pickupId)
		{
			PickupItem item = (PickupItem)pickups[pickupId].GetComponent(typeof(PickupItem));
			StartCoroutine(PlayPointSound(pickupDisableSound, pickups[pickupId].transform.position, 1f));
			item.DisableComponents();
			if (Network.isServer)
			{
				item.DisableCollider();
				yield return new WaitForSeconds(Global.itemRespawnTime);
				networkView.RPC("EnablePickup", RPCMode.All, new object[] {pickupId});
			}
		}
	}
	
	[RPC]
	public void EnablePickup(int pickupId)
	{
		if (pickups.Length > pickupId)
		{
			PickupItem item = (PickupItem)pickups[pickupId].GetComponent(typeof(PickupItem));
			StartCoroutine(PlayPointSound(pickupEnableSound, pickups[pickupId].transform.position, 1f));
			item.EnableComponents();
			// Only the server restores the collider, matching DisablePickup.
			if (Network.isServer)	{ item.EnableCollider(); }
		}
	}
	
	// == Shared flag grab logic
	[RPC]
	public void GetFlag(int flagId, NetworkViewID playerId)
	{
		// Attaches the flag to the carrier's flagBone at the shared carry offset and turns its
		// physics off. Only the server posts the chat message, so it appears once.
		if (flags.Length > flagId)
		{
			//Get player object and bone.
			Player playerScript = (Player)((NetworkView.Find(playerId)).GetComponent(typeof(Player)));
			Transform playerBone = playerScript.flagBone;
			
			//Get flag object and components.
			GameFlag jewelScript = (GameFlag)flags[flagId].GetComponent(typeof(GameFlag));
			
			//Move the flag to the carry position.
			jewelScript.transform.parent = playerBone;
			jewelScript.transform.localPosition = Global.flagCarryPos;
			jewelScript.transform.localRotation = Global.flagCarryRot;
			jewelScript.transform.localScale = Vector3.one;	
			
			//Reset rigidbody physics.
			jewelScript.EnableRigidbody(false);
			
			//Play specific sounds.
			jewelScript.FlagAudio(0);
			
			//Broadcast game messages.
			if (Network.isServer) 
			{ chatScript.GameMessage(playerScript.playerName +" has the "+ Global.ReturnTeamName(jewelScript.team).ToUpper() +" flag!", playerScript.teamNumber); }
			
			//If the flag belongs to me...
			if (playerScript.networkView.isMine)
			{
				//Enable UI indicators.
				playerScript.SetHasFlag(true);
				
				//Snap the camera.
				if (playerScript.robot == false)
				{
					// A camera pan above 0.1 snaps to the negative end of its range.
					if (playerScript.cameraPan > 0.1f) { playerScript.cameraPan = -playerScript.cameraPanRange; }
					
					// Lights the carrier's goal indicators. On team 1, a team 0 flag points to
					// team 2's goals, and a team 1 or 2 flag points to team 1's. On team 2, a team
					// 0 flag points to team 1's goals, and the others point to team 2's.
					if (playerScript.teamNumber == 1)
					{
						if (jewelScript.team == 0) 		{ GoalIndicators(2); }
						else if (jewelScript.team == 1)	{ GoalIndicators(1); }
						else if (jewelScript.team == 2) { GoalIndicators(1); }
					}
					else if (playerScript.teamNumber == 2)
					{
						if (jewelScript.team == 0)		{ GoalIndicators(1); }
						else if (jewelScript.team == 1)	{ GoalIndicators(2); }
						else if (jewelScript.team == 2)	{ GoalIndicators(2); }
					}
				}
			}
		}
	}
	
	public void GoalIndicators(int goalTeam)
	{
		// Starts the indicator on every goal whose team matches goalTeam. Skipped on dedicated or
		// headless servers and when indicators are turned off.
		if (Global.isDedicatedServer || Global.headless) { return; }
		if (SettingsInfo.showIndicators == false) { return; }
		
		GameObject[] goals = Level.goals;
		for (int i=0; i<goals.Length; i++) { if (((Goal)goals[i].GetComponent(typeof(Goal))).team == goalTeam) { ((Goal)goals[i].GetComponent(typeof(Goal))).StartIndicator(); } }
	}
	
	public void FlagIndicators()
	{
		if (SettingsInfo.showIndicators == false) { return; }
		if (Global.isDedicatedServer || Global.headless) { return; }
		
		GameObject[] flags = Level.flags;
		for (int i=0; i<flags.Length; i++) { ((GameFlag)flags[i].GetComponent(typeof(GameFlag))).StartIndicator(); }
	}
	
	[RPC]
	public void DropFlag(int flagId, Vector3 flagPos, Quaternion flagRot, Vector3 playerVelocity)
	{
		// Places the flag at the drop pose, turns its physics on and gives it the carrier's
		// velocity. It then adds an impulse of 5 up and 5 forward along the flag's own axes.
		if (flags.Length > flagId)
		{
			GameFlag jewelScript = (GameFlag)flags[flagId].GetComponent(typeof(GameFlag));
			MoveFlag(flagId, flagPos, flagRot);
			jewelScript.EnableRigidbody(true);
			flags[flagId].rigidbody.velocity = playerVelocity;
			flags[flagId].rigidbody.AddRelativeForce(0, 5, 5, ForceMode.Impulse);
			jewelScript.FlagAudio(1);
		}
	}
	
	[RPC]
	public void RequestDropFlag(NetworkViewID playerId, Vector3 playerVelocity)
	{
		// Server only. Checks every flag rather than stopping at the first, so each flag whose
		// carrier is playerId is dropped with its own chat message; empty slots are skipped.
		if (Network.isServer)
		{
			//Get player object.
			Player playerScript = (Player)((NetworkView.Find(playerId)).GetComponent(typeof(Player)));					

			//Find all flags and determine which one is carried by player
			//Drop the proper flag and broadcast messages
			for (int i=0; i<flags.Length; i++)
			{
				if (flags[i] && ((GameFlag)flags[i].GetComponent(typeof(GameFlag))).carrier == playerId)
				{
					GameFlag jewelScript = (GameFlag)flags[i].GetComponent(typeof(GameFlag));
					chatScript.GameMessage(playerScript.playerName +" dropped the "+ Global.ReturnTeamName(jewelScript.team).ToUpper() +" flag!", playerScript.teamNumber);
					((GameFlag)flags[i].GetComponent(typeof(GameFlag))).Drop(playerVelocity);
				}
			}
		}
	}
	
	[RPC]
	public void ReturnFlag(int flagId, Vector3 flagPos, Quaternion flagRot, string playerName)
	{
		if (flags.Length > flagId)
		{
			//Send team messages.
			int myTeam = Global.ReturnMyTeam();
			int flagTeam = ((GameFlag)flags[flagId].GetComponent(typeof(GameFlag))).team;
			
			// A blank or whitespace-only name gives the message without a player name.
			if (playerName.Trim() == "")
			{ chatScript.GameMessage("The "+ Global.ReturnTeamName(flagTeam).ToUpper() +" flag was returned!", flagTeam); }
			else
			{ chatScript.GameMessage(playerName +" returned the "+ Global.ReturnTeamName(flagTeam).ToUpper() +" flag!", flagTeam); }
		
			//Play sound effects.
			ScoreAudio(myTeam, flagTeam, returnTeamSound, returnOtherSound, returnGenericSound);
			
			//Reset flag (and optionally score)
			MoveFlag(flagId, flagPos, flagRot);
			// Returned flags come back after 1.5 seconds; captured and scored flags wait 5.
			StartCoroutine(DisableFlag(flagId, 1.5f));
		}
	}
	
	[RPC]
	public void CaptureFlag(int flagId, Vector3 flagPos, Quaternion flagRot, string playerName, int newScore)
	{
		if (flags.Length > flagId)
		{
			//Send team messages.
			int myTeam = Global.ReturnMyTeam();
			int flagTeam = ((GameFlag)flags[flagId].GetComponent(typeof(GameFlag))).team;
			
			// Capturing a team 1 flag scores for team 2 (axis), and capturing a team 2 flag scores
			// for team 1 (allies); a flag of any other team changes no score. newScore is the
			// server's count, and the match ends only when it equals flagScoreLimit exactly.
			if (flagTeam == 1) 
			{ 
				axisScore = newScore;
				chatScript.GameMessage(playerName +" captured the "+ Global.ReturnTeamName(flagTeam).ToUpper() +" flag!", 2);
				
				if (newScore == flagScoreLimit) 
				{ 
					// ScoreAudio treats flagTeam as the losing team: a peer on that team hears
					// winOtherSound, a peer on another team hears winTeamSound, and myTeam -1 gets
					// the generic clip.
					ScoreAudio(myTeam, flagTeam, winOtherSound, winTeamSound, winGenericSound);
					GameOver(2); 
				}
				else { ScoreAudio(myTeam, flagTeam, scoreOtherSound, scoreTeamSound, scoreGenericSound); }
			}
			else if (flagTeam == 2) 
			{
				alliesScore = newScore;
				chatScript.GameMessage(playerName +" captured the "+ Global.ReturnTeamName(flagTeam).ToUpper() +" flag!", 1);
				
				if (newScore == flagScoreLimit) 
				{ 
					ScoreAudio(myTeam, flagTeam, winOtherSound, winTeamSound, winGenericSound);
					GameOver(1); 
				}
				else { ScoreAudio(myTeam, flagTeam, scoreOtherSound, scoreTeamSound, scoreGenericSound); }
			}
			
			//Reset flag (and optionally score)
			MoveFlag(flagId, flagPos, flagRot);
			StartCoroutine(DisableFlag(flagId, 5f));
		}
	}
	
	[RPC]
	public void ScoreFlag(int flagId, Vector3 flagPos, Quaternion flagRot, int goalTeam, string playerName, int newScore)
	{
		if (flags.Length > flagId)
		{
			//Send team messages.
			int myTeam = Global.ReturnMyTeam();
			int flagTeam = ((GameFlag)flags[flagId].GetComponent(typeof(GameFlag))).team;
			
			// A score on team 1's goal gives team 2 (axis) the point, and a score on team 2's goal
			// gives team 1 (allies) the point. The sound still keys on the flag's team, not the
			// goal's.
			if (goalTeam == 1) 
			{
				axisScore = newScore;
				chatScript.GameMessage(playerName +" scored against the "+ Global.ReturnTeamName(goalTeam).ToUpper() +"!", 2);
				
				if (newScore == flagScoreLimit) 
				{ 
					ScoreAudio(myTeam, flagTeam, winOtherSound, winTeamSound, winGenericSound);
					GameOver(2); 
				}
				else { ScoreAudio(myTeam, flagTeam, scoreOtherSound, scoreTeamSound, scoreGenericSound); }
			}
			else if (goalTeam == 2) 
			{
				alliesScore = newScore;
				chatScript.GameMessage(playerName +" scored against the "+ Global.ReturnTeamName(goalTeam).ToUpper() +"!", 1);
				
				if (newScore == flagScoreLimit) 
				{ 
					ScoreAudio(myTeam, flagTeam, winOtherSound, winTeamSound, winGenericSound);
					GameOver(1); 
				}
				else { ScoreAudio(myTeam, flagTeam, scoreOtherSound, scoreTeamSound, scoreGenericSound); }
			}
			
			//Reset flag positions, and schedule returning.
			MoveFlag(flagId, flagPos, flagRot);
			StartCoroutine(DisableFlag(flagId, 5f));
		}
	}
	
	[RPC]
	public void WrongFlag(int flagId)
	{
		if (flags.Length > flagId)
		{
			GameFlag jewelScript = (GameFlag)flags[flagId].GetComponent(typeof(GameFlag));
			jewelScript.FlagAudio(4);
		}
	}
	
	public IEnumerator DisableFlag(int flagId, float duration)
	{
		// All peers hide the flag and its body. The server also forgets the last carrier, removes
		// the collider and cancels the flag's timeout. A duration of zero or more schedules
		// EnableFlag on all peers after that many seconds; a negative one leaves the flag
		// disabled.
		if (flags.Length > flagId)
		{
			//Disable all flag components.
			GameFlag jewelScript = (GameFlag)flags[flagId].GetComponent(typeof(GameFlag));
			jewelScript.DisableComponents();
			jewelScript.DisableRigidbody();
			
			if (Network.isServer)
			{
				//Server only functionality.
				jewelScript.lastCarrier = NetworkViewID.unassigned;
				jewelScript.DisableCollider();
				jewelScript.CancelTimeOut();
				
				//Schedule flag enabling...
				if (duration >= 0)
				{
					yield return new WaitForSeconds(duration);
					// Checked again because the peer may have stopped being the server during the
					// wait.
					if (Network.isServer) { networkView.RPC("EnableFlag", RPCMode.All, new object[] {flagId}); }
				}
			}
		}
	}
	
	[RPC]
	public void EnableFlag(int flagId)
	{
		if (flags.Length > flagId)
		{
			//Enable all appropriate flag components.
			GameFlag jewelScript = (GameFlag)flags[flagId].GetComponent(typeof(GameFlag));
			jewelScript.EnableComponents();
			// Only the server turns the collider back on, matching DisableFlag.
			if (Network.isServer)	{ jewelScript.EnableCollider(); }
		}
	}
	
	//Programatically move the flag so that it's parented correctly and other components work properly.
	[RPC]
	public void MoveFlag(int flagId, Vector3 flagPos, Quaternion flagRot)
	{
		if (flags.Length > flagId)
		{
			// The server clears carrier here, so any move, whether a drop, return, capture or
			// score, also ends a carry.
			if (Network.isServer) { ((GameFlag)flags[flagId].GetComponent(typeof(GameFlag))).carrier = NetworkViewID.unassigned; }
			
			//Parent object to the Gameplay object and adjust position and rotation vars.
			Transform parentObject = (GameObject.FindWithTag("Gameplay")).transform;
			Transform flagTransform = flags[flagId].transform;
			// Reparenting to the object tagged Gameplay detaches the flag from a carrier's bone.
			flagTransform.parent = parentObject;
			flagTransform.position = flagPos;
			flagTransform.rotation = flagRot;
			//Reset euler angles for flag mesh (ZX) to keep it upright.
			Vector3 newAngles = flagTransform.eulerAngles;
			newAngles.x = 0;
			flagTransform.eulerAngles = newAngles;
			newAngles = flagTransform.eulerAngles;
			newAngles.z = 0;
			flagTransform.eulerAngles = newAngles;
			// Scale is reset to one under the new parent.
			flagTransform.localScale = Vector3.one;
		}
	}
	
	[RPC]
	public void ScoreKill(string attackerName, string killedName, int team, int newScore)
	{
		// Kills on team 1 set alliesScore and kills on team 2 set axisScore, from the server's
		// count. GameOver triggers only on an exact match with killScoreLimit and does nothing on
		// clients.
		if (team == 1) 
		{ 
			alliesScore = newScore; 
			if (newScore == killScoreLimit) { GameOver(1); }
		}
		else if (team == 2) 
		{ 
			axisScore = newScore; 
			if (newScore == killScoreLimit) { GameOver(2); }
		}
	}
	
	//Play a result sound for picking up a speedmark.
	public void DingSmall ()
	{
		if (SettingsInfo.dingSound) { audio.PlayOneShot(dingSmallSound, 0.3f); }
	}
	
	//Play a result sound for picking up a flag.
	public void DingLarge ()
	{
		if (SettingsInfo.dingSound) { audio.PlayOneShot(dingLargeSound, 0.3f); }
	}
	
	public void CountDown ()
	{
		if (Global.isDedicatedServer || Global.headless) { return; }
		// Within this class CountDown is called only from ServerTick, so only the hosting peer
		// plays it.
		audio.PlayOneShot(countDownSound, audio.volume);
	}
	
	//Play points sounds based on who the local client is playing for.
	public void ScoreAudio(int myTeam, int losingTeam, AudioClip otherSound, AudioClip teamSound, AudioClip genericSound)
	{
		// myTeam -1 plays genericSound; otherwise otherSound plays when myTeam equals losingTeam
		// and teamSound when it does not. With myTeam 2 and losingTeam 1, teamSound plays.
		if (Global.isDedicatedServer || Global.headless) { return; }
		if (myTeam != -1) {
			if (myTeam == losingTeam) 	{ audio.PlayOneShot(otherSound, audio.volume); }
			else						{ audio.PlayOneShot(teamSound, audio.volume); }
		} else { audio.PlayOneShot(genericSound, audio.volume); }
	}
	
	public IEnumerator PlayPointSound(AudioClip pointSound, Vector3 position, float volume)
	{
		//Don't play in headless mode as it hitches the server right at startup (for some odd reason).
		if (Global.isDedicatedServer == false && Global.headless == false)
		{
			// A temporary object plays the clip at the position and is destroyed half a second
			// after the clip's length, so a 2-second clip is removed at 2.5 seconds. The method
			// yields nothing, so its work happens when StartCoroutine is called.
			GameObject newSound = (GameObject)UnityEngine.Object.Instantiate(pointSoundPrefab, position, Quaternion.identity);
			newSound.audio.velocityUpdateMode = AudioVelocityUpdateMode.Fixed;
			newSound.audio.PlayOneShot(pointSound, volume);
			UnityEngine.Object.Destroy(newSound, pointSound.length + 0.5f);
		}
		yield break;
	}
	
	[RPC]
	public void CatapultBounce(int catapultId)
	{
		if (Global.isDedicatedServer || Global.headless) { return; }
		// Catapult sounds play only on peers with a display, and only for an index within the
		// array.
		if (catapults.Length > catapultId) { StartCoroutine(PlayPointSound(catapultBounceSound, catapults[catapultId].transform.position, 1)); }
	}
	
	[RPC]
	public void CatapultDeny(int catapultId)
	{
		if (Global.isDedicatedServer || Global.headless) { return; }
		if (catapults.Length > catapultId) { StartCoroutine(PlayPointSound(catapultDenySound, catapults[catapultId].transform.position, 1)); }
	}
	
	[RPC]
	public void CatapultLand(int catapultId)
	{
		if (Global.isDedicatedServer || Global.headless) { return; }
		if (catapults.Length > catapultId) { StartCoroutine(PlayPointSound(catapultLandSound, catapults[catapultId].transform.position, 1)); }
	}
}
