// The game's scenes, built in code as the scripts expect them: the objects, tags and components
// that they find, and the inspector fields that they read, set to real objects or blank assets.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	public static readonly string[] names = { "launcher", "intro", "mainmenu", "gamelevel", "leveleditor", "charactereditor" };
	public static bool development;

	public static void Build(string scene)
	{
		switch (scene)
		{
			case "launcher":
				var launcher = Make("Launcher", "Untagged", typeof(Launcher), typeof(AutoLoad));
				launcher.GetComponent<Launcher>().useSteam = true;
				launcher.GetComponent<Launcher>().development = development;
				Steam();
				Camera();
				break;
			case "intro":
				var logo = Make("Logo", "Untagged");
				logo.transform.rotation = Quaternion.Euler(0, 30, 0);
				var intro = Make("Intro", "Untagged", typeof(Intro)).GetComponent<Intro>();
				intro.logo = logo; intro.sceneTime = 1.5f; intro.cameraFadeTime = 0.5f;
				Camera().AddComponent(typeof(CameraFade));
				break;
			case "mainmenu":
				Camera().AddComponent(typeof(CameraFade));
				Menu("Main Menu");
				Level();
				Steam();
				break;
			case "gamelevel":
				Camera().AddComponent(typeof(CameraFade));
				Menu("In-Game Menu");
				var level = Level().GetComponent<Level>();
				// Whatever falls out of the map meets this floor far below, and the impact kills it.
				level.worldKillBox = Engine.Asset("WorldKillBox", k => { k.transform.position = new Vector3(0, -500, 0); ((BoxCollider)k.AddComponent(typeof(BoxCollider))).size = new Vector3(100000, 10, 100000); });
				level.pointSoundPrefab = Engine.Asset("PointSound", p => { p.AddComponent(typeof(AudioSource)); ((AutoDestructTimer)p.AddComponent(typeof(AutoDestructTimer))).destroyTime = 2; });
				Steam();
				break;
			case "charactereditor": CharacterEditorScene(); break;
			case "leveleditor": LevelEditorScene(); break;
			default:
				if (!TestScene(scene)) Debug.Log("Scene " + scene + " is not built by the start.");
				break;
		}
	}

	/// Makes a scene object with its components, filling their empty asset fields with blank assets.
	public static GameObject Make(string name, string tag, params Type[] components)
	{
		var go = new GameObject(name) { tag = tag };
		foreach (var t in components) Fill(go.AddComponent(t));
		return go;
	}

	/// Gives each empty public asset field (textures, skins, sounds, materials, meshes, and arrays of them) a blank asset named after the field.
	public static void Fill(Component c)
	{
		if (c is Renderer r && r.sharedMaterials.Length == 0) r.sharedMaterial = (Material)Blank(typeof(Material), "material");
		foreach (var f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (f.IsNotSerialized || f.GetValue(c) is UnityEngine.Object o && o || f.GetValue(c) is Array a && a.Length > 0) continue;
			var t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
			if (Blank(t, f.Name) == null) continue;
			if (!f.FieldType.IsArray) { f.SetValue(c, Blank(t, f.Name)); continue; }
			var arr = Array.CreateInstance(t, 8);
			for (int i = 0; i < arr.Length; i++) arr.SetValue(Blank(t, f.Name + i), i);
			f.SetValue(c, arr);
		}
	}
	public static UnityEngine.Object Blank(Type t, string name)
	{
		if (t == typeof(Texture2D) || t == typeof(Texture)) return new Texture2D(64, 64) { name = name };
		if (t == typeof(GUISkin)) return new GUISkin { name = name, customStyles = Enumerable.Range(0, 16).Select(i => new GUIStyle { name = "custom" + i }).ToArray() };
		if (t == typeof(AudioClip)) return new AudioClip { name = name };
		if (t == typeof(Material)) return new Material(Shader.Find("Diffuse")) { name = name };
		if (t == typeof(Mesh)) return Cube(name);
		return null;
	}
	/// A unit cube mesh centred on its origin.
	public static Mesh Cube(string name)
	{
		var m = new Mesh { name = name };
		m.vertices = Enumerable.Range(0, 8).Select(i => new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f)).ToArray();
		m.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
		return m;
	}

	public static GameObject Camera()
	{
		var cam = Make("Main Camera", "MainCamera", typeof(Camera), typeof(AudioListener), typeof(Bloom), typeof(SunShafts));
		cam.transform.position = new Vector3(0, 10, -20);
		return cam;
	}
	public static void Steam() { Make("Steam", "Steam", typeof(Steamworks), typeof(SteamWorkshop)); }

	/// The menu: the main menu and its screens, the dialogs, the chat and the network messages.
	public static GameObject Menu(string firstMenu)
	{
		var menu = Make("Menu", "Menu", typeof(AudioSource), typeof(NetworkView), typeof(MainMenu), typeof(DialogBox), typeof(ChatBox), typeof(Networking), typeof(MenuControl),
			typeof(ScreenHost), typeof(ScreenJoin), typeof(ScreenOptions), typeof(ScreenCredits), typeof(ScreenPlayer), typeof(ScreenShare), typeof(ScreenInGame));
		var main = menu.GetComponent<MainMenu>();
		// MainMenu plays interface sounds 0 to 9 (CreatePlayer: 8 and 9).
		main.interfaceSounds = Enumerable.Range(0, 10).Select(i => (AudioClip)Blank(typeof(AudioClip), "interfaceSounds" + i)).ToArray();
		main.firstMenu = firstMenu; main.enabled = false;
		main.screenScripts = new MonoBehaviour[] { menu.GetComponent<ScreenHost>(), menu.GetComponent<ScreenJoin>(), menu.GetComponent<ScreenOptions>(), menu.GetComponent<ScreenCredits>(),
			menu.GetComponent<ScreenPlayer>(), menu.GetComponent<ScreenShare>(), menu.GetComponent<ScreenInGame>() };
		foreach (var s in main.screenScripts) s.enabled = false;
		main.chatScript = menu.GetComponent<ChatBox>(); main.dialogScript = menu.GetComponent<DialogBox>();
		menu.GetComponent<DialogBox>().enabled = false;
		var net = menu.GetComponent<Networking>();
		net.chatScript = main.chatScript; net.mainMenuScript = main; net.dialogScript = main.dialogScript;
		menu.GetComponent<ScreenShare>().chatScript = main.chatScript;
		var control = menu.GetComponent<MenuControl>();
		control.myMenu = main; control.myDialog = main.dialogScript;
		return menu;
	}

	/// The level: Level with its loader, the parents that a map's objects go under, the music, the ambient sound and the sun.
	public static GameObject Level()
	{
		var level = Make("Level", "Level", typeof(NetworkView), typeof(AudioSource), typeof(Level), typeof(AutoLoad));
		foreach (var parent in new[] { "Brushes", "Props", "Plants", "Effects", "Gameplay" }) Make(parent, parent);
		Make("Music", "Music", typeof(AudioSource), typeof(Music));
		Make("Ambient", "Ambient", typeof(Ambient)).GetComponent<Ambient>().sources = new[] { Make("AmbientSource0", "Untagged", typeof(AudioSource)).audio, Make("AmbientSource1", "Untagged", typeof(AudioSource)).audio };
		var sun = Make("Sun", "Sun", typeof(Light));
		sun.transform.rotation = Quaternion.Euler(50, 30, 0);
		return level;
	}
}
