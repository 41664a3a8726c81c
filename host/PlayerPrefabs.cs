// The player, the robot and the spectator that the level spawns, and what they load from Resources:
// the character parts and voices, their sounds, the item icons and the upgrade and supply effects;
// and the charactereditor scene. Layers follow LayerMask's table: Ignore Raycast 2, HUD 8,
// PlayerAllies 9, PlayerAxis 10, PlayerGeneric 11.
using System;
using System.Linq;
using UnityEngine;

public static partial class Prefabs
{
	static readonly string[] voicePacks = { "Male01", "Male02" };
	// The character editor's model (CharacterEditor.characterPrefab): the player's clothing and voice on its model.
	internal static GameObject character;

	static void RegisterPlayers()
	{
		// The model that PlayerClothing dresses: an Animator over the skinned body and its bones, which the
		// parts find by name ("head" for hats, "spine_middle" for body parts, any of them for skinned parts).
		SkinnedMeshRenderer Model(GameObject root)
		{
			var model = Child(root, "Model", 0, 0, 0, typeof(Animator));
			var hips = Child(model, "root", 0, 1, 0);
			var spine = Child(hips, "spine_middle", 0, 0.4f, 0);
			var body = Child(model, "Body", 0, 0, 0, typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
			body.bones = new[] { hips, spine, Child(spine, "head", 0, 0.6f, 0), Child(spine, "arm_left", -0.6f, 0.2f, 0), Child(spine, "arm_right", 0.6f, 0.2f, 0) }.Select(g => g.transform).ToArray();
			body.rootBone = hips.transform;
			var clothing = root.GetComponent<PlayerClothing>();
			clothing.playerMesh = model; clothing.playerRoot = hips.transform;
			// Four slots as the inspector held them (head, body, other, voice): CreateParts builds all but the
			// last, and the character editor reads all four names.
			clothing.parts = new string[4]; clothing.partsObjects = new GameObject[4]; clothing.playerParts = new GameObject[4];
			return body;
		}

		void PlayerPrefab(string path, bool robot) => Prefab(path, "Generic", p =>
		{
			p.layer = 11;
			var player = p.GetComponent<Player>(); var anim = p.GetComponent<PlayerAnimator>(); var audio = p.GetComponent<PlayerAudio>(); var ser = p.GetComponent<PlayerSerialized>();
			var body = Model(p); var model = body.transform.parent.gameObject; var bones = body.bones;
			// The player pulls itself down when off the ground (ApplyGravity), and only angular drag stops the
			// mouse's turning torque: at 10 the turn dies down in about a tenth of a second.
			p.rigidbody.useGravity = false; p.rigidbody.angularDrag = 10;
			// From above the feet, where GroundLerp holds the player hovering, to the top of the head.
			var capsule = p.GetComponent<CapsuleCollider>(); capsule.center = new Vector3(0, 1.3f, 0); capsule.height = 1.8f;
			foreach (var bone in bones.Skip(1).Take(2))
			{
				// Ragdoll parts, off until Ragdoll turns them on; on Ignore Raycast so that no cast stands on or aims at them.
				bone.gameObject.layer = 2;
				var box = bone.gameObject.AddComponent<BoxCollider>(); box.size = Vector3.one * 0.5f; box.enabled = false;
				var part = bone.gameObject.AddComponent<Rigidbody>(); part.isKinematic = true; part.useGravity = false; part.detectCollisions = false;
			}
			var handler = model.AddComponent<PlayerAnimatorEventHandler>(); handler.playerScript = player; handler.playerAudioScript = audio;
			Transform Hud(GameObject parent, string name, float y, float z, params Type[] more)
			{
				var go = Child(parent, name, 0, y, z, new[] { typeof(MeshFilter), typeof(MeshRenderer) }.Concat(more).ToArray());
				go.layer = 8;
				return go.transform;
			}
			var target = Child(p, "CameraTarget", 0.5f, 1, 0);
			player.robot = robot;
			// Unity's serializer keeps a [Serializable] class's array items, never nulls: GetWeapon stops both slots first.
			player.weapons = new[] { new Weapon(), new Weapon() };
			player.myAnimatorScript = anim; player.mySerializedScript = ser; player.myAudioScript = audio; player.myClothingScript = p.GetComponent<PlayerClothing>();
			player.bodyRenderer = body; player.ragdollParent = model; player.flagBone = bones[1]; player.damageUpgradeTargets = bones.Skip(3).ToArray();
			player.trails = bones.Skip(3).Select(b => b.gameObject.AddComponent<TrailRenderer>()).ToArray();
			foreach (var t in player.trails) t.material = (Material)Scenes.Blank(typeof(Material), "trail");
			player.cameraTarget = target.transform;
			// The reticles lie on the camera's line of sight (cameraHeight above the target), the aim point farther out.
			player.reticleCenter = Hud(target, "ReticleCenter", 0.9f, 10); player.reticleLevel = Hud(target, "ReticleLevel", 0.9f, 10); player.reticleTarget = Hud(target, "ReticleTarget", 0.9f, 40);
			player.indicator = Hud(p, "Indicator", 3, 0, typeof(IndicatorIcon)).GetComponent<IndicatorIcon>();
			player.damagePopup = Hud(p, "DamagePopup", 2.6f, 0, typeof(TextMesh), typeof(PopupText)).GetComponent<PopupText>();
			player.damagePopup.myTextMesh = player.damagePopup.GetComponent<TextMesh>();
			// Casts hit the world: all but Ignore Raycast (trigger volumes), HUD and the player layers. Weapons hit
			// the other team and the teamless; a teamless player hits both teams but not its own layer, so not itself.
			player.groundCastLayerMask = player.armCastLayerMask = ~(1 << 2 | 0xF00);
			player.alliesEnemyLayerMask = 1 << 10 | 1 << 11; player.axisEnemyLayerMask = 1 << 9 | 1 << 11; player.noTeamEnemyLayerMask = 1 << 9 | 1 << 10;
			anim.myPlayerScript = player; anim.playerAnimator = model.GetComponent<Animator>();
			var sources = p.GetComponents(typeof(AudioSource));
			audio.playerScript = player; audio.myAnimatorScript = anim; audio.voice = (AudioSource)sources[0]; audio.engine = (AudioSource)sources[1];
			ser.myPlayerScript = player; p.GetComponent<PlayerDebug>().playerScript = player;
			p.networkView.observed = ser; p.networkView.stateSynchronization = NetworkStateSynchronization.Unreliable;
		}, typeof(Rigidbody), typeof(CapsuleCollider), typeof(NetworkView), typeof(AudioSource), typeof(AudioSource),
			typeof(Player), typeof(PlayerAnimator), typeof(PlayerAudio), typeof(PlayerClothing), typeof(PlayerSerialized), typeof(PlayerDebug));
		PlayerPrefab("Prefabs/Player", false);
		PlayerPrefab("Prefabs/PlayerAI", true);

		Prefab("Prefabs/Spectator", "Spectator", p =>
		{
			// Out of every cast (Ignore Raycast): nobody stands on, aims at or hits a spectator.
			p.layer = 2;
			var spectator = p.GetComponent<Spectator>();
			// It flies without gravity; top speed is accelForce / brakeForce = 8 units a second, and the +/- keys
			// step accelForce by 4 within 4 to 28. Angular drag stops its turning as the player's.
			p.rigidbody.useGravity = false; p.rigidbody.angularDrag = 10;
			spectator.accelForce = 16; spectator.brakeForce = 2;
			var model = Child(p, "Model", 0, 0, 0, typeof(MeshFilter), typeof(MeshRenderer), typeof(Animator));
			spectator.speaker = p.audio; spectator.spectatorRenderer = model.renderer;
			spectator.cameraTarget = Child(p, "CameraTarget", 0, 0.5f, 0).transform;
			var anim = p.GetComponent<SpectatorAnimator>(); anim.mySpectatorScript = spectator; anim.spectatorAnimator = model.GetComponent<Animator>();
			var ser = p.GetComponent<SpectatorSerialized>(); ser.mySpectatorScript = spectator;
			p.networkView.observed = ser; p.networkView.stateSynchronization = NetworkStateSynchronization.Unreliable;
		}, typeof(Rigidbody), typeof(SphereCollider), typeof(NetworkView), typeof(AudioSource), typeof(Spectator), typeof(SpectatorSerialized), typeof(SpectatorAnimator));

		// Two of each part, each way PlayerClothing puts one on: a hat on "head" (one with a spinning
		// propeller), a body part on "spine_middle", or a skinned part on the player's own bones.
		void Part(string path, ClothingType type, bool spin = false) => Prefab("Character/" + path, "Untagged", p =>
		{
			p.GetComponent<Clothing>().clothingType = type;
			if (type != ClothingType.Skinned)
			{
				var mesh = Child(p, "Mesh", 0, 0, 0, typeof(MeshFilter), typeof(MeshRenderer));
				if (spin) p.AddComponent<HatSpin>().spinner = mesh.transform;
				return;
			}
			var skin = Child(p, "Mesh", 0, 0, 0, typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
			skin.bones = new[] { "spine_middle", "arm_left", "arm_right" }.Select(n => Child(p, n, 0, 0, 0).transform).ToArray();
		}, typeof(Clothing));
		Part("Head/Cockpit01", ClothingType.Hat); Part("Head/Cockpit02", ClothingType.Hat, true);
		Part("Body/Fuselage01", ClothingType.Skinned); Part("Body/Fuselage02", ClothingType.Body);
		Part("Other/Accessory01", ClothingType.Body); Part("Other/Accessory02", ClothingType.Skinned);
		foreach (var v in voicePacks) Prefab("Character/Voice/" + v, "Untagged", null);
		character = Engine.Asset("Character", p => { p.AddComponent<PlayerAudio>(); p.AddComponent<PlayerClothing>(); Model(p); });

		// Sounds by the names that PlayerAudio looks up: the items' use and pickup sounds, the hits,
		// explosions and alerts (Player) in the plane's voice and each human voice, and the body's jumps
		// and landings (numbered 01 to 04, Random.Range(1, 5)).
		void Clip(string path) => Asset(path, Scenes.Blank(typeof(AudioClip), path.Substring(path.LastIndexOf('/') + 1)));
		var items = typeof(Item).Assembly.GetTypes().Where(t => typeof(Item).IsAssignableFrom(t)).Select(t => (Item)Activator.CreateInstance(t)).ToList();
		var numbers = Enumerable.Range(1, 4).Select(k => "_0" + k).ToList();
		foreach (var s in items.SelectMany(i => i.useSounds.Append(i.getSound)).Concat(new[] { "item_randomize", "fuel_low" })
			.Concat(numbers.SelectMany(k => new[] { "hit_small" + k, "hit_large" + k, "explode" + k })).Distinct())
		{
			Clip("Audio/Plane/" + s);
			foreach (var v in voicePacks) Clip("Audio/Human/" + v + "/" + s);
		}
		foreach (var k in numbers) { Clip("Audio/Human/Body/jump" + k); Clip("Audio/Human/Body/land" + k); }
		foreach (var icon in items.Select(i => i.icon).Distinct()) Asset("Textures/" + icon, Scenes.Blank(typeof(Texture2D), icon));

		// One effect for each upgrade and supply (Player.VisualEffectSimple); Damage's copies the player's
		// damageUpgradeTargets onto its followers (MatchTargets pairs them by index).
		foreach (var e in Global.upgradeItems.Concat(Global.supplyItems))
			Prefab("Prefabs/Effects/Effect" + e, "Untagged", p =>
			{
				if (e != "Damage") return;
				var match = p.AddComponent<MatchTargets>();
				match.targets = new Transform[0];
				match.followers = new[] { "Follower0", "Follower1" }.Select(n => Child(p, n, 0, 0, 0, typeof(ParticleSystem)).transform).ToArray();
			}, typeof(Effect), typeof(ParticleSystem));
	}
}

public static partial class Scenes
{
	// The character editor: the camera, the level (its loader, parents, music and sun, for the "character"
	// map), and the editor, which puts the model at the origin and turns the camera around its target.
	static void CharacterEditorScene()
	{
		Camera();
		Level();
		var editor = Make("CharacterEditor", "Untagged", typeof(CharacterEditor)).GetComponent<CharacterEditor>();
		editor.cameraTarget = Make("CameraTarget", "Untagged").transform;
		editor.cameraTarget.position = new Vector3(0, 1, 0);
		editor.characterPrefab = Prefabs.character;
	}
}
