/*
 * Runs the settings screen for hosting a game. OnEnable loads the stored server settings and map
 * cycle, lists each map not already in the cycle as available, and copies the numeric settings
 * into edit strings. OnGUI draws text fields and toggles on the left and two scrolling map lists
 * on the right. Text and toggle settings write straight into ServerInfo, while numeric ones stay
 * as text until ParseStrings copies each valid value back. Clicking a map moves it between the
 * available list and Global.mapCycle.
 */
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang.Runtime;

public class ScreenHost : MonoBehaviour {

	public GUISkin skin;
	
	/// <summary>
	/// Holds the maps offered for the cycle; it is built in OnEnable and changed by the map
	/// buttons.
	/// </summary>
	private string[] availableMaps = new string[0];
	private Vector2 availableMapsScroll = Vector2.zero;
	private Vector2 mapCycleScroll = Vector2.zero;
	
	/// <summary>
	/// These are edit buffers for the numeric settings, filled by DefaultStrings and read by
	/// ParseStrings, so half-typed text never reaches ServerInfo directly.
	/// </summary>
	private string serverPortString = string.Empty;
	private string serverMaxPlayersString = string.Empty;
	private string serverFlagScoreLimitString = string.Empty;
	private string serverKillScoreLimitString = string.Empty;
	private string serverTimeLimitString = string.Empty;
	private string serverRespawnTimeString = string.Empty;
	private string serverMaxSpectatorsString = string.Empty;
	
	public void OnEnable () {
		Global.ReadServer();
		Global.ReadMapCycle();
		// Both lists are wrapped in UnityScript arrays so that entries can be removed while
		// matching.
		Array	mapCycleArray 	= new Array(Global.mapCycle);
		Array	availableArray 	= new Array(Global.GetMaps());
		
		for(int i=0; i < mapCycleArray.length; i++) {
			// Each cycle map is removed from the available copy wherever the Boo runtime's
			// equality operator finds an equal entry.
			for(int j=0; j < availableArray.length; j++) if(RuntimeServices.EqualityOperator(mapCycleArray[i], availableArray[j])) availableArray.RemoveAt(j);
		}
		
		// The list is converted back to a plain string array for the loop in OnGUI.
		availableMaps = availableArray.ToBuiltin(typeof(string)) as string[];
		// This runs after ReadServer so that the fields show the loaded values.
		DefaultStrings();
	}
	
	public void OnGUI () {
		GUI.skin = skin;
		GUI.enabled = Global.menusEnabled;
		
		Rect areaRect = new Rect(170, 40, Screen.width - 180, Screen.height - 80);
		// Every field and toggle shares a width of one fifth of the area.
		GUILayoutOption width = GUILayout.Width(areaRect.width * 0.2f);
		
		GUI.BeginGroup(areaRect);
		{
			// The left panel takes 60% less 5 pixels, and the right column starts 5 pixels past
			// 60%, leaving a 10-pixel gap. For example, a width of 1000 gives a left panel 595
			// wide and a right column at x 605 that is 395 wide.
			GUILayout.BeginArea(new Rect(0, 0, areaRect.width * 0.6f - 5, areaRect.height), skin.box);
			{
				GUILayout.BeginHorizontal();
				GUILayout.Label(new GUIContent(Language.hostName, Language.hostNameTooltip), "MenuLabel");
				// The name passes through Global.FormatUserString every frame before it is edited,
				// and entry is capped at 32 characters.
				ServerInfo.serverName = GUILayout.TextField(Global.FormatUserString(ServerInfo.serverName), 32, width);
				GUILayout.EndHorizontal();
				
				GUILayout.BeginHorizontal();
				GUILayout.Label(new GUIContent(Language.hostMessage, Language.hostMessageTooltip), "MenuLabel");
				ServerInfo.message = GUILayout.TextField(ServerInfo.message, 256, width);
				GUILayout.EndHorizontal();
				
				GUILayout.BeginHorizontal();
				GUILayout.Label(new GUIContent(Language.hostPassword, Language.hostPasswordTooltip), "MenuLabel");
				ServerInfo.password = GUILayout.TextField(ServerInfo.password, 64, width);
				GUILayout.EndHorizontal();
				
				GUILayout.BeginHorizontal();
				GUILayout.Label(new GUIContent(Language.hostPort, Language.hostPortTooltip), "MenuLabel");
				// The port field allows 9 characters and the other numeric fields allow 4; none
				// are checked until ParseStrings.
				serverPortString = GUILayout.TextField(serverPortString, 9, width);
				GUILayout.EndHorizontal();
				
				GUILayout.BeginHorizontal();
				GUILayout.Label(new GUIContent(Language.hostMaxPlayers, Language.hostMaxPlayersTooltip), "MenuLabel");
				serverMaxPlayersString = GUILayout.TextField(serverMaxPlayersString, 4, width);
				GUILayout.EndHorizontal();
				
				GUILayout.BeginHorizontal();
				GUILayout.Label(new GUIContent(Language.hostFlagLimit, Language.hostFlagLimitTooltip), "MenuLabel");
				serverFlagScoreLimitString = GUILayout.TextField(serverFlagScoreLimitString, 4, width);
				GUILayout.EndHorizontal();
				
				GUILayout.BeginHorizontal();
				GUILayout.Label(new GUIContent(Language.hostKillLimit, Language.hostKillLimitTooltip), "MenuLabel");
				serverKillScoreLimitString = GUILayout.TextField(serverKillScoreLimitString, 4, width);
				GUILayout.EndHorizontal();
				
				GUILayout.BeginHorizontal();
				GUILayout.Label(new GUIContent(Language.hostTimeLimit, Language.hostTimeLimitTooltip), "MenuLabel");
				serverTimeLimitString = GUILayout.TextField(serverTimeLimitString, 4, width);
				GUILayout.EndHorizontal();
				
				GUILayout.BeginHorizontal();
				GUILayout.Label(new GUIContent(Language.hostRespawnTime, Language.hostRespawnTimeTooltip), "MenuLabel");
				serverRespawnTimeString = GUILayout.TextField(serverRespawnTimeString, 4, width);
				GUILayout.EndHorizontal();
				
				GUILayout.BeginHorizontal();
				GUILayout.Label(new GUIContent(Language.hostMaxSpectators, Language.hostMaxSpectatorsTooltip), "MenuLabel");
				serverMaxSpectatorsString = GUILayout.TextField(serverMaxSpectatorsString, 4, width);
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
				GUILayout.Label(new GUIContent(Language.hostPublish, Language.hostPublishTooltip), "MenuLabel");
				// Like the text settings above, the toggles write straight into ServerInfo.
				ServerInfo.publish = GUILayout.Toggle(ServerInfo.publish, string.Empty, width);
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
				GUILayout.Label(new GUIContent(Language.hostDedicated, Language.hostDedicatedTooltip), "MenuLabel");
				ServerInfo.dedicated = GUILayout.Toggle(ServerInfo.dedicated, string.Empty, width);
				GUILayout.EndHorizontal();
				
				GUILayout.BeginHorizontal();
				GUILayout.Label(new GUIContent(Language.hostAutoBalance, Language.hostAutoBalanceTooltip), "MenuLabel");
				ServerInfo.autoBalance = GUILayout.Toggle(ServerInfo.autoBalance, string.Empty, width);
				GUILayout.EndHorizontal();
				
				GUILayout.BeginHorizontal();
				GUILayout.Label(new GUIContent(Language.hostLoadSharedMaps, Language.hostLoadSharedMapsTooltip), "MenuLabel");
				ServerInfo.loadSharedMaps = GUILayout.Toggle(ServerInfo.loadSharedMaps, string.Empty, width);
				GUILayout.EndHorizontal();
			}
			GUILayout.EndArea();
			
			GUILayout.BeginArea(new Rect(areaRect.width * 0.6f + 5, 0, areaRect.width * 0.4f - 5, areaRect.height));
			{
				// The available and chosen lists each take half the column height less 5 pixels,
				// one on each side of the middle.
				GUILayout.BeginArea(new Rect(0, 0, areaRect.width * 0.4f - 5, areaRect.height * 0.5f - 5), skin.box);
				{
					GUILayout.Label(Language.availableMaps);
					availableMapsScroll = GUILayout.BeginScrollView(availableMapsScroll, false, true);
					{
						// foreach reads the array once, so a click that replaces availableMaps
						// does not disturb this pass; the new list is drawn in the next frame.
						foreach(string map in availableMaps) BuildAvailableMapButton(map);
					}
					GUILayout.EndScrollView();
				}
				GUILayout.EndArea();
				
				GUILayout.BeginArea(new Rect(0, areaRect.height * 0.5f + 5, areaRect.width * 0.4f - 5, areaRect.height * 0.5f - 5), skin.box);
				{
					GUILayout.Label(Language.chosenMaps);
					mapCycleScroll = GUILayout.BeginScrollView(mapCycleScroll, false, true);
					{
						// The same holds for Global.mapCycle when a cycle button is clicked.
						foreach(string map in Global.mapCycle) BuildCycleMapButton(map);
					}
					GUILayout.EndScrollView();
				}
				GUILayout.EndArea();
			}
			GUILayout.EndArea();
		}
		GUI.EndGroup();
		Global.tooltip = GUI.tooltip;
	}

	public void BuildAvailableMapButton (string map) {
		if(GUILayout.Button(map, "MenuLabel")) {
			// Index 0 of the result becomes the new source list and index 1 the new destination;
			// here the map moves from the available list into the cycle.
			string[][] swap = Global.SwapString(availableMaps, Global.mapCycle, map);
			availableMaps = swap[0];
			Global.mapCycle = swap[1];
			(GetComponent(typeof(MainMenu)) as MainMenu).PlayClick();
		}
	}
	
	public void BuildCycleMapButton (string map) {
		if(GUILayout.Button(map, "MenuLabel")) {
			// This is the same swap in reverse: the map leaves the cycle and goes back to the
			// available list.
			string[][] swap = Global.SwapString(Global.mapCycle, availableMaps, map);
			Global.mapCycle = swap[0];
			availableMaps = swap[1];
			(GetComponent(typeof(MainMenu)) as MainMenu).PlayClick();
		}
	}
	
	/// <summary>
	/// Each field is applied only if it parses, so invalid text keeps the previous ServerInfo
	/// value. Time limit and respawn time accept decimals and are rounded, so "2.6" becomes 3.
	/// </summary>
	public void ParseStrings () {
		if(Global.TryStringToInt(serverPortString)) ServerInfo.port = Global.StringToInt(serverPortString);
		if(Global.TryStringToInt(serverMaxPlayersString)) ServerInfo.maxPlayers = Global.StringToInt(serverMaxPlayersString);
		if(Global.TryStringToInt(serverFlagScoreLimitString)) ServerInfo.flagScoreLimit = Global.StringToInt(serverFlagScoreLimitString);
		if(Global.TryStringToInt(serverKillScoreLimitString)) ServerInfo.killScoreLimit = Global.StringToInt(serverKillScoreLimitString);
		if(Global.TryStringToFloat(serverTimeLimitString)) ServerInfo.timeLimit = Mathf.RoundToInt(Global.StringToFloat(serverTimeLimitString));
		if(Global.TryStringToFloat(serverRespawnTimeString)) ServerInfo.respawnTime = Mathf.RoundToInt(Global.StringToFloat(serverRespawnTimeString));
		if(Global.TryStringToInt(serverMaxSpectatorsString)) ServerInfo.maxSpectators = Global.StringToInt(serverMaxSpectatorsString);
	}
	
	/// <summary>
	/// This reverses ParseStrings, refilling every edit string from ServerInfo and dropping any
	/// text that was not parsed.
	/// </summary>
	public void DefaultStrings () {
		serverPortString = ServerInfo.port.ToString();
		serverMaxPlayersString = ServerInfo.maxPlayers.ToString();
		serverFlagScoreLimitString = ServerInfo.flagScoreLimit.ToString();
		serverKillScoreLimitString = ServerInfo.killScoreLimit.ToString();
		serverTimeLimitString = ServerInfo.timeLimit.ToString();
		serverRespawnTimeString = ServerInfo.respawnTime.ToString();
		serverMaxSpectatorsString = ServerInfo.maxSpectators.ToString();
	}
}
