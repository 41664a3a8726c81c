using UnityEngine;
using System.Collections;

public partial class Global : MonoBehaviour
{
	// Also saves the settings, since the menus read settings.txt back before showing them. A
	// headless run keeps its minimum settings out of the file.
	public static void ApplySettings()
	{
		if (!Global.headless)
		{
			Global.WriteSettings();
		}
		Language.Localize(SettingsInfo.language);
		// The menus' buttons are made from the language's texts, so they are made again.
		MainMenu menu = (MainMenu)FindObjectOfType(typeof(MainMenu));
		if (menu)
		{
			menu.SetMenu();
		}
		Resolution resolution = SettingsInfo.resolution;
		if (resolution.width > 0 && resolution.height > 0)
		{
			Screen.SetResolution(resolution.width, resolution.height, SettingsInfo.fullScreen);
		}
		QualitySettings.shadowDistance = SettingsInfo.shadowDistance;
		// Shadow quality 0, 1, 2 is off, hard, soft, the order of LightShadows; the sun casts them.
		GameObject sun = GameObject.FindWithTag("Sun");
		if (sun && sun.light)
		{
			sun.light.shadows = (LightShadows)Mathf.Clamp(SettingsInfo.shadowQuality, 0, 2);
		}
		// Anti-aliasing 0 to 3 is off, 2x, 4x, 8x.
		int antiAliasing = Mathf.Clamp(SettingsInfo.antiAliasing, 0, 3);
		QualitySettings.antiAliasing = antiAliasing > 0 ? 1 << antiAliasing : 0;
		QualitySettings.vSyncCount = SettingsInfo.vSync ? 1 : 0;
		AudioListener.volume = SettingsInfo.masterVolume;
		Music.SetVolume(SettingsInfo.musicVolume);
		Camera mainCamera = Camera.main;
		if (mainCamera)
		{
			mainCamera.fieldOfView = SettingsInfo.fieldOfView;
			Bloom bloom = (Bloom)mainCamera.GetComponent(typeof(Bloom));
			if (bloom)
			{
				bloom.enabled = SettingsInfo.postEffects;
			}
			SunShafts shafts = (SunShafts)mainCamera.GetComponent(typeof(SunShafts));
			if (shafts)
			{
				shafts.enabled = SettingsInfo.postEffects;
			}
		}
	}

	public static void MinimumSettings()
	{
		// Screen.resolutions runs from smallest to largest.
		if (Screen.resolutions.Length > 0)
		{
			SettingsInfo.resolution = Screen.resolutions[0];
		}
		SettingsInfo.fullScreen = false;
		SettingsInfo.shadowDistance = 0;
		SettingsInfo.shadowQuality = 0;
		SettingsInfo.antiAliasing = 0;
		SettingsInfo.fxaa = false;
		SettingsInfo.postEffects = false;
		SettingsInfo.vSync = false;
		SettingsInfo.masterVolume = 0;
		SettingsInfo.musicVolume = 0;
		SettingsInfo.engineSound = false;
		SettingsInfo.dingSound = false;
		SettingsInfo.humanSound = false;
		Global.ApplySettings();
	}

	// Needs 7 tokens as WriteLevelProperties writes them: keyword, position x y z, angles x y z.
	public static void CameraProperties(string[] lineSplit)
	{
		if (Global.isDedicatedServer || Global.headless)
		{
			return;
		}
		if ((bool)Camera.main && lineSplit.Length >= 7)
		{
			Transform cameraTransform = Camera.main.transform;
			cameraTransform.position = new Vector3(Global.StringToFloat(lineSplit[1]), Global.StringToFloat(lineSplit[2]), Global.StringToFloat(lineSplit[3]));
			cameraTransform.eulerAngles = new Vector3(Global.StringToFloat(lineSplit[4]), Global.StringToFloat(lineSplit[5]), Global.StringToFloat(lineSplit[6]));
		}
		else
		{
			Debug.Log("Invalid camera parameters");
		}
	}

	// One chat line: "a, b, c".
	public static string FormatList(string[] list)
	{
		return string.Join(", ", list);
	}
}
