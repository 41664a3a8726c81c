using System.IO;
using UnityEngine;
using Xunit;

[Collection("game")]
public class OptionsTests
{
	[Fact]
	public void OptionsChangeApplyAndKeepTheSettingsAndTheLanguage()
	{
		Game.Home();
		Game.Do("click Options");
		Game.Do("click " + Controls.After("Language"));
		Assert.True(Game.Shows(Language.noLanguages));
		Game.Do("click OK");
		Game.Do("type " + Controls.After("Master Volume") + " 0.3");
		Game.Do("type " + Controls.After("Field of View") + " 75");
		Game.Do("click " + Controls.After("Forward"));
		Game.Do("key K");
		File.WriteAllText("Language/Test.txt", "back=Zuruck");
		Game.Do("click " + Controls.After("Language"));
		Game.Do("click Test");
		Game.Do("click Zuruck");
		Assert.True(Game.Shows("JOIN GAME"));
		Assert.Equal(0.3f, AudioListener.volume);
		Assert.Equal(75, Camera.main.fieldOfView);
		var settings = File.ReadAllText("settings.txt");
		Assert.All(new[] { "masterVolume=0.3", "fieldOfView=75", "forwardKey=K", "language=Test" }, s => Assert.Contains(s, settings));
		Game.Do("click Options");
		Assert.True(Game.Shows("Zuruck") && Game.Shows("K") && GUI.last[Controls.After("Master Volume")].value.Equals(0.3f));
		Game.Do("click Defaults");
		Game.Do("click Yes");
		Assert.True(Game.Shows("Back") && Game.Shows("English"));
		File.Delete("Language/Test.txt");
		Game.Do("click Back");
		Assert.True(Game.Shows("JOIN GAME"));
		Assert.Contains("masterVolume=1", File.ReadAllText("settings.txt"));
	}
}
