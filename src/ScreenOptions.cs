/*
 * Draws the options menu as two scrolling panels side by side in a fixed margin of the screen.
 * Every GUI pass reads and writes the static SettingsInfo fields directly, so a change lands in
 * the settings as soon as a control moves. OnEnable loads the settings first and, outside the
 * editor, finds where the stored resolution sits in Screen.resolutions so the resolution slider
 * starts there. The left panel holds graphics, audio and input controls; the right holds the
 * language choice and one row per key binding, built by KeyBinds. Buttons hand off to MainMenu and
 * DialogBox components fetched from the same GameObject, and the hovered tooltip is copied to
 * Global.tooltip at the end of each pass.
 */
using System;
using UnityEngine;

[Serializable]
public class ScreenOptions : MonoBehaviour
{
	public GUISkin skin;
	[NonSerialized]
	public static int resolutionChoice;
	private string[] availableLanguages;
	/// <summary>
	/// Set in OnEnable; true only on the Windows player or the Windows editor, and decides whether
	/// the gamepad row is drawn.
	/// </summary>
	private bool gamepadPlatform;
	/// <summary>
	/// Scroll positions must be stored between passes, because GUILayout returns the new position
	/// each call and forgets it otherwise.
	/// </summary>
	private Vector2 keyScroll;
	private Vector2 optionsScroll;
	
	public virtual void OnEnable ()
	{
		gamepadPlatform = (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor);
		// Settings must be loaded before the search below, which compares against
		// SettingsInfo.resolution.
		Global.ReadSettings ();
		
		if (!Application.isEditor)
		{
			// The last matching index wins; if nothing matches, or in the editor, resolutionChoice
			// keeps whatever value it already had.
			for (var i = 0; i < Screen.resolutions.Length; i++)
				if (Screen.resolutions[i].width == SettingsInfo.resolution.width && Screen.resolutions[i].height == SettingsInfo.resolution.height)
					resolutionChoice = i;
		}
			
		availableLanguages = Global.GetLanguages ();
	}
	
	public virtual void OnGUI ()
	{
		GUI.skin = skin;
		GUI.enabled = Global.menusEnabled;
		// The area leaves margins of 170 px left, 10 right and 40 top and bottom; a 1280x720
		// screen gives a 1100x640 area.
		var area = new Rect (170, 40, Screen.width - 180, Screen.height - 80);
		// Every control column is one fifth of the area width, 220 px in the 1100 px example.
		var width = GUILayout.Width (area.width * 0.2f);
		GUI.BeginGroup (area);

		// Each panel is half the area minus 5 px, and the right one starts 5 px past the centre,
		// leaving a 10 px gap between them.
		GUILayout.BeginArea (new Rect (0, 0, area.width * 0.5f - 5, area.height), skin.box);
			optionsScroll = GUILayout.BeginScrollView (optionsScroll, false, false);
				GUILayout.Label ("<b>" + Language.optionsGraphics + "</b>");
				GUILayout.BeginHorizontal ();
					GUILayout.Label (new GUIContent (SettingsInfo.resolution.width + " x " + SettingsInfo.resolution.height, Language.resolutionTooltip), "MenuLabel");
					// The int cast truncates the float slider value to an index from 0 to the
					// resolution count minus one; the chosen resolution is written back on every
					// pass, even when the slider has not moved.
					resolutionChoice = (int)GUILayout.HorizontalSlider (resolutionChoice, 0, Screen.resolutions.Length - 1, width);
					SettingsInfo.resolution = Screen.resolutions[resolutionChoice];
				GUILayout.EndHorizontal ();
				GUILayout.BeginHorizontal ();
					GUILayout.Label (new GUIContent (Language.fullscreen, Language.fullscreenTooltip), "MenuLabel");
					SettingsInfo.fullScreen = GUILayout.Toggle (SettingsInfo.fullScreen, "", width);
				GUILayout.EndHorizontal ();
				GUILayout.BeginHorizontal ();
					GUILayout.Label (new GUIContent (Language.verticalSync, Language.verticalSyncTooltip), "MenuLabel");
					SettingsInfo.vSync = GUILayout.Toggle (SettingsInfo.vSync, "", width);
				GUILayout.EndHorizontal ();
				GUILayout.BeginHorizontal ();
					GUILayout.Label (new GUIContent (Language.shadowDistance, Language.shadowDistanceTooltip + " <i>" + Language.shadowDistanceExtra + "</i>"), "MenuLabel");
					// Shadow distance is limited to the 30 to 150 range.
					SettingsInfo.shadowDistance = GUILayout.HorizontalSlider (SettingsInfo.shadowDistance, 30, 150, width);
				GUILayout.EndHorizontal ();
				GUILayout.BeginHorizontal ();
					GUILayout.Label (new GUIContent (Language.shadowQuality, Language.shadowQualityTooltip + " <i>" + Language.shadowQualityExtra + "</i>"), "MenuLabel");
					// The int cast gives whole steps 0, 1 or 2; because it truncates, the top
					// value is reached only at the far right end of the slider.
					SettingsInfo.shadowQuality = (int)GUILayout.HorizontalSlider (SettingsInfo.shadowQuality, 0, 2, width);
				GUILayout.EndHorizontal ();
				GUILayout.BeginHorizontal ();
					GUILayout.Label (new GUIContent (Language.antiAliasing, Language.antiAliasingTooltip + " <i>" + Language.antiAliasingExtra + "</i>"), "MenuLabel");
					// Same truncation as shadow quality, over the steps 0 to 3.
					SettingsInfo.antiAliasing = (int)GUILayout.HorizontalSlider (SettingsInfo.antiAliasing, 0, 3, width);
				GUILayout.EndHorizontal ();
				GUILayout.BeginHorizontal ();
					GUILayout.Label (new GUIContent (Language.fxaa, Language.fxaaTooltip), "MenuLabel");
					SettingsInfo.fxaa = GUILayout.Toggle (SettingsInfo.fxaa, "", width);
				GUILayout.EndHorizontal ();
				GUILayout.BeginHorizontal ();
					GUILayout.Label (new GUIContent (Language.postEffects, Language.postEffectsTooltip), "MenuLabel");
					SettingsInfo.postEffects = GUILayout.Toggle (SettingsInfo.postEffects, "", width);
				GUILayout.EndHorizontal ();
				GUILayout.BeginHorizontal ();
					GUILayout.Label (new GUIContent (Language.fieldOfView, Language.fieldOfViewTooltip + " <i>" + Language.fieldOfViewExtra + "</i>"), "MenuLabel");
					// Field of view is limited to the 60 to 80 range.
					SettingsInfo.fieldOfView = GUILayout.HorizontalSlider (SettingsInfo.fieldOfView, 60, 80, width);
				GUILayout.EndHorizontal ();
				GUILayout.Space (20);
				GUILayout.Label ("<b>" + Language.optionsAudio + "</b>");
				GUILayout.BeginHorizontal ();
					GUILayout.Label (new GUIContent (Language.masterVolume, Language.masterVolumeTooltip), "MenuLabel");
					SettingsInfo.masterVolume = GUILayout.HorizontalSlider (SettingsInfo.masterVolume, 0, 1, width);
				GUILayout.EndHorizontal ();
				GUILayout.BeginHorizontal ();
					GUILayout.Label (new GUIContent (Language.musicVolume, Language.musicVolumeTooltip), "MenuLabel");
					SettingsInfo.musicVolume = GUILayout.HorizontalSlider (SettingsInfo.musicVolume, 0, 1, width);
				GUILayout.EndHorizontal ();
				GUILayout.BeginHorizontal ();
					GUILayout.Label (new GUIContent (Language.engineSound, Language.engineSoundTooltip), "MenuLabel");
					SettingsInfo.engineSound = GUILayout.Toggle (SettingsInfo.engineSound, "", width);
				GUILayout.EndHorizontal ();
				GUILayout.BeginHorizontal ();
					GUILayout.Label (new GUIContent (Language.dingOnHit, Language.dingOnHitTooltip), "MenuLabel");
					SettingsInfo.dingSound = GUILayout.Toggle (SettingsInfo.dingSound, "", width);
				GUILayout.EndHorizontal ();
				GUILayout.Space (20);
				GUILayout.Label ("<b>" + Language.optionsInput + "</b>");
				GUILayout.BeginHorizontal ();
					GUILayout.Label (new GUIContent (Language.sensitivity, Language.sensitivityTooltip), "MenuLabel");
					// Sensitivity runs from 0.25 to 2.
					SettingsInfo.sensitivity = GUILayout.HorizontalSlider (SettingsInfo.sensitivity, 0.25f, 2f, width);
				GUILayout.EndHorizontal ();
				GUILayout.BeginHorizontal ();
					GUILayout.Label (new GUIContent (Language.invertY, Language.invertYTooltip), "MenuLabel");
					SettingsInfo.invertY = GUILayout.Toggle (SettingsInfo.invertY, "", width);
				GUILayout.EndHorizontal ();
				GUILayout.BeginHorizontal ();
					GUILayout.Label (new GUIContent (Language.invertX, Language.invertXTooltip), "MenuLabel");
					SettingsInfo.invertX = GUILayout.Toggle (SettingsInfo.invertX, "", width);
				GUILayout.EndHorizontal ();
				if (gamepadPlatform)
				{
					GUILayout.BeginHorizontal ();
						GUILayout.Label (new GUIContent (Language.useGamepad, Language.useGamepadTooltip), "MenuLabel");
						SettingsInfo.useGamepad = GUILayout.Toggle (SettingsInfo.useGamepad, "", width);
					GUILayout.EndHorizontal ();
				}
			GUILayout.EndScrollView ();
		GUILayout.EndArea ();
		
		GUILayout.BeginArea (new Rect (area.width * 0.5f + 5, 0, area.width * 0.5f - 5, area.height), skin.box);
			keyScroll = GUILayout.BeginScrollView (keyScroll, false, false);
				GUILayout.BeginHorizontal ();
					GUILayout.Label (new GUIContent (Language.language, Language.languageTooltip), "MenuLabel");
					// The button shows the current language name. The list is fetched again on
					// every click, and it is stored on DialogBox before dialog 35 opens when at
					// least one language exists, or dialog 36 otherwise.
					if (GUILayout.Button (SettingsInfo.language))
					{
						GetComponent<MainMenu> ().PlayClick ();
						GetComponent<DialogBox> ().languages = Global.GetLanguages ();
						if (GetComponent<DialogBox> ().languages.Length > 0)
							GetComponent<MainMenu> ().Dialog (35);
						else
							GetComponent<MainMenu> ().Dialog (36);
					}
				GUILayout.EndHorizontal ();
				GUILayout.Label ("<b>" + Language.optionsPlayerControls + "</b>");
				// Each call draws one row, so the order of these calls is the on-screen order.
				KeyBinds (SettingsInfo.forwardKey);
				KeyBinds (SettingsInfo.backwardKey);
				KeyBinds (SettingsInfo.leftKey);
				KeyBinds (SettingsInfo.rightKey);
				KeyBinds (SettingsInfo.fire1Key);
				KeyBinds (SettingsInfo.fire2Key);
				KeyBinds (SettingsInfo.fire3Key);
				KeyBinds (SettingsInfo.upKey);
				KeyBinds (SettingsInfo.downKey);
				KeyBinds (SettingsInfo.dropKey);
				KeyBinds (SettingsInfo.panLeftKey);
				KeyBinds (SettingsInfo.panRightKey);
				GUILayout.Space (20);
				GUILayout.Label ("<b>" + Language.optionsEditorControls + "</b>");
				KeyBinds (SettingsInfo.toggleGridKey);
				KeyBinds (SettingsInfo.speedKey);
				KeyBinds (SettingsInfo.manipulateKey);
				KeyBinds (SettingsInfo.manipulateAltKey);
				KeyBinds (SettingsInfo.deleteKey);
				KeyBinds (SettingsInfo.copyKey);
				KeyBinds (SettingsInfo.resetKey);
				KeyBinds (SettingsInfo.zoomKey);
			GUILayout.EndScrollView ();
		GUILayout.EndArea ();

		GUI.EndGroup ();
		
		// GUI.tooltip holds the tooltip of the control under the pointer in this pass; copying it
		// out lets code outside this class draw it.
		Global.tooltip = GUI.tooltip;
	}
	
	/// <summary>
	/// Draws one binding row: the key's name and a button showing its current code. A click stores
	/// this Key on DialogBox as selectedKey before opening dialog 19, so the dialog has the key to
	/// act on.
	/// </summary>
	public virtual void KeyBinds (Key myKey)
	{
		GUILayout.BeginHorizontal ();
			GUILayout.Label (new GUIContent (myKey.name), "MenuLabel");
			if (GUILayout.Button (myKey.code.ToString ()))
			{
				GetComponent<MainMenu> ().PlayClick ();
				GetComponent<DialogBox> ().selectedKey = myKey;
				GetComponent<DialogBox> ().OpenDialogBox (19);
			}
		GUILayout.EndHorizontal ();
	}
}
