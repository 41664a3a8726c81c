using UnityEngine;
public static partial class Scenes { static bool TestScene(string scene) { return false; } }
