using UnityEngine;

[System.Serializable]
public class Launcher : MonoBehaviour
{
	//Variables
	
	public Texture2D defaultCursor;
	CursorMode cursorMode = CursorMode.Auto;
	public bool dedicatedServer; //Launches the game as a dedicated server, with no graphics
	public bool isDemo;
	public bool useSteam;
	public bool development;

	public void Start ()
	{
		Application.runInBackground = true; //All instances need to run in the background for correct networking
		var args = System.Environment.GetCommandLineArgs (); //Add arguments here for dedicated server
		for (var i = 0; i < args.Length; i ++) //Loops through each argument
		{
			// Matches any argument containing "batchmode", such as "-batchmode". The flag is only
			// ever set here, never cleared, so a value set in the inspector stays on.
			if (args [i].Contains ("batchmode")) //If the batchmode argument is present (-batchmode)
			{
				dedicatedServer = true; //Launch as a dedicated server
			}	
		}
		//Set global variables
		Global.isDedicatedServer = dedicatedServer;
		Global.useSteam = useSteam;
		Global.isDemo = isDemo;
		Global.development = development;
		if (!Global.isDedicatedServer) //If this is not a dedicated server
		{
			Initialize ();
			//Go to the intro screen
			Invoke ("LoadIntro", 2); //Goes to the intro screen after 2 seconds
		}
		else //If this is a dedicated server
		{
			Initialize ();
			// These overrides run after Initialize has read and applied saved settings, so the
			// saved settings cannot turn them back on.
			SettingsInfo.showIndicators = false; //This setting is not applicable to dedicated server instances
			ServerInfo.dedicated = true;
			SettingsInfo.dingSound = false; //Turn off the whisper ding sound, this client is running without a graphical backend
			StartCoroutine (Global.LaunchServer ()); //Start the server
		}
	}
		
	public void Initialize () //Standard things to initialize when starting the game
	{
		Global.NetworkSetup ();
		Cursor.SetCursor (defaultCursor, Vector2.zero, cursorMode);
		PlayerInfo.GetPlayerInfo ();
		// Folders are created before any of the file reads and writes below.
		Global.CreateDirectories ();
		Global.ReadServer ();
		Global.WriteServer ();
		Global.ReadSettings ();
		Global.ApplySettings ();
		Global.ReadMapCycle ();
		Global.WriteMapCycle ();
		Global.ReadBanned();
		Global.WriteBanned();
		Global.DeleteLevel ("untitled");
		Global.loadingIsDone = false;
		((AutoLoad) GetComponent (typeof (AutoLoad))).Loader (); //Load custom equipment
	}
	
	public void LoadIntro ()
	{
		Global.LoadLevel ("intro"); //Loads the intro level
	}
}
