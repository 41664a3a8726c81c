/*
 * Lets players offer one local map file to the host and lets the host load one from that list.
 * Clients send a description string, and the server keeps up to 16 unique entries and broadcasts
 * them. Choosing an entry, by button or at random, runs LoadSharedLevel: the owner confirms the
 * file exists, then compresses and uploads it, and the server writes it to disk and changes level.
 * If confirmation fails, the server moves to the next level instead.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Array = UnityScript.Lang.Array;

[System.Serializable]
public class ScreenShare : MonoBehaviour {

	public GUISkin skin;
	public ChatBox chatScript;
	int alreadyShared;
	string[] availableMaps = new string[0];
	Vector2 availableMapsScroll = Vector2.zero;
	Vector2 sharedMapsScroll = Vector2.zero;
	bool requested;
	/// <summary>
	/// Field separator inside each shared-map string; map and player names are recovered by
	/// splitting on it.
	/// </summary>
	string separator = "        ";
	[HideInInspector]
	public string mapToShare;
	int playerSharedMapsLimit = 1;
	[HideInInspector]
	public string sharedMapName;
	[HideInInspector]
	public string sharedMapPlayerName;
	[HideInInspector]
	public string sharedMapSize;
	bool playerAndMapConfirmed;
	public bool loadingSharedMap;
	bool receivedSharedLevel;
	bool sharedLevelRequested;
	int maxSharedLevels = 16;
	int currentSharedLevels;
	/// <summary>
	/// Server-side list of entries, each made of map, separator, player, separator and size plus "
	/// kB"; clients only receive the joined sharedString.
	/// </summary>
	string[] sharedMapStrings = new string[0];
	string sharedString = string.Empty;
	
	public virtual void OnEnable() {

		availableMaps = Global.GetMaps();

		// requested stays set, so a client asks the server for the list only once per instance,
		// even when re-enabled.
		if(Network.isServer == false && requested == false) {
			networkView.RPC("RequestSendSharedMaps", RPCMode.Server);
			requested = true;
		}
	}

	public virtual IEnumerator LoadSharedLevel() {
		var loadReady = true;
		if(Network.isServer == true) {
			playerAndMapConfirmed = false;
			// Sent to everyone; only the peer whose player name matches and that has the file
			// replies.
			networkView.RPC("CheckPlayerAndMap", RPCMode.All, sharedMapPlayerName, sharedMapName);

			int timer = 0;
			// Waits up to five one-second polls for ConfirmPlayerAndMap to set the flag.
			while(playerAndMapConfirmed == false && timer < 5) {
				timer++;
				yield return new WaitForSeconds(1);
			}

			// loadReady is always true, so this only tests the confirmation; without it the server
			// moves to the next level.
			if(playerAndMapConfirmed == loadReady) {
				sharedLevelRequested = true;
				networkView.RPC("SendSharedLevelData", RPCMode.All, sharedMapPlayerName, sharedMapName);
			}
			
			else
				SharedChangeLevel(null);
		}
	}

	private string GetMapFilePath(string mapName) {
		var mapFile = Global.directoryRoot + "Maps/" + mapName + ".txt";
		try {
			// Both the Maps folder and the requested file are resolved to full paths, and a name
			// that resolves outside the folder, such as one with "../", gets null. The trailing
			// separator stops a sibling folder like Maps2 from passing the prefix test, and any
			// exception during resolution also yields null.
			var mapsFolder = Path.GetFullPath(Global.directoryRoot + "Maps/");
			if(!mapsFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
				mapsFolder += Path.DirectorySeparatorChar;
			if(!Path.GetFullPath(mapFile).StartsWith(mapsFolder, StringComparison.Ordinal))
				return null;
		}
		catch(Exception) {
			return null;
		}
		return mapFile;
	}

	[RPC]
	public virtual void CheckPlayerAndMap(string playerName, string mapName) {
		if(playerName == PlayerInfo.playerName) {
			var mapFile = GetMapFilePath(mapName);
			if(mapFile != null && File.Exists(mapFile) == true) {
				// A client owner confirms by RPC; an owner that is the server sets the flag
				// directly.
				if(Network.isServer == false)
					networkView.RPC("ConfirmPlayerAndMap", RPCMode.Server);
				else
					ConfirmPlayerAndMap();
			}
		}
	}

	[RPC]
	public virtual void ConfirmPlayerAndMap() {
		if(Network.isServer == true)
 			playerAndMapConfirmed = true;
	}

	[RPC]
	public virtual void SendSharedLevelData(string playerName, string mapName) {
		if(playerName == PlayerInfo.playerName) {
			var mapFile = GetMapFilePath(mapName);
			if(mapFile != null && File.Exists(mapFile) == true) {
				// A client owner compresses the file with CLZF2 and uploads it. The server already
				// has its own map on disk, so it changes level by name.
				if(Network.isServer == false) {
					var bytesToSend = File.ReadAllBytes(mapFile);
					var compressedBytes = CLZF2.Compress(bytesToSend);
					networkView.RPC("ReceiveSharedLevelData", RPCMode.Server, compressedBytes, mapName);
				}
				else
					SharedChangeLevel(mapName);
			}
		}
	}

	[RPC]
	public virtual void ReceiveSharedLevelData(byte[] bytesReceived, string nameReceived) {
		// Accepts only the map that LoadSharedLevel asked for, and only the first transfer. The flag
		// is reset only in Start, so a second map needs a fresh instance.
		if(Network.isServer == true && receivedSharedLevel == false && sharedLevelRequested == true && nameReceived == sharedMapName) {
			receivedSharedLevel = true;
			// The name is formatted before WriteMapBytes stores the decompressed bytes, and the
			// returned path is what gets loaded.
			nameReceived = Global.FormatMapName(nameReceived);
			var decompressedBytes = CLZF2.Decompress(bytesReceived);
			var mapPathToLoad = Global.WriteMapBytes(nameReceived, decompressedBytes, false);
			SharedChangeLevel(mapPathToLoad);
		}
	}

	public virtual void OnGUI() {
 
 		GUI.skin = skin;
 		GUI.enabled = Global.menusEnabled;
	
		// The menu fills the screen except 170 px on the left, 10 on the right and 40 at top and
		// bottom. Its column is 40% of that width, starting at 30% plus 5 px, and each list takes
		// half the height less 5 px.
		var startLoc = new Rect(170, 40, Screen.width - 180, Screen.height - 80);

		GUI.BeginGroup(startLoc);
			// Groups
			GUILayout.BeginArea(new Rect((startLoc.width * 0.5f) - (startLoc.width * 0.2f - 5), 0, startLoc.width * 0.4f - 5, startLoc.height));
			
				// Available Maps
			    GUILayout.BeginArea(new Rect(0, 0, startLoc.width * 0.4f - 5, startLoc.height * 0.5f - 5), skin.box);
			    
			    	GUILayout.Label(Language.availableMaps);
			    	
				    availableMapsScroll = GUILayout.BeginScrollView(availableMapsScroll, false, true);
					    foreach(var map in availableMaps)
							BuildAvailableMapButton(map);
				    GUILayout.EndScrollView();

				GUILayout.EndArea();

				// Shared Maps
			    GUILayout.BeginArea(new Rect(0, (startLoc.height * 0.5f) + 5, startLoc.width * 0.4f - 5, startLoc.height * 0.5f - 5), skin.box);
			    
			    	GUILayout.Label(Language.sharedMaps + " - " + currentSharedLevels + "/" + maxSharedLevels);
			    	
				    sharedMapsScroll = GUILayout.BeginScrollView(sharedMapsScroll, false, true);
				    	if(Network.isServer == true) {
						    foreach(var map in sharedMapStrings)
								BuildSharedMapButton(map);
						}
						else
			            	GUILayout.Label(sharedString, "ScrollText");
				    GUILayout.EndScrollView();
				    
				GUILayout.EndArea();

			GUILayout.EndArea();

		GUI.EndGroup();

		Global.tooltip = GUI.tooltip;
	}

	public virtual void Share() {

		// The count rises before sending, so a share the server drops as a duplicate, or because
		// the list is full, still uses up the player's single allowed share.
		alreadyShared++;
		string myString = mapToShare + separator + PlayerInfo.playerName + separator + Global.GetLevelProperties(mapToShare) + " kB";
		if(Network.isServer == false)
			networkView.RPC("ReceiveSharedMap", RPCMode.Server, myString);
		else
 			ReceiveSharedMap(myString);
	}

	public virtual void BuildAvailableMapButton(string map) {
		// Button
	    if (GUILayout.Button(map, "MenuLabel")) {
			GetComponent<MainMenu>().PlayClick();
	    	// Within the limit, the button remembers the map and opens dialog 27; otherwise dialog
	    	// 33 opens and nothing is stored.
	    	if(alreadyShared < playerSharedMapsLimit) {
	    		mapToShare = map;
				GetComponent<MainMenu>().Dialog(27);
			}
	    	else
				GetComponent<MainMenu>().Dialog(33);
		}
	}

	public virtual void SetSharedMapInfo(string map) {
		// Both separators become ';' before the split, so an entry of "temple", separator,
		// "Player1", separator, "12 kB" yields those three fields; fewer than three fields throws.
		map = map.Replace(separator, ";");
		var strings = map.Split(";"[0]);
		sharedMapName = strings[0];
		sharedMapPlayerName = strings[1];
		sharedMapSize = strings[2];
	}

	public virtual void BuildSharedMapButton(string map) {
		// Button
	    if (GUILayout.Button(map, "MenuLabel")) {
			GetComponent<MainMenu>().PlayClick();
	    	// Only the server can choose a shared map; it fills the selection fields before
	    	// opening dialog 28.
	    	if(Network.isServer == true) {
	    		SetSharedMapInfo(map);
				GetComponent<MainMenu>().Dialog(28);
			}
		}
	}

	public virtual void RandomSharedMap() {
		if(Network.isServer == true) {
			if(sharedMapStrings.Length > 0) {
				// The int overload of Random.Range excludes its maximum, so the index falls in
				// 0..Length-1. With no entries, the server goes straight to the next level.
				var rand = UnityEngine.Random.Range(0, sharedMapStrings.Length);
				SetSharedMapInfo(sharedMapStrings[rand]);
				StartCoroutine(LoadSharedLevel());
			}
			else
				SharedChangeLevel(null);
		}
	}

	public virtual void SharedChangeLevel(string mapToLoad) {
		if(Network.isServer == true) {
		    loadingSharedMap = true;
		    // null means no shared map, so Level.NextLevel runs. If the game has ended the map
		    // loads at once; otherwise it is stored in Global.mapToLoad and GameOver(4) is called.
		    if(mapToLoad == null)
 			    Level.NextLevel();
		    else if(Level.gameEnded == true)
				Level.ChangeLevel(mapToLoad);
			else {
				Global.mapToLoad = mapToLoad;
				Level.GameOver(4);
			}
		}
    }

    public virtual void RemoveDepartedPlayerMaps(string[] connectedNames) {
    	var myStrings = new Array();
    	// Keeps an entry when its player field, bounded by separators on both sides, equals a
    	// connected name, then rebroadcasts the list and its count.
    	for(int i = 0; i < sharedMapStrings.Length; i++) {
			for(int j = 0; j < connectedNames.Length; j++) {
				if(sharedMapStrings[i].Contains(separator + connectedNames[j] + separator))
					myStrings.Add(sharedMapStrings[i]);
			}
		}

		sharedMapStrings = myStrings.ToBuiltin(typeof(String)) as string[];
		sharedString = myStrings.Join("\n");
		networkView.RPC("SendSharedMaps", RPCMode.All, sharedString, sharedMapStrings.Length);
    }

	[RPC]
	public virtual void ReceiveSharedMap(string mapString) {
		if(Network.isServer == true) {
			bool addString = true;
			// Rejects new entries once 16 are held, and rejects any exact duplicate of a stored
			// string.
			if(sharedMapStrings.Length >= maxSharedLevels)
				addString = false;
			else {
				foreach(var map in sharedMapStrings) {
					if(map == mapString) {
						addString = false;
						break;
					}
				}
			}
			
			if(addString == true) {
		    	var myStrings = new Array(sharedMapStrings);
		    	myStrings.Add(mapString);
				sharedMapStrings = myStrings.ToBuiltin(typeof(String)) as string[];
				sharedString = myStrings.Join("\n");
				networkView.RPC("SendSharedMaps", RPCMode.All, sharedString, sharedMapStrings.Length);
				
				var playerMap = mapString.Replace(separator, ";");
				var strings = playerMap.Split(";"[0]);
				var mapName = strings[0];
				var playerName = strings[1];
				var size = strings[2];
				chatScript.GameMessage(playerName + " " + Language.sharedTheMap + " " + mapName, -1);
			}
		}
    }

	[RPC]
	public virtual void RequestSendSharedMaps(NetworkMessageInfo info) {
		// Replies only to the requesting client. The server's currentSharedLevels stays current
		// because SendSharedMaps, sent with RPCMode.All, also runs on the server.
		if(Network.isServer == true)
			networkView.RPC("SendSharedMaps", info.sender, sharedString, currentSharedLevels);
    }

	[RPC]
	public virtual void SendSharedMaps(string mapString, int count) {
    	sharedString = mapString;
    	currentSharedLevels = count;
    }

    /// <summary>
    /// Forgets every shared entry and this player's share count; only the server rebroadcasts the
    /// empty list.
    /// </summary>
    public virtual void Clear() {
    	mapToShare = string.Empty;
		sharedMapName = string.Empty;
		sharedMapPlayerName = string.Empty;
		sharedMapSize = string.Empty;
		sharedMapStrings = new string[0];
		sharedString = string.Empty;
		alreadyShared = 0;
		currentSharedLevels = 0;
		if(Network.isServer == true)
			networkView.RPC("SendSharedMaps", RPCMode.All, sharedString, currentSharedLevels);
    }

    public virtual void Start() {
    	receivedSharedLevel = false;
    }
}
