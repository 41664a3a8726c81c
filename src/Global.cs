/*
 * Holds the game's shared state in static fields, along with the helpers that use it. These cover
 * key=value settings, server and character files, plain line lists for bans, moderators and the
 * map cycle, master-server hosting and joining, player lookup by tag, and a space-separated text
 * level format. ImportLevel, a coroutine, trims each line of a map file and hands it to
 * ParseLevelLine, which dispatches on the first token to a Properties or Spawn method; ExportLevel
 * writes the same token layouts back through the Write methods under the invariant culture.
 * Spawned gameplay objects collect in static lists that ImportLevel hands to the Level and ambient
 * scripts, and then CombineBrushes merges brush meshes by material. LaunchServer, LaunchTestServer
 * and JoinServer reset networking and then call LoadLevel, which runs ClearLevel before switching
 * scenes. Every file path is built by prefixing directoryRoot.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public partial class Global : MonoBehaviour
{
	/// <summary>
	/// PublishServer sends this as the first ';'-separated field of the host data, after
	/// FormatUserString has stripped special characters from it.
	/// </summary>
	[System.NonSerialized]
	public static string currentGameVersion = "1.0";
	[System.NonSerialized]
	public static string[] players = new string[0];
	[System.NonSerialized]
	public static bool menusEnabled = true;
	[System.NonSerialized]
	public static string tooltip;
	/// <summary>
	/// NetworkSetup copies the master server and facilitator endpoints below into MasterServer and
	/// Network. Changing them afterwards has no effect until NetworkSetup runs again.
	/// </summary>
	[System.NonSerialized]
	public static string MasterServerIP = "203.0.113.10";
	[System.NonSerialized]
	public static int MasterServerPort = 23466;
	[System.NonSerialized]
	public static int MasterServerRate = 0;
	[System.NonSerialized]
	public static string FacilitatorIP = "203.0.113.10";
	[System.NonSerialized]
	public static int FacilitatorPort = 23488;
	/// <summary>
	/// Headless sets this. While it is true, the level loader skips fog, ambient light, skybox,
	/// music, effects, plants whose name starts with Plants, the Grass brush and mesh combining,
	/// and it turns the sun light off.
	/// </summary>
	[System.NonSerialized]
	public static bool headless = false;
	/// <summary>
	/// Every visual skip in the loader checks this together with headless, so either flag alone is
	/// enough to load a level without rendering work.
	/// </summary>
	[System.NonSerialized]
	public static bool isDedicatedServer = false;
	[System.NonSerialized]
	public static bool isDemo = false;
	[System.NonSerialized]
	public static float serverTickRate = 0.2f;
	[System.NonSerialized]
	public static float clientTickRate = 0.2f;
	[System.NonSerialized]
	public static float serverSyncRate = 5;
	[System.NonSerialized]
	public static bool development = false;
	/// <summary>
	/// LaunchTestServer sets this, and LaunchServer, JoinServer and QuitGame clear it. While it is
	/// set, QuitGame goes back to the level editor instead of the menu or quitting.
	/// </summary>
	[System.NonSerialized]
	public static bool testing = false;
	[System.NonSerialized]
	public static int kicked = 0;
	/// <summary>
	/// Index into mapCycle of the map being played. LaunchServer resets it to 0 when it picks the
	/// first map.
	/// </summary>
	[System.NonSerialized]
	public static int mapNumber = 0;
	[System.NonSerialized]
	public static string newsDate = "";
	[System.NonSerialized]
	public static string newsText = "Retrieving news...";
	[System.NonSerialized]
	public static bool doneConnectionTest = false;
	[System.NonSerialized]
	public static bool useSteam = true;
	[System.NonSerialized]
	public static string[] voicePacks = new string[]{"Male01"};
	/// <summary>
	/// Prefix for every file and folder path in this class. It is joined by plain concatenation
	/// ("settings.txt" is appended directly), so a non-empty root must end with a path separator.
	/// </summary>
	[System.NonSerialized]
	public static string directoryRoot = "";
	/// <summary>
	/// Game type under which PublishServer registers and RequestHostList asks, so only hosts
	/// registered with the same string are listed.
	/// </summary>
	[System.NonSerialized]
	public static string gameString = "cultofthewind";
	[System.NonSerialized]
	public static string separator = "\n-------------------------------------------------------";
	[System.NonSerialized]
	public static float itemRespawnTime = 10f;
	[System.NonSerialized]
	public static string activeCharacter = "";
	[System.NonSerialized]
	public static int desiredTeam = 1;
	[System.NonSerialized]
	public static float buttonSpamLimit = 1f;
	[System.NonSerialized]
	public static Color alliesColor = new Color(0.2f, 0.35f, 0.7f, 1f);
	[System.NonSerialized]
	public static Color axisColor = new Color(0.7f, 0.1f, 0.1f, 1f);
	[System.NonSerialized]
	public static Color noTeamColor = new Color(0.85f, 0.75f, 0.2f, 1f);
	[System.NonSerialized]
	public static Vector3 flagCarryPos = new Vector3(-0.43f, 0.083f, -1.02f);
	[System.NonSerialized]
	public static Quaternion flagCarryRot = Quaternion.Euler(7.12f, 116.1f, 85.68f);
	[System.NonSerialized]
	public static float flagTimeOut = 10f;
	[System.NonSerialized]
	public static float catapultStrength = 8f;
	[System.NonSerialized]
	public static string lastServerVersion = "";
	[System.NonSerialized]
	public static bool hostHasPassword;
	[System.NonSerialized]
	public static bool hostNotFull;
	[System.NonSerialized]
	public static bool hostIsDedicated;
	[System.NonSerialized]
	public static bool directConnect;
	/// <summary>
	/// Shared encoding for every text file read and written here. A UTF8Encoding built with no
	/// arguments writes no byte-order mark.
	/// </summary>
	[System.NonSerialized]
	public static System.Text.UTF8Encoding utf8 = new System.Text.UTF8Encoding();
	/// <summary>
	/// Map names, one per line in mapcycle.txt. ReadMapCycle loads it, and FilterMapCycle drops any
	/// name that has no file under Maps.
	/// </summary>
	[System.NonSerialized]
	public static string[] mapCycle = new string[]{};
	[System.NonSerialized]
	public static string currentMapName = "";
	/// <summary>
	/// LaunchServer sets this to the first name in the cycle before loading gamelevel. With an
	/// empty cycle it keeps its previous value.
	/// </summary>
	[System.NonSerialized]
	public static string mapToLoad = "";
	/// <summary>
	/// Entries take the form name, a space, then IP, as Ban builds them. banned.txt mirrors the
	/// list line for line.
	/// </summary>
	[System.NonSerialized]
	public static string[] banned = new string[]{};
	/// <summary>
	/// Lines of moderators.txt, read and written whole with no parsing.
	/// </summary>
	[System.NonSerialized]
	public static string[] moderators = new string[]{};
	/// <summary>
	/// LaunchServer passes this to InitializeServer. The test server always passes false instead.
	/// </summary>
	[System.NonSerialized]
	public static bool useNat = true;
	/// <summary>
	/// Set when a row in the host list is clicked. ConnectToServer reads its HostData unless
	/// directConnect is set.
	/// </summary>
	[System.NonSerialized]
	public static HostInfo chosenHost = new HostInfo();
	/// <summary>
	/// Parsed host entries shown in the browser. They share their indices with hostList, and
	/// selectedHost points into this array, with -1 meaning nothing is selected.
	/// </summary>
	[System.NonSerialized]
	public static HostInfo[] hosts = new HostInfo[]{};
	/// <summary>
	/// Raw master-server results, refreshed by PollHostList and turned into hosts by ParseHostList.
	/// </summary>
	[System.NonSerialized]
	public static HostData[] hostList = new HostData[]{};
	[System.NonSerialized]
	public static int selectedHost = -1;
	/// <summary>
	/// Password typed for a listed host. ConnectToServer clears it right after Network.Connect.
	/// </summary>
	[System.NonSerialized]
	public static string sentPassword = "";
	/// <summary>
	/// The direct fields are used only when directConnect is true. ConnectToServer clears
	/// directPassword after connecting.
	/// </summary>
	[System.NonSerialized]
	public static string directIP = "";
	[System.NonSerialized]
	public static int directPort = 25565;
	[System.NonSerialized]
	public static string directPassword = "";
	/// <summary>
	/// Pool that RandomItem draws from for item types 0 and 1.
	/// </summary>
	[System.NonSerialized]
	public static string[] weaponItems = new string[]{
		"Bombs",
		"GatlingGun",
		"HeavyMachineGun",
		"Laser",
		"Missiles",
		"RailGun",
		"Rockets"
	};
	/// <summary>
	/// Pool that RandomItem draws from for item type 2.
	/// </summary>
	[System.NonSerialized]
	public static string[] upgradeItems = new string[]{
		"Armor",
		"Damage",
		"Ejector",
		"Flares",
		"FlashBack",
		"FuelTank",
		"Repair",
		"Speed"
	};
	/// <summary>
	/// Pool that RandomItem draws from for item type 3.
	/// </summary>
	[System.NonSerialized]
	public static string[] supplyItems = new string[]{
		"Ammo",
		"Fuel",
		"Health"
	};
	/// <summary>
	/// ImportLevel sets this to the loading message with the map's base name, and then to
	/// Language.done on a host.
	/// </summary>
	[System.NonSerialized]
	public static string loadingStatus = "";
	[System.NonSerialized]
	public static int loadingStep = 100;
	/// <summary>
	/// Both flags are cleared when ImportLevel starts. importingIsDone is set at the end on every
	/// peer, while loadingIsDone is set only on a host or when the map file is missing.
	/// </summary>
	[System.NonSerialized]
	public static bool loadingIsDone;
	[System.NonSerialized]
	public static bool importingIsDone;
	/// <summary>
	/// ImportLevel finds these parents by tag before parsing, and every spawned object is parented
	/// under one of them.
	/// </summary>
	[System.NonSerialized]
	public static Transform propsParent;
	[System.NonSerialized]
	public static Transform brushesParent;
	[System.NonSerialized]
	public static Transform plantsParent;
	[System.NonSerialized]
	public static Transform effectsParent;
	[System.NonSerialized]
	public static Transform gameplayParent;
	/// <summary>
	/// SpawnEffect and SpawnGameplay fill these lists during an import. ImportLevel then converts
	/// them to arrays for the ambient and level scripts and clears them.
	/// </summary>
	[System.NonSerialized]
	public static UnityScript.Lang.Array effectAmbientSoundArray = new UnityScript.Lang.Array();
	[System.NonSerialized]
	public static UnityScript.Lang.Array gameplayFlagArray = new UnityScript.Lang.Array();
	[System.NonSerialized]
	public static UnityScript.Lang.Array gameplayPickupArray = new UnityScript.Lang.Array();
	[System.NonSerialized]
	public static UnityScript.Lang.Array gameplayGoalArray = new UnityScript.Lang.Array();
	[System.NonSerialized]
	public static UnityScript.Lang.Array gameplayCatapultArray = new UnityScript.Lang.Array();
	/// <summary>
	/// PostFX multiplies the fog colour by the first value for the sun shaft colour, and scales the
	/// shaft intensity by the second.
	/// </summary>
	[System.NonSerialized]
	public static float sunShaftsColorMod = 4f;
	[System.NonSerialized]
	public static float sunShaftsIntensityMod = 0.25f;
	[System.NonSerialized]
	public static string guideURL = "http://www.game-studio.example/cultofthewind/guide/";
	[System.NonSerialized]
	public static string bugURL = "http://www.game-studio.example/forum/forumdisplay.php?fid=4";
	[System.NonSerialized]
	public static string workshopURL = "http://steamcommunity.com/workshop/browse/?appid=YOUR_APP_ID";
	[System.NonSerialized]
	public static string agreementURL = "http://steamcommunity.com/workshop/workshoplegalagreement";
	/// <summary>
	/// FormatUserString removes every one of these strings from user text, including ';', which
	/// separates the host data fields.
	/// </summary>
	[System.NonSerialized]
	public static string[] specialChars = new string[]{
		"\\",
		"/",
		"=",
		"+",
		";",
		",",
		"\r",
		":",
		"\n"
	};
	/// <summary>
	/// Pool for RandomPlayerName.
	/// </summary>
	[System.NonSerialized]
	public static string[] playerNameList = new string[]{
		"Clip",
		"Wheezer",
		"Donnely",
		"Sandoval",
		"Marcus",
		"Fauntleroy",
		"Peawhip",
		"Jagar",
		"Ducky",
		"Swain",
		"Eisler",
		"Lily",
		"Ryan",
		"Berger",
		"Rupert",
		"Brand",
		"Vagner"
	};
	/// <summary>
	/// QuitGame sets this to autosave before returning to the level editor from a test.
	/// </summary>
	[System.NonSerialized]
	public static string editorLevel = "untitled";

	public Global()
	{
	}

	/// <summary>
	/// Stores the name at index + 1, so slot 0 is never written here. An index without room
	/// makes room for it.
	/// </summary>
	public static void SetPlayer(int index, string name)
	{
		// With an empty array and index 0, the length 0 is at most 1, so the array grows to 2 and
		// the name lands in slot 1. Index 3 on an array of length 5 needs slot 4, which already
		// exists, so no resize happens.
		if (Global.players.Length <= index + 1)
		{
			System.Array.Resize(ref Global.players, index + 2);
		}
		Global.players[index + 1] = name;
	}

	/// <summary>
	/// Counts unixTime seconds forward from the Unix epoch in UTC, then converts the result to the
	/// machine's local time zone. A value of 3600 gives one hour past the epoch, expressed in local
	/// time, and negative values count backward.
	/// </summary>
	public static System.DateTime UnixToDateTime(int unixTime)
	{
		System.DateTime datetime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
		datetime = datetime.AddSeconds((double)unixTime).ToLocalTime();
		return datetime;
	}

	/// <summary>
	/// Parses with the invariant culture and NumberStyles.Float, so '.' is the only decimal point
	/// and thousands separators are not allowed. "1.5" and "-2e3" pass, "1,5" fails, and null
	/// returns false rather than throwing.
	/// </summary>
	public static bool TryStringToFloat(string floatString)
	{
		float value;
		return float.TryParse(floatString, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value);
	}

	/// <summary>
	/// Parses twice, once to test and once to read, with the same culture and style, so the second
	/// parse cannot fail. Anything rejected, including null and "1,5", yields 0. Every numeric
	/// value read from the settings, server and level files goes through this method or
	/// StringToInt.
	/// </summary>
	public static float StringToFloat(string floatString)
	{
		float value = 0;
		if (Global.TryStringToFloat(floatString))
		{
			value = float.Parse(floatString, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
		}
		return value;
	}

	/// <summary>
	/// The Integer style allows surrounding whitespace and a leading sign but no decimal point, so
	/// "12" passes and "12.0" fails.
	/// </summary>
	public static bool TryStringToInt(string intString)
	{
		int value;
		return int.TryParse(intString, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value);
	}

	/// <summary>
	/// Returns 0 for anything TryStringToInt rejects, so "12.0" and an overflowing "99999999999"
	/// both read as 0.
	/// </summary>
	public static int StringToInt(string intString)
	{
		int value = 0;
		if (Global.TryStringToInt(intString))
		{
			value = int.Parse(intString, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
		}
		return value;
	}

	/// <summary>
	/// Rewrites settings.txt from SettingsInfo as key=value lines, with empty lines between groups,
	/// and ReadSettings matches on the same keys. Bools are written as True or False and keys by
	/// their KeyCode names, and the reader parses both back regardless of case.
	/// </summary>
	public static void WriteSettings()
	{
		string path = Global.directoryRoot + "settings.txt";
		if (System.IO.File.Exists(path))
		{
			System.IO.File.Delete(path);
		}
		// The caller's culture is saved here and restored before the file write, so only the
		// string building below runs under the invariant culture.
		var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
		// Numbers are written with '.', as ReadSettings parses them, whatever the system's locale.
		System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
		string[] settingsLines = new string[]{
			"width=" + SettingsInfo.resolution.width,
			"height=" + SettingsInfo.resolution.height,
			"fullScreen=" + SettingsInfo.fullScreen,
			"shadowDistance=" + SettingsInfo.shadowDistance,
			"shadowQuality=" + SettingsInfo.shadowQuality,
			"antiAliasing=" + SettingsInfo.antiAliasing,
			"fxaa=" + SettingsInfo.fxaa,
			"postEffects=" + SettingsInfo.postEffects,
			"vSync=" + SettingsInfo.vSync,
			"fieldOfView=" + SettingsInfo.fieldOfView,
			"showIndicators=" + SettingsInfo.showIndicators,
			"",
			"language=" + SettingsInfo.language,
			"",
			"masterVolume=" + SettingsInfo.masterVolume,
			"musicVolume=" + SettingsInfo.musicVolume,
			"engineSound=" + SettingsInfo.engineSound,
			"dingSound=" + SettingsInfo.dingSound,
			"humanSound=" + SettingsInfo.humanSound,
			"",
			"invertY=" + SettingsInfo.invertY,
			"invertX=" + SettingsInfo.invertX,
			"useGamepad=" + SettingsInfo.useGamepad,
			"sensitivity=" + SettingsInfo.sensitivity,
			"forwardKey=" + SettingsInfo.forwardKey.code,
			"backwardKey=" + SettingsInfo.backwardKey.code,
			"leftKey=" + SettingsInfo.leftKey.code,
			"rightKey=" + SettingsInfo.rightKey.code,
			"upKey=" + SettingsInfo.upKey.code,
			"downKey=" + SettingsInfo.downKey.code,
			"fire1Key=" + SettingsInfo.fire1Key.code,
			"fire2Key=" + SettingsInfo.fire2Key.code,
			"fire3Key=" + SettingsInfo.fire3Key.code,
			"dropKey=" + SettingsInfo.dropKey.code,
			"panLeftKey=" + SettingsInfo.panLeftKey.code,
			"panRightKey=" + SettingsInfo.panRightKey.code,
			"menuKey=" + SettingsInfo.menuKey.code,
			"speedKey=" + SettingsInfo.speedKey.code,
			"manipulateKey=" + SettingsInfo.manipulateKey.code,
			"manipulateAltKey=" + SettingsInfo.manipulateAltKey.code,
			"deleteKey=" + SettingsInfo.deleteKey.code,
			"copyKey=" + SettingsInfo.copyKey.code,
			"resetKey=" + SettingsInfo.resetKey.code,
			"toggleGridKey=" + SettingsInfo.toggleGridKey.code,
			"zoomKey=" + SettingsInfo.zoomKey.code
		};
		System.Threading.Thread.CurrentThread.CurrentCulture = culture;
		System.IO.File.WriteAllLines(path, settingsLines, Global.utf8);
	}

	public static void SetHighestResolution()
	{
		if (Screen.resolutions.Length > 0)
		{
			// With 4 resolutions the index is 3. The clamp keeps the index at 0 or above.
			int resIndex = (int)Mathf.Clamp((float)(Screen.resolutions.Length - 1), 0, float.PositiveInfinity);
			SettingsInfo.resolution = Screen.resolutions[resIndex];
		}
	}

	/// <summary>
	/// Starts from the highest screen resolution, then overrides each setting whose key appears in
	/// settings.txt. Keys missing from the file keep their current values, and without a file it
	/// falls back to SettingsDefaults.
	/// </summary>
	public static void ReadSettings()
	{
		string path = Global.directoryRoot + "settings.txt";
		// This runs before the file is read, so a file that lacks width or height still ends with
		// a real resolution for the missing dimension.
		Global.SetHighestResolution();
		if (System.IO.File.Exists(path))
		{
			string[] allLines = System.IO.File.ReadAllLines(path, Global.utf8);
			for (int lineIndex = 0; lineIndex < allLines.Length; lineIndex++)
			{
				var line = allLines[lineIndex];
				{
					// Splits on every '=', keeps the key in [0] and reads only [1]. The empty
					// separator lines that WriteSettings emits give a key of "", which matches no
					// branch, so [1] is never read for them. A value containing '=' reads back
					// only up to that character.
					string[] splitLine = line.Split("="[0]);
					if (splitLine[0] == "width")
					{
						SettingsInfo.resolution.width = Global.StringToInt(splitLine[1]);
					}
					else if (splitLine[0] == "height")
					{
						SettingsInfo.resolution.height = Global.StringToInt(splitLine[1]);
					}
					else if (splitLine[0] == "fullScreen")
					{
						// bool.Parse accepts True or False in any letter case, as WriteSettings
						// writes them, and throws FormatException for any other text.
						SettingsInfo.fullScreen = bool.Parse(splitLine[1]);
					}
					else if (splitLine[0] == "shadowDistance")
					{
						SettingsInfo.shadowDistance = Global.StringToFloat(splitLine[1]);
					}
					if (splitLine[0] == "shadowQuality")
					{
						SettingsInfo.shadowQuality = Global.StringToInt(splitLine[1]);
					}
					else if (splitLine[0] == "antiAliasing")
					{
						SettingsInfo.antiAliasing = Global.StringToInt(splitLine[1]);
					}
					else if (splitLine[0] == "fxaa")
					{
						SettingsInfo.fxaa = bool.Parse(splitLine[1]);
					}
					else if (splitLine[0] == "postEffects")
					{
						SettingsInfo.postEffects = bool.Parse(splitLine[1]);
					}
					else if (splitLine[0] == "vSync")
					{
						SettingsInfo.vSync = bool.Parse(splitLine[1]);
					}
					else if (splitLine[0] == "fieldOfView")
					{
						SettingsInfo.fieldOfView = Global.StringToFloat(splitLine[1]);
					}
					else if (splitLine[0] == "showIndicators")
					{
						SettingsInfo.showIndicators = bool.Parse(splitLine[1]);
					}
					else if (splitLine[0] == "language")
					{
						// The language name is stored exactly as read, with no check against the
						// files in the Language folder.
						SettingsInfo.language = splitLine[1];
					}
					else if (splitLine[0] == "masterVolume")
					{
						SettingsInfo.masterVolume = Global.StringToFloat(splitLine[1]);
					}
					else if (splitLine[0] == "musicVolume")
					{
						SettingsInfo.musicVolume = Global.StringToFloat(splitLine[1]);
					}
					else if (splitLine[0] == "engineSound")
					{
						SettingsInfo.engineSound = bool.Parse(splitLine[1]);
					}
					else if (splitLine[0] == "dingSound")
					{
						SettingsInfo.dingSound = bool.Parse(splitLine[1]);
					}
					else if (splitLine[0] == "humanSound")
					{
						SettingsInfo.humanSound = bool.Parse(splitLine[1]);
					}
					else if (splitLine[0] == "invertY")
					{
						SettingsInfo.invertY = bool.Parse(splitLine[1]);
					}
					else if (splitLine[0] == "invertX")
					{
						SettingsInfo.invertX = bool.Parse(splitLine[1]);
					}
					else if (splitLine[0] == "useGamepad")
					{
						SettingsInfo.useGamepad = bool.Parse(splitLine[1]);
					}
					else if (splitLine[0] == "sensitivity")
					{
						SettingsInfo.sensitivity = Global.StringToFloat(splitLine[1]);
					}
					else if (splitLine[0] == "forwardKey")
					{
						// KeyCode names are matched ignoring case. Enum.Parse also accepts a
						// numeric string and throws ArgumentException for a name KeyCode does not
						// define.
						SettingsInfo.forwardKey.code = (KeyCode)(System.Enum.Parse(typeof(KeyCode), splitLine[1], true));
					}
					else if (splitLine[0] == "backwardKey")
					{
						SettingsInfo.backwardKey.code = (KeyCode)(System.Enum.Parse(typeof(KeyCode), splitLine[1], true));
					}
					else if (splitLine[0] == "leftKey")
					{
						SettingsInfo.leftKey.code = (KeyCode)(System.Enum.Parse(typeof(KeyCode), splitLine[1], true));
					}
					else if (splitLine[0] == "rightKey")
					{
						SettingsInfo.rightKey.code = (KeyCode)(System.Enum.Parse(typeof(KeyCode), splitLine[1], true));
					}
					else if (splitLine[0] == "upKey")
					{
						SettingsInfo.upKey.code = (KeyCode)(System.Enum.Parse(typeof(KeyCode), splitLine[1], true));
					}
					else if (splitLine[0] == "downKey")
					{
						SettingsInfo.downKey.code = (KeyCode)(System.Enum.Parse(typeof(KeyCode), splitLine[1], true));
					}
					else if (splitLine[0] == "fire1Key")
					{
						SettingsInfo.fire1Key.code = (KeyCode)(System.Enum.Parse(typeof(KeyCode), splitLine[1], true));
					}
					else if (splitLine[0] == "fire2Key")
					{
						SettingsInfo.fire2Key.code = (KeyCode)(System.Enum.Parse(typeof(KeyCode), splitLine[1], true));
					}
					else if (splitLine[0] == "fire3Key")
					{
						SettingsInfo.fire3Key.code = (KeyCode)(System.Enum.Parse(typeof(KeyCode), splitLine[1], true));
					}
					else if (splitLine[0] == "dropKey")
					{
						SettingsInfo.dropKey.code = (KeyCode)(System.Enum.Parse(typeof(KeyCode), splitLine[1], true));
					}
					else if (splitLine[0] == "panLeftKey")
					{
						SettingsInfo.panLeftKey.code = (KeyCode)(System.Enum.Parse(typeof(KeyCode), splitLine[1], true));
					}
					else if (splitLine[0] == "panRightKey")
					{
						SettingsInfo.panRightKey.code = (KeyCode)(System.Enum.Parse(typeof(KeyCode), splitLine[1], true));
					}
					else if (splitLine[0] == "menuKey")
					{
						SettingsInfo.menuKey.code = (KeyCode)(System.Enum.Parse(typeof(KeyCode), splitLine[1], true));
					}
					else if (splitLine[0] == "speedKey")
					{
						SettingsInfo.speedKey.code = (KeyCode)(System.Enum.Parse(typeof(KeyCode), splitLine[1], true));
					}
					else if (splitLine[0] == "manipulateKey")
					{
						SettingsInfo.manipulateKey.code = (KeyCode)(System.Enum.Parse(typeof(KeyCode), splitLine[1], true));
					}
					else if (splitLine[0] == "manipulateAltKey")
					{
						SettingsInfo.manipulateAltKey.code = (KeyCode)(System.Enum.Parse(typeof(KeyCode), splitLine[1], true));
					}
					else if (splitLine[0] == "deleteKey")
					{
						SettingsInfo.deleteKey.code = (KeyCode)(System.Enum.Parse(typeof(KeyCode), splitLine[1], true));
					}
					else if (splitLine[0] == "copyKey")
					{
						SettingsInfo.copyKey.code = (KeyCode)(System.Enum.Parse(typeof(KeyCode), splitLine[1], true));
					}
					else if (splitLine[0] == "resetKey")
					{
						SettingsInfo.resetKey.code = (KeyCode)(System.Enum.Parse(typeof(KeyCode), splitLine[1], true));
					}
					else if (splitLine[0] == "toggleGridKey")
					{
						SettingsInfo.toggleGridKey.code = (KeyCode)(System.Enum.Parse(typeof(KeyCode), splitLine[1], true));
					}
					else if (splitLine[0] == "zoomKey")
					{
						SettingsInfo.zoomKey.code = (KeyCode)(System.Enum.Parse(typeof(KeyCode), splitLine[1], true));
					}
				}
			}
		}
		else
		{
			Global.SettingsDefaults();
		}
	}

	/// <summary>
	/// Writes server.txt from ServerInfo in the key=value layout ReadServer expects. LaunchServer
	/// calls it right after ClampServerValues, so a launched server saves its clamped values.
	/// </summary>
	public static void WriteServer()
	{
		string path = Global.directoryRoot + "server.txt";
		if (System.IO.File.Exists(path))
		{
			System.IO.File.Delete(path);
		}
		var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
		// Numbers are written with '.', as ReadServer parses them, whatever the system's locale.
		System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
		string[] serverLines = new string[]{
			"name=" + ServerInfo.serverName,
			"message=" + ServerInfo.message,
			"password=" + ServerInfo.password,
			"port=" + ServerInfo.port,
			"maxPlayers=" + ServerInfo.maxPlayers,
			"flagScoreLimit=" + ServerInfo.flagScoreLimit,
			"killScoreLimit=" + ServerInfo.killScoreLimit,
			"timeLimit=" + ServerInfo.timeLimit,
			"respawnTime=" + ServerInfo.respawnTime,
			"maxSpectators=" + ServerInfo.maxSpectators,
			"publish=" + ServerInfo.publish,
			"dedicated=" + ServerInfo.dedicated,
			"autoBalance=" + ServerInfo.autoBalance,
			"loadSharedMaps=" + ServerInfo.loadSharedMaps
		};
		System.Threading.Thread.CurrentThread.CurrentCulture = culture;
		System.IO.File.WriteAllLines(path, serverLines, Global.utf8);
	}

	/// <summary>
	/// Mirrors ReadSettings for ServerInfo: known keys override current values, and a missing file
	/// falls back to ServerDefaults. Each line is split on '=', so a server name or message
	/// containing '=' reads back cut at that character.
	/// </summary>
	public static void ReadServer()
	{
		string path = Global.directoryRoot + "server.txt";
		if (System.IO.File.Exists(path))
		{
			string[] allLines = System.IO.File.ReadAllLines(path, Global.utf8);
			for (int lineIndex = 0; lineIndex < allLines.Length; lineIndex++)
			{
				var line = allLines[lineIndex];
				{
					string[] splitLine = line.Split("="[0]);
					if (splitLine[0] == "name")
					{
						ServerInfo.serverName = splitLine[1];
					}
					else if (splitLine[0] == "message")
					{
						ServerInfo.message = splitLine[1];
					}
					else if (splitLine[0] == "password")
					{
						ServerInfo.password = splitLine[1];
					}
					else if (splitLine[0] == "port")
					{
						// The port and limits go through StringToInt, so a malformed number loads
						// as 0. ClampServerValues later raises the limits into range before a
						// launch, but it leaves the port as it is.
						ServerInfo.port = Global.StringToInt(splitLine[1]);
					}
					else if (splitLine[0] == "maxPlayers")
					{
						ServerInfo.maxPlayers = Global.StringToInt(splitLine[1]);
					}
					else if (splitLine[0] == "flagScoreLimit")
					{
						ServerInfo.flagScoreLimit = Global.StringToInt(splitLine[1]);
					}
					else if (splitLine[0] == "killScoreLimit")
					{
						ServerInfo.killScoreLimit = Global.StringToInt(splitLine[1]);
					}
					else if (splitLine[0] == "timeLimit")
					{
						// timeLimit and respawnTime are floats and accept a decimal point, unlike
						// the integer limits.
						ServerInfo.timeLimit = Global.StringToFloat(splitLine[1]);
					}
					else if (splitLine[0] == "respawnTime")
					{
						ServerInfo.respawnTime = Global.StringToFloat(splitLine[1]);
					}
					else if (splitLine[0] == "maxSpectators")
					{
						ServerInfo.maxSpectators = Global.StringToInt(splitLine[1]);
					}
					else if (splitLine[0] == "publish")
					{
						ServerInfo.publish = bool.Parse(splitLine[1]);
					}
					else if (splitLine[0] == "dedicated")
					{
						ServerInfo.dedicated = bool.Parse(splitLine[1]);
					}
					else if (splitLine[0] == "autoBalance")
					{
						ServerInfo.autoBalance = bool.Parse(splitLine[1]);
					}
					else if (splitLine[0] == "loadSharedMaps")
					{
						ServerInfo.loadSharedMaps = bool.Parse(splitLine[1]);
					}
				}
			}
		}
		else
		{
			Global.ServerDefaults();
		}
	}

	/// <summary>
	/// Saves mapCycle one name per line. LaunchServer calls it only when the cycle is non-empty.
	/// </summary>
	public static void WriteMapCycle()
	{
		string path = Global.directoryRoot + "mapcycle.txt";
		if (System.IO.File.Exists(path))
		{
			System.IO.File.Delete(path);
		}
		System.IO.File.WriteAllLines(path, Global.mapCycle, Global.utf8);
	}

	/// <summary>
	/// Replaces mapCycle with the file's lines when the file exists, then always filters, so a
	/// missing file still prunes whatever mapCycle already held.
	/// </summary>
	public static void ReadMapCycle()
	{
		string path = Global.directoryRoot + "mapcycle.txt";
		if (System.IO.File.Exists(path))
		{
			Global.mapCycle = System.IO.File.ReadAllLines(path, Global.utf8);
		}
		Global.FilterMapCycle();
	}

	/// <summary>
	/// Builds a copy of the cycle, then walks the unchanged original and removes from the copy each
	/// name whose Maps/name.txt is missing; walking the original keeps the indices steady while the
	/// copy shrinks. With alpha, beta and gamma, where only beta's file is missing, the result is
	/// alpha, gamma.
	/// </summary>
	public static void FilterMapCycle()
	{
		var mapCycleList = new UnityScript.Lang.Array((System.Collections.IEnumerable)Global.mapCycle);
		for (int i = 0; i < Global.mapCycle.Length; i++)
		{
			string levelPath = Global.directoryRoot + "Maps/" + Global.mapCycle[i] + ".txt";
			if (!System.IO.File.Exists(levelPath))
			{
				Debug.Log(Global.mapCycle[i] + " not found in Maps folder.");
				mapCycleList.Remove(Global.mapCycle[i]);
			}
		}
		Global.mapCycle = mapCycleList.ToBuiltin(typeof(string)) as string[];
	}

	/// <summary>
	/// Reloads banned.txt first, so the duplicate check and the save work on the file's current
	/// contents. It then appends "name ip" only when that exact pair is absent, and saves. The same
	/// name with a different IP counts as a new entry and is added.
	/// </summary>
	public static void Ban(string name, string ip)
	{
		Global.ReadBanned();
		bool banned = false;
		string nameIp = name + " " + ip;
		for (int i = 0; i < Global.banned.Length; i++)
		{
			var bannedName = Global.banned[i];
			if (bannedName == nameIp)
			{
				banned = true;
			}
		}
		if (!banned)
		{
			var bannedList = new UnityScript.Lang.Array((System.Collections.IEnumerable)Global.banned);
			bannedList.Add(nameIp);
			Global.banned = bannedList.ToBuiltin(typeof(string)) as string[];
			Global.WriteBanned();
		}
	}

	/// <summary>
	/// Removes every entry whose first space-separated token equals name, whatever its IP, and then
	/// saves even when nothing matched. For names from GetPlayerName, which strips spaces, the
	/// first token is the whole name.
	/// </summary>
	public static void Pardon(string name)
	{
		Global.ReadBanned();
		var bannedList = new UnityScript.Lang.Array((System.Collections.IEnumerable)Global.banned);
		for (int i = 0; i < bannedList.length; i++)
		{
			var split = bannedList[i].ToString().Split(" "[0]);
			if (split[0] == name)
			{
				bannedList.RemoveAt(i);
				// Stepping back after RemoveAt makes the loop recheck the index that the next
				// entry has just moved into. Without it, the second of two adjacent entries for
				// the same name would be skipped.
				i--;
			}
		}
		Global.banned = bannedList.ToBuiltin(typeof(string)) as string[];
		Global.WriteBanned();
	}

	/// <summary>
	/// banned.txt holds one entry per line, and an empty list writes an empty file.
	/// </summary>
	public static void WriteBanned()
	{
		string path = Global.directoryRoot + "banned.txt";
		if (System.IO.File.Exists(path))
		{
			System.IO.File.Delete(path);
		}
		System.IO.File.WriteAllLines(path, Global.banned, Global.utf8);
	}

	/// <summary>
	/// When banned.txt does not exist, the in-memory list stays as it was.
	/// </summary>
	public static void ReadBanned()
	{
		string path = Global.directoryRoot + "banned.txt";
		if (System.IO.File.Exists(path))
		{
			Global.banned = System.IO.File.ReadAllLines(path, Global.utf8);
		}
	}

	public static void WriteModerators()
	{
		string path = Global.directoryRoot + "moderators.txt";
		if (System.IO.File.Exists(path))
		{
			System.IO.File.Delete(path);
		}
		System.IO.File.WriteAllLines(path, Global.moderators, Global.utf8);
	}

	/// <summary>
	/// Like ReadBanned, this keeps the current list when moderators.txt is missing.
	/// </summary>
	public static void ReadModerators()
	{
		string path = Global.directoryRoot + "moderators.txt";
		if (System.IO.File.Exists(path))
		{
			Global.moderators = System.IO.File.ReadAllLines(path, Global.utf8);
		}
	}

	/// <summary>
	/// Creates the three folders that GetCharacters, GetMaps and GetLanguages list.
	/// Directory.GetFiles throws when its folder is missing, so this has to run before those
	/// methods.
	/// </summary>
	public static void CreateDirectories()
	{
		if (!System.IO.Directory.Exists(Global.directoryRoot + "Characters"))
		{
			Debug.Log("Creating directory: Characters");
			System.IO.Directory.CreateDirectory(Global.directoryRoot + "Characters");
		}
		if (!System.IO.Directory.Exists(Global.directoryRoot + "Maps"))
		{
			Debug.Log("Creating directory: Maps");
			System.IO.Directory.CreateDirectory(Global.directoryRoot + "Maps");
		}
		if (!System.IO.Directory.Exists(Global.directoryRoot + "Language"))
		{
			Debug.Log("Creating directory: Language");
			System.IO.Directory.CreateDirectory(Global.directoryRoot + "Language");
		}
	}

	/// <summary>
	/// Tears down the session in a fixed order: stop the level tick on the host, reset the time
	/// scale, disconnect with a 1000 ms notification timeout, unregister from the master server,
	/// then choose the next scene. ReturnLevelScript runs first and needs an object tagged Level.
	/// In test mode it returns to the level editor with the autosave map, whatever exit is.
	/// </summary>
	public static void QuitGame(bool exit)
	{
		var levelScript = Global.ReturnLevelScript();
		if (Network.isServer)
		{
			levelScript.StopTick();
		}
		Level.TimeScale(1);
		Network.Disconnect(1000);
		MasterServer.UnregisterHost();
		if (!Global.testing)
		{
			if (exit)
			{
				Debug.Log("Quitting...");
				Application.Quit();
			}
			else
			{
				// When already in the main menu, nothing is reloaded.
				if (Application.loadedLevelName != "mainmenu")
				{
					Global.LoadLevel("mainmenu");
				}
			}
		}
		else
		{
			// Clearing testing here makes the next QuitGame behave normally.
			Global.testing = false;
			Global.editorLevel = "autosave";
			Global.LoadLevel("leveleditor");
		}
	}

	/// <summary>
	/// Clamps the server limits in place, so for example maxPlayers 0 becomes 1 and timeLimit 500
	/// becomes 120. Port, password and the flags are left as they are.
	/// </summary>
	public static void ClampServerValues()
	{
		ServerInfo.timeLimit = Mathf.Clamp(ServerInfo.timeLimit, 0.1f, 120f);
		ServerInfo.maxPlayers = Mathf.Clamp(ServerInfo.maxPlayers, 1, 1024);
		ServerInfo.flagScoreLimit = Mathf.Clamp(ServerInfo.flagScoreLimit, 1, 999);
		ServerInfo.killScoreLimit = Mathf.Clamp(ServerInfo.killScoreLimit, 1, 999);
		ServerInfo.respawnTime = Mathf.Clamp(ServerInfo.respawnTime, 1f, 999f);
		ServerInfo.maxSpectators = Mathf.Clamp(ServerInfo.maxSpectators, 0, 1024);
	}

	/// <summary>
	/// Enabling headless mode applies MinimumSettings without touching settings.txt. Disabling it
	/// reloads settings from disk and applies them, so any in-memory changes made while headless
	/// give way to the saved values.
	/// </summary>
	public static void Headless(bool mode)
	{
		if (mode)
		{
			Global.headless = true;
			Global.MinimumSettings();
		}
		else
		{
			Global.headless = false;
			Global.ReadSettings();
			Global.ApplySettings();
		}
	}

	/// <summary>
	/// Coroutine that restarts networking as a host. It drops any existing registration and
	/// connection, clamps and saves the server settings, starts listening, picks the first map of
	/// the cycle, sets headless mode for a dedicated server and loads gamelevel. The log line
	/// reports only whether a password is set.
	/// </summary>
	public static IEnumerator LaunchServer()
	{
		Global.testing = false;
		MasterServer.UnregisterHost();
		Network.Disconnect(200);
		Global.ClampServerValues();
		Global.WriteServer();
		Debug.Log("LAUNCHING SERVER - " + "Name: " + ServerInfo.serverName + " / Players: " + ServerInfo.maxPlayers + " / Password: " + (string.IsNullOrEmpty(ServerInfo.password) ? "none" : "set") + " / NAT: " + Global.useNat);
		int myMaxPlayers = ServerInfo.maxPlayers;
		// A listen server's own player takes one of the slots, so it opens one fewer connection:
		// maxPlayers 8 gives 7 incoming connections, and the clamped minimum of 1 gives 0.
		if (!ServerInfo.dedicated)
		{
			myMaxPlayers--;
		}
		// The password and security are set before InitializeServer, because they apply to the
		// server it starts.
		Network.incomingPassword = ServerInfo.password;
		Network.InitializeSecurity();
		Network.InitializeServer(myMaxPlayers, ServerInfo.port, Global.useNat);
		MasterServer.dedicatedServer = ServerInfo.dedicated;
		// With an empty cycle, mapToLoad keeps its previous value and gamelevel still loads.
		if (Global.mapCycle.Length > 0)
		{
			Global.WriteMapCycle();
			Global.mapNumber = 0;
			Global.mapToLoad = Global.mapCycle[Global.mapNumber];
		}
		else
		{
			Debug.Log("No maps selected!");
		}
		// Headless mode is settled before LoadLevel, so ClearLevel and the import that follows see
		// the final headless state.
		Global.Headless(ServerInfo.dedicated);
		Global.LoadLevel("gamelevel");
		// Two frames pass after the load request before the coroutine ends.
		yield return null;
		yield return null;
	}

	/// <summary>
	/// Local test host for the level editor: one connection, no NAT, not published, a 1 s respawn,
	/// and testing set so QuitGame returns to the editor. Unlike LaunchServer, it does not write
	/// server.txt, set a password or touch the map cycle.
	/// </summary>
	public static IEnumerator LaunchTestServer()
	{
		Global.testing = true;
		MasterServer.UnregisterHost();
		Network.Disconnect(200);
		Global.ClampServerValues();
		ServerInfo.publish = false;
		ServerInfo.respawnTime = 1f;
		Debug.Log("LAUNCHING TEST SERVER");
		Network.InitializeServer(1, ServerInfo.port, false);
		MasterServer.dedicatedServer = false;
		Global.LoadLevel("gamelevel");
		yield return null;
		yield return null;
	}

	/// <summary>
	/// Registers with the master server only on a host that has publish set. The comment field
	/// packs three ';'-separated values: the game version, the dedicated flag as True or False, and
	/// the current map name with trailing digits removed. For version 1.0 on a listen server
	/// playing castle01, it reads 1.0;False;castle.
	/// </summary>
	public static void PublishServer()
	{
		if (ServerInfo.publish && Network.isServer)
		{
			string hostData = Global.FormatUserString(Global.currentGameVersion) + ";" + ServerInfo.dedicated + ";" + Global.FormatMapName(Global.currentMapName);
			MasterServer.RegisterHost(Global.gameString, Global.FormatUserString(ServerInfo.serverName), hostData);
		}
	}

	/// <summary>
	/// Copies the master server's cached list, which holds results only once a RequestHostList has
	/// been answered.
	/// </summary>
	public static void PollHostList()
	{
		Global.hostList = MasterServer.PollHostList();
	}

	/// <summary>
	/// Rebuilds hosts from hostList at the same indices, so hosts[i] always describes hostList[i].
	/// Each HostInfo parses its HostData and prepares its display string. An empty hostList gives
	/// an empty array.
	/// </summary>
	public static void ParseHostList()
	{
		Global.hosts = new HostInfo[Global.hostList.Length];
		if (Global.hosts.Length > 0)
		{
			for (int hostIndex = 0; hostIndex < Global.hosts.Length; hostIndex++)
			{
				Global.hosts[hostIndex] = new HostInfo();
				Global.hosts[hostIndex].ParseHostInfo(Global.hostList[hostIndex]);
				Global.hosts[hostIndex].SetHostString();
			}
		}
	}

	/// <summary>
	/// GUILayout.Toggle returns the toggle's new state, so the selected row reassigns itself on
	/// every GUI pass, and clicking any row moves the selection to it.
	/// </summary>
	public static void BuildHostListItem(HostInfo myHost, int i)
	{
		bool selected = i == Global.selectedHost;
		GUILayout.BeginVertical();
		if (GUILayout.Toggle(selected, "", "ListButton", GUILayout.Width(1140)))
		{
			Global.selectedHost = i;
			Global.chosenHost = Global.hosts[i];
		}
		GUILayout.Label(myHost.hostString, "ListLabel");
		GUILayout.EndVertical();
	}

	/// <summary>
	/// Draws one sample row from the given values without touching the selection state.
	/// </summary>
	public static void TestHostListItem(bool selected, int ping, string players, string hostName, string currentMap)
	{
		// The ping colour is red by default, yellow below 250 and green below 100, so ping 80 is
		// green, 180 is yellow and 300 is red. The strings are RRGGBBAA values for rich-text color
		// tags.
		string pingColor = "ff0000ff";
		if (ping < 100)
		{
			pingColor = "00ff00ff";
		}
		else if (ping < 250)
		{
			pingColor = "ffff00ff";
		}
		string officialGreen = "00";
		string betaBlue = "00";
		officialGreen = "ff";
		betaBlue = "ff";
		string hostKind = "Beta 1";
		string hostKindTag = "<color=#ffffff" + officialGreen + ">" + Global.StringPad("•", 20) + "</color>";
		string hostKindTagB = "<color=#ffffff" + betaBlue + ">" + Global.StringPad("•", 20) + "</color>";
		// StringPad pads each column to a target width so the fields line up within the single
		// label.
		string hostPingTag = "<color=#" + pingColor + ">" + Global.StringPad(ping.ToString(), 60) + "</color>";
		string hostPlayersTag = Global.StringPad(players, 80);
		string hostNameTag = "<i>" + Global.StringPad(hostName, 400) + "</i>";
		string hostMapTag = Global.StringPad(currentMap, 400);
		string hostKindTagString = Global.StringPad(hostKind, 80);
		string hostListItem = hostKindTag + hostKindTagB + hostPingTag + hostPlayersTag + hostNameTag + hostMapTag + hostKindTagString;
		GUILayout.BeginVertical();
		if (GUILayout.Toggle(selected, "", "ListButton", GUILayout.Width(1040)))
		{
		}
		GUILayout.Label(hostListItem, "ListLabel");
		GUILayout.EndVertical();
	}

	/// <summary>
	/// Estimates the drawn width of the text with fixed weights per character: underscore and
	/// symbols 10, whitespace and punctuation 4, digits and capitals 12, anything else 8. It cuts
	/// the text at the first character that passes width, then adds one space per 4 units of room
	/// left. For "42" at width 60, 24 units are used and 36 remain, so 9 spaces are added.
	/// </summary>
	public static string StringPad(string myString, float width)
	{
		char[] charArray = myString.ToCharArray();
		float stringWidth = 0;
		int c;
		for (c = 0; c < charArray.Length; c++)
		{
			if (charArray[c] == "_"[0])
			{
				stringWidth += 10;
			}
			else if (char.IsSymbol(charArray[c]))
			{
				stringWidth += 10;
			}
			else if (char.IsWhiteSpace(charArray[c]) || char.IsSeparator(charArray[c]) || char.IsPunctuation(charArray[c]))
			{
				stringWidth += 4;
			}
			else if (char.IsNumber(charArray[c]) || char.IsUpper(charArray[c]))
			{
				stringWidth += 12;
			}
			else
			{
				stringWidth += 8;
			}
			// When the running width passes the limit at index c, the text is cut before c, but
			// stringWidth still counts c, so no padding follows. "ABCDEFG" at width 40 reaches 48
			// at D and returns "ABC".
			if (stringWidth > width && myString.Length > c)
			{
				myString = myString.Remove(c);
				break;
			}
		}
		float paddingDifference = Mathf.Clamp(width - stringWidth, 0, 99999);
		float paddingNumber = paddingDifference / 4;
		// PadRight takes a total length, so the padding is added to the kept length. For "42" that
		// total is 2 + 9 = 11.
		int padding = (int)(myString.Length + paddingNumber);
		return myString.PadRight(padding);
	}

	/// <summary>
	/// The cached list is cleared first, so a later PollHostList returns only the answer to this
	/// request.
	/// </summary>
	public static void RequestHostList()
	{
		MasterServer.ClearHostList();
		Debug.Log("Requesting host list...");
		MasterServer.RequestHostList(Global.gameString);
	}

	public static void ServerDefaults()
	{
		ServerInfo.GetServerInfo();
	}

	/// <summary>
	/// After GetSettingsInfo supplies the defaults, the resolution is replaced with the highest one
	/// available.
	/// </summary>
	public static void SettingsDefaults()
	{
		SettingsInfo.GetSettingsInfo();
		Global.SetHighestResolution();
	}

	/// <summary>
	/// Points the master server and NAT facilitator at the endpoints held in the static fields.
	/// Later RequestHostList, RegisterHost and NAT connections use these values.
	/// </summary>
	public static void NetworkSetup()
	{
		MasterServer.ipAddress = Global.MasterServerIP;
		MasterServer.port = Global.MasterServerPort;
		MasterServer.updateRate = Global.MasterServerRate;
		Network.natFacilitatorIP = Global.FacilitatorIP;
		Network.natFacilitatorPort = Global.FacilitatorPort;
	}

	/// <summary>
	/// Drops any previous hosting and connection and loads gamelevel with testing cleared. The
	/// connection itself is not opened here.
	/// </summary>
	public static IEnumerator JoinServer()
	{
		Global.testing = false;
		MasterServer.UnregisterHost();
		Network.Disconnect(200);
		Global.LoadLevel("gamelevel");
		yield return null;
		yield return null;
	}

	/// <summary>
	/// Joins either the host picked from the list or the typed address. A NAT host is reached
	/// through its GUID via the facilitator, and any other host through its HostData. Each password
	/// is cleared right after Network.Connect, so it is not sent again on the next join.
	/// </summary>
	public static void ConnectToServer()
	{
		if (!Global.directConnect)
		{
			// The chosen host and its HostData are both tested against null. Without them, the
			// player is sent back instead of connecting.
			if (Global.chosenHost != null && !Boo.Lang.Runtime.RuntimeServices.EqualityOperator(Global.chosenHost.host, null))
			{
				Debug.Log("Connecting to " + Global.chosenHost.hostName);
				if (Global.chosenHost.host.useNat)
				{
					Network.Connect(Global.chosenHost.host.guid, Global.sentPassword);
				}
				else
				{
					Network.Connect(Global.chosenHost.host, Global.sentPassword);
				}
				Global.sentPassword = "";
			}
			else
			{
				// QuitGame(false) loads the main menu unless it is already showing, or returns to
				// the editor in test mode.
				Global.QuitGame(false);
				Debug.Log("No server specified. Returning to menu.");
			}
		}
		else
		{
			Debug.Log("Connecting directly to " + Global.directIP + ":" + Global.directPort);
			Network.Connect(Global.directIP, Global.directPort, Global.directPassword);
			Global.directPassword = "";
		}
	}

	/// <summary>
	/// Each player object gets the InitializeSettings of whichever component it carries, with
	/// Player checked first. Objects that have neither component are skipped.
	/// </summary>
	public static void InitializePlayerSettings()
	{
		var myPlayers = Global.ReturnPlayers();
		for (int playerIndex = 0; playerIndex < myPlayers.Length; playerIndex++)
		{
			var player = myPlayers[playerIndex];
			if ((bool)(Player)(player.GetComponent(typeof(Player))))
			{
				((Player)(player.GetComponent(typeof(Player)))).InitializeSettings();
			}
			else if ((bool)(Spectator)(player.GetComponent(typeof(Spectator))))
			{
				((Spectator)(player.GetComponent(typeof(Spectator)))).InitializeSettings();
			}
		}
	}

	/// <summary>
	/// Returns the local human or spectator object. It must be owned by this peer, and a Player
	/// must not be a robot, so robots this peer owns are passed over. If several objects match, the
	/// last in ReturnPlayers order wins, and with none the result is null.
	/// </summary>
	public static GameObject ReturnMyPlayer()
	{
		GameObject myPlayer = null;
		var playerArray = Global.ReturnPlayers();
		for (int playerIndex = 0; playerIndex < playerArray.Length; playerIndex++)
		{
			var player = playerArray[playerIndex];
			if (player.networkView.isMine)
			{
				// && binds tighter than ||, so this reads as (a Player that is not a robot) or (a
				// Spectator).
				if ((bool)(Player)(player.GetComponent(typeof(Player))) && ((Player)(player.GetComponent(typeof(Player)))).robot == false || (bool)(Spectator)(player.GetComponent(typeof(Spectator))))
				{
					myPlayer = player;
				}
			}
		}
		return myPlayer;
	}

	/// <summary>
	/// Returns -1 when there is no local object, or when the local object is a spectator without a
	/// Player component.
	/// </summary>
	public static int ReturnMyTeam()
	{
		int myTeam = -1;
		var myPlayer = Global.ReturnMyPlayer();
		if ((bool)myPlayer && (bool)(Player)(myPlayer.GetComponent(typeof(Player))))
		{
			myTeam = ((Player)(myPlayer.GetComponent(typeof(Player)))).teamNumber;
		}
		return myTeam;
	}

	/// <summary>
	/// Finds an object whose NetworkView is owned by the given peer. When several match, the last
	/// one found wins, and with none the result is null.
	/// </summary>
	public static GameObject ReturnPlayer(NetworkPlayer player)
	{
		GameObject myPlayer = null;
		var playerArray = Global.ReturnPlayers();
		for (int playerIndex = 0; playerIndex < playerArray.Length; playerIndex++)
		{
			var pl = playerArray[playerIndex];
			if (pl.networkView.owner == player)
			{
				myPlayer = pl;
			}
		}
		return myPlayer;
	}

	/// <summary>
	/// Matches the name on either Player or Spectator. The comparison is exact and case-sensitive,
	/// and the last match wins.
	/// </summary>
	public static GameObject ReturnPlayerByName(string player)
	{
		GameObject myPlayer = null;
		var playerArray = Global.ReturnPlayers();
		for (int playerIndex = 0; playerIndex < playerArray.Length; playerIndex++)
		{
			var pl = playerArray[playerIndex];
			if ((bool)(Player)(pl.GetComponent(typeof(Player))) && ((Player)(pl.GetComponent(typeof(Player)))).playerName == player)
			{
				myPlayer = pl;
			}
			else if ((bool)(Spectator)(pl.GetComponent(typeof(Spectator))) && ((Spectator)(pl.GetComponent(typeof(Spectator)))).playerName == player)
			{
				myPlayer = pl;
			}
		}
		return myPlayer;
	}

	/// <summary>
	/// Teams 1, 2 and 3 map to the allies, axis and spectator names. Any other number, such as 0,
	/// gives the no-team name.
	/// </summary>
	public static string ReturnTeamName(int teamNumber)
	{
		string teamName = Language.noTeamName;
		if (teamNumber == 1)
		{
			teamName = Language.alliesName;
		}
		else if (teamNumber == 2)
		{
			teamName = Language.axisName;
		}
		else if (teamNumber == 3)
		{
			teamName = Language.spectatorName;
		}
		return teamName;
	}

	/// <summary>
	/// Returns [position, euler angles] of a random spawn point tagged for the team, or two zero
	/// vectors when the scene has none. myTeam must be 1, 2 or 3, since any other value leaves
	/// spawnPoints null before its Length is read.
	/// </summary>
	public static Vector3[] FindSpawnPoint(int myTeam)
	{
		GameObject[] spawnPoints = null;
		if (myTeam == 1)
		{
			spawnPoints = GameObject.FindGameObjectsWithTag("SpawnAllies");
		}
		else if (myTeam == 2)
		{
			spawnPoints = GameObject.FindGameObjectsWithTag("SpawnAxis");
		}
		else if (myTeam == 3)
		{
			spawnPoints = GameObject.FindGameObjectsWithTag("SpawnSpectator");
		}
		Vector3[] spawnArray = new Vector3[]{Vector3.zero, Vector3.zero};
		if (spawnPoints.Length > 0)
		{
			// Random.Range with ints excludes the upper bound, so every index from 0 to Length-1
			// can be chosen.
			int randSpawn = Random.Range(0, spawnPoints.Length);
			spawnArray[0] = spawnPoints[randSpawn].transform.position;
			spawnArray[1] = spawnPoints[randSpawn].transform.eulerAngles;
		}
		return spawnArray;
	}

	/// <summary>
	/// Keeps the requested team unless auto-balance finds one side ahead by at least two. With 3
	/// allies and 1 axis, 1+1 &lt; 3, so the newcomer goes to axis (2); with 2 and 1 the gap is too
	/// small and the request stands. A request other than 1 or 2, including 3, returns 0.
	/// </summary>
	public static int AssignTeam(int myDesiredTeam)
	{
		int myTeam = myDesiredTeam;
		if (myDesiredTeam == 1 || myDesiredTeam == 2)
		{
			if (ServerInfo.autoBalance)
			{
				// Counts come from tags at call time, with index 0 for allies and 1 for axis in
				// ReturnPlayerCount's order.
				var countArray = Global.ReturnPlayerCount();
				if (countArray[0] + 1 < countArray[1])
				{
					Debug.Log("Balancing teams.");
					myTeam = 1;
				}
				// At most one of the two checks can pass, since each needs the other side to be
				// the larger one.
				if (countArray[1] + 1 < countArray[0])
				{
					Debug.Log("Balancing teams.");
					myTeam = 2;
				}
			}
		}
		else
		{
			myTeam = 0;
		}
		return myTeam;
	}

	/// <summary>
	/// Gathers objects tagged Allies, Axis, Generic and Spectator, in that order. Lookups that keep
	/// the last match therefore prefer the later tags.
	/// </summary>
	public static GameObject[] ReturnPlayers()
	{
		var playersA = GameObject.FindGameObjectsWithTag("Allies");
		var playersB = GameObject.FindGameObjectsWithTag("Axis");
		var playersC = GameObject.FindGameObjectsWithTag("Generic");
		var playersD = GameObject.FindGameObjectsWithTag("Spectator");
		var playerList = new UnityScript.Lang.Array();
		playerList = playerList.Concat(playersA, new object[]{});
		playerList = playerList.Concat(playersB, new object[]{});
		playerList = playerList.Concat(playersC, new object[]{});
		playerList = playerList.Concat(playersD, new object[]{});
		var playersAll = playerList.ToBuiltin(typeof(UnityEngine.GameObject)) as UnityEngine.GameObject[];
		playerList.Clear();
		return playersAll;
	}

	/// <summary>
	/// Same as ReturnPlayers but without spectators. It still includes robot players, which
	/// ReturnAIPlayers picks out.
	/// </summary>
	public static GameObject[] ReturnHumanPlayers()
	{
		var playersA = GameObject.FindGameObjectsWithTag("Allies");
		var playersB = GameObject.FindGameObjectsWithTag("Axis");
		var playersC = GameObject.FindGameObjectsWithTag("Generic");
		var playerList = new UnityScript.Lang.Array();
		playerList = playerList.Concat(playersA, new object[]{});
		playerList = playerList.Concat(playersB, new object[]{});
		playerList = playerList.Concat(playersC, new object[]{});
		var playersAll = playerList.ToBuiltin(typeof(UnityEngine.GameObject)) as UnityEngine.GameObject[];
		playerList.Clear();
		return playersAll;
	}

	/// <summary>
	/// Every Allies, Axis and Generic object needs a Player component here, because its robot flag
	/// is read directly.
	/// </summary>
	public static GameObject[] ReturnAIPlayers()
	{
		var playersAll = Global.ReturnHumanPlayers();
		var aiList = new UnityScript.Lang.Array();
		int i;
		for (i = 0; i < playersAll.Length; i++)
		{
			if (((Player)(playersAll[i].GetComponent(typeof(Player)))).robot)
			{
				aiList.Add(playersAll[i]);
			}
		}
		var aiPlayers = aiList.ToBuiltin(typeof(UnityEngine.GameObject)) as UnityEngine.GameObject[];
		aiList.Clear();
		return aiPlayers;
	}

	public static GameObject[] ReturnAxisPlayers()
	{
		return GameObject.FindGameObjectsWithTag("Axis");
	}

	/// <summary>
	/// Names come from the Player component, in FindGameObjectsWithTag order.
	/// </summary>
	public static string[] ReturnAxisPlayerNames()
	{
		var players = Global.ReturnAxisPlayers();
		string[] playerNames = new string[players.Length];
		for (int playerIndex = 0; playerIndex < players.Length; playerIndex++)
		{
			playerNames[playerIndex] = ((Player)(players[playerIndex].GetComponent(typeof(Player)))).playerName;
		}
		return playerNames;
	}

	public static GameObject[] ReturnAlliesPlayers()
	{
		return GameObject.FindGameObjectsWithTag("Allies");
	}

	public static string[] ReturnAlliesPlayerNames()
	{
		var players = Global.ReturnAlliesPlayers();
		string[] playerNames = new string[players.Length];
		for (int playerIndex = 0; playerIndex < players.Length; playerIndex++)
		{
			playerNames[playerIndex] = ((Player)(players[playerIndex].GetComponent(typeof(Player)))).playerName;
		}
		return playerNames;
	}

	public static GameObject[] ReturnSpectatorPlayers()
	{
		return GameObject.FindGameObjectsWithTag("Spectator");
	}

	/// <summary>
	/// Spectators carry their name on the Spectator component rather than on Player.
	/// </summary>
	public static string[] ReturnSpectatorPlayerNames()
	{
		var players = Global.ReturnSpectatorPlayers();
		string[] playerNames = new string[players.Length];
		for (int playerIndex = 0; playerIndex < players.Length; playerIndex++)
		{
			playerNames[playerIndex] = ((Spectator)(players[playerIndex].GetComponent(typeof(Spectator)))).playerName;
		}
		return playerNames;
	}

	/// <summary>
	/// Returns the counts as [allies, axis, generic, spectator], the order AssignTeam relies on.
	/// </summary>
	public static int[] ReturnPlayerCount()
	{
		var playerCountA = GameObject.FindGameObjectsWithTag("Allies");
		var playerCountB = GameObject.FindGameObjectsWithTag("Axis");
		var playerCountC = GameObject.FindGameObjectsWithTag("Generic");
		var playerCountD = GameObject.FindGameObjectsWithTag("Spectator");
		return new int[]{playerCountA.Length, playerCountB.Length, playerCountC.Length, playerCountD.Length};
	}

	/// <summary>
	/// Returns 2 on the host and 0 on every other peer.
	/// </summary>
	public static int ServerRank()
	{
		int myRank = 0;
		if (Network.isServer)
		{
			myRank = 2;
		}
		return myRank;
	}

	/// <summary>
	/// Host only. Removes the player's buffered RPCs in group 1 and destroys their network objects,
	/// except when the player is the host itself, whose objects stay.
	/// </summary>
	public static void CleanupPlayer(NetworkPlayer myPlayer)
	{
		if (Network.isServer)
		{
			Network.RemoveRPCs(myPlayer, 1);
			if (myPlayer != Network.player)
			{
				Network.DestroyPlayerObjects(myPlayer);
			}
		}
	}

	/// <summary>
	/// Creates an item by class name through reflection, so "Rockets" gives a Rockets instance when
	/// Type.GetType can resolve that name. An unresolved name falls through to a plain Item, so the
	/// result is never null.
	/// </summary>
	public static Item CreateItem(string itemType)
	{
		Item item = null;
		if (System.Type.GetType(itemType) != null)
		{
			object itemObject = System.Activator.CreateInstance(System.Type.GetType(itemType));
			if (!(itemObject is Item))
			{
				itemObject = Boo.Lang.Runtime.RuntimeServices.Coerce(itemObject, typeof(Item));
			}
			item = (Item)(itemObject);
		}
		if (item == null)
		{
			item = new Item();
		}
		return item;
	}

	/// <summary>
	/// Types 0 and 1 both draw a weapon, 2 draws an upgrade and 3 a supply. Any other value returns
	/// an empty string.
	/// </summary>
	public static string RandomItem(int myType)
	{
		string itemName = "";
		if (myType == 0 || myType == 1)
		{
			itemName = Global.weaponItems[Random.Range(0, Global.weaponItems.Length)];
		}
		else if (myType == 2)
		{
			itemName = Global.upgradeItems[Random.Range(0, Global.upgradeItems.Length)];
		}
		else if (myType == 3)
		{
			itemName = Global.supplyItems[Random.Range(0, Global.supplyItems.Length)];
		}
		return itemName;
	}

	/// <summary>
	/// Deletes Maps/levelName.txt if it exists. The name is used as given, without FormatFileName.
	/// </summary>
	public static void DeleteLevel(string levelName)
	{
		string levelPath = Global.directoryRoot + "Maps/" + levelName + ".txt";
		if (System.IO.File.Exists(levelPath))
		{
			System.IO.File.Delete(levelPath);
		}
	}

	/// <summary>
	/// Coroutine that builds a level from Maps/levelName.txt. It drops references to the previous
	/// level, waits a bounded time for unused assets to unload, parses the file line by line, hands
	/// the collected objects to the ambient and level scripts, merges brushes outside the editor
	/// and starts the music. importingIsDone marks the end on every peer.
	/// </summary>
	public static IEnumerator ImportLevel(string levelName)
	{
		Global.loadingIsDone = false;
		Global.importingIsDone = false;
		float loadStartTime = Time.time;
		Global.effectAmbientSoundArray.Clear();
		Global.gameplayFlagArray.Clear();
		Global.gameplayPickupArray.Clear();
		Global.gameplayGoalArray.Clear();
		Global.gameplayCatapultArray.Clear();
		// The parents and lists are nulled so that this class holds no references to the old
		// level's objects while UnloadUnusedAssets runs.
		Global.propsParent = null;
		Global.brushesParent = null;
		Global.plantsParent = null;
		Global.effectsParent = null;
		Global.gameplayParent = null;
		Global.effectAmbientSoundArray = null;
		Global.gameplayFlagArray = null;
		Global.gameplayPickupArray = null;
		Global.gameplayGoalArray = null;
		Global.gameplayCatapultArray = null;
		AsyncOperation unload = Resources.UnloadUnusedAssets();
		float unloadTimer = 0;
		// Polls every 0.1 s and stops after 50 polls, about 5 seconds, whether or not the unload
		// has finished.
		while (!unload.isDone && unloadTimer < 5)
		{
			unloadTimer += 0.1f;
			yield return new WaitForSeconds(0.1f);
		}
		System.GC.Collect();
		// Fresh lists must exist before parsing, because SpawnEffect and SpawnGameplay add to
		// them.
		Global.effectAmbientSoundArray = new UnityScript.Lang.Array();
		Global.gameplayFlagArray = new UnityScript.Lang.Array();
		Global.gameplayPickupArray = new UnityScript.Lang.Array();
		Global.gameplayGoalArray = new UnityScript.Lang.Array();
		Global.gameplayCatapultArray = new UnityScript.Lang.Array();
		string levelPath = Global.directoryRoot + "Maps/" + levelName + ".txt";
		Level levelScript;
		Music musicScript;
		if (System.IO.File.Exists(levelPath))
		{
			if (!Network.isClient)
			{
				// A host names the map it loads, while a client shows the server's map name.
				// Trailing digits are dropped, and the name is upper-cased with underscores shown
				// as spaces, so castle_keep02 reads as CASTLE KEEP.
				Global.loadingStatus = Language.loading + " " + Global.FormatMapName(levelName).ToUpper().Replace("_", " ");
			}
			else
			{
				Global.loadingStatus = Language.loading + " " + Global.FormatMapName(Level.serverMapName).ToUpper().Replace("_", " ");
			}
			string[] levelLines = System.IO.File.ReadAllLines(levelPath, Global.utf8);
			Global.gameplayFlagArray = new UnityScript.Lang.Array();
			Global.gameplayPickupArray = new UnityScript.Lang.Array();
			Global.gameplayGoalArray = new UnityScript.Lang.Array();
			Global.gameplayCatapultArray = new UnityScript.Lang.Array();
			// The five parents are found by tag, so the scene must hold active objects tagged
			// Props, Brushes, Plants, Effects and Gameplay before the import.
			Global.propsParent = GameObject.FindWithTag("Props").transform;
			Global.brushesParent = GameObject.FindWithTag("Brushes").transform;
			Global.plantsParent = GameObject.FindWithTag("Plants").transform;
			Global.effectsParent = GameObject.FindWithTag("Effects").transform;
			Global.gameplayParent = GameObject.FindWithTag("Gameplay").transform;
			for (int i = 0; i < levelLines.Length; i++)
			{
				// Lines are trimmed and empty ones skipped, which also drops the blanked
				// duplicates the exporter leaves behind.
				levelLines[i] = levelLines[i].Trim();
				if (levelLines[i].Length > 0)
				{
					Global.ParseLevelLine(levelLines[i]);
					// A dedicated or headless peer never yields here, so it parses the whole file
					// within one frame.
					if (!Global.isDedicatedServer && !Global.headless && i % Global.loadingStep == 0)
					{
						yield return null;
					}
				}
			}
			levelScript = Global.ReturnLevelScript();
			var ambientScript = Global.ReturnAmbientScript();
			musicScript = Global.ReturnMusicScript();
			// The lists become arrays in the order objects were added, so the myId each gameplay
			// object received in SpawnGameplay is its index in Level.flags, pickups, goals or
			// catapults.
			ambientScript.nodes = Global.effectAmbientSoundArray.ToBuiltin(typeof(GameObject)) as GameObject[];
			Level.flags = Global.gameplayFlagArray.ToBuiltin(typeof(GameObject)) as GameObject[];
			Level.pickups = Global.gameplayPickupArray.ToBuiltin(typeof(GameObject)) as GameObject[];
			Level.goals = Global.gameplayGoalArray.ToBuiltin(typeof(GameObject)) as GameObject[];
			Level.catapults = Global.gameplayCatapultArray.ToBuiltin(typeof(GameObject)) as GameObject[];
			if (Level.flags.Length > 0)
			{
				Level.killValue = 0;
			}
			else
			{
				Level.killValue = 1;
			}
			// PostFX runs after parsing so that it reads the fog and sun values the file has just
			// set.
			Global.PostFX();
			Global.effectAmbientSoundArray.Clear();
			Global.gameplayFlagArray.Clear();
			Global.gameplayPickupArray.Clear();
			Global.gameplayGoalArray.Clear();
			Global.gameplayCatapultArray.Clear();
			// CombineBrushes destroys each brush's Brush component and mesh, which the editor's
			// export reads, so it runs only outside the level editor. The map name is recorded
			// only outside the editor as well.
			if (Application.loadedLevelName != "leveleditor")
			{
				Global.currentMapName = levelName;
				Global.CombineBrushes();
			}
			ambientScript.Play();
		}
		else
		{
			// A missing file ends the coroutine at once with both flags set, so both read as done
			// even though nothing was loaded.
			Global.loadingIsDone = true;
			Global.importingIsDone = true;
			yield break;
		}
		if (Application.loadedLevelName == "gamelevel")
		{
			Music.PlayTrack(musicScript.levelTrack);
			// The world kill box is created only in gamelevel, with the (Clone) suffix removed
			// from its name.
			var worldKill = (GameObject)Object.Instantiate(levelScript.worldKillBox);
			worldKill.name = Global.FormatObjectName(worldKill.name);
		}
		else if (Application.loadedLevelName == "mainmenu")
		{
			Music.PlayTrack(1);
		}
		yield return null;
		// loadingStatus and loadingIsDone change only on a host, while importingIsDone is set on
		// every peer.
		if (!Network.isClient)
		{
			Global.loadingStatus = Language.done;
			Global.loadingIsDone = true;
		}
		Global.importingIsDone = true;
		// If the scene holds an object tagged Menu, its menu is toggled once the import ends.
		if ((bool)GameObject.FindWithTag("Menu"))
		{
			Global.ReturnMenuScript().ToggleMenu();
		}
		// A second unload pass runs after the import, with the same bounded wait and a collection
		// afterwards.
		unload = Resources.UnloadUnusedAssets();
		unloadTimer = 0;
		while (!unload.isDone && unloadTimer < 5)
		{
			unloadTimer += 0.1f;
			yield return new WaitForSeconds(0.1f);
		}
		System.GC.Collect();
	}

	/// <summary>
	/// Merges all brush geometry under the Brushes object by material. Each brush submesh is split
	/// into its own mesh, and the source brush's mesh, renderer, Brush component and MeshFilter are
	/// destroyed. Then, for every material in Resources/Materials/Surfaces, the submeshes using it
	/// are combined into one or more new children named after the material plus _0, _1 and so on.
	/// </summary>
	public static void CombineBrushes()
	{
		if (Global.isDedicatedServer || Global.headless)
		{
			return;
		}
		var brushesParent = GameObject.FindWithTag("Brushes");
		var myMaterials = Resources.LoadAll<Material>("Materials/Surfaces");
		var myBrushes = Global.GetMeshFilters(brushesParent);
		var myMeshes = new UnityScript.Lang.Array();
		var myMatList = new UnityScript.Lang.Array();
		var myTransList = new UnityScript.Lang.Array();
		int subCount = 0;
		int i;
		for (i = 0; i < myBrushes.Length; i++)
		{
			int j = 0;
			for (; j < myBrushes[i].mesh.subMeshCount; j++)
			{
				// subCount keeps the three lists aligned: entry n holds a split submesh, the
				// material at the same submesh index on its renderer, and the brush transform.
				myMeshes[subCount] = Global.SplitSubMesh(myBrushes[i].mesh, j);
				myMatList[subCount] = myBrushes[i].renderer.sharedMaterials[j];
				myTransList[subCount] = myBrushes[i].transform;
				subCount++;
			}
			Object.Destroy(myBrushes[i].mesh);
			Object.Destroy(myBrushes[i].renderer);
			Object.Destroy((Brush)(myBrushes[i].GetComponent(typeof(Brush))));
			Object.Destroy(myBrushes[i]);
		}
		var meshesArray = (Mesh[])myMeshes.ToBuiltin(typeof(Mesh));
		var matArray = (Material[])myMatList.ToBuiltin(typeof(Material));
		var transArray = (Transform[])myTransList.ToBuiltin(typeof(Transform));
		for (int iMat = 0; iMat < myMaterials.Length; iMat++)
		{
			int vertTotal = 0;
			var myMeshList = new UnityScript.Lang.Array();
			var myTransformList = new UnityScript.Lang.Array();
			for (i = 0; i < matArray.Length; i++)
			{
				// Submeshes are matched to a surface material by reference, so one whose shared
				// material is none of the loaded surfaces joins no group.
				if (matArray[i] == myMaterials[iMat])
				{
					myMeshList.Add(meshesArray[i]);
					myTransformList.Add(transArray[i]);
					vertTotal += meshesArray[i].vertexCount;
				}
			}
			// Plans one combined mesh per 65000 vertices, rounded up. 130000 vertices give 2
			// meshes, 130001 give 3, and a material no brush uses gets none.
			int numMeshes = Mathf.CeilToInt(UnityScript.Lang.UnityBuiltins.parseFloat(vertTotal) / 65000);
			var meshArray = (Mesh[])myMeshList.ToBuiltin(typeof(Mesh));
			var transformArray = (Transform[])myTransformList.ToBuiltin(typeof(Transform));
			int currentMesh = 0;
			for (int iNew = 0; iNew < numMeshes; iNew++)
			{
				var newCenter = new GameObject(myMaterials[iMat].name + "_" + iNew.ToString());
				newCenter.transform.parent = brushesParent.transform;
				newCenter.AddComponent(typeof(MeshFilter));
				newCenter.AddComponent(typeof(MeshRenderer));
				newCenter.renderer.material = myMaterials[iMat];
				CombineInstance[] combine = null;
				// Submeshes are shared out by count, not by vertices. The first group takes the
				// average rounded up, the last takes what is left and the others take it rounded
				// down. With 10 submeshes in 3 groups, the average of 3.33 gives 4, 3 and 3; with
				// 8, the average of 2.67 gives 3, 2 and 3.
				float myAvg = UnityScript.Lang.UnityBuiltins.parseFloat(meshArray.Length) / UnityScript.Lang.UnityBuiltins.parseFloat(numMeshes);
				if (iNew == 0)
				{
					combine = new CombineInstance[Mathf.CeilToInt(myAvg)];
				}
				else if (iNew == numMeshes - 1)
				{
					combine = new CombineInstance[meshArray.Length - currentMesh];
				}
				else
				{
					combine = new CombineInstance[Mathf.FloorToInt(myAvg)];
				}
				for (int iCombine = 0; iCombine < combine.Length; iCombine++)
				{
					combine[iCombine].mesh = meshArray[iCombine + currentMesh];
					// localToWorldMatrix bakes each brush's world placement into the vertices, and
					// CombineMeshes with true as its second argument merges everything into a
					// single submesh.
					combine[iCombine].transform = transformArray[iCombine + currentMesh].localToWorldMatrix;
				}
				((MeshFilter)(newCenter.GetComponent(typeof(MeshFilter)))).mesh.CombineMeshes(combine, true, true);
				// currentMesh advances by the size of the group, so the next group starts where
				// this one ended.
				currentMesh += combine.Length;
			}
		}
	}

	/// <summary>
	/// Extracts one submesh as a standalone mesh that holds only the vertices and UVs it uses,
	/// renumbered in order of first use. lookup maps an old vertex index to its new index plus one,
	/// so 0 means not seen yet. Triangles 4,5,6,6,5,7 map 4, 5, 6 and 7 to 0 to 3 and become
	/// 0,1,2,2,1,3. The vertex arrays are sized to the index count, and slots past the last used
	/// one stay at zero.
	/// </summary>
	public static Mesh SplitSubMesh(Mesh oldMesh, int subIndex)
	{
		var newMesh = new Mesh();
		int[] subTriangles = oldMesh.GetTriangles(subIndex);
		int vertTotal = subTriangles.Length;
		Vector3[] subVertices = new Vector3[vertTotal];
		Vector2[] subUvs = new Vector2[vertTotal];
		int[] lookup = new int[oldMesh.vertices.Length];
		int targetIndex = 0;
		Vector3[] oldVertices = oldMesh.vertices;
		Vector2[] oldUvs = oldMesh.uv;
		int oldIndex;
		oldIndex = default(int);
		for (int i = 0; i < vertTotal; i++)
		{
			oldIndex = subTriangles[i];
			if (lookup[oldIndex] == 0)
			{
				subVertices[targetIndex] = oldVertices[oldIndex];
				subUvs[targetIndex] = oldUvs[oldIndex];
				lookup[oldIndex] = targetIndex + 1;
				targetIndex++;
			}
		}
		int[] newTriangles = new int[vertTotal];
		int nTotal = newTriangles.Length;
		for (int i = 0; i < nTotal; i++)
		{
			newTriangles[i] = lookup[subTriangles[i]] - 1;
		}
		newMesh.vertices = subVertices;
		newMesh.uv = subUvs;
		newMesh.triangles = newTriangles;
		// Only positions and UVs are copied, so bounds and normals are rebuilt from the new
		// triangles.
		newMesh.RecalculateBounds();
		newMesh.RecalculateNormals();
		newMesh.Optimize();
		return newMesh;
	}

	/// <summary>
	/// Starts from an empty box at the origin, so the result always contains (0,0,0). Colliders
	/// spanning x 10 to 20 give bounds running from 0 to 20.
	/// </summary>
	public static Bounds GetLevelBounds()
	{
		var levelBounds = new Bounds(Vector3.zero, Vector3.zero);
		var levelColliders = Global.GetColliders(GameObject.FindWithTag("Level"));
		for (int colliderIndex = 0; colliderIndex < levelColliders.Length; colliderIndex++)
		{
			var c = levelColliders[colliderIndex];
			levelBounds.Encapsulate(c.bounds);
		}
		return levelBounds;
	}

	/// <summary>
	/// Dispatches on the first token, ignoring case, so Sun and sun both work. Tokens are split on
	/// single spaces, which is why level text stores its spaces as underscores.
	/// </summary>
	public static void ParseLevelLine(string line)
	{
		string[] splitLine = line.Split(" "[0]);
		string prefix = splitLine[0].ToLower();
		if (prefix == "sun")
		{
			Global.SunProperties(splitLine);
		}
		else if (prefix == "fog")
		{
			Global.FogProperties(splitLine);
		}
		else if (prefix == "ambient")
		{
			Global.AmbientProperties(splitLine);
		}
		else if (prefix == "camera")
		{
			Global.CameraProperties(splitLine);
		}
		else if (prefix == "skybox")
		{
			Global.SkyboxProperties(splitLine);
		}
		else if (prefix == "music")
		{
			Global.MusicProperties(splitLine);
		}
		else if (prefix == "prop")
		{
			Global.SpawnProp(splitLine);
		}
		else if (prefix == "plant")
		{
			Global.SpawnPlant(splitLine);
		}
		else if (prefix == "effect")
		{
			Global.SpawnEffect(splitLine);
		}
		else if (prefix == "gameplay")
		{
			Global.SpawnGameplay(splitLine);
		}
		else if (prefix == "brush")
		{
			Global.SpawnBrush(splitLine);
		}
		else
		{
			Debug.Log("Could not parse line: " + splitLine[0]);
		}
	}

	/// <summary>
	/// Needs 12 tokens after splitting: position x y z, rotation x y z, intensity, colour r g b and
	/// shadow strength, in the order WriteLevelProperties writes them. On a headless or dedicated
	/// peer, the sun light is turned off instead.
	/// </summary>
	public static void SunProperties(string[] lineSplit)
	{
		if ((bool)GameObject.FindWithTag("Sun") && lineSplit.Length >= 12)
		{
			var sunTransform = GameObject.FindWithTag("Sun").transform;
			var sunLight = (Light)(sunTransform.GetComponent(typeof(Light)));
			if (Global.isDedicatedServer || Global.headless)
			{
				sunLight.enabled = false;
				sunLight.shadows = LightShadows.None;
			}
			else
			{
				// Vector3 and Color are structs, so each component is changed on a local copy and
				// then assigned back to the property.
				Vector3 sunPosition = sunTransform.position;
				sunPosition.x = Global.StringToFloat(lineSplit[1]);
				sunTransform.position = sunPosition;
				sunPosition = sunTransform.position;
				sunPosition.y = Global.StringToFloat(lineSplit[2]);
				sunTransform.position = sunPosition;
				sunPosition = sunTransform.position;
				sunPosition.z = Global.StringToFloat(lineSplit[3]);
				sunTransform.position = sunPosition;
				Vector3 sunAngles = sunTransform.eulerAngles;
				sunAngles.x = Global.StringToFloat(lineSplit[4]);
				sunTransform.eulerAngles = sunAngles;
				sunAngles = sunTransform.eulerAngles;
				sunAngles.y = Global.StringToFloat(lineSplit[5]);
				sunTransform.eulerAngles = sunAngles;
				sunAngles = sunTransform.eulerAngles;
				sunAngles.z = Global.StringToFloat(lineSplit[6]);
				sunTransform.eulerAngles = sunAngles;
				sunLight.intensity = Global.StringToFloat(lineSplit[7]);
				Color sunColor = sunLight.color;
				sunColor.r = Global.StringToFloat(lineSplit[8]);
				sunLight.color = sunColor;
				sunColor = sunLight.color;
				sunColor.g = Global.StringToFloat(lineSplit[9]);
				sunLight.color = sunColor;
				sunColor = sunLight.color;
				sunColor.b = Global.StringToFloat(lineSplit[10]);
				sunLight.color = sunColor;
				sunLight.shadowStrength = Global.StringToFloat(lineSplit[11]);
			}
		}
		else
		{
			Debug.Log("Invalid sun parameters");
		}
	}

	public static void FogProperties(string[] lineSplit)
	{
		if (Global.isDedicatedServer || Global.headless)
		{
			return;
		}
		if (lineSplit.Length >= 5)
		{
			Color fogColor = RenderSettings.fogColor;
			fogColor.r = Global.StringToFloat(lineSplit[1]);
			RenderSettings.fogColor = fogColor;
			fogColor = RenderSettings.fogColor;
			fogColor.g = Global.StringToFloat(lineSplit[2]);
			RenderSettings.fogColor = fogColor;
			fogColor = RenderSettings.fogColor;
			fogColor.b = Global.StringToFloat(lineSplit[3]);
			RenderSettings.fogColor = fogColor;
			// The file stores density multiplied by 100, as WriteLevelProperties does, so a token
			// of 2 gives a density of 0.02.
			RenderSettings.fogDensity = Global.StringToFloat(lineSplit[4]) * 0.01f;
		}
		else
		{
			Debug.Log("Invalid fog parameters");
		}
	}

	public static void AmbientProperties(string[] lineSplit)
	{
		if (Global.isDedicatedServer || Global.headless)
		{
			return;
		}
		// Needs r, g and b after the prefix, each read as a float.
		if (lineSplit.Length >= 4)
		{
			Color ambientColor = RenderSettings.ambientLight;
			ambientColor.r = Global.StringToFloat(lineSplit[1]);
			RenderSettings.ambientLight = ambientColor;
			ambientColor = RenderSettings.ambientLight;
			ambientColor.g = Global.StringToFloat(lineSplit[2]);
			RenderSettings.ambientLight = ambientColor;
			ambientColor = RenderSettings.ambientLight;
			ambientColor.b = Global.StringToFloat(lineSplit[3]);
			RenderSettings.ambientLight = ambientColor;
		}
		else
		{
			Debug.Log("Invalid ambient parameters");
		}
	}

	/// <summary>
	/// The token names a material under Resources/Materials/Skyboxes. Resources.Load returns null
	/// for an unknown name, and that null is then assigned as the skybox.
	/// </summary>
	public static void SkyboxProperties(string[] lineSplit)
	{
		if (Global.isDedicatedServer || Global.headless)
		{
			return;
		}
		if (lineSplit.Length >= 2)
		{
			Material skyboxMat = (Material)Resources.Load("Materials/Skyboxes/" + lineSplit[1], typeof(Material));
			RenderSettings.skybox = skyboxMat;
		}
		else
		{
			Debug.Log("Invalid skybox parameters");
		}
	}

	/// <summary>
	/// Stores the track number on the Music object. ImportLevel plays it after loading, and only in
	/// gamelevel.
	/// </summary>
	public static void MusicProperties(string[] lineSplit)
	{
		if (Global.isDedicatedServer || Global.headless)
		{
			return;
		}
		if ((bool)GameObject.FindWithTag("Music") && lineSplit.Length >= 2)
		{
			var musicScript = (Music)(GameObject.FindWithTag("Music").GetComponent(typeof(Music)));
			int levelMusic = Global.StringToInt(lineSplit[1]);
			musicScript.levelTrack = levelMusic;
		}
		else
		{
			Debug.Log("Invalid music parameters");
		}
	}

	/// <summary>
	/// Prop lines need 9 tokens: the name, position, rotation and a ninth value that the writer
	/// fills with scale x. The loader does not read that value and sets the scale to one. Props
	/// load on every peer, headless ones included.
	/// </summary>
	public static void SpawnProp(string[] lineSplit)
	{
		var objectPrefab = (GameObject)Resources.Load("Prefabs/Objects/Props/" + lineSplit[1], typeof(GameObject));
		if ((bool)objectPrefab && lineSplit.Length >= 9)
		{
			Vector3 objectPosition = new Vector3(Global.StringToFloat(lineSplit[2]), Global.StringToFloat(lineSplit[3]), Global.StringToFloat(lineSplit[4]));
			Vector3 objectAngle = new Vector3(Global.StringToFloat(lineSplit[5]), Global.StringToFloat(lineSplit[6]), Global.StringToFloat(lineSplit[7]));
			GameObject newObject = (GameObject)Object.Instantiate(objectPrefab, objectPosition, Quaternion.Euler(objectAngle));
			newObject.name = Global.FormatObjectName(newObject.name);
			newObject.transform.localScale = Vector3.one;
			newObject.transform.parent = Global.propsParent;
			if (Application.loadedLevelName == "leveleditor")
			{
				Global.EditorPrefabProperties(newObject);
			}
		}
		else
		{
			Debug.Log("Nonexistent prop or invalid parameters: " + lineSplit[1]);
		}
	}

	/// <summary>
	/// On a headless or dedicated peer, plants whose name starts with Plants are skipped, while
	/// other plants still load. Plant lines use the same 9-token layout as props.
	/// </summary>
	public static void SpawnPlant(string[] lineSplit)
	{
		if (Global.isDedicatedServer || Global.headless)
		{
			if (lineSplit[1].StartsWith("Plants"))
			{
				return;
			}
		}
		var objectPrefab = (GameObject)Resources.Load("Prefabs/Objects/Plants/" + lineSplit[1], typeof(GameObject));
		if ((bool)objectPrefab && lineSplit.Length >= 9)
		{
			Vector3 objectPosition = new Vector3(Global.StringToFloat(lineSplit[2]), Global.StringToFloat(lineSplit[3]), Global.StringToFloat(lineSplit[4]));
			Vector3 objectAngle = new Vector3(Global.StringToFloat(lineSplit[5]), Global.StringToFloat(lineSplit[6]), Global.StringToFloat(lineSplit[7]));
			GameObject newObject = (GameObject)Object.Instantiate(objectPrefab, objectPosition, Quaternion.Euler(objectAngle));
			newObject.name = Global.FormatObjectName(newObject.name);
			newObject.transform.localScale = Vector3.one;
			newObject.transform.parent = Global.plantsParent;
			if (Application.loadedLevelName == "leveleditor")
			{
				Global.EditorPrefabProperties(newObject);
			}
		}
		else
		{
			Debug.Log("Nonexistent plant or invalid parameters: " + lineSplit[1]);
		}
	}

	/// <summary>
	/// Effects are skipped entirely without rendering. Token 9 names an ambient clip under
	/// Resources/Audio/Ambient when the prefab has AmbientSound. With TextEffect, tokens 9 to 11
	/// give the font size, style and text, with underscores turned back into spaces.
	/// </summary>
	public static void SpawnEffect(string[] lineSplit)
	{
		if (Global.isDedicatedServer || Global.headless)
		{
			return;
		}
		var objectPrefab = (GameObject)Resources.Load("Prefabs/Objects/Effects/" + lineSplit[1], typeof(GameObject));
		if ((bool)objectPrefab && lineSplit.Length >= 9)
		{
			Vector3 objectPosition = new Vector3(Global.StringToFloat(lineSplit[2]), Global.StringToFloat(lineSplit[3]), Global.StringToFloat(lineSplit[4]));
			Vector3 objectAngle = new Vector3(Global.StringToFloat(lineSplit[5]), Global.StringToFloat(lineSplit[6]), Global.StringToFloat(lineSplit[7]));
			GameObject newObject = (GameObject)Object.Instantiate(objectPrefab, objectPosition, Quaternion.Euler(objectAngle));
			newObject.name = Global.FormatObjectName(newObject.name);
			newObject.transform.parent = Global.effectsParent;
			if (lineSplit.Length >= 10 && (bool)(AmbientSound)(newObject.GetComponent(typeof(AmbientSound))))
			{
				// The object joins the ambient list even when the clip is not found, in which case
				// its sound field is left unchanged.
				Global.effectAmbientSoundArray.Add(newObject);
				var newClip = (AudioClip)Resources.Load("Audio/Ambient/" + lineSplit[9], typeof(AudioClip));
				if ((bool)newClip)
				{
					((AmbientSound)(newObject.GetComponent(typeof(AmbientSound)))).sound = newClip;
				}
			}
			else if (lineSplit.Length >= 12 && (bool)(TextEffect)(newObject.GetComponent(typeof(TextEffect))))
			{
				int fontSize = Global.StringToInt(lineSplit[9]);
				int fontStyle = Global.StringToInt(lineSplit[10]);
				string text = lineSplit[11];
				text = text.Replace("_", " ");
				((TextEffect)(newObject.GetComponent(typeof(TextEffect)))).SetText(fontSize, fontStyle, text);
			}
			if (Application.loadedLevelName == "leveleditor")
			{
				Global.EditorPrefabProperties(newObject);
			}
		}
		else
		{
			Debug.Log("Nonexistent effect or invalid parameters: " + lineSplit[1]);
		}
	}

	/// <summary>
	/// Gameplay objects load on every peer. Each object with GameFlag, PickupItem, Goal or Catapult
	/// is appended to that kind's list and given its index there as myId, so ids count from 0 per
	/// kind in file order. An object with two of these components joins both lists.
	/// </summary>
	public static void SpawnGameplay(string[] lineSplit)
	{
		var objectPrefab = (GameObject)Resources.Load("Prefabs/Objects/Gameplay/" + lineSplit[1], typeof(GameObject));
		if ((bool)objectPrefab && lineSplit.Length >= 9)
		{
			Vector3 objectPosition = new Vector3(Global.StringToFloat(lineSplit[2]), Global.StringToFloat(lineSplit[3]), Global.StringToFloat(lineSplit[4]));
			Vector3 objectAngle = new Vector3(Global.StringToFloat(lineSplit[5]), Global.StringToFloat(lineSplit[6]), Global.StringToFloat(lineSplit[7]));
			GameObject newObject = (GameObject)Object.Instantiate(objectPrefab, objectPosition, Quaternion.Euler(objectAngle));
			newObject.name = Global.FormatObjectName(newObject.name);
			newObject.transform.parent = Global.gameplayParent;
			if ((bool)(GameFlag)(newObject.GetComponent(typeof(GameFlag))))
			{
				Global.gameplayFlagArray.Add(newObject);
				((GameFlag)(newObject.GetComponent(typeof(GameFlag)))).myId = Global.gameplayFlagArray.length - 1;
			}
			if ((bool)(PickupItem)(newObject.GetComponent(typeof(PickupItem))))
			{
				Global.gameplayPickupArray.Add(newObject);
				((PickupItem)(newObject.GetComponent(typeof(PickupItem)))).myId = Global.gameplayPickupArray.length - 1;
			}
			if ((bool)(Goal)(newObject.GetComponent(typeof(Goal))))
			{
				Global.gameplayGoalArray.Add(newObject);
				((Goal)(newObject.GetComponent(typeof(Goal)))).myId = Global.gameplayGoalArray.length - 1;
			}
			if ((bool)(Catapult)(newObject.GetComponent(typeof(Catapult))))
			{
				Global.gameplayCatapultArray.Add(newObject);
				((Catapult)(newObject.GetComponent(typeof(Catapult)))).myId = Global.gameplayCatapultArray.length - 1;
			}
			// A moving platform line needs 34 tokens: 9 is the platform kind, 10 the prefab name,
			// 11 speed, 12 phase, 13 to 24 the start and end positions and angles, 25 to 30 the
			// brush extents and 31 to 33 the brush materials, exactly as WriteGameplay emits them.
			// Shorter lines leave the platform as the prefab defines it.
			if ((bool)(MovingPlatform)(newObject.GetComponent(typeof(MovingPlatform))) && lineSplit.Length >= 34)
			{
				var platformComponent = (MovingPlatform)(newObject.GetComponent(typeof(MovingPlatform)));
				string platformTag = lineSplit[9];
				string platformName = lineSplit[10];
				float platformSpeed = Global.StringToFloat(lineSplit[11]);
				float platformPhase = Global.StringToFloat(lineSplit[12]);
				Vector3 startPosition = new Vector3(Global.StringToFloat(lineSplit[13]), Global.StringToFloat(lineSplit[14]), Global.StringToFloat(lineSplit[15]));
				Vector3 startAngle = new Vector3(Global.StringToFloat(lineSplit[16]), Global.StringToFloat(lineSplit[17]), Global.StringToFloat(lineSplit[18]));
				Vector3 endPosition = new Vector3(Global.StringToFloat(lineSplit[19]), Global.StringToFloat(lineSplit[20]), Global.StringToFloat(lineSplit[21]));
				Vector3 endAngle = new Vector3(Global.StringToFloat(lineSplit[22]), Global.StringToFloat(lineSplit[23]), Global.StringToFloat(lineSplit[24]));
				float brushUp = Global.StringToFloat(lineSplit[25]);
				float brushDown = Global.StringToFloat(lineSplit[26]);
				float brushLeft = Global.StringToFloat(lineSplit[27]);
				float brushRight = Global.StringToFloat(lineSplit[28]);
				float brushBack = Global.StringToFloat(lineSplit[29]);
				float brushFront = Global.StringToFloat(lineSplit[30]);
				string brushMat1 = lineSplit[31];
				string brushMat2 = lineSplit[32];
				string brushMat3 = lineSplit[33];
				string platformTagLower = platformTag.ToLower();
				// The written kinds Prop and Brush select the Props or Brushes prefab folder. Any
				// other kind is logged and then used as the folder name as written.
				if (platformTagLower == "prop")
				{
					platformTag = "Props";
				}
				else if (platformTagLower == "brush")
				{
					platformTag = "Brushes";
				}
				else
				{
					Debug.Log("Invalid platform type: " + platformTag);
				}
				platformComponent.speed = platformSpeed;
				platformComponent.phase = platformPhase;
				platformComponent.startPoint.position = startPosition;
				platformComponent.startPoint.rotation = Quaternion.Euler(startAngle);
				platformComponent.endPoint.position = endPosition;
				platformComponent.endPoint.rotation = Quaternion.Euler(endAngle);
				GameObject platformPrefab = (GameObject)Resources.Load("Prefabs/Objects/" + platformTag + "/" + platformName, typeof(GameObject));
				if ((bool)platformPrefab)
				{
					if ((bool)(Brush)(platformPrefab.GetComponent(typeof(Brush))))
					{
						// Materials are loaded only on a rendering peer. Headless peers pass null
						// materials along with the extents.
						Material[] brushMats = null;
						if (!Global.isDedicatedServer && !Global.headless)
						{
							brushMats = new Material[]{(Material)Resources.Load("Materials/Surfaces/" + brushMat1, typeof(Material)), (Material)Resources.Load("Materials/Surfaces/" + brushMat2, typeof(Material)), (Material)Resources.Load("Materials/Surfaces/" + brushMat3, typeof(Material))};
							for (int i = 0; i < brushMats.Length; i++)
							{
								if (!(bool)(brushMats[i]))
								{
									// Each material that Resources does not find is replaced by
									// concrete02, so a rendered brush always receives three
									// materials.
									brushMats[i] = (Material)Resources.Load("Materials/Surfaces/" + "concrete02", typeof(Material));
								}
							}
						}
						platformComponent.SetPlatform(platformPrefab, new float[]{brushUp, brushDown, brushLeft, brushRight, brushBack, brushFront}, brushMats);
					}
					else
					{
						platformComponent.SetPlatform(platformPrefab, null, null);
					}
				}
			}
			if (Application.loadedLevelName == "leveleditor")
			{
				Global.EditorPrefabProperties(newObject);
			}
		}
		else
		{
			Debug.Log("Nonexistent gameplay object or invalid parameters: " + lineSplit[1]);
		}
	}

	/// <summary>
	/// Brush lines need 18 tokens: the name, position, rotation, a fixed 1.0, six extents and three
	/// material names. Headless and dedicated peers skip only the Grass brush.
	/// </summary>
	public static void SpawnBrush(string[] lineSplit)
	{
		if (Global.isDedicatedServer || Global.headless)
		{
			if (lineSplit[1] == "Grass")
			{
				return;
			}
		}
		var objectPrefab = (GameObject)Resources.Load("Prefabs/Objects/Brushes/" + lineSplit[1], typeof(GameObject));
		if ((bool)objectPrefab && lineSplit.Length >= 18)
		{
			Vector3 objectPosition = new Vector3(Global.StringToFloat(lineSplit[2]), Global.StringToFloat(lineSplit[3]), Global.StringToFloat(lineSplit[4]));
			Vector3 objectAngle = new Vector3(Global.StringToFloat(lineSplit[5]), Global.StringToFloat(lineSplit[6]), Global.StringToFloat(lineSplit[7]));
			GameObject newObject = (GameObject)Object.Instantiate(objectPrefab, objectPosition, Quaternion.Euler(objectAngle));
			newObject.name = Global.FormatObjectName(newObject.name);
			// Tokens 9 to 14 are the up, down, left, right, back and front extents, in the order
			// WriteBrushes writes them.
			float[] brushVals = new float[]{Global.StringToFloat(lineSplit[9]), Global.StringToFloat(lineSplit[10]), Global.StringToFloat(lineSplit[11]), Global.StringToFloat(lineSplit[12]), Global.StringToFloat(lineSplit[13]), Global.StringToFloat(lineSplit[14])};
			Material[] mats = null;
			if (!Global.isDedicatedServer && !Global.headless)
			{
				mats = new Material[]{(Material)Resources.Load("Materials/Surfaces/" + lineSplit[15], typeof(Material)), (Material)Resources.Load("Materials/Surfaces/" + lineSplit[16], typeof(Material)), (Material)Resources.Load("Materials/Surfaces/" + lineSplit[17], typeof(Material))};
				for (int i = 0; i < mats.Length; i++)
				{
					if (!(bool)(mats[i]))
					{
						mats[i] = (Material)Resources.Load("Materials/Surfaces/" + "concrete02", typeof(Material));
					}
				}
			}
			((Brush)(newObject.GetComponent(typeof(Brush)))).Create(brushVals, mats, true);
			// Brushes carrying MeshGrass go under the plants parent. All others go under the
			// brushes parent, which CombineBrushes later merges.
			if (!(bool)(MeshGrass)(newObject.GetComponent(typeof(MeshGrass))))
			{
				newObject.transform.parent = Global.brushesParent;
			}
			else
			{
				newObject.transform.parent = Global.plantsParent;
			}
			if (Application.loadedLevelName == "leveleditor")
			{
				Global.EditorPrefabProperties(newObject);
			}
		}
		else
		{
			Debug.Log("Nonexistent brush or invalid parameters: " + lineSplit[1]);
		}
	}

	/// <summary>
	/// Ties the post effects to the level's lighting. Sun shafts take the fog colour times
	/// sunShaftsColorMod, and their intensity is sun intensity times sunShaftsIntensityMod times
	/// twenty times fog density, capped at 1: with intensity 1 and density 0.02, that is 1 × 0.25 ×
	/// 0.4 = 0.1. Needs a Sun object and a main camera with SunShafts and Bloom.
	/// </summary>
	public static void PostFX()
	{
		if (Global.isDedicatedServer || Global.headless)
		{
			return;
		}
		var sun = GameObject.FindWithTag("Sun");
		var sunShaftsScript = (SunShafts)((Camera.main).GetComponent(typeof(SunShafts)));
		var bloomScript = (Bloom)((Camera.main).GetComponent(typeof(Bloom)));
		sunShaftsScript.sunColor = RenderSettings.fogColor * Global.sunShaftsColorMod;
		sunShaftsScript.sunShaftIntensity = Mathf.Clamp01(sun.light.intensity * Global.sunShaftsIntensityMod * (RenderSettings.fogDensity * 20));
		bloomScript.bloomIntensity = Mathf.Clamp01(sun.light.intensity);
	}

	/// <summary>
	/// Only headless and dedicated peers destroy the level's props, plants, effects and brushes
	/// here; on any other peer it does nothing. Destroy is deferred to the end of the frame, so
	/// each child list stays unchanged during its loop.
	/// </summary>
	public static void ClearLevel()
	{
		if (Global.isDedicatedServer || Global.headless)
		{
			if ((bool)GameObject.FindWithTag("Props"))
			{
				var propParent = GameObject.FindWithTag("Props").transform;
				foreach (Transform child in propParent)
				{
					Object.Destroy(child.gameObject);
				}
			}
			if ((bool)GameObject.FindWithTag("Plants"))
			{
				var plantParent = GameObject.FindWithTag("Plants").transform;
				foreach (Transform child in plantParent)
				{
					Object.Destroy(child.gameObject);
				}
			}
			if ((bool)GameObject.FindWithTag("Effects"))
			{
				var effectParent = GameObject.FindWithTag("Effects").transform;
				foreach (Transform child in effectParent)
				{
					Object.Destroy(child.gameObject);
				}
			}
			if ((bool)GameObject.FindWithTag("Brushes"))
			{
				var brushesParent = GameObject.FindWithTag("Brushes").transform;
				foreach (Transform child in brushesParent)
				{
					Object.Destroy(child.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Blanks line i when any other line equals it. Callers pass the line they have just written;
	/// lines after it are still null and blanked earlier ones are empty, so a line is dropped only
	/// when it repeats an earlier one, and the first copy stays. Two props with the same name and
	/// rounded transform export once.
	/// </summary>
	public static string[] RemoveDuplicateLines(string[] stringArray, int i)
	{
		for (int j = 0; j < stringArray.Length; j++)
		{
			if (j != i && stringArray[i] == stringArray[j])
			{
				stringArray[i] = "";
			}
		}
		return stringArray;
	}

	/// <summary>
	/// Builds the six property lines, Sun, Fog, Ambient, Camera, Skybox and Music, that the loader
	/// reads back. Positions and angles keep one decimal, intensity and shadow strength three, and
	/// colours four, while fog density is stored times 100. The Sun, Music and skybox must all be
	/// present.
	/// </summary>
	public static string[] WriteLevelProperties()
	{
		var sunTransform = GameObject.FindWithTag("Sun").transform;
		var sunLight = (Light)(sunTransform.GetComponent(typeof(Light)));
		var cameraTransform = (Camera.main).transform;
		var music = (Music)(GameObject.FindWithTag("Music").GetComponent(typeof(Music)));
		string[] lines = new string[]{"Sun" + " " + sunTransform.position.x.ToString("f1") + " " + sunTransform.position.y.ToString("f1") + " " + sunTransform.position.z.ToString("f1") + " " + sunTransform.eulerAngles.x.ToString("f1") + " " + sunTransform.eulerAngles.y.ToString("f1") + " " + sunTransform.eulerAngles.z.ToString("f1") + " " + sunLight.intensity.ToString("f3") + " " + sunLight.color.r.ToString("f4") + " " + sunLight.color.g.ToString("f4") + " " + sunLight.color.b.ToString("f4") + " " + sunLight.shadowStrength.ToString("f3"), "Fog" + " " + RenderSettings.fogColor.r.ToString("f4") + " " + RenderSettings.fogColor.g.ToString("f4") + " " + RenderSettings.fogColor.b.ToString("f4") + " " + (RenderSettings.fogDensity * 100).ToString("f4"), "Ambient" + " " + RenderSettings.ambientLight.r.ToString("f4") + " " + RenderSettings.ambientLight.g.ToString("f4") + " " + RenderSettings.ambientLight.b.ToString("f4"), "Camera" + " " + cameraTransform.position.x.ToString("f1") + " " + cameraTransform.position.y.ToString("f1") + " " + cameraTransform.position.z.ToString("f1") + " " + cameraTransform.eulerAngles.x.ToString("f1") + " " + cameraTransform.eulerAngles.y.ToString("f1") + " " + cameraTransform.eulerAngles.z.ToString("f1"), "Skybox" + " " + RenderSettings.skybox.name, "Music" + " " + music.levelTrack.ToString()};
		return lines;
	}

	/// <summary>
	/// Writes one Prop line per PrefabProp object, stripping the clone suffix first so the name
	/// matches the prefab the loader looks up. Rounding to one decimal means two identical props
	/// closer than that produce equal lines, and the later one is blanked.
	/// </summary>
	public static string[] WriteProps()
	{
		var sceneObjects = GameObject.FindGameObjectsWithTag("PrefabProp");
		string[] myLines = new string[sceneObjects.Length];
		int i;
		for (i = 0; i < sceneObjects.Length; i++)
		{
			var myTransform = sceneObjects[i].transform;
			myTransform.gameObject.name = Global.FormatObjectName(myTransform.gameObject.name);
			myLines[i] = "Prop" + " " + myTransform.gameObject.name + " " + myTransform.position.x.ToString("f1") + " " + myTransform.position.y.ToString("f1") + " " + myTransform.position.z.ToString("f1") + " " + myTransform.eulerAngles.x.ToString("f1") + " " + myTransform.eulerAngles.y.ToString("f1") + " " + myTransform.eulerAngles.z.ToString("f1") + " " + myTransform.localScale.x.ToString("f1");
			myLines = Global.RemoveDuplicateLines(myLines, i);
		}
		return myLines;
	}

	/// <summary>
	/// Uses the same layout as WriteProps, for PrefabPlant objects.
	/// </summary>
	public static string[] WritePlants()
	{
		var sceneObjects = GameObject.FindGameObjectsWithTag("PrefabPlant");
		string[] myLines = new string[sceneObjects.Length];
		int i;
		for (i = 0; i < sceneObjects.Length; i++)
		{
			var myTransform = sceneObjects[i].transform;
			myTransform.gameObject.name = Global.FormatObjectName(myTransform.gameObject.name);
			myLines[i] = "Plant" + " " + myTransform.gameObject.name + " " + myTransform.position.x.ToString("f1") + " " + myTransform.position.y.ToString("f1") + " " + myTransform.position.z.ToString("f1") + " " + myTransform.eulerAngles.x.ToString("f1") + " " + myTransform.eulerAngles.y.ToString("f1") + " " + myTransform.eulerAngles.z.ToString("f1") + " " + myTransform.localScale.x.ToString("f1");
			myLines = Global.RemoveDuplicateLines(myLines, i);
		}
		return myLines;
	}

	/// <summary>
	/// Effect lines end with a fixed 1.0 followed by either the ambient clip name, the text
	/// effect's size, style and text with spaces as underscores, or None.
	/// </summary>
	public static string[] WriteEffects()
	{
		var sceneObjects = GameObject.FindGameObjectsWithTag("PrefabEffect");
		string[] myLines = new string[sceneObjects.Length];
		int i;
		for (i = 0; i < sceneObjects.Length; i++)
		{
			string effectStuff = "None";
			string myClip;
			int fontSize;
			int fontStyle;
			string text;
			if ((bool)(AmbientSound)(sceneObjects[i].GetComponent(typeof(AmbientSound))))
			{
				myClip = ((AmbientSound)(sceneObjects[i].GetComponent(typeof(AmbientSound)))).sound.name;
				effectStuff = Global.FormatObjectName(myClip);
			}
			else if ((bool)(TextEffect)(sceneObjects[i].GetComponent(typeof(TextEffect))))
			{
				fontSize = ((TextEffect)(sceneObjects[i].GetComponent(typeof(TextEffect)))).size;
				fontStyle = ((TextEffect)(sceneObjects[i].GetComponent(typeof(TextEffect)))).style;
				text = ((TextEffect)(sceneObjects[i].GetComponent(typeof(TextEffect)))).text;
				text = text.Replace(" ", "_");
				effectStuff = fontSize + " " + fontStyle + " " + text;
			}
			var myTransform = sceneObjects[i].transform;
			myTransform.gameObject.name = Global.FormatObjectName(myTransform.gameObject.name);
			myLines[i] = "Effect" + " " + myTransform.gameObject.name + " " + myTransform.position.x.ToString("f1") + " " + myTransform.position.y.ToString("f1") + " " + myTransform.position.z.ToString("f1") + " " + myTransform.eulerAngles.x.ToString("f1") + " " + myTransform.eulerAngles.y.ToString("f1") + " " + myTransform.eulerAngles.z.ToString("f1") + " " + "1.0" + " " + effectStuff;
			myLines = Global.RemoveDuplicateLines(myLines, i);
		}
		return myLines;
	}

	/// <summary>
	/// Gameplay lines end with a fixed 1.0 and then None, or, for a moving platform, the 25 extra
	/// tokens SpawnGameplay reads from index 9 on. A platform tagged neither PlatformProp nor
	/// PlatformBrush is written with the kind None, and prop platforms keep brush fields of 0 and
	/// None.
	/// </summary>
	public static string[] WriteGameplay()
	{
		var sceneObjects = GameObject.FindGameObjectsWithTag("PrefabGameplay");
		string[] myLines = new string[sceneObjects.Length];
		int i;
		for (i = 0; i < sceneObjects.Length; i++)
		{
			string myStuff = "None";
			if ((bool)(MovingPlatform)(sceneObjects[i].GetComponent(typeof(MovingPlatform))))
			{
				var myPlatform = (MovingPlatform)(sceneObjects[i].GetComponent(typeof(MovingPlatform)));
				string myTag = "None";
				float brushUp = 0;
				float brushDown = 0;
				float brushLeft = 0;
				float brushRight = 0;
				float brushBack = 0;
				float brushFront = 0;
				string[] brushMats = new string[]{"None", "None", "None"};
				string platformTag = myPlatform.platform.tag;
				if (platformTag == "PlatformProp")
				{
					myTag = "Prop";
				}
				else if (platformTag == "PlatformBrush")
				{
					myTag = "Brush";
					var myBrush = (Brush)(myPlatform.platform.GetComponent(typeof(Brush)));
					brushUp = myBrush.up;
					brushDown = myBrush.down;
					brushLeft = myBrush.left;
					brushRight = myBrush.right;
					brushBack = myBrush.back;
					brushFront = myBrush.front;
					var myRenderer = (Renderer)(myPlatform.platform.GetComponent(typeof(Renderer)));
					int iMat;
					for (iMat = 0; iMat < brushMats.Length; iMat++)
					{
						if (myRenderer.sharedMaterials.Length > iMat)
						{
							brushMats[iMat] = Global.FormatObjectName(myRenderer.sharedMaterials[iMat].name);
						}
						else
						{
							brushMats[iMat] = "None";
						}
					}
				}
				else
				{
					Debug.Log("Invalid platform type: " + myPlatform.platform.tag);
				}
				myPlatform.platform.name = Global.FormatObjectName(myPlatform.platform.name);
				myStuff = myTag + " " + myPlatform.platform.name + " " + myPlatform.speed.ToString("f1") + " " + myPlatform.phase.ToString("f1") + " " + myPlatform.startPoint.position.x.ToString("f1") + " " + myPlatform.startPoint.position.y.ToString("f1") + " " + myPlatform.startPoint.position.z.ToString("f1") + " " + myPlatform.startPoint.eulerAngles.x.ToString("f1") + " " + myPlatform.startPoint.eulerAngles.y.ToString("f1") + " " + myPlatform.startPoint.eulerAngles.z.ToString("f1") + " " + myPlatform.endPoint.position.x.ToString("f1") + " " + myPlatform.endPoint.position.y.ToString("f1") + " " + myPlatform.endPoint.position.z.ToString("f1") + " " + myPlatform.endPoint.eulerAngles.x.ToString("f1") + " " + myPlatform.endPoint.eulerAngles.y.ToString("f1") + " " + myPlatform.endPoint.eulerAngles.z.ToString("f1") + " " + brushUp.ToString("f1") + " " + brushDown.ToString("f1") + " " + brushLeft.ToString("f1") + " " + brushRight.ToString("f1") + " " + brushBack.ToString("f1") + " " + brushFront.ToString("f1") + " " + brushMats[0] + " " + brushMats[1] + " " + brushMats[2];
			}
			var myTransform = sceneObjects[i].transform;
			myTransform.gameObject.name = Global.FormatObjectName(myTransform.gameObject.name);
			myLines[i] = "Gameplay" + " " + myTransform.gameObject.name + " " + myTransform.position.x.ToString("f1") + " " + myTransform.position.y.ToString("f1") + " " + myTransform.position.z.ToString("f1") + " " + myTransform.eulerAngles.x.ToString("f1") + " " + myTransform.eulerAngles.y.ToString("f1") + " " + myTransform.eulerAngles.z.ToString("f1") + " " + "1.0" + " " + myStuff;
			myLines = Global.RemoveDuplicateLines(myLines, i);
		}
		return myLines;
	}

	/// <summary>
	/// Brush lines carry the six extents and up to three material names. A renderer with fewer
	/// materials writes None for the rest, which the loader replaces with concrete02.
	/// </summary>
	public static string[] WriteBrushes()
	{
		var sceneObjects = GameObject.FindGameObjectsWithTag("PrefabBrush");
		string[] myLines = new string[sceneObjects.Length];
		int i;
		for (i = 0; i < sceneObjects.Length; i++)
		{
			var myTransform = sceneObjects[i].transform;
			var myBrush = (Brush)(myTransform.GetComponent(typeof(Brush)));
			var myRenderer = (Renderer)(myTransform.GetComponent(typeof(Renderer)));
			string[] mats = new string[3];
			int j;
			for (j = 0; j < mats.Length; j++)
			{
				if (myRenderer.sharedMaterials.Length > j)
				{
					mats[j] = Global.FormatObjectName(myRenderer.sharedMaterials[j].name);
				}
				else
				{
					mats[j] = "None";
				}
			}
			myTransform.gameObject.name = Global.FormatObjectName(myTransform.gameObject.name);
			myLines[i] = "Brush" + " " + myTransform.gameObject.name + " " + myTransform.position.x.ToString("f1") + " " + myTransform.position.y.ToString("f1") + " " + myTransform.position.z.ToString("f1") + " " + myTransform.eulerAngles.x.ToString("f1") + " " + myTransform.eulerAngles.y.ToString("f1") + " " + myTransform.eulerAngles.z.ToString("f1") + " " + "1.0" + " " + myBrush.up.ToString("f1") + " " + myBrush.down.ToString("f1") + " " + myBrush.left.ToString("f1") + " " + myBrush.right.ToString("f1") + " " + myBrush.back.ToString("f1") + " " + myBrush.front.ToString("f1") + " " + mats[0] + " " + mats[1] + " " + mats[2];
			myLines = Global.RemoveDuplicateLines(myLines, i);
		}
		return myLines;
	}

	/// <summary>
	/// Writes the whole scene to Maps/name.txt, with the name passed through FormatFileName.
	/// Property lines come first, then props, plants, effects, gameplay objects and brushes, and
	/// any existing file of that name is replaced.
	/// </summary>
	public static void ExportLevel(string levelName)
	{
		levelName = Global.FormatFileName(levelName);
		var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
		// Numbers are written with '.', as the loader parses them, whatever the system's locale.
		System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
		// AddArrays concatenates two arrays, so the nesting appends each section in turn to
		// everything before it.
		var exportLines = (string[])(Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(string), (string[])(Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(string), (string[])(Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(string), (string[])(Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(string), (string[])(Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(string), Global.WriteLevelProperties(), Global.WriteProps())), Global.WritePlants())), Global.WriteEffects())), Global.WriteGameplay())), Global.WriteBrushes()));
		System.Threading.Thread.CurrentThread.CurrentCulture = culture;
		System.IO.File.WriteAllLines(Global.directoryRoot + "Maps/" + levelName + ".txt", exportLines, Global.utf8);
	}

	/// <summary>
	/// Random.Range(0, 0) returns 0, and the Length check keeps an empty folder from being indexed,
	/// so that case gives an empty name.
	/// </summary>
	public static string RandomCharacter()
	{
		var characters = Global.GetCharacters();
		string characterName = "";
		int randomCharacter = Random.Range(0, characters.Length);
		if (characters.Length > 0)
		{
			characterName = characters[randomCharacter];
		}
		return characterName;
	}

	/// <summary>
	/// Reads the character file and applies its first three values as clothing and the fourth as
	/// the voice pack. It then records the name as the active character and saves it.
	/// </summary>
	public static void ImportCharacter(string characterName, GameObject characterObject)
	{
		string[] characterStuff = Global.ReadCharacter(characterName);
		var clothing = (PlayerClothing)(characterObject.GetComponent(typeof(PlayerClothing)));
		clothing.ApplyClothing(0, characterStuff[0], characterStuff[1], characterStuff[2]);
		var audio = (PlayerAudio)(characterObject.GetComponent(typeof(PlayerAudio)));
		audio.voicePack = characterStuff[3];
		Global.activeCharacter = characterName;
		Global.SetActiveCharacter();
	}

	/// <summary>
	/// Parses key=value lines: cockpit, fuselage and accessory fill slots 0 to 2, and engine fills
	/// slot 3, which holds the voice pack. A missing file or missing keys keep the defaults None,
	/// None, None and Male01, and lines without '=' are ignored.
	/// </summary>
	public static string[] ReadCharacter(string characterName)
	{
		string characterPath = Global.directoryRoot + "Characters/" + characterName + ".txt";
		string[] characterStuff = new string[]{"None", "None", "None", "Male01"};
		if (System.IO.File.Exists(characterPath))
		{
			string[] allLines = System.IO.File.ReadAllLines(characterPath, Global.utf8);
			for (int lineIndex = 0; lineIndex < allLines.Length; lineIndex++)
			{
				var line = allLines[lineIndex];
				{
					line = line.Trim();
					string[] lineSplit = line.Split("="[0]);
					if (lineSplit.Length >= 2)
					{
						if (lineSplit[0] == "cockpit")
						{
							characterStuff[0] = lineSplit[1];
						}
						else if (lineSplit[0] == "fuselage")
						{
							characterStuff[1] = lineSplit[1];
						}
						else if (lineSplit[0] == "accessory")
						{
							characterStuff[2] = lineSplit[1];
						}
						else if (lineSplit[0] == "engine")
						{
							characterStuff[3] = lineSplit[1];
						}
					}
				}
			}
		}
		return characterStuff;
	}

	/// <summary>
	/// Saves under Characters/ with the name passed through FormatFileName, so "Blue Wing!" becomes
	/// blue_wing, and makes that name the active character.
	/// </summary>
	public static void ExportCharacter(string characterName, GameObject characterObject)
	{
		characterName = Global.FormatFileName(characterName);
		string[] charLines = Global.WriteCharacter(characterObject);
		Debug.Log("Exporting character " + characterName + ".");
		System.IO.File.WriteAllLines(Global.directoryRoot + "Characters/" + characterName + ".txt", charLines, Global.utf8);
		Global.activeCharacter = characterName;
		Global.SetActiveCharacter();
	}

	/// <summary>
	/// Writes the same four keys ReadCharacter parses, taking the voice pack from PlayerAudio.
	/// </summary>
	public static string[] WriteCharacter(GameObject characterObject)
	{
		var clothing = (PlayerClothing)(characterObject.GetComponent(typeof(PlayerClothing)));
		var audio = (PlayerAudio)(characterObject.GetComponent(typeof(PlayerAudio)));
		return new string[]{"cockpit=" + clothing.parts[0], "fuselage=" + clothing.parts[1], "accessory=" + clothing.parts[2], "engine=" + audio.voicePack};
	}

	public static void Menu(bool active)
	{
		GameObject.FindWithTag("Menu").SetActive(active);
	}

	public static void OpenEditor()
	{
		Global.Menu(false);
		Global.LoadLevel("leveleditor");
	}

	public static void OpenCharacterEditor()
	{
		Global.Menu(false);
		Global.LoadLevel("charactereditor");
	}

	/// <summary>
	/// Opens the page in the Steam overlay when the Steam interface is up and the game is not
	/// running in the editor. Otherwise it hands the page to Application.OpenURL.
	/// </summary>
	public static void OpenURL(string url)
	{
		if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(Steamworks.SteamInterface, null) && !Application.isEditor)
		{
			Steamworks.SteamInterface.Friends.ActivateGameOverlayToWebPage(url);
		}
		else
		{
			Application.OpenURL(url);
		}
	}

	/// <summary>
	/// Returns the Steam ID when Steam is available. Otherwise it returns noid_ followed by a
	/// random 8-digit number that changes on every call.
	/// </summary>
	public static string GetPlayerID()
	{
		string playerID = null;
		if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(Steamworks.SteamInterface, null))
		{
			playerID = Steamworks.SteamInterface.User.GetSteamID().ToString();
		}
		else
		{
			playerID = "noid_" + Random.Range(10000000, 99999999);
		}
		return playerID;
	}

	/// <summary>
	/// Uses the Steam persona name when available, otherwise Player followed by 8 random digits.
	/// Spaces and ';' are stripped so the name works as one space-separated token and one ';'
	/// field. If nothing is left after stripping, the random fallback is used.
	/// </summary>
	public static string GetPlayerName()
	{
		string playerName = "";
		string playerAlt = "Player" + Random.Range(10000000, 99999999);
		if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(Steamworks.SteamInterface, null))
		{
			playerName = Steamworks.SteamInterface.Friends.GetPersonaName();
		}
		else
		{
			playerName = playerAlt;
		}
		playerName = playerName.Replace(" ", "");
		playerName = playerName.Replace(";", "");
		if (playerName == "")
		{
			playerName = playerAlt;
		}
		return playerName;
	}

	/// <summary>
	/// Returns [centre, size] for a hierarchy's meshes, in the meshes' own local space. The centre
	/// averages bounds centres over all filters, with a filter that has no mesh counting as zero.
	/// The size takes the largest extent per axis rather than a union: sizes (2,1,1) and (1,3,1)
	/// give (2,3,1).
	/// </summary>
	public static Vector3[] GetMeshCenterAndSize(GameObject go)
	{
		MeshFilter[] meshFilters = null;
		meshFilters = go.GetComponentsInChildren<MeshFilter>();
		Vector3 center = Vector3.zero;
		Vector3 offsetSize = Vector3.zero;
		if (meshFilters.Length > 0)
		{
			float[] XList = new float[meshFilters.Length];
			float[] YList = new float[meshFilters.Length];
			float[] ZList = new float[meshFilters.Length];
			for (int filterIndex = 0; filterIndex < meshFilters.Length; filterIndex++)
			{
				if ((bool)(meshFilters[filterIndex].sharedMesh))
				{
					XList[filterIndex] = meshFilters[filterIndex].sharedMesh.bounds.size.x;
					YList[filterIndex] = meshFilters[filterIndex].sharedMesh.bounds.size.y;
					ZList[filterIndex] = meshFilters[filterIndex].sharedMesh.bounds.size.z;
					center += meshFilters[filterIndex].sharedMesh.bounds.center;
				}
			}
			float offsetX = Mathf.Max(XList);
			float offsetY = Mathf.Max(YList);
			float offsetZ = Mathf.Max(ZList);
			offsetSize = new Vector3(offsetX, offsetY, offsetZ);
			center /= meshFilters.Length;
		}
		return new Vector3[]{center, offsetSize};
	}

	/// <summary>
	/// Same calculation over renderer bounds, which are in world space.
	/// </summary>
	public static Vector3[] GetRendererCenterAndSize(GameObject go)
	{
		Renderer[] rends = null;
		rends = go.GetComponentsInChildren<Renderer>();
		Vector3 center = Vector3.zero;
		Vector3 offsetScale = Vector3.zero;
		if (rends.Length > 0)
		{
			float[] XList = new float[rends.Length];
			float[] YList = new float[rends.Length];
			float[] ZList = new float[rends.Length];
			for (int rendIndex = 0; rendIndex < rends.Length; rendIndex++)
			{
				XList[rendIndex] = rends[rendIndex].bounds.size.x;
				YList[rendIndex] = rends[rendIndex].bounds.size.y;
				ZList[rendIndex] = rends[rendIndex].bounds.size.z;
				center += rends[rendIndex].bounds.center;
			}
			float offsetX = Mathf.Max(XList);
			float offsetY = Mathf.Max(YList);
			float offsetZ = Mathf.Max(ZList);
			offsetScale = new Vector3(offsetX, offsetY, offsetZ);
			center /= rends.Length;
		}
		return new Vector3[]{center, offsetScale};
	}

	/// <summary>
	/// Same calculation over collider bounds, also in world space. With no colliders, both vectors
	/// are zero.
	/// </summary>
	public static Vector3[] GetColliderCenterAndSize(GameObject go)
	{
		Collider[] colliders = null;
		colliders = go.GetComponentsInChildren<Collider>();
		Vector3 center = Vector3.zero;
		Vector3 offsetSize = Vector3.zero;
		if (colliders.Length > 0)
		{
			float[] XList = new float[colliders.Length];
			float[] YList = new float[colliders.Length];
			float[] ZList = new float[colliders.Length];
			for (int colliderIndex = 0; colliderIndex < colliders.Length; colliderIndex++)
			{
				XList[colliderIndex] = colliders[colliderIndex].bounds.size.x;
				YList[colliderIndex] = colliders[colliderIndex].bounds.size.y;
				ZList[colliderIndex] = colliders[colliderIndex].bounds.size.z;
				center += colliders[colliderIndex].bounds.center;
			}
			float offsetX = Mathf.Max(XList);
			float offsetY = Mathf.Max(YList);
			float offsetZ = Mathf.Max(ZList);
			offsetSize = new Vector3(offsetX, offsetY, offsetZ);
			center /= colliders.Length;
		}
		return new Vector3[]{center, offsetSize};
	}

	public static Renderer[] GetRenderers(GameObject go)
	{
		Renderer[] rends = null;
		rends = go.GetComponentsInChildren<Renderer>();
		return rends;
	}

	/// <summary>
	/// Flattens the materials of every renderer in the hierarchy into one array, renderer by
	/// renderer.
	/// </summary>
	public static Material[] GetMaterials(GameObject go)
	{
		var matList = new UnityScript.Lang.Array();
		var myRenderers = Global.GetRenderers(go);
		for (int rendIndex = 0; rendIndex < myRenderers.Length; rendIndex++)
		{
			var myRenderer = myRenderers[rendIndex];
			var rendererMats = myRenderer.materials;
			for (int matIndex = 0; matIndex < rendererMats.Length; matIndex++)
			{
				var myMat = rendererMats[matIndex];
				matList.Add(myMat);
			}
		}
		var matListParsed = matList.ToBuiltin(typeof(UnityEngine.Material)) as UnityEngine.Material[];
		matList.Clear();
		matList = null;
		return matListParsed;
	}

	public static ParticleSystem[] GetParticleSystems(GameObject go)
	{
		ParticleSystem[] emitters = null;
		emitters = go.GetComponentsInChildren<ParticleSystem>();
		return emitters;
	}

	/// <summary>
	/// Returns one shader per material in GetMaterials order, duplicates included.
	/// </summary>
	public static Shader[] GetShaders(GameObject go)
	{
		var materials = Global.GetMaterials(go);
		Shader[] shaders = new Shader[materials.Length];
		for (int shaderIndex = 0; shaderIndex < shaders.Length; shaderIndex++)
		{
			shaders[shaderIndex] = materials[shaderIndex].shader;
		}
		materials = null;
		return shaders;
	}

	public static Collider[] GetColliders(GameObject go)
	{
		Collider[] colliders = null;
		colliders = go.GetComponentsInChildren<Collider>();
		return colliders;
	}

	public static MeshFilter[] GetMeshFilters(GameObject go)
	{
		MeshFilter[] meshFilters = null;
		meshFilters = go.GetComponentsInChildren<MeshFilter>();
		return meshFilters;
	}

	public static AudioSource[] GetAudioSources(GameObject go)
	{
		AudioSource[] audioSources = null;
		audioSources = go.GetComponentsInChildren<AudioSource>();
		return audioSources;
	}

	/// <summary>
	/// Makes every collider on the object enabled and solid for editing. An object without
	/// colliders gets a MeshCollider on each MeshFilter. If it has no meshes either, it gets a
	/// child named Box with a 6-unit box collider at its origin.
	/// </summary>
	public static GameObject EditorPrefabProperties(GameObject prefab)
	{
		var colliders = Global.GetColliders(prefab);
		for (int colliderIndex = 0; colliderIndex < colliders.Length; colliderIndex++)
		{
			var c = colliders[colliderIndex];
			c.enabled = true;
			c.isTrigger = false;
		}
		if (colliders.Length <= 0)
		{
			var meshFilters = Global.GetMeshFilters(prefab);
			if (meshFilters.Length > 0)
			{
				for (int filterIndex = 0; filterIndex < meshFilters.Length; filterIndex++)
				{
					var mf = meshFilters[filterIndex];
					var meshCollider = (MeshCollider)(mf.gameObject.AddComponent(typeof(UnityEngine.MeshCollider)));
					meshCollider.sharedMesh = mf.sharedMesh;
				}
			}
			else
			{
				var newBox = new GameObject();
				newBox.name = "Box";
				newBox.transform.parent = prefab.transform;
				newBox.transform.localPosition = Vector3.zero;
				var boxCollider = (BoxCollider)(newBox.AddComponent(typeof(UnityEngine.BoxCollider)));
				boxCollider.size = new Vector3(6, 6, 6);
			}
		}
		return prefab;
	}

	/// <summary>
	/// Removes each string listed in specialChars, so "My;Server=1" becomes MyServer1.
	/// </summary>
	public static string FormatUserString(string myString)
	{
		for (int i = 0; i < Global.specialChars.Length; i++)
		{
			var specialChar = Global.specialChars[i];
			myString = myString.Replace(specialChar, "");
		}
		return myString;
	}

	/// <summary>
	/// Strips the (Clone) and (Instance) suffixes and surrounding whitespace, so "Tree01(Clone)"
	/// becomes Tree01, the name the loader looks up under Resources.
	/// </summary>
	public static string FormatObjectName(string objectName)
	{
		string formattedName = null;
		formattedName = objectName.Replace("(Clone)", string.Empty).Replace("(Instance)", string.Empty).Trim();
		return formattedName;
	}

	/// <summary>
	/// Lower-cases the name, drops anything except letters, digits, underscore, hyphen and space,
	/// then turns spaces and hyphens into underscores. "My Map-2!" becomes my_map_2, and null or
	/// empty gives untitled.
	/// </summary>
	public static string FormatFileName(string myString)
	{
		string formattedName = "untitled";
		if (!string.IsNullOrEmpty(myString))
		{
			formattedName = "";
			string tempName = myString.ToLower();
			int i;
			for (i = 0; i < tempName.Length; i++)
			{
				// Each disallowed character is swapped for '@' at the same position, so the string
				// length and loop indices stay valid. All '@' characters are removed afterwards.
				if (!char.IsLetter(tempName, i) && !char.IsNumber(tempName, i) && tempName[i] != "_"[0] && tempName[i] != "-"[0] && tempName[i] != " "[0])
				{
					tempName = tempName.Remove(i, 1);
					tempName = tempName.Insert(i, "@");
				}
			}
			tempName = tempName.Replace("@", string.Empty);
			tempName = tempName.Replace("/", string.Empty);
			tempName = tempName.Replace(";", string.Empty);
			tempName = tempName.Replace(" ", "_").Replace("-", "_").Trim();
			formattedName = tempName;
		}
		return formattedName;
	}

	/// <summary>
	/// Drops trailing digits only, so castle01 becomes castle while 4bridges stays 4bridges.
	/// </summary>
	public static string FormatMapName(string myString)
	{
		string newName = myString;
		string NUM = "0123456789";
		char[] NUMargs = NUM.ToCharArray();
		newName = newName.TrimEnd(NUMargs);
		return newName;
	}

	/// <summary>
	/// Turns underscores and hyphens into spaces and capitalises the first letter of each word,
	/// leaving the rest as typed. "my_map-two" becomes My Map Two, and null or empty gives
	/// untitled.
	/// </summary>
	public static string FormatTitle(string myString)
	{
		string formattedName = "untitled";
		if (!string.IsNullOrEmpty(myString))
		{
			formattedName = "";
			string tempName = myString;
			int i;
			for (i = 0; i < tempName.Length; i++)
			{
				if (!char.IsLetter(tempName, i) && !char.IsNumber(tempName, i) && tempName[i] != "_"[0] && tempName[i] != "-"[0] && tempName[i] != " "[0])
				{
					tempName = tempName.Remove(i, 1);
					tempName = tempName.Insert(i, "@");
				}
			}
			tempName = tempName.Replace("@", string.Empty);
			tempName = tempName.Replace("_", " ").Replace("-", " ").Trim();
			var myChars = tempName.ToCharArray();
			int j = 0;
			for (; j < myChars.Length; j++)
			{
				string thisChar = myChars[j].ToString();
				if ((j >= 1 && myChars[j - 1] == " "[0]) || j == 0)
				{
					thisChar = thisChar.ToUpper();
				}
				// Inserting at position j into a string of length j appends, so the title is built
				// one character at a time.
				formattedName = formattedName.Insert(j, thisChar);
			}
		}
		return formattedName;
	}

	public static string RandomPlayerName()
	{
		return Global.playerNameList[Random.Range(0, Global.playerNameList.Length)];
	}

	/// <summary>
	/// Returns the map size in kilobytes of 1000 bytes, rounded up. A 1500-byte file gives 2, and a
	/// missing file gives 0.
	/// </summary>
	public static int GetLevelProperties(string levelName)
	{
		string levelPath = Global.directoryRoot + "Maps/" + levelName + ".txt";
		int mapSize;
		mapSize = default(int);
		if (System.IO.File.Exists(levelPath))
		{
			var myFile = new System.IO.FileInfo(levelPath);
			float myFileSize = myFile.Length;
			mapSize = Mathf.CeilToInt(myFileSize / 1000);
		}
		return mapSize;
	}

	public static bool MapExists(string levelName)
	{
		string levelPath = Global.directoryRoot + "Maps/" + levelName + ".txt";
		return System.IO.File.Exists(levelPath);
	}

	/// <summary>
	/// Writes received map bytes under Maps/, dropping any .txt from the name. Without overwrite, a
	/// taken name gets a two-digit suffix: if castle and castle00 exist, castle01 is written and
	/// returned. If every suffix from 00 to 98 is taken, the loop ends on castle98 and that file is
	/// written over.
	/// </summary>
	public static string WriteMapBytes(string levelName, byte[] bytes, bool overwrite)
	{
		if (levelName.EndsWith(".txt"))
		{
			levelName = levelName.Replace(".txt", "");
		}
		string levelPath = Global.directoryRoot + "Maps/" + levelName + ".txt";
		string newLevel = levelName;
		if (!overwrite && System.IO.File.Exists(levelPath))
		{
			for (int f = 0; f < 99; f++)
			{
				newLevel = levelName + f.ToString("d2");
				levelPath = Global.directoryRoot + "Maps/" + newLevel + ".txt";
				if (!System.IO.File.Exists(levelPath))
				{
					break;
				}
			}
		}
		System.IO.File.WriteAllBytes(levelPath, bytes);
		return newLevel;
	}

	/// <summary>
	/// Returns an empty array when the map file is missing.
	/// </summary>
	public static byte[] ReadMapBytes(string levelName)
	{
		byte[] bytes = new byte[]{};
		string levelPath = Global.directoryRoot + "Maps/" + levelName + ".txt";
		if (System.IO.File.Exists(levelPath))
		{
			bytes = System.IO.File.ReadAllBytes(levelPath);
		}
		return bytes;
	}

	/// <summary>
	/// Lists map names under Maps without folder or extension. Both separators are stripped because
	/// GetFiles may return either. The autosave and character entries are left out.
	/// </summary>
	public static string[] GetMaps()
	{
		string[] fileArray = System.IO.Directory.GetFiles(Global.directoryRoot + "Maps", "*.txt");
		for (int fileIndex = 0; fileIndex < fileArray.Length; fileIndex++)
		{
			fileArray[fileIndex] = fileArray[fileIndex].Replace(Global.directoryRoot + "Maps\\", "");
			fileArray[fileIndex] = fileArray[fileIndex].Replace(Global.directoryRoot + "Maps/", "");
			fileArray[fileIndex] = fileArray[fileIndex].Replace(".txt", "").Trim();
		}
		var levelList = new UnityScript.Lang.Array((System.Collections.IEnumerable)fileArray);
		levelList.Remove("autosave");
		levelList.Remove("character");
		fileArray = (string[])(levelList.ToBuiltin(typeof(string)));
		levelList.Clear();
		levelList = null;
		return fileArray;
	}

	/// <summary>
	/// Returns an empty string when no maps exist.
	/// </summary>
	public static string RandomMap()
	{
		var mapList = Global.GetMaps();
		string map = "";
		int randomMap = Random.Range(0, mapList.Length);
		if (mapList.Length > 0)
		{
			map = mapList[randomMap];
		}
		return map;
	}

	/// <summary>
	/// Lists language names from the Language folder, without folder or extension.
	/// </summary>
	public static string[] GetLanguages()
	{
		string[] fileArray = System.IO.Directory.GetFiles(Global.directoryRoot + "Language", "*.txt");
		for (int fileIndex = 0; fileIndex < fileArray.Length; fileIndex++)
		{
			fileArray[fileIndex] = fileArray[fileIndex].Replace(Global.directoryRoot + "Language\\", "");
			fileArray[fileIndex] = fileArray[fileIndex].Replace(Global.directoryRoot + "Language/", "");
			fileArray[fileIndex] = fileArray[fileIndex].Replace(".txt", "").Trim();
		}
		return fileArray;
	}

	/// <summary>
	/// Moves myObject from a to b. Matching entries are removed from a, the object is appended to b
	/// once, and both lists come back as arrays of myObject's runtime type.
	/// </summary>
	public static System.Array[] Swap(object[] a, object[] b, object myObject)
	{
		System.Type myType = myObject.GetType();
		var aList = new UnityScript.Lang.Array(a);
		var bList = new UnityScript.Lang.Array(b);
		int selection;
		for (selection = 0; selection < aList.length; selection++)
		{
			if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(aList[selection], myObject))
			{
				aList.RemoveAt(selection);
			}
		}
		bList.Add(myObject);
		System.Array a2 = aList.ToBuiltin(myType);
		System.Array b2 = bList.ToBuiltin(myType);
		return new System.Array[]{a2, b2};
	}

	/// <summary>
	/// String version of Swap, for moving a name from one list to the other.
	/// </summary>
	public static string[][] SwapString(string[] a, string[] b, string myString)
	{
		var aList = new UnityScript.Lang.Array((System.Collections.IEnumerable)a);
		var bList = new UnityScript.Lang.Array((System.Collections.IEnumerable)b);
		int selection;
		for (selection = 0; selection < aList.length; selection++)
		{
			if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(aList[selection], myString))
			{
				aList.RemoveAt(selection);
			}
		}
		bList.Add(myString);
		string[] a2 = aList.ToBuiltin(typeof(string)) as string[];
		string[] b2 = bList.ToBuiltin(typeof(string)) as string[];
		return new string[][]{a2, b2};
	}

	/// <summary>
	/// Returns the next index with wrap-around: with 3 entries, 0 goes to 1 and 2 goes back to 0.
	/// </summary>
	public static int Next(int index, string[] array)
	{
		index = index + 1;
		index = (int)Mathf.Repeat((float)index, (float)array.Length);
		return index;
	}

	/// <summary>
	/// ClearLevel runs first, and going to the main menu leaves headless mode and reloads settings.
	/// A scene with a Level object hands the switch to its AutoLoad; otherwise the scene loads
	/// directly.
	/// </summary>
	public static void LoadLevel(string levelName)
	{
		Global.ClearLevel();
		if (Global.headless && levelName == "mainmenu")
		{
			Global.Headless(false);
		}
		if ((bool)GameObject.FindWithTag("Level"))
		{
			((AutoLoad)(GameObject.FindWithTag("Level").GetComponent(typeof(AutoLoad)))).UnLoader(levelName);
		}
		else
		{
			Application.LoadLevel(levelName);
		}
	}

	/// <summary>
	/// Lists character names from the Characters folder the same way GetMaps lists maps, but
	/// without exclusions.
	/// </summary>
	public static string[] GetCharacters()
	{
		string[] fileArray = System.IO.Directory.GetFiles(Global.directoryRoot + "Characters", "*.txt");
		for (int fileIndex = 0; fileIndex < fileArray.Length; fileIndex++)
		{
			fileArray[fileIndex] = fileArray[fileIndex].Replace(Global.directoryRoot + "Characters\\", "");
			fileArray[fileIndex] = fileArray[fileIndex].Replace(Global.directoryRoot + "Characters/", "");
			fileArray[fileIndex] = fileArray[fileIndex].Replace(".txt", "").Trim();
		}
		return fileArray;
	}

	/// <summary>
	/// Leaves activeCharacter unchanged when the preference has never been saved.
	/// </summary>
	public static void GetActiveCharacter()
	{
		if (PlayerPrefs.HasKey("Character"))
		{
			Global.activeCharacter = PlayerPrefs.GetString("Character");
		}
	}

	/// <summary>
	/// PlayerPrefs stores the name under the Character key, and GetActiveCharacter reads it back.
	/// </summary>
	public static void SetActiveCharacter()
	{
		PlayerPrefs.SetString("Character", Global.activeCharacter);
	}

	/// <summary>
	/// These helpers look up their object by tag on every call, so an active object with that tag
	/// must exist, or GetComponent is called on null.
	/// </summary>
	public static Music ReturnMusicScript()
	{
		return (Music)(GameObject.FindWithTag("Music").GetComponent(typeof(Music)));
	}

	public static Ambient ReturnAmbientScript()
	{
		return (Ambient)(GameObject.FindWithTag("Ambient").GetComponent(typeof(Ambient)));
	}

	public static Level ReturnLevelScript()
	{
		return (Level)(GameObject.FindWithTag("Level").GetComponent(typeof(Level)));
	}

	public static MainMenu ReturnMenuScript()
	{
		return (MainMenu)(GameObject.FindWithTag("Menu").GetComponent(typeof(MainMenu)));
	}

	public static SteamWorkshop ReturnWorkshopScript()
	{
		return (SteamWorkshop)(GameObject.FindWithTag("Steam").GetComponent(typeof(SteamWorkshop)));
	}

	/// <summary>
	/// On a client, returns the average ping to the first connection, which is the server, in
	/// seconds: 120 ms gives 0.12. The host returns 0.
	/// </summary>
	public static float GetPing()
	{
		float ping;
		ping = default(float);
		if (!Network.isServer)
		{
			ping = UnityScript.Lang.UnityBuiltins.parseFloat(Network.GetAveragePing(Network.connections[0])) / 1000;
		}
		return ping;
	}

	/// <summary>
	/// Adds two integers written as decimal strings, digit by digit, so it handles values beyond
	/// the int range. Each string is zero-padded to one digit more than the longer one, the sum
	/// runs right to left with the carry folded into intA, and leading zeros are trimmed. "15" and
	/// "7" give 022, which becomes 22.
	/// </summary>
	public static string StringSum(string stringA, string stringB)
	{
		int sign = 1;
		// Subtraction happens only when B alone starts with '-'. Both signs are then dropped, and
		// the result never carries a '-', while any other mix of signs adds the magnitudes.
		if (stringB.StartsWith("-") && !stringA.StartsWith("-"))
		{
			sign = -1;
		}
		stringA = stringA.Replace("-", "");
		stringB = stringB.Replace("-", "");
		int stringSize = Mathf.Max(stringA.Length, stringB.Length) + 1;
		string output = "";
		string[] toOutput = new string[stringSize];
		stringA = stringA.PadLeft(stringSize, "0"[0]);
		stringB = stringB.PadLeft(stringSize, "0"[0]);
		char[] charA = stringA.ToCharArray();
		int[] intA = new int[stringSize];
		char[] charB = stringB.ToCharArray();
		int[] intB = new int[stringSize];
		for (int i = 0; i < stringSize; i++)
		{
			intA[i] = Global.StringToInt(charA[i].ToString());
			intB[i] = Global.StringToInt(charB[i].ToString());
		}
		for (int i = stringSize - 1; i >= 0; i--)
		{
			int thisA = intA[i];
			int thisB = intB[i];
			int thisSum = intA[i] + intB[i] * sign;
			// A digit outside 0 to 9 carries or borrows one from the digit to its left. For "15"
			// and "-7", 5 − 7 = −2 becomes 8 and the 1 drops to 0, giving 008, which becomes 8.
			if (thisSum >= 10 || thisSum < 0)
			{
				if (i > 0)
				{
					thisSum -= 10 * sign;
					intA[i - 1] = intA[i - 1] + 1 * sign;
				}
			}
			toOutput[i] = thisSum.ToString();
		}
		for (int i = 0; i < stringSize; i++)
		{
			output = output + toOutput[i];
		}
		// When the result is zero, every digit is trimmed and the string is empty.
		output = output.TrimStart(new char[]{"0"[0]});
		return output;
	}
}
