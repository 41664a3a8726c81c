/*
 * Draws a fixed credits panel inside the menu area. Its rectangles are recomputed from the screen
 * size at each physics step and then used in OnGUI.
 */
using UnityEngine;

public class ScreenCredits : MonoBehaviour {

	public GUISkin skin;
	
	private Rect areaRect;
	private Rect creditsRect;

	public void FixedUpdate () {
		areaRect = new Rect(170, 40, Screen.width - 180, Screen.height - 80);
		// This makes a 400-pixel-wide box centred in the area; an area width of 820 gives x = 210.
		creditsRect = new Rect((areaRect.width * 0.5f) - 200, (areaRect.height * 0.2f) - 50, 400, 405);
	}
	
	public void OnGUI () {
		GUI.skin = skin;
		GUI.enabled = Global.menusEnabled;
		
		GUI.BeginGroup(areaRect);
		{
			GUILayout.BeginArea(creditsRect, skin.box);
			{
				Center(Language.creditsCreator);
				Center("Jordan Vale");
				Center(" ");
				Center(Language.creditsMusic);
				Center("Chris Moreno");
				Center("Velvet Pinecone");
				Center("Echo Drift");
				Center("Nimbus Sound");
				Center(" ");
				GUILayout.Label(Language.videoPolicy);
			}
			GUILayout.EndArea();
		}
		GUI.EndGroup();
		Global.tooltip = GUI.tooltip;		
	}
	
	/// <summary>
	/// Flexible space on both sides of the label centres it.
	/// </summary>
	public void Center (string text) {
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label(text);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}
}
