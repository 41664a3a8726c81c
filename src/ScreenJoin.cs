using UnityEngine;
using System.Collections;

/// <summary>
/// Server browser: requests the host list, polls and parses it for a few seconds, then pings each
/// host it received.
/// </summary>
public class ScreenJoin : MonoBehaviour {
	public GUISkin skin;

	private Vector2 browserScroll = Vector2.zero;

	public Texture2D favoriteIcon;
	public Texture2D passwordIcon;
	public Texture2D dedicatedIcon;
	public Texture2D pingIcon;
	public Texture2D playerIcon;
	public Texture2D nameIcon;
	public Texture2D mapIcon;
	public Texture2D versionIcon;

	private string browserStatus = string.Empty;
	
	
	public virtual void OnEnable () {
		FindGames();
	}

	/// <summary>
	/// Cancels the 20 second timeout as well, so it cannot change the status text while the screen
	/// is hidden.
	/// </summary>
	public virtual void OnDisable () {
		StopCoroutine("Poll");
		StopCoroutine("Parse");
		CancelInvoke("TimeOut");
		StopAllCoroutines();
	}

	//polls steam servers for hostlist
	public virtual IEnumerator Poll () {
		while(true) {
			Global.PollHostList();
			yield return new WaitForSeconds(1.1f);
		}
	}

	//parses the steam servers for hosts
	public virtual IEnumerator Parse () {
		// 5 second timeout for finding new games
		int timer = 0;
		// Parses once a second for five seconds, then once more, so hosts arriving late are still
		// listed before pinging starts.
		while (timer < 5){
			timer++;
			Global.ParseHostList();
			yield return new WaitForSeconds(1);
		}
		Global.ParseHostList();

		// after safety time has elapsed, start to ping the servers we've received
		if (Global.hosts.Length > 0) {
			for (int i = 0; i < Global.hosts.Length; i++) {
				// One ping coroutine per host index. If the host list is replaced while pings run,
				// the index may point at a different host.
				StartCoroutine("PingServer", i);
			}
		}
	}

	//starts to ping the servers we received, if this ping process fails, it will timeout after 5 seconds.
	public virtual IEnumerator PingServer (int i) {
		Ping hostPing = new Ping(Global.hosts[i].ipAddress);
		float timer = 0;
		// Polls every 0.5 s; after ten polls without an answer, the host is given ping 9999 so it
		// sorts as unreachable.
		while (!hostPing.isDone && timer < 5){
			timer += 0.5f;
			yield return new WaitForSeconds(0.5f);
		}
		if (timer >= 5){
			Global.hosts[i].ping = 9999;
		} else {
			// setting the servers time to the last ping.
			Global.hosts[i].ping = hostPing.time;
		}

		// Rebuilds the host's display string so the new ping shows up in the list.
		Global.hosts[i].SetHostString();
	}

	//does all the funky host requesting/polling stuff
	public virtual void FindGames () {
		// Clearing the selection and the pending timeout lets a refresh start from a clean state.
		CancelInvoke("TimeOut");
		Global.chosenHost = null;
		Global.selectedHost = -1;
		Global.directConnect = false;

		browserStatus = Language.lookingForGames;

		//do the actual request of the host listing
		Global.RequestHostList();
		//timeout after 20 seconds
		Invoke("TimeOut", 20);


		//poll the host list.
		StopCoroutine("Poll");
		// Stop before start so a repeated refresh never runs two copies of Poll or Parse.
		StartCoroutine("Poll");
		//parse that data.
		StopCoroutine("Parse");
		StartCoroutine("Parse");
	}

	public virtual void TimeOut () {
		//no servers have been found and the polling time is complete
		if (Global.hosts.Length == 0)
			browserStatus = Language.noGamesFound;
		else
			browserStatus = string.Empty;
	}

	public virtual void OnGUI () {
		GUI.skin = skin;
		GUI.enabled = Global.menusEnabled;

		//our "Browser" column settings
		Rect areaRect = new Rect(170, 40, Screen.width-180, Screen.height-80);
		GUILayoutOption browserWidth = GUILayout.Width((areaRect.width)*0.2f);

		GUI.BeginGroup (areaRect);
		GUILayout.BeginArea( new Rect (5, 0, (areaRect.width-5), areaRect.height));
		//Header
		browserScroll = GUILayout.BeginScrollView(browserScroll, "JoinScroll");
		GUILayout.BeginHorizontal();
		GUILayout.Space(10);
		// Header buttons only show icons and tooltips. Their widths must match the columns drawn
		// by BuildHostListItem.
		GUILayout.Button(new GUIContent(passwordIcon, Language.hasPassword), "ListHeader", GUILayout.Width(20));
		GUILayout.Button(new GUIContent(dedicatedIcon, Language.isDedicated), "ListHeader", GUILayout.Width(20));
		GUILayout.Button(new GUIContent(pingIcon, Language.ping), "ListHeader", GUILayout.Width(60));
		GUILayout.Button(new GUIContent(playerIcon, Language.playerCount), "ListHeader", GUILayout.Width(80));
		GUILayout.Button(new GUIContent(nameIcon, Language.serverName), "ListHeader", GUILayout.Width(400));
		GUILayout.Button(new GUIContent(mapIcon, Language.currentMap), "ListHeader", GUILayout.Width(400));
		GUILayout.Button(new GUIContent(versionIcon, Language.gameVersion), "ListHeader", GUILayout.Width(80));
		GUILayout.EndHorizontal();

		//servers
		if (Global.hosts.Length == 0)
			GUILayout.Label(browserStatus, "MenuLabel");

		for (int i=0; i<Global.hosts.Length; i++) {
			// Entries can be null while parsing is still filling the array.
			if (Global.hosts[i] != null) {
				Global.BuildHostListItem(Global.hosts[i], i);
			}
		}

		GUILayout.EndScrollView ();
		GUILayout.EndArea();

		GUI.EndGroup();

		Global.tooltip = GUI.tooltip;
	}

	public virtual void OnFailedToConnectToMasterServer (NetworkConnectionError info) {
		// A master server error replaces the status text, and the timeout must not overwrite it
		// afterwards.
		CancelInvoke("TimeOut");
		browserStatus = Language.masterServerError;
	}
}
