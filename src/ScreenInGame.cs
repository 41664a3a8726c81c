/*
 * Draws the in-game scoreboard: the axis, allies and spectator name lists, each team's ticket
 * total, each team's score over its logo, and an end-of-round message with the top flyer's name.
 * OnEnable starts the SlowLoop coroutine, which recomputes every layout rect from the screen size
 * once per second; OnGUI only reads those rects. FormatScreen copies player names from Global,
 * plus the totals, scores and end-of-round text, into fields that OnGUI then draws. The end
 * message and the top flyer are drawn only while Level.gameEnded is true.
 */
using UnityEngine;
using System.Collections;

public class ScreenInGame : MonoBehaviour
{
	public GUISkin skin;

	private string[] alliesNames = null;
	private string[] axisNames = null;
	private string[] spectatorNames = null;

	/// <summary>
	/// areaRect is in screen pixels, while every other rect is relative to it because OnGUI draws
	/// inside GUI.BeginGroup(areaRect).
	/// </summary>
	private Rect areaRect;

	private Rect axisRect;
	private Rect alliesRect;

	private Rect axisTotalRect;
	private Rect alliesTotalRect;

	private Rect axisLogoRect;
	private Rect axisNameRect;
	private Rect alliesLogoRect;
	private Rect alliesNameRect;

	private Rect messageRect;
	private Rect topFlyerRect;
	private Rect topFlyerNameRect;

	private Rect spectatorRect;

	private string message = string.Empty;
	private string messageStyle = "LargeWhite";

	private string topFlyerName = string.Empty;
	private string topFlyerStyle = "MediumWhite";

	private int myAlliesTotal;
	private int myAxisTotal;
	private int myAlliesScore;
	private int myAxisScore;

	private Vector2 alliesScroll;
	private Vector2 axisScroll;
	private Vector2 spectatorScroll;

	public Texture2D alliesLogo;
	public Texture2D axisLogo;
	
	public virtual IEnumerator SlowLoop () {
		while(true) {
			// StartCoroutine runs this first pass at once, so the rects are set before OnEnable
			// returns. On a 1280x720 screen, areaRect is (170, 40, 1100, 640), alliesRect starts
			// at x 900, and spectatorRect is (450, 420, 200, 220).
			areaRect = new Rect(170, 40, Screen.width-180, Screen.height-80);

			axisRect = new Rect(0, 180, 200, areaRect.height-180);
			alliesRect = new Rect(areaRect.width-200, 180, 200, areaRect.height-180);

			// The total and logo rects take their size from the logo textures, so both logos have
			// to be assigned.
			axisTotalRect = new Rect(36, 10, axisLogo.width, axisLogo.height);
			alliesTotalRect = new Rect(areaRect.width-164, 10, alliesLogo.width, alliesLogo.height);

			axisLogoRect = new Rect(36, 116, axisLogo.width, axisLogo.height);
			// Each name rect matches its logo rect exactly, so the score label is drawn over the
			// logo.
			axisNameRect = new Rect(36, 116, axisLogo.width, axisLogo.height);
			alliesLogoRect = new Rect(areaRect.width-164, 116, alliesLogo.width, alliesLogo.height);
			alliesNameRect = new Rect(areaRect.width-164, 116, alliesLogo.width, alliesLogo.height);

			messageRect = new Rect(0, 220, areaRect.width, 100);
			topFlyerRect = new Rect(0, 166, areaRect.width, 100);
			topFlyerNameRect = new Rect(0, 216, areaRect.width, 100);

			spectatorRect = new Rect(((areaRect.width*0.5f)-100), 420, 200, areaRect.height-420);

			yield return new WaitForSeconds(1.0f);
		}
	}

	public virtual void OnEnable() {
		// Stopping first keeps a repeated enable from running two copies of the loop.
		StopCoroutine("SlowLoop");
		StartCoroutine("SlowLoop");

		// After the game has ended this call is skipped, so the win message set earlier is not
		// replaced by the empty end type 0.
		if (!Level.gameEnded)
			FormatScreen(0, Level.alliesTotal, Level.axisTotal, Level.alliesScore, Level.axisScore, string.Empty, 0);
	}

	public virtual void OnDisable() {
		StopCoroutine("SlowLoop");
	}

	/// <summary>
	/// endType selects the message and its colour style: 1 gives the allies win, 2 the axis win, 3
	/// a stalemate, 4 or 5 a round ended, and 0 or any other value gives no message.
	/// </summary>
	public virtual void FormatScreen(int endType, int alliesTotal, int axisTotal, int alliesScore, int axisScore, string topFlyer, int topFlyerTeam) {
		alliesNames = Global.ReturnAlliesPlayerNames();
		axisNames = Global.ReturnAxisPlayerNames();
		spectatorNames = Global.ReturnSpectatorPlayerNames();

		topFlyerName = topFlyer;

		myAlliesTotal = alliesTotal;
		myAxisTotal = axisTotal;

		myAlliesScore = alliesScore;
		myAxisScore = axisScore;

		switch (endType) {
			case 0:
				message = string.Empty;
				messageStyle = "LargeWhite";
				break;
			case 1: //allies
				message = Language.alliesWin;
				messageStyle = "LargeBlue";
				break;
			case 2: //axis
				message = Language.axisWin;
				messageStyle = "LargeRed";
				break;
			case 3: //nobody
				message = Language.stalemate;
				messageStyle = "LargeWhite";
				break;
			case 4: //nobody
				message = Language.roundEnded;
				messageStyle = "LargeWhite";
				break;
			case 5: //nobody
				message = Language.roundEnded;
				messageStyle = "LargeWhite";
				break;
			default:
				message = string.Empty;
				messageStyle = "LargeWhite";
				Debug.Log("Round ended for unknown reasons.");
				break;
		}

		// topFlyerTeam sets the colour of the top flyer's name: 1 is blue, 2 is red, and any other
		// value is white.
		switch (topFlyerTeam) {
			case 0:
				topFlyerStyle = "MediumWhite";
				break;
			case 1: //allies
				topFlyerStyle = "MediumBlue";
				break;
			case 2: //axis
				topFlyerStyle = "MediumRed";
				break;
			default:
				topFlyerStyle = "MediumWhite";
				Debug.Log("Could not assign top flyer.");
				break;
		}
	}

	public virtual void OnGUI () {
		GUI.skin = skin;
		GUI.enabled = Global.menusEnabled;

		GUILayoutOption teamWidth = GUILayout.Width(areaRect.width*0.2f);

		GUI.BeginGroup(areaRect);

		//team panels
		//axis team
		GUILayout.BeginArea(axisRect, skin.box);
		// The 60-pixel gap pushes the names below the score and logo, which sit at y 116 inside
		// the same group.
		GUILayout.Space(60);
		axisScroll = GUILayout.BeginScrollView (axisScroll, false, false);
		// The name arrays stay null until FormatScreen first runs.
		if (axisNames != null) {
			foreach (string axisPlayer in axisNames) {
				GUILayout.Label(axisPlayer);
			}
		}
		GUILayout.EndScrollView ();
		GUILayout.EndArea();
        
		//allies team
		GUILayout.BeginArea(alliesRect, skin.box);
		GUILayout.Space(60);
		alliesScroll = GUILayout.BeginScrollView (alliesScroll, false, false);
		if (alliesNames != null) {
			foreach (string alliesPlayer in alliesNames) {
				GUILayout.Label(alliesPlayer);
			}
		}
		GUILayout.EndScrollView ();
		GUILayout.EndArea();

		//total tickets
		GUI.Label(axisTotalRect, myAxisTotal.ToString(), "LargeRed");
		GUI.Label(alliesTotalRect, myAlliesTotal.ToString(), "LargeBlue");

		//score
		//axis
		GUI.DrawTexture(axisLogoRect, axisLogo);
		GUI.Label(axisNameRect, myAxisScore.ToString(), "MediumWhite");

		//allies
		GUI.DrawTexture(alliesLogoRect, alliesLogo);
		GUI.Label(alliesNameRect, myAlliesScore.ToString(), "MediumWhite");

		//messages
		if (Level.gameEnded) {
			GUI.Label(messageRect, message, messageStyle);
			GUI.Label(topFlyerNameRect, topFlyerName, topFlyerStyle);
		}

		//spectator
		GUILayout.BeginArea(spectatorRect, skin.box);
		spectatorScroll = GUILayout.BeginScrollView (spectatorScroll, false, false);
		if (spectatorNames != null) {
			foreach (string spectatorPlayer in spectatorNames) {
				GUILayout.Label(spectatorPlayer);
			}
		}
		GUILayout.EndScrollView ();
		GUILayout.EndArea();

		GUI.EndGroup();

		// The tooltip is copied to Global so that code outside this screen can show it.
		Global.tooltip = GUI.tooltip;
	}
}
