using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("game")]
public class RulesTests
{
	[Fact]
	public void SettingsAndServerWrittenUnderACommaLocaleAreReadBack()
	{
		var culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		SettingsInfo.fieldOfView = 72.5f; SettingsInfo.musicVolume = 0.25f; SettingsInfo.invertY = true; SettingsInfo.forwardKey.code = KeyCode.UpArrow;
		ServerInfo.respawnTime = 7.5f;
		try { Global.WriteSettings(); Global.WriteServer(); } finally { CultureInfo.CurrentCulture = culture; }
		SettingsInfo.fieldOfView = 60; SettingsInfo.musicVolume = 1; SettingsInfo.invertY = false; SettingsInfo.forwardKey.code = KeyCode.W;
		Global.ReadSettings();
		Global.ReadServer();
		Assert.Equal(7.5f, ServerInfo.respawnTime);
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

	[Fact]
	public void CombinedBrushesKeepEverySubmeshOfAMaterial()
	{
		Game.Home();
		Game.Do("load leveleditor", 4);
		var brushes = GameObject.FindWithTag("Brushes");
		var concrete = Resources.LoadAll<Material>("Materials/Surfaces").First();
		// Eight submeshes of 19998 vertices go into three merged meshes.
		for (int i = 0; i < 8; i++)
		{
			var brush = new GameObject("Brush", typeof(MeshFilter), typeof(MeshRenderer));
			brush.transform.parent = brushes.transform;
			brush.GetComponent<MeshFilter>().mesh = new Mesh { vertices = new Vector3[19998], uv = new Vector2[19998], triangles = Enumerable.Range(0, 19998).ToArray() };
			brush.renderer.sharedMaterials = new[] { concrete };
		}
		Global.CombineBrushes();
		Assert.Equal(8 * 19998, brushes.GetComponentsInChildren<MeshFilter>().Where(f => f.name.StartsWith(concrete.name + "_")).Sum(f => f.mesh.vertexCount));
	}
}
