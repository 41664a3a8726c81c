/*
 * Drives the game's character editor through Game.Do clicks and typing, then checks the files
 * written under Characters and the PlayerClothing object built from them. Both tests share the
 * "game" collection, so they run one after another on the same game state; the second writes its
 * own file and deletes it in finally, also resetting the active character.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("game")]
public class CharacterEditorTests
{
	/// <summary>
	/// Single throws unless exactly one PlayerClothing exists, which fails the test.
	/// </summary>
	static PlayerClothing Character() { return (PlayerClothing)Object.FindObjectsOfType(typeof(PlayerClothing)).Single(); }

	[Fact]
	public void MakesSavesAndOpensACharacterThatBecomesTheActiveOne()
	{
		Game.Home();
		Game.Do("click Character"); Game.Do("click Yes", 3);
		Game.Do("click Cockpit01"); Game.Do("click Fuselage"); Game.Do("click Fuselage01");
		// The save box ends with its name field, Save and Cancel; "Pilot!" is cleaned to pilot.
		Game.Do("click Save"); Game.Do("type " + (GUI.last.Count - 3) + " Pilot!"); Game.Do("click " + (GUI.last.Count - 2));
		Assert.Equal(new[] { "cockpit=Cockpit01", "fuselage=Fuselage01", "accessory=", "engine=Male01" }, File.ReadAllLines("Characters/pilot.txt"));
		Game.Do("click New");
		Assert.All(Character().parts, p => Assert.True(string.IsNullOrEmpty(p)));
		Game.Do("click Open"); Game.Do("click pilot");
		var worn = Character();
		Assert.Equal(new[] { "Cockpit01", "Fuselage01", "" }, worn.parts.Take(3));
		// The cockpit's object hangs under a transform named head, the fuselage has an object, and
		// the empty accessory slot has none.
		Assert.True(worn.playerParts[0].transform.parent.name == "head" && worn.playerParts[1] && !worn.playerParts[2]);
		Game.Do("click Exit", 3);
		Assert.True(Game.Shows("CHARACTER"));
		// What a spawning player reads (Player.InitializeCharacter): the character saved last.
		Global.activeCharacter = ""; Global.GetActiveCharacter();
		Assert.Equal("Cockpit01", Global.ReadCharacter(Global.activeCharacter)[0]);
	}

	[Fact]
	public void AnOpenedCharacterKeepsItsVoiceWhenAPartChanges()
	{
		Game.Home();
		Directory.CreateDirectory("Characters");
		File.WriteAllLines("Characters/ace.txt", new[] { "cockpit=Cockpit02", "fuselage=Fuselage01", "accessory=", "engine=Male02" });
		try
		{
			Game.Do("click Character"); Game.Do("click Yes", 3);
			Game.Do("click Open"); Game.Do("click ace");
			Game.Do("click Fuselage"); Game.Do("click Fuselage02");
			// Picking the existing name ace and confirming overwrites that file, and its engine
			// line, Male02, survives the fuselage change.
			Game.Do("click Save"); Game.Do("click ace"); Game.Do("click " + (GUI.last.Count - 2));
			Assert.Equal(new[] { "cockpit=Cockpit02", "fuselage=Fuselage02", "accessory=", "engine=Male02" }, File.ReadAllLines("Characters/ace.txt"));
			Game.Do("click Exit", 3);
		}
		finally { File.Delete("Characters/ace.txt"); Global.activeCharacter = ""; Global.SetActiveCharacter(); }
	}
}
