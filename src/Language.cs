/*
 * Holds the game's user-facing texts as public static string fields with English defaults, and
 * swaps them at runtime for texts from a language file. When the class is first used, reflection
 * records every public static field and its English value in two arrays that share the same index
 * order. Localize first resets every field to its recorded English value. It then reads
 * "key=value" lines from the Language folder under Global.directoryRoot and writes each value into
 * the field whose name equals the key. SettingsInfo.SetKeyNames runs last, once the texts are
 * final, so a name with no file simply leaves English in place.
 */
using UnityEngine;
using System.IO;

[System.Serializable]
public class Language : MonoBehaviour {

    // VARIABLES
    [System.NonSerialized] public static string joinGame = "Join Game";
    [System.NonSerialized] public static string hostGame = "Host Game";
    [System.NonSerialized] public static string character = "Character";
    [System.NonSerialized] public static string options = "Options";
    [System.NonSerialized] public static string editor = "Editor";
    [System.NonSerialized] public static string guide = "Guide";
    [System.NonSerialized] public static string reportBug = "Report Bug";
    [System.NonSerialized] public static string credits = "Credits";
    [System.NonSerialized] public static string quit = "Quit";
    [System.NonSerialized] public static string back = "Back";
    [System.NonSerialized] public static string launch = "Launch";
    [System.NonSerialized] public static string defaults = "Defaults";
    [System.NonSerialized] public static string join = "Join";
    [System.NonSerialized] public static string refresh = "Refresh";
    [System.NonSerialized] public static string stop = "Stop";
    [System.NonSerialized] public static string direct = "Direct";
    [System.NonSerialized] public static string player = "Player";
    [System.NonSerialized] public static string share = "Share";
    [System.NonSerialized] public static string spectate = "Spectate";
    [System.NonSerialized] public static string leaveGame = "Leave Game";
    [System.NonSerialized] public static string saveMap = "Save Map";
    [System.NonSerialized] public static string spawn = "Spawn";
    [System.NonSerialized] public static string version = "Version";
    [System.NonSerialized] public static string news = "News";
    /// <summary>
    /// A language file can override this text independently of the news text itself, since it is an
    /// ordinary key like any other field.
    /// </summary>
    [System.NonSerialized] public static string newsError = "Could not retrieve news.";
    [System.NonSerialized] public static string downloadSubscribed = "Download Subscribed";
    [System.NonSerialized] public static string welcome = "Welcome to Cult of the Wind.";
    /// <summary>
    /// The command texts from here on are separate keys, one per message, so a file can translate
    /// any subset and the rest stay English.
    /// </summary>
    [System.NonSerialized] public static string cantUseCommands = "You cannot use commands while disconnected.";
    [System.NonSerialized] public static string specifyPlayer = "You must specify a player name.";
    /// <summary>
    /// Values are trimmed when read, so a translated prefix cannot keep a trailing space. For
    /// example, "kicking = Expulsion : " is stored as "Expulsion :", without the final space.
    /// </summary>
    [System.NonSerialized] public static string kicking = "Kicking:";
    [System.NonSerialized] public static string cantKick = "You do not have permission to kick players.";
    [System.NonSerialized] public static string kickingAll = "Kicking all clients.";
    [System.NonSerialized] public static string cantKickAll = "Only the administrator may kick all players.";
    [System.NonSerialized] public static string banning = "Banning:";
    [System.NonSerialized] public static string cantBan = "You do not have permission to ban players.";
    [System.NonSerialized] public static string cantBanSelf = "You can't ban yourself.";
    [System.NonSerialized] public static string pardoning = "Pardoning:";
    [System.NonSerialized] public static string cantPardon = "You do not have permission to pardon players.";
    [System.NonSerialized] public static string yourIP = "Your IP is:";
    [System.NonSerialized] public static string killedYourself = "You killed yourself.";
    [System.NonSerialized] public static string youKilled = "You killed:";
    [System.NonSerialized] public static string noSuchPlayer = "No such player:";
    [System.NonSerialized] public static string youDontExist = "You don't exist!";
    [System.NonSerialized] public static string changingMapTo = "Changing map to:";
    [System.NonSerialized] public static string mapNotFound = "Map not found:";
    [System.NonSerialized] public static string specifyMap = "You must specify a map name.";
    [System.NonSerialized] public static string cantChangeMap = "You do not have permission to change the map.";
    [System.NonSerialized] public static string shuttingDownServer = "Server is shutting down.";
    [System.NonSerialized] public static string cantShutDownServer = "Only the administrator may shut down the server.";
    [System.NonSerialized] public static string specifyMessage = "You must specify a message.";
    [System.NonSerialized] public static string cantSay = "You do not have permission to use the say command.";
    /// <summary>
    /// Two separate keys follow, serverPlayingTrack and playingTrack, so each of the two messages
    /// can be translated on its own.
    /// </summary>
    [System.NonSerialized] public static string serverPlayingTrack = "Server is playing track:";
    [System.NonSerialized] public static string playingTrack = "Playing track:";
    [System.NonSerialized] public static string specifyTrack = "Specify track number:";
    [System.NonSerialized] public static string viewCommands = "Type /help to view server commands.";
    [System.NonSerialized] public static string forwardPort = "Did you remember to forward port";
    [System.NonSerialized] public static string sharedTheMap = "shared the map:";
    /// <summary>
    /// The dialog texts start here. Each short button word such as yes, no, ok and cancel is its
    /// own key and is replaced only by a line with that exact name.
    /// </summary>
    [System.NonSerialized] public static string yes = "Yes";
    [System.NonSerialized] public static string no = "No";
    [System.NonSerialized] public static string ok = "OK";
    [System.NonSerialized] public static string cancel = "Cancel";
    [System.NonSerialized] public static string dialogError = "ERROR: Dialog box not defined! This is a bug.";
    [System.NonSerialized] public static string defaultSettings = "Restore default settings?";
    [System.NonSerialized] public static string defaultServer = "Restore default server properties?";
    [System.NonSerialized] public static string launchServer = "Launch server?";
    [System.NonSerialized] public static string quitGame = "Quit game?";
    [System.NonSerialized] public static string disconnect = "Disconnect?";
    [System.NonSerialized] public static string joining = "Joining...";
    [System.NonSerialized] public static string launching = "Launching...";
    [System.NonSerialized] public static string enterPassword = "Enter password:";
    [System.NonSerialized] public static string joinThisGame = "Join this game?";
    [System.NonSerialized] public static string ipAddress = "IP Address:";
    [System.NonSerialized] public static string port = "Port:";
    [System.NonSerialized] public static string password = "Password:";
    [System.NonSerialized] public static string kicked = "You were kicked.";
    [System.NonSerialized] public static string connectionLost = "Connection lost.";
    [System.NonSerialized] public static string wrongPassword = "Password incorrect.";
    [System.NonSerialized] public static string serverFull = "Server is full.";
    [System.NonSerialized] public static string youAreBanned = "You are banned from this server.";
    [System.NonSerialized] public static string cantConnect = "Can't connect to server.";
    [System.NonSerialized] public static string disconnected = "Disconnected from server.";
    [System.NonSerialized] public static string disconnecting = "Disconnecting...";
    [System.NonSerialized] public static string pressKey = "Press desired key.";
    [System.NonSerialized] public static string openEditor = "Open map editor?";
    [System.NonSerialized] public static string openCharacter = "Open character loadout?";
    [System.NonSerialized] public static string openGuide = "Open guide in browser?";
    [System.NonSerialized] public static string openBugReport = "Open bug report forum in browser? This requires login.";
    [System.NonSerialized] public static string chooseTeam = "Choose team:";
    [System.NonSerialized] public static string chooseCharacter = "Choose loadout:";
    [System.NonSerialized] public static string chooseLanguage = "Choose language:";
    [System.NonSerialized] public static string versionMismatch = "Version mismatch!";
    [System.NonSerialized] public static string yourVersion = "Your version:";
    [System.NonSerialized] public static string serverVersion = "Server version:";
    [System.NonSerialized] public static string savedMap = "Saved map:";
    [System.NonSerialized] public static string shareMap = "Share map?";
    [System.NonSerialized] public static string loadMap = "Load map?";
    [System.NonSerialized] public static string alreadySharedMaps = "You've already shared enough maps. Let someone else try.";
    [System.NonSerialized] public static string nameInUse = "Your name is already in use on that server.";
    [System.NonSerialized] public static string noMapsSelected = "No maps selected!";
    [System.NonSerialized] public static string noCharacters = "No custom character loadouts! You should make one.";
    /// <summary>
    /// Localize itself needs no language file. When the file for the requested name is absent,
    /// every field holds the English default set just before the file check.
    /// </summary>
    [System.NonSerialized] public static string noLanguages = "No languages installed! Defaulting to English.";
    [System.NonSerialized] public static string selectLanguage = "Select language:";
    [System.NonSerialized] public static string connectionTest = "Performing connection test. Please wait.";
    [System.NonSerialized] public static string downloadingSubscribedFiles = "Downloading subscribed files...";
    [System.NonSerialized] public static string downloadFailed = "Failed. Could not connect to STEAM Workshop.";
    [System.NonSerialized] public static string downloadSuccess = "Success! All subscribed files downloaded.";
    [System.NonSerialized] public static string overwriteMap = "Map already exists! Overwrite the following file?";
    [System.NonSerialized] public static string openMap = "Open the following map?";
    [System.NonSerialized] public static string deleteMap = "You are about to permanently DELETE this map! Are you sure?";
    [System.NonSerialized] public static string exitEditor = "Exit to main menu?";
    [System.NonSerialized] public static string testMap = "Test current map?";
    [System.NonSerialized] public static string newMap = "Create a new map?";
    /// <summary>
    /// A file line keeps everything after the first '=', so translated text may itself contain '='
    /// characters without being cut short.
    /// </summary>
    [System.NonSerialized] public static string publishWorkshop = "Publish this map to STEAM Workshop? Maps with the same name will be overwritten.";
    [System.NonSerialized] public static string publishing = "Publishing...";
    [System.NonSerialized] public static string publishSuccess = "Success! Your file should appear in the Workshop soon.";
    [System.NonSerialized] public static string openWorkshop = "Open Workshop";
    [System.NonSerialized] public static string publishFailed = "Failed. Could not publish to STEAM Workshop.";
    /// <summary>
    /// The editor texts start here. Several have plain single-word English values but distinct keys
    /// (editorNew, editorOpen and so on), and a file must use these exact keys to change them.
    /// </summary>
    [System.NonSerialized] public static string brushes = "Brushes";
    [System.NonSerialized] public static string props = "Props";
    [System.NonSerialized] public static string plants = "Plants";
    [System.NonSerialized] public static string effects = "Effects";
    [System.NonSerialized] public static string gameplay = "Gameplay";
    [System.NonSerialized] public static string grid = "Grid";
    [System.NonSerialized] public static string editorMove = "Move";
    [System.NonSerialized] public static string editorRotate = "Rotate";
    [System.NonSerialized] public static string editorNew = "New";
    [System.NonSerialized] public static string editorOpen = "Open";
    [System.NonSerialized] public static string editorSave = "Save";
    [System.NonSerialized] public static string editorTest = "Test";
    [System.NonSerialized] public static string editorExit = "Exit";
    /// <summary>
    /// editorDelete and deleteKey both default to "Delete" but are separate fields, so translating
    /// one does not change the other.
    /// </summary>
    [System.NonSerialized] public static string editorDelete = "Delete";
    [System.NonSerialized] public static string editorHelp = "Help";
    [System.NonSerialized] public static string editorProperties = "Properties";
    [System.NonSerialized] public static string editorWorkshop = "STEAM Workshop";
    [System.NonSerialized] public static string editorPublish = "Publish";
    [System.NonSerialized] public static string editorTitle = "Title:";
    [System.NonSerialized] public static string editorFileName = "File Name:";
    [System.NonSerialized] public static string editorDescription = "Description:";
    [System.NonSerialized] public static string retakeScreenshot = "Retake Screenshot";
    [System.NonSerialized] public static string addToScene = "Add to scene";
    [System.NonSerialized] public static string speed = "Speed:";
    [System.NonSerialized] public static string phase = "Phase:";
    [System.NonSerialized] public static string sound = "Sound:";
    [System.NonSerialized] public static string objectPosition = "Position";
    [System.NonSerialized] public static string objectRotation = "Rotation";
    [System.NonSerialized] public static string objectSize = "Size";
    [System.NonSerialized] public static string movingPlatform = "Moving Platform";
    [System.NonSerialized] public static string removePlatform = "Remove Platform";
    [System.NonSerialized] public static string sunColor = "Sun Color (RGB)";
    [System.NonSerialized] public static string sunIntensity = "Sun Intensity";
    [System.NonSerialized] public static string shadowIntensity = "Shadow Intensity";
    [System.NonSerialized] public static string fogColor = "Fog Color";
    [System.NonSerialized] public static string fogDensity = "Fog Density";
    [System.NonSerialized] public static string ambientColor = "Ambient Color (RGB)";
    [System.NonSerialized] public static string skybox = "Skybox:";
    [System.NonSerialized] public static string music = "Music:";
    [System.NonSerialized] public static string cockpit = "Cockpit";
    [System.NonSerialized] public static string fuselage = "Fuselage";
    [System.NonSerialized] public static string accessory = "Accessory";
    [System.NonSerialized] public static string engine = "Engine";
    [System.NonSerialized] public static string loading = "LOADING";
    [System.NonSerialized] public static string pleaseWait = "PLEASE WAIT";
    [System.NonSerialized] public static string done = "DONE";
    [System.NonSerialized] public static string earlyAccess = "This is an early access game. Expect bugs.";
    [System.NonSerialized] public static string readGuide = "Remember to read the GUIDE.";
    /// <summary>
    /// The options texts start here. Names ending in Tooltip or Extra are separate keys from the
    /// label they sit beside, so each needs its own line in a language file.
    /// </summary>
    [System.NonSerialized] public static string optionsGraphics = "GRAPHICS";
    [System.NonSerialized] public static string optionsAudio = "AUDIO";
    [System.NonSerialized] public static string optionsInput = "INPUT";
    [System.NonSerialized] public static string optionsPlayerControls = "PLAYER CONTROLS";
    [System.NonSerialized] public static string optionsEditorControls = "EDITOR CONTROLS";
    [System.NonSerialized] public static string resolutionTooltip = "Sets the screen resolution.";
    [System.NonSerialized] public static string fullscreen = "Fullscreen";
    [System.NonSerialized] public static string fullscreenTooltip = "Stretch the game to fill the screen.";
    [System.NonSerialized] public static string verticalSync = "Vertical Sync";
    [System.NonSerialized] public static string verticalSyncTooltip = "Synchronize the frame rate to your monitor's refresh rate.";
    [System.NonSerialized] public static string shadowDistance = "Shadow Distance";
    [System.NonSerialized] public static string shadowDistanceTooltip = "Distance in meters that real-time shadows are drawn.";
    /// <summary>
    /// Only the displayed text is stored here; a translated value replaces the whole string,
    /// including the parentheses and numbers.
    /// </summary>
    [System.NonSerialized] public static string shadowDistanceExtra = "(30 to 150 meters.)";
    [System.NonSerialized] public static string shadowQuality = "Shadow Quality";
    [System.NonSerialized] public static string shadowQualityTooltip = "Smoothness and resolution of real-time shadows.";
    [System.NonSerialized] public static string shadowQualityExtra = "(Off, Hard Shadows, Soft Shadows.)";
    [System.NonSerialized] public static string antiAliasing = "Anti-Aliasing";
    [System.NonSerialized] public static string antiAliasingTooltip = "Smooth jagged edges of geometry.";
    [System.NonSerialized] public static string antiAliasingExtra = "(Off, 2x, 4x, 8x.)";
    [System.NonSerialized] public static string fxaa = "FXAA";
    [System.NonSerialized] public static string fxaaTooltip = "Additional 'faked' anti-aliasing. Does NOT override the setting above.";
    [System.NonSerialized] public static string postEffects = "Post Effects";
    [System.NonSerialized] public static string postEffectsTooltip = "Glow effects and sun shafts.";
    [System.NonSerialized] public static string fieldOfView = "Field of View";
    [System.NonSerialized] public static string fieldOfViewTooltip = "Width of the camera's view area.";
    [System.NonSerialized] public static string fieldOfViewExtra = "(60 to 80 degrees.)";
    [System.NonSerialized] public static string masterVolume = "Master Volume";
    [System.NonSerialized] public static string masterVolumeTooltip = "Overall game volume.";
    [System.NonSerialized] public static string musicVolume = "Music Volume";
    [System.NonSerialized] public static string musicVolumeTooltip = "Music volume relative to master volume.";
    [System.NonSerialized] public static string engineSound = "Engine Sound";
    [System.NonSerialized] public static string engineSoundTooltip = "Players make engine sounds. Vroom!";
    [System.NonSerialized] public static string dingOnHit = "Ding On Hit";
    [System.NonSerialized] public static string dingOnHitTooltip = "Play a DING sound when you hit another player.";
    [System.NonSerialized] public static string humanVoices = "Human Voices";
    [System.NonSerialized] public static string humanVoicesTooltip = "Occasionally play human voices. Pew-pew!";
    [System.NonSerialized] public static string sensitivity = "Sensitivity";
    [System.NonSerialized] public static string sensitivityTooltip = "Input sensitivity and speed.";
    [System.NonSerialized] public static string invertY = "Invert Y";
    [System.NonSerialized] public static string invertYTooltip = "Flips the Y-Axis.";
    [System.NonSerialized] public static string invertX = "Invert X";
    [System.NonSerialized] public static string invertXTooltip = "Flips the X-Axis.";
    [System.NonSerialized] public static string useGamepad = "Use Gamepad";
    [System.NonSerialized] public static string useGamepadTooltip = "Supports Xbox 360 and Logitech RumblePad controllers.";
    [System.NonSerialized] public static string language = "Language";
    [System.NonSerialized] public static string languageTooltip = "Change the display language if any are installed.";
    /// <summary>
    /// The key-binding labels start here. They are read again after every Localize call through
    /// SettingsInfo.SetKeyNames, which runs only after these fields are final.
    /// </summary>
    [System.NonSerialized] public static string forwardKey = "Forward";
    [System.NonSerialized] public static string backwardKey = "Backward";
    [System.NonSerialized] public static string leftKey = "Left";
    [System.NonSerialized] public static string rightKey = "Right";
    [System.NonSerialized] public static string upKey = "Jump/Up";
    [System.NonSerialized] public static string downKey = "Down";
    [System.NonSerialized] public static string fire1Key = "Fire Primary";
    [System.NonSerialized] public static string fire2Key = "Fire Secondary";
    [System.NonSerialized] public static string fire3Key = "Use Upgrade";
    [System.NonSerialized] public static string dropKey = "Drop Flag";
    [System.NonSerialized] public static string menuKey = "Menu";
    [System.NonSerialized] public static string panLeftKey = "Pan Left";
    [System.NonSerialized] public static string panRightKey = "Pan Right";
    [System.NonSerialized] public static string toggleGridKey = "Toggle Grid";
    [System.NonSerialized] public static string speedKey = "Speed";
    [System.NonSerialized] public static string manipulateKey = "Manipulate 1";
    [System.NonSerialized] public static string manipulateAltKey = "Manipulate 2";
    /// <summary>
    /// deleteKey is distinct from editorDelete even though both read "Delete" in English; each is
    /// matched by its own name.
    /// </summary>
    [System.NonSerialized] public static string deleteKey = "Delete";
    [System.NonSerialized] public static string copyKey = "Copy";
    [System.NonSerialized] public static string resetKey = "Reset";
    [System.NonSerialized] public static string zoomKey = "Zoom";
    [System.NonSerialized] public static string availableMaps = "Available Maps";
    [System.NonSerialized] public static string sharedMaps = "Shared Maps";
    [System.NonSerialized] public static string chosenMaps = "Chosen Maps";
    /// <summary>
    /// The host settings texts start here. hostName and serverName both default to "Server Name"
    /// but are separate keys.
    /// </summary>
    [System.NonSerialized] public static string hostName = "Server Name";
    [System.NonSerialized] public static string hostNameTooltip = "Name that appears in the server list.";
    [System.NonSerialized] public static string hostMessage = "Message";
    [System.NonSerialized] public static string hostMessageTooltip = "Message of the day. Appears when players first join.";
    [System.NonSerialized] public static string hostPassword = "Password";
    [System.NonSerialized] public static string hostPasswordTooltip = "Password required to join. Leave blank for none.";
    [System.NonSerialized] public static string hostPort = "Port";
    /// <summary>
    /// Text only; the port number shown here is part of the string and is replaced along with it
    /// when the line is translated.
    /// </summary>
    [System.NonSerialized] public static string hostPortTooltip = "External port for incoming connections. Default 25565.";
    [System.NonSerialized] public static string hostMaxPlayers = "Max Players";
    [System.NonSerialized] public static string hostMaxPlayersTooltip = "Maximum number of connected players.";
    [System.NonSerialized] public static string hostFlagLimit = "Flag Score Limit";
    [System.NonSerialized] public static string hostFlagLimitTooltip = "Goals needed to win on a map with flags.";
    [System.NonSerialized] public static string hostKillLimit = "Kill Score Limit";
    [System.NonSerialized] public static string hostKillLimitTooltip = "Kills per team needed to win on a map without flags.";
    [System.NonSerialized] public static string hostTimeLimit = "Time Limit";
    [System.NonSerialized] public static string hostTimeLimitTooltip = "Length of each round in minutes (max 120).";
    [System.NonSerialized] public static string hostRespawnTime = "Respawn Time";
    [System.NonSerialized] public static string hostRespawnTimeTooltip = "Time to respawn after defeat in seconds.";
    [System.NonSerialized] public static string hostMaxSpectators = "Max Spectators";
    [System.NonSerialized] public static string hostMaxSpectatorsTooltip = "Maximum number of spectators. Spectators contribute to player count.";
    [System.NonSerialized] public static string hostPublish = "Publish Server";
    [System.NonSerialized] public static string hostPublishTooltip = "Displays the server in the server list.";
    [System.NonSerialized] public static string hostDedicated = "Dedicated Server";
    [System.NonSerialized] public static string hostDedicatedTooltip = "Launches the server as a high-speed minimized application.";
    [System.NonSerialized] public static string hostAutoBalance = "Auto-Balance";
    [System.NonSerialized] public static string hostAutoBalanceTooltip = "Automatically balances teams so they are always even.";
    [System.NonSerialized] public static string hostLoadSharedMaps = "Load Shared Maps";
    [System.NonSerialized] public static string hostLoadSharedMapsTooltip = "Automatically load maps shared by players when the round ends.";
    /// <summary>
    /// The server browser texts start here. hasPassword (used by the filter) and hostPassword (used
    /// by the host form) both read "Password" but must be translated separately.
    /// </summary>
    [System.NonSerialized] public static string lookingForGames = "Looking for games...";
    [System.NonSerialized] public static string noGamesFound = "No games found. Try hosting one!";
    [System.NonSerialized] public static string masterServerError = "Master server not found. It may be down for maintenance.";
    [System.NonSerialized] public static string hasPassword = "Password";
    [System.NonSerialized] public static string notFull = "Not Full";
    [System.NonSerialized] public static string isDedicated = "Dedicated";
    [System.NonSerialized] public static string hasPasswordTooltip = "Only show games with passwords.";
    [System.NonSerialized] public static string notFullTooltip = "Only Show games that aren't full.";
    /// <summary>
    /// This key is spelled isDedicatedToolTip, with a capital T. GetField matches names
    /// case-sensitively, so a file line must use exactly this spelling or it is ignored.
    /// </summary>
    [System.NonSerialized] public static string isDedicatedToolTip = "Only show dedicated servers.";
    [System.NonSerialized] public static string favorite = "Favorite";
    [System.NonSerialized] public static string ping = "Ping";
    [System.NonSerialized] public static string playerCount = "Players";
    [System.NonSerialized] public static string serverName = "Server Name";
    [System.NonSerialized] public static string currentMap = "Current Map";
    [System.NonSerialized] public static string gameVersion = "Game Version";
    /// <summary>
    /// The credits and team texts start here. They are replaced in the same way as any other public
    /// static field.
    /// </summary>
    [System.NonSerialized] public static string creditsCreator = "CREATOR:";
    [System.NonSerialized] public static string creditsMusic = "MUSIC:";
    [System.NonSerialized] public static string videoPolicy = "VIDEO POLICY: Bluefield Studios respects the rights of video-makers to broadcast and redistribute footage of its games.";
    [System.NonSerialized] public static string noTeamName = "Neutral";
    [System.NonSerialized] public static string alliesName = "Allies";
    [System.NonSerialized] public static string axisName = "Axis";
    [System.NonSerialized] public static string spectatorName = "Spectator";
    [System.NonSerialized] public static string alliesWin = "Allies win!";
    [System.NonSerialized] public static string axisWin = "Axis wins!";
    [System.NonSerialized] public static string stalemate = "Stalemate.";
    [System.NonSerialized] public static string roundEnded = "Round ended.";
    [System.NonSerialized] public static string teamChoice = "Team";
    [System.NonSerialized] public static string teamChoiceTooltip = "Select which team you will fight for.";
    [System.NonSerialized] public static string characterChoice = "Character";
    [System.NonSerialized] public static string characterChoiceTooltip = "Choose a character loadout.";
    /// <summary>
    /// nextWave is the last text field. The two arrays below must stay after every string field,
    /// because static initializers run in textual order. A string field declared after them would
    /// be recorded with a null English value, and each Localize call would reset it to null.
    /// </summary>
    [System.NonSerialized] public static string nextWave = "Next wave:";
    // The English texts above, kept so that each language starts from them.
    static readonly System.Reflection.FieldInfo[] texts = typeof(Language).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
    /// <summary>
    /// texts lists only public static fields, so the private arrays texts and english are not part
    /// of it. english[i] holds the value of texts[i] at initialization, and because both arrays
    /// come from the same GetFields call, their indexes line up whatever order reflection returns.
    /// </summary>
    static readonly object[] english = System.Array.ConvertAll(texts, f => f.GetValue(null));

    // FUNCTIONS

	public static void Localize(string language)
    {
        // directoryRoot is joined as-is with no separator added. For language "French" the path is
        // directoryRoot followed by "Language/French.txt", and the name is case- and
        // spelling-sensitive on file systems that are.
        string path = Global.directoryRoot + "Language/" + language + ".txt";
        string[] lines;
        // Every text starts from English, so a missing file or key gives the English text.
        for (int i = 0; i < texts.Length; i++) texts[i].SetValue(null, english[i]);
        // When no file exists, the loop is skipped and the reset above leaves every text English.
        // SetKeyNames still runs below.
        if(File.Exists(path))
        {
            // The whole file is read at once with the encoding held in Global.utf8. Each line is
            // then handled on its own, with no state carried between lines.
            lines = File.ReadAllLines(path, Global.utf8);

            // Lines are applied in file order, so when a key appears twice the later line wins.
            // For example, "quit=A" followed by "quit=B" leaves quit as "B".
            foreach(string line in lines)
            {
                // The split is on the first '=' only, so for "a=b=c" the value is "b=c".
                string[] split = line.Split(new []{"="[0]}, 2);
                // A line with no '=' is skipped, which covers blank lines and plain notes. A line
                // that does contain '=' is always tried as a key.
                if(split.Length < 2) continue;
                // Trimming lets both "quit=Sortir" and "quit = Sortir" match the quit field.
                split[0] = split[0].Trim();
                // Only the ends of the value are trimmed and inner spaces are kept. "quit =
                // Quitter le jeu " gives "Quitter le jeu", while "quit =" gives an empty string
                // that replaces the English text.
                split[1] = split[1].Trim();

                // The type is found by its unqualified name "Language" and looked up again for
                // every line. The result is the same type this method belongs to.
                System.Type languageType = System.Type.GetType("Language");
                // GetField with no binding flags finds public fields only, matching the name
                // exactly, so private members such as texts and english can never be overwritten
                // from a file. The lookup returns null for an unknown or misspelled key.
                System.Reflection.FieldInfo field = languageType.GetField(split[0]);
                // Unknown keys are ignored without any message, so a typo in a language file
                // leaves that text in English. The object passed to SetValue has no effect because
                // every matched field is static.
                if(field != null)
                field.SetValue(languageType, split[1]);
            }
        }

        // This call runs on both paths, with or without a file, and only after every field has its
        // final value for this language.
        SettingsInfo.SetKeyNames();
    }
}
