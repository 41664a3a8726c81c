// The assets that the game loads from Resources, registered under their paths: blank sounds,
// materials and textures, and the prefabs built in code with the components the scripts look for.
using System;
using UnityEngine;

public static class Prefabs
{
	public static void Register()
	{
		foreach (var track in Music.tracks) Asset("Audio/Music/" + track, new AudioClip { name = track });
		foreach (var clip in new[] { "Audio/Ambient/wind", "Audio/Ambient/birds", "Audio/Human/Male01/hurt", "Audio/Human/Body/hit", "Audio/Plane/engine" })
			Asset(clip, new AudioClip { name = clip.Substring(clip.LastIndexOf('/') + 1) });
		foreach (var mat in new[] { "Materials/Surfaces/concrete02", "Materials/Surfaces/grass01", "Materials/Surfaces/stone01", "Materials/Skyboxes/sky01" })
			Asset(mat, new Material(Shader.Find("Diffuse")) { name = mat.Substring(mat.LastIndexOf('/') + 1) });
	}

	static void Asset(string path, UnityEngine.Object asset) { Resources.assets[path] = asset; }

	/// Builds a prefab (kept out of the scene until instantiated) and registers it under its path.
	static GameObject Prefab(string path, string tag, Action<GameObject> make, params Type[] components)
	{
		var go = Engine.Asset(path.Substring(path.LastIndexOf('/') + 1), p =>
		{
			p.tag = tag;
			foreach (var t in components) Scenes.Fill(p.AddComponent(t));
			make?.Invoke(p);
		});
		Asset(path, go);
		return go;
	}
}
