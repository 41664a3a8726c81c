/*
 * Draws a modal confirmation box over the level or character editor with Unity's immediate-mode
 * GUI. The integer type chooses which prompt OnGUI renders. OpenDialogBox disables menus, pauses
 * the attached editor's main loop, stores the type and a string such as a map name, and enables
 * the component so OnGUI runs. CloseDialogBox reverses each of those steps. Yes buttons call into
 * the LevelEditor on the same GameObject, while the Workshop prompt hands off to PublishWait,
 * which moves type through a pending prompt to a success or failure prompt.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class EditorDialogBox : MonoBehaviour
{
    public GUISkin skin;

    /// <summary>
    /// Values 0 to 5 select the map prompts and 6 to 9 the Workshop prompts; -1 or any other value
    /// falls to the error box.
    /// </summary>
    [HideInInspector]
    public int type = -1;
    private Event myEvent;

    /// <summary>
    /// Text shown under the map prompts and passed to the LevelEditor call that the Yes button
    /// makes. It is reset to empty on close.
    /// </summary>
    private string stringPassed = "";

    void OnEnable ()
    {
    }

    void OnLevelWasLoaded ()
    {
    }

    void OnGUI ()
    {
        // A lower depth draws over other OnGUI output, so the box sits above the editor's own GUI.
        GUI.depth = -1;
        GUI.skin = skin;

        Rect area = new Rect (0, 0, Screen.width, Screen.height);
        // This is a fixed 300 by 230 box: on a 1920 by 1080 screen it starts at x 810, y 435.
        Rect box = new Rect (Screen.width * 0.5f - 150, Screen.height * 0.5f - 105, 300, 230);

        // The outer full-screen area, drawn with the box style, covers the screen behind the
        // prompt. The inner area's coordinates are relative to it, which matches screen
        // coordinates because the outer area starts at 0,0.
        GUILayout.BeginArea (area, skin.box);
        GUILayout.BeginArea (box, skin.customStyles [1]);

        switch (type) 
        {
            // Map conf
            case 0:
                OverwriteMapConf();
                break;
            case 1:
                OpenMapConf();
                break; 
            case 2:
                DeleteMapConf();
                break;
            case 3:
                ExitMapConf();
                break;

            case 4:
                TestMapConf();
                break;

            case 5:
                NewMapConf();
                break;

            // Workshop
            case 6:
                WorkshopSubmitConf();
                break;
            case 7:
                WorkshopPendingConf();
                break;
            case 8:
                WorkshopSuccessConf();
                break;
            case 9:
                WorkshopFailedConf();
                break;

            // Fallback
            default:
                // Reached for -1 or any unknown type, and offers only an OK button that closes the
                // box.
                NoDialogBox();
                break;
		}

        GUILayout.EndArea();
        GUILayout.EndArea();
	}

	/// <summary>
	/// Re-enables menus, resumes whichever editor component is attached, then clears the prompt
	/// state.
	/// </summary>
	public void CloseDialogBox ()
    {
        Global.menusEnabled = true;

        if (GetComponent(typeof(LevelEditor)))
            ((LevelEditor)GetComponent(typeof(LevelEditor))).InvokeMainLoop(true);

        if (GetComponent(typeof(CharacterEditor)))
            ((CharacterEditor)GetComponent(typeof(CharacterEditor))).InvokeMainLoop(true);

        type = -1;
        stringPassed = "";

        // Disabling the component stops OnGUI calls until OpenDialogBox runs again. Code after a
        // CloseDialogBox call, such as CloseWorkshopWindow, still runs.
        this.enabled = false;
    }

    /// <summary>
    /// Both editor types are checked, so the box works with either one attached. For a real prompt,
    /// myType should be between 0 and 9.
    /// </summary>
    public void OpenDialogBox (int myType, string myString)
	{
        Global.menusEnabled = false;

        if (GetComponent(typeof(LevelEditor)))
            ((LevelEditor)GetComponent(typeof(LevelEditor))).InvokeMainLoop(false);

        if (GetComponent(typeof(CharacterEditor)))
            ((CharacterEditor)GetComponent(typeof(CharacterEditor))).InvokeMainLoop(false);

        type = myType;
        stringPassed = myString;

        this.enabled = true;
	}

	// Common Dialog Boxes
	public void NoDialogBox ()
	{
		GUILayout.BeginVertical();

			GUILayout.Label(Language.dialogError);

			GUILayout.FlexibleSpace();
			GUILayout.BeginHorizontal();

				// GUILayout.Button returns true only on the event that completes the click, so the
				// action runs once per click.
				if (GUILayout.Button(Language.ok))
				{
					CloseDialogBox();
				}

			GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}





	// Map Level
	public void OverwriteMapConf ()
	{
		// Yes saves the map named by stringPassed and clears the LevelEditor's showSave before
		// closing.
		GUILayout.BeginVertical();

			GUILayout.Label(Language.overwriteMap);
			GUILayout.Label(stringPassed);

			GUILayout.FlexibleSpace();
			GUILayout.BeginHorizontal();

				if (GUILayout.Button(Language.yes))
				{
					((LevelEditor)GetComponent(typeof(LevelEditor))).SaveLevel(stringPassed);
					((LevelEditor)GetComponent(typeof(LevelEditor))).showSave = false;

					CloseDialogBox();
				}

				if (GUILayout.Button(Language.no))
				{
					CloseDialogBox();
				}

			GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	/// <summary>
	/// Follows the same pattern as the overwrite prompt, but opens the named level and clears
	/// showOpen.
	/// </summary>
	public void OpenMapConf ()
	{
		GUILayout.BeginVertical();

			GUILayout.Label(Language.openMap);
			GUILayout.Label(stringPassed);

			GUILayout.FlexibleSpace();
			GUILayout.BeginHorizontal();

				if (GUILayout.Button(Language.yes))
				{
					((LevelEditor)GetComponent(typeof(LevelEditor))).OpenLevel(stringPassed);
                    ((LevelEditor)GetComponent(typeof(LevelEditor))).showOpen = false;

					CloseDialogBox();
				}

				if (GUILayout.Button(Language.no))
				{
					CloseDialogBox();
				}

			GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	/// <summary>
	/// Yes deletes the named level through the LevelEditor and clears showDelete; No closes without
	/// any change.
	/// </summary>
	public void DeleteMapConf ()
	{
		GUILayout.BeginVertical();

			GUILayout.Label(Language.deleteMap);
			GUILayout.Label(stringPassed);

			GUILayout.FlexibleSpace();
			GUILayout.BeginHorizontal();

				if (GUILayout.Button(Language.yes))
				{
					((LevelEditor)GetComponent(typeof(LevelEditor))).DeleteThisLevel(stringPassed);
                    ((LevelEditor)GetComponent(typeof(LevelEditor))).showDelete = false;

					CloseDialogBox();
				}

				if (GUILayout.Button(Language.no))
				{
					CloseDialogBox();
				}

			GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	public void ExitMapConf ()
	{
		GUILayout.BeginVertical();

			GUILayout.Label(Language.exitEditor);

			GUILayout.FlexibleSpace();
			GUILayout.BeginHorizontal();

				if (GUILayout.Button(Language.yes))
				{
					((LevelEditor)GetComponent(typeof(LevelEditor))).Exit();

					CloseDialogBox();
				}

				if (GUILayout.Button(Language.no))
				{
					CloseDialogBox();
				}

			GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

    /// <summary>
    /// Yes calls TestLevel first, then CloseDialogBox, which resumes the editor loop.
    /// </summary>
    public void TestMapConf ()
    {
        GUILayout.BeginVertical ();

        GUILayout.Label (Language.testMap);

        GUILayout.FlexibleSpace ();
        GUILayout.BeginHorizontal ();

        if (GUILayout.Button (Language.yes))
        {
            ((LevelEditor)GetComponent (typeof(LevelEditor))).TestLevel ();
            
            CloseDialogBox ();
        }

        if (GUILayout.Button (Language.no))
        {
            CloseDialogBox ();
        }

        GUILayout.EndHorizontal ();
        GUILayout.EndVertical ();
    }

	public void NewMapConf ()
	{
		GUILayout.BeginVertical();

			GUILayout.Label(Language.newMap);

			GUILayout.FlexibleSpace();
			GUILayout.BeginHorizontal();

				if (GUILayout.Button(Language.yes))
				{
					((LevelEditor)GetComponent(typeof(LevelEditor))).NewLevel();

					CloseDialogBox ();
				}

				if (GUILayout.Button(Language.no))
				{
					CloseDialogBox();
				}

			GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}





    // Workshop
    public void WorkshopSubmitConf ()
    {
        // Yes starts the publish but does not close the box: PublishWait switches the prompt, so
        // these buttons disappear. Stopping any running PublishWait first keeps only a single poll
        // loop.
        GUILayout.BeginVertical();

        GUILayout.Label(Language.publishWorkshop);

        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();

        if (GUILayout.Button(Language.yes))
        {
            ((LevelEditor)GetComponent(typeof(LevelEditor))).PublishToWorkshop();

            StopCoroutine("PublishWait");
            StartCoroutine("PublishWait");
        }

        if (GUILayout.Button(Language.no))
        {
            CloseDialogBox();
        }

        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
    }

    /// <summary>
    /// Polls the publish flag once per second for at most ten checks. For example, if
    /// publishSuccess turns true after 3 seconds, the loop exits on the fourth check and type
    /// becomes 8.
    /// </summary>
    public IEnumerator PublishWait ()
    {
        // Runs before the first yield, so the pending prompt replaces the submit prompt in the
        // same click.
        type = 7;

        int publishTimer = 0;

        // With bool operands the single & evaluates both sides and gives the same result as &&.
        while (!SteamWorkshop.publishSuccess & publishTimer < 10)
        {
            publishTimer += 1;

            yield return new WaitForSeconds(1);
        }

        // A publish that has not reported success after the ten checks is shown as failed.
        if (SteamWorkshop.publishSuccess)
            type = 8;
        else
            type = 9;
    }

    /// <summary>
    /// This prompt has no buttons, so the box stays open until PublishWait sets type to 8 or 9.
    /// </summary>
    public void WorkshopPendingConf ()
    {
        GUILayout.BeginVertical();

        GUILayout.Label(Language.publishing);

        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();

        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
    }

    /// <summary>
    /// Both buttons close the dialog and also hide the LevelEditor's Workshop window.
    /// </summary>
    public void WorkshopSuccessConf ()
    {
        GUILayout.BeginVertical();

        GUILayout.Label(Language.publishSuccess);

        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();

        if (GUILayout.Button(Language.ok))
        {
            CloseDialogBox();
            CloseWorkshopWindow();
        }

        if (GUILayout.Button(Language.openWorkshop))
        {
            string openURL = Global.workshopURL;

            // When Steamworks is available, the page address is built from the user's persona name
            // instead of the Global default.
            if (Steamworks.SteamInterface != null)
                openURL = "http://steamcommunity.com/id/" + Steamworks.SteamInterface.Friends.GetPersonaName() + "/myworkshopfiles/";

            Global.OpenURL(openURL);

            CloseDialogBox();
            CloseWorkshopWindow();
        }

        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
    }

    /// <summary>
    /// Requires a LevelEditor on the same GameObject.
    /// </summary>
    public void CloseWorkshopWindow ()
    {
        ((LevelEditor)this.GetComponent(typeof(LevelEditor))).showWorkshop = false;
    }

    /// <summary>
    /// Has only an OK button, which closes both the dialog and the Workshop window.
    /// </summary>
    public void WorkshopFailedConf ()
    {
        GUILayout.BeginVertical();

        GUILayout.Label(Language.publishFailed);

        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();

        if (GUILayout.Button(Language.ok))
        {
            CloseDialogBox();
            CloseWorkshopWindow();
        }

        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
    }
}
