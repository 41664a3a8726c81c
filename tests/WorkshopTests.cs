using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("game")]
public class WorkshopTests
{
	[Fact]
	public void APublishedMapIsUpdatedThenDownloadedBack()
	{
		Game.Home();
		Game.Do("click Editor"); Game.Do("click Yes", 4);
		Game.Do("click Box"); Game.Do("click Add to scene ==>");
		Game.Do("click Save"); int field = GUI.last.FindLastIndex(c => c.kind == "TextField");
		Game.Do("type " + field + " mine"); Game.Do("click " + (field + 1), 1);
		foreach (var text in new[] { "First", "Second" })
		{
			Game.Do("click STEAM Workshop", 1); Game.Do("type " + Controls.After("Description:") + " " + text);
			Game.Do("click Publish"); Game.Do("click Yes", 5);
			Assert.True(Game.Shows(Language.publishSuccess)); Game.Do("click OK");
		}
		var ws = Path.Combine(Environment.GetEnvironmentVariable("STEAM_STANDIN_DIR"), "workshop");
		var entry = Directory.GetFiles(ws, "*.json").Single(f => File.ReadAllText(f).Contains("\"mine.txt\""));
		Assert.Contains("\"Description\":\"Second\"", File.ReadAllText(entry));
		var preview = File.ReadAllBytes(Path.ChangeExtension(entry, ".preview"));
		Assert.Equal((320, 180), (System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(preview.AsSpan(16)), System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(preview.AsSpan(20))));
		File.Delete("Maps/mine.txt");
		Game.Do("click Exit"); Game.Do("click Yes", 4);
		Game.Do("click Download Subscribed", 5);
		Assert.Equal(File.ReadAllBytes(Path.ChangeExtension(entry, ".file")), File.ReadAllBytes("Maps/mine.txt"));
		File.Delete("Maps/mine.txt");
		Assert.True(Game.Shows("EDITOR"));
	}
}
