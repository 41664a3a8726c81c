/*
 * Holds the client's graphics, audio, input and language settings plus the key bindings in static
 * fields. GetSettingsInfo resets the plain settings to defaults but leaves the Key objects alone,
 * so bindings survive it. SetKeyNames replaces each binding's display name with the matching
 * Language string while keeping its KeyCode.
 */
using System;
using UnityEngine;

[Serializable]
public class SettingsInfo : MonoBehaviour
{
	[NonSerialized]
	public static Resolution resolution;
	[NonSerialized]
	public static bool fullScreen;
	[NonSerialized]
	public static float shadowDistance;
	[NonSerialized]
	public static int shadowQuality;
	[NonSerialized]
	public static int antiAliasing;
	[NonSerialized]
	public static bool fxaa;
	[NonSerialized]
	public static bool postEffects;
	[NonSerialized]
	public static bool vSync;
	[NonSerialized]
	public static bool showIndicators;
	[NonSerialized]
	public static float fieldOfView;
	[NonSerialized]
	public static float masterVolume;
	[NonSerialized]
	public static float musicVolume;
	[NonSerialized]
	public static bool engineSound;
	[NonSerialized]
	public static bool dingSound;
	[NonSerialized]
	public static bool humanSound;
	[NonSerialized]
	public static bool invertY;
	[NonSerialized]
	public static bool invertX;
	[NonSerialized]
	public static bool useGamepad;
	[NonSerialized]
	public static float sensitivity;
	/// <summary>
	/// language starts as English when the class loads, and GetSettingsInfo sets the same value
	/// again.
	/// </summary>
	[NonSerialized]
	public static string language = "English";

	/// <summary>
	/// Each Key is built once when the class is first used, from a label and a default KeyCode;
	/// SetKeyNames later replaces the label.
	/// </summary>
	[NonSerialized]
	public static Key forwardKey = new Key("Forward", KeyCode.W);
	[NonSerialized]
	public static Key backwardKey = new Key("Backward", KeyCode.S);
	[NonSerialized]
	public static Key leftKey = new Key("Left", KeyCode.A);
	[NonSerialized]
	public static Key rightKey = new Key("Right", KeyCode.D);
	[NonSerialized]
	public static Key upKey = new Key("Jump/Up", KeyCode.Space);
	/// <summary>
	/// downKey and manipulateAltKey start on the same key, LeftControl.
	/// </summary>
	[NonSerialized]
	public static Key downKey = new Key("Down", KeyCode.LeftControl);
	[NonSerialized]
	public static Key fire1Key = new Key("Fire Primary", KeyCode.Mouse0);
	[NonSerialized]
	public static Key fire2Key = new Key("Fire Secondary", KeyCode.Mouse1);
	[NonSerialized]
	public static Key fire3Key = new Key("Use Upgrade", KeyCode.Mouse2);
	[NonSerialized]
	public static Key dropKey = new Key("Drop Flag", KeyCode.F);
	[NonSerialized]
	public static Key menuKey = new Key("Menu", KeyCode.Tab);
	[NonSerialized]
	public static Key panLeftKey = new Key("Pan Left", KeyCode.Q);
	[NonSerialized]
	public static Key panRightKey = new Key("Pan Right", KeyCode.E);
	[NonSerialized]
	public static Key toggleGridKey = new Key("Toggle Grid", KeyCode.G);
	[NonSerialized]
	public static Key speedKey = new Key("Speed", KeyCode.LeftShift);
	[NonSerialized]
	public static Key manipulateKey = new Key("Manipulate 1", KeyCode.LeftAlt);
	[NonSerialized]
	public static Key manipulateAltKey = new Key("Manipulate 2", KeyCode.LeftControl);
	[NonSerialized]
	public static Key deleteKey = new Key("Delete", KeyCode.Delete);
	[NonSerialized]
	public static Key copyKey = new Key("Copy", KeyCode.C);
	[NonSerialized]
	public static Key resetKey = new Key("Reset", KeyCode.R);
	[NonSerialized]
	public static Key zoomKey = new Key("Zoom", KeyCode.Z);

	// Default settings info
	public static void GetSettingsInfo()
	{
		// Every non-key setting is assigned here, so a call discards earlier values for all of
		// them; resolution is a struct held in a static field, so its members are set in place,
		// giving 800 by 600 at 60 Hz.
		resolution.width = 800;
		resolution.height = 600;
		resolution.refreshRate = 60;
		fullScreen = true;
		shadowDistance = 75;
		shadowQuality = 2;
		antiAliasing = 2;
		vSync = true;
		showIndicators = true;
		fxaa = false;
		postEffects = true;
		fieldOfView = 70;
		masterVolume = 1;
		// Music defaults to half volume and master to full.
		musicVolume = 0.5f;
		engineSound = true;
		dingSound = true;
		humanSound = false;
		invertY = false;
		invertX = false;
		useGamepad = false;
		sensitivity = 1;
		language = "English";
	}

	// Get key names from language file
	public static void SetKeyNames()
	{
		// Only the name is assigned, so a language change never alters which KeyCode a binding
		// uses.
		forwardKey.name = Language.forwardKey;
		backwardKey.name = Language.backwardKey;
		leftKey.name = Language.leftKey;
		rightKey.name = Language.rightKey;
		upKey.name = Language.upKey;
		downKey.name = Language.downKey;
		fire1Key.name = Language.fire1Key;
		fire2Key.name = Language.fire2Key;
		fire3Key.name = Language.fire3Key;
		dropKey.name = Language.dropKey;
		menuKey.name = Language.menuKey;
		panLeftKey.name = Language.panLeftKey;
		panRightKey.name = Language.panRightKey;
		toggleGridKey.name = Language.toggleGridKey;
		speedKey.name = Language.speedKey;
		manipulateKey.name = Language.manipulateKey;
		manipulateAltKey.name = Language.manipulateAltKey;
		deleteKey.name = Language.deleteKey;
		copyKey.name = Language.copyKey;
		resetKey.name = Language.resetKey;
		zoomKey.name = Language.zoomKey;
	}

	public void Main()
	{
	}
}
