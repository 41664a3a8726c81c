/*
 * Runs the in-game chat window: it shows the last six chat lines, lets the player type a message
 * or a slash command, and sends messages to all peers through the SendChat RPC. Pressing Return
 * toggles typing mode, and each outgoing message or received line reopens the window. The window
 * then hides itself five seconds later unless the player is typing. Commands goes from a parsed
 * first word to handlers that check Global.ServerRank: rank 1 allows kick, ban, pardon and killing
 * others, rank 2 allows server-wide actions. Without the needed rank, a handler only posts a local
 * refusal line.
 */
using UnityEngine;

[System.Serializable]
public class ChatBox : MonoBehaviour
{
    public GUISkin skin;
    
    //CHAT
    private string chatInput;
    private Rect chatInputRect;
    private string chatContent;
    private string displayedChatContent;
    private Rect chatContentRect;
    private bool chatting;
    
    //SERVER
    private Rect playerCountRect;
        
    private string[] teamColors;
        
    //CHAT
    private string lastInput;
    public bool showChat;
    
	public ChatBox()
	{
        chatInput = string.Empty;        
        // chatContent keeps the full history; displayedChatContent holds only the trailing lines
        // that are shown.
        chatContent = "<i>" + Language.welcome + "</i>" + "\n";
        displayedChatContent = "<i>" + Language.welcome + "</i>" + "\n";
        // Rich-text colour values indexed by team ID 0 to 2; other teams fall back to the default
        // colour.
        teamColors = new string[] { "ffffaaff", "aaaaffff", "ffaaaaff" };
        lastInput = string.Empty;
	}
	
	public virtual void Start()
	{
        InitializeChat();
        
        if (Global.isDedicatedServer)
            enabled = false;
	}
	
	public virtual void OnGUI()
	{
		GUI.skin = skin;
        
        Chat();
        
        if (Global.headless)
            GUI.Label(playerCountRect, Network.connections.Length + " / " + ServerInfo.maxPlayers);
	}
	
	public virtual void InitializeChat()
	{
        chatContentRect = new Rect(10, 10, 400, 150);
        chatInputRect = new Rect(10, 165, 400, 20);
        playerCountRect = new Rect(Screen.width - 100, 10, 90, 20);
	}

	public virtual void OpenChat()
	{
        if (!SettingsInfo.showIndicators)
            return;

        // Interface sound 7 plays on open and sound 1 on close; both come from the MainMenu
        // component on the same object.
        GetComponent<AudioSource>().PlayOneShot((GetComponent(typeof(MainMenu)) as MainMenu).interfaceSounds[7], GetComponent<AudioSource>().volume);
		// Cancelling first means each new message restarts the five-second timer instead of
		// stacking several closes.
		CancelInvoke("CloseChat");
		showChat = true;
        
        if (!Global.headless)
		    Invoke("CloseChat", 5.0f);
	}

	public virtual void CloseChat()
	{
		// While the player is typing, the scheduled close does nothing and the window stays up.
		if (chatting == false)
		{
            GetComponent<AudioSource>().PlayOneShot((GetComponent(typeof(MainMenu)) as MainMenu).interfaceSounds[1], GetComponent<AudioSource>().volume);
			showChat = false;
			chatting = false;
		}
	}

    [RPC]
	public virtual void SendChat(string chatString)
	{
		chatContent += "\n" + chatString;
		
		// Example: with eight lines in the history, only lines three to eight are displayed.
		string[] chats = chatContent.Split("\n"[0]);
		
		if (chats.Length >= 6)
            displayedChatContent = chats[chats.Length - 6] + "\n" + chats[chats.Length - 5] + "\n" + chats[chats.Length - 4] + "\n" + chats[chats.Length - 3] + "\n" + chats[chats.Length - 2] + "\n" + chats[chats.Length - 1];
		else
			displayedChatContent = chatContent;
        
        if (!showChat)
            OpenChat();
	}
	
	public virtual void Commands(string myChatInput)
	{
		// Only the first word after the command name becomes arg, so "kick some name" passes just
		// "some"; Say works from the full input instead.
		string[] splitInput = myChatInput.Split(" "[0]);
        string cmd = splitInput[0];
        string arg = string.Empty;
        
        if (splitInput.Length > 1)
            arg = splitInput[1];
        
        // Every command, including local ones such as help and play, is refused while
        // disconnected.
        if (Network.peerType != NetworkPeerType.Disconnected)
        {
            string CMD = cmd.ToLower();
            
            //SERVER COMMANDS
            if (CMD == "kick" || CMD == "boot")
                KickName(arg);
            else if (CMD == "kickall" || CMD == "bootall")
                KickAll();
            else if (CMD == "ban")
                BanName(arg);
            else if (CMD == "pardon" || CMD == "unban")
                PardonName(arg);
            else if (CMD == "ip")
                ShowIP(arg);
            else if (CMD == "kill")
                KillName(arg);
            
            else if (CMD == "map")
                ChangeMap(arg);
            else if (CMD == "nextmap" || CMD == "next")
                NextMap();
            else if (CMD == "maps" || CMD == "showmaps")
                ShowMaps();
            
            else if (CMD == "stopserver" || CMD == "stop" || CMD == "quit")
                StopServer();
            
            else if (CMD == "say" || CMD == "tell")
                Say(myChatInput);
            else if (CMD == "clear" || CMD == "cls")
                ClearChat();
            
            //CLIENT COMMANDS
            else if (CMD == "help")
                Global.OpenURL(Global.guideURL + "#commands");
            else if (CMD == "guide")
                Global.OpenURL(Global.guideURL);
			else if (CMD == "bug" || CMD == "bugreport" || CMD == "reportbug")
                Global.OpenURL(Global.bugURL);
            
            //LOCAL COMMANDS
            else if (CMD == "play" || CMD == "music" || CMD == "track")
                PlayMusic(arg);
            
            else
                SendChat("Command " + cmd.ToUpper() + " does not exist.");
        }
        else
            SendChat(Language.cantUseCommands);
	}

	public virtual void Chat()
	{
        // GUI layout is used only while the text field is active.
        useGUILayout = chatting;
        
        if (showChat)
            GUI.Label(chatContentRect, displayedChatContent, "ChatContent");
        
		if (chatting)
		{
            // Naming the field and focusing it every frame keeps keyboard input in the chat box
            // while typing.
            GUI.SetNextControlName("ChatInputField");
            
			chatInput = GUI.TextField(chatInputRect, chatInput, 128);
            GUI.FocusControl("ChatInputField");
		}
        
		Event e = Event.current;
        
        // Keys are handled on KeyUp, so one press is seen once.
        if (e.type == EventType.KeyUp)
        {
    		if (e.keyCode == KeyCode.Return)
    		{
                OpenChat();
              
                // Removing "<size" stops a typed rich-text size tag from taking effect in the
                // posted line.
                chatInput = chatInput.Replace("<size", string.Empty);
                string message = chatInput.Trim();
                
    			if (message.Length > 0)
    			{
    				// The leading slash is removed before dispatch, so "/map foo" reaches Commands
    				// as "map foo".
    				if (message.StartsWith("/"))
    					Commands(message.Remove(0,1));
    				else
    				{
                        if (Network.peerType != NetworkPeerType.Disconnected)
                        {
                            int teamID = Global.ReturnMyTeam();
                            string teamColor = "ffffffff";

                            if (teamID == 0 || teamID == 1 || teamID == 2)
                                teamColor = teamColors[teamID];
                            
        					string hostTag = string.Empty;
                            
                            if (Network.isServer)
                                hostTag = "<color=#ff00ffff> (Host)</color>";
                            
                            // The line goes to every peer, the sender included, through the
                            // SendChat RPC, so the sender sees it only once.
                            networkView.RPC("SendChat", RPCMode.All, "<color=#" + teamColor + ">" + PlayerInfo.playerName + hostTag + "</color>: " + chatInput);
                        }
        				else
        					SendChat(chatInput);
    				}
                    
    				// lastInput is only updated by a non-empty message; the Up arrow then restores
    				// it into the field.
    				lastInput = chatInput;
    			}
                
    			// The first Return, with an empty field, turns typing on; the next one sends and
    			// turns it off.
    			chatting = !chatting;
                chatInput = string.Empty;
    		}
            
            else if (e.keyCode == KeyCode.UpArrow)
        		if (chatting)
        			chatInput = lastInput;
        }
	}
    
    /////////////
	//SERVER COMMANDS
	/////////////
    
	public virtual void KickName(string name)
	{
        if (Global.ServerRank() >= 1)
        {
    		if (name != string.Empty)
    		{
    			// Kicking is done by name through the KickByName RPC on every peer; this method
    			// does not check whether the name exists.
    			networkView.RPC("KickByName", RPCMode.All, name);
    			SendChat(Language.kicking + " " + name);
    		}
    		else
    			SendChat(Language.specifyPlayer);
        }
        else
            SendChat(Language.cantKick);
	}
	
	public virtual void KickAll()
	{
        if (Global.ServerRank() >= 2)
        {
            // Unlike KickName, the Kick RPC takes no name and is passed true.
            networkView.RPC("Kick", RPCMode.All, true);
            SendChat(Language.kickingAll);
        }
        else
            SendChat(Language.cantKickAll);
	}

	public virtual void BanName(string name)
	{
        if (Global.ServerRank() >= 1)
        {
    		if (name != string.Empty)
    			networkView.RPC("SendBanInfo", RPCMode.All, name);
    		else
    			SendChat(Language.specifyPlayer);
        }
        else
            SendChat(Language.cantBan);
	}

	public virtual void PardonName(string name)
	{
        if (Global.ServerRank() >= 1)
        {
    		if (name != string.Empty)
    		{
    			Global.Pardon(name);
    			SendChat(Language.pardoning + " " + name);
    		}
    		else
    			SendChat(Language.specifyPlayer);
        }
        else
            SendChat(Language.cantPardon);
	}

	public virtual void ShowIP(string name)
	{
		if (Network.isServer)
			SendChat(Language.yourIP + " " + Network.player.externalIP + " : " + ServerInfo.port);
		else
			SendChat(Language.yourIP + " " + Network.player.externalIP);
	}

	public virtual void KillName(string name)
	{
        GameObject player = null;
        
        if (Global.ServerRank() >= 1)
        {
    		if (name != string.Empty)
    		{
                player = Global.ReturnPlayerByName(name);
                
                // The target must exist and carry a Player component; the hit of 9999 goes through
                // the server, by RPC from a client or by a direct call on the host.
                if (player && player.GetComponent(typeof(Player)) as Player)
                {
                    if (!Network.isServer)
                        player.networkView.RPC("RequestHit", RPCMode.Server, 9999, 0, NetworkViewID.unassigned);
                    else
                        (player.GetComponent(typeof(Player)) as Player).RequestHit(9999, 0, NetworkViewID.unassigned);

                    SendChat(Language.youKilled + " " + name);
                }
    			else
    				SendChat(Language.noSuchPlayer + " " + name);
    		}
    		else
            {
                // With no name, a rank 1 or higher user kills their own player.
                player = Global.ReturnMyPlayer();
                
                if (player && player.GetComponent(typeof(Player)) as Player)
                {
                    if (!Network.isServer)
                        player.networkView.RPC("RequestHit", RPCMode.Server, 9999, 0, NetworkViewID.unassigned);
                    else
                        (player.GetComponent(typeof(Player)) as Player).RequestHit(9999, 0, NetworkViewID.unassigned);
                        
                    SendChat(Language.killedYourself);
                }
    			else
    				SendChat(Language.youDontExist);
            }
        }
        else
        {
            // Without rank the name is ignored and the command always targets the caller's own
            // player through the server.
            player = Global.ReturnMyPlayer();
            
            if (player && player.GetComponent(typeof(Player)) as Player)
            {
                player.networkView.RPC("RequestHit", RPCMode.Server, 9999, 0, NetworkViewID.unassigned);
                SendChat(Language.killedYourself);
            }
			else
				SendChat(Language.youDontExist);
        }
	}

	public virtual void ChangeMap(string mapName)
	{
        if (Global.ServerRank() >= 2)
        {
    		if (mapName != string.Empty)
    		{
                // The map must exist as a .txt file under the Maps folder of Global.directoryRoot
                // before it is announced and queued in Global.mapToLoad.
                string destination = Global.directoryRoot + "Maps/" + mapName + ".txt";
                
                if (System.IO.File.Exists(destination))
                {
                    networkView.RPC("SendChat", RPCMode.All, Language.changingMapTo + " " + mapName);
        			Global.mapToLoad = mapName;
                    Level.GameOver(4);
                }
                else
        			SendChat(Language.mapNotFound + " " + mapName);
    		}
            else
    			SendChat(Language.specifyMap);
        }
        else
            SendChat(Language.cantChangeMap);
	}
	
	public virtual void NextMap()
	{
        if (Global.ServerRank() >= 2)
        {
            // The announced name is the entry that Global.Next picks from the map cycle after the
            // current map number.
            networkView.RPC("SendChat", RPCMode.All, Language.changingMapTo + " " + Global.mapCycle[Global.Next(Global.mapNumber, Global.mapCycle)]);
            Level.GameOver(5);
        }
        else
            SendChat(Language.cantChangeMap);
	}
	
	public virtual void ShowMaps()
	{
        SendChat(Global.FormatList(Global.GetMaps()));
	}

	public virtual void StopServer()
	{
        if (Global.ServerRank() >= 2)
        {
            networkView.RPC("SendChat", RPCMode.All, Language.shuttingDownServer);
            // KickAll checks rank 2 again and broadcasts the Kick RPC before the game quits.
            KickAll();
            Global.QuitGame(false);
        }
        else
            SendChat(Language.cantShutDownServer);
	}

	public virtual void Say(string message)
	{
        int space = message.IndexOf(' ');
        // Everything after the first space is the message: "say hello world" yields "hello world",
        // and "say" alone yields an empty string.
        message = space >= 0 ? message.Substring(space + 1) : string.Empty;
        
        if (Global.ServerRank() >= 2)
        {
            message = message.Trim();
            
            if (message != string.Empty)
                networkView.RPC("SendChat", RPCMode.All, "<color=#cc00ffff><b>" + message + "</b></color>");
            else
                SendChat(Language.specifyMessage);
        }
        else
            SendChat(Language.cantSay);
        
	}
    
    /////////////
	//LOCAL COMMANDS
	/////////////
    
    public virtual void PlayMusic(string track)
    {
        int number = -1;
        
        // The track must parse as an integer; with rank 2 it plays for everyone through the
        // PlayTrack RPC, otherwise only locally.
        if (Global.TryStringToInt(track))
        {
            number = Global.StringToInt(track);
            
            if (Global.ServerRank() >= 2)
            {
                networkView.RPC("SendChat", RPCMode.All, Language.serverPlayingTrack + " " + number);
                networkView.RPC("PlayTrack", RPCMode.All, number);
            }
            else
            {
                SendChat(Language.playingTrack + " " + number);
                
                PlayTrack(number);
            }
        }
        else
            SendChat(Language.specifyTrack + " 1-" + (Music.tracks.Length - 1));
    }

	//////////
	//GAME MESSAGES
	//////////
	
	public virtual void GameMessage(string message, int myTeam)
	{
        // Only the server posts game messages, which then reach all peers through the SendChat
        // RPC.
        if (Network.isServer)
        {
            string teamColor = "ffffffff";
            
            // An out-of-range team, such as -1, keeps the default colour and the message is
            // italicised.
            if (myTeam >= 0 && teamColors.Length > myTeam)
                teamColor = teamColors[myTeam];
            else
            {
                message = "<i>" + message + "</i>";
            }
            
            networkView.RPC("SendChat", RPCMode.All, "<color=#" + teamColor + ">" + message + "</color>"); 
        }
	}
    
    ///////////
    //CHAT
    ///////////

    public virtual void ClearChat()
    {
        // Both the history and the shown lines are emptied, so later messages start a fresh
        // six-line window.
        chatContent = string.Empty;
        displayedChatContent = string.Empty;
    }
	
    //////////
    //MUSIC
    //////////
	
	[RPC]
	public virtual void PlayTrack(int track)
	{
		Music.PlayTrack(track);
	}
}
