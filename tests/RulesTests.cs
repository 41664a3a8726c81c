using System.IO;
using UnityEngine;
using Xunit;

[Collection("game")]
public class RulesTests
{
	[Fact]
	public void SettingsWrittenAreReadBack()
	{
		SettingsInfo.fieldOfView = 72.5f; SettingsInfo.musicVolume = 0.25f; SettingsInfo.invertY = true; SettingsInfo.forwardKey.code = KeyCode.UpArrow;
		Global.WriteSettings();
		SettingsInfo.fieldOfView = 60; SettingsInfo.musicVolume = 1; SettingsInfo.invertY = false; SettingsInfo.forwardKey.code = KeyCode.W;
		Global.ReadSettings();
		Assert.Equal(72.5f, SettingsInfo.fieldOfView);
		Assert.Equal(0.25f, SettingsInfo.musicVolume);
		Assert.True(SettingsInfo.invertY);
		Assert.Equal(KeyCode.UpArrow, SettingsInfo.forwardKey.code);
		Assert.Contains("forwardKey=UpArrow", File.ReadAllText("settings.txt"));
	}

	[Fact]
	public void StringPadPadsShortTextAndCutsLongText()
	{
		Assert.Equal("a   ", Global.StringPad("a", 20));
		Assert.Equal("WWW", Global.StringPad("WWWWW", 36));
	}
}
