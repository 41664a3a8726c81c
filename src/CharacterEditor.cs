using UnityEngine;
using System.Collections;

[System.Serializable]public class CharacterEditor : MonoBehaviour{
	
	//GUI and other menu junk
	public GUISkin skin; //The skin to be used.
	/// <summary>
	/// Points to one of the part lists. BuildPrefabListItem finds the slot by comparing references,
	/// so it has to be the same array object.
	/// </summary>
	private object[] currentList; //The currently diplayed list of prefabs.
	private GameObject[] allPrefabs; //All the prefabs. 
	private bool showSave; //Save window boolean.
	private bool showOpen; //Load window boolean.
	private Vector2 prefabScroll = Vector2.zero; //Scroll component of the prefab field.
	private Vector2 saveOpenScroll = Vector2.zero; //Scroll component of the save/load field.
	private string saveFieldName = string.Empty; //The name of the character file about to be saved. 
	
	private string[] allCharacters; //Files from DOS, hence why they aren't objects.
	public Transform cameraTarget; //An empty game object that will stay at the point the camera is supposed to be facing.
	public GameObject characterPrefab; //Body of the character we're editing. 
	private GameObject characterObject; //Spare ref for getting character's identity.
	public int hotControl;
	private Rect topbarRect; //GUI rects. They are done in SlowLoop, as they won't need to be updated often.
	private Rect sidebarRect;
	private Rect saveOpenRect;
	
	//All the four possible prefab lists, by identity, according to how they are imported from DOS.
	private object[] cockpitList;
	private object[] fuselageList;
	private object[] accessoryList;
	private object[] engineList;
	
	//Character editor only needs to know about the identities of the prefabs, not anything more specific. The player prefab will hold that information inside it. 	
	private string[] chosenClothing = new string[4]; //Array of chosen clothing.
	private string chosenVoice = string.Empty; //Attached to the chosenClothing array to ungodily inflate file size.
	
	//Input and rotation speed stuff.
	private float mouseXLookSpeed = 0.5f; //Side-scroll speed. 
	private float mouseYLookSpeed = 0.5f; //Vertical-scroll speed...
	private float mouseXLook; //Current cursor velocity.
	private float mouseYLook;
	private float mouseX; //Raw cursor side-velocity.
	private float mouseY; //Raw cursor veritcal-velocity.
	private bool fire1Down; //Is fire1Key activated?
	private bool fire1Up; //Is fire1Key deactivated?
	private bool fire1; //Does fire1Key hold?
	private bool fire2; //Does fire2Key hold?

	public virtual void Start(){
		//Turn the headless thing off, because the logistics of rendering a character without a player are impractical.
		if(Global.headless) Global.Headless(false);
		//Before starting the level itself, we should quietly import the character.
		InvokeMainLoop(true);
		Global.menusEnabled = true;
		StartCoroutine(Global.ImportLevel("character"));
		LoadPrefabs(); //Obviously we need all the clothing loaded before getting into the editor.
		LoadList(cockpitList); //Cockpit list is default, since it's usually the first thing you'd change for a character.
		// Has to follow LoadPrefabs and the camera setup order shown, because it spawns the
		// character object that the editor edits.
		OpenCharacter(Global.activeCharacter); //Open the last edited character or the user's current character. Options for it are under the file menu.
		Camera.main.transform.position = new Vector3(0, 1.5f, -1.5f); //Sets the camera to a good staring position.
		// Parenting after setting the world position keeps the camera at that position, now
		// relative to the rotating target.
		Camera.main.transform.parent = cameraTarget; //Sets the camera in as a child of the target, so it rotates around the character.
		Global.ReadSettings();
		Global.ApplySettings();
	
		//Restart the loop that keeps the GUI rects up to date.
		StopCoroutine("SlowLoop");
		// Stopped first so that running Start again never leaves two loops updating the rects.
		StartCoroutine("SlowLoop");
	}
		
	//Simple invoke method for the MainLoop coroutine. Should never be double called. 
	public virtual void InvokeMainLoop(bool invoke){
		// Stop-then-start guarantees at most one MainLoop; passing false just stops it.
		StopCoroutine("MainLoop");
		if(invoke) StartCoroutine("MainLoop");
	}
	
	//The only big boy Coro. It controls all of the player's camera inputs.
	public virtual IEnumerator MainLoop(){
		while(true){
			//Only do things if the player is in the menu. Haha. 
			if(hotControl == 0){
				GetInput();
				Camera.main.transform.LookAt(cameraTarget);
				// Only yaw is applied; mouseYLook is computed but does not rotate the camera.
				if(fire2 || fire1) cameraTarget.localRotation *= Quaternion.Euler(0, mouseXLook, 0); //A more 'natural' Transform-level camera transformation system.
			}
			yield return null;
		}
	}
	
	public virtual IEnumerator SlowLoop(){
		while(true){
			//As explained the in GUI, these rects don't need to be updated in the MainLoop; ergo, this method.
			topbarRect = new Rect(10, 10, Screen.width - 20, 30);
			sidebarRect = new Rect(10, 50, 200, Screen.height - 60);
			// Fixed 300x460 box; the x offset of -45 does not centre it horizontally.
			saveOpenRect = new Rect(Screen.width * 0.5f - 45, Screen.height * 0.5f - 230, 300, 460);
			yield return new WaitForSeconds(1);
		}
	}
	
	public virtual void OnGUI(){
		GUI.skin = skin;
		GUI.enabled = Global.menusEnabled;
		// Stored here so MainLoop, which runs outside OnGUI, can read it.
		hotControl = GUIUtility.hotControl;
		GUI.depth = 0;
		//GUI code is laid out neatly. The areas are important, so they aren't inlined. Notice how they are set in SlowLoop.
		GUILayout.BeginArea(topbarRect, skin.box);
		GUILayout.BeginHorizontal();
			if(GUILayout.Button(Language.cockpit)) LoadList(cockpitList);
			if(GUILayout.Button(Language.fuselage)) LoadList(fuselageList);
			if(GUILayout.Button(Language.accessory)) LoadList(accessoryList);
			GUILayout.FlexibleSpace();
			GUILayout.FlexibleSpace();
			if(GUILayout.Button(Language.editorNew)){
				ResetClothingAndVoice();
				ResetCharacterObject();
			}
			if(GUILayout.Button(Language.editorOpen)){
				// Refreshed on every open, so the list reflects files saved since the last time.
				allCharacters = Global.GetCharacters();
				showSave = false;
				showOpen = true;
			}
			if(GUILayout.Button(Language.editorSave)){
				allCharacters = Global.GetCharacters();
				showOpen = false;
				showSave = true;
			}
			if(GUILayout.Button(Language.editorExit)){
				Resources.UnloadUnusedAssets();
				Global.LoadLevel("mainmenu");
			}
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
		GUILayout.BeginArea(sidebarRect, skin.box);
		GUILayout.BeginVertical();
			prefabScroll = GUILayout.BeginScrollView(prefabScroll, false, true);
				if(currentList != null && currentList.Length > 0){
					for(int i = 0; i < currentList.Length; i++) BuildPrefabListItem(currentList[i]);
				}
			GUILayout.EndScrollView();
			GUILayout.Space(10);
		GUILayout.EndVertical();
		GUILayout.EndArea();
		
		// Open and Save share saveOpenRect and scroll; the buttons keep only one of them shown at
		// a time.
		if(showSave){
			GUILayout.BeginArea(saveOpenRect, skin.box);
			GUILayout.BeginVertical();
				GUILayout.Label(Language.editorSave);
				saveOpenScroll = GUILayout.BeginScrollView(saveOpenScroll, false, true);
					for(int i = 0; i < allCharacters.Length; i++) BuildCharacterListSaveItem(allCharacters[i]);
				GUILayout.EndScrollView();
				saveFieldName = GUILayout.TextField(saveFieldName);
				GUILayout.BeginHorizontal();
					if(GUILayout.Button(Language.editorSave)){
						// Normalised before saving, so the name in the field can change after a
						// save.
						saveFieldName = Global.FormatFileName(saveFieldName);
						SaveCharacter(saveFieldName);
						showSave = false;
					}
					if(GUILayout.Button(Language.cancel)) showSave = false;
				GUILayout.EndHorizontal();
			GUILayout.EndVertical();
			GUILayout.EndArea();
		}
		
		if(showOpen){
			GUILayout.BeginArea(saveOpenRect, skin.box);
			GUILayout.BeginVertical();
				GUILayout.Label(Language.editorOpen);
				saveOpenScroll = GUILayout.BeginScrollView(saveOpenScroll, false, true);
					for(int i = 0; i < allCharacters.Length; i++) BuildCharacterListOpenItem(allCharacters[i]);
				GUILayout.EndScrollView();
				if(GUILayout.Button(Language.cancel)) showOpen = false;
			GUILayout.EndVertical();
			GUILayout.EndArea();
		}
	}
	
	public virtual void BuildCharacterListOpenItem(string characterFile){
		if(GUILayout.Button(characterFile)){
			OpenCharacter(characterFile);
			showOpen = false;
		}
	}
	
	public virtual void BuildCharacterListSaveItem(string characterFile){
		if(GUILayout.Button(characterFile)) saveFieldName = characterFile;
	}
	
	public virtual void ResetClothingAndVoice(){
		chosenClothing[0] = string.Empty;
		chosenClothing[1] = string.Empty;
		chosenClothing[2] = string.Empty;
		chosenClothing[3] = string.Empty;
		chosenVoice = string.Empty;
	}
	
	public virtual void ResetCharacterObject(){
		Destroy(characterObject);
		// Rotated 180 degrees about Y so the character faces the camera set up at negative z.
		characterObject = (GameObject)Instantiate(characterPrefab, Vector3.zero, Quaternion.Euler(0, 180, 0));
	}
	
	public virtual void OpenCharacter(string characterToLoad){
		// Resets first, so an empty name gives a blank character.
		ResetClothingAndVoice();
		ResetCharacterObject();
		if(characterToLoad != string.Empty){
			Global.ImportCharacter(characterToLoad, characterObject);
		
			//Record the player's current clothing/voice in here. Has to happen after the DOS import, else it won't have changed.
			PlayerClothing clothing = (PlayerClothing)characterObject.GetComponent(typeof(PlayerClothing));
			// Empty or null parts keep the reset empty value instead of overwriting the slot.
			for(int i = 0; i < chosenClothing.Length; i++) if(!string.IsNullOrEmpty(clothing.parts[i])) chosenClothing[i] = clothing.parts[i];
			PlayerAudio audio = (PlayerAudio)characterObject.GetComponent(typeof(PlayerAudio));
			chosenVoice = audio.voicePack;
		}
	}
	
	public virtual void SaveCharacter(string characterToSave){
		Global.ExportCharacter(characterToSave, characterObject);
	}
		
	
	public virtual void LoadList(object[] list){
		currentList = list;
	}
	
	//Loads the prefabs from Resources.LoadAll().
	public virtual void LoadPrefabs(){
		cockpitList = Resources.LoadAll("Character/Head", typeof(GameObject));
		fuselageList = Resources.LoadAll("Character/Body", typeof(GameObject));
		accessoryList = Resources.LoadAll("Character/Other", typeof(GameObject));
		// Voice prefabs fill engineList, which has no tab and no clothing slot.
		engineList = Resources.LoadAll("Character/Voice", typeof(GameObject));
		
		//Fill the allPrefabs array.. with the prefabs...
		UnityScript.Lang.Array allPrefabsTemp = new UnityScript.Lang.Array();
		foreach(GameObject cPrefab in cockpitList) allPrefabsTemp.Add(cPrefab);
		foreach(GameObject fPrefab in fuselageList) allPrefabsTemp.Add(fPrefab);
		foreach(GameObject aPrefab in accessoryList) allPrefabsTemp.Add(aPrefab);
		foreach(GameObject ePrefab in engineList) allPrefabsTemp.Add(ePrefab);
		allPrefabs = (GameObject[])allPrefabsTemp.ToBuiltin(typeof(GameObject));
	}
	
	public virtual void BuildPrefabListItem(object prefab){
		GameObject thisPrefab = prefab as GameObject;
		if(GUILayout.Button(thisPrefab.name)){
			// Compares the reference with each list; any list that is not one of these three only
			// logs a message.
			if(currentList == cockpitList){
				chosenClothing[0] = thisPrefab.name;
				ApplyChosenClothing();
			}
			else if(currentList == fuselageList){
				chosenClothing[1] = thisPrefab.name;
				ApplyChosenClothing();
			}
			else if(currentList == accessoryList){
				chosenClothing[2] = thisPrefab.name;
				ApplyChosenClothing();
			}
			else Debug.Log("Could not apply character part.");
		}
	}
	
	public virtual void ApplyChosenClothing(){ 
		//Reset the character object, since we don't know what the player might have clicked, so we can't just randomly disable and enable things based on a clothing script.
		//It isn't a big deal like you'd think, since we're really only instantiating a small model. Loading a character won't take as long as you think.
		ResetCharacterObject();
		PlayerClothing currentClothing = (PlayerClothing)characterObject.GetComponent(typeof(PlayerClothing));
		// Always rebuilds from all three slots, so changing one part keeps the other two.
		currentClothing.ApplyClothing(0, chosenClothing[0], chosenClothing[1], chosenClothing[2]);
		// The fresh prefab has the default voice; an opened character's voice is put back.
		if(chosenVoice != string.Empty) ((PlayerAudio)characterObject.GetComponent(typeof(PlayerAudio))).voicePack = chosenVoice;
	}
		
	public virtual void GetInput(){
		//Just do input.
		mouseX = Input.GetAxisRaw("Mouse X");
		mouseY = Input.GetAxisRaw("Mouse Y");
		// Key bindings come from SettingsInfo, which Start loads through ReadSettings.
		fire1Down = Input.GetKeyDown(SettingsInfo.fire1Key.code);
		fire1Up = Input.GetKeyUp(SettingsInfo.fire1Key.code);
		fire2 = Input.GetKey(SettingsInfo.fire2Key.code);
		fire1 = Input.GetKey(SettingsInfo.fire1Key.code);
		mouseXLook = mouseX * SettingsInfo.sensitivity * mouseXLookSpeed; //Sensitivity is saved inside SettingsInfo.
		mouseYLook = mouseY * SettingsInfo.sensitivity * mouseYLookSpeed;
	}
}
