/*
 * Draws one modal dialog at a time over the menus and picks which one from the integer type.
 * MainMenu, ScreenHost, ScreenShare and ChatBox must be on the same object, because the buttons
 * reach them through GetComponent. OpenDialogBox sets type, blocks the other menus through
 * Global.menusEnabled and enables the component, so OnEnable runs and OnGUI starts drawing the
 * matching Conf method. Most buttons end in CloseDialogBox, which undoes all three. Some buttons
 * move type to a follow-up status box, such as launching (9), joining (8) or disconnecting (34),
 * and keep the dialog open. Key rebinding (19) splits work between PressKeyConf and the GetKeyLoop
 * coroutine, and UpdateFilesWait drives the workshop download box (37).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

[Serializable]
public  class DialogBox : MonoBehaviour
{
	/// <summary>
	/// OnGUI sets this as GUI.skin. Its box style backs the full-screen area and customStyles[4]
	/// frames the dialog, so the skin needs at least five custom styles.
	/// </summary>
	public GUISkin skin;

	/// <summary>
	/// OnGUI switches on this value. -1 means no box and is always set together with disabling the
	/// component in CloseDialogBox. A value with no case, such as 6, draws the generic error box
	/// from NoDialogBox.
	/// </summary>
	[HideInInspector]
	public  int type = -1;

	/// <summary>
	/// Holds Event.current only while PressKeyConf runs for the current GUI event.
	/// </summary>
	private  Event myEvent;

	/// <summary>
	/// The binding being edited while type is 19. PressKeyConf and GetKeyCode both write the
	/// captured KeyCode into its code field, so the caller must assign it before opening box 19.
	/// </summary>
	[HideInInspector]
	public  Key selectedKey;

	/// <summary>
	/// Names offered by CharacterSelectConf (box 25). The caller fills this before opening that
	/// box, and the clicked entry becomes Global.activeCharacter.
	/// </summary>
	[HideInInspector]
	public  string[]  characters;

	/// <summary>
	/// Scroll position kept between calls, since OnGUI rebuilds the whole layout on every event.
	/// </summary>
	private  Vector2 characterScroll;

	/// <summary>
	/// Language names listed by LanguageConf (box 35). The clicked entry is written to
	/// SettingsInfo.language.
	/// </summary>
	[HideInInspector]
	public  string[]  languages;

	private  Vector2 languageScroll;

	/// <summary>
	/// Text of box 37. UpdateFilesWait first sets it to the downloading message, then to the
	/// success or failure message.
	/// </summary>
	private  string updatingMessage = string.Empty;

	/// <summary>
	/// Set once UpdateFilesWait stops waiting. It hides the cancel button during the final 1.5 s
	/// pause, so cancel cannot stop a download that has already ended.
	/// </summary>
	private  bool updateFinished;

	/// <summary>
	/// GetKeyLoop resets this to None on each pass, and GetKeyCode sets it when a polled key goes
	/// down.
	/// </summary>
	private  KeyCode inputKey;

	/// <summary>
	/// Runs each time the component becomes enabled, which OpenDialogBox does. The sound plays
	/// through this object's AudioSource at that source's own volume.
	/// </summary>
	public virtual void OnEnable()
	{
		this.audio.PlayOneShot(((MainMenu)this.GetComponent(typeof(MainMenu))).interfaceSounds[4], this.audio.volume);

		// type must already be set when enabling happens. That is why OpenDialogBox assigns type
		// before setting enabled.
		if (type == 19) 
			StartCoroutine("GetKeyLoop");
		
		// Instances without a player close any box at once, which also sets Global.menusEnabled
		// back to true.
		if (Global.isDedicatedServer || Global.headless) 
			CloseDialogBox();
	}

	/// <summary>
	/// Any level load dismisses whatever box is open, including status boxes that have no button.
	/// </summary>
	public virtual void OnLevelWasLoaded()
	{
		this.CloseDialogBox();
	}

	/// <summary>
	/// DisconnectConf starts this by name through Invoke, two seconds after the host sends Kick to
	/// the other peers.
	/// </summary>
	public virtual void DelayedQuit()
	{
		Global.QuitGame(false);
	}

	/// <summary>
	/// Unity calls this for every GUI event while the component is enabled, so a Conf method can
	/// run several times per frame. Each Conf method must keep its Begin and End layout calls
	/// balanced and draw the same controls on the layout and repaint passes.
	/// </summary>
	public virtual void OnGUI()
	{
		// Lower depth draws on top, so -1 puts the box above GUI drawn at the default depth of 0.
		GUI.depth = -1;
		GUI.skin = this.skin;

		Rect screenRect = new Rect(0, 0, Screen.width, Screen.height);
		// A fixed 300 by 230 box near the middle of the screen. On a 1920 by 1080 screen it spans
		// x 810 to 1110 and y 435 to 665.
		Rect dialogRect = new Rect((Screen.width * 0.5f) - 150, (Screen.height * 0.5f) - 105, 300, 230);

		// The inner area is placed relative to the outer one. The outer area starts at (0, 0), so
		// dialogRect ends up in screen coordinates.
		GUILayout.BeginArea(screenRect, this.skin.box);
		GUILayout.BeginArea(dialogRect, this.skin.customStyles[4]);

		// Each case draws one box. A button inside a box may change type, and the new box is drawn
		// from the next GUI event on.
		switch (this.type) 
		{
			case 0:
				this.DefaultSettingsConf();
				break;
			case 1:
				this.DefaultServerConf();
				break;
			case 2:
				this.LaunchServerConf();
				break;
			case 3:
				this.QuitConf();
				break;
			case 4:
				this.SaveServerMapConf();
				break;
			case 5:
				this.OpenGuideConf();
				break;
			case 7:
				this.DisconnectConf();
				break;
			case 8:
				this.JoiningConf();
				break;
			case 9:
				this.LaunchingConf();
				break;
			case 10:
				this.PasswordConf();
				break;
			case 11:
				this.JoinServerConf();
				break;
			case 12:
				this.DirectConf();
				break;
			case 13:
				this.KickedConf();
				break;
			case 14:
				this.LostConnectionConf();
				break;
			case 15:
				this.WrongPasswordConf();
				break;
			case 16:
				this.ServerFullConf();
				break;
			case 17:
				this.BannedConf();
				break;
			case 18:
				this.CannotConnectConf();
				break;
			case 19:
				this.PressKeyConf();
				break;
			case 20:
				this.OpenEditorConf();
				break;
			case 21:
				this.MapCycleEmptyConf();
				break;
			case 22:
				this.OpenCharacterEditorConf();
				break;
			case 23:
				this.KickedNiceConf();
				break;
			case 24:
				this.TeamSelectConf();
				break;
			case 25:
				this.CharacterSelectConf();
				break;
			case 26:
				this.VersionMismatchConf();
				break;
			case 27:
				this.ShareLevelConf();
				break;
			case 28:
				this.LoadSharedLevelConf();
				break;
			case 29:
				this.NameConflictConf();
				break;
			case 30:
				this.CharacterNoneConf();
				break;
			case 31:
				this.ConnectionTestConf();
				break;
			case 32:
				this.BugReportConf();
				break;
			case 33:
				this.AlreadySharedConf();
				break;
			case 34:
				this.DisconnectingConf();
				break;
			case 35:
				this.LanguageConf();
				break;
			case 36:
				this.NoLanguageConf();
				break;
			case 37:
				this.UpdateSubscriptionsConf();
				break;
			default:
				this.NoDialogBox();
				break;
		}

		// Closes the inner dialog area first, then the full-screen area, matching the two
		// BeginArea calls.
		GUILayout.EndArea();
		GUILayout.EndArea();
	}

	/// <summary>
	/// Plays the click sound itself, so buttons that close the box do not call PlayClick. Buttons
	/// that only change type call PlayClick directly. GetKeyLoop is stopped by the same string name
	/// OnEnable used to start it.
	/// </summary>
	public virtual void CloseDialogBox()
	{
		this.PlayClick();
		this.type = -1;
		Global.menusEnabled = true;
		this.enabled = false;
		StopCoroutine("GetKeyLoop");
	}

	public virtual void PlayClick()
	{
		((MainMenu)this.GetComponent(typeof(MainMenu))).PlayClick();
	}

	/// <summary>
	/// Calling this while a box is already open swaps the box. In that case OnEnable does not run
	/// again, because the component is already enabled, so GetKeyLoop only starts if 19 is opened
	/// from the closed state.
	/// </summary>
	public virtual void OpenDialogBox( int myType) 
	{
		this.type = myType;
		Global.menusEnabled = false;
		this.enabled = true;
	}

	/// <summary>
	/// The fallback for any type without a case. Its only button closes the box.
	/// </summary>
	public virtual void NoDialogBox()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.dialogError);
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		if (GUILayout.Button(Language.ok)) this.CloseDialogBox();
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	/// <summary>
	/// Yes resets settings to defaults, applies them, reloads the options menu through
	/// MainMenu.LoadMenu, and only then closes.
	/// </summary>
	public virtual void DefaultSettingsConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.defaultSettings);
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();

		if (GUILayout.Button(Language.yes)) 
		{
			Global.SettingsDefaults();
			Global.ApplySettings();
			((MainMenu)this.GetComponent(typeof(MainMenu))).LoadMenu(((MainMenu)this.GetComponent(typeof(MainMenu))).optionsMenu, typeof(ScreenOptions));
			this.CloseDialogBox();
		}
		GUILayout.FlexibleSpace();
		if (GUILayout.Button(Language.no)) this.CloseDialogBox();

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	public virtual void DefaultServerConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.defaultServer);
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();

		// The server defaults are written with WriteServer before ScreenHost resets its strings
		// and parses them again.
		if (GUILayout.Button(Language.yes)) 
		{
			Global.ServerDefaults();
			Global.WriteServer();

			((ScreenHost)this.GetComponent(typeof(ScreenHost))).DefaultStrings();
			((ScreenHost)this.GetComponent(typeof(ScreenHost))).ParseStrings();

			this.CloseDialogBox();
		}

		GUILayout.FlexibleSpace();
		if (GUILayout.Button(Language.no)) this.CloseDialogBox();

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	/// <summary>
	/// Yes parses the host screen's fields before Global.LaunchServer starts. It then switches to
	/// box 9 instead of closing, so the menus stay blocked while launching.
	/// </summary>
	public virtual void LaunchServerConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.launchServer);
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();

		if (GUILayout.Button(Language.yes)) 
		{
			this.PlayClick();
			
			((ScreenHost)this.GetComponent(typeof(ScreenHost))).ParseStrings();			
			// The coroutine runs on this component. Disabling the component later through
			// CloseDialogBox does not stop it.
			StartCoroutine(Global.LaunchServer());
			
			this.type = 9;
		}

		GUILayout.FlexibleSpace();
		if (GUILayout.Button(Language.no)) this.CloseDialogBox();

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	public virtual void QuitConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.quitGame);
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();

		// Quit passes true here, while the cancel and disconnect paths call QuitGame with false.
		if (GUILayout.Button(Language.yes)) 
		{
			Global.QuitGame(true);
			this.CloseDialogBox();
		}

		GUILayout.FlexibleSpace();
		if (GUILayout.Button(Language.no)) this.CloseDialogBox();

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	/// <summary>
	/// There are three paths. A host with peers marks the game ended, kicks every other peer,
	/// schedules DelayedQuit for two seconds later and shows box 34. A host with no peers quits at
	/// once but still shows box 34. A client announces its departure in chat, quits and closes the
	/// box.
	/// </summary>
	public virtual void DisconnectConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.disconnect);
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();

		if (GUILayout.Button(Language.yes)) 
		{
			if (Network.isServer)
			{
				if (Network.connections.Length > 0)
				{
					Level.gameEnded = true;
					networkView.RPC("Kick", RPCMode.Others, true);

					Invoke("DelayedQuit", 2f);
				}
				else Global.QuitGame(false);

				this.type = 34;
			}
			else
			{
				ChatBox chat = (ChatBox)this.GetComponent(typeof(ChatBox));

				// RPCMode.All includes this client, so the leave message is also delivered locally
				// before QuitGame runs.
				chat.networkView.RPC("SendChat", RPCMode.All, "<i>" + PlayerInfo.playerName + " left the game." + "</i>");
				Global.QuitGame(false);

				this.CloseDialogBox();
			}
		}

		GUILayout.FlexibleSpace();
		if (GUILayout.Button(Language.no)) this.CloseDialogBox();

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	/// <summary>
	/// The status box after a join starts. Cancel calls QuitGame(false) and closes; no other button
	/// is offered.
	/// </summary>
	public virtual void JoiningConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.joining);
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();

		if (GUILayout.Button(Language.cancel)) 
		{
			Global.QuitGame(false);
			this.CloseDialogBox();
		}

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	/// <summary>
	/// The status box after LaunchServerConf. Cancel behaves the same way as in JoiningConf.
	/// </summary>
	public virtual void LaunchingConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.launching);
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();

		if (GUILayout.Button(Language.cancel)) 
		{
			Global.QuitGame(false);
			this.CloseDialogBox();
		}

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	public virtual void PasswordConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.enterPassword);

		// TextField returns the edited string on every event, so Global.sentPassword always holds
		// what is currently typed. The text is shown in plain form.
		Global.sentPassword = GUILayout.TextField(Global.sentPassword, "TextFieldLight");

		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();

		if (GUILayout.Button(Language.ok)) 
		{
			this.PlayClick();
			
			// OK starts the join with the typed password and switches to the joining box.
			StartCoroutine(Global.JoinServer());
			
			this.type = 8;
		}

		GUILayout.FlexibleSpace();
		if (GUILayout.Button(Language.cancel)) this.CloseDialogBox();

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	/// <summary>
	/// Requires Global.chosenHost to be set, because its hostName and hasPassword are read on every
	/// draw.
	/// </summary>
	public virtual void JoinServerConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.joinThisGame);
		GUILayout.Label(Global.chosenHost.hostName);
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();

		if (GUILayout.Button(Language.yes)) 
		{
			this.PlayClick();

			// A host with a password is routed to box 10, where OK starts the join. Any other host
			// is joined straight away in list mode.
			if (Global.chosenHost.hasPassword) 
			{
				this.type = 10;
			}
			else 
			{
				Global.directConnect = false;

				StartCoroutine(Global.JoinServer());

				this.type = 8;
			}
		}

		GUILayout.FlexibleSpace();
		if (GUILayout.Button(Language.no)) this.CloseDialogBox();

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	public virtual void DirectConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.ipAddress);

		Global.directIP = GUILayout.TextField(Global.directIP, "TextFieldLight");

		GUILayout.Label(Language.port);

		// The port is rebuilt from directPort.ToString() on every event, so the field always shows
		// the value Global.StringToInt produced, not the raw text that was typed.
		Global.directPort = Global.StringToInt(GUILayout.TextField(Global.directPort.ToString(), "TextFieldLight"));

		GUILayout.Label(Language.password);

		Global.directPassword = GUILayout.TextField(Global.directPassword, "TextFieldLight");

		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();

		if (GUILayout.Button(Language.join)) 
		{
			this.PlayClick();

			// Direct mode is set before JoinServer starts. JoinServerConf clears it on its path.
			Global.directConnect = true;
			StartCoroutine(Global.JoinServer());

			this.type = 8;
		}

		GUILayout.FlexibleSpace();
		if (GUILayout.Button(Language.cancel)) this.CloseDialogBox();

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	public virtual void KickedConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.kicked);
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();

		if (GUILayout.Button(Language.ok)) 
		{
			// Clears Global.kicked on acknowledgement. KickedNiceConf does the same.
			Global.kicked = 0;
			this.CloseDialogBox();
		}

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	public virtual void LostConnectionConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.connectionLost);
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();

		if (GUILayout.Button(Language.ok)) 
		{
			this.CloseDialogBox();
		}

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	public virtual void WrongPasswordConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.wrongPassword);
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();

		if (GUILayout.Button(Language.ok)) 
		{
			this.CloseDialogBox();
		}

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	public virtual void ServerFullConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.serverFull);
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();

		if (GUILayout.Button(Language.ok)) 
		{
			this.CloseDialogBox();
		}

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	public virtual void BannedConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.youAreBanned);
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();

		if (GUILayout.Button(Language.ok)) 
		{
			this.CloseDialogBox();
		}

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	public virtual void CannotConnectConf()
	{
		GUILayout.BeginVertical();

		if (!Global.directConnect && Global.chosenHost != null)
			GUILayout.Label(Language.cantConnect);
		else
			GUILayout.Label(Language.cantConnect);
		
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();

		// If the failure left the game outside the main menu scene, OK loads that scene before
		// closing.
		if (GUILayout.Button(Language.ok)) 
		{
			if (Application.loadedLevelName != "mainmenu") Global.LoadLevel("mainmenu"); 
			this.CloseDialogBox();
		}

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	/// <summary>
	/// Any KeyDown GUI event becomes the new binding. GetKeyLoop separately polls both Shift keys
	/// and mouse buttons 0 to 5 through Input.
	/// </summary>
	public virtual void PressKeyConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.pressKey);
		GUILayout.Label(this.selectedKey.name.ToUpper());
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();

		this.myEvent = Event.current;

		if (this.myEvent.type == EventType.KeyDown)
		{
			this.selectedKey.code = this.myEvent.keyCode;
			this.CloseDialogBox();
		}
	}

	/// <summary>
	/// Yes calls Global.OpenEditor without closing. The box stays until something else closes it,
	/// such as OnLevelWasLoaded on a level load.
	/// </summary>
	public virtual void OpenEditorConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.openEditor);
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();

		if (GUILayout.Button(Language.yes)) 
		{
			this.PlayClick();
			Global.OpenEditor();
		}

		GUILayout.FlexibleSpace();
		if (GUILayout.Button(Language.no)) this.CloseDialogBox();

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	public virtual void MapCycleEmptyConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.noMapsSelected);
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();

		if (GUILayout.Button(Language.ok)) this.CloseDialogBox();

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	/// <summary>
	/// Works like OpenEditorConf: Yes leaves the box open after calling Global.OpenCharacterEditor.
	/// </summary>
	public virtual void OpenCharacterEditorConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.openCharacter);
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();

		if (GUILayout.Button(Language.yes)) 
		{
			this.PlayClick();
			Global.OpenCharacterEditor();
		}

		GUILayout.FlexibleSpace();
		if (GUILayout.Button(Language.no)) this.CloseDialogBox();

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	public virtual void KickedNiceConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.disconnected);
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();

		if (GUILayout.Button(Language.ok)) 
		{
			Global.kicked = 0; 
			this.CloseDialogBox();
		}

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	public virtual void TeamSelectConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.chooseTeam);
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();

		// The allies button stores team 1 and the axis button stores team 2 in Global.desiredTeam.
		if (GUILayout.Button(Language.alliesName)) 
		{
			Global.desiredTeam = 1; 
			this.CloseDialogBox();
		}

		GUILayout.FlexibleSpace();
		if (GUILayout.Button(Language.axisName)) 
		{ 
			Global.desiredTeam = 2; 
			this.CloseDialogBox();
		}

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	public virtual void CharacterSelectConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.chooseCharacter);

		characterScroll = GUILayout.BeginScrollView(characterScroll, false, true);

		// Every name gets a button. Clicking one sets Global.activeCharacter, calls
		// SetActiveCharacter and closes the box.
		for (int i = 0; i < characters.Length; i++)
		{
			if (GUILayout.Button(characters[i])) 
			{
				Global.activeCharacter = characters[i];
				Global.SetActiveCharacter(); 

				this.CloseDialogBox();
			}
		}

		GUILayout.EndScrollView();
		GUILayout.EndVertical();
	}

	public virtual void VersionMismatchConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.versionMismatch);
		// Shows both version values so the player can compare them.
		GUILayout.Label(Language.yourVersion + " " + Global.currentGameVersion);
		GUILayout.Label(Language.serverVersion + " " + Global.lastServerVersion);
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();

		if (GUILayout.Button(Language.ok)) this.CloseDialogBox();

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	public virtual void SaveServerMapConf()
	{
		GUILayout.BeginVertical();
		// Only a client saves the server's map, and a client's current map is its autosave copy of it.
		GUILayout.Label(Language.savedMap + " " + Global.FormatMapName(Level.serverMapName));
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();

		if (GUILayout.Button(Language.ok)) this.CloseDialogBox();

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	public virtual void OpenGuideConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.openGuide);
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();

		if (GUILayout.Button(Language.yes)) 
		{
			// Opens Global.guideURL, then closes. BugReportConf does the same with Global.bugURL.
			Global.OpenURL(Global.guideURL);
			this.CloseDialogBox();
		}

		GUILayout.FlexibleSpace();
		if (GUILayout.Button(Language.no)) this.CloseDialogBox();

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	public virtual void ShareLevelConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.shareMap);
		// Shows the map name ScreenShare currently holds. Yes passes control to ScreenShare.Share.
		GUILayout.Label(((ScreenShare)this.GetComponent(typeof(ScreenShare))).mapToShare);
		GUILayout.FlexibleSpace();

		GUILayout.BeginHorizontal();

		if (GUILayout.Button(Language.yes)) 
		{
			((ScreenShare)this.GetComponent(typeof(ScreenShare))).Share();
			this.CloseDialogBox(); 
		}

		GUILayout.FlexibleSpace();

		if (GUILayout.Button(Language.no)) this.CloseDialogBox();

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	public virtual void LoadSharedLevelConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.loadMap);
		// Shows the map as "name (size)", then the name of the sharing player, all read from
		// ScreenShare fields.
		GUILayout.Label(((ScreenShare)this.GetComponent(typeof(ScreenShare))).sharedMapName + " (" + ((ScreenShare)this.GetComponent(typeof(ScreenShare))).sharedMapSize + ")");
		GUILayout.Label(((ScreenShare)this.GetComponent(typeof(ScreenShare))).sharedMapPlayerName);
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();

		if (GUILayout.Button(Language.yes)) 
		{
			// The load runs as a coroutine on this component. It keeps running after
			// CloseDialogBox disables the component.
			StartCoroutine(((ScreenShare)this.GetComponent(typeof(ScreenShare))).LoadSharedLevel());
			this.CloseDialogBox();
		}

		GUILayout.FlexibleSpace();

		if (GUILayout.Button(Language.no)) this.CloseDialogBox();

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	public virtual void NameConflictConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.nameInUse);
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();

		if (GUILayout.Button(Language.ok)) 
		{
			this.CloseDialogBox();
		}

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	public virtual void CharacterNoneConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.noCharacters);
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();

		if (GUILayout.Button(Language.ok)) 
		{
			this.CloseDialogBox();
		}

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	/// <summary>
	/// Offers no button. The box stays until CloseDialogBox is called from elsewhere or a level
	/// loads.
	/// </summary>
	public virtual void ConnectionTestConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.connectionTest);
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	public virtual void BugReportConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.openBugReport);
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();

		if (GUILayout.Button(Language.yes)) 
		{
			Global.OpenURL(Global.bugURL);
			this.CloseDialogBox();
		}

		GUILayout.FlexibleSpace();
		if (GUILayout.Button(Language.no)) this.CloseDialogBox();

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	public virtual void AlreadySharedConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.alreadySharedMaps);
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();

		if (GUILayout.Button(Language.ok)) this.CloseDialogBox();

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	/// <summary>
	/// OK only closes the box. Nothing here cancels the DelayedQuit already scheduled by
	/// DisconnectConf.
	/// </summary>
	public virtual void DisconnectingConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.disconnecting);
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();

		if (GUILayout.Button(Language.ok)) this.CloseDialogBox();

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	public virtual void LanguageConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.selectLanguage);

		languageScroll = GUILayout.BeginScrollView(languageScroll, false, true);

		// Picking a language saves it, applies the settings and reloads the options menu before
		// closing, in that order.
		for (int i = 0; i < languages.Length; i++)
		{
			if (GUILayout.Button(languages[i])) 
			{
				SettingsInfo.language = languages[i];
				Global.ApplySettings();

				MainMenu MM = (MainMenu)this.GetComponent(typeof(MainMenu));
				MM.LoadMenu(MM.optionsMenu, typeof(ScreenOptions));

				this.CloseDialogBox();
			}
		}

		GUILayout.EndScrollView();
		GUILayout.EndVertical();
	}

	public virtual void NoLanguageConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(Language.noLanguages);
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();

		if (GUILayout.Button(Language.ok)) this.CloseDialogBox();

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	public virtual void UpdateSubscriptionsConf()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(this.updatingMessage);
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();

		// Cancel appears only while waiting. It stops the wait, asks the workshop script to cancel
		// the map downloads and closes the box.
		if (!this.updateFinished && GUILayout.Button(Language.cancel)) 
		{
			// The main menu starts UpdateFilesWait by name, so it stops here.
			StopCoroutine("UpdateFilesWait");
			Global.ReturnWorkshopScript().CancelDownloadMaps();
			CloseDialogBox();
		}

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	/// <summary>
	/// Opens box 37 and checks SteamWorkshop.downloadSubscribedSuccess before each one-second wait,
	/// for at most 60 waits. If the flag turns true after the fifth wait, the loop ends after about
	/// 5 s and shows success. If the flag is still false after 60 waits, the box shows failure.
	/// Either message stays up for 1.5 s without a cancel button, and then the box closes.
	/// </summary>
	public virtual IEnumerator UpdateFilesWait()
	{
		updateFinished = false;
		updatingMessage = Language.downloadingSubscribedFiles;

		OpenDialogBox(37);

		int updateTimer = 0;

		while (!SteamWorkshop.downloadSubscribedSuccess && updateTimer < 60)
		{
			updateTimer++;

			yield return new WaitForSeconds(1);
		}

		// The flag is checked again instead of the timer, so a success that arrives on the last
		// wait is still reported as success.
		if (SteamWorkshop.downloadSubscribedSuccess)
			updatingMessage = Language.downloadSuccess;
		else
			updatingMessage = Language.downloadFailed;

		updateFinished = true;

		yield return new WaitForSeconds(1.5f);

		CloseDialogBox();
	}

	/// <summary>
	/// Runs once per frame while box 19 is open. A key press found by GetKeyCode closes the box,
	/// which sets type to -1 and ends the loop on its next check.
	/// </summary>
	public virtual IEnumerator GetKeyLoop()
	{
		while (this.type == 19)
		{
			this.inputKey = KeyCode.None;

			GetKeyCode(KeyCode.LeftShift);
			GetKeyCode(KeyCode.RightShift);
			GetKeyCode(KeyCode.Mouse0);
			GetKeyCode(KeyCode.Mouse1);
			GetKeyCode(KeyCode.Mouse2);
			GetKeyCode(KeyCode.Mouse3);
			GetKeyCode(KeyCode.Mouse4);
			GetKeyCode(KeyCode.Mouse5);

			yield return null;
		}
	}

	/// <summary>
	/// GetKeyDown is true only in the frame the key or button goes down, so holding it does not
	/// rebind repeatedly. A match stores the code in selectedKey and closes the box.
	/// </summary>
	public virtual void GetKeyCode( KeyCode myKeyCode) 
	{
		if (UnityEngine.Input.GetKeyDown(myKeyCode)) 
		{
			this.inputKey = myKeyCode;
			this.selectedKey.code = this.inputKey;

			this.CloseDialogBox();
		}
	}

	/// <summary>
	/// Sets the same starting values as the field initializers: no box (-1) and an empty message.
	/// </summary>
	public  DialogBox()
	{
		type = -1;
		updatingMessage = string.Empty;
	}
}
