using System.Linq;
using UnityEngine;
using Xunit;

[Collection("game")]
public class MainMenuTests
{
	[Fact]
	public void MainMenuOpensCreditsAndGuideAndTogglesWithEscape()
	{
		Game.Home();
		Assert.True(new[] { "JOIN GAME", "HOST GAME", "CHARACTER", "OPTIONS", "EDITOR", "GUIDE", "CREDITS", "QUIT", "Download Subscribed" }.All(Game.Shows));
		Assert.Contains(GUI.last, c => c.text.StartsWith("Version: " + Global.currentGameVersion));
		Game.Do("click Credits");
		Assert.True(Game.Shows("CREATOR:") && Game.Shows("BACK"));
		Game.Do("click Back");
		Game.Do("click Guide");
		Assert.True(Game.Shows("Open guide in browser?"));
		Game.Do("click Yes");
		Assert.False(Game.Shows("Open guide in browser?"));
		Game.Do("key Escape");
		Assert.Empty(GUI.last);
		Game.Do("key Escape");
		Assert.True(Game.Shows("JOIN GAME"));
	}

	[Fact]
	public void QuitAsksAndEndsTheProgram()
	{
		using (var copy = new Copy("quit"))
		{
			foreach (var command in new[] { "wait 5", "click Quit", "wait 1", "screen", "click Yes", "wait 1" }) copy.Type(command);
			Assert.True(copy.Says("Quit game?"));
			Assert.Equal(0, copy.Exit());
		}
	}
}
