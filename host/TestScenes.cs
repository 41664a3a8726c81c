// The small test scenes of the developer's tools, one for each test script and named after it, as the
// typed command `load NAME` opens them: CompressionDemo, TEST_PATHFINDING, TEST_PARABOLIC, TEST_LEAKS.
using UnityEngine;

public static partial class Scenes
{
	static bool TestScene(string scene)
	{
		switch (scene)
		{
			case "CompressionDemo":
				// Compresses Maps/templeofthewind.txt on its start and writes Maps/decompress_test.txt.
				Camera();
				Make("CompressionDemo", "Untagged", typeof(CompressionDemo));
				return true;
			case "TEST_PATHFINDING":
				// Start and goal on the ground plane (y 0, on the 2-unit grid), a wall between them that
				// the search's line casts run into, wider than the grid steps around it.
				Camera();
				var finder = Make("Pathfinding", "Untagged", typeof(TEST_PATHFINDING)).GetComponent<TEST_PATHFINDING>();
				finder.start = Make("Start", "Untagged").transform;
				finder.goal = Make("Goal", "Untagged").transform;
				finder.goal.position = new Vector3(0, 0, 12);
				var wall = Make("Wall", "Untagged", typeof(BoxCollider));
				wall.transform.position = new Vector3(0, 0, 6);
				wall.GetComponent<BoxCollider>().size = new Vector3(10, 2, 1);
				return true;
			case "TEST_PARABOLIC":
				// Space launches the projectile from the launcher along its forward arc; it is hidden until then.
				Camera();
				var parabolic = Make("Parabolic", "Untagged", typeof(TEST_PARABOLIC)).GetComponent<TEST_PARABOLIC>();
				parabolic.transform.position = new Vector3(0, 1, 0);
				parabolic.projectile = Make("Projectile", "Untagged", typeof(MeshFilter), typeof(MeshRenderer));
				parabolic.projectile.GetComponent<MeshFilter>().sharedMesh = Cube("Projectile");
				parabolic.projectile.SetActive(false);
				return true;
			case "TEST_LEAKS":
				// The level as the main menu has it, loading the main menu's map, and the script that
				// lists the materials once that map has loaded.
				Camera();
				Level();
				Make("MenuMap", "Untagged", typeof(MenuMap));
				Make("TEST_LEAKS", "Untagged", typeof(TEST_LEAKS));
				return true;
		}
		return false;
	}
}

/// Loads the map that the main menu shows, as Level does on its start in the main menu (Level loads
/// a map only in the scenes that it knows by name).
public class MenuMap : MonoBehaviour
{
	public void Start()
	{
		StartCoroutine(Global.ImportLevel(Global.MapExists("temple_of_the_wind") ? "temple_of_the_wind" : Global.RandomMap()));
	}
}
