/*
 * Draws the player menu: a team button and a character button in the left half of the same screen
 * area the options screen uses. OnEnable calls Global.GetActiveCharacter before any drawing
 * happens, and each click opens a MainMenu dialog.
 */
using System;
using UnityEngine;

[Serializable]
public class ScreenPlayer : MonoBehaviour
{
	public GUISkin skin;
	
	public virtual void OnEnable ()
	{
		Global.GetActiveCharacter ();
	}
	
	public virtual void OnGUI ()
	{
		GUI.skin = skin;
		GUI.enabled = Global.menusEnabled;
		var area = new Rect (170, 40, Screen.width - 180, Screen.height - 80);
		var width = GUILayout.Width (area.width * 0.2f);
		GUI.BeginGroup (area);

		GUILayout.BeginArea (new Rect (0, 0, area.width * 0.5f - 5, area.height), skin.box);
			GUILayout.BeginHorizontal ();
				GUILayout.Label (new GUIContent (Language.teamChoice, Language.teamChoiceTooltip), "MenuLabel");
				// The label comes from Global.desiredTeam through Global.ReturnTeamName; a click
				// opens dialog 24.
				if (GUILayout.Button (Global.ReturnTeamName (Global.desiredTeam)))
				{
					GetComponent<MainMenu> ().PlayClick ();
					GetComponent<MainMenu> ().Dialog (24);
				}
			GUILayout.EndHorizontal ();
			GUILayout.BeginHorizontal ();
				GUILayout.Label (new GUIContent (Language.characterChoice, Language.characterChoiceTooltip), "MenuLabel");
				if (GUILayout.Button (Global.activeCharacter))
				{
					GetComponent<MainMenu> ().PlayClick ();
					// The character list is fetched again on each click; dialog 25 opens when it
					// has entries, and dialog 30 opens otherwise.
					GetComponent<DialogBox> ().characters = Global.GetCharacters ();
					if (GetComponent<DialogBox> ().characters.Length > 0)
						GetComponent<MainMenu> ().Dialog (25);
					else
						GetComponent<MainMenu> ().Dialog (30);
				}
			GUILayout.EndHorizontal ();
		GUILayout.EndArea ();
		
		GUI.EndGroup ();
		
		// Copies the hovered control's tooltip to Global.tooltip, as the options screen does.
		Global.tooltip = GUI.tooltip;
	}
}
