/*
 * Runs the game's persistent menu: OnGUI draws the active button list plus a header, news,
 * workshop, ping and tooltip overlays, while coroutines started in OnEnable keep the layout
 * rectangles, clock and ping icon current. A button press goes through ChangeMenu, which picks the
 * next list and screen script through LoadMenu, or opens a numbered dialog through DialogBox.
 * ToggleMenu shows or hides the menu and hands input between it and the local Player or Spectator.
 * RPC handlers admit, reject, kick and ban clients by setting Global.kicked before quitting, and
 * MessageCheck turns that code into a dialog once the main menu is enabled again.
 */
using System;
using System.Collections;
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(AudioSource))]
public class MainMenu : MonoBehaviour
{
    public GUISkin skin;
    public AudioClip[] interfaceSounds;
    /// <summary>
    /// Name of the list ChangeMenu falls back to on Back; set in OnLevelWasLoaded and matched
    /// against the case strings in ChangeMenu's final switch.
    /// </summary>
    public String firstMenu;

    // Positioning
    Rect menuRect;
    Rect tipRect;

    // Menu String Arrays
    String[] menuCurrent = new String[] {""};
    int menuHeight;
    Rect workshopRect;
    Rect workshopTextRect;
    String[] mainMenu;
    String[] hostMenu;
    String[] joinMenu;
    String[] inGameMenu;
    [HideInInspector] public String[] optionsMenu;
    String[] shareMenuServer;
    String[] shareMenuClient;
    String[] creditsMenu;
    String[] playerMenu;

    // Other Scripts
    public MonoBehaviour[] screenScripts;
    public ChatBox chatScript;
    public DialogBox dialogScript;

    // Workshop
    bool showWorkshop;
    bool openedWorkshop;

    // Ping
    public Texture2D[] pingIcons;
    /// <summary>
    /// Index into pingIcons, kept between 0 and 2 by ParsePing.
    /// </summary>
    int pingSelection;
    public Texture2D workshopButton;
    Rect respawnRect;

    // Site Header
    DateTime now = new DateTime();
    string nowDateStr;
    string nowTimeStr;
    Rect headerRect;
    Color versionColor = new Color(1.000f, 1.000f, 1.000f, 0.700f);
    Color headerColor = new Color(1.000f, 1.000f, 1.000f, 0.700f);
    Rect newsRect;
    Vector2 newsScrollPos = Vector2.zero;
    bool showNews;
    bool checkedNews;

    // Title
    public Mesh titleMesh;
    public Material titleMat;

    /// <summary>
    /// Shared by CreatePlayer and CreateSpectator, so a spawn request also rate-limits a spectate
    /// request.
    /// </summary>
    float lastSpawnRequestTime;

    public virtual void Awake()
    {
        // Destroy the object if there is an existing instance.
        GameObject[] myMenuControls = GameObject.FindGameObjectsWithTag("Menu");
        // Any copy beyond the first tagged object removes itself, including this one when another
        // already exists.
        if (myMenuControls.Length > 1) Destroy(gameObject);
    }

    /// <summary>
    /// Builds fresh arrays on every call; ChangeMenu compares menus by reference, so menuCurrent is
    /// only recognised if it came from the latest call.
    /// </summary>
    public virtual void SetMenu()
    {
        mainMenu = new String[] {Language.joinGame, Language.hostGame, Language.character, Language.options, Language.editor, Language.guide, Language.credits, Language.quit};
        hostMenu = new String[] {Language.launch, Language.defaults, Language.back};
        joinMenu = new String[] {Language.join, Language.refresh, Language.direct, Language.back};
        inGameMenu = new String[] {Language.player, Language.options, Language.share, Language.guide, Language.spectate, Language.leaveGame};
        optionsMenu = new String[] {Language.defaults, Language.back};
        shareMenuServer = new String[] {Language.back};
        shareMenuClient = new String[] {Language.saveMap, Language.back};
        creditsMenu = new String[] {Language.back};
        playerMenu = new String[] {Language.spawn, Language.back};
    }

    public virtual void OnEnable()
    {
        // News, kick messages, network setup and the floating title happen only on the main menu
        // scene.
        if (Application.loadedLevelName == "mainmenu")
        {
            StartCoroutine(NewsCheck());
            MessageCheck();
            Global.NetworkSetup();
            StopCoroutine("DrawTitle");
            StartCoroutine("DrawTitle");
            showWorkshop = true;
        }

        // Each coroutine is stopped by name before being started, so re-enabling never leaves two
        // copies running.
        StopCoroutine("SetTimeDate");
        StartCoroutine("SetTimeDate");

        StopCoroutine("ParsePing");
        StartCoroutine("ParsePing");

        SetMenu();

        StopCoroutine("SlowLoop");
        StartCoroutine("SlowLoop");

        StopCoroutine("FastLoop");
        StartCoroutine("FastLoop");
    }

    /// <summary>
    /// Disabling a MonoBehaviour does not stop its coroutines, so they are stopped here explicitly.
    /// </summary>
    public virtual void OnDisable()
    {
        StopCoroutine("DrawTitle");
        StopCoroutine("SetTimeDate");
        StopCoroutine("ParsePing");
        StopCoroutine("SlowLoop");
        StopCoroutine("FastLoop");
    }

    public virtual void OnLevelWasLoaded()
    {
        Level.TimeScale(1);
        switch (Application.loadedLevelName)
        {
            case "mainmenu":
                firstMenu = "Main Menu";
                break;
            case "gamelevel":
                firstMenu = "In-Game Menu";
                break;
            default:
                firstMenu = "In-Game Menu";
                break;
        }

        // Servers with no display keep the component but switch it off after every level load.
        if (Global.isDedicatedServer || Global.headless) this.enabled = false;
    }

    public virtual void OnGUI()
    {
        GUI.skin = skin;
        GUI.enabled = Global.menusEnabled;
        GUI.depth = 0;

        // An empty boxed area 160 pixels wide serves as the dark panel behind the button column.
        GUILayout.BeginArea(new Rect(0, 0, 160, Screen.height), skin.box);
        GUILayout.EndArea();
        GUILayout.BeginArea(menuRect);

        GUILayout.BeginVertical();
        foreach (String menu in menuCurrent)
            if (GUILayout.Button(menu.ToUpper(), "LargeMenu"))
            {
                // Back gets its own click sound; every other button uses the first one.
                if (menu != Language.back) audio.PlayOneShot(interfaceSounds[0], audio.volume);
                else audio.PlayOneShot(interfaceSounds[5], audio.volume);
                ChangeMenu(menuCurrent, menu);
            }

        GUILayout.EndVertical();
        GUILayout.EndArea();

        // Workshop
        if (showWorkshop)
        {
            // The button is drawn and answers clicks even when useSteam is off, but only acts when
            // it is on.
            if (GUI.Button(workshopRect, "", "WorkshopButton") && Global.useSteam)
            {
                audio.PlayOneShot(interfaceSounds[0], audio.volume);
                openedWorkshop = true;
                OpenWorkshop();
            }

            if (GUI.Button(workshopTextRect, Language.downloadSubscribed, "Header") && Global.useSteam && Steamworks.SteamInterface != null)
            {
                // Started by name on their own objects, so that the dialog's Cancel stops them.
                Global.ReturnWorkshopScript().StartCoroutine("DownloadMaps");
                dialogScript.StartCoroutine("UpdateFilesWait");
            }
        }

        // News
        if (showNews)
        {
            GUILayout.BeginArea(newsRect, skin.box);
            newsScrollPos = GUILayout.BeginScrollView(newsScrollPos, false, true);
            GUILayout.Label(Global.newsText, "ScrollText");
            GUILayout.EndScrollView();
            GUILayout.EndArea();
        }

        // Version
        GUI.contentColor = versionColor;
        GUILayout.BeginArea(headerRect, skin.box);
        GUILayout.BeginHorizontal();
        GUILayout.Label(Language.version + ": " + Global.currentGameVersion, skin.customStyles[1]);
        GUILayout.FlexibleSpace();

        // Date
        GUI.contentColor = headerColor;
        GUILayout.Label(nowDateStr + " @ " + nowTimeStr, skin.customStyles[1]);
        GUILayout.FlexibleSpace();

        // Community News
        showNews = GUILayout.Toggle(showNews, Language.news, skin.customStyles[1]);
        GUILayout.EndHorizontal();
        GUILayout.EndArea();

        // Ping Icon
        GUI.DrawTexture(new Rect(Screen.width - 30, Screen.height - 30, 20, 20), pingIcons[pingSelection]);

        // Tooltip and Respawn Time
        if (!Level.spawning) GUI.Label(tipRect, Global.tooltip, skin.box);
        else if (!Level.gameEnded) GUI.Label(tipRect, Language.nextWave + " " + Level.respawnTimeString, skin.box);
    }

    // Ping
    public virtual IEnumerator ParsePing()
    {
        float ping = 0;
        while(true)
        {
            // A client's only connection is the server, so its average ping is the round trip
            // shown; on a server ping stays at its last value. Each 500 ms step moves one icon up,
            // e.g. 750 ms floors to 1 and 1600 ms clamps to 2.
            if (Network.isClient) ping = float.Parse(Network.GetAveragePing(Network.connections[0]).ToString());

            // Ping Display
            pingSelection = Mathf.Clamp(Mathf.FloorToInt(ping / 500), 0, 2);

            yield return new WaitForSeconds (1f);
        }
    }

    /// <summary>
    /// Dispatch is first by which array (by reference) the button belongs to, then by its label. A
    /// null array falls to the last branch, where myMenuString names a starting list; Back buttons
    /// recurse with (null, firstMenu) to reach it.
    /// </summary>
    public virtual void ChangeMenu(String[] myMenuCurrent, String myMenuString)
    {
        if (myMenuCurrent == mainMenu)
        {
            // Main Menu
            if (myMenuString == Language.joinGame)
                LoadMenu(joinMenu, typeof (ScreenJoin));
            else if (myMenuString == Language.hostGame)
                LoadMenu(hostMenu, typeof (ScreenHost));
            else if (myMenuString == Language.character)
                Dialog(22);
            else if (myMenuString == Language.options)
                LoadMenu(optionsMenu, typeof (ScreenOptions));
            else if (myMenuString == Language.editor)
                Dialog(20);
            else if (myMenuString == Language.guide)
                Dialog(5);
            else if (myMenuString == Language.reportBug)
                Dialog(32);
            else if (myMenuString == Language.credits)
                LoadMenu(creditsMenu, typeof (ScreenCredits));
            else if (myMenuString == Language.quit)
                Dialog(3);
            else
                Debug.Log (myMenuString + " button has no function.");
        }
        else if (myMenuCurrent == hostMenu)
        {
            // Host Menu
            if (myMenuString == Language.launch)
            {
                // Launching with an empty map cycle opens a different dialog than with maps
                // queued.
                if (Global.mapCycle.Length > 0) Dialog(2);
                else Dialog(21);
            }
            else if (myMenuString == Language.defaults)
                Dialog(1);
            else if (myMenuString == Language.back)
                ChangeMenu(null, firstMenu);
            else
                Debug.Log (myMenuString + " button has no function.");
        }
        else if (myMenuCurrent == joinMenu)
        {
            // Server List Menu
            if (myMenuString == Language.join)
            {
                // Nothing happens until a server has been chosen in the list; the chosen host's
                // version is stored so a mismatch dialog can show it.
                if (Global.chosenHost != null)
                {
                    Global.lastServerVersion = Global.chosenHost.version;
                    if (Global.lastServerVersion == Global.currentGameVersion) Dialog(11);
                    else Dialog(26);
                }
            }
            else if (myMenuString == Language.refresh)
                gameObject.GetComponent<ScreenJoin>().FindGames();
            else if (myMenuString == Language.stop)
                MasterServer.ClearHostList();
            else if (myMenuString == Language.direct)
                Dialog(12);
            else if (myMenuString == Language.back)
                ChangeMenu(null, firstMenu);
            else
                Debug.Log (myMenuString + " button has no function.");
        }
        else if (myMenuCurrent == inGameMenu)
        {
            // In-Game Menu
            if (myMenuString == Language.player)
                LoadMenu(playerMenu, typeof (ScreenPlayer));
            else if (myMenuString == Language.options)
                LoadMenu(optionsMenu, typeof (ScreenOptions));
            else if (myMenuString == Language.share)
            {
                if (!Network.isServer) LoadMenu(shareMenuClient, typeof (ScreenShare));
                else LoadMenu(shareMenuServer, typeof (ScreenShare));
            }
            else if (myMenuString == Language.guide)
                Dialog(5);
            else if (myMenuString == Language.reportBug)
                Dialog(32);
            else if (myMenuString == Language.spectate)
                CreateSpectator();
            else if (myMenuString == Language.leaveGame)
                Dialog(7);
            else
                Debug.Log (myMenuString + " button has no function.");
        }
        else if (myMenuCurrent == optionsMenu)
        {
            // Options Menu
            if (myMenuString == Language.defaults)
                Dialog(0);
            else if (myMenuString == Language.back)
            {
                // Leaving Options applies and re-reads settings before returning to the first
                // menu.
                Global.ApplySettings();
                Global.InitializePlayerSettings();
                ChangeMenu(null, firstMenu);
            }
            else
                Debug.Log (myMenuString + " button has no function.");
        }
        else if (myMenuCurrent == creditsMenu)
        {
            // Credits Menu
            if (myMenuString == Language.back)
                ChangeMenu(null, firstMenu);
            else
                Debug.Log (myMenuString + " button has no function.");
        }
        else if (myMenuCurrent == playerMenu)
        {
            // Player Menu
            if (myMenuString == Language.spawn)
            {
                // Spawning returns to the in-game list whether or not CreatePlayer accepted the
                // request.
                CreatePlayer();
                LoadMenu(inGameMenu, typeof (ScreenInGame));
            }
            else if (myMenuString == Language.back)
                ChangeMenu(null, firstMenu);
            else
                Debug.Log (myMenuString + " button has no function.");
        }
        else if (myMenuCurrent == shareMenuClient)
        {
            // Share Menu
            if (myMenuString == Language.saveMap)
            {
                // A client saves the map and also gets a confirmation dialog; the server-only
                // branch below saves without one.
                Global.ReturnLevelScript().SaveMap();
                Dialog(4);
            }
            else if (myMenuString == Language.back)
                ChangeMenu(null, firstMenu);
            else
                Debug.Log (myMenuString + " button has no function.");
        }
        else if (myMenuCurrent == shareMenuServer)
        {
            // Server Only Share Menu
            if (myMenuString == Language.saveMap)
                Global.ReturnLevelScript().SaveMap();
            else if (myMenuString == Language.back)
                ChangeMenu(null, firstMenu);
            else
                Debug.Log (myMenuString + " button has no function.");
        }
        else
        {
            // Navigate Back To Starting Menu
            switch (myMenuString)
            {
                // These strings match the values OnLevelWasLoaded stores in firstMenu; a null or
                // unknown name, as ToggleMenu passes when closing, loads the main list.
                case "Main Menu":
                    LoadMenu(mainMenu, null);
                    break;
                case "In-Game Menu":
                    LoadMenu(inGameMenu, typeof (ScreenInGame));
                    break;
                case "Player Menu":
                    LoadMenu(playerMenu, null);
                    break;
                default:
                    LoadMenu(mainMenu, null);
                    break;
            }
        }
    }

    /// <summary>
    /// Enables only the screen script whose exact runtime type equals myScreenType and disables the
    /// rest, so a null type closes every screen.
    /// </summary>
    public virtual void LoadMenu(String[] myMenuLoad, Type myScreenType)
    {
        // News is hidden on every menu change so it never covers a new screen.
        showNews = false;
        // Headless instances change nothing, so menuCurrent and the screens stay as they were.
        if (!Global.headless)
        {
            // Resize Menu
            menuCurrent = myMenuLoad;

            // Close All Screens, Then Open Necessary Screen
            foreach (MonoBehaviour script in screenScripts)
                script.enabled = (script.GetType() == myScreenType);
        }
    }

    public virtual void Dialog(int dialogNum)
    {
        dialogScript.OpenDialogBox(dialogNum);
    }

    public virtual void OpenWorkshop()
    {
        Global.OpenURL(Global.workshopURL);
    }

    /// <summary>
    /// Uses enabled as the open/closed state: closing needs no dialog open, while opening always
    /// proceeds.
    /// </summary>
    public virtual void ToggleMenu()
    {
        // Fetched once before the branches; it may be null, and then only menu state changes.
        GameObject myPlayer = Global.ReturnMyPlayer();
        Global.tooltip = "";
        Global.InitializePlayerSettings();

        // With no display, only the menu key handler is switched off and chat left on.
        if (!Global.headless)
            if (this.enabled) // Turn Menu Off.
            {
                // While a dialog is open the close request is ignored, keeping the menu and dialog
                // together.
                if (!dialogScript.enabled)
                {
                    audio.PlayOneShot(interfaceSounds[3], audio.volume);
                    Global.ApplySettings();
                    // A null name loads the main list, but the component is disabled straight
                    // after, so OnGUI stops drawing it.
                    ChangeMenu(null, null);
                    Screen.lockCursor = true;
                    chatScript.enabled = true;

                    if (myPlayer)
                    {
                        if (myPlayer.GetComponent(typeof(Player)))
                        {
                            ((Player)myPlayer.GetComponent(typeof(Player))).EnableInput();
                            if (!((Player)myPlayer.GetComponent(typeof(Player))).dead) ((Player)myPlayer.GetComponent(typeof(Player))).showHud = true;
                        }
                        else if (myPlayer.GetComponent(typeof(Spectator))) ((Spectator)myPlayer.GetComponent(typeof(Spectator))).EnableInput();
                    }

                    // Disabling last lets the steps above still run their menu and player calls
                    // first.
                    this.enabled = false;
                }
            }
            else // Turn Menu On.
            {
                // Settings are read from storage and applied each time the menu opens, so the
                // options screen starts from saved values.
                audio.PlayOneShot(interfaceSounds[2], audio.volume);
                Global.ReadSettings();
                Global.ApplySettings();

                // Enabled first: OnEnable makes the menu arrays that ChangeMenu compares against.
                this.enabled = true;
                ChangeMenu(null, firstMenu);
                Screen.lockCursor = false;
                chatScript.enabled = false;

                if (myPlayer)
                {
                    if (myPlayer.GetComponent(typeof(Player)))
                    {
                        ((Player)myPlayer.GetComponent(typeof(Player))).DisableInput();
                        if (!((Player)myPlayer.GetComponent(typeof(Player))).dead) ((Player)myPlayer.GetComponent(typeof(Player))).showHud = false;
                    }
                    else if (myPlayer.GetComponent(typeof(Spectator))) ((Spectator)myPlayer.GetComponent(typeof(Spectator))).DisableInput();
                }
            }
        else
        {
            // Disable Menu Controls
            ((MenuControl)GetComponent(typeof (MenuControl))).enabled = false;
            // Chat stays on for a headless instance.
            chatScript.enabled = true;
        }
    }

    // Site News
    public virtual IEnumerator NewsCheck()
    {
        // Runs once per session; checkedNews is set only after a successful download, so a failed
        // attempt is retried the next time the main menu is enabled.
        if (!checkedNews)
        {
            WWW newsSite = new WWW("http://www.news-host.example/gamedata/cultofthewind/news.txt");
            yield return newsSite;
            if (newsSite.isDone)
            {
                // On error the text becomes the localized error message and showNews stays
                // unchanged.
                if (newsSite.error == null)
                {
                    Global.newsText = "";
                    // Each line is trimmed and rejoined with a newline, which also drops a
                    // carriage return left before each split.
                    String[] newsLines = newsSite.text.Split('\n');

                    showNews = true;

                    for(int i = 0; i < newsLines.Length; i++)
                        Global.newsText += newsLines[i].Trim() + '\n';

                    checkedNews = true;
                }
                else Global.newsText = Language.newsError;
            }
        }
    }

    /// <summary>
    /// Turns the code left by a kick, rejection or ban into its dialog: 1 and 2 come from Kick, 3
    /// from RejectBanned, 4 from RejectVersion, 5 from RejectName. Zero or any unlisted value opens
    /// nothing.
    /// </summary>
    public virtual void MessageCheck()
    {
        switch (Global.kicked)
        {
            case 0:

                break;
            case 1:
                Dialog(23);
                break;
            case 2:
                Dialog(13);
                break;
            case 3:
                Dialog(17);
                break;
            case 4:
                Dialog(26);
                break;
            case 5:
                Dialog(29);
                break;
            case 6:
                Dialog(15);
                break;
            case 7:
                Dialog(16);
                break;
            case 8:
                Dialog(17);
                break;
            case 9:
                Dialog(18);
                break;
            case 10:
                Dialog(14);
                break;
        }
        // Shown once: the dialogs' own buttons do not all clear it.
        Global.kicked = 0;
    }

    /// <summary>
    /// Rebuilds the fixed overlay rectangles once a second, so a window resize is picked up within
    /// a second.
    /// </summary>
    public virtual IEnumerator SlowLoop()
    {
        while(true)
        {
            // The text button below sits 15 pixels under the workshop image, whatever the image
            // size.
            workshopRect = new Rect(8, 10, workshopButton.width, workshopButton.height);
            workshopTextRect = new Rect(0, workshopButton.height + 15, workshopButton.width, 20);
            headerRect = new Rect(170, 10, Screen.width - 180, 20);
            newsRect = new Rect(Screen.width - 350, 40, 340, 400);
            tipRect = new Rect(170, Screen.height - 30, Screen.width - 210, 20);
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Runs every frame because menuCurrent can change on any click.
    /// </summary>
    public virtual IEnumerator FastLoop()
    {
        while(true)
        {
            // 34 pixels per button; the eight-entry main menu gives 272, so its area starts 282
            // pixels above the bottom edge.
            menuHeight = (34 * menuCurrent.Length);
            menuRect = new Rect(5, Screen.height - menuHeight - 10, Screen.width, menuHeight);
            yield return null;
        }
    }

    /// <summary>
    /// Graphics.DrawMesh draws for one frame only, so the title is submitted again every frame
    /// until the coroutine is stopped.
    /// </summary>
    public virtual IEnumerator DrawTitle()
    {
        // Nothing is drawn without a display; the coroutine simply ends.
        if (Global.headless || Global.isDedicatedServer) yield break;

        Transform cam = Camera.main.transform;
        Vector3 titlePos = new Vector3(0, 0, 0);
        Vector3 titleRot = new Vector3(0, 0f, 0);
        while (true)
        {
            // Centred horizontally in the space right of the 160-pixel panel, three quarters up
            // the screen and 4 units in front of the camera; copying the camera's angles keeps the
            // mesh facing it.
            titlePos = cam.camera.ScreenToWorldPoint(new Vector3((Screen.width + 160) * 0.5f, Screen.height * 0.75f, 4));
            titleRot = new Vector3(cam.eulerAngles.x, cam.eulerAngles.y, cam.eulerAngles.z);

            // Bobs by up to 0.05 units, one full cycle about every 12.6 seconds (2π / 0.5).
            titlePos.y -= Mathf.Sin(Time.time * 0.5f) * 0.05f;
            Graphics.DrawMesh(titleMesh, titlePos, Quaternion.Euler(titleRot), titleMat, 0, Camera.main);
            yield return null;
        }
    }

    /// <summary>
    /// Refreshes the header clock strings four times a second from local system time.
    /// </summary>
    public virtual IEnumerator SetTimeDate()
    {
        while(true)
        {
            now = System.DateTime.Now;
            nowDateStr = now.ToLongDateString();
            nowTimeStr = now.ToLongTimeString();

            // Wait Quarter Second To Set Strings.
            yield return new WaitForSeconds(0.25f);
        }
    }

    /// <summary>
    /// Outside a spawn wave, a request is sent only if at least buttonSpamLimit seconds passed
    /// since the last one; with a limit of 1, requests at 10.0 and 10.5 send only the first. During
    /// a wave an error sound plays instead.
    /// </summary>
    public virtual void CreatePlayer()
    {
        if (!Level.spawning)
        {
            if (!(Time.time - lastSpawnRequestTime < Global.buttonSpamLimit))
            {
                lastSpawnRequestTime = Time.time;

                audio.PlayOneShot(interfaceSounds[8]);
                Global.ReturnLevelScript().StartSpawnPlayer();
            }
        }
        else audio.PlayOneShot(interfaceSounds[9]);

        // Runs even when the request was throttled or refused.
        Global.SetActiveCharacter();
    }

    /// <summary>
    /// Same throttle and wave rule as CreatePlayer, but a throttled request is silent.
    /// </summary>
    public virtual void CreateSpectator()
    {
        if (!Level.spawning)
        {
            if (Time.time - lastSpawnRequestTime < Global.buttonSpamLimit) return;
            lastSpawnRequestTime = Time.time;
            Global.ReturnLevelScript().StartSpawnSpectator();
        }
        else audio.PlayOneShot(interfaceSounds[9]);
    }

    /// <summary>
    /// Opens the menu if it is closed, fills the in-game screen with the round results, then shows
    /// the in-game list with that screen enabled.
    /// </summary>
    public virtual void EndGameScreen(int endType, int alliesTotal, int axisTotal,
        int alliesScore, int axisScore, string topFlyer, int topFlyerTeam)
    {
        // ToggleMenu sets firstMenu's list, which the following LoadMenu then replaces.
        if (!this.enabled) ToggleMenu();
        ((ScreenInGame)GetComponent(typeof (ScreenInGame))).FormatScreen(
            endType, alliesTotal, axisTotal,
            alliesScore, axisScore, topFlyer, topFlyerTeam);
        LoadMenu(inGameMenu, typeof (ScreenInGame));
    }

    [RPC]
    public virtual void KickByName(string name)
    {
        // Every receiver compares the name with its own, so only the named player leaves.
        if (PlayerInfo.playerName == name) Kick(false);
    }

    [RPC]
    public virtual void Kick(bool friendly)
    {
        if (friendly) Global.kicked = 1;
        else Global.kicked = 2;

        // Kick code 1 or 2 is kept in Global.kicked so MessageCheck can show the matching dialog
        // after the quit.
        Global.QuitGame(false);
    }

    [RPC]
    public virtual void SendBanInfo(string name, NetworkMessageInfo info)
    {
        // Only the server's ban counts: it is the one connection a client has.
        if (PlayerInfo.playerName == name && (Network.isServer || info.sender == Network.connections[0]))
        {
            // The server cannot ban itself; a client answers with its own external IP and then
            // disconnects.
            if (!Network.isServer)
            {
                networkView.RPC("RecieveBanInfo", RPCMode.Server, name, Network.player.externalIP);
                Kick(false);
            }
            else chatScript.SendChat(Language.cantBanSelf);
        }
    }

    [RPC]
    public virtual void RecieveBanInfo(string name, string ip, NetworkMessageInfo info)
    {
        // Only the named player's own answer bans it.
        if (Network.isServer && System.Array.IndexOf(Global.players, name) == Global.StringToInt(info.sender.ToString()) + 1)
        {
            chatScript.SendChat(Language.banning + " " + name + " @ " + ip);
            Global.Ban(name, ip);
        }
    }

    [RPC]
    public virtual void VersionAndNameCheck(String version, String name, String ip, NetworkMessageInfo info)
    {
        // Checks run in order and each failure overwrites authKick, so a duplicate name beats a
        // ban and a ban beats a version mismatch; e.g. wrong version plus taken name gives 3 and
        // RejectName.
        if (Network.isServer)
        {
            // Zero means the connection passed every check and the name is registered for the
            // sender's number.
            int authKick = 0;

            // Verify The Game Versions Are Equal.
            if (version != Global.currentGameVersion) authKick = 1;

            // Check For Banned Ips.
            foreach (String bannedIp in Global.banned)
            {
                // Each banned entry is a space-separated record whose second field is compared
                // with the joining IP.
                String[] banFields = bannedIp.Split(' ');
                    if (banFields[1] == ip) authKick = 2;
            }

            // Check For Duplicate Names.
            foreach (String onePlayer in Global.players)
                if (name == onePlayer) authKick = 3;

            // Reject Connections that Fail The Check.
            if (authKick > 0)
            {
                // Each reject RPC goes only to the sender, which records its own kick code and
                // quits.
                if (authKick == 1) networkView.RPC("RejectVersion", info.sender, Global.currentGameVersion);
                else if (authKick == 2) networkView.RPC("RejectBanned", info.sender);
                else if (authKick == 3) networkView.RPC("RejectName", info.sender);
            }
            else Global.SetPlayer(Global.StringToInt(info.sender.ToString()), name);
        }
    }

    public virtual void PlayClick()
    {
        audio.PlayOneShot(interfaceSounds[6], audio.volume);
    }

    [RPC]
    public virtual void RejectBanned()
    {
        // Codes set by the three reject handlers are read by MessageCheck when the main menu is
        // enabled again.
        Global.kicked = 3;
        Global.QuitGame(false);
    }

    [RPC]
    public virtual void RejectVersion(String version)
    {
        Global.kicked = 4;
        // Stored so the version dialog can show the server's version.
        Global.lastServerVersion = version;
        Global.QuitGame(false);
    }

    [RPC]
    public virtual void RejectName()
    {
        Global.kicked = 5;
        Global.QuitGame(false);
    }
}
