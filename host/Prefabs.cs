// The assets that the game loads from Resources, registered under their paths: blank sounds,
// materials and textures, and the prefabs built in code with the components the scripts look for.
using System;
using System.Linq;
using UnityEngine;

public static partial class Prefabs
{
	public static void Register()
	{
		foreach (var track in Music.tracks) Asset("Audio/Music/" + track, new AudioClip { name = track });
		RegisterPlayers();
		RegisterObjects();
	}

	public static void Asset(string path, UnityEngine.Object asset) { Resources.assets[path] = asset; }

	/// A child at a local position; a renderer keeps one blank material.
	static GameObject Child(GameObject parent, string name, float x, float y, float z, params Type[] components)
	{
		var go = Scenes.Make(name, "Untagged", components);
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = new Vector3(x, y, z);
		if (go.renderer) go.renderer.sharedMaterials = go.renderer.sharedMaterials.Take(1).ToArray();
		return go;
	}

	/// Builds a prefab (kept out of the scene until instantiated) and registers it under its path.
	public static GameObject Prefab(string path, string tag, Action<GameObject> make, params Type[] components)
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
