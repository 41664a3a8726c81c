// The game's Steam starter: opens the ManagedSteam stand-in (stubs/Plugins) when Global.useSteam is on,
// runs its callbacks every frame and shuts it down when the application quits.
using UnityEngine;
using ManagedSteam;

[System.Serializable]
public class Steamworks : MonoBehaviour
{
	public static Steam SteamInterface;
	private static Steamworks runner;

	public virtual void Awake ()
	{
		// A Steamworks in a later scene keeps the interface that is already open.
		if (Global.useSteam && SteamInterface == null)
		{
			SteamInterface = Steam.Initialize();
		}
	}

	public virtual void Update ()
	{
		// Only one Steamworks runs the callbacks, so they are delivered once a frame.
		if (runner == null)
		{
			runner = this;
		}
		if (runner == this && SteamInterface != null)
		{
			SteamInterface.Update();
		}
	}

	public virtual void OnDestroy ()
	{
		if (runner == this)
		{
			runner = null;
		}
	}

	public virtual void OnApplicationQuit ()
	{
		if (SteamInterface != null)
		{
			SteamInterface.Shutdown();
			SteamInterface = null;
		}
	}
}
