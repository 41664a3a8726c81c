// The map objects that the level editor lists and the map loader spawns by name from Resources
// (brushes, props, plants, effects, gameplay), their surface and skybox materials and ambient
// sounds; and the leveleditor scene. Trigger volumes sit on layer 2 (Ignore Raycast) so that
// ground casts pass through them; the editor's own objects use layers 21 (grid), 22 (markers,
// left out of the Workshop screenshot) and 23 (resize arrows).
using System;
using System.Linq;
using UnityEngine;

public static partial class Prefabs
{
	static void RegisterObjects()
	{
		foreach (var m in new[] { "concrete02", "grass01", "wood01" }) Asset("Materials/Surfaces/" + m, new Material(Shader.Find("Diffuse")) { name = m });
		foreach (var m in new[] { "sky01", "sunset01" }) Asset("Materials/Skyboxes/" + m, new Material(Shader.Find("Skybox/6 Sided")) { name = m });
		foreach (var a in new[] { "birds01", "wind01" }) Asset("Audio/Ambient/" + a, new AudioClip { name = a });
		var concrete = (Material)Resources.Load("Materials/Surfaces/concrete02");
		Type[] shape = { typeof(MeshFilter), typeof(MeshRenderer) };
		// A child on the parent's up axis; a shape gets a cube mesh and one material.
		GameObject Part(GameObject parent, string name, float y, Vector3 scale, bool active, params Type[] components)
		{
			var go = Child(parent, name, 0, y, 0, components);
			go.transform.localScale = scale;
			go.SetActive(active);
			return go;
		}
		BoxCollider Box(GameObject go, float y, Vector3 size, bool trigger)
		{
			var box = go.AddComponent<BoxCollider>();
			box.center = new Vector3(0, y, 0); box.size = size; box.isTrigger = trigger;
			return box;
		}
		GameObject Marker(GameObject parent) { var m = Part(parent, "Marker", 1, new Vector3(1, 2, 1), false, shape); m.layer = 22; return m; }
		Transform Indicator(GameObject parent, out Transform quad)
		{
			var indicator = Part(parent, "Indicator", 3, Vector3.one, false);
			quad = Part(indicator, "Quad", 0, Vector3.one, false, shape).transform;
			return indicator.transform;
		}

		// Brushes: a cube with uvs (the brush merger copies them) whose three submeshes (top, sides,
		// bottom) take the three saved materials.
		foreach (BrushType type in Enum.GetValues(typeof(BrushType)))
		{
			if (type == BrushType.Grass) continue;
			var mesh = Scenes.Cube(type.ToString()); var t = mesh.triangles;
			mesh.uv = new Vector2[mesh.vertexCount];
			mesh.SetTriangles(t.Skip(18).Take(6).ToArray(), 0);
			mesh.SetTriangles(t.Take(12).Concat(t.Skip(24)).ToArray(), 1);
			mesh.SetTriangles(t.Skip(12).Take(6).ToArray(), 2);
			Prefab("Prefabs/Objects/Brushes/" + type, "PrefabBrush", p =>
			{
				var b = p.GetComponent<Brush>();
				b.brushType = type; b.referenceMesh = p.GetComponent<MeshFilter>().sharedMesh = mesh;
				p.renderer.sharedMaterials = new[] { concrete, concrete, concrete };
			}, typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider), typeof(Brush));
		}
		// Props and plants (the loader skips plants named Plants* on a dedicated server).
		foreach (var (path, tag, h, solid) in new[] { ("Props/Crate", "PrefabProp", 1f, true), ("Props/Pillar", "PrefabProp", 4f, true), ("Plants/Tree01", "PrefabPlant", 4f, true), ("Plants/PlantsBush01", "PrefabPlant", 1f, false) })
			Prefab("Prefabs/Objects/" + path, tag, p =>
			{
				if (solid) Box(p, h / 2, new Vector3(1, h, 1), false);
				Part(p, "Mesh", h / 2, new Vector3(1, h, 1), true, shape);
			});

		const string effects = "Prefabs/Objects/Effects/", gameplay = "Prefabs/Objects/Gameplay/";
		Prefab(effects + "AmbientSound", "PrefabEffect", p =>
		{
			var s = p.GetComponent<AmbientSound>();
			s.sound = (AudioClip)Resources.Load("Audio/Ambient/wind01"); s.renderObject = Marker(p);
		}, typeof(AmbientSound));
		Prefab(effects + "Smoke", "PrefabEffect", p => p.GetComponent<ParticleEffect>().editorObject = Marker(p), typeof(ParticleSystem), typeof(ParticleEffect));
		Prefab(effects + "Text", "PrefabEffect", null, typeof(TextMesh), typeof(TextEffect));

		// Spawn points: FindSpawnPoint looks for the active child tagged with the team's spawn tag.
		foreach (var spawn in new[] { "SpawnAllies", "SpawnAxis", "SpawnSpectator" })
			Prefab(gameplay + spawn, "PrefabGameplay", p =>
			{
				Part(p, "Spawn", 0, Vector3.one, true).tag = spawn;
				p.GetComponent<Respawn>().renderObject = Marker(p);
			}, typeof(Respawn));
		// Flags (team 0 is neutral): the first collider is the pickup trigger, on only on the server;
		// worldCollider is solid while the dropped flag falls.
		foreach (var (name, team) in new[] { ("FlagNeutral", 0), ("FlagAllies", 1), ("FlagAxis", 2) })
			Prefab(gameplay + name, "PrefabGameplay", p =>
			{
				p.layer = 2;
				var f = p.GetComponent<GameFlag>();
				f.team = team;
				Box(p, 1, new Vector3(1, 2, 1), true).enabled = false;
				f.worldCollider = Box(p, 1, new Vector3(0.4f, 2, 0.4f), false);
				f.worldCollider.enabled = false;
				Part(p, "Pole", 1, new Vector3(0.1f, 2, 0.1f), true, shape);
				f.rotator = Part(p, "Rotator", 2, Vector3.one, true).transform;
				f.anemometer = Part(f.rotator.gameObject, "Anemometer", 0, new Vector3(0.8f, 0.1f, 0.1f), true, shape).transform;
				f.flagAudio = Part(p, "Audio", 1, Vector3.one, true, typeof(AudioSource)).audio;
				f.flagAudio.loop = true;
				f.flagLight = Part(p, "Light", 2, Vector3.one, true, typeof(Light));
				f.indicator = Indicator(p, out f.quad);
			}, typeof(GameFlag));
		foreach (var (name, team) in new[] { ("GoalAllies", 1), ("GoalAxis", 2) })
			Prefab(gameplay + name, "PrefabGameplay", p =>
			{
				p.layer = 2;
				var g = p.GetComponent<Goal>();
				g.team = team;
				Box(p, 1.5f, new Vector3(3, 3, 3), true);
				Part(p, "Ring", 3, new Vector3(3, 0.2f, 3), true, shape);
				g.indicator = Indicator(p, out g.quad);
			}, typeof(Goal));
		// Pickups by item kind (Global.RandomItem), which is also the slot the item goes to: 1 weapon (the
		// secondary slot, as robots get theirs: the main gun stays, and Ammo refills it), 2 upgrade, 3 supply.
		// The item bobs at height 0.
		foreach (var (name, type) in new[] { ("PickupWeapon", 1), ("PickupUpgrade", 2), ("PickupSupply", 3) })
			Prefab(gameplay + name, "PrefabGameplay", p =>
			{
				p.layer = 2;
				var i = p.GetComponent<PickupItem>();
				i.pickupType = type;
				Box(p, 0.75f, Vector3.one * 1.5f, true).enabled = false;
				i.enabledObject = Part(p, "Item", 0, Vector3.one, true);
				Part(i.enabledObject, "Model", 0.75f, Vector3.one * 0.5f, true, shape);
				i.disabledObject = Part(p, "Empty", 0, new Vector3(1, 0.2f, 1), false, shape.Append(typeof(ParticleSystem)).ToArray());
				i.disabledParticle = i.disabledObject.particleSystem;
			}, typeof(PickupItem));
		Prefab(gameplay + "Resupply", "PrefabGameplay", p =>
		{
			p.layer = 2;
			Box(p, 1.5f, new Vector3(4, 3, 4), true);
			Part(p, "Pad", 0.05f, new Vector3(4, 0.1f, 4), true, shape);
		}, typeof(ResupplyArea));
		// Catapults: a player's ground cast hits the solid pad and reads its Catapult. The pad is lower than the
		// player's hover height (its collider starts 0.4 above its feet), so that a player walks onto it.
		foreach (var (name, team) in new[] { ("CatapultAllies", 1), ("CatapultAxis", 2) })
			Prefab(gameplay + name, "PrefabGameplay", p =>
			{
				p.GetComponent<Catapult>().team = team;
				Box(p, 0.15f, new Vector3(3, 0.3f, 3), false);
				Part(p, "Pad", 0.15f, new Vector3(3, 0.3f, 3), true, shape);
			}, typeof(Catapult));
		Prefab(gameplay + "MovingPlatform", "PrefabGameplay", p =>
		{
			var m = p.GetComponent<MovingPlatform>();
			m.ghostShader = Shader.Find("Ghost");
			m.startPoint = Part(p, "Start", 0, Vector3.one, true).transform;
			m.endPoint = Part(p, "End", 4, Vector3.one, true).transform;
		}, typeof(MovingPlatform));

		// The level editor's resize arrow (an inspector prefab): it points along its up axis.
		Prefab("Prefabs/Editor/EditorArrow", "Untagged", p =>
		{
			p.layer = 23;
			Box(p, 1, new Vector3(0.6f, 2, 0.6f), false);
			Part(p, "Shaft", 1, new Vector3(0.2f, 2, 0.2f), true, shape);
		});
	}
}

public static partial class Scenes
{
	static void LevelEditorScene()
	{
		var cam = Camera().transform;
		cam.position = new Vector3(0, 5, -5); cam.eulerAngles = new Vector3(45, 0, 0);
		Level();
		GameObject.FindWithTag("Sun").transform.position = new Vector3(0, 20, 0);
		Steam();
		var preview = Make("Preview Camera", "Untagged", typeof(Camera));
		preview.transform.position = new Vector3(0, -1000, 0);
		preview.camera.cullingMask = 1 << LayerMask.NameToLayer("HUD");
		var grid = Make("Grid", "Untagged", typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider));
		grid.layer = 21;
		grid.transform.position = new Vector3(0, -0.005f, 0); grid.transform.localScale = new Vector3(1000, 0.01f, 1000);
		var editor = Make("Level Editor", "Untagged", typeof(LevelEditor), typeof(EditorDialogBox));
		editor.GetComponent<EditorDialogBox>().enabled = false;
		var e = editor.GetComponent<LevelEditor>();
		e.previewCamera = preview.camera;
		e.previewParent = Make("Preview", "Untagged").transform;
		e.previewParent.SetParent(preview.transform, false);
		e.sunModel = Make("Sun Model", "Untagged", typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider));
		e.sunModel.layer = 22;
		e.grid = grid;
		e.screenshot = new Texture2D(320, 180) { name = "screenshot" };
		e.worldLayerMask = 1 | 1 << 21;
		e.clickLayerMask = 1 | 1 << 2 | 1 << 22;
		e.abstractLayerMask = 1 << 23;
		e.selectionShader = Shader.Find("Selection");
		e.editorArrow = (GameObject)Resources.Load("Prefabs/Editor/EditorArrow");
	}
}
